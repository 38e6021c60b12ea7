/*
 * After animation each frame, adds a rotation offset to this joint, or replaces its rotation with
 * the offset when lockToRotation is set, and always adds a position offset.
 */
using UnityEngine;

public class OffsetCharacterJoint : MonoBehaviour
{
    public Vector3 rotOffset;
    public Vector3 posOffset;
    public bool lockToRotation;
    void LateUpdate()
    {
        if (!lockToRotation)
            transform.localRotation *= Quaternion.Euler(rotOffset);
        else
            transform.localRotation = Quaternion.Euler(rotOffset);

        // The position offset is always added to the current local position.
        transform.localPosition += posOffset;
    }
}
