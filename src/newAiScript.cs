using UnityEngine;

/// <summary>NPC state (died, sleeping, first), saved with its breakable; Die stops the listed behaviours.</summary>
public class newAiScript : MonoBehaviour
{
    public bool died, sleeping, first;
    public breakablescript breakable;
    public Behaviour[] disableOnDeath;
    public AudioSource deathSound;

    void Awake()
    {
        if (breakable == null)
        {
            breakable = GetComponentInChildren<breakablescript>();
        }
        if (breakable == null)
        {
            breakable = gameObject.AddComponent<breakablescript>();
        }
    }

    /// <summary>Kills the NPC; the sound plays only when asked (not at load).</summary>
    public void Die(bool _sound)
    {
        died = true;
        sleeping = false;
        breakable.broken = true;
        foreach (Behaviour b in disableOnDeath)
        {
            if (b != null)
            {
                b.enabled = false;
            }
        }
        if (_sound && deathSound != null)
        {
            deathSound.Play();
        }
    }
}
