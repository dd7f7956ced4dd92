/*
 * Lets a character open the upgrade window for a building and turns an affordable upgrade into a
 * template object for the next building. InitData ties it to its building and work points, and
 * Start registers it with the visibility manager once characters exist. StartUpgrading checks the
 * cost, spawns the replacement in the same place, carries over a water item, then destroys the
 * building.
 */
using UnityEngine;

public class UpgradeObject : InteractiveObjectBase
{
    public override BuildingComponentDataBase ComponentData
    {
         get 
        {
            return UpgradeComponent;
        }
    }

    public UpgradeComponentData UpgradeComponent { get; private set; }

    private void Start()
    {
        _workType = WorkType.Building;

        Transform ButtonsHolderTransform = UiManager.Instance.ObjectButtonsHolder.transform;

        // Registers now if characters are ready, otherwise waits for their initialization event.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the crafting button keyed by this object's instance id and stops visibility
        // tracking, checking first that each manager still exists.
        if (UiManager.Instance != null)
        {
            UiManager.Instance.DestroyUiCraftingButton(GetInstanceID());
        }
        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        }
    }

    public void InitData(UpgradeComponentData upgradeComponentData, Building building)
    {
        _buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
        UpgradeComponent = upgradeComponentData;

        Building = building;

        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
    }

    /// <summary>
    /// Always opens the upgrade window for the interacting character and returns true; the upgrade
    /// itself waits for StartUpgrading.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        _characterAction = characterAction;

        UiWindowUpgrade upgradeWindow = StaticTagFinder.WindowsManager.UiWindowUpgrade;
        upgradeWindow.OpenWindow(characterAction.Character);
        upgradeWindow.Init(this, false);
        return true;
    }

    public TemplateObject StartUpgrading()
    { 
        Inventory inventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        TemplateObject newObject = null;

        // Returns null when there is no inventory or any cost item is missing; the cost list is
        // passed on to SpawnTemplateObject rather than removed here.
        if (inventory != null)
        {
            if (inventory.HaveEveryItemFromList(UpgradeComponent.UpgradeCost))
            {

                // Any WorkShopObject on the building marks the storehouse as upgraded.
                for (int i = 0; i < Building.InteractiveObjects.Count; ++i)
                {
                    if (Building.InteractiveObjects[i] is WorkShopObject)
                    {
                        StaticTagFinder.SpecialBuildingManager.WasStorehouseUpgraded = true;
                    }
                }

                newObject = StaticTagFinder.IODatabase.SpawnTemplateObject(UpgradeComponent.NextBuildingId, UpgradeComponent.UpgradeTime, true, UpgradeComponent.UpgradeCost);
                newObject.AudioSource.Stop();
                // The new object takes this object's position and rotation and records the
                // building it came from.
                newObject.transform.position = transform.position;
                newObject.transform.rotation = transform.rotation;
                newObject.UpgradedFromBuildingWithId = Building.BuildingId;
        
                newObject.BuildingCollider.SetHighlighterColors(false);

                // Only the first item held by a water object carries over, and it must be read
                // before Building.DestroyObject removes the building.
                InteractiveObjectBase waterObject = Building.InteractiveObjects.Find(x => x is WaterObject);
                if (waterObject != null)
                {
                    WaterObject waterObjectScript = waterObject as WaterObject;
                    if (waterObjectScript.Inventory.Items.Count > 0)
                    {
                        newObject.SetItemFromWaterObject(waterObjectScript.Inventory.Items[0]);
                    }
                }

                Building.DestroyObject();
                // The selected character's work is broken off after the building is gone.
                Character selectedCharacter = StaticTagFinder.UnitsManager.SelectedCharacter;
                selectedCharacter.Action.BreakWork();

                return newObject;
            }
        }

        return null;
    }

    public BuildingBaseData GetBuildingBaseData()
    {
        return _buildingData;
    }
}
