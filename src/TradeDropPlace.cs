/*
 * Hover target in the trade window. On pointer enter it tells the TradeManager which inventory
 * ItemPlace stands for, and on exit it clears that, so drops that miss a slot land in the hovered
 * inventory.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TradeDropPlace : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ItemContainer ItemPlace;
    public TradeManager TradeManager;

    void Start()
    {
		// Falls back to the global TradeManager when none was assigned on the component.
		if (this.TradeManager == null)
		{
			this.TradeManager = StaticTagFinder.TradeManager;
		}
    }

    #region IPointerEnterHandler
    public void OnPointerEnter(PointerEventData eventData)
    {
        TradeManager.SetInventoryBasedOnItemPlace(ItemPlace);
    }
    #endregion

    #region IPointerExitHandler
    public void OnPointerExit(PointerEventData eventData)
    {
        TradeManager.ResetMouseOnInventory();
    }
    #endregion

}
