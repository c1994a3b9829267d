// Stand-in for the Unity engine: Rigidbody as a holder of mass and velocities (forces change velocity; no simulation).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>Mass, velocity and pose of a body; AddForce* change the velocities by ForceMode over one fixed step.</summary>
    public class Rigidbody : Component
    {
        bool m_sleeping;
        Vector3 m_com; bool m_comSet;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>Local centre of mass (the collider bounds' centre until set).</summary>
        public Vector3 centerOfMass { get => m_comSet ? m_com : Vector3.zero; set { m_com = value; m_comSet = true; } }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public void ResetCenterOfMass() => m_comSet = false;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Sleep() { m_sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() => m_sleeping = false;
        public bool IsSleeping() => m_sleeping;

        Vector3 Delta(Vector3 f, ForceMode mode, bool useMass)
        {
            float m = useMass ? Math.Max(mass, 1e-7f) : 1f;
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
            velocity += Delta(force, mode, true);
            m_sleeping = false;
        }
        /// <summary>Angular velocity changes by torque over the inertia (taken as mass per axis).</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            angularVelocity += Delta(torque, mode, true);
            m_sleeping = false;
        }
        /// <summary>The force plus the torque (position − centre of mass) × force.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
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
