using UnityEngine;
using UnityEngine.UI;

public class PantsabearHillFogController : MonoBehaviour
{
    public NumberLibrary.MinMax height;
    public NumberLibrary.MinMax density;

    public float fog;
    public float minFog;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Player.instance == null)
        {
            return;
        }
        float h = Player.instance.transform.position.y;

        // Maps player height onto 0..1 between height.min and height.max. Example: min 10, max 30,
        // height 20 gives 0.5, so density is halfway. Equal min and max divides by zero.
        float t = (h - height.min) / (height.max - height.min);
        t = Mathf.Clamp(t, 0f, 1f);

        fog = Mathf.Lerp(density.min, density.max, t);
        RenderSettings.fogDensity = fog;
        // Fog is switched off entirely whenever the computed density falls below minFog.
        RenderSettings.fog = (fog >= minFog);
    }
}
