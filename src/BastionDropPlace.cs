/*
 * While the pointer is over this object, InventorySlot.MouseOnInventoryWindow holds the bastion
 * window, or null when there is no windows manager. Leaving clears it, so inventory code can tell
 * where the pointer is.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BastionDropPlace: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
	{
		InventorySlot.MouseOnInventoryWindow = StaticTagFinder.WindowsManager != null ? StaticTagFinder.WindowsManager.UiWindowBastion : null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
		InventorySlot.MouseOnInventoryWindow = null;
	}
}
