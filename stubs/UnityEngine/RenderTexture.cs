// Stand-in for the Unity engine: RenderTexture, a render target (data holder; nothing is drawn).
namespace UnityEngine
{
    public enum RenderTextureFormat { Default = 7 }

    /// <summary>Render target description; Create/Release only track the created state.</summary>
    public class RenderTexture : Texture
    {
        bool m_created;
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width; m_height = height; this.depth = depth; this.format = format;
        }
        /// <summary>A new render texture with the same settings as the given one.</summary>
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth, other.format)
        {
            antiAliasing = other.antiAliasing; filterMode = other.filterMode; wrapMode = other.wrapMode;
        }

        public bool Create() { m_created = true; return true; }
        public void Release() => m_created = false;
    }
}
