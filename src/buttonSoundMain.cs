using UnityEngine;

/// <summary>UI button sounds: press, release, pointer enter and exit per button type.</summary>
public class buttonSoundMain : MonoBehaviour
{
    public static buttonSoundMain s;
    public enum buttonTypes { }
    public AudioSource source;
    /// <summary>Clips by (int)buttonTypes.</summary>
    public AudioClip[] down = new AudioClip[0], up = new AudioClip[0], tDown = new AudioClip[0], tUp = new AudioClip[0];

    void Awake()
    {
        s = this;
        if (source == null) source = GetComponent<AudioSource>();
        if (source == null) source = gameObject.AddComponent<AudioSource>();
    }

    static void Play(AudioClip[] a, buttonTypes t)
    {
        if (s != null && (int)t < a.Length && a[(int)t] != null) s.source.PlayOneShot(a[(int)t]);
    }

    public static void SoundDown(buttonTypes t) => Play(s?.down, t);
    public static void SoundUp(buttonTypes t) => Play(s?.up, t);
    public static void SoundTDown(buttonTypes t) => Play(s?.tDown, t);
    public static void SoundTUp(buttonTypes t) => Play(s?.tUp, t);
}
