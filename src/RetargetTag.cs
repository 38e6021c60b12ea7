/// <summary>
/// Fourteen retarget tags; body is zero and the default, while unknown sits at nine.
/// </summary>
public enum RetargetTag
{
	body,
	leftLeg,
	leftArm,
	rightLeg,
	rightArm,
	leftLowerLeg,
	rightLowerLeg,
	rightFoot,
	leftFoot,
	unknown,
	leftArmB,
	rightArmB,
	leftArmC,
	rightArmC
}
