// Stand-in for the engine's UnityEngine.CapsuleCollider: a segment along the axis given by direction
// (0 x, 1 y, 2 z) grown by radius, height long in all, around center in the object's space.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public int direction { get; set; } = 1;

        internal override bool GetShape(out ColliderShape shape)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
            float r = Math.Abs(radius) * across;
            float halfLength = Math.Max(0f, Math.Abs(height) * along * 0.5f - r);
            Vector3 half = direction == 0 ? new Vector3(halfLength, 0f, 0f) : direction == 2 ? new Vector3(0f, 0f, halfLength) : new Vector3(0f, halfLength, 0f);
            shape = new ColliderShape(t.TransformPoint(center), t.rotation, half, r);
            return true;
        }
    }
}
