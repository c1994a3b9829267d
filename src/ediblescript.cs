using UnityEngine;

/// <summary>Food: hp left, the shown stage of parts, whether it was bitten; a hit ruins it.</summary>
public class ediblescript : MonoBehaviour
{
    /// <summary>Ember glow of smokable food; Up lights it.</summary>
    public class emberscript : MonoBehaviour
    {
        public GameObject glow;

        public void Up()
        {
            if (glow != null)
            {
                glow.SetActive(true);
            }
        }
    }

    public bool ateOnce;
    public float hp = 1f;
    public int index;
    public GameObject[] parts;
    public AudioSource sound;
    public emberscript ember;

    /// <summary>Hit by a weapon or a shot: the food is ruined (last stage, no food value left).</summary>
    public void Shot(bool _sound)
    {
        if (hp <= 0f && ateOnce)
        {
            return;
        }
        hp = 0f;
        ateOnce = true;
        index = Mathf.Max(0, parts.Length - 1);
        UpdParts(_sound);
    }

    /// <summary>Shows only the stage given by index; plays the sound when asked.</summary>
    public void UpdParts(bool _sound)
    {
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] != null)
            {
                parts[i].SetActive(i == index);
            }
        }
        if (_sound && sound != null)
        {
            sound.Play();
        }
    }
}
