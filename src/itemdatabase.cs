using UnityEngine;

/// <summary>Prefab catalogue: items, buildings, roads, poles and storms (arrays filled in the scene).</summary>
public class itemdatabase : MonoBehaviour
{
    public static itemdatabase s;
    /// <summary>Item prefabs by tosaveitemscript.id.</summary>
    public GameObject[] items = new GameObject[0];
    /// <summary>Building prefabs by id (itemdatabase.b); ids 0 and 1 are special (start house etc.).</summary>
    public GameObject[] pois = new GameObject[0];
    /// <summary>Road segment prefabs; roadByBiome[biome] and snowRoad are indices into it.</summary>
    public GameObject[] roads = new GameObject[0];
    public int[] roadByBiome = new int[0];
    public int snowRoad = -1;
    public GameObject rPowerPole;
    /// <summary>Sandstorm prefabs by prefabid.</summary>
    public GameObject[] storms = new GameObject[0];

    /// <summary>Building types, as Building ids.</summary>
    public enum b
    {
        startHouse, house, shop
    }

    void Awake()
    {
        s = this;
    }

    public GameObject Item(int _id)
    {
        return _id >= 0 && _id < items.Length ? items[_id] : null;
    }

    public GameObject Building(int _id)
    {
        return _id >= 0 && _id < pois.Length ? pois[_id] : null;
    }

    public GameObject Road(int _id)
    {
        return _id >= 0 && _id < roads.Length ? roads[_id] : null;
    }

    /// <summary>Road prefab id for a biome; the snow road where it is snowy and one exists.</summary>
    public int RoadID(int _biome, bool _snow)
    {
        if (_snow && snowRoad >= 0)
        {
            return snowRoad;
        }

        if (_biome >= 0 && _biome < roadByBiome.Length)
        {
            return roadByBiome[_biome];
        }

        return Mathf.Clamp(_biome, 0, Mathf.Max(roads.Length - 1, 0));
    }
}
