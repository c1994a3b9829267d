// Stand-in for the Unity engine: Sprite, a rectangle of a texture.
namespace UnityEngine
{
    /// <summary>Wraps a texture area.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
