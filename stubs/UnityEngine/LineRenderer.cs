// Stand-in for the Unity engine: LineRenderer (data holder; nothing is drawn).
using System;

namespace UnityEngine
{

    /// <summary>A polyline: points, widths and colours read back as set.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = { Vector3.zero, new Vector3(0, 0, 1) };
        Gradient m_gradient = new Gradient();
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// <summary>Sets the first positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_positions, Math.Min(positions.Length, m_positions.Length));
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_positions.Length); Array.Copy(m_positions, positions, n); return n; }

        public Color startColor { get => m_gradient.Evaluate(0f); set => SetEnds(value, endColor); }
        public Color endColor { get => m_gradient.Evaluate(1f); set => SetEnds(startColor, value); }
        void SetEnds(Color s, Color e) => m_gradient.SetKeys(
            new[] { new GradientColorKey(s, 0f), new GradientColorKey(e, 1f) },
            new[] { new GradientAlphaKey(s.a, 0f), new GradientAlphaKey(e.a, 1f) });
    }
}
