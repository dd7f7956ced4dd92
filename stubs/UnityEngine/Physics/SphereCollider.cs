// Stand-in for the engine's UnityEngine.SphereCollider: a sphere around center in the object's space;
// the radius grows with the largest scale of the transform, as in the engine.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        internal override bool GetShape(out ColliderShape shape)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            shape = new ColliderShape(t.TransformPoint(center), t.rotation, Vector3.zero, radius * scale);
            return true;
        }
    }
}
