// Stand-in for the engine's UnityEngine.ParticleSystem, its modules (emission, shape, colorOverLifetime),
// EmitParams and MinMaxGradient: the settings are kept (a module is a handle onto its system, so setting a
// value on a copied module changes the system, as in the engine); no particles are simulated. Play and
// Stop keep the play state (with the child systems, as the engine's defaults do); as no particles are
// left to die, Stop ends the system at once and calls the object's OnParticleSystemStopped.
using System;

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        internal class Settings
        {
            public bool emissionEnabled = true;
            public float radius = 1f;
            public MinMaxGradient colorOverLifetime = new MinMaxGradient(Color.white);
        }

        internal Settings m_Settings = new Settings();
        [NonSerialized] bool m_Playing;

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            foreach (ParticleSystem p in SelfAndChildren()) p.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem p in SelfAndChildren())
            {
                if (!p.m_Playing) continue;
                p.m_Playing = false;
                if (p.gameObject != null) p.gameObject.SendMessage("OnParticleSystemStopped", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        ParticleSystem[] SelfAndChildren()
        {
            if (gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        // ---- modules: handles onto the system's settings ----

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_Settings.emissionEnabled; } set { m_System.m_Settings.emissionEnabled = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }

            public float radius { get { return m_System.m_Settings.radius; } set { m_System.m_Settings.radius = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient color { get { return m_System.m_Settings.colorOverLifetime; } set { m_System.m_Settings.colorOverLifetime = value; } }
        }

        /// <summary>Overrides for particles made by Emit; no particles are made.</summary>
        public struct EmitParams { }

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

            public Color color { get { return colorMax; } set { colorMax = value; } }
            public Gradient gradient { get { return gradientMax; } set { gradientMax = value; } }
        }
    }
}
