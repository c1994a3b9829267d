using System;

/// <summary>Save header as display strings for the save screen.</summary>
[Serializable]
public class savepropertiesdisplay
{
    public string date, seed, driven, startCar, currentCar, version, mapName;
}
