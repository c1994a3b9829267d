using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Menu, map list and scene manager; also holds the menu UI that mainscript.menu points at.</summary>
public class menuhandler : MonoBehaviour
{
    public static menuhandler s;
    /// <summary>The map being played.</summary>
    public mapSettingScript currentMainMap;
    /// <summary>Maps shipped with the game; user maps come from pathscript.mapPath().</summary>
    public List<gamemodesettingsscript.mapSave> builtInMaps = new List<gamemodesettingsscript.mapSave>();
    public List<mapEntry> allMaps = new List<mapEntry>();
    /// <summary>Name of the game scene.</summary>
    public string gameScene = "game";
    bool started;

    public Canvas canv;
    /// <summary>Menu panel; active = menu open.</summary>
    public GameObject Menu;
    public Text TTankCap;
    public Shadow TTankCapShadow;
    public int TankCapTextSize3D = 40, defTankCapTextSize = 20;
    public Vector2 TankCapShadow3D = new Vector2(2, -2), defTankCapShadow = new Vector2(1, -1);
    /// <summary>Overlay canvas that copies canv when the stereo modes move it.</summary>
    public CanvasMimic mimic;

    [Serializable]
    public class mapEntry
    {
        public gamemodesettingsscript.mapSave mapSave;
        public mapEntry(gamemodesettingsscript.mapSave _m)
        {
            mapSave = _m;
        }
    }

    void Awake()
    {
        s = this;
    }
    void Start()
    {
        started = true;
    }

    /// <summary>The menu is up and ready.</summary>
    public static bool isStarted()
    {
        return s != null && s.started;
    }

    /// <summary>Loads the game scene; its mainscript.Start then reads a requested save.</summary>
    public void LoadScene()
    {
        SceneManager.LoadScene(gameScene);
    }

    /// <summary>Refreshes allMaps: built-in maps, then one per file in the user map folder.</summary>
    public void UpdMaps()
    {
        allMaps.Clear();
        foreach (var m in builtInMaps)
        {
            allMaps.Add(new mapEntry(m));
        }

        string dir = pathscript.mapPath();
        if (Directory.Exists(dir))
        {
            foreach (string f in Directory.GetFiles(dir))
            {
                allMaps.Add(new mapEntry(new gamemodesettingsscript.mapSave { mapName = Path.GetFileNameWithoutExtension(f) }));
            }
        }
    }

    public int MapIndexFromName(gamemodesettingsscript.mapSave _map)
    {
        return _map == null ? -1 : MapIndexFromName(_map.mapName);
    }

    /// <summary>Index in allMaps of the map with that name, -1 when absent.</summary>
    public int MapIndexFromName(string _name)
    {
        return allMaps.FindIndex(m => m.mapSave.mapName == _name);
    }
}
