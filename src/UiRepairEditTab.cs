/*
 * Edits a repair component, either one taken from a building (Init) or one given directly for a
 * gate (InitGate). It shows repair time, minimum repair size, durability multiplier, a
 * partial-repair toggle, a DamageAtStart toggle, the repair model and an ordered list of repair
 * stages. Stages are held in descending percent order, each a multiple of MinimumRepairSize. Every
 * structural change goes through Refresh, which rebuilds the whole tab through whichever init was
 * used and then rebuilds the total cost list. The selected stage is tracked by index across
 * rebuilds, and its row's inventory is made the active editor inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiRepairEditTab : UiEditTab {
  public UiBuildingModelSelectWindow UiBuildingModelSelectWindowPrefab;
  public GameObject UiEditorBlockPrefab;
  public Image RepairModelImage;
  public UiCharacterPropToggle UiPartialRepairToggle;
  public Transform DamageAtStartToggleHolder;
  public TMPro.TMP_InputField UiRepairTimeInputField;
  public TMPro.TMP_InputField UiMinimumRepairSizeInputField;
  public TMPro.TMP_InputField UiDamagePercentInputField;
  public InputField UiDurabilityMultiplierField;

  public UiEditorItem UiEditorItemPrefab;
  public Transform TotalCostItemsHolder;

  public ScrollRect RepairStagesScrollRect;
  public Transform AddNewStageButtonHolder;
  public UiEditorAddButton AddNewStageButtonPrefab;
  private UiEditorAddButton _addNewStageButton;
  public UiRepairStage UiRepairStagePrefab;
  public Transform RepairStagesHolder;

  /// <summary>
  /// Repair time is clamped into this range by UpdateRepairTime.
  /// </summary>
  private const float _MIN_REPAIR_T = 1;
  private const float _MAX_REPAIR_T = 9999;

  private const int _MIN_REPAIR_SIZE = 1;
  private const int _MAX_REPAIR_SIZE = 100;

  /// <summary>
  /// Used both as the damage-at-start range and as the 100 percent ceiling that stage percentages
  /// are derived from.
  /// </summary>
  private const float _MIN_DAMAGE_AT_START = 0;
  private const float _MAX_DAMAGE_AT_START = 100;

  private RepairComponentData _repairComponent;
  private GameObject _uiEditorBlock;
  private UiBuildingModelSelectWindow _uiBuildingModelSelectWindow;
  /// <summary>
  /// Tells Refresh which init to rerun, so a gate edit tab stays in gate mode after each change.
  /// </summary>
  private bool _isGateWindow;
  /// <summary>
  /// Created on the first init only and updated in place afterwards, so repeated Refresh calls do
  /// not stack new toggles.
  /// </summary>
  private UiValueEditorEdit _uiDamageAtStartToggle;

  private List<UiEditorItem> _uiTotalCostItems = new List<UiEditorItem>();
  private List<UiRepairStage> _uiRepairStages = new List<UiRepairStage>();
  /// <summary>
  /// Minus one means nothing selected yet; TrySelectRepairStageItemAndActivateInventory then
  /// selects the first stage.
  /// </summary>
  private int _selectedRepairStageIndex = -1;

  public void InitGate(RepairComponentData gateRepairComonent) {
    // Unlike Init, this path fills the start health percent field and does not update the model
    // preview or scroll position.
    _isGateWindow = true;
    _repairComponent = gateRepairComonent;

    UiPartialRepairToggle.SetAction(UpdatePartialRepairFlag, _repairComponent.PartialRepair);

    if (_uiDamageAtStartToggle == null) {
      // The DamageAtStart field is passed UpdateDamagePercentInputVisibility as its callback, so
      // the percent input appears only while DamageAtStart is true.
      _uiDamageAtStartToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_repairComponent, "DamageAtStart", DamageAtStartToggleHolder, UpdateDamagePercentInputVisibility);
    }
    else {
      EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_repairComponent, "DamageAtStart", _uiDamageAtStartToggle);
    }

    UpdateDamagePercentInputVisibility();

    UiRepairTimeInputField.text = _repairComponent.RepairTime.ToString();
    UiMinimumRepairSizeInputField.text = _repairComponent.MinimumRepairSize.ToString();
    UiDurabilityMultiplierField.text = _repairComponent.DurabilityMultiplier.ToString();
    UiDamagePercentInputField.text = _repairComponent.StartHealthPercent.ToString();

    InitRepairStages();
  }

  public override void Init(BuildingBaseData buildingBaseData) {
    base.Init(buildingBaseData);
    BuildingComponentDataBase buildingComponentDataBase;
    // Without a Repair component the field keeps its previous value.
    if (_buildingBaseData.HasComponent(BuildingType.Repair, out buildingComponentDataBase)) {
      _repairComponent = (RepairComponentData)buildingComponentDataBase;
    }

    UiPartialRepairToggle.SetAction(UpdatePartialRepairFlag, _repairComponent.PartialRepair);

    if (_uiDamageAtStartToggle == null) {
      _uiDamageAtStartToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_repairComponent, "DamageAtStart", DamageAtStartToggleHolder, UpdateDamagePercentInputVisibility);
    }
    else {
      EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_repairComponent, "DamageAtStart", _uiDamageAtStartToggle);
    }

    UpdateDamagePercentInputVisibility();

    UiRepairTimeInputField.text = _repairComponent.RepairTime.ToString();
    UiMinimumRepairSizeInputField.text = _repairComponent.MinimumRepairSize.ToString();
    UiDurabilityMultiplierField.text = _repairComponent.DurabilityMultiplier.ToString();

    InitRepairStages();
    UpdateModelPreview();
    TryToRestoreSingleScrollRectPosition(RepairStagesScrollRect);
  }

  private void InitRepairStages() {
    // Every stage row is destroyed and rebuilt from RepairStages, so stage numbers and percents
    // always match the data.
    for (int i = 0; i < _uiRepairStages.Count; i++) {
      Destroy(_uiRepairStages[i].gameObject);
    }

    _uiRepairStages.Clear();

    for (int i = 0; i < _repairComponent.RepairStages.Count; i++) {
      var uiRepairStage = Instantiate(UiRepairStagePrefab, RepairStagesHolder);
      // Each row's Init makes its own inventory active, so after this loop the last row's
      // inventory is active until the selection step below corrects it.
      uiRepairStage.Init(_repairComponent.RepairStages[i], _repairComponent, this);
      uiRepairStage.OnSingleLeftClick += RepairStageItemSingleClickHandler;
      _uiRepairStages.Add(uiRepairStage);
    }

    // Runs after the rows exist, so the stored index can be checked against the new count.
    TrySelectRepairStageItemAndActivateInventory();

    // The add button is made once and its listener replaced, so a click adds exactly one stage.
    if (_addNewStageButton == null) {
      _addNewStageButton = Instantiate(AddNewStageButtonPrefab, AddNewStageButtonHolder);
      _addNewStageButton.Init("Add stage");
      _addNewStageButton.Button.onClick.RemoveAllListeners();
      _addNewStageButton.Button.onClick.AddListener(AddNewRepairStage);
    }

    AddNewStageButtonHolder.transform.SetAsLastSibling();
  }

  private void RepairStageItemSingleClickHandler(UiRepairStage uiRepairStage) {
    // The index is re-read on every click because rebuilt rows are new objects.
    _selectedRepairStageIndex = _uiRepairStages.IndexOf(uiRepairStage);
    TrySelectRepairStageItemAndActivateInventory();
    TryToRestoreSingleScrollRectPosition(RepairStagesScrollRect);
  }

  private void TrySelectRepairStageItemAndActivateInventory() {
    if (_uiRepairStages.Count > 0) {
      foreach (var uiRepairStage in _uiRepairStages) {
        uiRepairStage.SetBackgroundImageAsSelected(false);
      }

      // An index of minus one, or one past the end after stages were removed, falls back to the
      // first stage.
      if (_selectedRepairStageIndex == -1 || _selectedRepairStageIndex >= _uiRepairStages.Count) {
        _selectedRepairStageIndex = 0;
      }

      var selectedUiRepairStage = _uiRepairStages[_selectedRepairStageIndex];
      selectedUiRepairStage.SetBackgroundImageAsSelected(true);
      selectedUiRepairStage.SetThisInventoryAsActive();
    }
    else {
      // With no stages, the active inventory is reset.
      EditorInventory.ResetActiveInventory();
    }
  }

  private void SetSelectedRepairStageItemIndexAfterRemoving() {
    var count = _repairComponent.RepairStages.Count;
    // Keeps the selection on the new last stage when the last one was removed; with no stages left
    // it becomes minus one.
    if (_selectedRepairStageIndex >= count) {
      _selectedRepairStageIndex = count - 1;
    }
  }

  /// <summary>
  /// Returns the percent of the stage listed before the given one, or 100 for the first stage,
  /// which is the upper limit a stage may reach.
  /// </summary>
  public float GetPreviousRepairStagePercent(RepairStage repairStage) {
    int index = _repairComponent.RepairStages.IndexOf(repairStage);
    if (index != 0) {
      return _repairComponent.RepairStages[index - 1].Percent;
    }

    return _MAX_DAMAGE_AT_START;
  }

  public void RemoveStage(RepairStage repairStage) {
    _repairComponent.RepairStages.Remove(repairStage);
    SetSelectedRepairStageItemIndexAfterRemoving();

    Refresh();
  }

  private void AddNewRepairStage() {
    RepairStage newStage = new RepairStage();
    _repairComponent.RepairStages.Add(newStage);

    int minSize = _repairComponent.MinimumRepairSize;
    int index = _repairComponent.RepairStages.IndexOf(newStage);
    if (index == 0) {
      // The first stage gets 100 rounded to a multiple of minSize, minus one step: minSize 10
      // gives (int)(105 / 10) * 10 - 10 = 90, and minSize 30 gives (int)(115 / 30) * 30 - 30 = 60.
      newStage.Percent = ((int)((_MAX_DAMAGE_AT_START + 0.5f * minSize) / minSize) * minSize) - minSize;
    }
    else {
      newStage.Percent = ((int)((_MAX_DAMAGE_AT_START + 0.5f * minSize) / minSize) * minSize) - minSize;
      var prevStagePercent = _repairComponent.RepairStages[index - 1].Percent;
      // A later stage sits one step below the stage before it, clamped to 0..100; with minSize 10
      // after a stage at 40 the new one gets 30.
      newStage.Percent = prevStagePercent - minSize;
      newStage.Percent = Mathf.Clamp(newStage.Percent, 0, _MAX_DAMAGE_AT_START);
    }

    // A stage that would reach 0 percent is dropped again, so after a stage at minSize no further
    // stage can be added.
    if (newStage.Percent == 0) {
      _repairComponent.RepairStages.Remove(newStage);
    }

    Refresh();
  }

  private void UpdatePartialRepairFlag(bool state) {
    _repairComponent.PartialRepair = state;
  }

  private void UpdateDamagePercentInputVisibility() {
    UiDamagePercentInputField.gameObject.SetActive(_repairComponent.DamageAtStart);
  }

  private void UpdateHealthAtStartFlag(bool state) {
    _repairComponent.DamageAtStart = state;

    UiDamagePercentInputField.gameObject.SetActive(state);
  }

  public void UpdateRepairTime(string input) {
    float repairTime;
    if (input.TryFloatParse(out repairTime)) {
      if (repairTime < _MIN_REPAIR_T) {
        repairTime = _MIN_REPAIR_T;
      }

      if (repairTime > _MAX_REPAIR_T) {
        repairTime = _MAX_REPAIR_T;
      }

      _repairComponent.RepairTime = repairTime;
    }

    // The field is always rewritten with the stored value, so text that fails to parse shows the
    // old time again; "0.5" is stored as 1.
    UiRepairTimeInputField.text = _repairComponent.RepairTime.ToString();
  }

  public void UpdateStartHealthPercent(string input) {
    float startHealthPercent;
    if (input.TryFloatParse(out startHealthPercent)) {
      if (startHealthPercent < _MIN_DAMAGE_AT_START) {
        startHealthPercent = _MIN_DAMAGE_AT_START;
      }

      if (startHealthPercent > _MAX_DAMAGE_AT_START) {
        startHealthPercent = _MAX_DAMAGE_AT_START;
      }

      _repairComponent.StartHealthPercent = startHealthPercent;
    }

    // Start health percent is clamped to 0..100 and the field shows the stored value.
    UiDamagePercentInputField.text = _repairComponent.StartHealthPercent.ToString();
  }

  public void UpdateMinimumRepairSize(string input) {
    int minimumRepairSize;
    if (input.TryIntParse(out minimumRepairSize)) {
      if (minimumRepairSize < _MIN_REPAIR_SIZE) {
        minimumRepairSize = _MIN_REPAIR_SIZE;
      }

      if (minimumRepairSize > _MAX_REPAIR_SIZE) {
        minimumRepairSize = _MAX_REPAIR_SIZE;
      }

      _repairComponent.MinimumRepairSize = minimumRepairSize;
    }

    // The stored value is shown even when parsing failed, and the stages are recalculated in both
    // cases.
    UiMinimumRepairSizeInputField.text = _repairComponent.MinimumRepairSize.ToString();

    UpdateStagesOnMinimumRepairSizeChanged();
  }

  public void UpdateDurabilityMultiplier(string input) {
    float durabilityMultiplier;
    // Only values accepted by TryPositiveFloatParse are stored; other input leaves the multiplier
    // unchanged.
    if (input.TryPositiveFloatParse(out durabilityMultiplier)) {
      _repairComponent.DurabilityMultiplier = durabilityMultiplier;
    }

    UiDurabilityMultiplierField.text = _repairComponent.DurabilityMultiplier.ToString();
  }

  private void UpdateStagesOnMinimumRepairSizeChanged() {
    for (int i = 0; i < _repairComponent.RepairStages.Count; i++) {
      var repairStage = _repairComponent.RepairStages[i];
      var minSize = _repairComponent.MinimumRepairSize;
      // Every stage is rewritten into a fixed staircase, discarding old percents: each starts at
      // 100 rounded to a multiple of minSize and is then capped below its predecessor.
      repairStage.Percent = (int)((_MAX_DAMAGE_AT_START + 0.5f * minSize) / minSize) * minSize;

      if (i == 0) {
        int maxFirstStage = GetMaxFirstRepairStage();
        if (repairStage.Percent > maxFirstStage) {
          repairStage.Percent = maxFirstStage;
        }
      }
      else {
        // Caps a later stage at the previous percent rounded to a multiple of minSize minus one
        // step. For minSize 40: first (int)(120 / 40) * 40 = 120 capped to 80, second (int)(100 /
        // 40) * 40 - 40 = 40, third (int)(60 / 40) * 40 - 40 = 0.
        int maxOtherStages = (int)((_repairComponent.RepairStages[i - 1].Percent + 0.5f * minSize) / minSize) * minSize - minSize;
        if (repairStage.Percent > maxOtherStages) {
          repairStage.Percent = maxOtherStages;
        }
      }
    }

    // Iterating backwards lets stages be removed without skipping the one after each removal; in
    // the minSize 40 example the third stage, at 0, is dropped here.
    for (int i = _repairComponent.RepairStages.Count - 1; i >= 0; i--) {
      RepairStage repairStage = _repairComponent.RepairStages[i];
      if (repairStage.Percent <= 0) {
        _repairComponent.RepairStages.Remove(repairStage);
      }
    }

    Refresh();
  }

  private int GetMaxFirstRepairStage() {
    int minSize = _repairComponent.MinimumRepairSize;
    // Same formula as the first-stage percent in AddNewRepairStage: minSize 10 gives 90 and
    // minSize 30 gives 60.
    int maxFirstStage = (int)((_MAX_DAMAGE_AT_START + 0.5f * minSize) / minSize) * minSize - minSize;
    return maxFirstStage;
  }

  public void Refresh() {
    // Rebuilds through the same init that opened the tab, then rebuilds the total cost list from
    // the updated stages.
    if (_isGateWindow) {
      InitGate(_repairComponent);
    }
    else {
      Init(_buildingBaseData);
    }

    UpdateTotalCost();
  }

  public void CloseModelSelectWindow() {
    Destroy(_uiEditorBlock);
    _uiEditorBlock = null;
    Destroy(_uiBuildingModelSelectWindow.gameObject);
    _uiBuildingModelSelectWindow = null;
  }

  public void InitSelectModelWindow() {
    // The blocker and the model picker are both placed under the editor manager;
    // CloseModelSelectWindow destroys both and clears both references.
    _uiEditorBlock = Instantiate(UiEditorBlockPrefab, EditorSTF.UiEditorManager.transform);
    _uiBuildingModelSelectWindow = Instantiate(UiBuildingModelSelectWindowPrefab, EditorSTF.UiEditorManager.transform);
    _uiBuildingModelSelectWindow.Init(_repairComponent, this);
  }

  public void SelectModel(string modelPath) {
    Debug.Log("select repair model");
    _repairComponent.RepairModelPath = modelPath;
    UpdateModelPreview();
    // After the model path changes, the economy editor's workshops tab is reloaded.
    EditorSTF.UiEditorManager._UiEconomyEditor.WorkshopsTab.LoadWorkshops(true);
  }

  private void UpdateModelPreview() {
    RepairModelImage.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(_repairComponent.RepairModelPath);
  }

  public void UpdateTotalCost() {
    for (int i = 0; i < _uiTotalCostItems.Count; i++) {
      Destroy(_uiTotalCostItems[i].gameObject);
    }

    _uiTotalCostItems.Clear();

    var costList = _repairComponent.GetTotalCostDict();
    foreach (var pair in costList) {
      var uiItem = Instantiate(UiEditorItemPrefab, TotalCostItemsHolder);
      // Each entry of the total cost dictionary becomes one displayed item, with the key and value
      // passed as the item id and amount.
      var itemData = StaticTagFinder.ItemDatabase.SpawnItemOfID(pair.Key, pair.Value, -1);
      uiItem.Init(itemData, null, true, false);
      _uiTotalCostItems.Add(uiItem);
    }
  }
}
