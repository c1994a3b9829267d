/*
 * Keeps an object's own mass and sets its Rigidbody mass to the total of every active massScript
 * in its hierarchy, each adding the amounts held by its active tanks. Upd writes that total into
 * the Rigidbody, except while the object is picked up.
 */
using UnityEngine;
using System.Collections.Generic;

public class massScript : MonoBehaviour
{
    [SerializeField]
    float mass;
    public pickupable P;
    public Rigidbody RB;
    public List<tankscript> tanks = new List<tankscript>();
    public int maxCountIfSpawnedInBox;

    /// <summary>
    /// Returns true only when it had to create a Rigidbody; a new body gets this object's own mass,
    /// not the hierarchy total, until Upd runs.
    /// </summary>
    public bool AddRB()
    {
        if(RB == null)
        {
            RB = GetComponent<Rigidbody>();
            if (RB == null)
            {
                RB = mainscript.AddRB(gameObject);
                RB.mass = OwnMass();
                RB.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                RB.interpolation = mainscript.RBI();
                return (true);
            }
        }
        return (false);
    }

    public void RemoveRB()
    {
        if (RB != null)
        {
            Destroy(RB);
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes this component and by default skips inactive objects. For
    /// example, an own mass of 10 plus a child of 2 with an active tank holding 5 gives 17.
    /// </summary>
    public float Mass()
    {
        float m = 0f;
        var ms = GetComponentsInChildren<massScript>();
        foreach(var child in ms)
        {
            m += child.OwnPlusMass();
        }
        return (m);
    }
    
    /// <summary>
    /// Setting the mass refreshes the Rigidbody at once through Upd.
    /// </summary>
    public void SetMass(float _mass)
    {
        mass = _mass;
        Upd();
    }

    public float OwnMass()
    {
        return (mass);
    }

    public float OwnPlusMass()
    {
        float m = 0f;
        foreach(var t in tanks)
        {
            if (t.gameObject.activeInHierarchy)
            {
                m += t.F.GetAmount();
            }
        }
        return (mass + m);
    }

    /// <summary>
    /// Caches the Rigidbody and pickupable on first use; with no pickupable the mass is updated
    /// every time.
    /// </summary>
    public void Upd()
    {
        if(RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if(RB != null)
        {
            if(P == null)
            {
                P = GetComponent<pickupable>();
            }
            if (P != null)
            {
                if (!P.pickedUp)
                {
                    RB.mass = Mass();
                }
            }
            else
            {
                RB.mass = Mass();
            }
        }

    }
}
