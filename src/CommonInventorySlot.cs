/*
 * Records in a static field which common inventory slot the pointer is over. The field is set on
 * enter and cleared on exit, after the base slot handles the event.
 */
using UnityEngine.EventSystems;
using Elvivia.Windows;

public class CommonInventorySlot : InventorySlot
{
    public static CommonInventorySlot MouseOnCommonInventorySlot;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        MouseOnCommonInventorySlot = this;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        MouseOnCommonInventorySlot = null;
    }
}
