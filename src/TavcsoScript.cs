/*
 * Renders CamR into a private copy of defRt and shows it on every renderer in R through a copy of
 * defM, as both main and emission texture. While the cursor is locked, Update counts V down,
 * keeping CamR off and applying the clamped focus distance and vignette mask; once V is 0 it turns
 * CamR on. OnDestroy frees the texture and material.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class tavcsoscript : MonoBehaviour
{
    public makeinvisible makeInvisible;
    public float eyeDist, focusDistance, focusDistanceSens,
                 minfocusDistance;
    public float maxfocusDistance, minfov, maxfov, fov;

    public PostProcessProfile tavcsoProfile;
    DepthOfField dof;
    public Vignette vignette;
    public TextureParameter defVignette, m3DVignette;
    public Camera CamR;
    public float currentFov;
    public Material defM;
    public RenderTexture defRt;
    public Renderer[] R;
    public int V;
    public Material M;
    public RenderTexture rt;

    void Start()
    {
        rt=new RenderTexture(defRt);
        CamR.targetTexture=rt;
        M=new Material(defM);
        M.mainTexture=rt;
        rt.Create();
        M.SetTexture("_EmissionMap", rt);
        for (int i = 0; i<R.Length; i++)
        {
            R[i].material=M;

        }
        tavcsoProfile.TryGetSettings(out dof);
        tavcsoProfile.TryGetSettings(out vignette);
    }
    private void OnDestroy()
    {
        if (rt!=null)
        {
            rt.Release();
            Destroy(rt);
        }
        if (M!=null)
        {
            Destroy(M);
        }
    }
    void Update()
    {
        if (mainscript.s.crsrLocked)
        {
            if (V>0)
            {
                V--;
                CamR.gameObject.SetActive(false);
                if (dof!=null)
                {
                    focusDistance=Mathf.Clamp(focusDistance, minfocusDistance, maxfocusDistance);
                    dof.focusDistance.value=focusDistance;
                    // Maps focus onto field of view in reverse: the farthest focus gives minfov,
                    // the nearest gives maxfov.
                    currentFov=Mathf.Lerp(minfov, maxfov, Mathf.InverseLerp(maxfocusDistance, minfocusDistance, focusDistance));


                }
                if (vignette!=null)
                {
                    vignette.mask.value=(settingsscript.s.S.IStereo3D==2||settingsscript.s.S.IStereo3D==3)?m3DVignette:defVignette;
                }
            }
            else
            {
                CamR.gameObject.SetActive(true);
                return;

            }
        }
        else
        {
            CamR.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Adds to the focus unclamped; Update clamps it only while V is above 0.
    /// </summary>
    public void Focusing(float _delta)
    {
        focusDistance+=_delta*focusDistanceSens;

    }
}
