/*
 * Holds every list and module that makes up a mod's saved data in one serializable object. A few
 * collections are created at declaration, and the rest stay null until InitModulesAndLists builds
 * empty instances of all of them or deserialization fills them. ModName reads and writes through
 * MainModule and creates it on demand. ResetPilesIds and GetItemsContainerWithTag work directly on
 * PilesData and ItemsData, so those lists must exist before either is called.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SocialPlatforms;


[Serializable]
public class BaseData
{
    public BaseData() { }

    public List<EnviBaseData> EnvironmentData = new List<EnviBaseData>();
    public List<CharacterBaseData> CharactersData;
    public List<CharacterBaseData> NpcsData;
    public List<ItemsModData> ItemsData;
    public List<PileBaseData> PilesData;
    public InteractivesModule InteractivesModule;
    public List<ObjectBaseData> ObjectsData;
    public List<ItemPropertiesBaseData> ItemPropertiesData;
    public List<TextEventBaseData> TextEventsData;
    public List<AnimalBaseData> AnimalBaseData;
    public EnemiesModule EnemiesModule;
    public List<BuildingBaseData> BuildingsData;
    public List<LootpackData> Lootpacks;
    public List<TraderData> Traders = new List<TraderData>();
    public List<TextEventTriggerData> TextEventTriggers = new List<TextEventTriggerData>();
    public TodoSystemData TodoSystemData = new TodoSystemData();
    public MainModule MainModule;
    public ModConstants Constants = new ModConstants();
    public List<ModChangeData> ModChangeData;
    public BastionInitData BastionData;
    public ModGeneralSettings ModGeneralSettings;

    public bool IsSteamWorkshopMod { get; set; }

    /// <summary>
    /// Reading the name has a side effect: with no MainModule it creates one whose name and title
    /// are both "New". Setting writes the same value to ModName and ScenarioTitle, so the two stay
    /// equal.
    /// </summary>
    public string ModName
    {
        get
        {
            if ( MainModule == null)
            {
                MainModule = new MainModule();
                MainModule.ModName = MainModule.ScenarioTitle = "New";
            }
            return MainModule.ModName;
        }
        set
        {
            if (MainModule == null)
            {
                MainModule = new MainModule();
            }
            MainModule.ModName = MainModule.ScenarioTitle = value;
        }
    }

    /// <summary>
    /// Renumbers piles by list position, so three piles end with Ids 0, 1 and 2 whatever they held
    /// before. PilesData must not be null.
    /// </summary>
    public void ResetPilesIds()
    {
        for (int i = 0; i < PilesData.Count; i++)
        {
            PilesData[i].Id = i;
        }
    }

    /// <summary>
    /// Returns the first container whose ContainerTag matches. With no match it logs a warning and
    /// returns null, so callers must check the result.
    /// </summary>
    public ItemsModData GetItemsContainerWithTag(ItemContainerTag tag)
    {
        for (int i = 0; i < ItemsData.Count; i++)
        {
            if (ItemsData[i].ContainerTag == tag)
            {
                return ItemsData[i];
            }
        }

        Debug.LogWarning("No items saved with tag: " + tag);
        return null;
    }

    /// <summary>
    /// Replaces every module and list with a new empty instance, discarding data already held,
    /// including the fields set at declaration. EnvironmentData and IsSteamWorkshopMod are left as
    /// they are. The new MainModule has no name, so ModName returns null afterwards rather than
    /// "New".
    /// </summary>
    public void InitModulesAndLists()
    {
        MainModule = new MainModule();

        CharactersData = new List<CharacterBaseData>();
        NpcsData = new List<CharacterBaseData>();
        ItemsData = new List<ItemsModData>();
        PilesData = new List<PileBaseData>();
        InteractivesModule = new InteractivesModule();
        InteractivesModule.PlacedInteractivesData = new List<InteractiveBaseData>();
        InteractivesModule.PlacedNPCsData = new List<CharacterBaseData>();
        InteractivesModule.PlacedSmallInteractivesData = new List<InteractiveBaseData>();
        ObjectsData = new List<ObjectBaseData>();
        ItemPropertiesData = new List<ItemPropertiesBaseData>();
        TextEventsData = new List<TextEventBaseData>();
        AnimalBaseData = new List<AnimalBaseData>();
        EnemiesModule = new EnemiesModule();
        EnemiesModule.EnemiesData = new List<EnemyBaseData>();
        EnemiesModule.SearchPointsData = new List<SearchPointData>();
        EnemiesModule.WaypointsData = new List<WaypointBaseData>();
        BuildingsData = new List<BuildingBaseData>();
        Lootpacks = new List<LootpackData>();

        Traders = new List<TraderData>();
        TextEventTriggers = new List<TextEventTriggerData>();
        TodoSystemData = new TodoSystemData();
        TodoSystemData.FortifactionsTaskData = new BastionTaskData();
        TodoSystemData.ArmamentTaskData = new BastionTaskData();
        TodoSystemData.FoodTaskData = new BastionTaskData();
        TodoSystemData.WaterTaskData = new BastionTaskData();
        Constants = new ModConstants();
        ModChangeData = new List<ModChangeData>();
        BastionData = new BastionInitData();
        BastionData.Attacks = new List<BastionAttack>();
        BastionData.Bombardments = new List<BastionBombardmentAttackData>();
        ModGeneralSettings = new ModGeneralSettings();
    }
}
