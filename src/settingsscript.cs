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
        /// <summary>Chosen screen mode (0 = keep the current size) and window mode (fullscreen dropdown order).</summary>
        public int IResWidth, IResHeight, IRefreshRate, IFullscreen;
        /// <summary>Eye separation in metres for stereo 3D.</summary>
        public float FIPD = 0.064f;

        public float GetDrawDistance()
        {
            return FDrawDistance;
        }

        /// <summary>Draw distance as 0..1 between its minimum and maximum.</summary>
        public float GetDrawDistanceLerp()
        {
            return Mathf.InverseLerp(minDrawDistance, maxDrawDistance, FDrawDistance);
        }

        public bool GetDistantTerrain()
        {
            return BDistantTerrain;
        }
    }

    /// <summary>Settings-screen dropdowns read by OnChangedAnything (unset ones keep S's value).</summary>
    public dropdownsetting DResolution, DFullscreen, DStereo3D, DMainDisplay, DHiddenCamDisplay;
    /// <summary>Eye-camera handler of the spawned player (mainscript.SettingsRefreshed hands it over); takes the stereo mode and IPD.</summary>
    public S3DCamsHandlerScript s3d;
    static readonly FullScreenMode[] windowModes = { FullScreenMode.FullScreenWindow, FullScreenMode.MaximizedWindow, FullScreenMode.ExclusiveFullScreen, FullScreenMode.Windowed };

    void Awake()
    {
        s = this;
    }

    /// <summary>The settings screen opens: its dropdowns fill their options and show the settings' values.</summary>
    void Start()
    {
        foreach (var d in FindObjectsOfType<dropdownsetting>(true))
        {
            d.FStart();
        }

        Show(DFullscreen, S.IFullscreen);
        Show(DStereo3D, S.IStereo3D);
        Show(DMainDisplay, S.IMainDisplay);
        Show(DHiddenCamDisplay, S.IHiddenCamDisplay);
    }

    void Show(dropdownsetting _d, int _value)
    {
        if (_d != null)
        {
            _d.SetValueWithoutNotify(_value);
        }
    }

    /// <summary>The dropdown's value, or _value where there is no dropdown.</summary>
    int Read(dropdownsetting _d, int _value)
    {
        if (_d != null)
        {
            return _d.dropdown.value;
        }

        return _value;
    }

    /// <summary>Takes the dropdowns' values and applies the settings to the screen, the 3D cameras, the displays and the running game.</summary>
    public void OnChangedAnything()
    {
        if (DResolution != null && DResolution.dropdown.value < Screen.resolutions.Length)
        {
            Resolution r = Screen.resolutions[DResolution.dropdown.value];
            S.IResWidth = r.width;
            S.IResHeight = r.height;
            S.IRefreshRate = r.refreshRate;
        }
        S.IFullscreen = Read(DFullscreen, S.IFullscreen);
        S.IStereo3D = Read(DStereo3D, S.IStereo3D);
        S.IMainDisplay = Read(DMainDisplay, S.IMainDisplay);
        S.IHiddenCamDisplay = Read(DHiddenCamDisplay, S.IHiddenCamDisplay);
        int w = S.IResWidth > 0 ? S.IResWidth : Screen.width, h = S.IResHeight > 0 ? S.IResHeight : Screen.height;
        FullScreenMode mode = windowModes[Mathf.Clamp(S.IFullscreen, 0, 3)];
        if (forceChangeRes || w != Screen.width || h != Screen.height || mode != Screen.fullScreenMode)
        {
            Screen.SetResolution(w, h, mode, S.IRefreshRate);
        }

        forceChangeRes = false;
        if (s3d != null)
        {
            s3d.tip = (S3DCamsHandlerScript.m3DType)S.IStereo3D;
            s3d.IPD = S.FIPD;
            s3d.Upd();
            s3d.UpdCanv(false);
        }
        if (displaySelectMain.s != null)
        {
            displaySelectMain.s.UpdDisplays(S);
        }

        if (mainscript.s != null)
        {
            mainscript.s.SettingsRefreshed();
        }
    }
}
