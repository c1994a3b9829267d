using System;
using System.Collections.Generic;

/// <summary>The whole save file (BinaryFormatter); field names are the file format.</summary>
[Serializable]
public class savedata
{
    public Dictionary<uint, save_prefab> items = new Dictionary<uint, save_prefab>();
    public uint lastID;
    public save_player player;
    public saveproperties properties = new saveproperties();
    /// <summary>Day time (napszakvaltakozas) at save.</summary>
    public float time;
    public Vector3d visszarakva;
    public Dictionary<Vector3d, save_poi>[] pois;
    public Dictionary<int, Dictionary<int, Vector3d[]>> obj_destroyed;
    public float sandstormLastTime, sandstormNextTime;
    public save_sandstorm[] sandstorms;
}
