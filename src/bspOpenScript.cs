using System.IO;
using UnityEngine;

/// <summary>Opens a user map file (mapName.bsp in the map folder); its content is kept as bytes.</summary>
public class bspOpenScript : MonoBehaviour
{
    public string fileFormat = ".bsp";
    public byte[] data;

    public void Load(string _mapFolder, string _mapName, bool _newGame)
    {
        string f = Path.Combine(_mapFolder, _mapName + fileFormat);
        data = File.Exists(f) ? File.ReadAllBytes(f) : null;
        Debug.Log(data != null ? "Loaded map: " + f : "No map file: " + f);
    }
}
