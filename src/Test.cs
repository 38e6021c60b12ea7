/*
 * Makes this object look at a cube that orbits a point one unit ahead of it. The pivot object
 * turns about its Z axis by speed degrees per second, and the cube sits tiltAmount along the
 * pivot's right vector, so it circles in the world XY plane.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public float speed = 10;
    public float tiltAmount = 1;
    Transform circularThing;
    public float euler;
    Transform point;
    private void Start()
    {
        circularThing = new GameObject().transform;

        circularThing.position = transform.position + transform.forward;
        point = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;

    }
    private void Update()
    {
        euler += Time.deltaTime * speed;

        circularThing.rotation = Quaternion.Euler(new Vector3(0, 0, euler));

        point.position = circularThing.position + circularThing.right * tiltAmount;

        transform.LookAt(point);
    }
}
