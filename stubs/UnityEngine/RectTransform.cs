// Stand-in for the Unity engine: RectTransform, a Transform with a rectangle size.
namespace UnityEngine
{
    /// <summary>A Transform with the size of its UI rectangle.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        internal RectTransform() { }
    }
}
