/*
 * Each frame, enables renderers only while the angle between this object's rotation (plus offset)
 * and the inverse of the main camera's rotation is within maxAngle. It uses its own MeshRenderer
 * when no renderers are assigned.
 */
using UnityEngine;


public class OnlyRenderIfFacing : MonoBehaviour
{
    public float maxAngle = 90;
    public bool thisRenderer = true;
    public Vector3 offset;
    public Renderer[] renderers;
    // Start is called before the first frame update
    void Start()
    {
        // Start overwrites the inspector value of thisRenderer based on whether the renderers
        // array is empty.
        thisRenderer = (this.renderers == null || this.renderers.Length == 0);
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion a = Camera.main.transform.rotation;
        Quaternion b = transform.rotation;
        Quaternion d = b * Quaternion.Euler(offset);
        a = Quaternion.Inverse(a);
        // Quaternion.Angle returns 0 to 180 degrees, so the default maxAngle of 90 hides the
        // object over half of that range.
        float angle = Quaternion.Angle(d, a);
        if (thisRenderer)
        {
            GetComponent<MeshRenderer>().enabled = (angle <= maxAngle);

        }
        else
        {
            foreach (Renderer r in this.renderers)
            {
                r.enabled = (angle <= maxAngle);

            }
        }
    }
}
