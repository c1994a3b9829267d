using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Gauges: needles turn with their value, dial faces show the variant their value selects.</summary>
public class meterscript : MonoBehaviour
{
    /// <summary>Needle: T turns about its local axis (x, y or z) from minRot to maxRot as value goes min to max.</summary>
    [Serializable]
    public class meterstuff
    {
        public string tipus;
        public float value;
        public Transform T;
        public float min, max = 1f, minRot, maxRot = 270f;
        public Vector3 axis = Vector3.forward;
    }

    /// <summary>Dial face: value (rounded) picks which of the variants is shown.</summary>
    [Serializable]
    public class szamlap
    {
        public string tipus;
        public float value;
        public GameObject[] variants;
    }

    public List<meterstuff> mutatok;
    public List<szamlap> szamlapok;

    void Update()
    {
        foreach (meterstuff m in mutatok)
        {
            if (m.T != null)
            {
                float a = Mathf.Lerp(m.minRot, m.maxRot, Mathf.InverseLerp(m.min, m.max, m.value));
                m.T.localRotation = Quaternion.Euler(m.axis * a);
            }
        }
        foreach (szamlap s in szamlapok)
        {
            if (s.variants == null)
            {
                continue;
            }
            int k = Mathf.RoundToInt(s.value);
            for (int i = 0; i < s.variants.Length; i++)
            {
                if (s.variants[i] != null && s.variants[i].activeSelf != (i == k))
                {
                    s.variants[i].SetActive(i == k);
                }
            }
        }
    }
}
