using UnityEngine;

/// <summary>Key bindings: game actions read through a binding table.</summary>
public class inputscript : MonoBehaviour
{
    public static inputscript i;
    public enum IN
    {
        screenshot3D, use, drop, fire, reload
    }
    /// <summary>Key bound to each IN, by (int)IN.</summary>
    public KeyCode[] keys = { KeyCode.F11, KeyCode.E, KeyCode.G, KeyCode.Mouse0, KeyCode.R };

    void Awake()
    {
        i = this;
    }

    /// <summary>True the frame the key bound to k goes down.</summary>
    public bool GetKeyDown(IN _k)
    {
        return (int)_k < keys.Length && Input.GetKeyDown(keys[(int)_k]);
    }

    /// <summary>True while the key bound to k is held.</summary>
    public bool GetKey(IN _k)
    {
        return Input.GetKey(keys[(int)_k]);
    }
}
