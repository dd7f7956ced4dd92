// Stand-in for the engine's UnityEngine.RectTransformUtility: conversions between screen points and
// a RectTransform's rectangle, as plain math on the rectangle and its world corners. Screen space is
// the overlay canvas's world space (one unit a pixel).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rectangle's local space (no camera: overlay).</summary>
        internal static bool ScreenToLocal(RectTransform rect, Vector2 screenPoint, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }

        /// <summary>Whether the screen point falls inside the rectangle (no camera: overlay).</summary>
        internal static bool Contains(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 local;
            if (!ScreenToLocal(rect, screenPoint, out local)) return false;
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
