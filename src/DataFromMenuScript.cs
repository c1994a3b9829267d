using UnityEngine;

/// <summary>The menu's choices carried into the game scene (seed, new game or load request).</summary>
public class DataFromMenuScript : MonoBehaviour
{
    public static DataFromMenuScript s;
    public int seed;
    public bool newgame, mainmenu, multi;
    public Vector3d multiHostPos;
    /// <summary>A save load is requested; savefilename is the full path of the save data.</summary>
    public bool load;
    public string savefilename = "";
    /// <summary>Load screen shown while loading (optional).</summary>
    public GameObject loadScreen;

    void Awake()
    {
        s = this;
    }

    /// <summary>Clears an earlier request.</summary>
    public void ResetStuff()
    {
        newgame = false;
        multi = false;
        load = false;
        savefilename = "";
        multiHostPos = Vector3d.zero;
    }

    /// <summary>true: load requested and load screen on; false: load screen off.</summary>
    public void SetLoad(bool _load)
    {
        if (_load)
        {
            load = true;
        }

        if (loadScreen != null)
        {
            loadScreen.SetActive(_load);
        }
    }
}
