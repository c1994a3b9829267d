using System.Collections.Generic;
using UnityEngine;

/// <summary>Day/night cycle: the day time in hours and the active sandstorms, which it hands their night blend (0 from 6 to 18 h, 1 from 20 to 4 h, eased between).</summary>
public class napszakvaltakozas : MonoBehaviour
{
    public static napszakvaltakozas s;
    /// <summary>Day time in hours, 0..24.</summary>
    public float t = 8;
    /// <summary>Real seconds per game day.</summary>
    public float dayLength = 1800;
    public List<sandstormscript> sandStorms = new List<sandstormscript>();

    void Awake()
    {
        s = this;
    }

    /// <summary>Sets the day time (hours), e.g. from a save.</summary>
    public void SetStartTime(float _t)
    {
        t = Mathf.Repeat(_t, 24);
    }

    void Update()
    {
        t = Mathf.Repeat(t + Time.deltaTime * 24f / Mathf.Max(dayLength, 1), 24);
        float night = Mathf.Clamp01((Mathf.Abs(t - 12f) - 6f) / 2f);
        night = night * night * (3f - 2f * night);
        foreach (sandstormscript storm in sandStorms)
        {
            storm.SetColorLerp(night);
        }
    }
}
