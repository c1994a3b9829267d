using System;

/// <summary>Double-precision 2D vector, used as chunk key; value equality, hash stable across runs.</summary>
[Serializable]
public struct Vector2d
{
    public double x, y;

    public override bool Equals(object _o)
    {
        if (!(_o is Vector2d))
        {
            return false;
        }

        Vector2d v = (Vector2d)_o;
        return v.x == x && v.y == y;
    }

    public override int GetHashCode()
    {
        return Vector3d.Hash(Vector3d.Hash(17, x), y);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
