// Stand-in for the engine's UnityEngine.Rigidbody: its values are kept and forces change its velocity
// as their mode says; after each fixed step's FixedUpdate a body that is not kinematic moves by its
// velocity. Gravity, drag and the pushes of collisions are not simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        static Rigidbody() { EngineHost.AddResetAction(() => s_All.Clear()); }

        public Rigidbody() { s_All.Add(this); }

        /// <summary>Moves each body that is not kinematic, on an active object, by its velocity over one fixed step.</summary>
        internal static void Step()
        {
            s_All.RemoveAll(b => b.m_Destroyed);
            foreach (Rigidbody b in s_All.ToArray())
                if (!b.isKinematic && b.velocity != Vector3.zero && !b.m_Destroyed && b.gameObject.activeInHierarchy)
                    b.transform.position += b.velocity * Time.fixedDeltaTime;
        }

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        public float mass { get; set; } = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m; break;
                default: velocity += force; break;
            }
        }

        /// <summary>A push away from <paramref name="explosionPosition"/> (lowered by <paramref name="upwardsModifier"/>) that falls to nothing at <paramref name="explosionRadius"/>.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = transform.position - from;
            float distance = d.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = distance > 0f ? d / distance : Vector3.up;
            AddForce(dir * explosionForce * falloff, mode);
        }
    }
}
