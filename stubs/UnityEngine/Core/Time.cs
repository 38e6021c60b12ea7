// Stand-in for UnityEngine.Time: simulated time, advanced by a fixed step each Engine.Frame().
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta, unscaledDelta, scaledTime, unscaledTimeValue, fixedTimeValue;
        internal static bool inFixedStep;
        internal static int frame;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => inFixedStep ? fixedTimeValue : scaledTime;
        public static float unscaledTime => unscaledTimeValue;
        /// <summary>
        /// Unlike Unity, where this reports real elapsed time, this stub returns the simulated
        /// unscaled time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTimeValue;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => frame;
        public static float timeScale { get; set; } = 1f;
    }
}
