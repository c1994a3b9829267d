using UnityEngine;

/// <summary>Radio: on/off, volume v and band (amfm: true = FM), saved.</summary>
public class radioscript : MonoBehaviour
{
    public bool ON, amfm;
    public float v = 0.5f;
}
