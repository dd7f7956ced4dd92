using UnityEngine;

/// <summary>
/// Size and anchoring helpers for UI rects. Sizes are the rect's own width and height; setting one
/// keeps the current anchors and the pivot's position, so the rect grows or shrinks around its
/// pivot.
/// </summary>
public static class RectTransformExtensionMethods
{
    public static Vector2 GetSize(this RectTransform rectTransform)
    {
        return rectTransform.rect.size;
    }

    public static float GetWidth(this RectTransform rectTransform)
    {
        return rectTransform.rect.width;
    }

    public static float GetHeight(this RectTransform rectTransform)
    {
        return rectTransform.rect.height;
    }

    public static void SetSize(this RectTransform rectTransform, Vector2 size)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }

    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    /// <summary>
    /// Puts the pivot and both anchors on the same normalised point of the parent, e.g. (1, 0) for
    /// the bottom right corner. The size is kept; anchoredPosition is then measured from that
    /// corner.
    /// </summary>
    public static void SetPivotAndAnchors(this RectTransform rectTransform, Vector2 point)
    {
        Vector2 size = rectTransform.rect.size;
        rectTransform.pivot = point;
        rectTransform.anchorMin = point;
        rectTransform.anchorMax = point;
        rectTransform.sizeDelta = size;
    }

    /// <summary>
    /// Moves the pivot to another normalised point of the rect while the rect stays where it is:
    /// the position moves with the pivot. For example, a 100 wide rect whose pivot goes from x 0.5
    /// to 1 is shifted 50 units right, so its corners do not move.
    /// </summary>
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        Vector2 shift = Vector2.Scale(pivot - rectTransform.pivot, rectTransform.rect.size);
        Vector3 scale = rectTransform.localScale;
        rectTransform.pivot = pivot;
        rectTransform.anchoredPosition += new Vector2(shift.x * scale.x, shift.y * scale.y);
    }
}
