/*
 * Reports pointer entry and exit over its ScrollRect to the shared ScrollLockManager, which
 * decides from the cached scrollbars whether scrolling is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollLocker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private ScrollRect _attachedScrollRect;

    public Scrollbar HorizontalScrollBar { get; private set; }
    public Scrollbar VerticalScrollBar { get; private set; }

    /// <summary>
    /// The scrollbar properties stay null until Start runs, and the manager treats null bars as
    /// inactive.
    /// </summary>
    void Start()
    {
        _attachedScrollRect = GetComponent<ScrollRect>();
        HorizontalScrollBar = _attachedScrollRect.horizontalScrollbar;
        VerticalScrollBar = _attachedScrollRect.verticalScrollbar;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EditorSTF.ScrollLockManager.RegisterScrollLocker(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EditorSTF.ScrollLockManager.UnregisterScrollLocker(this);
    }
}
