// Replacement for RotaryHeart's physics debug extension (RotaryHeart.Lib.PhysicsExtension.Physics):
// the engine's physics queries with extra arguments that say when and in which colours to draw the
// query shape. Nothing is drawn here; each query is handed on to UnityEngine.Physics and its result
// returned.
using UnityEngine;

namespace RotaryHeart.Lib.PhysicsExtension
{
    public static class Physics
    {
        /// <summary>When the query shape would be drawn.</summary>
        public enum PreviewCondition
        {
            None,
            Editor,
        }

        /// <summary>The colliders that overlap the box, as UnityEngine.Physics.OverlapBox finds them.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask,
            PreviewCondition preview, float drawDuration, Color hitColor, Color noHitColor)
        {
            return UnityEngine.Physics.OverlapBox(center, halfExtents, orientation, layerMask);
        }
    }
}
