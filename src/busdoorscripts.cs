using System;
using UnityEngine;

/// <summary>Bus doors, each open or closed with an optional sign; Update re-applies them after a change.</summary>
public class busdoorscripts : MonoBehaviour
{
    [Serializable]
    public class door
    {
        public bool Bopened, Bsigned;
        /// <summary>Door pivot and its local euler angles when closed and when open.</summary>
        public Transform T;
        public Vector3 closedRot, openedRot;
        public GameObject sign;
    }

    public door[] doors;
    public bool changed, changed2;

    void Update()
    {
        if (changed || changed2)
        {
            foreach (door d in doors)
            {
                Refresh(d);
            }
            changed = false;
            changed2 = false;
        }
    }

    /// <summary>Applies a door's open state and sign.</summary>
    public void Refresh(door _d)
    {
        if (_d.T != null)
        {
            _d.T.localRotation = Quaternion.Euler(_d.Bopened ? _d.openedRot : _d.closedRot);
        }
        if (_d.sign != null)
        {
            _d.sign.SetActive(_d.Bsigned);
        }
    }
}
