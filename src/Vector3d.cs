using System;
using UnityEngine;

/// <summary>Double-precision vector for global positions; value equality, hash stable across runs.</summary>
[Serializable]
public struct Vector3d
{
    public double x, y, z;

    public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public Vector3d(Vector3 v) { x = v.x; y = v.y; z = v.z; }

    public static Vector3d zero => new Vector3d(0, 0, 0);
    public static Vector3d up => new Vector3d(0, 1, 0);
    public static Vector3d right => new Vector3d(1, 0, 0);
    public static Vector3d forward => new Vector3d(0, 0, 1);

    public double sqrMagnitude => x * x + y * y + z * z;
    public double magnitude => Math.Sqrt(sqrMagnitude);
    /// <summary>Unit vector of the same direction, zero when too short.</summary>
    public Vector3d normalized { get { double m = magnitude; return m > 1e-12 ? this * (1.0 / m) : zero; } }

    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);
    public static implicit operator Vector3d(Vector3 v) => new Vector3d(v);
    public static explicit operator Vector3(Vector3d v) => new Vector3((float)v.x, (float)v.y, (float)v.z);

    public static double Dot(Vector3d a, Vector3d b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    /// <summary>Linear blend, t clamped to 0..1.</summary>
    public static Vector3d Lerp(Vector3d a, Vector3d b, double t) { t = Math.Clamp(t, 0, 1); return a + (b - a) * t; }
    public static Vector3d Project(Vector3d v, Vector3d onNormal)
    {
        double d = Dot(onNormal, onNormal);
        return d < 1e-24 ? zero : onNormal * (Dot(v, onNormal) / d);
    }
    public static Vector3d ClampMagnitude(Vector3d v, double max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

    public override bool Equals(object o) => o is Vector3d v && v.x == x && v.y == y && v.z == z;
    /// <summary>Deterministic hash (no per-process randomisation); -0.0 hashes as 0.0.</summary>
    public override int GetHashCode() => Hash(Hash(Hash(17, x), y), z);
    internal static int Hash(int h, double d)
    {
        long b = BitConverter.DoubleToInt64Bits(d == 0 ? 0.0 : d);
        return unchecked(h * 31 + (int)(b ^ (b >> 32)));
    }
    public override string ToString() => "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
}
