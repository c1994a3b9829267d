// Stand-in for the Unity engine: Gradient with its colour and alpha keys.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour over 0..1 from colour keys and alpha keys (white, opaque by default).</summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] cKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] aKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])cKeys.Clone(); set => cKeys = Sorted(value, k => k.time); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])aKeys.Clone(); set => aKeys = Sorted(value, k => k.time); }
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }

        static T[] Sorted<T>(T[] keys, Func<T, float> t)
        {
            var k = (T[])keys.Clone();
            Array.Sort(k, (p, q) => t(p).CompareTo(t(q)));
            return k;
        }

        /// <summary>The colour at time t (clamped to 0..1).</summary>
        public Color Evaluate(float t)
        {
            t = Mathf.Clamp01(t);
            Color c = Color.white;
            if (cKeys.Length > 0)
            {
                int i = Seg(cKeys.Length, j => cKeys[j].time, t, out float f);
                c = i < 0 ? cKeys[~i].color : Color.LerpUnclamped(cKeys[i].color, cKeys[i + 1].color, f);
            }
            if (aKeys.Length > 0)
            {
                int i = Seg(aKeys.Length, j => aKeys[j].time, t, out float f);
                c.a = i < 0 ? aKeys[~i].alpha : Mathf.LerpUnclamped(aKeys[i].alpha, aKeys[i + 1].alpha, f);
            }
            return c;
        }

        // Segment index holding t with the blend factor, or ~index of the key to use as it is.
        int Seg(int n, Func<int, float> time, float t, out float f)
        {
            f = 0f;
            if (t <= time(0)) return ~0;
            for (int i = 0; i < n - 1; i++)
            {
                if (t > time(i + 1)) continue;
                if (mode == GradientMode.Fixed) return ~(i + 1);
                float span = time(i + 1) - time(i);
                f = span > 0f ? (t - time(i)) / span : 1f;
                return i;
            }
            return ~(n - 1);
        }
    }
}
