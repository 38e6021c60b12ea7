// Stand-in for ZestKit's tween classes: a value tween advanced each frame by the ZestKit runner.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31.ZestKit
{
	/// <summary>
	/// ZestKit can hand finished tweens back to a pool for reuse through setRecycleTween, but this
	/// stub has no pool, and a stopped tween object can simply be started again.
	/// </summary>
	public abstract class Tween<T> : ITween<T> where T : struct
	{
		readonly ITweenTarget<T> target;
		readonly T toValue;
		T fromValue;
		readonly float duration;
		float delay;
		float delayLeft;
		float elapsed;
		EaseType easeType = ZestKit.defaultEaseType;
		AnimationCurve animationCurve;
		bool timeScaleIndependent;
		LoopType loopType;
		int loopsLeft;
		int loops;
		float delayBetweenLoops;
		bool reversed;
		bool running;
		bool paused;

		protected Tween(ITweenTarget<T> target, T to, float duration)
		{
			this.target = target;
			toValue = to;
			this.duration = duration;
		}

		protected abstract T lerp(T from, T to, float t);

		/// <summary>
		/// Nothing in this stub sets context, so it stays null, whereas ZestKit tweens receive one
		/// through setContext.
		/// </summary>
		public object context { get; private set; }

		public ITween<T> setEaseType(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public ITween<T> setDelay(float delay)
		{
			this.delay = delay;
			return this;
		}

		public ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f)
		{
			this.loopType = loopType;
			this.loops = loopType == LoopType.None ? 0 : Math.Max(0, loops);
			this.delayBetweenLoops = delayBetweenLoops;
			return this;
		}

		public ITween<T> setIsTimeScaleIndependent()
		{
			timeScaleIndependent = true;
			return this;
		}

		public ITween<T> setAnimationCurve(AnimationCurve animationCurve)
		{
			this.animationCurve = animationCurve;
			return this;
		}

		// Starts (or restarts) from the target's current value.
		public void start()
		{
			fromValue = target.getTweenedValue();
			elapsed = 0f;
			delayLeft = delay;
			loopsLeft = loops;
			reversed = false;
			paused = false;
			running = true;
			ZestKit.runner().add(this);
		}

		public void pause() => paused = true;

		public void resume() => paused = false;

		/// <summary>
		/// ZestKit tweens can carry a completion handler, but this stub has none, so bringing a
		/// tween to completion only writes its final value.
		/// </summary>
		public void stop(bool bringToCompletion = false)
		{
			if (!running)
				return;
			running = false;
			ZestKit.existingRunner()?.remove(this);
			if (bringToCompletion && !targetDestroyed())
				target.setTweenedValue(finalValue());
		}

		public bool isRunning() => running;

		public object getTargetObject() => target.getTargetObject();

		public void jumpToElapsedTime(float elapsedTime)
		{
			elapsed = Mathf.Clamp(elapsedTime, 0f, duration);
			if (!targetDestroyed())
				target.setTweenedValue(valueAt(elapsed));
		}

		public IEnumerator waitForCompletion()
		{
			while (running)
				yield return null;
		}

		public bool tick()
		{
			if (!running)
				return true;
			if (paused)
				return false;
			// Babysitter: a tween whose target was destroyed just ends.
			if (targetDestroyed())
			{
				running = false;
				return true;
			}
			float dt = timeScaleIndependent ? Time.unscaledDeltaTime : Time.deltaTime;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f)
					return false;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			elapsed += dt;
			if (elapsed < duration)
			{
				target.setTweenedValue(valueAt(elapsed));
				return false;
			}
			// A leg ends where its curve ends (a hop curve comes back down); without one, at the leg's end.
			target.setTweenedValue(animationCurve != null ? valueAt(duration) : legEnd());
			if (loopsLeft > 0)
			{
				loopsLeft--;
				if (loopType == LoopType.PingPong)
					reversed = !reversed;
				elapsed = delayBetweenLoops > 0f ? 0f : Mathf.Min(elapsed - duration, duration);
				delayLeft = delayBetweenLoops;
				return false;
			}
			running = false;
			return true;
		}

		bool targetDestroyed()
		{
			object o = target.getTargetObject();
			return o is UnityEngine.Object uo && uo == null;
		}

		T legEnd() => reversed ? fromValue : toValue;

		T finalValue()
		{
			if (loopType == LoopType.PingPong && loopsLeft % 2 == 1)
				return reversed ? toValue : fromValue;
			return legEnd();
		}

		T valueAt(float t)
		{
			float f;
			if (duration <= 0f)
				f = animationCurve != null ? animationCurve.Evaluate(1f) : 1f;
			else if (animationCurve != null)
				f = animationCurve.Evaluate(t / duration);
			else
				f = EaseHelper.ease(easeType, t, duration);
			return reversed ? lerp(toValue, fromValue, f) : lerp(fromValue, toValue, f);
		}
	}

	// Reads and writes a tweened value through two delegates; the target object is what StopOn matches.
	public class PropertyTarget<T> : ITweenTarget<T> where T : struct
	{
		readonly object targetObject;
		readonly Func<T> getter;
		readonly Action<T> setter;

		public PropertyTarget(object targetObject, Func<T> getter, Action<T> setter)
		{
			this.targetObject = targetObject;
			this.getter = getter;
			this.setter = setter;
		}

		public void setTweenedValue(T value) => setter(value);

		public T getTweenedValue() => getter();

		public object getTargetObject() => targetObject;
	}

	public class FloatTween : Tween<float>
	{
		public FloatTween(ITweenTarget<float> target, float to, float duration) : base(target, to, duration) { }

		protected override float lerp(float a, float b, float t) => a + (b - a) * t;
	}

	public class Vector2Tween : Tween<Vector2>
	{
		public Vector2Tween(ITweenTarget<Vector2> target, Vector2 to, float duration) : base(target, to, duration) { }

		protected override Vector2 lerp(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
	}

	public class Vector3Tween : Tween<Vector3>
	{
		public Vector3Tween(ITweenTarget<Vector3> target, Vector3 to, float duration) : base(target, to, duration) { }

		protected override Vector3 lerp(Vector3 a, Vector3 b, float t) =>
			new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	public class ColorTween : Tween<Color>
	{
		public ColorTween(ITweenTarget<Color> target, Color to, float duration) : base(target, to, duration) { }

		protected override Color lerp(Color a, Color b, float t) =>
			new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	public class QuaternionTween : Tween<Quaternion>
	{
		public QuaternionTween(ITweenTarget<Quaternion> target, Quaternion to, float duration) : base(target, to, duration) { }

		// Normalized lerp along the shorter arc; t may leave 0..1 for overshooting eases.
		protected override Quaternion lerp(Quaternion a, Quaternion b, float t)
		{
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float s = dot < 0f ? -1f : 1f;
			float x = a.x + (s * b.x - a.x) * t, y = a.y + (s * b.y - a.y) * t;
			float z = a.z + (s * b.z - a.z) * t, w = a.w + (s * b.w - a.w) * t;
			float len = Mathf.Sqrt(x * x + y * y + z * z + w * w);
			if (len < 1e-6f)
				return b;
			return new Quaternion(x / len, y / len, z / len, w / len);
		}
	}
}
