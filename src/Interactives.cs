/*
 * Defines the serializable data classes for a mod's placed interactives, buildings, enemies and
 * environment objects, and the copying between them. Most classes have an empty constructor for
 * XML deserialization and a copy constructor taking a model. Interactives also have a constructor
 * from a SmallInteractiveEditorObject that sets type defaults. InteractivesModule and
 * EnemiesModule copy their lists entry by entry through those copy constructors, and interactives
 * are matched on runtime type so subclass fields survive. BuildingBaseData keeps typed components
 * that its methods search by BuildingType, create from a type switch and read for recipe outputs
 * and descriptions, using LanguageManager and the static item and building databases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

#region InteractivesModule

/// <summary>
/// These XmlInclude attributes let XmlSerializer read and write the listed subclasses when they are
/// stored in the base-typed lists below.
/// </summary>
[Serializable]
[XmlInclude(typeof(WaterSourceBaseData))]
[XmlInclude(typeof(CorpsePileData))]
[XmlInclude(typeof(BastionBoxData))]
[XmlInclude(typeof(DemolishBaseData))]
[XmlInclude(typeof(HangmanData))]
[XmlInclude(typeof(ScavengeSpawnerData))]
[XmlInclude(typeof(RandomValueChance))]
[XmlInclude(typeof(VegetableData))]
[XmlInclude(typeof(DestinationObjectData))]
[XmlInclude(typeof(ChangeItemObjectData))]
[XmlInclude(typeof(CharacterBaseData))]
public class InteractivesModule
{
    public InteractivesModule() { }

    /// <summary>
    /// Builds a copy with new lists. Interactives go through AddInteractiveToList and NPCs through
    /// the CharacterBaseData copy constructor. All three model lists must be non-null.
    /// </summary>
    public InteractivesModule(InteractivesModule modelData)
    {
        PlacedInteractivesData = new List<InteractiveBaseData>();
        PlacedSmallInteractivesData = new List<InteractiveBaseData>();
        PlacedNPCsData = new List<CharacterBaseData>();

        for (int i = 0; i < modelData.PlacedInteractivesData.Count; i++)
        {
            AddInteractiveToList(modelData.PlacedInteractivesData[i], PlacedInteractivesData);
        }

        for (int i = 0; i < modelData.PlacedSmallInteractivesData.Count; i++)
        {
            AddInteractiveToList(modelData.PlacedSmallInteractivesData[i], PlacedSmallInteractivesData);
        }

        for (int i = 0; i < modelData.PlacedNPCsData.Count; i++)
        {
            PlacedNPCsData.Add(new CharacterBaseData(modelData.PlacedNPCsData[i]));
        }
    }

    /// <summary>
    /// Tests the runtime type against each known subclass in turn and copies through the first
    /// match, so subclass fields are kept. Any other type falls back to a plain InteractiveBaseData
    /// copy holding only the base fields.
    /// </summary>
    private void AddInteractiveToList(InteractiveBaseData interactive, List<InteractiveBaseData> list)
    {
        HangmanData hangman = interactive as HangmanData;
        DemolishBaseData demolish = interactive as DemolishBaseData;
        CorpsePileData corpsePile = interactive as CorpsePileData;
        WaterSourceBaseData waterSource = interactive as WaterSourceBaseData;
        BastionBoxData bastionBoxData = interactive as BastionBoxData;
        VegetableData vegetableData = interactive as VegetableData;
        ScavengeSpawnerData scavengetData = interactive as ScavengeSpawnerData;
        DestinationObjectData destinationData = interactive as DestinationObjectData;
        ChangeItemObjectData changedItemData = interactive as ChangeItemObjectData;
        
        if (hangman != null)
        {
            list.Add(new HangmanData(hangman));
        }
        else if (demolish != null)
        {
            list.Add(new DemolishBaseData(demolish));
        }
        else if (corpsePile != null)
        {
            // CorpsePileData has an overload taking a CorpsePileData, so this call uses it rather
            // than the InteractiveBaseData one.
            list.Add(new CorpsePileData(corpsePile));
        }
        else if (waterSource != null)
        {
            list.Add(new WaterSourceBaseData(waterSource));
        }
        else if (bastionBoxData != null)
        {
            list.Add(new BastionBoxData(bastionBoxData));
        }
        else if (vegetableData != null)
        {
            list.Add(new VegetableData(vegetableData));
        }
        else if (scavengetData != null)
        {
            list.Add(new ScavengeSpawnerData(scavengetData));
        }
        else if (destinationData != null)
        {
            list.Add(new DestinationObjectData(destinationData));
        }
        else if (changedItemData != null)
        {
            list.Add(new ChangeItemObjectData(changedItemData));
        }
        else
        {
            list.Add(new InteractiveBaseData(interactive));
        }
    }

    public List<InteractiveBaseData> PlacedInteractivesData;
    public List<InteractiveBaseData> PlacedSmallInteractivesData;
    public List<CharacterBaseData> PlacedNPCsData;
}
#endregion

#region BuldingBase

/// <summary>
/// Components is a list of the base component type, and these XmlInclude entries let each concrete
/// component round-trip through XML.
/// </summary>
[Serializable]
[XmlInclude(typeof(BuildingComponentDataBase))]
[XmlInclude(typeof(CraftingComponentData))]
[XmlInclude(typeof(PassiveCraftingComponentData))]
[XmlInclude(typeof(SleepComponentData))]
[XmlInclude(typeof(WorkshopComponentData))]
[XmlInclude(typeof(UpgradeComponentData))]
[XmlInclude(typeof(RepairComponentData))]
[XmlInclude(typeof(EatingComponentData))]
[XmlInclude(typeof(DormitoryComponentData))]
[XmlInclude(typeof(RatTrapComponentData))]
[XmlInclude(typeof(WaterComponentData))]
[XmlInclude(typeof(RummageComponentData))]
[XmlInclude(typeof(DemolishComponentData))]
[XmlInclude(typeof(PantryComponentData))]
[XmlInclude(typeof(AnimalBuildingData))]
[XmlInclude(typeof(TrebuchetComponentData))]
[XmlInclude(typeof(DismantleComponentData))]

public class BuildingBaseData
{
    [SiegeEditorCustomWidth(405)]
    [SiegeEditorCustomHeight(65)]
    public string Name;
    public int Id;
    [SiegeEditorCustomWidth(405)]
    [SiegeEditorCustomHeight(115)]
    public string Description;
    public float BuildingTime;
    public List<BuildingComponentDataBase> Components = new List<BuildingComponentDataBase>();
    public string ModelPath;
    public string BuildModelPath;
    public bool AddGameSummaryNoteAfterBuild;
    public string SummaryText;
    public string SummaryImageName;
    public bool BlockInDemo;
    public bool BlockInPreview;
    public BuildingTier Tier;
    public SpecialBuilding SpecialBuildingType;

    public BuildingBaseData() { }

    /// <summary>
    /// Copies the scalar fields. Components becomes a new list, but it holds the same component
    /// objects as the model, so editing a component changes both buildings.
    /// </summary>
    public BuildingBaseData(BuildingBaseData modelData)
    {
        Name = modelData.Name;
        Id = modelData.Id;
        Description = modelData.Description;
        BuildingTime = modelData.BuildingTime;
        ModelPath = modelData.ModelPath;
        BuildModelPath = modelData.BuildModelPath;
        AddGameSummaryNoteAfterBuild = modelData.AddGameSummaryNoteAfterBuild;
        SummaryText = modelData.SummaryText;
        SummaryImageName = modelData.SummaryImageName;
        BlockInDemo = modelData.BlockInDemo;
        BlockInPreview = modelData.BlockInPreview;
        Tier = modelData.Tier;
        SpecialBuildingType = modelData.SpecialBuildingType;

        Components = new List<BuildingComponentDataBase>(modelData.Components);
    }

    /// <summary>
    /// Linear search that returns the first component of the given type, or null and false when
    /// there is none.
    /// </summary>
    public bool HasComponent(BuildingType type, out BuildingComponentDataBase component)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            if (Components[i].BuildingType == type)
            {
                component = Components[i];
                return true;
            }
        }

        component = null;
        return false;
    }

    public string GetTranslatedNameWithTier()
    {
        return string.Format("{0} {1}", LanguageManager.Translate(Name), Tier != BuildingTier.I ? Tier.ToString() : string.Empty);
    }

    public bool HasComponent(BuildingType type)
    {
        BuildingComponentDataBase component = null;
        return HasComponent(type, out component);
    }

    /// <summary>
    /// Removes only the first component of that type and does nothing when there is none.
    /// </summary>
    public void RemoveComponent(BuildingType buildingType)
    {
        BuildingComponentDataBase matchingComponent = Components.Find(x => x.BuildingType == buildingType);
        if (matchingComponent != null)
        {
            Components.Remove(matchingComponent);
        }
    }

    /// <summary>
    /// Creates the component class that matches the type. Expedition, Warehouse and any unlisted
    /// type add nothing. There is no duplicate check, so adding a type twice gives two components,
    /// and the search methods then use the first.
    /// </summary>
    public void AddComponent(BuildingType type)
    {
        BuildingComponentDataBase component = null;
        switch (type)
        {
            case BuildingType.ActiveCrafting:
                component = new CraftingComponentData(type);
                break;
            case BuildingType.Workshop:
                component = new WorkshopComponentData(type);
                break;
            case BuildingType.Expedition:
                break;
            case BuildingType.PassiveCrafting:
                component = new PassiveCraftingComponentData(type);
                break;
            case BuildingType.RatTrap:
                component = new RatTrapComponentData(type);
                break;
            case BuildingType.Shelter:
                component = new SleepComponentData(type);
                break;
            case BuildingType.Warehouse:
                break;
            case BuildingType.Upgrade:
                component = new UpgradeComponentData(type);
                break;
            case BuildingType.Repair:
                component = new RepairComponentData(type);
                break;
            case BuildingType.EatingPlace:
                component = new EatingComponentData(type);
                break;
            case BuildingType.Dormitory:
                component = new DormitoryComponentData(type);
                break;
            case BuildingType.AnimalRoom:
                component = new AnimalBuildingData(type);
                break;
            case BuildingType.Water:
                component = new WaterComponentData(type);
                break;
            case BuildingType.Rummage:
                component = new RummageComponentData(type);
                break;
            case BuildingType.Demolish:
                component = new DemolishComponentData(type);
                break;
            case BuildingType.Pantry:
                component = new PantryComponentData(type);
                break;
            case BuildingType.Trebuchet:
                component = new TrebuchetComponentData(type);
                break;
            case BuildingType.Dismantle:
                component = new DismantleComponentData(type);
                break;
        }

        if (component != null)
        {
            Components.Add(component);
        }
    }

    /// <summary>
    /// A Workshop component takes precedence: the text lists the buildings it offers, minus any
    /// whose Id appears in previousBuildings. Otherwise it lists the translated outputs from
    /// GetItemRefs, and with neither it returns an empty string. With hasTitle true the text starts
    /// with two line breaks, then the translated label, a colon and a line break; with false the
    /// label comes first.
    /// </summary>
    public string GetRecipesOrConstructionsDescription(List<WorkshopBuildingData> previousBuildings = null, bool hasTitle = true)
    {
        List<int> itemIds = new List<int>();
        BuildingComponentDataBase matchingComponent;
        if (HasComponent(BuildingType.Workshop, out matchingComponent))
        {
            WorkshopComponentData component = matchingComponent as WorkshopComponentData;
            System.Text.StringBuilder description = new System.Text.StringBuilder();
            description.AppendFormat("{0}{0}{1}:{2}", hasTitle ? Environment.NewLine : string.Empty, LanguageManager.Translate("StorehouseUpgradeConstructions"), Environment.NewLine);

            List<WorkshopBuildingData> componentBuildings = new List<WorkshopBuildingData>(component.Buildings);
            if (previousBuildings != null)
            {
                componentBuildings.RemoveAll(x => previousBuildings.Exists(y => y.Id == x.Id));
            }

            for (int i = 0; i < componentBuildings.Count; i++)
            {
                int itemId = componentBuildings[i].Id;
                // Ids with no building in the database are skipped.
                BuildingBaseData buildingData = StaticTagFinder.IODatabase.GetBuildingData(itemId);
                if (buildingData != null)
                {
                    description.Append(LanguageManager.Translate(buildingData.Name));
                    if (i < componentBuildings.Count - 1)
                    {
                        description.Append(", ");
                    }
                }
            }
            return description.ToString();
        }

        // Reached only when the building has no Workshop component.
        List<Item> itemRefs = GetItemRefs();
        if (itemRefs.Count > 0)
        {
            System.Text.StringBuilder description = new System.Text.StringBuilder();
            description.AppendFormat("{0}{0}{1}:{2}", hasTitle ? Environment.NewLine : string.Empty, LanguageManager.Translate("GuiRecipes"), Environment.NewLine);

            for (int i = 0; i < itemRefs.Count; i++)
            {
                description.Append(LanguageManager.Translate(itemRefs[i].Name));
                if (i < itemRefs.Count - 1)
                {
                    description.Append(", ");
                }
            }
            return description.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Collects output item Ids from ActiveCrafting recipes, then from PassiveCrafting ones,
    /// keeping each Id once in first-seen order. For example, outputs 5, 7 followed by 5, 9 give 5,
    /// 7, 9. Ids the item database cannot resolve are dropped.
    /// </summary>
    public List<Item> GetItemRefs()
    {
        List<int> itemIds = new List<int>();
        BuildingComponentDataBase matchingComponent;
        if (HasComponent(BuildingType.ActiveCrafting, out matchingComponent))
        {
            CraftingComponentData component = matchingComponent as CraftingComponentData;
            for (int i = 0; i < component.Recipes.Count; i++)
            {
                List<ItemInfo> items = component.Recipes[i].Output;
                for (int j = 0; j < items.Count; j++)
                {
                    if (!itemIds.Contains(items[j].Id))
                    {
                        itemIds.Add(items[j].Id);
                    }
                }
            }
        }
        if (HasComponent(BuildingType.PassiveCrafting, out matchingComponent))
        {
            PassiveCraftingComponentData component = matchingComponent as PassiveCraftingComponentData;
            for (int i = 0; i < component.Recipes.Count; i++)
            {
                List<ItemInfo> items = component.Recipes[i].Output;

                for (int j = 0; j < items.Count; j++)
                {
                    if (!itemIds.Contains(items[j].Id))
                    {
                        itemIds.Add(items[j].Id);
                    }
                }
            }
        }
        List<Item> itemRefs = new List<Item>();
        for (int i = 0; i < itemIds.Count; i++)
        {
            Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemIds[i]);
            if (item != null)
            {
                itemRefs.Add(item);
            }
        }
        return itemRefs;
    }

    /// <summary>
    /// Returns the component's own Recipes list, so changes to the result change the building.
    /// ActiveCrafting is checked before PassiveCrafting, and with neither a new empty list is
    /// returned.
    /// </summary>
    public List<RecipeData> GetRecipes()
    {
        List<RecipeData> recipes = new List<RecipeData>();
        BuildingComponentDataBase matchingComponent = null;
        if (HasComponent(BuildingType.ActiveCrafting, out matchingComponent))
        {
            return ((CraftingComponentData)matchingComponent).Recipes;
        }

        if (HasComponent(BuildingType.PassiveCrafting, out matchingComponent))
        {
            return ((PassiveCraftingComponentData)matchingComponent).Recipes;
        }

        return recipes;
    }

    /// <summary>
    /// Returns the position of the first component of that type, or 0 when none matches.
    /// </summary>
    public int GetIndexOfComponent(BuildingType type)
    {
        for (int i = 0; i < Components.Count; i++)
        {
            if (Components[i].BuildingType == type)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns true when an Upgrade component exists and hands it back cast to
    /// UpgradeComponentData.
    /// </summary>
    public bool HasUpgrade(out UpgradeComponentData upgradeComponent)
    {
        upgradeComponent = null;
        BuildingComponentDataBase component;
        if (HasComponent(BuildingType.Upgrade, out component))
        {
            upgradeComponent = component as UpgradeComponentData;
            return true;
        }

        return false;
    }
}

#endregion

#region MainModule

[Serializable]
public class MainModule
{
    public MainModule() { }

    /// <summary>
    /// Copies every field except PathToLocalStorage, which the new object leaves null.
    /// </summary>
    public MainModule(MainModule modelData)
    {
        IsDemo = modelData.IsDemo;
        IsPreview = modelData.IsPreview;
        ModName = modelData.ModName;
        ModAuthor = modelData.ModAuthor;
        ModDescription = modelData.ModDescription;
        Version = modelData.Version;
        SteamWorkshopUID = modelData.SteamWorkshopUID;
        ThumbnailURL = modelData.ThumbnailURL;
        ScenarioTitle = modelData.ScenarioTitle;
    }

    public bool IsDemo;
    public bool IsPreview;
    public string ModName;
    [SiegeEditorGroup("GeneralSettingsScenarioInfo")]
    [SiegeEditorTagNameField("Scenario author")]
    [SiegeEditorCustomHeight(35)]
    public string ModAuthor;
    [SiegeEditorGroup("GeneralSettingsScenarioInfo")]
    [SiegeEditorTagNameField("Scenario description")]
    [SiegeEditorCustomHeight(168)]
    public string ModDescription;
    public string Version;

    public ulong SteamWorkshopUID;
    public string ThumbnailURL;

    public string PathToLocalStorage { get; set; }

    [SiegeEditorGroup("GeneralSettingsScenarioInfo")]
    [SiegeEditorTagNameField("Scenario name")]
    [SiegeEditorCustomHeight(35)]

    public string ScenarioTitle;
}

#endregion

#region BastionBoxData
/// <summary>
/// Adds no fields, so each constructor only passes the model on to the base class.
/// </summary>
public class BastionBoxData : InteractiveBaseData
{
    public BastionBoxData() { }

    public BastionBoxData(BastionBoxData modelData) : base(modelData)
    {
    }

    public BastionBoxData(InteractiveBaseData modelData) : base(modelData)
    {
        BastionBoxData BastionBoxData = modelData as BastionBoxData;
        if (BastionBoxData != null)
        {
        }
    }

    public BastionBoxData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
    }
}
#endregion

#region ChangeItemObjectData
public class ChangeItemObjectData : InteractiveBaseData
{
    public int StartItemID = 110;
    public int EndItemID = 111;
    public float InteractionTime = 15f;

    public ChangeItemObjectData() { }

    /// <summary>
    /// Copies the three settings only when the model is itself a ChangeItemObjectData; from another
    /// interactive type the field defaults are kept.
    /// </summary>
    public ChangeItemObjectData(InteractiveBaseData modelData) : base(modelData)
    {
        ChangeItemObjectData changedItemData = modelData as ChangeItemObjectData;
        if (changedItemData != null)
        {
            StartItemID = changedItemData.StartItemID;
            EndItemID = changedItemData.EndItemID;
            InteractionTime = changedItemData.InteractionTime;
        }
    }

    /// <summary>
    /// Sets the same values as the field initializers after the base constructor has run.
    /// </summary>
    public ChangeItemObjectData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
        StartItemID = 110;
        EndItemID = 111;
        InteractionTime = 15f;
    }
}
#endregion ChangeItemObjectData

#region CorpsePileData
public class CorpsePileData : InteractiveBaseData
{
    public CorpsePileData() { }

    /// <summary>
    /// Assigns the base fields one by one instead of chaining to a base copy constructor.
    /// TriggerEffects gets a new list holding the same elements.
    /// </summary>
    public CorpsePileData(CorpsePileData modelData)
    {
        BurningTime = modelData.BurningTime;
        DiggingTime = modelData.DiggingTime;
        EnableCrows = modelData.EnableCrows;
        District =  modelData.District;
        Id = modelData.Id;
        Position = modelData.Position;
        Rotation = modelData.Rotation;
        Scale = modelData.Scale;
        ObjectID = modelData.ObjectID;
        ShowModelAtStart = modelData.ShowModelAtStart;
        ShowButtonAtStart = modelData.ShowButtonAtStart;
        FlashAtFirstApperance = modelData.FlashAtFirstApperance;
        FlashUntilFirstInteraction = modelData.FlashUntilFirstInteraction;
        EnableAcceleration = modelData.EnableAcceleration;
        TriggerEffects = new List<TriggerElement>(modelData.TriggerEffects);
    }

    /// <summary>
    /// Converts any interactive into a corpse pile. The corpse settings are copied from a
    /// corpse-pile model; otherwise they are set to 45, 45 and crows on, with District left at its
    /// default. The base fields are then copied the same way in both cases.
    /// </summary>
    public CorpsePileData(InteractiveBaseData modelData)
    {
        if (modelData is CorpsePileData)
        {
            CorpsePileData corpsePileData = modelData as CorpsePileData;
            BurningTime = corpsePileData.BurningTime;
            DiggingTime = corpsePileData.DiggingTime;
            EnableCrows = corpsePileData.EnableCrows;
            District = corpsePileData.District;
        }
        else
        {
            BurningTime = 45;
            DiggingTime = 45;
            EnableCrows = true;
        }
        Id = modelData.Id;
        Position = modelData.Position;
        Rotation = modelData.Rotation;
        Scale = modelData.Scale;
        ObjectID = modelData.ObjectID;
        ShowModelAtStart = modelData.ShowModelAtStart;
        ShowButtonAtStart = modelData.ShowButtonAtStart;
        FlashAtFirstApperance = modelData.FlashAtFirstApperance;
        FlashUntilFirstInteraction = modelData.FlashUntilFirstInteraction;
        EnableAcceleration = modelData.EnableAcceleration;
        TriggerEffects = new List<TriggerElement>(modelData.TriggerEffects);
    }

    public CorpsePileData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
        BurningTime = 45;
        DiggingTime = 45;
        EnableCrows = true;
    }

    public float BurningTime;
    public float DiggingTime;
    public District District;
    public bool EnableCrows = true;
}
#endregion

#region DataMerger
public class DataMerger : MonoBehaviour
{
}
#endregion

#region DemolishBaseData
public class DemolishBaseData : InteractiveBaseData
{
    public District District;
    public float InteractionTimeMultiplier = 1f;
    public int NeededItemToDemolish = 211;

    public DemolishBaseData() { }

    /// <summary>
    /// Multiplier, needed item and District are copied only from a DemolishBaseData model; other
    /// types keep the field defaults.
    /// </summary>
    public DemolishBaseData(InteractiveBaseData modelData) : base(modelData)
    {
        DemolishBaseData demolishData = modelData as DemolishBaseData;
        if (demolishData != null)
        {
            InteractionTimeMultiplier = demolishData.InteractionTimeMultiplier;
            NeededItemToDemolish = demolishData.NeededItemToDemolish;
            District = demolishData.District;
        }
    }

    /// <summary>
    /// Restores the field defaults after the base constructor; District stays at its default.
    /// </summary>
    public DemolishBaseData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
        InteractionTimeMultiplier = 1f;
        NeededItemToDemolish = 211;
    }
}
#endregion

#region DestinationObjectData
public class DestinationObjectData : InteractiveBaseData
{
    public string ObjectName;

    public DestinationObjectData() { }

    /// <summary>
    /// ObjectName is copied only from a DestinationObjectData model and otherwise stays null.
    /// </summary>
    public DestinationObjectData(InteractiveBaseData modelData) : base(modelData)
    {
        var destinationObjectData = modelData as DestinationObjectData;
        if (destinationObjectData != null)
        {
            ObjectName = destinationObjectData.ObjectName;
        }
    }

    public DestinationObjectData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
    }

}
#endregion

#region EnemyBaseData
[Serializable]
public class EnemyBaseData
{
    public EnemyType EnemyType;
    public int Id;
    public SiegeVector3 Position;
    public SiegeVector3 Rotation;
    public int PrefabId;
    public float Health = 100f;
    public List<ChanceWaypoint> PossibleWaypoints = new List<ChanceWaypoint>();
    public int LayerMask = 31;

    /// <summary>
    /// One flag per alert level, all enabled by default. The copy constructor copies into this
    /// five-slot array.
    /// </summary>
    public bool[] AlertLevels = new bool[5] {true, true, true, true, true};

    public EnemyBaseData() { }

	/// <summary>
	/// Starts from an enemy prefab: type and prefab id come from it, and the layer from the one
	/// currently selected in the editor. Position, Rotation and the other fields keep their
	/// defaults.
	/// </summary>
	public EnemyBaseData(EnemyAi enemyPrefab)
	{
        EnemyType = enemyPrefab.EnemyType;
        LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
        PrefabId = enemyPrefab.PrefabId;
    }

    /// <summary>
    /// Health is copied along with the other fields.
    /// </summary>
    public EnemyBaseData(EnemyBaseData modelData)
    {
        EnemyType = modelData.EnemyType;
        Health = modelData.Health;
        // Copies into this object's own array, so the copy does not share flags with the model. A
        // model array longer than five would make Array.Copy throw.
        Array.Copy(modelData.AlertLevels, AlertLevels, modelData.AlertLevels.Length);
        // New list holding the same ChanceWaypoint objects as the model.
        PossibleWaypoints = new List<ChanceWaypoint>(modelData.PossibleWaypoints);
        Id = modelData.Id;
        LayerMask = modelData.LayerMask;
        Position = modelData.Position;
        Rotation = modelData.Rotation;
        PrefabId = modelData.PrefabId;
    }
}
#endregion

#region EnemiesModule
[Serializable]
[XmlInclude(typeof(RandomValueChance))]
public class EnemiesModule
{
	public EnemiesModule() { }

    /// <summary>
    /// Each entry is copied through its type's copy constructor into new lists. All three model
    /// lists must be non-null.
    /// </summary>
    public EnemiesModule(EnemiesModule modelData)
    {
        EnemiesData = new List<EnemyBaseData>();
        WaypointsData = new List<WaypointBaseData>();
        SearchPointsData = new List<SearchPointData>();

        for (int i = 0; i < modelData.EnemiesData.Count; i++)
        {
            EnemiesData.Add(new EnemyBaseData(modelData.EnemiesData[i]));
        }

        for (int i = 0; i < modelData.WaypointsData.Count; i++)
        {
            WaypointsData.Add(new WaypointBaseData(modelData.WaypointsData[i]));
        }
        
        for (int i = 0; i < modelData.SearchPointsData.Count; i++)
        {
            SearchPointsData.Add(new SearchPointData(modelData.SearchPointsData[i]));
        }
    }

    public List<EnemyBaseData> EnemiesData;

    public List<WaypointBaseData> WaypointsData;

    public List<SearchPointData> SearchPointsData;
}
#endregion

#region EnviBaseData
[Serializable]
public class EnviBaseData
{
    public string ModelPath;
    public SiegeVector3 Position;
    public SiegeQuaternion Rotation;
    public SiegeVector3 Scale;
    public int TriggeredFromNode = -1;
    public List<NavCubeData> NavCubes = new List<NavCubeData>();

    public EnviBaseData() { }

    /// <summary>
    /// Captures a scene object. Its name becomes ModelPath, world position and rotation are stored,
    /// scale is combined over its parents, and children on the Navcube layer become nav cubes.
    /// </summary>
    public EnviBaseData(GameObject go) 
    {
        ModelPath = go.name;
        Position = go.transform.position.ToSiegeVector3();
        Rotation = go.transform.rotation.ToSiegeQuatenion();
        Scale = GetProperScale(go);
        NavCubes = GetNavCubesData(go);
    }

    /// <summary>
    /// Copies path and transform only; TriggeredFromNode and NavCubes keep their defaults of -1 and
    /// an empty list.
    /// </summary>
    public EnviBaseData(EnviBaseData modelData)
    {
        ModelPath = modelData.ModelPath;
        Position = modelData.Position;
        Rotation = modelData.Rotation;
        Scale = modelData.Scale;
    }

    /// <summary>
    /// Drops a leading "prefab_" and turns underscores into spaces: "prefab_old_wall" gives "old
    /// wall" and "big_rock" gives "big rock". The prefix is removed only when text follows it, so a
    /// path of exactly "prefab_" comes back as "prefab ". ModelPath must not be null.
    /// </summary>
    public string GetNameToDisplay()
    {
        int prefixLength = 7;
        if (ModelPath.Length > prefixLength)
        {
            string prefix = ModelPath.Substring(0, prefixLength);
            if (prefix.Equals("prefab_"))
            {
                return ModelPath.Substring(prefixLength, ModelPath.Length - prefixLength).Replace('_', ' ');
            }
        }
        return ModelPath.Replace('_', ' '); ;
    }

    /// <summary>
    /// Multiplies the local scale component-wise by each ancestor's local scale up to the root. For
    /// example, a child at (2, 1, 1) under a parent at (0.5, 3, 1) gives (1, 3, 1). Rotations are
    /// not taken into account.
    /// </summary>
    private SiegeVector3 GetProperScale(GameObject go)
    {
        Vector3 scale = go.transform.localScale;
        for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
        {
            Vector3 parentScale = parent.localScale;
            scale = new Vector3(scale.x * parentScale.x, scale.y * parentScale.y, scale.z * parentScale.z);
        }
        return scale.ToSiegeVector3();
    }


    /// <summary>
    /// Builds one NavCubeData for each qualifying object in the list returned by
    /// SiegeModSaver.GetAllChilds.
    /// </summary>
    private List<NavCubeData> GetNavCubesData(GameObject parentGo)
    {
        List<NavCubeData> navCubesData = new List<NavCubeData>();
        var childs = SiegeModSaver.GetAllChilds(parentGo.transform);
        for (int i = 0; i < childs.Count; i++)
        {
            GameObject childGo = childs[i].gameObject;
            // Only children on the Navcube layer become nav cubes.
            if (childGo.layer == Layers.Navcube)
            {
                navCubesData.Add(new NavCubeData(childGo));
            }
        }
        return navCubesData;
    }
}
#endregion

#region HangmanData
[Serializable]
public class HangmanData : InteractiveBaseData
{
    public HangmanData() { }

    /// <summary>
    /// Spawn days and District are copied only from a HangmanData model; other types keep the
    /// defaults of 5 and 10.
    /// </summary>
    public HangmanData(InteractiveBaseData modelData) : base(modelData)
    {
        HangmanData hangmanData = modelData as HangmanData;
        if (hangmanData != null)
        {
            MinSpawnDay = hangmanData.MinSpawnDay;
            MaxSpawnDay = hangmanData.MaxSpawnDay;
            District = hangmanData.District;
        }
    }

    public HangmanData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {
    }

    /// <summary>
    /// Excluded from XML, so it is not written with the mod data and reads back as 0.
    /// </summary>
    [XmlIgnore]
    public int DayForSpawnCorpse { get; set; }

    /// <summary>
    /// Hands this object itself to the save row in place of the base implementation.
    /// </summary>
    public override void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }

    public District District;
    public int MinSpawnDay = 5;
    public int MaxSpawnDay = 10;
}
#endregion
