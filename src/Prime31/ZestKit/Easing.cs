/*
 * Maps elapsed time t over duration d to eased progress, with one nested static class per curve
 * family. Each method normalizes t/d first, so results fit any duration; most give 0 at t=0 and 1
 * at t=d, while Back and Elastic leave 0–1 part-way and Punch ends back at 0. Nothing holds state,
 * and only Bounce's methods call one another. d must be nonzero: float division by zero yields
 * infinity or NaN, not an exception.
 */
using UnityEngine;

namespace Prime31.ZestKit
{
	public static class Easing
	{
		public static class Linear
		{
			public static float EaseNone(float t, float d)
			{
				// Plain proportion with no clamping: t=1.5, d=3 gives 0.5, and t past d gives
				// values above 1.
				return t / d;
			}
		}

		public static class Quadratic
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				// t is overwritten with the normalized value x, so the result is x²; x=0.5 gives
				// 0.25.
				t = num;
				return num * t;
			}

			public static float EaseOut(float t, float d)
			{
				float num = -1f;
				float num2 = t / d;
				t = num2;
				// Equals x(2−x): x=0.5 gives −1×0.5×(−1.5)=0.75.
				return num * num2 * (t - 2f);
			}

			public static float EaseInOut(float t, float d)
			{
				// Rescales so the midpoint is 1; at t=0.75d, num=1.5 and num3=0.5, giving
				// −0.5×(0.5×−1.5−1)=0.875.
				float num = t / (d / 2f);
				if (num < 1f)
				{
					return 0.5f * num * num;
				}
				float num2 = -0.5f;
				float num3 = num - 1f;
				num = num3;
				return num2 * (num3 * (num - 2f) - 1f);
			}
		}

		public static class Back
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				t = num;
				// 2.70158 is 1.70158+1, so this is x²((s+1)x−s) with s=1.70158; it dips below 0
				// before reaching 1 at x=1.
				return num * t * (2.70158f * t - 1.70158f);
			}

			public static float EaseOut(float t, float d)
			{
				float num = t / d - 1f;
				t = num;
				return num * t * (2.70158f * t + 1.70158f) + 1f;
			}

			public static float EaseInOut(float t, float d)
			{
				float num = 1.70158f;
				float num2 = t / (d / 2f);
				if (num2 < 1f)
				{
					float num3 = 0.5f;
					float num4 = num2 * num2;
					// Scaling by 1.525 gives s≈2.5949; num is reassigned so the trailing −num term
					// also uses the scaled value.
					float num5 = num * 1.525f;
					num = num5;
					return num3 * (num4 * ((num5 + 1f) * num2 - num));
				}
				float num6 = 0.5f;
				float num7 = num2 - 2f;
				num2 = num7;
				float num8 = num7 * num2;
				float num9 = num * 1.525f;
				num = num9;
				return num6 * (num8 * ((num9 + 1f) * num2 + num) + 2f);
			}
		}

		public static class Bounce
		{
			public static float EaseOut(float t, float d)
			{
				float num = t / d;
				t = num;
				// Four parabolas break at 4/11, 8/11 and 10/11 with peaks 0.75, 0.9375 and
				// 0.984375; x=0.5 takes the second: 7.5625×(−0.04545)²+0.75=0.765625.
				if (num < 0.36363636363636365)
				{
					return 7.5625f * t * t;
				}
				if (t < 0.7272727272727273)
				{
					float num2 = 7.5625f;
					float num3 = t - 0.54545456f;
					t = num3;
					return num2 * num3 * t + 0.75f;
				}
				if (t < 0.9090909090909091)
				{
					float num4 = 7.5625f;
					float num5 = t - 0.8181818f;
					t = num5;
					return num4 * num5 * t + 0.9375f;
				}
				float num6 = 7.5625f;
				float num7 = t - 0.95454544f;
				t = num7;
				return num6 * num7 * t + 0.984375f;
			}

			public static float EaseIn(float t, float d)
			{
				// Mirrors EaseOut in time and value, so the bounces come first; t=0 gives
				// 1−EaseOut(d,d)=0.
				return 1f - EaseOut(d - t, d);
			}

			public static float EaseInOut(float t, float d)
			{
				// Each half runs the full curve at double speed, scaled into 0–0.5 or 0.5–1.
				if (t < d / 2f)
				{
					return EaseIn(t * 2f, d) * 0.5f;
				}
				return EaseOut(t * 2f - d, d) * 0.5f + 0.5f;
			}
		}

		public static class Circular
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				t = num;
				// Computes 1−√(1−x²); beyond t=d the root's argument goes negative and Mathf.Sqrt
				// returns NaN.
				return 0f - (Mathf.Sqrt(1f - num * t) - 1f);
			}

			public static float EaseOut(float t, float d)
			{
				float num = 1f;
				float num2 = t / d - 1f;
				t = num2;
				return Mathf.Sqrt(num - num2 * t);
			}

			public static float EaseInOut(float t, float d)
			{
				float num = t / (d / 2f);
				if (num < 1f)
				{
					return -0.5f * (Mathf.Sqrt(1f - num * num) - 1f);
				}
				float num2 = 0.5f;
				float num3 = 1f;
				float num4 = num - 2f;
				num = num4;
				return num2 * (Mathf.Sqrt(num3 - num4 * num) + 1f);
			}
		}

		public static class Cubic
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				t = num;
				return num * t * t;
			}

			public static float EaseOut(float t, float d)
			{
				float num = t / d - 1f;
				// Shifted cube (x−1)³+1: x=0.5 gives −0.125+1=0.875.
				t = num;
				return num * t * t + 1f;
			}

			public static float EaseInOut(float t, float d)
			{
				float num = t / (d / 2f);
				if (num < 1f)
				{
					return 0.5f * num * num * num;
				}
				float num2 = 0.5f;
				float num3 = num - 2f;
				num = num3;
				return num2 * (num3 * num * num + 2f);
			}
		}

		public class Elastic
		{
			public static float EaseIn(float t, float d)
			{
				if (t == 0f)
				{
					return 0f;
				}
				float num = (t /= d);
				if (num == 1f)
				{
					return 1f;
				}
				// Period is 0.3·d with a quarter-period phase; t·d turns normalized t back into
				// time, so d cancels and the oscillation count doesn't depend on duration.
				float num2 = d * 0.3f;
				float num3 = 10f;
				float num4 = t - 1f;
				t = num4;
				return 0f - (Mathf.Pow(2f, num3 * num4) * Mathf.Sin((t * d - (num2 / 4f)) * 6.28318548f / num2));
			}

			public static float EaseOut(float t, float d)
			{
				if (t == 0f)
				{
					return 0f;
				}
				float num = (t /= d);
				if (num == 1f)
				{
					return 1f;
				}
				float num2 = d * 0.3f;
				float num3 = num2 / 4f;
				// 2^(−10x) damps the sine around 1: x=0.5 gives 0.03125×sin(150°)=0.015625, so
				// 1.015625.
				return 1f * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - num3) * 6.28318548f / num2) + 1f;
			}

			public static float EaseInOut(float t, float d)
			{
				if (t == 0f)
				{
					return 0f;
				}
				float num = (t /= d / 2f);
				if (num == 2f)
				{
					return 1f;
				}
				// t now spans 0–2, hence the end check against 2; the period widens to 0.45·d.
				float num2 = d * 0.45000002f;
				float num3 = num2 / 4f;
				if (num < 1f)
				{
					float num4 = 10f;
					float num5 = t - 1f;
					t = num5;
					return -0.5f * (Mathf.Pow(2f, num4 * num5) * Mathf.Sin((t * d - num3) * 6.28318548f / num2));
				}
				float num6 = -10f;
				float num7 = t - 1f;
				t = num7;
				return Mathf.Pow(2f, num6 * num7) * Mathf.Sin((t * d - num3) * 6.28318548f / num2) * 0.5f + 1f;
			}

			public static float Punch(float t, float d)
			{
				if (t == 0f)
				{
					return 0f;
				}
				float num = (t /= d);
				if (num == 1f)
				{
					return 0f;
				}
				// Uses normalized t directly in the sine, with period 0.3; the decaying wobble
				// starts and ends at 0.
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 6.28318548f / 0.3f);
			}
		}

		public static class Exponential
		{
			public static float EaseIn(float t, float d)
			{
				if (t != 0f)
				{
					// t=0 is special-cased because the formula there gives 2^−10, about 0.001, not
					// 0.
					return Mathf.Pow(2f, 10f * (t / d - 1f));
				}
				return 0f;
			}

			public static float EaseOut(float t, float d)
			{
				if (t != d)
				{
					return (0f - Mathf.Pow(2f, -10f * t / d)) + 1f;
				}
				return 1f;
			}

			public static float EaseInOut(float t, float d)
			{
				if (t == 0f)
				{
					return 0f;
				}
				if (t == d)
				{
					return 1f;
				}
				float num = t / (d / 2f);
				if (num < 1f)
				{
					return 0.5f * Mathf.Pow(2f, 10f * (num - 1f));
				}
				// num−1 runs 0–1 here, so 0.5(2−2^(−10·(num−1))) climbs from 0.5 toward 1.
				return 0.5f * (0f - Mathf.Pow(2f, -10f * (num = num - 1f)) + 2f);
			}
		}

		public static class Quartic
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				t = num;
				return num * t * t * t;
			}

			public static float EaseOut(float t, float d)
			{
				float num = -1f;
				float num2 = t / d - 1f;
				t = num2;
				return num * (num2 * t * t * t - 1f);
			}

			public static float EaseInOut(float t, float d)
			{
				// Rescales t itself to 0–2, then shifts it by −2 for the second half.
				t /= d / 2f;
				if (t < 1f)
				{
					return 0.5f * t * t * t * t;
				}
				t -= 2f;
				return -0.5f * (t * t * t * t - 2f);
			}
		}

		public static class Quintic
		{
			public static float EaseIn(float t, float d)
			{
				float num = t / d;
				t = num;
				return num * t * t * t * t;
			}

			public static float EaseOut(float t, float d)
			{
				float num = t / d - 1f;
				t = num;
				return num * t * t * t * t + 1f;
			}

			public static float EaseInOut(float t, float d)
			{
				float num = t / (d / 2f);
				if (num < 1f)
				{
					return 0.5f * num * num * num * num * num;
				}
				float num2 = 0.5f;
				float num3 = num - 2f;
				num = num3;
				return num2 * (num3 * num * num * num * num + 2f);
			}
		}

		public static class Sinusoidal
		{
			public static float EaseIn(float t, float d)
			{
				// A quarter cosine cycle, 1.57079637 being π/2: x=0.5 gives 1−cos(45°)≈0.293.
				return -1f * Mathf.Cos(t / d * 1.57079637f) + 1f;
			}

			public static float EaseOut(float t, float d)
			{
				return Mathf.Sin(t / d * 1.57079637f);
			}

			public static float EaseInOut(float t, float d)
			{
				// Half a cosine cycle over the duration gives a symmetric S curve, 0.5 at t=d/2.
				return -0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f);
			}
		}
	}
}
