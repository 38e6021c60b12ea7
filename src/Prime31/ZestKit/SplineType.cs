/*
 * Five spline kinds; StraightLine is zero and therefore the default value.
 */
namespace Prime31.ZestKit
{
	public enum SplineType
	{
		StraightLine,
		QuadraticBezier,
		CubicBezier,
		CatmullRom,
		Bezier
	}
}
