using UnityEngine;

/// <summary>A camera post effect switched by the settings (enabled follows its setting).</summary>
public class postprocessingscript : MonoBehaviour
{
    public enum settingType { always, heatHaze, fog }
    public settingType follows;

    /// <summary>Re-applies the effect from the settings.</summary>
    public void FStart()
    {
        if (settingsscript.s == null) return;
        var S = settingsscript.s.S;
        enabled = follows == settingType.always || (follows == settingType.heatHaze ? S.BHeatHaze : S.BFog);
    }
}
