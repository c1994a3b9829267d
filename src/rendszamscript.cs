using UnityEngine;

/// <summary>Licence plate text S, saved.</summary>
public class rendszamscript : MonoBehaviour
{
    public string S;

    /// <summary>Sets the plate text.</summary>
    public void Same(string _s)
    {
        S = _s;
    }
}
