using System;

/// <summary>Save header, stored in its own file and shown in the save list.</summary>
[Serializable]
public class saveproperties
{
    public string date = "";
    public int seed;
    public string version = "";
    public int startCar, currentCar;
    /// <summary>Distance driven, km.</summary>
    public float driven;
    public gamemodesettingsscript.mapClass map;

    public void CopyFrom(saveproperties _o)
    {
        date = _o.date;
        seed = _o.seed;
        version = _o.version;
        startCar = _o.startCar;
        currentCar = _o.currentCar;
        driven = _o.driven;
        map = _o.map;
    }
}
