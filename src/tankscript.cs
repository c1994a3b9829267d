using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A fluid container: its contents (F), POI identity and puncture by hits.</summary>
public class tankscript : MonoBehaviour
{
    /// <summary>Fluid holder: the fluids in the tank and its capacity in litres.</summary>
    [Serializable]
    public class fluidHolder
    {
        public List<mainscript.fluid> fluids = new List<mainscript.fluid>();
        public float maxC;

        public float GetAmount()
        {
            float a = 0f;
            foreach (mainscript.fluid f in fluids)
            {
                a += f.amount;
            }

            return a;
        }
    }

    public fluidHolder F;
    /// <summary>Position id of its POI.</summary>
    public Vector3d posID;
    /// <summary>Hits TryExplode must deal (in sum) before a tank that canExplode bursts.</summary>
    public bool canExplode;
    public float health = 100f;
    public bool exploded;

    void Awake()
    {
        FStart();
    }

    /// <summary>Creates the fluid holder when missing.</summary>
    public void FStart()
    {
        if (F == null)
        {
            F = new fluidHolder();
        }

        if (F.fluids == null)
        {
            F.fluids = new List<mainscript.fluid>();
        }
    }

    /// <summary>After the content changed: merges fluids of one type, drops empty ones, clamps to maxC and updates the mass.</summary>
    public void Upd(bool _sync)
    {
        FStart();
        for (int i = F.fluids.Count - 1; i >= 0; i--)
        {
            mainscript.fluid f = F.fluids[i];
            int first = F.fluids.FindIndex(x => x.type.Equals(f.type));
            if (f.amount <= 0f)
            {
                F.fluids.RemoveAt(i);
            }
            else if (first < i)
            {
                F.fluids[first].amount += f.amount;
                F.fluids.RemoveAt(i);
            }
        }
        float total = F.GetAmount();
        if (F.maxC > 0f && total > F.maxC)
        {
            float k = F.maxC / total;
            foreach (mainscript.fluid f in F.fluids)
            {
                f.amount *= k;
            }
        }
        massScript m = GetComponentInParent<massScript>();
        if (m != null)
        {
            m.Upd();
        }

        if (_sync)
        {
            SyncMulti();
        }
    }

    public void SetID(int _poigenid, Vector3d _posID, int _index)
    {
        posID = _posID;
    }

    /// <summary>Sends the content to the other players (none in single player).</summary>
    public void SyncMulti()
    {
    }

    /// <summary>A hit of damage; a tank that canExplode bursts when its health runs out and loses its content.</summary>
    public void TryExplode(float _damage, bool _sync)
    {
        if (!canExplode || exploded)
        {
            return;
        }

        health -= _damage;
        if (health > 0f)
        {
            return;
        }

        exploded = true;
        FStart();
        F.fluids.Clear();
        Upd(_sync);
    }
}
