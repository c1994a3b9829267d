using System;

/// <summary>Double versions of the Mathf helpers.</summary>
public static class Mathd
{
    public const double PI = Math.PI;
    public static double Lerp(double a, double b, double t) => a + (b - a) * Math.Clamp(t, 0, 1);
    /// <summary>Where v lies between a and b, clamped to 0..1; 0 when a == b.</summary>
    public static double InverseLerp(double a, double b, double v) => a == b ? 0 : Math.Clamp((v - a) / (b - a), 0, 1);
    public static double Sin(double v) => Math.Sin(v);
    public static double Cos(double v) => Math.Cos(v);
    public static double Sqrt(double v) => Math.Sqrt(v);
    public static double Abs(double v) => Math.Abs(v);
    public static double Round(double v) => Math.Round(v);
    public static double Min(double a, double b) => Math.Min(a, b);
    public static double Max(double a, double b) => Math.Max(a, b);
    /// <summary>1 for v >= 0, else -1 (as Mathf.Sign).</summary>
    public static double Sign(double v) => v >= 0 ? 1 : -1;
}
