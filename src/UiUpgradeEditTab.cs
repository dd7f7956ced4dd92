/*
 * Edit tab for a building's upgrade component. Init lays out a chain in ContentHolder, in sibling
 * order: either the building this one upgrades into, with a delete button, or an add-upgrade
 * widget; then a separator; then the current building, highlighted; then, if there are any, a
 * second separator and every building whose upgrade points here. It then shows the upgrade time,
 * builds the cost rows with a drop field, and activates this tab's editor inventory. Every spawned
 * object goes into _allUiObjects, so ClearUi can destroy the whole layout. Each edit changes the
 * component data and reruns Init to rebuild everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiUpgradeEditTab : UiEditTab
{
    public Transform ContentHolder;
    public Transform UpgradeItemsHolder;
    public GameObject LeftArrowsSeparatorPrefab;
    public TMPro.TMP_InputField UpgradeTimeInputField;
    public UiUpgradeBuilding UiUpgradeBuildingPrefab;
    public UiAddUpgradeToBuilding UiAddUpgradeToBuildingPrefab;
    public UiCraftingItem UiCraftingItemPrefab;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;

    /// <summary>
    /// These bounds clamp the upgrade time in UpdateUpgradeTime.
    /// </summary>
    private const float _MIN_BUILD_T = 1f;
    private const float _MAX_BUILD_T = 9999f;

    /// <summary>
    /// This is overwritten when a second separator is spawned; both separators stay in
    /// _allUiObjects, and that list is what destroys them.
    /// </summary>
    private GameObject _arrowsSeparator;
    private List<GameObject> _allUiObjects = new List<GameObject>();
    private UpgradeComponentData _upgradeComponent;
    private EditorInventory _upgradeInventory;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);

        BuildingComponentDataBase component = null;

        if (buildingBaseData.HasComponent(BuildingType.Upgrade, out component))
        {
            _upgradeComponent = (UpgradeComponentData) component;
        }
        else
        {
            // Returning here comes before ClearUi, so the previous layout stays and the inventory
            // is not activated.
            return;
        }

        ClearUi();

        // A NextBuildingId of -1 means the building has no upgrade target.
        if (_upgradeComponent.NextBuildingId != -1)
        {
            var nextBuildingData = EditorSTF.ModData.GetBuildingBaseData(_upgradeComponent.NextBuildingId);
            UiUpgradeBuilding uiUpgradeBuilding = Instantiate(UiUpgradeBuildingPrefab, ContentHolder);
            uiUpgradeBuilding.Init(nextBuildingData, false, "Upgrade to:", true);
            // Runtime listeners are cleared so the delete button only runs the handler that clears
            // NextBuildingId.
            uiUpgradeBuilding.DeleteButton.onClick.RemoveAllListeners();
            uiUpgradeBuilding.DeleteButton.onClick.AddListener(DeleteUpgradeToBuildingClick);
            _allUiObjects.Add(uiUpgradeBuilding.gameObject);
        }
        else
        {
            UiAddUpgradeToBuilding addUpgradeToBuilding = Instantiate(UiAddUpgradeToBuildingPrefab, ContentHolder);
            addUpgradeToBuilding.Init(_buildingBaseData, this);
            _allUiObjects.Add(addUpgradeToBuilding.gameObject);
        }

        _arrowsSeparator = Instantiate(LeftArrowsSeparatorPrefab, ContentHolder);
        _allUiObjects.Add(_arrowsSeparator);
        UiUpgradeBuilding uiBaseUpgradeBuilding = Instantiate(UiUpgradeBuildingPrefab, ContentHolder);
        uiBaseUpgradeBuilding.Init(_buildingBaseData, true, "Current:");
        _allUiObjects.Add(uiBaseUpgradeBuilding.gameObject);

        // The second separator is added only when at least one building upgrades into this one.
        List<BuildingBaseData> allPrevUpgrades = GetAllBuildingsWithUpgradeTo(_buildingBaseData);
        if (allPrevUpgrades.Count > 0)
        {
            _arrowsSeparator = Instantiate(LeftArrowsSeparatorPrefab, ContentHolder);
            _allUiObjects.Add(_arrowsSeparator);
        }

        for (int i = 0; i < allPrevUpgrades.Count; i++)
        {
            UiUpgradeBuilding uiUpgradeBuilding = Instantiate(UiUpgradeBuildingPrefab, ContentHolder);
            // Only the first previous-tier card gets the "Upgrade from:" header.
            uiUpgradeBuilding.Init(allPrevUpgrades[i], false, i == 0 ? "Upgrade from:" : string.Empty);
            _allUiObjects.Add(uiUpgradeBuilding.gameObject);
        }

        UpgradeTimeInputField.text = _upgradeComponent.UpgradeTime.ToString();
        InitUpgradeItems();

        InitEditorInventory();
    }

    private void InitEditorInventory()
    {
        if (_upgradeInventory == null)
        {
            // The inventory is created and subscribed once, so one double-click adds one item
            // however many times Init has run.
            _upgradeInventory = new EditorInventory(true);
            _upgradeInventory.OnDoubleClickReceived += DoubleClickedItemReceiveHandler;
        }

        // This runs on every Init, and OnDisable resets the active inventory when the tab is
        // hidden.
        EditorInventory.SetActiveInventory(_upgradeInventory);
    }

    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    private void DoubleClickedItemReceiveHandler(Item item)
    {
        // Double-clicking an item in the inventory adds it just as dropping it would.
        AddItem(item);
    }

    public void RemoveItem(ItemInfo itemData)
    {
        // List.Remove drops only the first entry equal to itemData, and Init then rebuilds the
        // cost rows.
        _upgradeComponent.UpgradeCost.Remove(itemData);
        Init(_buildingBaseData);
    }

    public void AddItem(Item draggedItem)
    {
        // The new cost entry starts at the item's MaxStack; for example, MaxStack 50 gives Amount
        // 50.
        ItemInfo newItem = new ItemInfo { Amount = draggedItem.MaxStack, Id = draggedItem.Id };
        _upgradeComponent.UpgradeCost.Add(newItem);
        Init(_buildingBaseData);
    }

    private void InitUpgradeItems()
    {
        var itemsData = _upgradeComponent.UpgradeCost;
        for (int i = 0; i < itemsData.Count; i++)
        {
            UiCraftingItem uiCraftingItem = Instantiate(UiCraftingItemPrefab, UpgradeItemsHolder);
            _allUiObjects.Add(uiCraftingItem.gameObject);
            uiCraftingItem.Init(itemsData[i], this);
        }

        // The drop field is spawned after the cost rows, so it sits last in the holder.
        UiCraftingItemDropField uiCraftingItemDropField = Instantiate(UiCraftingItemDropFieldPrefab, UpgradeItemsHolder);
        uiCraftingItemDropField.Init(this);
        _allUiObjects.Add(uiCraftingItemDropField.gameObject);
    }

    private void ClearUi()
    {
        for (int i = 0; i < _allUiObjects.Count; i++)
        {
            Destroy(_allUiObjects[i]);
        }

        _allUiObjects.Clear();
    }

    /// <summary>
    /// Scans every building in the mod data and collects those with an upgrade component whose
    /// NextBuildingId equals the current building's Id, in BuildingsData order.
    /// </summary>
    private List<BuildingBaseData> GetAllBuildingsWithUpgradeTo(BuildingBaseData nextTierBuilding)
    {
        List<BuildingBaseData> allBuildingsWithUpgrades = new List<BuildingBaseData>();

        var buildingsData = EditorSTF.ModData.BuildingsData;
        for (int i = 0; i < buildingsData.Count; i++)
        {
            BuildingComponentDataBase component = null;

            if (buildingsData[i].HasComponent(BuildingType.Upgrade, out component))
            {
                UpgradeComponentData upgradeComponent = (UpgradeComponentData) component;
                if (upgradeComponent.NextBuildingId == _buildingBaseData.Id)
                {
                    allBuildingsWithUpgrades.Add(buildingsData[i]);
                }
            }
        }

        return allBuildingsWithUpgrades;
    }

    private void DeleteUpgradeToBuildingClick()
    {
        // Clearing the target to -1 makes the rebuild show the add-upgrade widget in place of the
        // target card.
        _upgradeComponent.NextBuildingId = -1;
        Init(_buildingBaseData);
    }
    
    public void UpdateUpgradeTime(string input)
    {
        // The input is parsed over the full float range and then clamped; for example, "0.2"
        // stores 1, "12000" stores 9999, and text that doesn't parse leaves the time unchanged.
        if (ExtensionMethods.TryFloatParse(input, out float newTime, float.MinValue, float.MaxValue))
        {
            if (newTime < _MIN_BUILD_T)
            {
                newTime = _MIN_BUILD_T;
            }

            if (newTime > _MAX_BUILD_T)
            {
                newTime = _MAX_BUILD_T;
            }

            _upgradeComponent.UpgradeTime = newTime;
            
        }

        // The field text is always rewritten from the stored time, so clamped or rejected input is
        // replaced by the actual value.
        UpgradeTimeInputField.text = _upgradeComponent.UpgradeTime.ToString();
    }
}
