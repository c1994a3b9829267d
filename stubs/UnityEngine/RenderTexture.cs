// Stand-in for the Unity engine: RenderTexture, a render target (data holder; nothing is drawn).
namespace UnityEngine
{
    /// <summary>Render target description; Create/Release do nothing.</summary>
    public class RenderTexture : Texture
    {
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_width = width; m_height = height; this.depth = depth;
        }
        /// <summary>A new render texture with the same settings as the given one.</summary>
        public RenderTexture(RenderTexture other) : this(other.width, other.height, other.depth)
        {
            wrapMode = other.wrapMode;
        }

        public bool Create() => true;
        public void Release() { }
    }
}
