using System;
using UnityEngine;

/// <summary>User settings (graphics, displays) and their application.</summary>
public class settingsscript : MonoBehaviour
{
    public static settingsscript s;
    public setting S = new setting();
    /// <summary>The next apply also re-sets the screen resolution.</summary>
    public bool forceChangeRes;

    /// <summary>The settings values.</summary>
    [Serializable]
    public class setting
    {
        /// <summary>Draw distance in metres, between minDrawDistance and maxDrawDistance.</summary>
        public float FDrawDistance = 1000, minDrawDistance = 500, maxDrawDistance = 3000;
        public bool BDistantTerrain = true, BFog = true, BHeatHaze = true, BInterpolation = true;
        /// <summary>Stereo 3D mode (S3DCamsHandlerScript.m3DType order) and monitor indices.</summary>
        public int IStereo3D, IMainDisplay, IHiddenCamDisplay;

        public float GetDrawDistance() => FDrawDistance;
        /// <summary>Draw distance as 0..1 between its minimum and maximum.</summary>
        public float GetDrawDistanceLerp() => Mathf.InverseLerp(minDrawDistance, maxDrawDistance, FDrawDistance);
        public bool GetDistantTerrain() => BDistantTerrain;
    }

    void Awake() { s = this; }

    /// <summary>Applies the settings to the displays and the running game.</summary>
    public void OnChangedAnything()
    {
        forceChangeRes = false;
        if (displaySelectMain.s != null) displaySelectMain.s.UpdDisplays(S);
        if (mainscript.s != null) mainscript.s.SettingsRefreshed();
    }
}
