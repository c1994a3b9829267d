using System;

/// <summary>Double versions of the Mathf helpers.</summary>
public static class Mathd
{
    public const double PI = Math.PI;
    public static double Lerp(double _a, double _b, double _t)
    {
        return _a + (_b - _a) * Math.Clamp(_t, 0, 1);
    }

    /// <summary>Where v lies between a and b, clamped to 0..1; 0 when a == b.</summary>
    public static double InverseLerp(double _a, double _b, double _v)
    {
        return _a == _b ? 0 : Math.Clamp((_v - _a) / (_b - _a), 0, 1);
    }

    public static double Sin(double _v)
    {
        return Math.Sin(_v);
    }

    public static double Cos(double _v)
    {
        return Math.Cos(_v);
    }

    public static double Sqrt(double _v)
    {
        return Math.Sqrt(_v);
    }

    public static double Abs(double _v)
    {
        return Math.Abs(_v);
    }

    public static double Round(double _v)
    {
        return Math.Round(_v);
    }

    public static double Min(double _a, double _b)
    {
        return Math.Min(_a, _b);
    }

    public static double Max(double _a, double _b)
    {
        return Math.Max(_a, _b);
    }

    /// <summary>1 for v >= 0, else -1 (as Mathf.Sign).</summary>
    public static double Sign(double _v)
    {
        return _v >= 0 ? 1 : -1;
    }
}
