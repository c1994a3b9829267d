using System;
using UnityEngine;

/// <summary>Game-mode settings: which map is played.</summary>
public class gamemodesettingsscript : MonoBehaviour
{
    public static gamemodesettingsscript s;
    public gameSettings S = new gameSettings();
    /// <summary>Dropdown choosing the map (optional).</summary>
    public dropdownsetting mapDropdown;

    [Serializable]
    public class gameSettings
    {
        public mapClass map = new mapClass();
    }

    /// <summary>The chosen map; saved in saveproperties.map.</summary>
    [Serializable]
    public class mapClass
    {
        public mapSave map = new mapSave();
    }

    /// <summary>Map record.</summary>
    [Serializable]
    public class mapSave
    {
        public string mapName = "";
    }

    void Awake()
    {
        s = this;
    }

    /// <summary>Takes the map chosen in the map dropdown.</summary>
    public void OnChangedAnything()
    {
        if (mapDropdown != null && menuhandler.s != null)
        {
            int i = mapDropdown.dropdown.value;
            if (i >= 0 && i < menuhandler.s.allMaps.Count)
            {
                S.map.map = menuhandler.s.allMaps[i].mapSave;
            }
        }
    }
}
