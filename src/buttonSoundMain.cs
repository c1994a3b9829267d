/*
 * Plays one-shot UI clips through a single shared AudioSource. The static entry points pick the
 * clip array and go through the last instance that woke.
 */
using UnityEngine;

/// <summary>UI button sounds: press, release, pointer enter and exit per button type.</summary>
public class buttonSoundMain : MonoBehaviour
{
    public static buttonSoundMain s;
    public enum buttonTypes
    {
    }
    public AudioSource source;
    /// <summary>Clips by (int)buttonTypes.</summary>
    public AudioClip[] down = new AudioClip[0], up = new AudioClip[0], tDown = new AudioClip[0], tUp = new AudioClip[0];

    void Awake()
    {
        s = this;
        // Uses the object's existing AudioSource, or adds one if there is none.
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }

        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
    }

    static void Play(AudioClip[] _a, buttonTypes _t)
    {
        // With no instance the array passed in is null, but s is checked first, so the array is
        // never indexed. A type beyond the array's length or a null clip plays nothing.
        if (s != null && (int)_t < _a.Length && _a[(int)_t] != null)
        {
            s.source.PlayOneShot(_a[(int)_t]);
        }
    }

    public static void SoundDown(buttonTypes _t)
    {
        Play(s?.down, _t);
    }

    public static void SoundUp(buttonTypes _t)
    {
        Play(s?.up, _t);
    }

    public static void SoundTDown(buttonTypes _t)
    {
        Play(s?.tDown, _t);
    }

    public static void SoundTUp(buttonTypes _t)
    {
        Play(s?.tUp, _t);
    }
}
