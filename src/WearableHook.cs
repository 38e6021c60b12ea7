/// <summary>
/// Nine hook values, from spine2 at zero to rightHand at eight.
/// </summary>
public enum WearableHook
{
	spine2,
	neck,
	head,
	leftFoot,
	leftLowerLeg,
	rightFoot,
	rightLowerLeg,
	spine0,
	rightHand
}
