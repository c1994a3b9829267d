// Stand-in for the Unity engine: Mesh data (vertices, triangles, uv, normals, colors, bounds, skin weights).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Skin weight of one vertex (the first of the engine's four bones).</summary>
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }

    /// <summary>Geometry; array getters return copies as the engine does; setting triangles recomputes the bounds.</summary>
    public sealed class Mesh : Object
    {
        internal Vector3[] m_vertices = new Vector3[0];
        internal Vector3[] m_normals = new Vector3[0];
        internal Vector2[] m_uv = new Vector2[0];
        internal Color[] m_colors = new Color[0];
        internal BoneWeight[] m_boneWeights = new BoneWeight[0];
        internal Matrix4x4[] m_bindposes = new Matrix4x4[0];
        internal List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        internal int[] m_triangles = new int[0];
        Bounds m_bounds;

        public Mesh() { m_name = ""; }
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(m_vertices); set => m_vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_normals); set => m_normals = Copy(value); }
        public Vector2[] uv { get => Copy(m_uv); set => m_uv = Copy(value); }
        public Color[] colors { get => Copy(m_colors); set => m_colors = Copy(value); }
        public BoneWeight[] boneWeights { get => Copy(m_boneWeights); set => m_boneWeights = Copy(value); }
        public Matrix4x4[] bindposes { get => Copy(m_bindposes); set => m_bindposes = Copy(value); }
        public int vertexCount => m_vertices.Length;
        public Bounds bounds { get => m_bounds; set => m_bounds = value; }

        /// <summary>
        /// Indices are stored without any check against the vertex count or that their number is a
        /// multiple of three, while Unity refuses triangles that reference out-of-range vertices
        /// and logs an error.
        /// </summary>
        public int[] triangles { get => Copy(m_triangles); set { m_subMeshes = new List<int[]> { Copy(value) }; Rebuild(); RecalculateBounds(); } }
        public int subMeshCount
        {
            get => m_subMeshes.Count;
            set { while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]); if (value >= 0 && value < m_subMeshes.Count) m_subMeshes.RemoveRange(value, m_subMeshes.Count - value); Rebuild(); }
        }
        void Rebuild()
        {
            var l = new List<int>();
            foreach (var s in m_subMeshes) l.AddRange(s);
            m_triangles = l.ToArray();
        }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true)
        {
            // A submesh index at or past the current count grows subMeshCount here, while Unity
            // rejects an out-of-range submesh index with an error instead of adding submeshes.
            if (submesh >= m_subMeshes.Count) subMeshCount = submesh + 1;
            m_subMeshes[submesh] = Copy(triangles); Rebuild();
            if (calculateBounds) RecalculateBounds();
        }
        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_vertices); }

        /// <summary>Empties the mesh (keepVertexLayout is irrelevant here).</summary>
        public void Clear(bool keepVertexLayout = true)
        {
            // Vertices, normals and uv survive this Clear, unlike Unity's Mesh.Clear, which also
            // removes the vertex data.
            m_colors = new Color[0]; m_boneWeights = new BoneWeight[0]; m_subMeshes = new List<int[]> { new int[0] }; m_triangles = new int[0];
            m_bounds = default;
        }
        /// <summary>Axis-aligned box around all vertices.</summary>
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = default; return; }
            Vector3 mn = m_vertices[0], mx = m_vertices[0];
            foreach (var v in m_vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            m_bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.m_subMeshes = new List<int[]>();
            foreach (var s in m_subMeshes) m.m_subMeshes.Add((int[])s.Clone());
            return m;
        }
    }
}
