using UnityEngine;

/// <summary>On a prefab root whose saveable object g is a child: at Start g is detached into the scene, keeping its world pose.</summary>
public class childunparent : MonoBehaviour
{
    public GameObject g;

    void Start()
    {
        if (g != null && g.transform.parent != null)
        {
            g.transform.SetParent(null, true);
        }
    }
}
