// Part of the stand-in for the engine's physics: after each fixed step, the pairs of live colliders that
// overlap (tested with ColliderShape) get OnTriggerEnter/Stay/Exit, or OnCollisionEnter/Stay/Exit when
// neither is a trigger, as the engine sends them. A pair needs a Rigidbody on one side (a non-kinematic
// one for collisions); colliders of the same body are never a pair. Nothing is pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ContactMessages
    {
        // The pairs that overlapped at the last fixed step, and whether each was a trigger pair.
        static Dictionary<(Collider, Collider), bool> s_Pairs = new Dictionary<(Collider, Collider), bool>();

        static ContactMessages() { EngineHost.AddResetAction(() => s_Pairs.Clear()); }

        /// <summary>Finds the overlapping pairs, then sends Enter, Stay and Exit (also for pairs that ended because one side was disabled, deactivated or destroyed).</summary>
        internal static void Step()
        {
            List<Collider> live = Collider.Live();
            var shapes = new ColliderShape[live.Count];
            var hasShape = new bool[live.Count];
            var bodies = new Rigidbody[live.Count];
            var reach = new float[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                hasShape[i] = live[i].GetShape(out shapes[i]);
                bodies[i] = live[i].attachedRigidbody;
                reach[i] = shapes[i].BoundingRadius;
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            var sends = new List<(Collider, Collider, bool, string)>();
            // Each pair once: i has a body, and j has none or comes after i.
            for (int i = 0; i < live.Count; i++)
            {
                if ((object)bodies[i] == null || !hasShape[i]) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (j == i || (object)rb != null && j < i || !hasShape[j] || ReferenceEquals(ra, rb)) continue;
                    if ((shapes[i].center - shapes[j].center).sqrMagnitude > (reach[i] + reach[j]) * (reach[i] + reach[j])) continue;
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    if (!trigger && ra.isKinematic && ((object)rb == null || rb.isKinematic)) continue;
                    ColliderShape b = shapes[j];
                    if (!shapes[i].OverlapsBox(b.center, b.half, b.rotation, b.radius)) continue;
                    var key = i < j ? (live[i], live[j]) : (live[j], live[i]);
                    bool was;
                    now[key] = trigger;
                    sends.Add((key.Item1, key.Item2, trigger, s_Pairs.TryGetValue(key, out was) && was == trigger ? "Stay" : "Enter"));
                }
            }
            foreach (var old in s_Pairs)
            {
                bool t;
                if (!now.TryGetValue(old.Key, out t) || t != old.Value) sends.Insert(0, (old.Key.Item1, old.Key.Item2, old.Value, "Exit"));
            }
            s_Pairs = now;
            foreach (var s in sends)
            {
                Deliver(s.Item1, s.Item2, s.Item3, s.Item4);
                Deliver(s.Item2, s.Item1, s.Item3, s.Item4);
            }
        }

        /// <summary>Sends the message to the scripts of <paramref name="self"/>'s object and, when elsewhere, of its Rigidbody's object.</summary>
        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            Rigidbody body = self.attachedRigidbody, otherBody = other.attachedRigidbody;
            object arg = other;
            if (!trigger)
                arg = new Collision { collider = other, rigidbody = otherBody, relativeVelocity = (otherBody != null ? otherBody.velocity : Vector3.zero) - (body != null ? body.velocity : Vector3.zero) };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Post(self.gameObject, message, arg);
            if (body != null && body.gameObject != self.gameObject) Post(body.gameObject, message, arg);
        }

        // Disabled scripts get these messages too, as in the engine; inactive or destroyed objects do not.
        static void Post(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (!mb.m_Destroyed && EngineLoop.HasMethod(mb, message)) EngineLoop.CallByName(mb, message, arg, false);
        }
    }
}
