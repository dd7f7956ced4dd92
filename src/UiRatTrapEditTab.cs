/*
 * Edits the rat trap component of a building: its inventory of items to draw, a set of bait item
 * ids, the trigger chance and the daily drop limit. Init finds the component, hands its item list
 * to the inventory editor, builds one row per bait id and fills both numeric fields. Bait rows
 * call AddItem or RemoveItem, and both rebuild every row from the id list. Each numeric handler
 * clamps accepted input to its range and then rewrites its field with the stored value, so text
 * that fails to parse shows the old value again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiRatTrapEditTab : UiEditTab {
  public UiRummageInventoryEditor UiInventory;
  public TMPro.TMP_InputField UiTrapChanceInputField;
  public TMPro.TMP_InputField UiMaxDayDropInputField;

  public UiCraftingItemDropField UiItemDropFieldPrefab;
  public UiCraftingItem UiItemPrefab;
  public Transform BaitItemsHolder;
  public Transform DropResourcesItemsHolder;

  /// <summary>
  /// Bounds for TriggerChance, applied in UpdateTrapChance.
  /// </summary>
  private const float _MIN_DROP_CHANCE = 1;
  private const float _MAX_DROP_CHANCE = 100;
  /// <summary>
  /// Upper bound for MaxDayDrop; the lower bound of 1 is written inline in
  /// UpdateMaxDayDropInputField.
  /// </summary>
  private const int _MAX_DAY_DROP_VALUE = 100;

  private RatTrapComponentData _ratTrapComponentData;
  /// <summary>
  /// Every row object built by InitRatItems, the drop field included, so each rebuild can destroy
  /// all of them.
  /// </summary>
  private List<GameObject> _uiObjects = new List<GameObject>();


  public override void Init(BuildingBaseData buildingBaseData) {
    base.Init(buildingBaseData);

    BuildingComponentDataBase buildingComponentDataBase;
    // The cast runs only when the building has a RatTrap component; otherwise the field keeps
    // whatever value it already held.
    if (_buildingBaseData.HasComponent(BuildingType.RatTrap, out buildingComponentDataBase)) {
      _ratTrapComponentData = (RatTrapComponentData)buildingComponentDataBase;
    }

    UiInventory.Init(_ratTrapComponentData.ItemsToDraw);

    InitRatItems();

    UiTrapChanceInputField.text = _ratTrapComponentData.TriggerChance.ToString();
    UiMaxDayDropInputField.text = _ratTrapComponentData.MaxDayDrop.ToString();
  }


  private void InitRatItems() {
    for (var i = 0; i < _uiObjects.Count; i++) {
      Destroy(_uiObjects[i]);
    }

    _uiObjects.Clear();

    for (var i = 0; i < _ratTrapComponentData.RatBaitIds.Count; i++) {
      var itemId = _ratTrapComponentData.RatBaitIds[i];

      var uiItem = Instantiate(UiItemPrefab, BaitItemsHolder);
      uiItem.Init(itemId, this);
      _uiObjects.Add(uiItem.gameObject);
    }

    // The drop field is created after the bait rows, so it always sits last under BaitItemsHolder.
    var uiCraftingItemDropField = Instantiate(UiItemDropFieldPrefab, BaitItemsHolder);
    uiCraftingItemDropField.Init(this);
    _uiObjects.Add(uiCraftingItemDropField.gameObject);
  }

  public void RemoveItem(ItemInfo itemData) {
    // Removing an id that is not in the list changes nothing, but the rows are still rebuilt.
    if (_ratTrapComponentData.RatBaitIds.Contains(itemData.Id)) {
      _ratTrapComponentData.RatBaitIds.Remove(itemData.Id);
    }

    // The tooltip is hidden because the rebuild destroys the row the pointer was over.
    EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
    RefreshItems();
  }

  public void AddItem(Item draggedItem) {
    // Duplicate ids are ignored, so each bait item appears at most once.
    if (!_ratTrapComponentData.RatBaitIds.Contains(draggedItem.Id)) {
      _ratTrapComponentData.RatBaitIds.Add(draggedItem.Id);
    }

    RefreshItems();
  }

  private void RefreshItems() {
    InitRatItems();
  }

  public void UpdateTrapChance(string input) {
    float trapChance;
    if (input.TryFloatParse(out trapChance)) {
      // Example: "150" is stored as 100 and "0.2" as 1.
      if (trapChance < _MIN_DROP_CHANCE) {
        trapChance = _MIN_DROP_CHANCE;
      }

      if (trapChance > _MAX_DROP_CHANCE) {
        trapChance = _MAX_DROP_CHANCE;
      }

      _ratTrapComponentData.TriggerChance = trapChance;
    }

    UiTrapChanceInputField.text = _ratTrapComponentData.TriggerChance.ToString();
  }

  public void UpdateMaxDayDropInputField(string input) {
    int maxDayDrop;
    if (int.TryParse(input, out maxDayDrop)) {
      // Zero or negative input becomes 1 and anything above 100 becomes 100; for example "250" is
      // stored as 100.
      if (maxDayDrop <= 0) {
        _ratTrapComponentData.MaxDayDrop = 1;
      } else if (maxDayDrop <= _MAX_DAY_DROP_VALUE) {
        _ratTrapComponentData.MaxDayDrop = maxDayDrop;
      } else {
        _ratTrapComponentData.MaxDayDrop = _MAX_DAY_DROP_VALUE;
      }
    }

    UiMaxDayDropInputField.text = _ratTrapComponentData.MaxDayDrop.ToString();
  }
}
