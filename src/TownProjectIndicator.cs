/*
 * Floats a marker above a town project's target, optionally turned toward the camera, and draws a
 * three-point line from indic to the target. The marker destroys itself once the project reports
 * done or timer done, and OnDestroy removes the aura made in Init. Find returns the first
 * indicator in the scene with a given tag.
 */
using UnityEngine;

public class TownProjectIndicator : MonoBehaviour
{

    public Transform target;
    public TownProjects.TownProjectTag tag;
    public LineRenderer lr;
    public Transform indic;
    public GameObject aura;
    private GameObject instancedAura;
    public bool dontLook;
    public Transform sphere;

    public static TownProjectIndicator Find(TownProjects.TownProjectTag t)
    {
        TownProjectIndicator[] tpis = FindObjectsOfType<TownProjectIndicator>();
        for (int i = 0; i < tpis.Length; i++)
        {
            if (tpis[i].tag == t) { return tpis[i]; }
        }
        return null;
    }


    public void Init(Transform targ, TownProjects.TownProjectTag t, float _dist)
    {
        // LateUpdate does nothing until Init has set target.
        dist = _dist;
        tag = t;
        target = targ;
        if (lr != null)
        {
            lr.positionCount = 3;
        }
        if (aura)
        {
            instancedAura = Instantiate(aura, targ.transform.position, aura.transform.rotation);
        }
    }

    /// <summary>
    /// Height above the target. Init overwrites this default.
    /// </summary>
    public float dist = .9f;
    void LateUpdate()
    {
        if (target == null) { return; }

        LR();

        transform.position = target.transform.position + Vector3.up * dist;
        if (!dontLook)
        {
            transform.LookAt(Camera.main.transform);
        }


        if (TownProjectState.Get(tag).IsDoneOrTimerDone())
        {
            Destroy(this.gameObject);
        }
    }

    private void OnDestroy()
    {
        if (instancedAura != null)
        {
            Destroy(instancedAura);
        }
    }

    void LR()
    {
        if (lr == null) { return; }
        if (!dontLook)
        {
            lr.SetPosition(0, indic.position + Vector3.up*.1f);
            lr.SetPosition(1, transform.position);
            lr.SetPosition(2, target.position);
        }
        else
        {
            Vector3 p_0 = indic.position + Vector3.up * .1f;
            Vector3 p_1 = target.position;
            lr.SetPosition(0, p_0);
            // With dontLook, the middle point is the midpoint dropped by 0.25. For example, ends
            // at y 1 and y 0 put the middle at y 0.25.
            lr.SetPosition(1, Vector3.Lerp(p_0, p_1, .5f) + Vector3.down * .25f);
            lr.SetPosition(2, p_1);
        }
        // The sphere is kept at world rotation and pinned to the target every frame.
        sphere.rotation = Quaternion.identity;
        sphere.position = target.position;


    }
}
