/*
 * Drives this transform from a reference joint in the same way as RetargetedJoint. Its rotation
 * multiplier, rotation offset, position multiplier and position offset come from the animation
 * offsets of this species' ooblet type for the given tag.
 */
using UnityEngine;

public class RetargetedJoint_New : MonoBehaviour
{
    public Transform referenceJoint;
    OobletJointAnimOffset offsets;
    public OobletSpecies species;
    public RetargetTag tag;

    private void Awake()
    {
        // The offsets are looked up once, so later changes to species or tag have no effect.
        offsets = OobletLibrary.Get().GetOobletType(species).animationOffsets.Get(tag);
    }

    void Update()
    {
        Rotation();
        Position();
    }

    private void Rotation()
    {
        if (Mathf.Abs(offsets.rotationMultiplier - 1f) < .01f)
        {
            transform.localRotation = referenceJoint.localRotation;
            transform.localRotation = transform.localRotation * Quaternion.Euler(offsets.rotationOffset);
            return;
        }
        transform.localRotation = Quaternion.LerpUnclamped(Quaternion.identity, referenceJoint.localRotation, offsets.rotationMultiplier);
        transform.localRotation = transform.localRotation * Quaternion.Euler(offsets.rotationOffset);

    }

    private void Position()
    {
            // There is no relative-joint mode here: position is always the reference position
            // scaled componentwise, plus the offset.
            transform.localPosition = MultiplyVector3(referenceJoint.localPosition, offsets.positionMultiplier);
            transform.localPosition += offsets.positionOffset;
    }

    Vector3 MultiplyVector3(Vector3 v, Vector3 m)
    {
        float x = v.x * m.x;
        float y = v.y * m.y;
        float z = v.z * m.z;
        return new Vector3(x, y, z);
    }
}
