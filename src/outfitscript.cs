/*
 * Refresh activates only the character at selectedCharacter and, for that one character, shows
 * each segment by its BEnabled flag and tints its renderer with Ccolor. Start runs the full
 * Refresh(false); Refresh(true) leaves every active state as it is and only rewrites colours.
 */
using System;
using UnityEngine;

/// <summary>Clothing: shows the selected character and its segments, tinted by their colours.</summary>
public class outfitscript : MonoBehaviour
{
    [Serializable]
    public class segment
    {
        public bool BEnabled = true;
        public Color Ccolor = Color.white;
        public GameObject G;
        public Renderer R;
    }

    [Serializable]
    public class look
    {
        public segment[] segments;
    }

    [Serializable]
    public class character
    {
        public GameObject G;
        public look ch;
    }

    public int selectedCharacter;
    public character[] characters;

    void Start()
    {
        Refresh(false);
    }

    /// <summary>Re-applies the look; with _onlyColors just the segment colours.</summary>
    public void Refresh(bool _onlyColors)
    {
        for (int i = 0; i < characters.Length; i++)
        {
            character c = characters[i];
            if (!_onlyColors && c.G != null)
            {
                // A selectedCharacter outside the array deactivates every character and tints
                // nothing.
                c.G.SetActive(i == selectedCharacter);
            }
            if (i != selectedCharacter || c.ch == null || c.ch.segments == null)
            {
                continue;
            }
            foreach (segment s in c.ch.segments)
            {
                if (!_onlyColors && s.G != null)
                {
                    s.G.SetActive(s.BEnabled);
                }
                if (s.R != null)
                {
                    // Renderer.material gives this renderer its own material copy, so the tint
                    // does not reach other objects sharing the material.
                    s.R.material.color = s.Ccolor;
                }
            }
        }
    }
}
