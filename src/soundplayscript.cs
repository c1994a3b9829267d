using UnityEngine;

/// <summary>Ambient loop of a placed object, chosen by biome.</summary>
public class soundplayscript : MonoBehaviour
{
    public AudioSource source;
    /// <summary>Loop per biome index; a missing or null entry means silence.</summary>
    public AudioClip[] biomeClips = new AudioClip[0];

    /// <summary>Starts the loop for that biome.</summary>
    public void FStart(int biome)
    {
        if (source == null) source = GetComponent<AudioSource>();
        if (source == null) source = gameObject.AddComponent<AudioSource>();
        AudioClip c = biome >= 0 && biome < biomeClips.Length ? biomeClips[biome] : null;
        source.Stop();
        if (c == null) return;
        source.clip = c;
        source.loop = true;
        source.Play();
    }
}
