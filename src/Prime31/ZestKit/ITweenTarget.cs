/*
 * Generic contract, limited to value types, for setting and reading a tweened value.
 */
namespace Prime31.ZestKit
{
	public interface ITweenTarget<T> where T : struct
	{
		void setTweenedValue(T value);

		T getTweenedValue();

		object getTargetObject();
	}
}
