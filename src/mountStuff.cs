using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds items in place on a mount (a rack, a box): they ride along as children.</summary>
public class mountStuff : MonoBehaviour
{
    public List<pickupable> stored = new List<pickupable>();

    /// <summary>Stores p here; with _disablePhys its Rigidbody is taken off (kept in RBs).</summary>
    public void Store(pickupable _p, bool _disablePhys)
    {
        if (_p == null)
        {
            return;
        }

        if (!stored.Contains(_p))
        {
            stored.Add(_p);
        }

        _p.transform.SetParent(transform, true);
        if (_disablePhys)
        {
            if (_p.RB == null)
            {
                _p.RB = _p.GetComponent<Rigidbody>();
            }

            if (_p.RB != null)
            {
                _p.RBs = new mainscript.RBStore(_p.RB);
                mainscript.RemoveRB(_p.RB);
                _p.RB = null;
            }
        }
    }
}
