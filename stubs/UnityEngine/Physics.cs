// Stand-in for the Unity engine: physics queries (Raycast, RaycastAll, OverlapSphere, OverlapBox) over the scene's colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    /// <summary>A half-line from origin along a normalized direction.</summary>
    public struct Ray
    {
        Vector3 m_origin, m_direction;
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
        public Vector3 origin { get => m_origin; set => m_origin = value; }
        public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;
        public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
    }

    /// <summary>One hit of a ray: where, facing which way, how far, on which collider.</summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
    }

    /// <summary>Scene queries answered from the enabled colliders of active objects; no simulation.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;

        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            // UseGlobal is always treated as Collide, which matches Unity only while
            // Physics.queriesHitTriggers keeps its default of true.
            bool triggers = q != QueryTriggerInteraction.Ignore;
            var list = EngineLoop.s_colliders;
            for (int i = 0; i < list.Count; i++)
            {
                var c = list[i];
                if (c.m_destroyed || !c.enabled || c.isTrigger && !triggers || (mask & (1 << c.m_gameObject.layer)) == 0 || !c.m_gameObject.activeInHierarchy) continue;
                yield return c;
            }
        }

        /// <summary>The nearest hit along the ray within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool any = false;
            var ray = new Ray(origin, direction);
            if (ray.direction == Vector3.zero) return false;
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.RaycastWorld(ray, maxDistance, out var h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            return any;
        }

        /// <summary>Every collider the ray hits within maxDistance (one hit each, unordered as in the engine).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var l = new List<RaycastHit>();
            var ray = new Ray(origin, direction);
            if (ray.direction == Vector3.zero) return l.ToArray();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
                if (c.RaycastWorld(ray, maxDistance, out var h)) l.Add(h);
            return l.ToArray();
        }

        /// <summary>Colliders touching or inside the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var l = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction)) if (c.OverlapsSphere(position, radius)) l.Add(c);
            return l.ToArray();
        }
        /// <summary>Colliders touching or inside the oriented box.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Box(center, orientation * new Vector3(halfExtents.x, 0, 0), orientation * new Vector3(0, halfExtents.y, 0), orientation * new Vector3(0, 0, halfExtents.z));
            var l = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction)) if (c.OverlapsBox(box)) l.Add(c);
            return l.ToArray();
        }
    }

    /// <summary>A parallelepiped: centre c and half-edge vectors a, b, d (an oriented box when they are orthogonal).</summary>
    internal struct Box
    {
        public Vector3 c, a, b, d;
        public Box(Vector3 c, Vector3 a, Vector3 b, Vector3 d) { this.c = c; this.a = a; this.b = b; this.d = d; }
        float Radius(Vector3 l) => Math.Abs(Vector3.Dot(a, l)) + Math.Abs(Vector3.Dot(b, l)) + Math.Abs(Vector3.Dot(d, l));
        static bool Separated(Vector3 axis, Vector3 dc, float ra, float rb) => axis.sqrMagnitude > 1e-12f && Math.Abs(Vector3.Dot(dc, axis)) > ra + rb;
        /// <summary>Separating-axis test against another box.</summary>
        public bool Overlaps(Box o)
        {
            var ea = new[] { a, b, d }; var eb = new[] { o.a, o.b, o.d };
            var axes = new List<Vector3> { Vector3.Cross(b, d), Vector3.Cross(d, a), Vector3.Cross(a, b), Vector3.Cross(o.b, o.d), Vector3.Cross(o.d, o.a), Vector3.Cross(o.a, o.b) };
            foreach (var x in ea) foreach (var y in eb) axes.Add(Vector3.Cross(x, y));
            var dc = o.c - c;
            foreach (var ax in axes) if (Separated(ax, dc, Radius(ax), o.Radius(ax))) return false;
            return true;
        }
        /// <summary>Separating-axis test against a triangle.</summary>
        public bool Overlaps(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            var e = new[] { p1 - p0, p2 - p1, p0 - p2 };
            var axes = new List<Vector3> { Vector3.Cross(b, d), Vector3.Cross(d, a), Vector3.Cross(a, b), Vector3.Cross(e[0], e[1]) };
            foreach (var x in new[] { a, b, d }) foreach (var y in e) axes.Add(Vector3.Cross(x, y));
            foreach (var ax in axes)
            {
                if (ax.sqrMagnitude < 1e-12f) continue;
                float r = Radius(ax), m = Vector3.Dot(c, ax);
                float t0 = Vector3.Dot(p0, ax), t1 = Vector3.Dot(p1, ax), t2 = Vector3.Dot(p2, ax);
                if (Math.Min(t0, Math.Min(t1, t2)) > m + r || Math.Max(t0, Math.Max(t1, t2)) < m - r) return false;
            }
            return true;
        }
        /// <summary>Nearest point of the (solid) box to p.</summary>
        public Vector3 Closest(Vector3 p)
        {
            var r = c; var dp = p - c;
            foreach (var e in new[] { a, b, d })
            {
                float l2 = e.sqrMagnitude;
                if (l2 < 1e-20f) continue;
                r += e * Math.Max(-1f, Math.Min(1f, Vector3.Dot(dp, e) / l2));
            }
            return r;
        }
    }

    /// <summary>A transform's local-to-world map as origin + three axis images (cheap to apply and invert).</summary>
    internal struct Affine
    {
        public Vector3 o, x, y, z;
        public Affine(Transform t)
        {
            o = t.TransformPoint(Vector3.zero);
            x = t.TransformPoint(Vector3.right) - o; y = t.TransformPoint(Vector3.up) - o; z = t.TransformPoint(Vector3.forward) - o;
        }
        public Vector3 Point(Vector3 v) => o + x * v.x + y * v.y + z * v.z;
        /// <summary>World normal of a local normal (inverse transpose).</summary>
        public Vector3 Normal(Vector3 n)
        {
            var r = Vector3.Cross(y, z) * n.x + Vector3.Cross(z, x) * n.y + Vector3.Cross(x, y) * n.z;
            if (Vector3.Dot(Vector3.Cross(x, y), z) < 0) r = -r;
            return r.normalized;
        }
        public bool InverseVector(Vector3 w, out Vector3 r)
        {
            var cx = Vector3.Cross(y, z); float det = Vector3.Dot(x, cx);
            if (Math.Abs(det) < 1e-20f) { r = default; return false; }
            r = new Vector3(Vector3.Dot(w, cx), Vector3.Dot(w, Vector3.Cross(z, x)), Vector3.Dot(w, Vector3.Cross(x, y))) / det;
            return true;
        }
    }
}

namespace UnityEngine
{
    internal static class Geo
    {
        /// <summary>Ray against the box: entry distance and outward normal (no hit from inside).</summary>
        public static bool RayBox(Box b, Ray r, float max, out float t, out Vector3 n)
        {
            t = 0; n = default;
            var e = new[] { b.a, b.b, b.d };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; Vector3 best = default;
            var oc = r.origin - b.c;
            for (int i = 0; i < 3; i++)
            {
                var fn = Vector3.Cross(e[(i + 1) % 3], e[(i + 2) % 3]);
                if (fn.sqrMagnitude < 1e-20f) continue;
                float half = Math.Abs(Vector3.Dot(e[i], fn)), o = Vector3.Dot(oc, fn), d = Vector3.Dot(r.direction, fn);
                if (Math.Abs(d) < 1e-20f) { if (Math.Abs(o) > half) return false; continue; }
                float t1 = (-half - o) / d, t2 = (half - o) / d;
                var face = -fn;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; face = fn; }
                if (t1 > tmin) { tmin = t1; best = face; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (float.IsNegativeInfinity(tmin) || tmin < 0 || tmin > max) return false;
            t = tmin; n = best.normalized;
            return true;
        }
        public static Box Aabb(Box b)
        {
            var e = new Vector3(Math.Abs(b.a.x) + Math.Abs(b.b.x) + Math.Abs(b.d.x), Math.Abs(b.a.y) + Math.Abs(b.b.y) + Math.Abs(b.d.y), Math.Abs(b.a.z) + Math.Abs(b.b.z) + Math.Abs(b.d.z));
            return new Box(b.c, new Vector3(e.x, 0, 0), new Vector3(0, e.y, 0), new Vector3(0, 0, e.z));
        }
        public static Bounds ToBounds(Box b) { var a = Aabb(b); return new Bounds(a.c, new Vector3(a.a.x, a.b.y, a.d.z) * 2); }
        /// <summary>Closest point of triangle abc to p (Ericson).</summary>
        public static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0 && d2 <= 0) return a;
            var bp = p - b; float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0 && d4 <= d3) return b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            var cp = p - c; float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0 && d5 <= d6) return c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float den = 1f / (va + vb + vc);
            return a + ab * (vb * den) + ac * (vc * den);
        }
    }
}
