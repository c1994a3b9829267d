using System.Collections.Generic;
using UnityEngine;

/// <summary>Streams stored items in and out: places stored items near the players, stores far live ones.</summary>
public class itemPlaceRemoveScript : MonoBehaviour
{
    public static itemPlaceRemoveScript s;
    /// <summary>Stored items closer than this to a player are placed (metres).</summary>
    public float itemSpawnDist = 600;
    /// <summary>Live items farther than this from every player are stored.</summary>
    public float itemRemoveDist = 750;
    /// <summary>Most items placed or stored per frame in the running game.</summary>
    public int perFrame = 20;
    readonly List<Vector3d> centres = new List<Vector3d>();
    readonly List<uint> due = new List<uint>();

    void Awake()
    {
        s = this;
    }

    void Update()
    {
        if (menuhandler.s != null && menuhandler.s.currentMainMap != null && menuhandler.s.currentMainMap.firstRun)
        {
            Upd(perFrame);
        }
    }

    /// <summary>Places and stores every item due now.</summary>
    public void Upd()
    {
        Upd(int.MaxValue);
    }

    public void Upd(int _budget)
    {
        var sd = savedatascript.s;
        if (sd == null || sd.items == null || sd.data == null)
        {
            return;
        }

        centres.Clear();
        var map = menuhandler.s != null ? menuhandler.s.currentMainMap : null;
        if (map != null && map.genArounds != null)
        {
            foreach (var g in map.genArounds)
            {
                if (g.t != null)
                {
                    centres.Add(mainscript.GlobalFromUnityPos(g.t.position));
                }
            }
        }

        if (centres.Count == 0 && mainscript.s != null && mainscript.s.player != null)
        {
            centres.Add(mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position));
        }

        if (centres.Count == 0)
        {
            return;
        }
        // Place: stored items of chunks that reach within itemSpawnDist.
        due.Clear();
        double cs = savedatascript.itemChunkSize;
        foreach (var kv in sd.itemChunks)
        {
            bool near = false;
            // Truncated chunk keys cover key-size..key+size on each axis.
            foreach (var c in centres)
            {
                if (System.Math.Abs(c.x - kv.Key.x) < cs + itemSpawnDist && System.Math.Abs(c.z - kv.Key.y) < cs + itemSpawnDist)
                {
                    near = true;
                }
            }

            if (!near)
            {
                continue;
            }

            foreach (uint id in kv.Value)
            {
                if (sd.data.items.TryGetValue(id, out save_prefab rec) && MinDist(rec.transform.pos) < itemSpawnDist)
                {
                    due.Add(id);
                }
            }
        }
        foreach (uint id in due)
        {
            if (_budget <= 0)
            {
                return;
            }

            if (!sd.items.ContainsKey(id))
            {
                PlaceOne(id);
                _budget--;
            }
        }
        // Store: live items far from every centre, unless carried by the player or mounted (left to the owner).
        due.Clear();
        foreach (var kv in sd.items)
        {
            var t = kv.Value;
            if (t == null || t.useThisForDistance == null)
            {
                continue;
            }

            if (t.P != null && (t.P.pickedUp || t.P.inRightHand || t.P.inIninventory > 0 || t.P.isweared()))
            {
                continue;
            }

            if (t.part != null && t.part.slot != null)
            {
                continue;
            }
            if (MinDist(mainscript.GlobalFromUnityPos(t.useThisForDistance.position)) > itemRemoveDist)
            {
                due.Add(kv.Key);
            }
        }
        foreach (uint id in due)
        {
            if (_budget <= 0)
            {
                return;
            }

            RemoveOne(id);
            _budget--;
        }
    }

    double MinDist(Vector3d _g)
    {
        double m = double.MaxValue;
        foreach (var c in centres)
        {
            m = System.Math.Min(m, (new Vector3d(_g.x, 0, _g.z) - new Vector3d(c.x, 0, c.z)).magnitude);
        }

        return m;
    }

    /// <summary>Spawns the stored item id now, registers it under id and loads its state.</summary>
    public void PlaceOne(uint _id)
    {
        var sd = savedatascript.s;
        if (sd.items.ContainsKey(_id) || !sd.data.items.TryGetValue(_id, out save_prefab rec))
        {
            return;
        }

        sd.data.items.Remove(_id);
        foreach (var l in sd.itemChunks.Values)
        {
            l.Remove(_id);
        }

        GameObject g = sd.SpawnItem(rec);
        if (g == null)
        {
            return;
        }

        if (sd.InitAfterSpawn(g, _id) != null)
        {
            sd.LoadStuff(rec, _id);
        }
    }

    /// <summary>Stores the live item id (record and chunk) and removes its object.</summary>
    public void RemoveOne(uint _id)
    {
        var sd = savedatascript.s;
        var t = sd.items[_id];
        t.Refresh();
        sd.AddToFarStuff(t);
        sd.items.Remove(_id);
        Destroy(t.gameObject);
    }
}
