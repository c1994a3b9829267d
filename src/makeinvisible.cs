/*
 * Renderers are switched off just before this camera culls and back on after it renders, so other
 * cameras still draw them; the hidden list carries the switched-off ones from OnPreCull to
 * OnPostRender.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Hides renderers from this camera while it renders; eye clones also hide their source camera's list.</summary>
public class makeinvisible : MonoBehaviour
{
    public List<Renderer> hide = new List<Renderer>();
    public List<makeinvisible> parentScript = new List<makeinvisible>();
    readonly List<Renderer> hidden = new List<Renderer>();

    void OnPreCull()
    {
        hidden.Clear();
        Hide(hide);
        foreach (var p in parentScript)
        {
            if (p != null)
            {
                Hide(p.hide);
            }
        }
    }

    void Hide(List<Renderer> _l)
    {
        foreach (var r in _l)
        {
            // Only renderers that were enabled are turned off and recorded, so OnPostRender never
            // turns on one that was off already, and a renderer listed twice is recorded once.
            if (r != null && r.enabled)
            {
                r.enabled = false;
                hidden.Add(r);
            }
        }
    }

    void OnPostRender()
    {
        foreach (var r in hidden)
        {
            if (r != null)
            {
                r.enabled = true;
            }
        }

        hidden.Clear();
    }
}
