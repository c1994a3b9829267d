using UnityEngine;

/// <summary>Washable surface: dirt (1 dirty .. 0 clean) drops as a fitting tool washes it.</summary>
public class washtriggerscript : MonoBehaviour
{
    public float dirt = 1f;
    /// <summary>Cleaning type that washes it; -1 = any tool.</summary>
    public int type = -1;
    public GameObject dirtObject;

    /// <summary>Cleans by amount; true while it actually cleans.</summary>
    public bool Wash(int _type, float _amount, drotkefescript _tool)
    {
        if ((type >= 0 && _type != type) || dirt <= 0f || _amount <= 0f)
        {
            return false;
        }
        dirt = Mathf.Max(0f, dirt - _amount);
        if (dirt <= 0f && dirtObject != null)
        {
            dirtObject.SetActive(false);
        }
        return true;
    }
}
