using UnityEngine;

/// <summary>Ammo item: one kind of ammo, counted as whole pieces or as an amount.</summary>
public class ammoscript : MonoBehaviour
{
    public mainscript.ammoType tipus;
    /// <summary>True when the amount (float) is used, false when the piece count (int) is.</summary>
    public bool floatOrInt;
    public int ammo;
    public float fammo;

    public int GetIntAmmo()
    {
        return ammo;
    }
    public void SetIntAmmo(int _count)
    {
        ammo = Mathf.Max(0, _count);
    }
    public float GetFloatAmmo()
    {
        return fammo;
    }
    public void SetFloatAmmo(float _amount)
    {
        fammo = Mathf.Max(0f, _amount);
    }
}
