/*
 * Moves smoothly toward target plus offset each frame and turns to face the target. Snap jumps
 * there at once.
 */
using UnityEngine;

public class SimpleFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    bool hasBeenNotNull;
    public void Snap()
    {
        transform.position = target.transform.position + offset;
    }
    public void Update()
    {
        if (target == null)
        {
            // Once a target has been seen, losing it destroys this object. A target that was never
            // set leaves it idle.
            if (hasBeenNotNull)
            {
                Destroy(this.gameObject);
            }
            return;
        }

        hasBeenNotNull = true;
        // A factor of deltaTime*10 closes about a sixth of the gap per frame at 60 fps.
        transform.position = Vector3.Lerp(transform.position, target.transform.position + offset, Time.deltaTime * 10);
        transform.LookAt(target.position);
    }
    public void End()
    {
        Destroy(this.gameObject);
    }
}
