/*
 * Forwards hovering over its object to the game UI manager's item tooltip. It shows the tooltip
 * for the item given to Setup on enter and hides it on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiItemTooltipForwarder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Item _item;

    public void Setup(Item item)
    {
        _item = item;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        UiManager.Instance.UiItemToolTip.ShowItemTooltip( _item );
    }

    public void OnPointerExit( PointerEventData eventData )
    {
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }
}
