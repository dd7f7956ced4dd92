/*
 * Makes a ScrollRect drag with the right mouse button instead of the left. Each drag override
 * relabels a right-button event as left before handing it to ScrollRect, which drags only for the
 * left button. Left-button and middle-button drags are dropped entirely.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// http://answers.unity3d.com/questions/833335/ui-scrollrect-with-right-mouse-button-an-nontouchs.html
/// </summary>
public class RightMouseScrollRect : ScrollRect 
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // The event object itself is changed, so its button reads Left for the rest of this
            // call chain.
            eventData.button = PointerEventData.InputButton.Left;
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnEndDrag(eventData);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            eventData.button = PointerEventData.InputButton.Left;
            base.OnDrag(eventData);
        }
    }
}
