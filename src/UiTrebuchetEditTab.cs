/*
 * Edit tab for a building's trebuchet component, with a resources-required toggle, a list of
 * required items with a drop field, and value editors for shot strength and self damage. Init
 * looks up the component and then builds or refreshes each section. Toggles, editors and the drop
 * field are created on the first call and only updated afterwards, while the item rows are
 * destroyed and respawned on every call. AddItem and RemoveItem change RequiredItems and then call
 * Refresh, which reruns Init with the same building. The required-resources holder is shown only
 * while IsResourceRequired is true, both after Init and whenever the toggle changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiTrebuchetEditTab : UiEditTab
{
    public UiCraftingItem UiCraftingItemPrefab;
    public UiCraftingItemDropField UiItemDropFieldPrefab;
    public Transform ResourceRequiredToggleHolder;

    public Transform RequiredResourcesHolder;
    public Transform ShotStrengthHolder;
    public Transform SelfDamageHolder;

    private List<UiCraftingItem> _spawnedItems = new List<UiCraftingItem>();
    private TrebuchetComponentData _trebuchetComponentData;

    private UiValueEditorEdit _uiResourceRequired;
    private UiValueEditorEdit[] _uiShotStrength;
    private UiValueEditorEdit[] _uiSelfDamage;

    private UiCraftingItemDropField _uiDropField;

    public void AddItem(Item draggedItem)
    {
        // The new entry takes the item's MaxStack as its starting amount; for example, an item
        // with MaxStack 20 is added with Amount 20.
        ItemInfo newItem = new ItemInfo() { Id = draggedItem.Id, Amount = draggedItem.MaxStack};
        _trebuchetComponentData.RequiredItems.Add(newItem);
        Refresh();
    }

    public void RemoveItem(ItemInfo itemData)
    {
        // List.Remove drops only the first entry equal to itemData, and the rebuild that follows
        // then shows the shorter list.
        _trebuchetComponentData.RequiredItems.Remove(itemData);
        Refresh();
    }

    /// <summary>
    /// The whole tab is rebuilt from the building stored by the base Init.
    /// </summary>
    public void Refresh() => Init(_buildingBaseData);

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);
        // If the building has no trebuchet component, _trebuchetComponentData keeps whatever it
        // held from an earlier call.
        if (_buildingBaseData.HasComponent(BuildingType.Trebuchet, out BuildingComponentDataBase component))
        {
            _trebuchetComponentData = (TrebuchetComponentData) component;
        }
        
        InitResourceRequiredToggle();
        InitItems();
        InitStrengthAndDamage();

        // This is called directly so the holder's visibility matches the loaded data, and not only
        // after the toggle is changed.
        OnResourceRequiringToggleValueChangedHandler();
    }

    private void InitResourceRequiredToggle()
    {
        if (_uiResourceRequired == null)
        {
            // The toggle is bound by name to the component's IsResourceRequired field, and the
            // visibility handler is its change callback.
            _uiResourceRequired = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _trebuchetComponentData,
                nameof(TrebuchetComponentData.IsResourceRequired),
                ResourceRequiredToggleHolder,
                OnResourceRequiringToggleValueChangedHandler,
                null,
                ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(
                _trebuchetComponentData,
                nameof(TrebuchetComponentData.IsResourceRequired),
                _uiResourceRequired);
        }
    }

    private void OnResourceRequiringToggleValueChangedHandler()
    {
        RequiredResourcesHolder.gameObject.SetActive(_trebuchetComponentData.IsResourceRequired);
    }

    private void InitItems()
    {
        if (_uiDropField == null)
        {
            // The drop field is created once and kept across refreshes; only the item rows are
            // rebuilt.
            _uiDropField = Instantiate(UiItemDropFieldPrefab, RequiredResourcesHolder);
            _uiDropField.Init(this);
        }

        // Every spawned row is destroyed from the front of the list until the list is empty.
        while (_spawnedItems.Count > 0)
        {
            Destroy(_spawnedItems[0].gameObject);
            _spawnedItems.RemoveAt(0);
        }

        for (int i = 0; i < _trebuchetComponentData.RequiredItems.Count; i++)
        {
            ItemInfo itemData = _trebuchetComponentData.RequiredItems[i];
            UiCraftingItem uiCraftingItem = Instantiate(UiCraftingItemPrefab, RequiredResourcesHolder);
            uiCraftingItem.Init(itemData, this);

            _spawnedItems.Add(uiCraftingItem);
        }

        // New rows are instantiated after the drop field, so it is moved back to the end of the
        // holder.
        _uiDropField.transform.SetAsLastSibling();
    }

    private void InitStrengthAndDamage()
    {
        // Shot strength and self damage each get their own editor set in their own holder, passing
        // the same string at creation and on update.
        if (_uiShotStrength == null)
        {
            _uiShotStrength = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(
                _trebuchetComponentData,
                ShotStrengthHolder,
                null, null,
                ValueEditorEditType.Bastion, new string[] { "TrebuchetComponentShotStrength" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_trebuchetComponentData, _uiShotStrength, new string[] { "TrebuchetComponentShotStrength" });
        }

        if (_uiSelfDamage == null)
        {
            _uiSelfDamage = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(
                _trebuchetComponentData,
                SelfDamageHolder,
                null, null,
                ValueEditorEditType.Bastion, new string[] { "TrebuchetComponentSelfDamage" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_trebuchetComponentData, _uiSelfDamage, new string[] { "TrebuchetComponentSelfDamage" });
        }
    }
}
