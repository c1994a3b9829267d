/*
 * Sets up a camera and runs its per-frame pre-render work. Start gives cam, or the Camera on the
 * same object when cam is unset, the background colour mainscript.s.bgcolor. FUpd re-runs FStart
 * on every post-processing script and on depth, and switches heathaze from the settings.
 * OnPreRender sets fog and, with updMirrors, hands the eye position to MirrorsUpdate; OnDestroy
 * removes the script from mainscript.s.Cams.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class camscript : MonoBehaviour
{
    public bool isMain, fogDisableWithDistantTerrain, updMirrors, dontAffect, mirror, distantCamera, skyCamera;
    public Camera cam, pcam;
    public postprocessingscript[] postprocessing;
    public postprocessingscript depth, heathaze;
    public PostProcessLayer ppl;
    private Camera tempCam;
    private camscript selected;
    // Start is called before the first frame update
    void Start()
    {
        if (cam != null)
        {
            cam.backgroundColor = mainscript.s.bgcolor;
        }
        else
        {
            tempCam = GetComponent<Camera>();
            if (tempCam != null)
            {
                tempCam.backgroundColor = mainscript.s.bgcolor; 
            }
        }
    }
    public void FUpd()
    {
        foreach (postprocessingscript p in postprocessing)
            p.FStart();
        if (depth != null)
            depth.FStart();
        if (heathaze != null)
            heathaze.enabled = settingsscript.s.S.BHeatHaze;
    }
    void OnDestroy()
    {
        mainscript.s.Cams.Remove(this);
    }
    void OnPreRender()
    {
        if (fogDisableWithDistantTerrain)
        {
            // Fog is on only when distant terrain is off and BFog is set; because RenderSettings
            // is global, setting it just before this camera draws gives each camera its own fog
            // state.
            RenderSettings.fog = !settingsscript.s.S.GetDistantTerrain() && settingsscript.s.S.BFog;
            if (ppl != null)
                ppl.fog.enabled = !settingsscript.s.S.GetDistantTerrain() && settingsscript.s.S.BFog;
        }
        if (updMirrors)
        {
            if (mainscript.IsVR())
            {

                switch (cam.stereoActiveEye)
                {
                    case Camera.MonoOrStereoscopicEye.Left:
                        // Each eye sits half the stereo separation from the centre along the
                        // camera's right axis, e.g. a separation of 0.064 puts the left eye 0.032
                        // to the left.
                        mainscript.s.MirrorsUpdate(cam.transform.position + cam.transform.right * cam.stereoSeparation * -0.5f, cam);
                        break;
                    case Camera.MonoOrStereoscopicEye.Right:
                        mainscript.s.MirrorsUpdate(cam.transform.position + cam.transform.right * cam.stereoSeparation * 0.5f, cam);
                        break;
                    case Camera.MonoOrStereoscopicEye.Mono:
                        mainscript.s.MirrorsUpdate(cam.transform.position, cam);
                        break;
                }
            } // detect eyeposition VR
            else
                mainscript.s.MirrorsUpdate(cam.transform.position, cam);

        }
    }
}
