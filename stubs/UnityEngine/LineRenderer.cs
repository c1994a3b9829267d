// Stand-in for the Unity engine: LineRenderer (data holder; nothing is drawn).
using System;

namespace UnityEngine
{

    /// <summary>A polyline: points, widths and colours read back as set.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = { Vector3.zero, new Vector3(0, 0, 1) };
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// <summary>Sets the first positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_positions, Math.Min(positions.Length, m_positions.Length));
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_positions.Length); Array.Copy(m_positions, positions, n); return n; }

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }
}
