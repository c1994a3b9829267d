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

    public void CopyFrom(saveproperties o)
    {
        date = o.date; seed = o.seed; version = o.version; startCar = o.startCar;
        currentCar = o.currentCar; driven = o.driven; map = o.map;
    }
}
