using System.Collections.Generic;
using UnityEngine;

/// <summary>Ragdoll pose: local position and rotation of every child bone, saved and restored.</summary>
public class ragdollchildpos : MonoBehaviour
{
    public Transform[] childs;
    public Vector3[] poss, rots;

    void Collect()
    {
        if (childs != null && childs.Length > 0)
        {
            return;
        }
        List<Transform> l = new List<Transform>();
        AddChildren(transform, l);
        childs = l.ToArray();
    }

    static void AddChildren(Transform _t, List<Transform> _l)
    {
        for (int i = 0; i < _t.childCount; i++)
        {
            Transform c = _t.GetChild(i);
            _l.Add(c);
            AddChildren(c, _l);
        }
    }

    /// <summary>Fills poss and rots from the bones.</summary>
    public void SaveData()
    {
        Collect();
        poss = new Vector3[childs.Length];
        rots = new Vector3[childs.Length];
        for (int i = 0; i < childs.Length; i++)
        {
            poss[i] = childs[i].localPosition;
            rots[i] = childs[i].localEulerAngles;
        }
    }

    /// <summary>Takes a saved pose (null leaves the current one).</summary>
    public void LoadData(posRotd[] _data)
    {
        if (_data == null)
        {
            return;
        }
        poss = new Vector3[_data.Length];
        rots = new Vector3[_data.Length];
        for (int i = 0; i < _data.Length; i++)
        {
            poss[i] = (Vector3)_data[i].pos;
            rots[i] = _data[i].rot.Load();
        }
    }

    /// <summary>Puts the bones into the pose held in poss/rots.</summary>
    public void UpdPos()
    {
        Collect();
        for (int i = 0; i < childs.Length && i < poss.Length && i < rots.Length; i++)
        {
            childs[i].localPosition = poss[i];
            childs[i].localRotation = Quaternion.Euler(rots[i]);
        }
    }
}
