// Stand-in for the Unity engine: LineRenderer (data holder; nothing is drawn).
using System;

namespace UnityEngine
{
    public enum LineAlignment { View, TransformZ }

    /// <summary>A polyline: points, widths and colours read back as set.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = { Vector3.zero, new Vector3(0, 0, 1) };
        Gradient m_gradient = new Gradient();
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; }

        public int positionCount
        {
            get => m_positions.Length;
            set { var p = m_positions; Array.Resize(ref p, Math.Max(0, value)); m_positions = p; }
        }
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];
        /// <summary>Sets the first positionCount points from the array.</summary>
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_positions, Math.Min(positions.Length, m_positions.Length));
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_positions.Length); Array.Copy(m_positions, positions, n); return n; }

        /// <summary>The colour along the line; startColor/endColor are its two ends.</summary>
        public Gradient colorGradient
        {
            get { var g = new Gradient(); g.SetKeys(m_gradient.colorKeys, m_gradient.alphaKeys); g.mode = m_gradient.mode; return g; }
            set { m_gradient = new Gradient(); m_gradient.SetKeys(value.colorKeys, value.alphaKeys); m_gradient.mode = value.mode; }
        }
        public Color startColor { get => m_gradient.Evaluate(0f); set => SetEnds(value, endColor); }
        public Color endColor { get => m_gradient.Evaluate(1f); set => SetEnds(startColor, value); }
        void SetEnds(Color s, Color e) => m_gradient.SetKeys(
            new[] { new GradientColorKey(s, 0f), new GradientColorKey(e, 1f) },
            new[] { new GradientAlphaKey(s.a, 0f), new GradientAlphaKey(e.a, 1f) });
    }
}
