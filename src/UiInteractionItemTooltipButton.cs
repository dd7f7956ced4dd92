/*
 * Action button that shows a row of item slots listing costs while it is hovered and interactable.
 * The list either comes from outside or is a repair object's repair cost, which is recomputed from
 * the object's health on each hover. Slots are created on demand and reused, and extra ones are
 * hidden. Leaving the button hides the row at the end of the frame unless the pointer is on the
 * tooltip listener. For a dormitory object, the click is rerouted to a check that enough items
 * exist before the base SendToWork runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiInteractionItemTooltipButton : UiInteractionButton, IPointerExitHandler
{
	public Transform ItemSlotsHolder;
	public InventorySlot ItemSlotPrefab;
	public UiInteractionTooltipButtonListener UiInteractionTooltipButtonListener;

	private List<ItemInfo> _tooltipItems;
	private List<UiDisplayedItem> _uiItems = new List<UiDisplayedItem>();

	private RepairObject _repairObject;
	private RepairComponentData _repairData;
	private DormitoryObject _dormitoryObject;
	
	public void SetTooltipData(List<ItemInfo> tooltipItems)
	{
		_tooltipItems = tooltipItems;
	}

	public void SetRepairTooltipData(RepairObject repairObject)
	{
		_repairObject = repairObject;
		_repairData = repairObject.ComponentData as RepairComponentData;
		_tooltipItems = _repairData.GetCostForRepair(_repairObject.HealthPercent);
	}
	
	public override void Initialize(IInteractiveObject interactiveObject, UiInteractionPanel controller, bool isMainButton, BuildingComponentDataBase component = null)
	{
		base.Initialize(interactiveObject, controller, isMainButton, component);

		// A dormitory object replaces the SendToWork listener that base.Initialize added.
		var dormitoryObject = interactiveObject as DormitoryObject;
		if (dormitoryObject != null)
		{
			_dormitoryObject = dormitoryObject;

			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(SendToUpgradeDormitory);
		}
	}

	private void SendToUpgradeDormitory()
	{
		if (_dormitoryObject != null && _dormitoryObject.HaveEnoughItemsToBuildBed())
		{
			// Action number 1 is set before the base send; without enough items, the chosen number
			// is reset to 0 and the character speaks a missing-resources line instead.
			StaticTagFinder.UnitsManager.SelectedCharacterAction.ActionNumberChoosen = 1;
			SendToWork();
		}
		else
		{
			var curChar = StaticTagFinder.UnitsManager.SelectedCharacter;
			curChar.Action.ActionNumberChoosen = 0; 
			StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.BedNoResources, SpeechType.Error), curChar);
			StaticTagFinder.AudioController.PlayCantWorkSound();
		}
	}

	private void SetTooltipItems()
	{
		var commonInventory = StaticTagFinder.CommonInventory.Inventory;
		// Slots are added whenever the item list is longer than the slots made so far.
		if (_uiItems.Count < _tooltipItems.Count)
		{
			var slots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(_tooltipItems.Count - _uiItems.Count, null, ItemSlotsHolder, ItemSlotPrefab, false, true);
			for (int i = 0; i < slots.Count; i++)
			{
				_uiItems.Add(slots[i].UiDisplayedItem);
			}
		}

		// Counts down from the last slot and hides every slot at or past the item count: 5 slots
		// and 3 items hide slots 4 and 3.
		for (int i = _uiItems.Count; i-- > _tooltipItems.Count;)
		{
			_uiItems[i].gameObject.SetActive(false);
		}

		if (_repairData == null) //старый размах
		{
			for (int i = 0; i < _tooltipItems.Count; i++)
			{
				_uiItems[i].gameObject.SetActive(true);
				_uiItems[i].SetItem(_tooltipItems[i], true);
			}
		}
		else
		{
			var _totalCost = ((RepairComponentData)_repairObject.ComponentData).GetCostForRepair(_repairObject.HealthPercent); //чтобы отображались зеленым весь остаток до 100% здоровья
			var _repCost = _repairData.GetCostForRepairOneStage(_repairObject.HealthPercent); //чтобы отображались зеленым, достаточно для ремонта на 1 этапе

			// Each cost is shown in full; if stock cannot cover an item's full remaining cost but
			// covers its cost for one repair stage, the slot gets the partial color.
			for (int i = 0; i < _totalCost.Count; i++)
			{
				_uiItems[i].gameObject.SetActive(true);
				_uiItems[i].SetItem(_totalCost[i], true);

				var _common = Inventory.GetCommonInventoryMatchingGameMode;
				if (!_common.HaveEnoughItemsOfId(_totalCost[i].Id, _totalCost[i].Amount))
				{
					var _value = _repCost.Find(x => x.Id == _totalCost[i].Id);
					if (_value != null && _common.HaveEnoughItemsOfId(_value.Id, _value.Amount))
					{
						_uiItems[i].SetItemPartialColor();
					}
				}
			}
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (Button.interactable)
		{
			if (_repairObject != null)
			{
				_tooltipItems = _repairData.GetCostForRepair(_repairObject.HealthPercent);
			}

			SetTooltipItems();
			ItemSlotsHolder.gameObject.SetActive(true);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		// Coroutines cannot start on an inactive object, so in that case the row is hidden at
		// once.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(HideTooltipNextFrameIfPointerIsNotOnBackground());
		}
		else
		{
			HideTooltip();
		}
	}

	private IEnumerator<WaitForEndOfFrame> HideTooltipNextFrameIfPointerIsNotOnBackground()
	{
		// The check runs at the end of the frame, and the row stays shown if
		// UiInteractionTooltipButtonListener reports the pointer on it.
		yield return new WaitForEndOfFrame();
		if (!UiInteractionTooltipButtonListener.IsPointerOn)
		{
			HideTooltip();
		}
	}

	public void HideTooltip()
	{
		ItemSlotsHolder.gameObject.SetActive(false);
	}

    public override void RefreshSprites()
    {
        base.RefreshSprites();
        // The base refresh goes through OnPointerExit, which only hides the row a frame later, so
        // it is also hidden here at once.
        HideTooltip();
    }
}
