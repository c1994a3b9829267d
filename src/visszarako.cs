using UnityEngine;

/// <summary>Keeps its object at its global place when the scene origin (mainscript.visszarakva) moves.</summary>
public class visszarako : MonoBehaviour
{
    /// <summary>Also move while parented (normally the parent carries it).</summary>
    public bool moveWhenParented;
    /// <summary>Never check whether the object fell under the map.</summary>
    public bool dontlookUnderMap;
    /// <summary>Follow vertical origin shifts too.</summary>
    public bool down = true;
    Vector3d last;

    void Awake()
    {
        if (mainscript.s != null)
        {
            last = mainscript.s.visszarakva;
        }
    }

    /// <summary>startful: the current position is global, so it is moved onto the current origin now.</summary>
    public void FStart(bool down, bool startful, bool singlething)
    {
        this.down = down;
        if (mainscript.s == null)
        {
            return;
        }

        last = startful ? Vector3d.zero : mainscript.s.visszarakva;
        LateUpdate();
    }

    void LateUpdate()
    {
        if (mainscript.s == null)
        {
            return;
        }

        Vector3d d = mainscript.s.visszarakva - last;
        if (!down)
        {
            d.y = 0;
        }

        last = mainscript.s.visszarakva;
        if (d.sqrMagnitude > 0 && (transform.parent == null || moveWhenParented))
        {
            transform.position += (Vector3)d;
        }
    }
}
