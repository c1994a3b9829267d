using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Fixed content of a building: FStart spawns each listed item once and registers it for saving.</summary>
public class fixedSpawnScript : MonoBehaviour
{
    [Serializable]
    public class fixedItem
    {
        public int id;
        public Transform point;
    }

    public List<fixedItem> items;
    public bool spawned;

    public void FStart()
    {
        if (spawned || !syncScript.IsHostOrSingle())
        {
            return;
        }
        spawned = true;
        foreach (fixedItem it in items)
        {
            Transform t = it.point != null ? it.point : transform;
            SpawnItem(it.id, t.position, t.rotation);
        }
    }

    /// <summary>Instantiates an item prefab and registers its save component under a new id.</summary>
    public static GameObject SpawnItem(int _id, Vector3 _pos, Quaternion _rot)
    {
        GameObject prefab = itemdatabase.s.Item(_id);
        if (prefab == null)
        {
            return null;
        }
        GameObject g = Instantiate(prefab, _pos, _rot);
        tosaveitemscript ts = g.GetComponent<tosaveitemscript>();
        childunparent cu = g.GetComponent<childunparent>();
        if (ts == null && cu != null && cu.g != null)
        {
            ts = cu.g.GetComponent<tosaveitemscript>();
        }
        if (ts != null)
        {
            ts.FStart();
        }
        return g;
    }
}
