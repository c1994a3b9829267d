// Stand-in for the Unity engine: Time, advanced by EngineLoop.Frame.
namespace UnityEngine
{
    /// <summary>Game time; deltaTime is the fixed step inside FixedUpdate.</summary>
    public static class Time
    {
        static float s_delta = 1f / 60f, s_unscaledDelta = 1f / 60f, s_fixedTime;
        static bool s_inFixed;
        public static float time { get; private set; }
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float maximumDeltaTime = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_unscaledDelta = dt;
            s_delta = dt * timeScale;
            time += s_delta;
        }
        internal static void BeginFixed() { s_inFixed = true; s_fixedTime += fixedDeltaTime; }
        internal static void EndFixed() => s_inFixed = false;
        internal static void Reset()
        {
            time = s_fixedTime = 0; s_delta = s_unscaledDelta = EngineLoop.deltaTime;
            frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; s_inFixed = false;
        }
    }
}
