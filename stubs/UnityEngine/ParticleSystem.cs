// Stand-in for the Unity engine: ParticleSystem and its modules (data holders; particles are only counted).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A constant value.</summary>
    [Serializable]
    public struct MinMaxCurve
    {
        public float constant;
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
    }

    /// <summary>A constant colour.</summary>
    [Serializable]
    public struct MinMaxGradient
    {
        public Color color;
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
    }

    /// <summary>Particle emitter (looping, 5 s, playing from the start): module settings, emitted particles counted for their 5 s lifetime.</summary>
    public class ParticleSystem : Component
    {
        internal MinMaxGradient m_startColor = Color.white;
        internal Transform m_customSimulationSpace;
        internal bool m_emissionEnabled = true;
        internal MinMaxCurve m_rateOverTime = 10f, m_rateOverDistance = 0f;
        internal float m_radius = 1f;
        [NonSerialized] List<float> m_deaths = new List<float>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TriggerModule trigger => new TriggerModule();

        /// <summary>Playback position in seconds.</summary>
        public float time => Time.time % 5f;

        /// <summary>Particles emitted that have not reached their lifetime yet.</summary>
        public int particleCount { get { m_deaths.RemoveAll(d => d <= Time.time); return m_deaths.Count; } }

        public void Emit(int count)
        {
            // No cap applies here, while Unity stops at main.maxParticles, which is 1000 by
            // default.
            for (int i = 0; i < count; i++) m_deaths.Add(Time.time + 5f);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public MinMaxGradient startColor { get => ps.m_startColor; set => ps.m_startColor = value; }
            public Transform customSimulationSpace { get => ps.m_customSimulationSpace; set => ps.m_customSimulationSpace = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem p) { ps = p; }
            public bool enabled { get => ps.m_emissionEnabled; set => ps.m_emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_rateOverTime; set => ps.m_rateOverTime = value; }
            public float rateOverTimeMultiplier { get => ps.m_rateOverTime.constant; set => ps.m_rateOverTime.constant = value; }
            public float rateOverDistanceMultiplier { get => ps.m_rateOverDistance.constant; set => ps.m_rateOverDistance.constant = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem p) { ps = p; }
            public float radius { get => ps.m_radius; set => ps.m_radius = value; }
        }

        public struct TriggerModule
        {
        }
    }
}
