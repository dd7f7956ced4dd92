/*
 * Tracks which ScrollLocker areas are under the pointer and publishes whether scrolling should
 * take over through EditorHotkeysController.IsScrolling. The flag is true only when at least one
 * registered area has an active and enabled scrollbar. It is recomputed only on register and
 * unregister calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollLockManager : MonoBehaviour
{
    private Scrollbar _verticalScrollbar;
    private Scrollbar _horizontalScrollbar;

    private List<ScrollLocker> _registeredScrollRects = new List<ScrollLocker>();


    public void RegisterScrollLocker(ScrollLocker scrollLocker)
    {
        // The Contains check prevents duplicates, so one exit event always removes an area that
        // entered more than once.
        if (!_registeredScrollRects.Contains(scrollLocker))
        {
            _registeredScrollRects.Add(scrollLocker);
        }

        SetIsScrollingValue();
    }

    public void UnregisterScrollLocker(ScrollLocker scrollLocker)
    {
        if (_registeredScrollRects.Contains(scrollLocker))
        {
            _registeredScrollRects.Remove(scrollLocker);
        }

        SetIsScrollingValue();
    }

    private void SetIsScrollingValue()
    {
        // An empty list gives false without checking any scrollbar.
        EditorHotkeysController.IsScrolling = _registeredScrollRects.Count > 0 && IsAnyScrollBarActiveAndEnabled();
    }

    private bool IsAnyScrollBarActiveAndEnabled()
    {
        for (int i = 0; i < _registeredScrollRects.Count; i++)
        {
            // These fields only hold the current area's scrollbars during the loop; null bars,
            // meaning the ScrollRect has none on that axis, are skipped.
            _horizontalScrollbar = _registeredScrollRects[i].HorizontalScrollBar;
            _verticalScrollbar = _registeredScrollRects[i].VerticalScrollBar;

            if ((_horizontalScrollbar != null && _horizontalScrollbar.isActiveAndEnabled) || (_verticalScrollbar != null && _verticalScrollbar.isActiveAndEnabled))
            {
                return true;
            }
        }

        return false;
    }
}
