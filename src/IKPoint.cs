/*
 * Aims the right hand at the pointAt transform through Animator IK. Position and rotation weights
 * are 1 while a target is set and 0 otherwise. The hand rotation follows the right forearm, which
 * is found by a fixed bone path on each IK pass, turned -90 degrees about X.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKPoint : MonoBehaviour
{
    protected Animator animator;

    public Transform pointAt;

    void Start ()
	{
		animator = GetComponent<Animator>();
	}

    void OnAnimatorIK()
    {
        if (animator)
        {
            if (pointAt != null)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);

                animator.SetIKPosition(AvatarIKGoal.RightHand, pointAt.position);
                animator.SetIKRotation(AvatarIKGoal.RightHand, RightForearm().rotation * Quaternion.Euler(-90,0,0));
            }
            else
            {
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
            }
        }
    }

    Transform RightForearm()
    {
        return transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm");
    }
}
