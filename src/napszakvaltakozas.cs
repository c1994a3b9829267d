using System.Collections.Generic;
using UnityEngine;

/// <summary>Day/night cycle: the day time in hours, the night blend, and the active sandstorms.</summary>
public class napszakvaltakozas : MonoBehaviour
{
    public static napszakvaltakozas s;
    /// <summary>Day time in hours, 0..24.</summary>
    public float t = 8;
    /// <summary>Real seconds per game day.</summary>
    public float dayLength = 1800;
    /// <summary>0 by day, 1 at night, eased at dawn (5-7 h) and dusk (19-21 h).</summary>
    public float nightLerp;
    public List<sandstormscript> sandStorms = new List<sandstormscript>();

    void Awake() { s = this; }

    /// <summary>Sets the day time (hours), e.g. from a save.</summary>
    public void SetStartTime(float _t)
    {
        t = Mathf.Repeat(_t, 24);
        UpdNight();
    }

    void Update()
    {
        t = Mathf.Repeat(t + Time.deltaTime * 24f / Mathf.Max(dayLength, 1), 24);
        UpdNight();
    }

    void UpdNight()
    {
        nightLerp = t < 12 ? 1 - Mathf.InverseLerp(5, 7, t) : Mathf.InverseLerp(19, 21, t);
        foreach (var storm in sandStorms) if (storm != null) storm.SetColorLerp(nightLerp);
    }
}
