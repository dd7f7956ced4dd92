// Stand-in for the engine's UnityEngine.AI.NavMeshAgent: each frame (after Update) an enabled agent on
// an active object moves straight along its path's corners at its speed, stopping within
// stoppingDistance of the destination; isStopped, updatePosition and updateRotation are honoured.
// Acceleration and avoidance are not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> s_Agents = new List<NavMeshAgent>();
        static readonly Action s_Tick = Tick;

        static NavMeshAgent() { EngineHost.AddResetAction(() => s_Agents.Clear()); }

        [NonSerialized] Vector3[] m_Corners;
        [NonSerialized] int m_Next;
        [NonSerialized] Vector3 m_Position;
        [NonSerialized] bool m_HasPosition;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] Vector3 m_Desired;

        public NavMeshAgent()
        {
            s_Agents.Add(this);
            if (!EngineLoop.s_UpdateHooks.Contains(s_Tick)) EngineLoop.s_UpdateHooks.Add(s_Tick);
        }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;

        /// <summary>
        /// pathPending is always false in this stub, because SetDestination sets the path at once;
        /// in the engine it is true while a requested path is still being computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return m_Corners != null; } }
        /// <summary>
        /// isOnNavMesh follows only isActiveAndEnabled here, since every point counts as on the
        /// mesh; the engine checks that the agent stands on a baked mesh.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 desiredVelocity { get { return m_Desired; } }

        public Vector3 nextPosition
        {
            get { return Position; }
            set { m_Position = value; m_HasPosition = true; }
        }

        Vector3 Position
        {
            get
            {
                if (updatePosition || !m_HasPosition) { m_Position = transform.position; m_HasPosition = true; }
                return m_Position;
            }
        }

        public Vector3 destination
        {
            get { return m_Corners != null ? m_Corners[m_Corners.Length - 1] : Position; }
            set { SetDestination(value); }
        }

        public Vector3 steeringTarget { get { return m_Corners != null ? m_Corners[Math.Min(m_Next, m_Corners.Length - 1)] : Position; } }

        /// <summary>Along the rest of the path; 0 without one.</summary>
        public float remainingDistance { get { return m_Corners == null ? 0f : Remaining(Position); } }

        float Remaining(Vector3 p)
        {
            float d = 0f;
            for (int i = m_Next; i < m_Corners.Length; i++)
            {
                d += Vector3.Distance(p, m_Corners[i]);
                p = m_Corners[i];
            }
            return d;
        }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                if (m_Corners != null) p.Set(m_Corners, NavMeshPathStatus.PathComplete);
                return p;
            }
            set { SetPath(value); }
        }

        bool CheckActive(string method)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogError("\"" + method + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!CheckActive("SetDestination")) return false;
            // This path always has exactly two corners, the agent's position and the target,
            // unlike the engine, which plans a route over the mesh.
            m_Corners = new[] { Position, target };
            m_Next = 1;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (!CheckActive("SetPath")) return false;
            Vector3[] corners = path.corners;
            if (corners.Length == 0 || path.status == NavMeshPathStatus.PathInvalid) { ResetPath(); return false; }
            m_Corners = corners;
            m_Next = corners.Length > 1 ? 1 : 0;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(Position, targetPosition, NavMesh.AllAreas, path);
        }

        public void ResetPath()
        {
            m_Corners = null;
            m_Velocity = m_Desired = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            // Warp always returns true here; the engine returns false when the new position cannot
            // be placed on a mesh.
            ResetPath();
            m_Position = newPosition;
            m_HasPosition = true;
            if (m_GameObject != null) transform.position = newPosition;
            return true;
        }

        static void Tick()
        {
            s_Agents.RemoveAll(a => a.m_Destroyed);
            foreach (NavMeshAgent a in s_Agents.ToArray())
                if (a.isActiveAndEnabled) a.Move(Time.deltaTime);
        }

        /// <summary>One frame of straight movement along the corners; the path ends when its last corner is reached.</summary>
        void Move(float dt)
        {
            m_Velocity = m_Desired = Vector3.zero;
            if (m_Corners == null || isStopped || dt <= 0f) return;
            Vector3 start = Position, p = start;
            // A millimetre past the stopping distance, so the agent ends within it (remainingDistance <= stoppingDistance).
            float budget = Math.Min(speed * dt, Remaining(p) - stoppingDistance + 1e-3f);
            while (budget > 0f)
            {
                Vector3 target = m_Corners[m_Next];
                float d = Vector3.Distance(p, target);
                if (d > budget) { p = Vector3.MoveTowards(p, target, budget); break; }
                p = target;
                budget -= d;
                if (m_Next == m_Corners.Length - 1) break;
                m_Next++;
            }
            m_Position = p;
            m_Velocity = (p - start) / dt;
            m_Desired = m_Velocity.normalized * speed;
            if (updatePosition) transform.position = p;
            Vector3 flat = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            if (Remaining(p) < 1e-4f) m_Corners = null;
        }
    }
}
