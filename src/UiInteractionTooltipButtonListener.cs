/*
 * Tracks whether the pointer is over a tooltip button. When the pointer leaves, it hides both that
 * button's own tooltip and the shared item tooltip.
 */
using Elvivia.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiInteractionTooltipButtonListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public UiInteractionItemTooltipButton UiInteractionItemTooltipButton;

    /// <summary>
    /// Set on enter and cleared on exit; pointer down and up leave it unchanged.
    /// </summary>
    public bool IsPointerOn;

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        IsPointerOn = true;
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        IsPointerOn = false;

        UiInteractionItemTooltipButton.HideTooltip();

        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }
}
