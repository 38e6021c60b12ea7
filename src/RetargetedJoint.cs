/*
 * Copies a reference joint's local rotation and position onto this transform every frame, with
 * scaling and offsets. Rotation is copied directly when the multiplier is near 1; otherwise it is
 * scaled by unclamped interpolation from identity. Position is either the reference position
 * scaled componentwise, or the relative joint's position plus the scaled gap between the reference
 * and its counterpart joint.
 */
using UnityEngine;

public class RetargetedJoint : MonoBehaviour
{
    public Transform referenceJoint;
    public Transform relativeJoint;
    public Transform referenceRelativeJoint;
    public Vector3 multiplier;
    Vector3 relativeOffset;
    public Vector3 offset;

    public Vector3 rotationOffset;

    public float rotationMultiplier = 1;
    public bool yRotTogglething;
    
    void Update()
    {
        Rotation();
        Position();
    }

    private void Rotation()
    {
        // Within 0.01 of 1, for example 1.005, the reference rotation is copied exactly instead of
        // interpolated.
        if (Mathf.Abs(rotationMultiplier - 1f) < .01f)
        {
            transform.localRotation = referenceJoint.localRotation;
            transform.localRotation = transform.localRotation * Quaternion.Euler(rotationOffset);
            return;
        }
        // A multiplier of 0.5 gives roughly half of the reference turn, and values above 1
        // extrapolate past it.
        transform.localRotation = Quaternion.LerpUnclamped(Quaternion.identity, referenceJoint.localRotation, rotationMultiplier);
        if (yRotTogglething)
        {
            // Puts back the reference's own y euler angle while keeping the scaled x and z.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, referenceJoint.localEulerAngles.y, transform.localEulerAngles.z);
        }
        transform.localRotation = transform.localRotation * Quaternion.Euler(rotationOffset);
    }

    private void Position()
    {
        if (relativeJoint == null)
        {
            transform.localPosition = MultiplyVector3(referenceJoint.localPosition, multiplier);
            transform.localPosition += offset;
            return;
        }
        transform.localPosition = relativeJoint.localPosition;
        relativeOffset = referenceJoint.localPosition - referenceRelativeJoint.localPosition;
        transform.localPosition += MultiplyVector3(relativeOffset, multiplier);
        transform.localPosition += offset;
    }

    Vector3 MultiplyVector3(Vector3 v, Vector3 m)
    {
        float x = v.x * m.x;
        float y = v.y * m.y;
        float z = v.z * m.z;
        return new Vector3(x, y, z);
    }
}
