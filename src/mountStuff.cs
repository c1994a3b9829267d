using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds items in place on a mount (a rack, a box): they ride along as children.</summary>
public class mountStuff : MonoBehaviour
{
    public List<pickupable> stored = new List<pickupable>();

    /// <summary>Stores p here; with _disablePhys its Rigidbody is taken off (kept in RBs).</summary>
    public void Store(pickupable p, bool _disablePhys)
    {
        if (p == null) return;
        if (!stored.Contains(p)) stored.Add(p);
        p.transform.SetParent(transform, true);
        if (_disablePhys)
        {
            if (p.RB == null) p.RB = p.GetComponent<Rigidbody>();
            if (p.RB != null)
            {
                p.RBs = new mainscript.RBStore(p.RB);
                mainscript.RemoveRB(p.RB);
                p.RB = null;
            }
        }
    }
}
