// Stand-in for the Unity engine: ScreenCapture (there is no renderer: the capture is blank).
namespace UnityEngine
{
    /// <summary>Screenshots to PNG files.</summary>
    public static class ScreenCapture
    {
        /// <summary>Writes a black PNG of the screen's size (times superSize) to path.</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int s = System.Math.Max(1, superSize);
            var t = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGB24, false);
            var black = new Color[t.width * t.height];
            System.Array.Fill(black, Color.black);
            t.SetPixels(black);
            System.IO.File.WriteAllBytes(filename, t.EncodeToPNG());
        }
    }
}
