using System.Collections.Generic;
using UnityEngine;

/// <summary>Picks one variant (rtipus) among its types, or its children when none are listed, and shows only that one.</summary>
public class randomTypeSelector : MonoBehaviour
{
    public List<GameObject> types = new List<GameObject>();
    public int rtipus;
    public bool started;

    void Start()
    {
        FStart();
    }

    int Count()
    {
        return types != null && types.Count > 0 ? types.Count : transform.childCount;
    }

    GameObject Type(int _i)
    {
        return types != null && types.Count > 0 ? types[_i] : transform.GetChild(_i).gameObject;
    }

    /// <summary>Picks a random variant once (not after a load) and applies it.</summary>
    public void FStart()
    {
        if (!started)
        {
            started = true;
            rtipus = Count() > 0 ? Random.Range(0, Count()) : 0;
        }
        Refresh();
    }

    /// <summary>Activates the selected variant and deactivates the others.</summary>
    public void Refresh()
    {
        int n = Count();
        if (n == 0)
        {
            return;
        }

        rtipus = Mathf.Clamp(rtipus, 0, n - 1);
        for (int i = 0; i < n; i++)
        {
            GameObject g = Type(i);
            if (g != null)
            {
                g.SetActive(i == rtipus);
            }
        }
    }
}
