// Stand-in for the Unity engine: Texture, Texture2D and their enums; PNG/JPG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB565 = 7, DXT1 = 10 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }

    /// <summary>Base of textures: size and sampling settings.</summary>
    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>CPU-side image: pixels stored bottom row first, as the engine does.</summary>
    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height, textureFormat); }

        void Init(int w, int h, TextureFormat f)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture size must be positive");
            m_width = w; m_height = h; format = f; m_pixels = new Color[w * h];
        }
        public override int width { get => m_width; set => throw new InvalidOperationException("Can't set texture width."); }
        public override int height { get => m_height; set => throw new InvalidOperationException("Can't set texture height."); }


        int Wrap(int v, int n)
        {
            if (wrapMode == TextureWrapMode.Clamp || n == 0) return Math.Clamp(v, 0, Math.Max(0, n - 1));
            int r = ((v % n) + n) % n;
            if (wrapMode == TextureWrapMode.Mirror && (((v < 0 ? -v - 1 : v) / n) & 1) == 1) r = n - 1 - r;
            return r;
        }

        public Color GetPixel(int x, int y) => m_pixels.Length == 0 ? Color.clear : m_pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)];
        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = c;
        }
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
        public void SetPixels(int x, int y, int w, int h, Color[] colors)
        {
            for (int j = 0; j < h; j++) Array.Copy(colors, j * w, m_pixels, (y + j) * m_width + x, w);
        }


        /// <summary>Decodes PNG/JPG data and replaces size and pixels; false when the data is not an image.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            Init(img.Width, img.Height, img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue ? TextureFormat.RGB24 : TextureFormat.RGBA32);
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
        bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1;

        public byte[] EncodeToPNG()
        {
            int comp = HasAlpha ? 4 : 3;
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(Bytes(comp), m_width, m_height,
                comp == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(Bytes(3), m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Math.Clamp(quality, 1, 100));
            return ms.ToArray();
        }
    }
}
