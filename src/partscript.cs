using UnityEngine;

/// <summary>A mountable part: its fit types, the slot it sits in and the pivot used when mounted.</summary>
public class partscript : MonoBehaviour
{
    /// <summary>Pivot moved into the slot; the slot sets it to transform when null.</summary>
    public Transform T;
    public partslotscript slot;
    public Vector3 localRotationAfterMount;
    public pickupable p;
    public tosaveitemscript tosaveitem;
    /// <summary>A slot whose part covers this one; this part cannot come off while it is filled.</summary>
    public partslotscript cover_CantCraftIfCovered;
    public string[] maintipus, tipus;

    void Awake()
    {
        Find();
    }

    void Find()
    {
        if (p == null)
        {
            p = GetComponent<pickupable>();
        }

        if (tosaveitem == null)
        {
            tosaveitem = GetComponent<tosaveitemscript>();
        }

        if (maintipus == null)
        {
            maintipus = new string[0];
        }

        if (tipus == null)
        {
            tipus = new string[0];
        }
    }

    /// <summary>Set up once the slot holds it: a part that came with its parent's prefab registers for saving.</summary>
    public void FStart()
    {
        Find();
        if (tosaveitem != null && savedatascript.s != null && savedatascript.s.items != null && !tosaveitem.IsRegistered())
        {
            tosaveitem.FStart();
        }
    }

    /// <summary>Mounted (true) or taken off (false); nothing here depends on it.</summary>
    public void Crafted(bool _installed)
    {
    }
}
