/*
 * Five transform target kinds; Position is zero and hence the default.
 */
namespace Prime31.ZestKit
{
	public enum TransformTargetType
	{
		Position,
		LocalPosition,
		LocalScale,
		EulerAngles,
		LocalEulerAngles
	}
}
