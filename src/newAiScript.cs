using UnityEngine;

/// <summary>NPC state (died, sleeping, first), saved with its breakable.</summary>
public class newAiScript : MonoBehaviour
{
    public bool died, sleeping, first;
    public breakablescript breakable;

    /// <summary>Kills the NPC; the sound plays only when asked (not at load).</summary>
    public void Die(bool _sound)
    {
        died = true;
    }
}
