// Stand-in for the engine's UnityEngine.Collider: the base of the colliders. It keeps its flags and
// gives its world-space shape (ColliderShape) to the queries of Physics; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        static readonly List<Collider> s_All = new List<Collider>();

        static Collider() { EngineHost.AddResetAction(() => s_All.Clear()); }

        public Collider() { s_All.Add(this); }

        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return m_GameObject != null ? m_GameObject.GetComponentInParent<Rigidbody>() : null; } }

        /// <summary>The shape in world space, or false when this collider cannot be hit.</summary>
        internal virtual bool GetShape(out ColliderShape shape)
        {
            shape = default(ColliderShape);
            return false;
        }

        /// <summary>Enabled, on an active object and not destroyed: the queries see it.</summary>
        internal bool IsLive { get { return !m_Destroyed && enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

        /// <summary>The colliders that the queries see now.</summary>
        internal static List<Collider> Live()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            return s_All.FindAll(c => c.IsLive);
        }

        public Bounds bounds
        {
            get
            {
                ColliderShape s;
                if (IsLive && GetShape(out s)) return s.Bounds;
                return new Bounds(m_GameObject != null ? transform.position : Vector3.zero, Vector3.zero);
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            ColliderShape s;
            return GetShape(out s) ? s.Closest(position) : position;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            ColliderShape s;
            float d;
            Vector3 p, n;
            if (!IsLive || !GetShape(out s) || !s.Cast(ray.origin, ray.direction, maxDistance, 0f, out d, out p, out n)) return false;
            hitInfo = new RaycastHit(this, p, n, d);
            return true;
        }
    }
}
