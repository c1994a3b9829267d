using UnityEngine;

/// <summary>Revolver cylinder: loaded chambers (bullets) and the chamber in line with the barrel.</summary>
public class revolverScript : MonoBehaviour
{
    public bool[] bullets = new bool[6];
    public int CylinderRotated;
    public Transform cylinder;
    public GameObject[] bulletObjs;

    /// <summary>Turns the cylinder to chamber i (wrapped into range).</summary>
    public void RotateTo(int _i)
    {
        int n = bullets.Length;
        CylinderRotated = n > 0 ? ((_i % n) + n) % n : 0;
        if (cylinder != null && n > 0)
        {
            cylinder.localRotation = Quaternion.Euler(0f, 0f, CylinderRotated * 360f / n);
        }
    }

    /// <summary>Shows the loaded bullets after a load.</summary>
    public void LoadedFromSave()
    {
        for (int i = 0; i < bulletObjs.Length; i++)
        {
            if (bulletObjs[i] != null)
            {
                bulletObjs[i].SetActive(i < bullets.Length && bullets[i]);
            }
        }
    }
}
