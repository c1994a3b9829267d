// Stand-in for the Unity engine: Material and Shader (property bags; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader reference.</summary>
    public class Shader : Object
    {
    }

    /// <summary>Named properties; what is set reads back.</summary>
    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material(Shader shader) { }
        /// <summary>A copy of another material: name and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            m_props = new Dictionary<string, object>(source.m_props);
        }
        internal override Object CloneAsset() => new Material(this);

        public Color color { get => m_props.TryGetValue("_Color", out var v) ? (Color)v : Color.white; set => m_props["_Color"] = value; }
        public Texture mainTexture { set => SetTexture("_MainTex", value); }
        public void SetFloat(string n, float f) => m_props[n] = f;
        public void SetTexture(string n, Texture t) => m_props[n] = t;
        public Texture GetTexture(string n) => m_props.TryGetValue(n, out var v) ? (Texture)v : null;
    }
}
