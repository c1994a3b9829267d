// Stand-in for the Unity engine: Time, advanced by EngineLoop.Frame.
namespace UnityEngine
{
    /// <summary>Game time; deltaTime is the fixed step inside FixedUpdate.</summary>
    public static class Time
    {
        static float s_delta = 1f / 60f;
        static bool s_inFixed;
        public static float time { get; private set; }
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Internal here, while Unity exposes Time.maximumDeltaTime as a public setting.
        /// </summary>
        internal static float maximumDeltaTime = 1f / 3f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_delta = dt;
            time += s_delta;
        }
        internal static void BeginFixed() { s_inFixed = true; }
        internal static void EndFixed() => s_inFixed = false;
        internal static void Reset()
        {
            time = 0; s_delta = EngineLoop.deltaTime;
            frameCount = 0; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; s_inFixed = false;
        }
    }
}
