using UnityEngine;

/// <summary>A carryable item: held, in the right hand, in an inventory slot, worn or mounted as a part.</summary>
public class pickupable : MonoBehaviour
{
    public bool pickedUp, inRightHand, crafted, weared;
    /// <summary>1-based inventory slot, 0 = not stored.</summary>
    public int inIninventory;
    public Rigidbody RB;
    public mainscript.RBStore RBs;
    public layerScript[] cols;
    public partslotscript[] slots;
    public partscript part;
    public attachablescript attach;
    public tosaveitemscript tosave;
    public Transform RightHandPos, LeftHandPos;
    /// <summary>When set, the item stays active while stored in the inventory.</summary>
    public Transform dontDisableWhenStored;
    int[] colLayers;

    void Awake()
    {
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }

        if (cols == null || cols.Length == 0)
        {
            cols = tosaveitemscript.Own<layerScript, pickupable>(this);
        }

        if (slots == null || slots.Length == 0)
        {
            slots = tosaveitemscript.Own<partslotscript, pickupable>(this);
        }

        if (part == null)
        {
            part = GetComponent<partscript>();
        }

        if (tosave == null)
        {
            tosave = GetComponent<tosaveitemscript>();
        }

        if (attach == null)
        {
            attach = GetComponent<attachablescript>();
        }

        colLayers = new int[cols.Length];
        for (int i = 0; i < cols.Length; i++)
        {
            colLayers[i] = cols[i].gameObject.layer;
        }
    }

    public bool isweared()
    {
        return weared;
    }

    /// <summary>Mount state changed (crafted holds it); a mounted item is no longer held or stored.</summary>
    public void Crafted(bool _sync)
    {
        if (crafted)
        {
            weared = false;
            inIninventory = 0;
        }
        resetLayer();
        if (_sync && tosave != null)
        {
            tosave.mpequipped = false;
        }
    }

    /// <summary>After falling off a slot; no slot here auto-mounts, so nothing to block.</summary>
    public void SetDontMountTillPickup()
    {
    }

    /// <summary>Puts the colliders back on the layers they had at start.</summary>
    public void resetLayer()
    {
        if (colLayers == null)
        {
            return;
        }

        for (int i = 0; i < cols.Length && i < colLayers.Length; i++)
        {
            if (cols[i] != null)
            {
                cols[i].gameObject.layer = colLayers[i];
            }
        }
    }
}
