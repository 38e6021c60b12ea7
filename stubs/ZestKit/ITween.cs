// Stand-in for ZestKit's tween interfaces: ITweenable (the base of src's ITweenControl) and the fluent ITween<T>.
using UnityEngine;

namespace Prime31.ZestKit
{
	public interface ITweenable
	{
		// Advances the tween by one frame; true when it has finished.
		bool tick();

		void start();

		void pause();

		void resume();

		void stop(bool bringToCompletion = false);

		bool isRunning();
	}

	public interface ITween<T> : ITweenControl where T : struct
	{
		ITween<T> setEaseType(EaseType easeType);

		ITween<T> setDelay(float delay);

		ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f);

		ITween<T> setIsTimeScaleIndependent();

		ITween<T> setAnimationCurve(AnimationCurve animationCurve);
	}
}
