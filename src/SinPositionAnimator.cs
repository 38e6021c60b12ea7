/*
 * Moves the object along the enabled axes around offset. t is amplitude*sin(ySpeed*time); each
 * enabled axis gets t times its multiplier and the others get 0.
 */
using UnityEngine;

public class SinPositionAnimator : MonoBehaviour
{
    public Vector3 offset;
    public float amplitude = 1;
    public float ySpeed = 1;
    public float t;
    public bool local;
    public bool unscaledTime;
    public float xMultiplier;
    public float yMultiplier;
    public float zMultiplier;
    public bool x = false;
    public bool y = false;
    public bool z = false;
    private void Update()
    {
        t = amplitude * Mathf.Sin(ySpeed * (unscaledTime ? Time.unscaledTime : Time.time));
        if (local)
        {
            // The position is set outright, so offset is the rest point. Example: amplitude 2 with
            // yMultiplier 0.5 swings y between offset.y-1 and offset.y+1.
            transform.localPosition = offset + GetPosition();
        }
        else
        {
            transform.position = offset + GetPosition();
        }
    }
    Vector3 GetPosition()
    {
        return new Vector3(
            x ? (t * xMultiplier) : 0,
            y ? (t * yMultiplier) : 0, 
            z ? (t * zMultiplier) : 0);
    }
}
