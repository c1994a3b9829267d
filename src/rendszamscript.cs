using TMPro;
using UnityEngine;

/// <summary>Licence plate: S is shown on every plate text; a random plate is made at Start when none is set.</summary>
public class rendszamscript : MonoBehaviour
{
    public string S;
    public TextMeshPro[] texts;

    void Start()
    {
        if (string.IsNullOrEmpty(S))
        {
            const string letters = "ABCDEFGHIJKLMNOPRSTUVWXYZ";
            char[] c = new char[7];
            for (int i = 0; i < 7; i++)
            {
                c[i] = i == 3 ? '-' : i < 3 ? letters[Random.Range(0, letters.Length)] : (char)('0' + Random.Range(0, 10));
            }
            S = new string(c);
        }
        Same(S);
    }

    /// <summary>Sets the plate text and shows it on all plates.</summary>
    public void Same(string _s)
    {
        S = _s;
        foreach (TextMeshPro t in texts)
        {
            if (t != null)
            {
                t.text = S;
            }
        }
    }
}
