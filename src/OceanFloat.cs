/*
 * Bobs an object around its starting position on the chosen axes using a sine wave set by
 * amplitude and ySpeed. It works in local or world space depending on local.
 */
using UnityEngine;

public class OceanFloat : MonoBehaviour
{
    public float amplitude = 1f;
    public float ySpeed = 1f;
    Vector3 originalPosition;
    void Start()
    {
        if (local)
        {
            // The start position is stored in whichever space local selects at Start.
            originalPosition = transform.localPosition;
        }
        else
        {
            originalPosition = transform.position;
        }
    }
    public float t;
    public bool local;
    public float xMultiplier;
    public float yMultiplier;
    public float zMultiplier;
    public bool x;
    public bool y;
    public bool z;
    // Update is called once per frame
    void Update()
    {
        // Example: amplitude 0.5 and ySpeed 2 swing t between -0.5 and 0.5 with a period of about
        // 3.14 s.
        t = amplitude * Mathf.Sin(ySpeed * Time.time);
        if (local)
        {
            transform.localPosition = originalPosition + GetPosition();
        }
        else
        {
            transform.position = originalPosition + GetPosition();

        }
    }

    Vector3 GetPosition()
    {
        // Disabled axes contribute zero, so they stay at their starting coordinate.
        return new Vector3(
        x ? (t * xMultiplier) : 0,
        y ? (t * yMultiplier) : 0,
        z ? (t * zMultiplier) : 0);
    }
}
