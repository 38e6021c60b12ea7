/*
 * Three loop modes; None is zero and therefore the default value.
 */
namespace Prime31.ZestKit
{
	public enum LoopType
	{
		None,
		RestartFromBeginning,
		PingPong
	}
}
