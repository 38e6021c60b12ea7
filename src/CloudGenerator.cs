/*
 * On Awake, scatters `num` randomly chosen cloud meshes around this object on a shell between
 * radius.min and radius.max, under a child named "cloudParent". Each cloud gets a random scale
 * from the coverage curve, a flattened height and a random yaw. Adds an airShinies instance and a
 * SpinAThing on the parent so the group rotates, then squashes the group vertically and raises it
 * by offsetY. Update bobs airShinies, and debug buttons can regenerate or delete the clouds.
 */
using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
    public NumberLibrary.MinMax sphereyHeight = new NumberLibrary.MinMax(0, 0.5f);
    public NumberLibrary.MinMax radius = new NumberLibrary.MinMax(400, 600);
    public NumberLibrary.MinMax size = new NumberLibrary.MinMax(10, 15);

    public bool guiHidden = false;

    public bool cloudsCastShadows;
    public int num = 100;

    public AnimationCurve cloudCoverageCurve = AnimationCurve.Linear(0, 1, 0, 1);

    public Transform airShinies;
    public float heightMultiplier = 0.4f;
    public float squashAllAsGroupMultiplier = 1;

    public float offsetY;

    void Awake()
    {
        Go();
    }

    private void Go()
    {
        // An existing parent is reused, so running Go again adds clouds to the same group.
        Transform parent = transform.Find("cloudParent");

        if (parent == null)
        {
            parent = new GameObject("cloudParent").transform;
            parent.SetParent(transform, false);
        }

        for (int i = 0; i < num; i++)
        {
            Vector3 randPos = HelperMonkey.GetRandomVector3(true, true, true);
            // Replacing y before normalizing sets the elevation; with the default 0 to 0.5 range
            // the direction never points below the horizontal plane.
            randPos.y = sphereyHeight.Get();
            randPos = randPos.normalized;
            // The normalized direction is scaled so each cloud sits between radius.min and
            // radius.max from the centre.
            randPos *= radius.Get();
            GameObject go = HelperMonkey.MakeMesh_CustomMaterial(GraphicsLibrary.Get().clouds[Random.Range(0, GraphicsLibrary.Get().clouds.Length)], GraphicsLibrary.Get().cloudsMaterial);
            go.transform.position = transform.position + randPos;
            go.transform.parent = parent;
            var scl = GetScale();
            scl.y *= heightMultiplier;
            go.transform.localScale = scl;
            if (!cloudsCastShadows)
                go.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            go.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);
        }

        airShinies = Instantiate(GraphicsLibrary.Get().airShinies).transform;
        airShinies.parent = transform;

        // The spinner is added only once, even if Go runs again.
        if (parent.GetComponent<SpinAThing>() == null)
        {
            parent.gameObject.AddComponent<SpinAThing>().speed = 0.5f;
        }

        parent.transform.localScale = new Vector3(1, squashAllAsGroupMultiplier, 1);
        parent.transform.position += Vector3.up * offsetY;
    }

    public Vector3 GetScale()
    {
        // The curve maps a uniform random value to a 0 to 1 blend between size.min and size.max,
        // so its shape sets how often large clouds appear.
        var rand = UnityEngine.Random.Range(0f, 1f);
        var evaluated = cloudCoverageCurve.Evaluate(rand);
        return Vector3.one * Mathf.Lerp(size.min, size.max, evaluated);
    }

    void OnGUI()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            guiHidden = !guiHidden;
        }

        if (guiHidden)
            return;

        if (GUI.Button(new Rect(100, 200, 100, 100), "clouds"))
        {
            Go();
        }

        if (GUI.Button(new Rect(100, 100, 100, 100), "delete"))
        {
            DeleteClouds();
        }
    }

    void DeleteClouds()
    {
        if (transform.Find("cloudParent") != null)
        {
            Destroy(transform.Find("cloudParent").gameObject);
        }
    }

    public float amplitude = 70;
    public float ySpeed = 10;
    public float offset = 70;
    void Update()
    {
        if (airShinies != null)
        {
            // Local height is offset + amplitude * sin(ySpeed * time); with the defaults it swings
            // between 0 and 140.
            var pos = Vector3.up * amplitude * Mathf.Sin(ySpeed * Time.time);
            pos.y += offset;
            airShinies.localPosition = pos;
        }
    }
}
