/*
 * Re-raises Unity EventSystem pointer callbacks on this object as plain C# events, so other code
 * can subscribe to hover, press, release and click without implementing the handler interfaces
 * itself. Enter and exit fire for any pointer. Down, up and click are split by mouse button into
 * left and right events, and other buttons raise nothing. Each handler checks for subscribers
 * first, so an event with none is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

//hack to bring support for onHover button reaction
public class ButtonEventListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public event Action OnPointerEnter;
    public event Action OnPointerExit;
    public event Action OnPointerLeftDown, OnPointerLeftUp, OnPointerLeftClick;
    public event Action OnPointerRightDown, OnPointerRightUp, OnPointerRightClick;

    /// <summary>
    /// The interface methods are implemented explicitly, so they do not clash with the public
    /// events of the same names and can only be reached through the interface.
    /// </summary>
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (OnPointerEnter != null)
            OnPointerEnter();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (OnPointerExit != null)
            OnPointerExit();
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        // Only Left and Right are matched, so a middle-button press reaches no case and is
        // silently ignored.
        switch (eventData.button)
        {   case PointerEventData.InputButton.Left:
                if(OnPointerLeftDown != null)
                    OnPointerLeftDown();
                break;
            case PointerEventData.InputButton.Right:
                if(OnPointerRightDown != null)
                    OnPointerRightDown();
                break;
        }
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        switch (eventData.button)
        {   case PointerEventData.InputButton.Left:
                if (OnPointerLeftUp != null)
                    OnPointerLeftUp();
                break;
            case PointerEventData.InputButton.Right:
                if (OnPointerRightUp != null)
                    OnPointerRightUp();
                break;
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        switch (eventData.button)
        {   case PointerEventData.InputButton.Left:
                if (OnPointerLeftClick != null)
                    OnPointerLeftClick();
                break;
            case PointerEventData.InputButton.Right:
                if (OnPointerRightClick != null)
                    OnPointerRightClick();
                break;
        }
    }
}
