// Stand-in for the third-party NoiseS3D noise asset: seeded gradient noise written here.
using System;

/// <summary>Seeded simplex noise: same seed and input give the same value, about -1..1.</summary>
public static class NoiseS3D
{
    /// <summary>Seed of the permutation table; the table is rebuilt when it changes.</summary>
    public static int seed;
    static int builtSeed;
    static int[] perm;
    static readonly int[,] grad3 = { {1,1,0},{-1,1,0},{1,-1,0},{-1,-1,0},{1,0,1},{-1,0,1},{1,0,-1},{-1,0,-1},{0,1,1},{0,-1,1},{0,1,-1},{0,-1,-1} };

    static int[] P()
    {
        if (perm == null || builtSeed != seed)
        {
            var p = new int[256];
            for (int i = 0; i < 256; i++) p[i] = i;
            var r = new Random(seed);
            for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
            var pp = new int[512];
            for (int i = 0; i < 512; i++) pp[i] = p[i & 255];
            perm = pp; builtSeed = seed;
        }
        return perm;
    }

    static int Floor(double v) { int i = (int)v; return v < i ? i - 1 : i; }
    static double Dot(int g, double x, double y) => grad3[g, 0] * x + grad3[g, 1] * y;
    static double Dot(int g, double x, double y, double z) => grad3[g, 0] * x + grad3[g, 1] * y + grad3[g, 2] * z;

    /// <summary>2D simplex noise.</summary>
    public static double Noise(double x, double y)
    {
        int[] p = P();
        const double F2 = 0.36602540378443865, G2 = 0.21132486540518713;
        double s = (x + y) * F2;
        int i = Floor(x + s), j = Floor(y + s);
        double t = (i + j) * G2;
        double x0 = x - (i - t), y0 = y - (j - t);
        int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
        double x1 = x0 - i1 + G2, y1 = y0 - j1 + G2, x2 = x0 - 1 + 2 * G2, y2 = y0 - 1 + 2 * G2;
        int ii = i & 255, jj = j & 255;
        double n = Corner(0.5 - x0 * x0 - y0 * y0, p[ii + p[jj]] % 12, x0, y0)
                 + Corner(0.5 - x1 * x1 - y1 * y1, p[ii + i1 + p[jj + j1]] % 12, x1, y1)
                 + Corner(0.5 - x2 * x2 - y2 * y2, p[ii + 1 + p[jj + 1]] % 12, x2, y2);
        return 70.0 * n;
    }

    static double Corner(double t, int g, double x, double y) => t < 0 ? 0 : t * t * t * t * Dot(g, x, y);
    static double Corner(double t, int g, double x, double y, double z) => t < 0 ? 0 : t * t * t * t * Dot(g, x, y, z);

    /// <summary>3D simplex noise.</summary>
    public static double Noise(double x, double y, double z)
    {
        int[] p = P();
        const double F3 = 1.0 / 3.0, G3 = 1.0 / 6.0;
        double s = (x + y + z) * F3;
        int i = Floor(x + s), j = Floor(y + s), k = Floor(z + s);
        double t = (i + j + k) * G3;
        double x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
        int i1, j1, k1, i2, j2, k2;
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }
        double x1 = x0 - i1 + G3, y1 = y0 - j1 + G3, z1 = z0 - k1 + G3;
        double x2 = x0 - i2 + 2 * G3, y2 = y0 - j2 + 2 * G3, z2 = z0 - k2 + 2 * G3;
        double x3 = x0 - 1 + 3 * G3, y3 = y0 - 1 + 3 * G3, z3 = z0 - 1 + 3 * G3;
        int ii = i & 255, jj = j & 255, kk = k & 255;
        double n = Corner(0.6 - x0 * x0 - y0 * y0 - z0 * z0, p[ii + p[jj + p[kk]]] % 12, x0, y0, z0)
                 + Corner(0.6 - x1 * x1 - y1 * y1 - z1 * z1, p[ii + i1 + p[jj + j1 + p[kk + k1]]] % 12, x1, y1, z1)
                 + Corner(0.6 - x2 * x2 - y2 * y2 - z2 * z2, p[ii + i2 + p[jj + j2 + p[kk + k2]]] % 12, x2, y2, z2)
                 + Corner(0.6 - x3 * x3 - y3 * y3 - z3 * z3, p[ii + 1 + p[jj + 1 + p[kk + 1]]] % 12, x3, y3, z3);
        return 32.0 * n;
    }
}
