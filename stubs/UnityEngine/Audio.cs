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
        float m_start = float.NegativeInfinity, m_oneShotEnd = float.NegativeInfinity, m_pausedAt;
        bool m_playing, m_paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }

        float Pitch => MathF.Max(MathF.Abs(pitch), 1e-4f);
        bool ClipRunning => m_playing && clip != null && (loop || (Time.time - m_start) * Pitch < clip.length);

        public bool isPlaying => !m_paused && (ClipRunning || Time.time < m_oneShotEnd);

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (clip == null || !m_playing || clip.length <= 0f) return 0f;
                float t = ((m_paused ? m_pausedAt : Time.time) - m_start) * Pitch;
                return loop ? t % clip.length : MathF.Min(t, clip.length);
            }
            set { m_start = (m_paused ? m_pausedAt : Time.time) - value / Pitch; }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_playing = true; m_paused = false; m_start = Time.time;
        }
        public void Stop() { m_playing = false; m_paused = false; m_oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (!m_paused) { m_paused = true; m_pausedAt = Time.time; } }
        public void UnPause() { if (m_paused) { m_paused = false; m_start += Time.time - m_pausedAt; } }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c == null || !isActiveAndEnabled) return;
            m_oneShotEnd = MathF.Max(m_oneShotEnd, Time.time + c.length / Pitch);
        }
    }
}
