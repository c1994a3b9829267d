/*
 * Shows one material from pictures on renderer R; Start marks an unselected painting with index -1
 * so Refresh rolls a random picture, while a selected one keeps its index.
 */
using UnityEngine;

/// <summary>Painting that shows one of its pictures (materials) on R, a random one when unset.</summary>
public class paintingScript : MonoBehaviour
{
    public bool selected;
    public int index;
    public Material[] pictures;
    public Renderer R;

    void Start()
    {
        if (!selected)
        {
            index = -1;
            selected = true;
        }
        Refresh();
    }

    public void Refresh()
    {
        if (pictures.Length == 0)
        {
            return;
        }
        // Any out-of-range index is replaced by a random picture; with three pictures the integer
        // Random.Range gives 0, 1 or 2.
        if (index < 0 || index >= pictures.Length)
        {
            index = Random.Range(0, pictures.Length);
        }
        if (R == null)
        {
            R = GetComponent<Renderer>();
        }
        if (R != null)
        {
            R.sharedMaterial = pictures[index];
        }
    }
}
