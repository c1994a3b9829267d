// Stand-in for the Unity engine: Rect, a 2D rectangle.
using System;

namespace UnityEngine
{
    /// <summary>Axis-aligned rectangle from (x, y) with width and height.</summary>
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
