/*
 * Keeps an item's renderers tinted with its colour. Start picks the renderers and the starting
 * colour, and Update reapplies only when the colour differs from the last one applied.
 */
using UnityEngine;

/// <summary>Paintable colour of an item, applied to its renderers.</summary>
public class colorscript : MonoBehaviour
{
    public Color color = Color.white;
    public bool set;
    public Renderer[] R;
    private Color applied;
    private bool started;

    void Start()
    {
        if (R == null || R.Length == 0)
        {
            Renderer r = GetComponent<Renderer>();
            R = r != null ? new Renderer[] { r } : new Renderer[0];
        }
        // Unless set is true, the starting colour is read from the first renderer.
        if (!set && R.Length > 0 && R[0] != null)
        {
            color = R[0].material.color;
        }
        started = true;
        Apply();
    }

    void Update()
    {
        if (started && color != applied)
        {
            Apply();
        }
    }

    void Apply()
    {
        applied = color;
        foreach (Renderer r in R)
        {
            if (r != null)
            {
                // Renderer.material gives each renderer its own material instance, so the tint
                // stays on this item.
                r.material.color = color;
            }
        }
    }
}
