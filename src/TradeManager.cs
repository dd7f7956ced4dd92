/*
 * Builds Trader objects from data or save rows and tracks which trade-window inventory the mouse
 * is over. TradeDropPlace sets and clears MouseOnInventoryInTradeWindow, and
 * TryDropInTradeWindowWhenMouseIsNotOnSlot moves a dragged item into it. GetInventoryToMoveOnClick
 * picks the destination for click transfers. Every inventory lookup goes through the trade window
 * held by WindowsManager at the moment of the call.
 */
using System.Collections.Generic;
using UnityEngine;


public class TradeManager : MonoBehaviour
{
	public Inventory MouseOnInventoryInTradeWindow;

	public List<Trader> Traders = new List<Trader>();

	private UiWindowTrade _uiWindow { get { return StaticTagFinder.WindowsManager.UiWindowTrade; } }

	public void Init(List<TraderData> tradersData)
	{
		// This only logs. A null list then throws at Count in the loop, while an empty list gives
		// an empty Traders list under an empty parent object.
		if (tradersData == null || tradersData.Count == 0)
		{
			Debug.LogError("Can't load traders. Traders data is empty!");
		}
		// Each call makes a new parent object; earlier trader objects are not destroyed here.
		GameObject tradersGameObject = new GameObject
		{
			name = "Traders"
		};

		// The list is replaced, not appended to.
		Traders = new List<Trader>();
		for (int i = 0; i < tradersData.Count; i++)
		{
			GameObject traderGameObject = new GameObject();
			traderGameObject.transform.parent = tradersGameObject.transform;
			Trader trader = traderGameObject.AddComponent<Trader>();
			trader.Init(tradersData[i]);
			Traders.Add(trader);
		}
	}

	public void LoadTradeManager(ISaveGameTable tradersSaveGameTable)
	{
		if (tradersSaveGameTable.Rows == null || tradersSaveGameTable.Rows.Count == 0)
		{
			Debug.LogError("Error during LoadSingleSystem.TradeManager. Check init rows method (InitLoad)");
		}

		GameObject tradersGameObject = new GameObject("Loaded traders");

		Traders = new List<Trader>();
		foreach (var row in tradersSaveGameTable.Rows)
		{
			// The as cast gives null for any other row type, which would then fail in Trader.Init.
			TraderSaveGameRow traderRow = row as TraderSaveGameRow;

			GameObject traderGameObject = new GameObject();
			traderGameObject.transform.parent = tradersGameObject.transform;
			Trader trader = traderGameObject.AddComponent<Trader>();
			trader.Init(traderRow);
			Traders.Add(trader);
			// Each row pulls its trader's current data through this subscription when a save is
			// requested.
			traderRow.OnSaveRequested += trader.SaveRequested;
		}
	}

	public void ResetMouseOnInventory()
	{
		MouseOnInventoryInTradeWindow = null;
	}

	public void SetInventoryBasedOnItemPlace(ItemContainer itemPlace)
	{
		switch (itemPlace)
		{
			case ItemContainer.TradePlayerOffer:
                MouseOnInventoryInTradeWindow = _uiWindow.PlayerOfferUnlimitedInventory.Inventory;
				break;
			case ItemContainer.TraderOffer:
                MouseOnInventoryInTradeWindow = _uiWindow.TraderOfferUnlimitedInventory.Inventory;
				break;
			case ItemContainer.TraderStack:
                MouseOnInventoryInTradeWindow = _uiWindow.GetTraderUnlimitedInventory().Inventory;
				break;
			case ItemContainer.Backpack:
                MouseOnInventoryInTradeWindow = _uiWindow.GetCurrentCharacter().Equipment.Backpack;
				break;
			default:
				break;
		}
	}

	public bool TryDropInTradeWindowWhenMouseIsNotOnSlot(Item item)
	{
		// Returns false when nothing is hovered, when the item is already in the hovered
		// inventory, or when there is no room. Otherwise it returns InventoryManager's result for
		// moving the item into the first free slot.
		if (MouseOnInventoryInTradeWindow != null)
		{
			if (item.InInventory == MouseOnInventoryInTradeWindow)
			{
				return false;
			}

			if (MouseOnInventoryInTradeWindow.HavePlaceForItem(item))
			{
				return StaticTagFinder.InventoryManager.TryMoveItem(item, MouseOnInventoryInTradeWindow,
					MouseOnInventoryInTradeWindow.GetFirstFreeSlot());
			}
			return false;

		}
		return false;
	}

	/// <summary>
	/// Player offer goes back to the character's backpack, and trader offer goes back to the trader
	/// stack. The trader stack goes to the trader offer, and the player's equipment places go to
	/// the player offer. Any other place gives null. item.InInventory must not be null.
	/// </summary>
	public Inventory GetInventoryToMoveOnClick(Item item)
	{
		switch (item.InInventory.ItemPlace)
		{
			case ItemContainer.TradePlayerOffer:
                return _uiWindow.GetCurrentCharacter().Equipment.Backpack;
			case ItemContainer.TraderOffer:
                return _uiWindow.GetTraderUnlimitedInventory().Inventory;
			case ItemContainer.TraderStack:
                return _uiWindow.TraderOfferUnlimitedInventory.Inventory;
			case ItemContainer.Hand:
			case ItemContainer.Ammo:
			case ItemContainer.Backpack:
			case ItemContainer.WaterSkin:
                return _uiWindow.PlayerOfferUnlimitedInventory.Inventory;
			default:
                return null;
		}
	}
}
