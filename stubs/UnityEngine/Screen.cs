// Stand-in for the Unity engine: one 1920x1080 60 Hz monitor (Screen, Display, Resolution).
using System;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    /// <summary>Width, height and refresh rate of a screen mode.</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>The game window; SetResolution changes width/height/mode.</summary>
    public static class Screen
    {
        static readonly Resolution s_monitor = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => s_monitor;
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            s_monitor,
        };
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate = 0) { Screen.width = width; Screen.height = height; fullScreenMode = mode; }
        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; Display.Reset(); }
    }

    /// <summary>A monitor; there is one unless the host plugs in more (extra ones start inactive, as the engine's do).</summary>
    public class Display
    {
        public static Display[] displays = { new Display(true) };
        public Display(bool main = false) { active = main; }
        internal static void Reset() => displays = new[] { new Display(true) };
        public bool active { get; private set; }
        public void Activate() => active = true;
    }
}
