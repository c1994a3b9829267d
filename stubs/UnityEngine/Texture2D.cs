// Stand-in for the Unity engine: Texture, Texture2D and their enums; PNG/JPG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only Repeat and Clamp exist in this stub; Unity's TextureWrapMode also has Mirror and
    /// MirrorOnce.
    /// </summary>
    public enum TextureWrapMode { Repeat, Clamp }

    /// <summary>Base of textures: size and wrap mode.</summary>
    public class Texture : Object
    {
        internal int m_width, m_height;
        public int width => m_width;
        public int height => m_height;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>CPU-side image: pixels stored bottom row first, as the engine does.</summary>
    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height) { Init(width, height); }

        void Init(int w, int h)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture size must be positive");
            m_width = w; m_height = h; m_pixels = new Color[w * h];
        }

        int Wrap(int v, int n)
        {
            if (wrapMode == TextureWrapMode.Clamp || n == 0) return Math.Clamp(v, 0, Math.Max(0, n - 1));
            return ((v % n) + n) % n;
        }

        Color GetPixel(int x, int y) => m_pixels.Length == 0 ? Color.clear : m_pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)];
        /// <summary>Bilinear sample at normalized coordinates (0,0 = bottom left).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
            int x0 = (int)MathF.Floor(fx), y0 = (int)MathF.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < m_pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_pixels, m_pixels.Length);
        }


        /// <summary>Decodes PNG/JPG data and replaces size and pixels; false when the data is not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            Init(img.Width, img.Height);
            var d = img.Data;
            for (int y = 0; y < m_height; y++)
            {
                int src = (m_height - 1 - y) * m_width * 4, dst = y * m_width;
                for (int x = 0; x < m_width; x++, src += 4)
                    m_pixels[dst + x] = new Color(d[src] / 255f, d[src + 1] / 255f, d[src + 2] / 255f, d[src + 3] / 255f);
            }
            return true;
        }

        // Rows top-down as the encoders expect, 3 or 4 bytes per pixel.
        byte[] Bytes(int comp)
        {
            var b = new byte[m_width * m_height * comp];
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                {
                    Color32 c = m_pixels[(m_height - 1 - y) * m_width + x];
                    int o = (y * m_width + x) * comp;
                    b[o] = c.r; b[o + 1] = c.g; b[o + 2] = c.b;
                    if (comp == 4) b[o + 3] = c.a;
                }
            return b;
        }
        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(Bytes(4), m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG()
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(Bytes(3), m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, 75);
            return ms.ToArray();
        }
    }
}
