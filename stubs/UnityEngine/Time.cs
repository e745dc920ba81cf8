// Stand-in for Unity's Time: driven by EngineLoop.Step, not by the clock. Inside FixedUpdate,
// time and deltaTime report the fixed step, as in Unity.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static double s_time, s_unscaledTime, s_fixedTime;
        internal static float s_deltaTime, s_unscaledDeltaTime;
        internal static int s_frameCount;

        public static float time => EngineLoop.s_inFixed ? (float)s_fixedTime : (float)s_time;
        public static float deltaTime => EngineLoop.s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)s_unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frameCount;

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
