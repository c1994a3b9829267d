// Stand-in for the Unity engine: RenderSettings, the scene's global render settings (data holder).
namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    /// <summary>Scene fog and ambient settings.</summary>
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }
}
