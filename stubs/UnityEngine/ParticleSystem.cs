// Stand-in for the Unity engine: ParticleSystem and its modules (data holders; particles are only counted).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>A value that is a constant or a random pick between two constants.</summary>
    [Serializable]
    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constantMin, constantMax;
        public float curveMultiplier;
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; curveMultiplier = 1f; }
        public float constant { get => constantMax; set => constantMax = value; }
        /// <summary>Value at normalized time t with random blend lerpFactor (0..1).</summary>
        public float Evaluate(float t, float lerpFactor = 0f) =>
            mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : constantMax;
        // The module "...Multiplier" properties: the constant itself in constant modes, else the curve scale.
        internal float multiplier
        {
            get => mode == ParticleSystemCurveMode.Constant || mode == ParticleSystemCurveMode.TwoConstants ? constantMax : curveMultiplier;
            set { if (mode == ParticleSystemCurveMode.Constant) constantMax = value; else if (mode == ParticleSystemCurveMode.TwoConstants) { constantMin = constantMax != 0f ? constantMin * value / constantMax : value; constantMax = value; } else curveMultiplier = value; }
        }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    /// <summary>A colour that is a constant, a gradient or a pick between two of them.</summary>
    [Serializable]
    public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color colorMin, colorMax;
        public Gradient gradientMax;
        public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
        public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
        public Color color { get => colorMax; set => colorMax = value; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    /// <summary>Particle emitter: play state, module settings, emitted particles counted with their lifetime.</summary>
    public class ParticleSystem : Component
    {
        [Serializable] internal class MainData
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f;
            public MinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace;
            public Transform customSimulationSpace;
            public int maxParticles = 1000;
        }
        [Serializable] internal class EmissionData { public bool enabled = true; public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f; }
        [Serializable] internal class ShapeData
        {
            public bool enabled = true;
            public float radius = 1f, angle = 25f;
        }
        [Serializable] internal class TriggerData { public bool enabled; }

        internal MainData m_main = new MainData();
        internal EmissionData m_emission = new EmissionData();
        internal ShapeData m_shape = new ShapeData();
        internal TriggerData m_trigger = new TriggerData();
        List<float> m_deaths = new List<float>();
        bool? m_playing;
        float m_playStart;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TriggerModule trigger => new TriggerModule(this);

        /// <summary>Playing from creation when playOnAwake, else from Play until Stop.</summary>
        public bool isPlaying => m_playing ?? m_main.playOnAwake;

        /// <summary>Playback position in seconds (wraps with the duration when looping).</summary>
        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                float t = (Time.time - m_playStart) * m_main.simulationSpeed;
                return m_main.loop && m_main.duration > 0f ? t % m_main.duration : MathF.Min(t, m_main.duration);
            }
            set => m_playStart = Time.time - value / MathF.Max(m_main.simulationSpeed, 1e-6f);
        }

        /// <summary>Particles emitted that have not reached their start lifetime yet.</summary>
        public int particleCount { get { m_deaths.RemoveAll(d => d <= Time.time); return m_deaths.Count; } }

        public void Play(bool withChildren = true)
        {
            if (!isPlaying) m_playStart = Time.time;
            m_playing = true;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            m_playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_deaths.Clear();
            if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior);
        }
        public void Clear(bool withChildren = true)
        {
            m_deaths.Clear();
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) yield return c;
        }

        public void Emit(int count) => Emit(count, m_main.startLifetime.Evaluate(0f, UnityEngine.Random.value));
        void Emit(int count, float lifetime)
        {
            int room = m_main.maxParticles - particleCount;
            for (int i = 0; i < Math.Min(count, room); i++) m_deaths.Add(Time.time + lifetime);
        }

        /// <summary>Per-particle overrides for Emit.</summary>
        public struct EmitParams
        {
            internal bool m_lifetimeSet;
            float m_lifetime;
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
            public float startLifetime { get => m_lifetime; set { m_lifetime = value; m_lifetimeSet = true; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            MainData D => ps.m_main;
            public bool loop { get => D.loop; set => D.loop = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            /// <summary>Setting a transform also switches the space to Custom, as the engine expects.</summary>
            public Transform customSimulationSpace { get => D.customSimulationSpace; set { D.customSimulationSpace = value; if (value != null) D.simulationSpace = ParticleSystemSimulationSpace.Custom; } }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = Math.Max(0, value); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem p) { ps = p; }
            EmissionData D => ps.m_emission;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public MinMaxCurve rateOverTime { get => D.rateOverTime; set => D.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => D.rateOverTime.multiplier; set => D.rateOverTime.multiplier = value; }
            public float rateOverDistanceMultiplier { get => D.rateOverDistance.multiplier; set => D.rateOverDistance.multiplier = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem p) { ps = p; }
            ShapeData D => ps.m_shape;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
            public float radius { get => D.radius; set => D.radius = value; }
            public float angle { get => D.angle; set => D.angle = value; }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem ps;
            internal TriggerModule(ParticleSystem p) { ps = p; }
            TriggerData D => ps.m_trigger;
            public bool enabled { get => D.enabled; set => D.enabled = value; }
        }
    }
}
