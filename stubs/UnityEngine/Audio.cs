// Stand-in for the Unity engine: AudioClip and AudioSource (data holders; no sound is made).
using System;

namespace UnityEngine
{
    /// <summary>Sound data description: length from samples and frequency.</summary>
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    /// <summary>Plays clips in name only: isPlaying holds from Play until Stop or the clip's end (unless looping).</summary>
    public class AudioSource : Behaviour
    {
        float m_start = float.NegativeInfinity, m_oneShotEnd = float.NegativeInfinity;
        bool m_playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        float Pitch => MathF.Max(MathF.Abs(pitch), 1e-4f);
        bool ClipRunning => m_playing && clip != null && (loop || (Time.time - m_start) * Pitch < clip.length);

        public bool isPlaying => ClipRunning || Time.time < m_oneShotEnd;

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (clip == null || !m_playing || clip.length <= 0f) return 0f;
                float t = (Time.time - m_start) * Pitch;
                return loop ? t % clip.length : MathF.Min(t, clip.length);
            }
            set { m_start = Time.time - value / Pitch; }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_playing = true; m_start = Time.time;
        }
        public void Stop() { m_playing = false; m_oneShotEnd = float.NegativeInfinity; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c == null || !isActiveAndEnabled) return;
            m_oneShotEnd = MathF.Max(m_oneShotEnd, Time.time + c.length / Pitch);
        }
    }
}
