/*
 * Displays one repair stage as a row: its number, its percent and its cost items, with a drop
 * field for adding more. Each row owns an editor inventory whose double-click adds an item to the
 * stage cost, and it makes that inventory active whenever the row is initialised or selected. A
 * left click raises OnSingleLeftClick so the owning tab can track the selection. Cost and percent
 * edits change the shared RepairStage data directly and ask the tab to rebuild its total cost
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiRepairStage : MonoBehaviour, IPointerClickHandler {
  /// <summary>
  /// Raised on a left click only; UiRepairEditTab subscribes to it to change the selected stage.
  /// </summary>
  public event Action<UiRepairStage> OnSingleLeftClick;

  public Transform ItemsHolder;
  public TMPro.TextMeshProUGUI RepairNumberText;
  public UiCraftingItemDropField UiItemDropFieldPrefab;
  public UiCraftingItem UiCraftingItemPrefab;
  public TMPro.TMP_InputField UiPercentInputField;
  public Sprite DefaultBackground;
  public Sprite SelectedBackground;

  /// <summary>
  /// Taken from this object in Awake; SetBackgroundImageAsSelected swaps its sprite.
  /// </summary>
  private Image _backgroundImage;
  private UiCraftingItemDropField _uiDropField;
  private UiRepairEditTab _controller;
  private RepairStage _repairStage;
  private RepairComponentData _repairComponent;
  private EditorInventory _repairStageInventory;

  private List<UiCraftingItem> _uiItems = new List<UiCraftingItem>();

  private void Awake() {
    _backgroundImage = GetComponent<Image>();
  }

  private void OnDisable() {
    // Whenever a row is disabled or destroyed, the active editor inventory is reset.
    EditorInventory.ResetActiveInventory();
  }

  public void Init(RepairStage repairStage, RepairComponentData repairComponent, UiRepairEditTab controller) {
    _repairComponent = repairComponent;
    _repairStage = repairStage;
    _controller = controller;

    // The number shown is the stage's one-based position in the component's list.
    RepairNumberText.text = (repairComponent.RepairStages.IndexOf(repairStage) + 1).ToString();
    UiPercentInputField.text = repairStage.Percent.ToString();

    InitItems();
    InitEditorInventory();
  }

  private void InitItems() {
    // The drop field is created once and kept, while the item rows are rebuilt on every call.
    if (_uiDropField == null) {
      _uiDropField = Instantiate(UiItemDropFieldPrefab, ItemsHolder);
      _uiDropField.Init(this);
    }

    for (int i = 0; i < _uiItems.Count; i++) {
      Destroy(_uiItems[i].gameObject);
    }

    _uiItems.Clear();

    for (int i = 0; i < _repairStage.Cost.Count; i++) {
      var itemData = _repairStage.Cost[i];
      var uiItem = Instantiate(UiCraftingItemPrefab, ItemsHolder);
      uiItem.Init(itemData, this);
      _uiItems.Add(uiItem);
    }

    // Moved after the rebuilt item rows so the drop field always appears last.
    _uiDropField.transform.SetAsLastSibling();

    _controller.UpdateTotalCost();
    _controller.TryToRestoreSingleScrollRectPosition(_controller.RepairStagesScrollRect);
  }

  private void InitEditorInventory() {
    if (_repairStageInventory == null) {
      // The inventory is created and subscribed once per row, so AddItem is not registered twice
      // when Init runs again.
      _repairStageInventory = new EditorInventory(true);
      _repairStageInventory.OnDoubleClickReceived += AddItem;
    }

    SetThisInventoryAsActive();
  }

  public void SetThisInventoryAsActive() {
    EditorInventory.SetActiveInventory(_repairStageInventory);
  }

  public void OnPointerClick(PointerEventData eventData) {
    if (eventData.button == PointerEventData.InputButton.Left) {
      if (OnSingleLeftClick != null) {
        OnSingleLeftClick(this);
      }
    }
  }

  public void SetBackgroundImageAsSelected(bool state) {
    _backgroundImage.sprite = state ? SelectedBackground : DefaultBackground;
  }

  public void DeleteStageClick() {
    _controller.RemoveStage(_repairStage);
  }

  public void UpdateRepairPercentStage(string input) {
    float repairStagePercent;
    int minSize = _repairComponent.MinimumRepairSize;
    if (input.TryPositiveFloatParse(out repairStagePercent)) {
      // The lower limit passes outright for the last stage; for any other stage the new value must
      // exceed the percent of the stage GetNextRepairStage returns for the current percent.
      bool minLimitRule = _repairComponent.RepairStages.Count - 1 == _repairComponent.RepairStages.IndexOf(_repairStage);
      if (!minLimitRule) {
        RepairStage prevStage = _repairComponent.GetNextRepairStage(_repairStage.Percent);
        if (prevStage != null) {
          minLimitRule = repairStagePercent > prevStage.Percent;
        }
      }

      // The upper limit passes outright for the first stage; for any other stage the value must
      // stay below the percent of the stage GetPreviousRepairStage returns. A value breaking
      // either limit is ignored.
      bool maxLimitRule = _repairComponent.RepairStages.IndexOf(_repairStage) == 0;
      if (!maxLimitRule) {
        RepairStage nextStage = _repairComponent.GetPreviousRepairStage(_repairStage.Percent);
        if (nextStage != null) {
          maxLimitRule = repairStagePercent < nextStage.Percent;
        }
      }

      if (maxLimitRule && minLimitRule) {
        var isValueDividedByMinimumRepairSize = repairStagePercent % minSize == 0;
        if (isValueDividedByMinimumRepairSize) {
          _repairStage.Percent = repairStagePercent;
        }
        else {
          // A value that is not a multiple of minSize is rounded to the nearest one and checked
          // again: with minSize 10, 47 becomes (int)(52 / 10) * 10 = 50.
          UpdateRepairPercentStage(((int)((repairStagePercent + 0.5f * minSize) / minSize) * minSize).ToString());
        }
      }
    }

    // Runs even when the input was rejected, so the stored percent always ends within minSize..100
    // and the field shows that value.
    _repairStage.Percent = Mathf.Clamp(_repairStage.Percent, minSize, 100);
    UiPercentInputField.text = _repairStage.Percent.ToString();
    UpdateTotalCost();
  }

  public void RemoveItem(ItemInfo itemData) {
    // Removes the first entry equal to itemData, then rebuilds the rows.
    _repairStage.Cost.Remove(itemData);

    InitItems();
  }

  public void AddItem(Item draggedItem) {
    ItemInfo itemData = new ItemInfo {
      Amount = draggedItem.MaxStack,
      Id = draggedItem.Id,
    };

    _repairStage.Cost.Add(itemData);

    InitItems();
  }

  internal void UpdateTotalCost() {
    _controller.UpdateTotalCost();
  }
}
