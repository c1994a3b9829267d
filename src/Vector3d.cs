/*
 * A double-precision 3D vector for global positions, with the arithmetic the code needs and
 * conversions to and from Unity's float Vector3. Widening from Vector3 is implicit; narrowing back
 * is explicit because it drops precision. Equality compares components exactly, and the hash
 * agrees with it.
 */
using System;
using UnityEngine;

/// <summary>Double-precision vector for global positions; value equality, hash stable across runs.</summary>
[Serializable]
public struct Vector3d
{
    public double x, y, z;

    public Vector3d(double _x, double _y, double _z)
    {
        this.x = _x;
        this.y = _y;
        this.z = _z;
    }
    public Vector3d(Vector3 _v)
    {
        x = _v.x;
        y = _v.y;
        z = _v.z;
    }

    /// <summary>
    /// These static properties build a new value on every access.
    /// </summary>
    public static Vector3d zero
    {
        get
        {
            return new Vector3d(0, 0, 0);
        }
    }

    public static Vector3d up
    {
        get
        {
            return new Vector3d(0, 1, 0);
        }
    }

    public static Vector3d right
    {
        get
        {
            return new Vector3d(1, 0, 0);
        }
    }

    public static Vector3d forward
    {
        get
        {
            return new Vector3d(0, 0, 1);
        }
    }

    public double sqrMagnitude
    {
        get
        {
            return x * x + y * y + z * z;
        }
    }

    public double magnitude
    {
        get
        {
            return Math.Sqrt(sqrMagnitude);
        }
    }

    /// <summary>Unit vector of the same direction, zero when too short.</summary>
    public Vector3d normalized
    {
        get
        {
            double m = magnitude;
            // A vector shorter than 1e-12 returns zero instead of dividing by a near-zero length.
            return m > 1e-12 ? this * (1.0 / m) : zero;
        }
    }

    public static Vector3d operator +(Vector3d _a, Vector3d _b)
    {
        return new Vector3d(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
    }

    public static Vector3d operator -(Vector3d _a, Vector3d _b)
    {
        return new Vector3d(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
    }

    public static Vector3d operator *(Vector3d _a, double _d)
    {
        return new Vector3d(_a.x * _d, _a.y * _d, _a.z * _d);
    }

    public static implicit operator Vector3d(Vector3 _v)
    {
        return new Vector3d(_v);
    }

    public static explicit operator Vector3(Vector3d _v)
    {
        return new Vector3((float)_v.x, (float)_v.y, (float)_v.z);
    }

    public static double Dot(Vector3d _a, Vector3d _b)
    {
        return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z;
    }

    public static Vector3d Cross(Vector3d _a, Vector3d _b)
    {
        return new Vector3d(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);
    }

    /// <summary>Linear blend, t clamped to 0..1.</summary>
    public static Vector3d Lerp(Vector3d _a, Vector3d _b, double _t)
    {
        _t = Math.Clamp(_t, 0, 1);
        // With a = (0,0,0) and b = (4,0,0), t = 0.25 gives (1,0,0), while t = 1.5 is clamped to 1
        // and returns b.
        return _a + (_b - _a) * _t;
    }
    public static Vector3d Project(Vector3d _v, Vector3d _onNormal)
    {
        double d = Dot(_onNormal, _onNormal);
        // Scales onNormal by (v·n)/(n·n), so onNormal need not be unit length. Below a squared
        // length of 1e-24, that is a length of 1e-12, it returns zero.
        return d < 1e-24 ? zero : _onNormal * (Dot(_v, _onNormal) / d);
    }
    public static Vector3d ClampMagnitude(Vector3d _v, double _max)
    {
        // Squares are compared to avoid a root. A longer vector is rescaled to length max and
        // keeps its direction.
        return _v.sqrMagnitude > _max * _max ? _v.normalized * _max : _v;
    }

    public override bool Equals(object _o)
    {
        if (!(_o is Vector3d))
        {
            return false;
        }

        Vector3d v = (Vector3d)_o;
        // Uses == per component, so -0.0 equals 0.0, and a NaN component makes a vector unequal
        // even to itself.
        return v.x == x && v.y == y && v.z == z;
    }

    /// <summary>Deterministic hash (no per-process randomisation); -0.0 hashes as 0.0.</summary>
    public override int GetHashCode()
    {
        return Hash(Hash(Hash(17, x), y), z);
    }

    internal static int Hash(int _h, double _d)
    {
        // Negative zero is folded to positive zero so values that compare equal also hash equal.
        // The 64 bits are folded by xoring the high half onto the low half.
        long b = BitConverter.DoubleToInt64Bits(_d == 0 ? 0.0 : _d);
        // Traced for the zero vector: 17 * 31 = 527, then 16337, then 506447. Overflow wraps
        // because of unchecked.
        return unchecked(_h * 31 + (int)(b ^ (b >> 32)));
    }
    public override string ToString()
    {
        // Two decimals per component, formatted in the current culture.
        return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
    }
}
