using UnityEngine;

/// <summary>Firearm: how far the barrel is open (FRValue), whether a magazine is in, optional bbgun and revolver.</summary>
public class weaponscript : MonoBehaviour
{
    public bbgunscript bbgun;
    public revolverScript revolver;
    public float FRValue;
    public bool hasMag;
    public Transform barrel;
    public Vector3 closedRot, openRot;
    public GameObject mag;

    void Awake()
    {
        if (bbgun == null)
        {
            bbgun = GetComponentInChildren<bbgunscript>();
        }
        if (revolver == null)
        {
            revolver = GetComponentInChildren<revolverScript>();
        }
    }

    /// <summary>Barrel break: sets FRValue to value and poses the barrel at shown (both 0..1).</summary>
    public void Csoletores(float _value, float _shown)
    {
        FRValue = Mathf.Clamp01(_value);
        if (barrel != null)
        {
            barrel.localRotation = Quaternion.Lerp(Quaternion.Euler(closedRot), Quaternion.Euler(openRot), Mathf.Clamp01(_shown));
        }
    }

    /// <summary>Shows the magazine per hasMag; with _all also re-poses the barrel.</summary>
    public void Refresh(bool _all)
    {
        if (mag != null)
        {
            mag.SetActive(hasMag);
        }
        if (_all)
        {
            Csoletores(FRValue, FRValue);
        }
    }
}
