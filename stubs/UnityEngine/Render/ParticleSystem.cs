// Stand-in for the engine's UnityEngine.ParticleSystem, its modules (main, emission, shape,
// colorOverLifetime), EmitParams, MinMaxCurve and MinMaxGradient: the settings are kept (a module is a
// handle onto its system, so setting a value on a copied module changes the system, as in the engine);
// no particles are simulated. Play / Stop / Pause keep the play state; a system that does not loop stops
// by itself once its duration and its particles' lifetime have passed in game time. Stop with the stop
// action Callback calls the object's OnParticleSystemStopped (no particles are alive to wait for).
using System;

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        internal class Settings
        {
            public float duration = 5f;
            public bool loop = true;
            public MinMaxCurve startLifetime = new MinMaxCurve(5f);
            public MinMaxCurve startSpeed = new MinMaxCurve(5f);
            public MinMaxCurve startSize = new MinMaxCurve(1f);
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public float simulationSpeed = 1f;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = new MinMaxCurve(10f);
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public bool colorOverLifetimeEnabled;
            public MinMaxGradient colorOverLifetime = new MinMaxGradient(Color.white);
        }

        internal Settings m_Settings = new Settings();
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_PlayStart;
        [NonSerialized] int m_Count;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        bool Expired()
        {
            if (m_Settings.loop) return false;
            float speed = m_Settings.simulationSpeed > 0f ? m_Settings.simulationSpeed : 1f;
            return (Time.time - m_PlayStart) * speed >= m_Settings.duration + m_Settings.startLifetime.constantMax;
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing && !m_Paused && Expired()) { m_Playing = false; m_Count = 0; }
                return m_Playing && !m_Paused;
            }
        }

        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !isPlaying && !m_Paused; } }
        public bool isEmitting { get { return isPlaying && m_Settings.emissionEnabled; } }

        /// <summary>Particles emitted by Emit since the last Clear (none are simulated or die).</summary>
        public int particleCount { get { return m_Count; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            if (!m_Paused && !isPlaying) m_PlayStart = Time.time;
            m_Playing = true;
            m_Paused = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            if (m_Playing) m_Paused = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            bool was = m_Playing || m_Paused;
            m_Playing = false;
            m_Paused = false;
            m_Count = 0;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false, stopBehavior);
            if (was && m_Settings.stopAction == ParticleSystemStopAction.Callback && gameObject != null)
                gameObject.SendMessage("OnParticleSystemStopped", null, SendMessageOptions.DontRequireReceiver);
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            m_Count = 0;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }

        public void Emit(int count) { m_Count = Math.Min(m_Settings.maxParticles, m_Count + Math.Max(0, count)); }

        public void Emit(EmitParams emitParams, int count) { Emit(count); }

        ParticleSystem[] Children()
        {
            if (gameObject == null) return new ParticleSystem[0];
            return Array.FindAll(gameObject.GetComponentsInChildren<ParticleSystem>(true), p => p != this);
        }

        // ---- modules: handles onto the system's settings ----

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            Settings S { get { return m_System.m_Settings; } }

            public float duration { get { return S.duration; } set { S.duration = value; } }
            public bool loop { get { return S.loop; } set { S.loop = value; } }
            public MinMaxCurve startLifetime { get { return S.startLifetime; } set { S.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return S.startSpeed; } set { S.startSpeed = value; } }
            public MinMaxCurve startSize { get { return S.startSize; } set { S.startSize = value; } }
            public MinMaxGradient startColor { get { return S.startColor; } set { S.startColor = value; } }
            public float simulationSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
            public bool playOnAwake { get { return S.playOnAwake; } set { S.playOnAwake = value; } }
            public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = value; } }
            public ParticleSystemStopAction stopAction { get { return S.stopAction; } set { S.stopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_Settings.emissionEnabled; } set { m_System.m_Settings.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_System.m_Settings.rateOverTime; } set { m_System.m_Settings.rateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_Settings.shapeEnabled; } set { m_System.m_Settings.shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return m_System.m_Settings.shapeType; } set { m_System.m_Settings.shapeType = value; } }
            public float radius { get { return m_System.m_Settings.radius; } set { m_System.m_Settings.radius = value; } }
            public float angle { get { return m_System.m_Settings.angle; } set { m_System.m_Settings.angle = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_Settings.colorOverLifetimeEnabled; } set { m_System.m_Settings.colorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return m_System.m_Settings.colorOverLifetime; } set { m_System.m_Settings.colorOverLifetime = value; } }
        }

        /// <summary>Overrides for particles made by Emit; kept as values.</summary>
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public float constant { get { return constantMax; } set { constantMax = value; constantMin = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradientMin;
            public Gradient gradientMax;

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                gradientMax = gradient;
            }

            public MinMaxGradient(Gradient min, Gradient max) : this()
            {
                mode = ParticleSystemGradientMode.TwoGradients;
                gradientMin = min;
                gradientMax = max;
            }

            public Color color { get { return colorMax; } set { colorMax = value; } }
            public Gradient gradient { get { return gradientMax; } set { gradientMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }
}
