// Stand-in for the Unity engine: RenderSettings, the scene's global render settings (data holder).
namespace UnityEngine
{

    /// <summary>Scene fog and ambient settings.</summary>
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
    }
}
