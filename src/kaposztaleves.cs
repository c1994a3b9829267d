using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Developer settings and the registry of developer markers.</summary>
public class kaposztaleves : MonoBehaviour
{
    public static kaposztaleves s;
    public devSettings settings = new devSettings();
    public List<developerBaconScript> devBacons = new List<developerBaconScript>();

    [Serializable]
    public class devSettings
    {
        /// <summary>Developer overlay and markers on.</summary>
        public bool bacon;
    }

    bool shownBacon;

    void Awake()
    {
        s = this;
    }

    /// <summary>Shows or hides the registered markers when the bacon setting changes.</summary>
    void Update()
    {
        if (settings.bacon == shownBacon)
        {
            return;
        }

        shownBacon = settings.bacon;
        foreach (var b in devBacons)
        {
            if (b != null)
            {
                b.Show(shownBacon);
            }
        }
    }
}
