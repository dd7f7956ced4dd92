// Part of the stand-in for the engine's physics: the world-space shape of a collider as an oriented
// box (the core, possibly flat or a segment) grown by a radius. A box is a box with radius 0, a sphere
// a point with a radius, a capsule a segment with a radius. Rays and swept spheres are tested against it.
using System;

namespace UnityEngine
{
    internal struct ColliderShape
    {
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 half;
        public float radius;

        public ColliderShape(Vector3 center, Quaternion rotation, Vector3 half, float radius)
        {
            this.center = center;
            this.rotation = rotation;
            this.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            this.radius = Math.Abs(radius);
        }

        public float BoundingRadius { get { return half.magnitude + radius; } }

        public Bounds Bounds
        {
            get
            {
                Vector3 ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward;
                Vector3 e = new Vector3(
                    Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
                    Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
                    Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
                e += Vector3.one * radius;
                return new Bounds(center, e * 2f);
            }
        }

        /// <summary>The point of the core (the box before the radius) nearest to <paramref name="p"/>.</summary>
        public Vector3 CoreClosest(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - center);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return center + rotation * l;
        }

        /// <summary>Distance from <paramref name="p"/> to the surface, 0 or less inside.</summary>
        public float Distance(Vector3 p) { return (p - CoreClosest(p)).magnitude - radius; }

        /// <summary>The point of the shape nearest to <paramref name="p"/> (<paramref name="p"/> itself when inside).</summary>
        public Vector3 Closest(Vector3 p)
        {
            Vector3 q = CoreClosest(p);
            Vector3 d = p - q;
            float m = d.magnitude;
            return m <= radius ? p : q + d * (radius / m);
        }

        /// <summary>Whether the shape comes within <paramref name="r"/> of the oriented box given (found by alternating projections).</summary>
        public bool OverlapsBox(Vector3 boxCenter, Vector3 boxHalf, Quaternion boxRotation, float r)
        {
            ColliderShape box = new ColliderShape(boxCenter, boxRotation, boxHalf, 0f);
            Vector3 p = box.CoreClosest(center);
            for (int i = 0; i < 16; i++)
            {
                Vector3 q = CoreClosest(p);
                if ((p - q).magnitude <= radius + r + 1e-4f) return true;
                p = box.CoreClosest(q);
            }
            return (p - CoreClosest(p)).magnitude <= radius + r + 1e-4f;
        }

        /// <summary>
        /// The first contact of a sphere of radius <paramref name="r"/> (0: a ray) moved from
        /// <paramref name="origin"/> along the unit vector <paramref name="dir"/> for at most
        /// <paramref name="maxDistance"/>. A start that already touches the shape is no hit, as in the engine.
        /// </summary>
        public bool Cast(Vector3 origin, Vector3 dir, float maxDistance, float r, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = normal = Vector3.zero;
            float along = Vector3.Dot(center - origin, dir);
            float tc = Mathf.Clamp(along, 0f, maxDistance);
            if ((origin + dir * tc - center).magnitude > BoundingRadius + r) return false;
            if (radius == 0f && r == 0f) return Slab(origin, dir, maxDistance, out distance, out point, out normal);
            if (Distance(origin) - r <= 0f) return false;
            float end = Math.Min(maxDistance, along + BoundingRadius + r);
            if (end <= 0f) return false;
            // The distance along the path is convex: find its least value, then the first crossing before it.
            float a = 0f, b = end;
            const float g = 0.618034f;
            for (int i = 0; i < 80; i++)
            {
                float m1 = b - g * (b - a), m2 = a + g * (b - a);
                if (Distance(origin + dir * m1) < Distance(origin + dir * m2)) b = m2; else a = m1;
            }
            float tMin = (a + b) * 0.5f;
            if (Distance(origin + dir * tMin) - r > 0f) return false;
            float lo = 0f, hi = tMin;
            for (int i = 0; i < 60; i++)
            {
                float mid = (lo + hi) * 0.5f;
                if (Distance(origin + dir * mid) - r > 0f) lo = mid; else hi = mid;
            }
            distance = hi;
            Vector3 c = origin + dir * hi;
            Vector3 core = CoreClosest(c);
            normal = (c - core).normalized;
            if (normal == Vector3.zero) normal = -dir;
            point = core + normal * radius;
            return true;
        }

        bool Slab(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = normal = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(rotation);
            Vector3 o = inv * (origin - center), d = inv * dir;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { half.x, half.y, half.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i]) return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; sign = ds[i] > 0f ? -1f : 1f; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (axis < 0 || near > far || near < 0f || near > maxDistance) return false;
            distance = near;
            point = origin + dir * near;
            Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            normal = rotation * (n * sign);
            return true;
        }
    }
}
