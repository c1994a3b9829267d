// Stand-in for the Unity engine: Rigidbody as a holder of mass and velocities (forces change velocity; no simulation).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
    public enum RigidbodyInterpolation { None, Interpolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyConstraints { }

    /// <summary>Mass, velocity and pose of a body; AddForce* change the velocities by ForceMode over one fixed step.</summary>
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => transform.position = position;

        Vector3 Delta(Vector3 f, ForceMode mode)
        {
            float m = Math.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }
        /// <summary>Force: v += F/m·dt; Acceleration: v += F·dt; Impulse: v += F/m; VelocityChange: v += F (fixed dt).</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Delta(force, mode);
        }
        /// <summary>The force's change of velocity (no rotation is simulated).</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            var cs = GetComponentsInChildren<Collider>();
            if (cs.Length == 0) return position;
            Vector3 best = position; float bd = float.PositiveInfinity;
            foreach (var c in cs) { var p = c.ClosestPointOnBounds(position); float d = (p - position).sqrMagnitude; if (d < bd) { bd = d; best = p; } }
            return best;
        }
    }
}
