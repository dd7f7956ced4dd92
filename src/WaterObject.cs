/*
 * Runs a water source inside a building. It collects a water item into a one-slot, take-only
 * inventory. Each new day adds a morning amount picked by weather and a chance roll. During rain
 * or storm, every 160 minute ticks adds a random amount. InitData registers these loops, and if
 * loading is not finished it also runs the first morning production once the game is fully loaded.
 * When any repair object on the building is destroyed, production and button updates stop.
 * Interacting opens the water source window instead of starting a timed work.
 */
using System;
using Elvivia.Windows;
using UnityEngine;
using I2.Loc;

public class WaterObject : InteractiveObjectBase, IReadyToCollect
{
    public WaterComponentData WaterComponentData { get; set; }

    public override BuildingComponentDataBase ComponentData
    {
        get { return WaterComponentData; }
    }

    private Inventory _inventory;
    public Inventory Inventory
    {
        // The Inventory component is added on first access, so any caller, even a property read,
        // creates it.
        get
        {
            if (_inventory == null)
            {
                _inventory = gameObject.AddComponent<Inventory>();
                _inventory.ItemPlace = ItemContainer.OnlyTake;
                _inventory.Slots = 1;
            }
            return _inventory;
        }
    }

    public bool ItemsReadyToCollect
    {
        get { return Inventory.GetAmountOfItemsWithId(SpecialItemsIds.Water) > 0; }
    }

    private void Start()
    {
        _workType = WorkType.Pouring;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (StaticTagFinder.SpecialBuildingManager != null)
        {
            StaticTagFinder.SpecialBuildingManager.RemoveWaterObject(this);
        }
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            // Reset here and set in FinishOneTick.
            _interactionFinished = false;

            TryStopButtonGlow();
            
            _uiInteractionPanel.TryCollapseButtons();
            SetInteractionVisibilityState(false);
            _characterAction = characterAction;
            _interacting = true;

            // No timed work is started; the character plays the default interaction and the window
            // takes over.
            _characterAction.MecanimController.SetActivityStateWithActionType(
                CharacterInterruptableActivityType.DefaultInteraction, CharacterStateType.Interruptable);
            
            string buildingName =  StaticTagFinder.IODatabase.GetBuildingData(Building.BuildingId).GetTranslatedNameWithTier();

            StaticTagFinder.WindowsManager.UiWindowWaterSource.Init(this, _uiInteractionPanel, _characterAction.Character, buildingName);
            
            return true;
        }

        return false;
    }
    
    public void InitData(WaterComponentData waterComponentData, Building building)
    {
        WaterComponentData = waterComponentData;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
      
        Building = building;

        StaticTagFinder.SpecialBuildingManager.AddWaterObject(this);

        // A day-start action may not have run before loading ended, so the first morning
        // production is tied to the full-load event instead. That handler unsubscribes itself.
        if (!StaticTagFinder.LoadingManager.GameLoaded)
        {
            StaticTagFinder.LoadingManager.OnGameFullyLoaded += MorningProductionOnFirstDayStarted;
        }
        
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, MorningProduction);
        StaticTagFinder.CoreLoop.RegisterMinuteAction(DayProduction);
    }

    private void MorningProductionOnFirstDayStarted()
    {
        MorningProduction();
        StaticTagFinder.LoadingManager.OnGameFullyLoaded -= MorningProductionOnFirstDayStarted;
    }

    private void MorningProduction()
    {
        if (IsBuildingDestroyed())
            return;
        
        var weatherState = StaticTagFinder.WeatherManager.CurrentWeather;
        // Unity's integer Random.Range excludes the upper bound, so the roll is 1 to 99. With a
        // constant of 30, 30 of the 99 rolls pick the high amount.
        bool isChanceSuccess = UnityEngine.Random.Range(1, 100) <= OtherConstants.ChanceToTakeFirstValueMorningProduction;

        // Weather states not listed here add no morning water.
        switch (weatherState)
        {
            case WeatherState.Dry:
                AddWaterAmount(isChanceSuccess ? WaterComponentData.MorningHighDryProduction : WaterComponentData.MorningLowDryProduction);
                break;
            case WeatherState.Sunny:
                AddWaterAmount(isChanceSuccess ? WaterComponentData.MorningHighSunnyProduction : WaterComponentData.MorningLowSunnyProduction);
                break;
            case WeatherState.Cloudy:
                AddWaterAmount(isChanceSuccess ? WaterComponentData.MorningHighCloudyProduction : WaterComponentData.MorningLowCloudyProduction);
                break;
            case WeatherState.Rain:
                AddWaterAmount(isChanceSuccess ? WaterComponentData.MorningHighRainProduction : WaterComponentData.MorningLowRainProduction);
                break;
            case WeatherState.Storm:
            case WeatherState.StormNoRain:
                AddWaterAmount(isChanceSuccess ? WaterComponentData.MorningHighStormProduction : WaterComponentData.MorningLowStormProduction);
                break;
        }
    }

    private bool _dayProductionStarted;
    private int _dayProductionCounter;
    private bool _interactionFinished;

    private void DayProduction()
    {
        if (IsBuildingDestroyed())
            return;
        
        // The first call aligns the counter to minutes since day start modulo 160. At minute 200
        // the counter starts at 40 and reaches 160 after 120 more ticks, which is minute 320.
        if (!_dayProductionStarted)
        {
            _dayProductionStarted = true;
            _dayProductionCounter = Castle.GetMinutesFromDayStartOnDay() % 160;
        }
        else
        {
            _dayProductionCounter++;
        }

        if (_dayProductionCounter == 160)
        {
            _dayProductionCounter = 0;

            var weatherState = StaticTagFinder.WeatherManager.CurrentWeather;

            switch (weatherState)
            {
                case WeatherState.Rain:
                    // Min above Max skips production. The integer range excludes Max, so Min 2 and
                    // Max 5 give 2, 3 or 4, while equal bounds give Min.
                    if (WaterComponentData.RainProductionMax >= WaterComponentData.RainProductionMin)
                    {
                        AddWaterAmount(UnityEngine.Random.Range(WaterComponentData.RainProductionMin,
                            WaterComponentData.RainProductionMax));
                    }
                    break;
                case WeatherState.Storm:
                case WeatherState.StormNoRain:
                    if (WaterComponentData.StormProductionMax >= WaterComponentData.StormProductionMin)
                    {
                        AddWaterAmount(UnityEngine.Random.Range(WaterComponentData.StormProductionMin,
                            WaterComponentData.StormProductionMax));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Overwrites the stack only if the first item is water. An empty inventory gets a newly
    /// spawned stack of that amount.
    /// </summary>
    public void SetWaterAmount(int amount)
    {
        if (Inventory.Items.Count > 0)
        {
            var item = Inventory.Items[0];
            if (item.Id == SpecialItemsIds.Water)
            {
                item.Amount = amount;
            }
            Inventory.Refresh();
        }
        else
        {
            var water = StaticTagFinder.ItemDatabase.SpawnItemOfID(SpecialItemsIds.Water, amount);
            Inventory.AddItem(ref water);
        }

        RefreshInteractionButton();
    }

    public void RefreshInteractionButton()
    {
        // Nothing is updated while the building is destroyed, which is why OnBuildingRepaired
        // refreshes it again.
        if (_uiInteractionPanel != null && !IsBuildingDestroyed())
        {
            if (Inventory.Items.Count > 0)
            {
                _uiInteractionPanel.SetFrontButtonCollectBackground(ComponentData);
            }
            else
            {
                _uiInteractionPanel.StopCollectInteraction();
            }
        }
    }

    /// <summary>
    /// Adds to an existing water stack. When the inventory is empty, a non-positive amount does
    /// nothing. The collector notification fires only when a new stack is created, that is, on the
    /// change from empty.
    /// </summary>
    public void AddWaterAmount(int amount)
    {
        if (Inventory.Items.Count > 0)
        {
            var item = Inventory.Items[0];
            if (item.Id == SpecialItemsIds.Water)
            {
                item.Amount += amount;
            }
            Inventory.Refresh();
        }
        else if (amount > 0)
        {
            var water = StaticTagFinder.ItemDatabase.SpawnItemOfID(SpecialItemsIds.Water, amount);
            Inventory.AddItem(ref water);

            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.WaterCollector, this.SimpleTransform);
        }

        RefreshInteractionButton();
    }

    public override void OnBuildingRepaired()
    {
        RefreshInteractionButton();
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            _interacting = false;
            SetInteractionVisibilityState(true);
            _characterAction = null;
        }
    }

    public override void FinishOneTick(CharacterAction characterAction)
    {
        // The flag is set before BreakWork is called on the stored action.
        _interactionFinished = true;
        _characterAction.BreakWork();
    }

    public bool IsBuildingDestroyed()
    {
        // The building counts as destroyed if any of its RepairObjects reports IsDestroyed.
        for (int i = 0; i < Building.InteractiveObjects.Count; i++)
        {
            if (Building.InteractiveObjects[i] is RepairObject)
            {
                var ro = Building.InteractiveObjects[i] as RepairObject;

                if (ro.IsDestroyed)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void RestoreValues(WaterObjectSaveGameRow waterObjectSaveGameRow)
    {
        // Replaces the inventory with the saved one; the rest of the state is rebuilt by InitData
        // and production.
        Inventory.SetInventory(waterObjectSaveGameRow.Inventory, false);
    }
}
