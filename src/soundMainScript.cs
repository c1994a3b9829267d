using System;
using UnityEngine;

/// <summary>Sound helpers; audioClipClass is a set of variant clips played as one sound.</summary>
public class soundMainScript : MonoBehaviour
{
    /// <summary>Variant clips of one sound with its volume and priority.</summary>
    [Serializable]
    public class audioClipClass
    {
        public AudioClip[] a = new AudioClip[0];
        public float volume = 1;
        public int priority = 128;

        /// <summary>Plays one random clip at pos.</summary>
        public void Play(Vector3 _pos)
        {
            if (a == null || a.Length == 0)
            {
                return;
            }

            mainscript.PlayClipAtPoint(a[UnityEngine.Random.Range(0, a.Length)], _pos, volume, priority);
        }
    }
}
