/*
 * Drives a NavMeshAgent's visual height from a separately simulated bouncing Rigidbody. Start
 * spawns the bouncer prefab and detaches its Rigidbody. Confirm presses push the body up and
 * FixedUpdate adds extra downward force. Each Update sets the agent's baseOffset to the body's
 * height above the bouncer surface, minus offset. Near a NavMesh edge while moving, it searches
 * for lower ground ahead, warps the agent down and lowers the surface by the same drop. Debug
 * lines show the edge distance and the projected velocity.
 */
using UnityEngine;
using UnityEngine.AI;
using static HelperMonkey;
public class MeasureSpace : MonoBehaviour
{
    Rigidbody bouncer;
    public float offset = 1f;
 
    public float forwardDistance = 0.5f;

    GameObject bouncerSurface;
    void Start()
    {
        InstanceSphere();   
    }


    private void InstanceSphere()
    {
        bouncerSurface = Instantiate(DataLibrary.Get().bouncer);

        bouncer = bouncerSurface.GetComponentInChildren<Rigidbody>();

        // Detaching the body means that moving bouncerSurface later, as the drop does, leaves the
        // body where it is.
        bouncer.transform.parent = null;



    }

    void DrawCircle(Vector3 center, float radius, Color color)
    {
        Vector3 old = center + new Vector3(radius, 0f, 0f);
        // The circle has 30 segments of 12 degrees each, and the last one ends back at the start
        // point.
        for(int i = 0; i < 30; i++)
        {
            float rads = ((i + 1f) / 30f) * Mathf.PI * 2f;

            Vector3 newV = center + new Vector3(Mathf.Cos(rads) * radius, 0f, Mathf.Sin(rads) * radius);
            Debug.DrawLine(old, newV, color);
            old = newV;
        }
    }

    void Update()
    {


        if (InputController.I().ConfirmButton())
        {
            
            bouncer.AddForce(Vector3.up * DataLibrary.Get().bounceForce);
        }

        if (NavMesh.FindClosestEdge(transform.position, out var ev, -1))
        {
            DrawCircle(transform.position, ev.distance, Color.red);
            Debug.DrawRay(ev.position, Vector3.up, Color.red);

            // The drop check runs only when the nearest NavMesh edge is within 0.1 units.
            if(ev.distance < 0.1f)
            {

                Debug.DrawRay(transform.position + AG().velocity, Vector3.up, Color.green);

                if(AG().velocity.magnitude > 0.1f)
                {
                    Vector3 downwardMark = transform.position + AG().velocity.normalized * DataLibrary.Get().downwardHop;
                    Vector3 destination = Vector3.zero;
                    // The probe point is downwardHop units ahead along the velocity, and a result
                    // counts only if it is strictly lower than the agent.
                    if (HelperMonkey.I().FindDownwardPositionOnPath(downwardMark, 100, out destination, 0.1f) && destination.y < transform.position.y)
                    {
                        float height = Mathf.Abs(destination.y - transform.position.y);
                        // Drops of 0.5 units or less are ignored.
                        if (height > .5f)
                        {
                            AG().Warp(destination);
                            AG().baseOffset = height;

                            // The body stays put while the surface moves down by height, so the
                            // baseOffset computed below grows by that amount. The model starts at
                            // its old height and then falls as the body comes down.
                            bouncerSurface.transform.position = bouncerSurface.transform.position + Vector3.down * height;
                        }
                    }
                }

            }
        }


        // Example: with the body at y 3, the surface at y 1 and offset 1, baseOffset becomes 1.
        AG().baseOffset = bouncer.transform.position.y - bouncerSurface.transform.position.y - offset;
    }


    private void FixedUpdate()
    {

        // A constant extra downward force is added every physics step, on top of anything else
        // acting on the body.
        bouncer.AddForce(Vector3.down * 22f);


    }

    public float additionalGravity;

    NavMeshAgent ag;
    private NavMeshAgent AG()
    {
        if(ag == null)
            ag = GetComponent<NavMeshAgent>();
        return ag;
    }
}
