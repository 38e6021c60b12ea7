// Stand-in for UnityEngine.Time: simulated time, advanced by a fixed step each Engine.Frame().
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta, unscaledDelta, scaledTime, unscaledTimeValue, fixedTimeValue, levelLoadTime;
        internal static bool inFixedStep;
        internal static int frame;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float smoothDeltaTime => scaledDelta;
        public static float time => inFixedStep ? fixedTimeValue : scaledTime;
        public static float unscaledTime => unscaledTimeValue;
        public static float realtimeSinceStartup => unscaledTimeValue;
        public static double realtimeSinceStartupAsDouble => unscaledTimeValue;
        public static double timeAsDouble => time;
        public static float fixedTime => fixedTimeValue;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeSinceLevelLoad => scaledTime - levelLoadTime;
        public static int frameCount => frame;
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
    }
}
