/*
 * Unless loaded is set, Start picks each part's scale between min and max, then Refresh writes
 * every scale to its transform.
 */
using System;
using UnityEngine;

/// <summary>Random scale per part, chosen at Start unless loaded; Refresh applies it.</summary>
public class randomScaleScript : MonoBehaviour
{
    [Serializable]
    public class cscale
    {
        public Transform T;
        public Vector3 min = Vector3.one, max = Vector3.one;
        public Vector3 scale = Vector3.one;
    }

    public cscale[] scales;
    public bool loaded;

    void Start()
    {
        if (!loaded)
        {
            foreach (cscale c in scales)
            {
                // One random t serves all three axes: min (1,1,1), max (2,3,1) and t 0.5 give
                // (1.5,2,1).
                c.scale = Vector3.Lerp(c.min, c.max, UnityEngine.Random.Range(0f, 1f));
            }
        }
        Refresh();
    }

    public void Refresh()
    {
        for (int i = 0; i < scales.Length; i++)
        {
            Transform t = scales[i].T;
            // A part with no T uses the child with the same index, if there is one.
            if (t == null && i < transform.childCount)
            {
                t = transform.GetChild(i);
            }
            if (t != null)
            {
                t.localScale = scales[i].scale;
            }
        }
    }
}
