using UnityEngine;

/// <summary>
/// Fires once when the player enters any of the radii spheres. It re-arms only after the player has
/// left them all.
/// </summary>
public class GenericTrigger : MonoBehaviour
{
    public delegate void TriggerDelegate();
    public Transform[] radii;
    [System.NonSerialized]
    public bool triggered;
    public event TriggerDelegate triggerAction;
    public Transform sendBackHook;
    public bool thisForcesPlayerBack;
    // Start is called before the first frame update
    void Start()
    {
        // hide this bad boi
        foreach (Transform t in radii)
        {
            Renderer r = t.GetComponent<Renderer>();
            if (r != null)
                r.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!triggered && PlayerIsInsideTrigger())
            Trigger();
        if (triggered && !PlayerIsInsideTrigger())
            UnTrigger();
    }
    void Trigger()
    {
        triggered = true;
        // Forcing triggers still mark triggered but never raise triggerAction.
        if (thisForcesPlayerBack)
            return;

        if (triggerAction != null)
            triggerAction();
    }
    void UnTrigger()
    {
        triggered = false;
    }
    // checks if player is inside spots
    bool PlayerIsInsideTrigger()
    {
        if (Player.instance == null)
            return false;
        // based on distances
        foreach (Transform t in radii)
        {
            // Each radius transform's X scale is treated as a sphere diameter, so a scale of 4
            // triggers within 2 units.
            if (Vector3.Distance(t.transform.position, Player.instance.transform.position) < t.lossyScale.x * .5f)
                return true;
        }
        return false;
    }
}
