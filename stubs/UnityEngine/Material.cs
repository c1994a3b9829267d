// Stand-in for the Unity engine: Material and Shader (property bags; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader reference by name; Shader.Find always answers.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        internal static string NameOf(int id)
        {
            lock (ids) { foreach (var kv in ids) if (kv.Value == id) return kv.Key; }
            return "#" + id;
        }
    }

    /// <summary>Shader plus named properties; what is set reads back.</summary>
    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        HashSet<string> m_keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        /// <summary>A copy of another material: shader, properties and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            m_props = new Dictionary<string, object>(source.m_props);
            m_keywords = new HashSet<string>(source.m_keywords);
        }
        internal override Object CloneAsset() => new Material(this);

        T Get<T>(string n, T def) => m_props.TryGetValue(n, out var v) && v is T t ? t : def;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string n, Color c) => m_props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetFloat(string n, float f) => m_props[n] = f;
        public void SetInt(string n, int v) => m_props[n] = (float)v;
        public void SetTexture(string n, Texture t) => m_props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);

    }
}
