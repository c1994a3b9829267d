using System.Collections.Generic;
using UnityEngine;

/// <summary>Player-camera shader switch: sets a material property while this camera renders.</summary>
public class setsubshaderplayercamscript : MonoBehaviour
{
    public List<setsubshaderplayercamscript> same = new List<setsubshaderplayercamscript>();
    /// <summary>Material whose property is set while this camera renders.</summary>
    public Material material;
    public string property = "_PlayerCam";
    public float value = 1;

    void OnPreRender() { if (material != null) material.SetFloat(property, value); }
    void OnPostRender() { if (material != null) material.SetFloat(property, 0); }
}
