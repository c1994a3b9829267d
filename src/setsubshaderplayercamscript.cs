using System.Collections.Generic;
using UnityEngine;

/// <summary>Player-camera shader switch; its eye clones (same) follow the source camera's value.</summary>
public class setsubshaderplayercamscript : MonoBehaviour
{
    public List<setsubshaderplayercamscript> same = new List<setsubshaderplayercamscript>();
    /// <summary>Material whose property is set while this camera renders.</summary>
    public Material material;
    public string property = "_PlayerCam";
    public float value = 1;

    /// <summary>Sets the value here and on the eye clones.</summary>
    public void Set(float _value)
    {
        value = _value;
        foreach (var c in same) if (c != null) c.Set(_value);
    }

    void OnPreRender() { if (material != null) material.SetFloat(property, value); }
    void OnPostRender() { if (material != null) material.SetFloat(property, 0); }
}
