/*
 * Scatters grass blades over circular areas and tilts the blades near the player away from them.
 * Start sizes each area from its radius transform and spawns its blades once. Update caches the
 * player position and refreshes an on-screen flag about once a second. While that flag is set,
 * Update eases every blade toward its target rotation. AttackOobletSpawner also reads these radii
 * as ambush areas.
 */
using UnityEngine;

public class WavingGrassGroup : MonoBehaviour
{
    public Transform[] radii;
    public float density = 7;
    public int totalBladeCount;
    Transform[] blades;
    public float disturbTiltAmount = 3.86f;
    public float lerpRate = 5.5f;
    Quaternion[] targetRotations;
    public Mesh[] grassMeshes;
    public string axis = "x";
    public NumberLibrary.MinMax grassSize;
    private Vector3 playerPosition;
    bool amOnScreen;

    private void Awake()
    {
        // The radius objects only mark areas, so their renderers are hidden.
        foreach (Transform r in radii)
        {
            if (r.GetComponent<Renderer>() != null)
            {
                r.GetComponent<Renderer>().enabled = false;
            }
        }
    }

	private void Start()
	{
        // calc based on radii
        // calc blades
        int total = 0;
        int[] counts = new int[radii.Length];
        for (int i = 0; i < radii.Length; i++)
        {
            // Blade count is area times density. A radius object scaled 4 gives r = 2 and an area
            // of about 12.57, which with density 7 rounds to 88 blades.
            float r = radii[i].localScale.x * .5f;
            r *= r;
            r *= Mathf.PI;
            counts[i] = Mathf.RoundToInt(r * density);
            total += counts[i];
        }

        blades = new Transform[total];
        targetRotations = new Quaternion[total];

        int index = 0;
        for (int i = 0; i < radii.Length; i++)
        {
            Transform radii_i = radii[i];
            for (int j = 0; j < counts[i]; j++)
            {
                blades[index] = HelperMonkey.MakeMesh_CustomMaterial(grassMeshes[Random.Range(0, grassMeshes.Length)], GraphicsLibrary.Get().biggerSwatch).transform;
                blades[index].position = HelperMonkey.GetRandomPositionInsideRadius(radii_i.position, radii_i.localScale.x * .5f);

                blades[index].localScale = Vector3.one * grassSize.Get();
                // Each blade is wrapped in a parent at the same spot. The random yaw stays on the
                // child while the array keeps the parent, so the tilt written in Update leaves the
                // yaw intact.
                Transform newParent = new GameObject("blad").transform;
                newParent.transform.position = blades[index].position;
                blades[index].parent = newParent;
                blades[index].localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
                blades[index] = newParent;
                blades[index].parent = transform;
                index++;
            }
        }
	}

	private void Update()
	{
		if (Player.instance == null)
		{
            return;
		}
        playerPosition = Player.instance.transform.position;
        if (Time.time > lastCheckOnStatus + 1f)
        {
            CheckOnStatus();
            lastCheckOnStatus = Time.time;
        }

        // amOnScreen starts false and the first check runs only after one second, so blades stay
        // still until then.
        if (!amOnScreen) { return; }
        for (int i = 0; i < blades.Length; i++)
        {
            ApplyBladeRot(blades[i],i);
        }
	}
    float lastCheckOnStatus;
    void CheckOnStatus()
    {
        if (!HelperMonkey.PositionIsOnScreen(transform.position))
        {
            amOnScreen = false;
            return;
        }
        // CheapDistance is squared, so 55 means about 7.4 units from the player.
        if (CheapDistance(transform) > 55f)
        {
            amOnScreen = false;
            return;
        }
        amOnScreen = true;
    }
    void ApplyBladeRot(Transform bladeInstance , int index)
    {
		// A squared distance of 1.66 is about 1.29 units; blades farther away than that ease back
		// upright.
		if (CheapDistance(bladeInstance) > 1.66f)
		{
			targetRotations[index] = Quaternion.LookRotation(Vector3.up);
		}
		else
		{
			// The up term grows with squared distance. A blade at 0.5 units gets about 0.97 up
			// against 0.5 sideways and leans hard, while one at 1.2 units stays mostly upright.
			targetRotations[index] = Quaternion.LookRotation(bladeInstance.position - playerPosition + Vector3.up * CheapDistance(bladeInstance) * disturbTiltAmount);
		}
        // The 90-degree turn about local x makes the blade's local up, rather than its forward,
        // point along the target direction.
        targetRotations[index] *= Quaternion.Euler(90, 0, 0); 
        // Eases by deltaTime times lerpRate, which with 5.5 is about 0.09 of the gap per frame at
        // 60 fps.
        bladeInstance.rotation =
            Quaternion.Lerp(bladeInstance.rotation, targetRotations[index], Time.deltaTime * lerpRate);
	}
    float CheapDistance(Transform b)
    {
        return (playerPosition - b.position).sqrMagnitude;
    }

    
}
