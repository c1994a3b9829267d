using UnityEngine;

/// <summary>Ambient loop of a placed object, chosen by biome.</summary>
public class soundplayscript : MonoBehaviour
{
    public AudioSource source;
    /// <summary>Loop per biome index; a missing or null entry means silence.</summary>
    public AudioClip[] biomeClips = new AudioClip[0];

    /// <summary>Starts the loop for that biome.</summary>
    public void FStart(int _biome)
    {
        if (source == null)
        {
            source = GetComponent<AudioSource>();
        }

        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }

        AudioClip c = _biome >= 0 && _biome < biomeClips.Length ? biomeClips[_biome] : null;
        source.Stop();
        if (c == null)
        {
            return;
        }

        source.clip = c;
        source.loop = true;
        source.Play();
    }
}
