/*
 * Builds and drives a stereo camera rig. Each source camera in cD is cloned twice, once per eye,
 * and the clones are parented under their source so that a local x offset of half the eye
 * separation places them apart. Upd creates the clones on first use and keeps the anaglyph render
 * textures at screen resolution. It then copies the source camera settings onto the clones and
 * sets viewport rects, render targets and depth components for the selected m3DType. It also swaps
 * between the player camera and the eye clones, while UpdCanv moves the menu canvas between screen
 * overlay and a world-space panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S3DCamsHandlerScript : MonoBehaviour
{
    /// <summary>
    /// Left-eye clones; cR holds the right-eye clones. FStart appends one of each per source, so
    /// index i in cL, cR and cD refers to the same source camera, and Upd(List, float) relies on
    /// that alignment.
    /// </summary>
    public List<camscript> cL = new List<camscript>();
    public List<camscript> cR = new List<camscript>();
    public RectTransform worldUI;
    /// <summary>
    /// FRect is used by both eyes in anaglyph mode. LRect and RRect are the two screen halves used
    /// by the side-by-side and depth modes.
    /// </summary>
    public Rect FRect;
    public Rect LRect;
    public Rect RRect;
    public camscript UICamL;
    public camscript UICamR;

    public List<camscript> cD; //the original camscripts

    public Camera anaglyphCam;
    public RenderTexture RL;
    public RenderTexture RR;
    public Material anaglyphMaterial;

    public enum m3DType {disabled,anaglyph,sbsLR,sbsRL,depth};
    public m3DType tip;
    /// <summary>
    /// IPD is the configured eye separation. cIPD is set from IPD at the start of each Upd and is
    /// the value actually used for the eye offsets.
    /// </summary>
    public float IPD;
    public float cIPD;

    /// <summary>
    /// Makes FStart run its cloning only once, because Upd calls FStart on every update.
    /// </summary>
    bool started = false;
    public void FStart()
    {
        if (started)
        {
            return;
        }
        started = true;
        for (int i = 0; i < cD.Count; i++)
        {
            // Each clone is made at the source's pose and then reparented under the source, so its
            // localPosition becomes an offset from the source camera.
            cL.Add(Instantiate(cD[i].gameObject, cD[i].transform.position, cD[i].transform.rotation, cD[i].transform.parent).GetComponent<camscript>());
            cR.Add(Instantiate(cD[i].gameObject, cD[i].transform.position, cD[i].transform.rotation, cD[i].transform.parent).GetComponent<camscript>());
            
            cL[cL.Count-1].transform.parent=cD[i].transform;
            cR[cR.Count-1].transform.parent=cD[i].transform;

            // Removes any AudioSource the clone inherited from the source, so the eyes do not
            // carry copies of the source's audio.
            AudioSource audioSource = (cL[cL.Count-1].GetComponent<AudioSource>());
            if (audioSource)
            {
                Destroy(audioSource);
            }
            audioSource= (cR[cR.Count-1].GetComponent<AudioSource>());
            if (audioSource)
            {
                Destroy(audioSource);
            }

            // Each eye's makeinvisible gets the source's component added to its parentScript list.
            // Further down, the source's setsubshaderplayercamscript gets both eye components
            // added to its same list.
            makeinvisible sourceInvisible = cD[i].GetComponent<makeinvisible>();
            if (sourceInvisible != null)
            {
                makeinvisible eyeInvisible = cL[cL.Count-1].GetComponent<makeinvisible>();
                if (eyeInvisible != null)
                    eyeInvisible.parentScript.Add(sourceInvisible);
                eyeInvisible = cR[cR.Count-1].GetComponent<makeinvisible>();
                if (eyeInvisible != null)
                    eyeInvisible.parentScript.Add(sourceInvisible);
            }
            setsubshaderplayercamscript st = cD[i].GetComponent<setsubshaderplayercamscript>();
            if (st != null)
            {
                setsubshaderplayercamscript st2 = cL[cL.Count-1].GetComponent<setsubshaderplayercamscript>();
                if (st2 != null)
                    st.same.Add(st2);
                st2 = cR[cL.Count-1].GetComponent<setsubshaderplayercamscript>();
                if (st2 != null)
                    st.same.Add(st2);
            }
        }

        // Sets up the canvas for the current mode once the clones exist, with the menu treated as
        // closed.
        UpdCanv(false);
    }
    public Vector3 offset;
    public void Upd()
    {

        FStart();

        cIPD = IPD;
        // The textures are rebuilt when either one is missing or its size differs from
        // Screen.currentResolution. For example, going from 1920x1080 to 2560x1440 releases both,
        // creates new ones with a 24-bit depth buffer and rebinds them to _MainTexR and _MainTexL.
        if (RR == null || RR.width != Screen.currentResolution.width || RR.height != Screen.currentResolution.height
            || RL == null || RL.width != Screen.currentResolution.width || RL.height != Screen.currentResolution.height)
        {
            if (RR != null)
            {
                RR.Release();
            }
            RR = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
            anaglyphMaterial.SetTexture("_MainTexR", RR);
            if (RL != null)
            {
                RL.Release();
            }
            RL = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
            anaglyphMaterial.SetTexture("_MainTexL", RL);
        }

        // Resets to a neutral state first: UI cameras off, eye offsets reapplied, anaglyph camera
        // off, render targets cleared and right-eye depth off. The switch below then only turns on
        // what the chosen mode needs, and nothing from a previous mode lingers.
        UICamL.gameObject.SetActive(false);
        UICamR.gameObject.SetActive(false);

        // The left eye goes to -half and the right eye to +half of the separation. With IPD 0.064,
        // the offsets are x = -0.032 and x = +0.032.
        Upd(cL, -cIPD * 0.5f);
        Upd(cR, cIPD * 0.5f);

        anaglyphCam.gameObject.SetActive(false);
        SetRT(cL, null);
        SetRT(cR, null);

        foreach (camscript C in cR)
        {
            if (C.depth != null)
            {
                C.depth.enabled=false;
            }
        }
        
        switch (tip)
        {
            // Anaglyph mode: both eyes render full-frame into RL and RR, which are bound to the
            // anaglyph material, and the anaglyph camera is switched on.
            case m3DType.anaglyph:
                anaglyphCam.gameObject.SetActive(true);
                foreach (camscript C in cL)
                {
                    C.cam.rect=FRect;
                }
                foreach (camscript C in cR)
                {
                    C.cam.rect=FRect;
                }
                SetRT(cL, RL);
                SetRT(cR, RR); 
                break;
            // sbsLR shows the left eye in LRect; sbsRL below swaps the halves.
            case m3DType.sbsLR:
                foreach (camscript C in cL)
                {
                    C.cam.rect=LRect;
                }
                foreach (camscript C in cR)
                {
                    C.cam.rect=RRect;
                }
                UICamL.gameObject.SetActive(true);
                UICamR.gameObject.SetActive(true);
                break;
            case m3DType.sbsRL:
                foreach (camscript C in cL)
                {
                    C.cam.rect=RRect;
                }
                foreach (camscript C in cR)
                {
                    C.cam.rect=LRect;
                }
                UICamL.gameObject.SetActive(true);
                UICamR.gameObject.SetActive(true);
                break;
            // Depth mode reruns the offset pass with 0, so both eyes sit on the source camera. The
            // right half then enables each clone's depth component, and only UICamL is shown.
            case m3DType.depth:
                Upd(cL, 0);
                Upd(cR, 0);
                foreach (camscript C in cL)
                {
                    C.cam.rect=LRect;
                }
                foreach (camscript C in cR)
                {
                    C.cam.rect=RRect;
                    if (C.depth != null)
                    {
                        C.depth.enabled=true;
                    }
                }
                UICamL.gameObject.SetActive(true);
                break;
            // disabled, and any other value, keep the reset state from above.
            default:
                break;
        }
        
        if (tip == m3DType.disabled)
        {
            mainscript.s.player.Cam.enabled=true;
            foreach (camscript C in cL)
            {
                C.gameObject.SetActive(false);
            }
            foreach (camscript C in cR)
            {
                C.gameObject.SetActive(false);
            }
        }
        else
        {
            mainscript.s.player.Cam.enabled=false;
            foreach (camscript C in cL)
            {
                C.gameObject.SetActive(true);
            }
            foreach (camscript C in cR)
            {
                C.gameObject.SetActive(true);
            }
        }

        // Makes the UI cameras match the viewport of the first clone in each list, which requires
        // cD to be non-empty.
        UICamL.cam.rect = cL[0].cam.rect;
        UICamR.cam.rect = cR[0].cam.rect;
    }
    /// <summary>
    /// Because CopyFrom copies every camera setting from the source, including rect and target
    /// texture, rects and targets have to be assigned after this call, as Upd does.
    /// </summary>
    public void Upd(List<camscript> C, float _offset)
    {
        // Only x is written, so y and z keep whatever value the public offset field already holds.
        offset.x = _offset;
        for (int i = 0; i < C.Count; i++)
        {
            C[i].cam.CopyFrom(cD[i].cam);
            C[i].transform.localPosition = offset;



            C[i].cam.enabled = false;

            // Clones flagged distantCamera render only when the distant-terrain setting is on; all
            // other clones always render.
            if (C[i].distantCamera)
            {
                C[i].cam.enabled = settingsscript.s.S.GetDistantTerrain();
            }
            else
            {
                C[i].cam.enabled = true;
            }
        }
    }

    public void SetRT(List<camscript> C, RenderTexture _RT)
    {
        for (int i = 0; i < C.Count; i++)
        {
            C[i].cam.targetTexture = _RT;
        }
    }
    /// <summary>
    /// Changes only the clones, so the next Upd's CopyFrom replaces this value with the source's
    /// field of view.
    /// </summary>
    public void UpdFov(float _fov)
    {
        foreach (camscript C in cL)
        {
            C.cam.fieldOfView = _fov;
        }
        foreach (camscript C in cR)
        {
            C.cam.fieldOfView = _fov;
        }
    }

    /// <summary>
    /// Moves the eyes without copying camera settings. Unlike Upd, it also sets y and z to 0.
    /// ResetOnlyIPD restores the stored IPD.
    /// </summary>
    public void UpdOnlyIPD (float _IPD) {
        for (int i = 0; i < cL.Count; i++) {
            cL[i].transform.localPosition = new Vector3 (-_IPD*0.5f, 0, 0);
        }
        for (int i = 0; i < cR.Count; i++) {
            cR[i].transform.localPosition = new Vector3 (_IPD*0.5f, 0, 0);
        }
    }
    public void ResetOnlyIPD () {
        UpdOnlyIPD (IPD);
    }

    /// <summary>
    /// First places the canvas in screen-space-camera mode on UICamL at a plane distance equal to
    /// worldUI's local z. One frame later it switches to world space, takes worldUI's parent and
    /// pose, and applies the 3D caption size and shadow.
    /// </summary>
    IEnumerator CanvTo3D () {
        mainscript.s.menu.canv.renderMode = RenderMode.ScreenSpaceCamera;
        mainscript.s.menu.canv.worldCamera = UICamL.cam;
        mainscript.s.menu.canv.planeDistance = worldUI.transform.localPosition.z;
        yield return null;
        mainscript.s.menu.canv.renderMode = RenderMode.WorldSpace;
        mainscript.s.menu.canv.transform.parent = worldUI.transform.parent;
        mainscript.s.menu.canv.transform.position = worldUI.transform.position;
        mainscript.s.menu.canv.transform.rotation = worldUI.transform.rotation;
        mainscript.s.menu.TTankCap.fontSize = mainscript.s.menu.TankCapTextSize3D;
        mainscript.s.menu.TTankCapShadow.effectDistance = mainscript.s.menu.TankCapShadow3D;
    }
    /// <summary>
    /// Detaches the canvas to the scene root, returns it to screen overlay and restores the default
    /// caption size and shadow.
    /// </summary>
    public void CanvReset () {
        mainscript.s.menu.canv.transform.parent = null; 
        mainscript.s.menu.canv.renderMode = RenderMode.ScreenSpaceOverlay;
        mainscript.s.menu.TTankCap.fontSize = mainscript.s.menu.defTankCapTextSize;
        mainscript.s.menu.TTankCapShadow.effectDistance = mainscript.s.menu.defTankCapShadow;
    }
    /// <summary>
    /// Always resets first and lets mainScript2 update the VR canvas. The world-space move then
    /// runs only when the Menu object is inactive and the mode is sbsLR, sbsRL or depth, so
    /// anaglyph mode keeps the overlay.
    /// </summary>
    public void UpdCanv (bool _openedMenu) {
        CanvReset ();
        mainScript2.s.UpdVRCanv (_openedMenu);
        if (!mainscript.s.menu.Menu.activeSelf) {
            if (tip == m3DType.sbsLR || tip == m3DType.sbsRL || tip == m3DType.depth) {
                StartCoroutine (CanvTo3D ());
            }
        }
    }
}
