using System.Collections.Generic;
using UnityEngine;

/// <summary>Save hub of a saveable object: prefab index, save id and the components it saves.</summary>
public class tosaveitemscript : MonoBehaviour
{
    public int id;
    public uint idInSave;
    public bool buried, loaded, fixStackoverflow;
    /// <summary>Depth left to dig while buried (1 = fully buried); unburiedTime is Time.time when digging finished.</summary>
    public float buriedDepth = 1f, unburiedTime = -1000f, recentlyUnburiedTime = 1f;
    public bool mppickedup, mpstored, mpweared, mpequipped;
    public Transform useThisForDistance;
    public pickupable P;
    public partscript part;
    public seatscript[] seats;
    public ammoscript ammo;
    public weaponscript weapon;
    public radioscript radio;
    public meterscript meter;
    public carscript car;
    public enginescript engine;
    public attachablescript attachable;
    public attachgripscript attachgrip;
    public nyulscript nyul;
    public ragdollchildpos ragdollPos;
    public busdoorscripts busdoorscript;
    public objSlideOnColliderScript slideOnCollider;
    public rendszamscript rendszam;
    public ginlampscript ginlamp;
    public wearable wear;
    public ediblescript food;
    public outfitscript outfit;
    public paintingScript painting;
    public newAiScript npc;
    public partconditionscript[] partconditions;
    public tankscript[] tanks;
    public partslotscript[] partslotscripts;
    public usablescript[] usables;
    public randomTypeSelector[] randoms;
    public door_rot[] door_rots;
    public colorscript[] colors;
    public randomScaleScript[] randomScales;
    public List<mountStuff> physLocks;

    void Awake()
    {
        FindComponents();
    }

    /// <summary>Components in children whose nearest owner of type O is owner (child items keep their own).</summary>
    public static T[] Own<T, O>(O _owner) where T : Component where O : Component
    {
        List<T> l = new List<T>();
        foreach (T c in _owner.GetComponentsInChildren<T>(true))
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                O o = t.GetComponent<O>();
                if (o != null)
                {
                    if (o == _owner)
                    {
                        l.Add(c);
                    }

                    break;
                }
            }
        }
        return l.ToArray();
    }

    static T[] Fill<T>(T[] _a, tosaveitemscript _s) where T : Component
    {
        return (_a == null || _a.Length == 0) ? Own<T, tosaveitemscript>(_s) : _a;
    }

    static T One<T>(T _c, tosaveitemscript _s) where T : Component
    {
        return _c != null ? _c : _s.GetComponent<T>();
    }

    /// <summary>Fills the references that are still null or empty, as the inspector would.</summary>
    public void FindComponents()
    {
        if (useThisForDistance == null)
        {
            useThisForDistance = transform;
        }

        P = One(P, this);
        part = One(part, this);
        ammo = One(ammo, this);
        weapon = One(weapon, this);
        radio = One(radio, this);
        meter = One(meter, this);
        car = One(car, this);
        engine = One(engine, this);
        attachable = One(attachable, this);
        attachgrip = One(attachgrip, this);
        nyul = One(nyul, this);
        ragdollPos = One(ragdollPos, this);
        busdoorscript = One(busdoorscript, this);
        slideOnCollider = One(slideOnCollider, this);
        rendszam = One(rendszam, this);
        ginlamp = One(ginlamp, this);
        wear = One(wear, this);
        food = One(food, this);
        outfit = One(outfit, this);
        painting = One(painting, this);
        npc = One(npc, this);
        seats = Fill(seats, this);
        partconditions = Fill(partconditions, this);
        tanks = Fill(tanks, this);
        partslotscripts = Fill(partslotscripts, this);
        usables = Fill(usables, this);
        randoms = Fill(randoms, this);
        door_rots = Fill(door_rots, this);
        colors = Fill(colors, this);
        randomScales = Fill(randomScales, this);
        if (physLocks == null || physLocks.Count == 0)
        {
            physLocks = new List<mountStuff>(Own<mountStuff, tosaveitemscript>(this));
        }

        if (P != null && P.tosave == null)
        {
            P.tosave = this;
        }
    }

    /// <summary>True while this object is registered under idInSave.</summary>
    public bool IsRegistered()
    {
        tosaveitemscript t;
        return savedatascript.s != null && savedatascript.s.items != null && savedatascript.s.items.TryGetValue(idInSave, out t) && t == this;
    }

    /// <summary>Registers the object with a new save id.</summary>
    public void FStart()
    {
        if (IsRegistered())
        {
            return;
        }

        FindComponents();
        savedatascript.s.AddNew(this);
        Registered();
    }

    /// <summary>Registers the object under a known save id (from a save or the host).</summary>
    public void FStart(uint _key)
    {
        FindComponents();
        savedatascript.s.AddNew(this, _key);
        Registered();
    }

    void Registered()
    {
        for (int i = 0; i < seats.Length; i++)
        {
            if (seats[i] == null || seats[i].setidpoi)
            {
                continue;
            }

            seats[i].tosaveid = idInSave;
            seats[i].seatID = i;
            seats[i].setid = true;
        }
        for (int i = 0; i < partslotscripts.Length; i++)
        {
            if (partslotscripts[i] != null && !partslotscripts[i].setidpoi)
            {
                partslotscripts[i].SetID(idInSave, i);
            }
        }
    }

    /// <summary>Brings the references up to date before the object is saved.</summary>
    public void Refresh()
    {
        FindComponents();
        if (physLocks != null)
        {
            physLocks.RemoveAll(m => m == null);
        }
    }

    /// <summary>
    /// Before the saved component states are applied: the references are found, tanks get their
    /// holder, and unregistered parts that came with the prefab leave the slots (the save brings
    /// back what was mounted).
    /// </summary>
    public void PreLoadStuff()
    {
        FindComponents();
        foreach (tankscript t in tanks)
        {
            if (t != null)
            {
                t.FStart();
            }
        }

        foreach (partslotscript s in partslotscripts)
        {
            if (s == null)
            {
                continue;
            }

            Transform st = s.T != null ? s.T : s.transform;
            partscript p = s.part != null ? s.part : st.GetComponentInChildren<partscript>();
            if (p == null || p.tosaveitem == null && (p.tosaveitem = p.GetComponent<tosaveitemscript>()) == null)
            {
                continue;
            }

            if (p.tosaveitem == this || p.tosaveitem.IsRegistered())
            {
                continue;
            }

            if (s.part == p)
            {
                s.part = null;
            }

            p.transform.SetParent(null);
            Destroy(p.tosaveitem.gameObject);
        }
    }

    /// <summary>Re-applies the mount state of this item as a part, and of the parts in its slots.</summary>
    public void ForceCraftUpd()
    {
        if (part != null && part.slot != null)
        {
            part.slot.SnapPart();
            if (part.p != null)
            {
                part.p.Crafted(true);
            }
        }
        foreach (partslotscript s in partslotscripts)
        {
            if (s != null && s.part != null)
            {
                s.SnapPart();
            }
        }
    }

    /// <summary>True for a short time after digging freed the object.</summary>
    public bool IsRecentlyUnburied()
    {
        return !buried && Time.time - unburiedTime < recentlyUnburiedTime;
    }

    /// <summary>Shovel digging: lowers the buried depth by dig per second and frees the object at 0.</summary>
    public void UpdBuried(float _dig)
    {
        if (!buried)
        {
            return;
        }
        if (buriedDepth <= 0f)
        {
            buriedDepth = 1f;
        }

        buriedDepth -= _dig * Time.deltaTime;
        if (buriedDepth <= 0f)
        {
            buried = false;
            buriedDepth = 0f;
            unburiedTime = Time.time;
        }
    }

    /// <summary>Leaves the registry; a mounted part leaves its record for its owner's slot to place it again.</summary>
    void OnDestroy()
    {
        if (IsRegistered())
        {
            if (part != null && part.slot != null)
            {
                savedatascript.SaveToDictionary(this, savedatascript.s.data.items);
            }
            savedatascript.s.items.Remove(idInSave);
        }
    }
}
