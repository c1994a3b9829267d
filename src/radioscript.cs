using UnityEngine;

/// <summary>Radio: on/off, volume v and band (amfm: true = FM); its source plays the band's clip at volume v while on.</summary>
public class radioscript : MonoBehaviour
{
    public bool ON, amfm;
    public float v = 0.5f;
    public AudioSource S;
    public AudioClip amClip, fmClip;

    void Update()
    {
        if (S == null)
        {
            return;
        }
        AudioClip c = amfm ? fmClip : amClip;
        if (S.clip != c)
        {
            S.clip = c;
        }
        S.volume = ON ? v : 0f;
        if (ON && c != null && !S.isPlaying)
        {
            S.Play();
        }
    }
}
