// Stand-in for the Unity engine: ScreenCapture (there is no renderer: the capture is blank).
namespace UnityEngine
{
    /// <summary>Screenshots to PNG files.</summary>
    public static class ScreenCapture
    {
        /// <summary>Writes a black PNG of the screen's size to filename.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var t = new Texture2D(Screen.width, Screen.height);
            var black = new Color[t.width * t.height];
            System.Array.Fill(black, Color.black);
            t.SetPixels(black);
            System.IO.File.WriteAllBytes(filename, t.EncodeToPNG());
        }
    }
}
