// Stand-in for the Unity engine: colliders (box, sphere, mesh) answering the physics queries.
using System;

namespace UnityEngine
{
    /// <summary>A collision shape on an object; Physics queries test it in world space.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => m_gameObject?.GetComponentInParent<Rigidbody>(true);
        public Bounds bounds => enabled && m_gameObject.activeInHierarchy ? Geo.ToBounds(Geo.Aabb(WorldBox())) : new Bounds(Vector3.zero, Vector3.zero);

        internal virtual Box WorldBox() => new Box(transform.position, Vector3.zero, Vector3.zero, Vector3.zero);
        internal virtual bool RaycastWorld(Ray ray, float max, out RaycastHit hit)
        {
            hit = default;
            if (!Geo.RayBox(WorldBox(), ray, max, out var t, out var n)) return false;
            hit = Hit(ray, t, n);
            return true;
        }
        internal virtual bool OverlapsSphere(Vector3 p, float r) => (ClosestPoint(p) - p).sqrMagnitude <= r * r;
        internal virtual bool OverlapsBox(Box b) => WorldBox().Overlaps(b);
        internal RaycastHit Hit(Ray ray, float t, Vector3 n) => new RaycastHit { m_Collider = this, distance = t, point = ray.GetPoint(t), normal = n };

        /// <summary>Nearest point of the shape to position (position itself when inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position) => WorldBox().Closest(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => Geo.Aabb(WorldBox()).Closest(position);
    }

    /// <summary>Box of the given size around center, in the object's local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Box WorldBox()
        {
            var f = new Affine(transform);
            return new Box(f.Point(center), f.x * (size.x / 2), f.y * (size.y / 2), f.z * (size.z / 2));
        }
    }


    /// <summary>A collider made of a mesh's triangles (one-sided for rays, as the engine's default).</summary>
    public class MeshCollider : Collider
    {
        /// <summary>
        /// There is no convex setting: every mesh is tested by its triangles, while Unity's convex
        /// MeshCollider uses a hull.
        /// </summary>
        public Mesh sharedMesh { get; set; }
        internal override Box WorldBox()
        {
            if (sharedMesh == null) return base.WorldBox();
            var f = new Affine(transform); var b = sharedMesh.bounds;
            return new Box(f.Point(b.center), f.x * b.extents.x, f.y * b.extents.y, f.z * b.extents.z);
        }
        internal override bool RaycastWorld(Ray ray, float max, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            var ab = Geo.Aabb(WorldBox());
            if (!InsideAabb(ab, ray.origin) && !Geo.RayBox(ab, ray, max, out _, out _)) return false;
            var f = new Affine(transform);
            if (!f.InverseVector(ray.origin - f.o, out var o) || !f.InverseVector(ray.direction, out var d)) return false;
            var v = sharedMesh.m_vertices; var tr = sharedMesh.m_triangles;
            float best = max; int bi = -1; Vector3 bn = default;
            for (int i = 0; i + 2 < tr.Length; i += 3)
            {
                Vector3 a = v[tr[i]], b = v[tr[i + 1]], c = v[tr[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, d) >= 0) continue;
                var pv = Vector3.Cross(d, e2); float det = Vector3.Dot(e1, pv);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det; var tv = o - a;
                float u = Vector3.Dot(tv, pv) * inv; if (u < 0 || u > 1) continue;
                var qv = Vector3.Cross(tv, e1);
                float w = Vector3.Dot(d, qv) * inv; if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, qv) * inv;
                if (t >= 0 && t <= best) { best = t; bi = i / 3; bn = n; }
            }
            if (bi < 0) return false;
            hit = Hit(ray, best, f.Normal(bn));
            return true;
        }
        static bool InsideAabb(Box ab, Vector3 p) => Math.Abs(p.x - ab.c.x) <= ab.a.x && Math.Abs(p.y - ab.c.y) <= ab.b.y && Math.Abs(p.z - ab.c.z) <= ab.d.z;
        /// <summary>
        /// For a point inside the mesh this gives the nearest surface point, while Unity returns
        /// the point itself for a point inside a collider.
        /// </summary>
        public override Vector3 ClosestPoint(Vector3 p)
        {
            if (sharedMesh == null) return base.ClosestPoint(p);
            var f = new Affine(transform); var v = sharedMesh.m_vertices; var tr = sharedMesh.m_triangles;
            Vector3 best = p; float bd = float.PositiveInfinity;
            for (int i = 0; i + 2 < tr.Length; i += 3)
            {
                var q = Geo.ClosestOnTriangle(p, f.Point(v[tr[i]]), f.Point(v[tr[i + 1]]), f.Point(v[tr[i + 2]]));
                float dd = (q - p).sqrMagnitude;
                if (dd < bd) { bd = dd; best = q; }
            }
            return best;
        }
        internal override bool OverlapsSphere(Vector3 p, float r)
        {
            if (sharedMesh == null) return false;
            var ab = Geo.Aabb(WorldBox());
            if ((ab.Closest(p) - p).sqrMagnitude > r * r) return false;
            var f = new Affine(transform); var v = sharedMesh.m_vertices; var tr = sharedMesh.m_triangles;
            for (int i = 0; i + 2 < tr.Length; i += 3)
                if ((Geo.ClosestOnTriangle(p, f.Point(v[tr[i]]), f.Point(v[tr[i + 1]]), f.Point(v[tr[i + 2]])) - p).sqrMagnitude <= r * r) return true;
            return false;
        }
        internal override bool OverlapsBox(Box b)
        {
            if (sharedMesh == null || !Geo.Aabb(WorldBox()).Overlaps(b)) return false;
            var f = new Affine(transform); var v = sharedMesh.m_vertices; var tr = sharedMesh.m_triangles;
            for (int i = 0; i + 2 < tr.Length; i += 3)
                if (b.Overlaps(f.Point(v[tr[i]]), f.Point(v[tr[i + 1]]), f.Point(v[tr[i + 2]]))) return true;
            return false;
        }
    }
}
