// Stand-in for the Unity engine: renderers and mesh filters (data holders; nothing is drawn).
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Holds a mesh for the renderer; `mesh` makes an own copy of the shared mesh on first use.</summary>
    public sealed class MeshFilter : Component
    {
        Mesh m_shared;
        [NonSerialized] bool m_owned;
        public Mesh sharedMesh { get => m_shared; set { m_shared = value; m_owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (!m_owned) { m_shared = m_shared != null ? (Mesh)Instantiate(m_shared) : new Mesh(); m_owned = true; }
                return m_shared;
            }
            set { m_shared = value; m_owned = true; }
        }
    }

    /// <summary>Base of renderers: enabled flag, materials (the `material` getters copy the shared ones, as the engine does), bounds.</summary>
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] bool m_instanced;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial { get => m_materials.Length > 0 ? m_materials[0] : null; set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; } }
        void Instance()
        {
            if (m_instanced) return;
            for (int i = 0; i < m_materials.Length; i++)
                if (m_materials[i] != null) { var m = new Material(m_materials[i]); m.name = m_materials[i].name + " (Instance)"; m_materials[i] = m; }
            m_instanced = true;
        }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; m_instanced = true; }
        }

        internal virtual Bounds LocalBounds() { var mf = GetComponent<MeshFilter>(); return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }
        /// <summary>World axis-aligned bounds of the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var b = LocalBounds(); var f = new Affine(transform);
                return Geo.ToBounds(new Box(f.Point(b.center), f.x * b.extents.x, f.y * b.extents.y, f.z * b.extents.z));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>A renderer whose mesh is deformed by bones; BakeMesh gives the deformed mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>Fills mesh with the shared mesh as the bones place it, in this renderer's space (unit scale).</summary>
        public void BakeMesh(Mesh mesh)
        {
            var src = sharedMesh;
            mesh.Clear();
            if (src == null) return;
            var v = src.m_vertices; var n = src.m_normals; var bw = src.m_boneWeights; var bp = src.m_bindposes;
            var ov = new Vector3[v.Length]; var on = new Vector3[n.Length];
            bool skin = bw.Length == v.Length && bones != null && bones.Length > 0;
            Matrix4x4[] skinM = null;
            if (skin)
            {
                skinM = new Matrix4x4[bones.Length];
                for (int i = 0; i < bones.Length; i++)
                    skinM[i] = bones[i] != null ? bones[i].localToWorldMatrix * (i < bp.Length ? bp[i] : Matrix4x4.identity) : transform.localToWorldMatrix;
            }
            var t = transform; Quaternion inv = Quaternion.Inverse(t.rotation); Vector3 pos = t.position;
            for (int i = 0; i < v.Length; i++)
            {
                if (!skin) { ov[i] = v[i]; if (i < n.Length) on[i] = n[i]; continue; }
                var w = bw[i];
                Vector3 p = Vector3.zero, q = Vector3.zero;
                // Only each vertex's first bone influence is applied here, unlike Unity, which
                // blends the vertex's several bone weights.
                if (w.weight0 != 0 && w.boneIndex0 >= 0 && w.boneIndex0 < skinM.Length) { p = skinM[w.boneIndex0].MultiplyPoint3x4(v[i]) * w.weight0; if (i < n.Length) q = skinM[w.boneIndex0].MultiplyVector(n[i]) * w.weight0; }
                ov[i] = inv * (p - pos);
                if (i < n.Length) on[i] = (inv * q).normalized;
            }
            mesh.m_vertices = ov; mesh.m_normals = on;
            mesh.m_uv = (Vector2[])src.m_uv.Clone(); mesh.m_colors = (Color[])src.m_colors.Clone();
            mesh.subMeshCount = src.subMeshCount;
            for (int s = 0; s < src.subMeshCount; s++) mesh.SetTriangles(src.m_subMeshes[s], s, false);
            mesh.RecalculateBounds();
        }
    }
}
