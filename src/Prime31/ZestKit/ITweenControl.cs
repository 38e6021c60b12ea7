/*
 * Extends ITweenable with a context object, elapsed-time jumps, an IEnumerator completion wait and
 * target access.
 */
using System.Collections;

namespace Prime31.ZestKit
{
	public interface ITweenControl : ITweenable
	{
		object context { get; }

		void jumpToElapsedTime(float elapsedTime);

		IEnumerator waitForCompletion();

		object getTargetObject();
	}
}
