// Stand-in for the engine's UnityEngine.BoxCollider: a box of the given size around center, in the
// object's space (so it turns and scales with the transform).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetShape(out ColliderShape shape)
        {
            Transform t = transform;
            shape = new ColliderShape(t.TransformPoint(center), t.rotation, Vector3.Scale(size, t.lossyScale) * 0.5f, 0f);
            return true;
        }
    }
}
