/*
 * Snapshots a Building into a save row and writes or reads that row as binary. The snapshot covers
 * the building's interactive base data, the interactive objects on it, an attached template object
 * and its map-mark state. SetInitData walks the building's interactive objects and wraps each
 * recognised kind in its own row class. Serialize_v5_0 then prefixes each nested row with a
 * BuildingType tag, so Deserialize_v5_0 can pick the matching row constructor. Each optional part
 * is written as a bool presence flag, followed by the nested row only when the flag is true. The
 * v5_0 pair is registered once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class BuildingObjectSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Leaves every property at its default, with InteractiveObjects null, until SetData or
    /// SetInitData runs.
    /// </summary>
    public BuildingObjectSaveGameRow()
    {
    }
    public BuildingObjectSaveGameRow(Building building)
    {
        SetInitData(building);
    }

    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>
        , Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    public int Id { get; private set; }
    public bool AreButtonsHiddenByNode { get; private set; }
    public bool IsModelHiddenByNode { get; private set; }
    /// <summary>
    /// Presence flags for the optional nested rows; Serialize_v5_0 writes them so the reader knows
    /// whether a nested record follows.
    /// </summary>
    private bool IsInteractiveBaseDataNotNull { get { return InteractiveBaseData != null; } }
    public InteractiveBaseDataSaveGameRow InteractiveBaseData { get; private set; }
    public List<SaveGameRow> InteractiveObjects { get; private set; }
    private bool IsTemplateObjectNotNull { get { return TemplateObject != null; } }
    public TemplateObjectSaveGameRow TemplateObject { get; private set; }
    public bool IsMapMarkActive { get; private set; }
    public int CurrentMapMarkIndex { get; private set; }

    public void SetInitData(Building building)
    {
        Id = building.BuildingId;
        AreButtonsHiddenByNode = building.AreButtonHiddenByNode;
        IsModelHiddenByNode = building.IsModelHiddenByNode;

        // InteractiveBaseData is set in both branches, so after SetInitData it is never null. When
        // the building has no InteractiveData, an empty row is created and filled by
        // SetDataForBuiltBuilding instead.
        if (building.InteractiveData != null)
            InteractiveBaseData = new InteractiveBaseDataSaveGameRow(building.InteractiveData);
        else
        {
            InteractiveBaseData = new InteractiveBaseDataSaveGameRow();
            InteractiveBaseData.SetDataForBuiltBuilding(building);
        }

        // The list is rebuilt on every call, so calling SetInitData twice does not accumulate
        // entries.
        InteractiveObjects = new List<SaveGameRow>();
        foreach (InteractiveObjectBase obj in building.InteractiveObjects)
        {
            // Each type test is a separate if rather than an else-if, so an object is wrapped once
            // for every test it passes. Objects of none of these ten kinds are left out of the
            // save.
            CraftingObject craftingobj;
            if ((craftingobj = obj as CraftingObject) != null)
                InteractiveObjects.Add(new CraftingObjectSaveGameRow(craftingobj));
            AnimalBuildingObject animalobj;
            if ((animalobj = obj as AnimalBuildingObject) != null)
                InteractiveObjects.Add(new AnimalBuildingObjectSaveGameRow(animalobj));
            PassiveCraftingObject pcraftingobj;
            if ((pcraftingobj = obj as PassiveCraftingObject) != null)
                InteractiveObjects.Add(new PassiveCraftingObjectSaveGameRow(pcraftingobj));
            DormitoryObject dormitoryObj;
            if ((dormitoryObj = obj as DormitoryObject) != null)
                InteractiveObjects.Add(new DormitoryObjectSaveGameRow(dormitoryObj));
            RummageObject rummageObj;
            if ((rummageObj = obj as RummageObject) != null)
                InteractiveObjects.Add(new RummageObjectSaveGameRow(rummageObj));
            RepairObject repairObj;
            if ((repairObj = obj as RepairObject) != null)
                InteractiveObjects.Add(new RepairComponentDataSaveGameRow(repairObj));
            RatTrapObject ratTrapObj;
            if ((ratTrapObj = obj as RatTrapObject) != null)
                InteractiveObjects.Add(new RatTrapComponentDataSaveGameRow(ratTrapObj));
            TrebuchetObject trebuchetObj;
            if ((trebuchetObj = obj as TrebuchetObject) != null)
                InteractiveObjects.Add(new TrebuchetObjectSaveGameRow(trebuchetObj));
            WaterObject waterObj;
            if ((waterObj = obj as WaterObject) != null)
                InteractiveObjects.Add(new WaterObjectSaveGameRow(waterObj));
            DismantleObject dismantleObj;
            if ((dismantleObj = obj as DismantleObject) != null)
                InteractiveObjects.Add(new DismantleObjectSaveGameRow(dismantleObj));
        }

        // Stays null when the building has no attached template object, and Serialize_v5_0 records
        // that as a false flag.
        if (building.AttachedTemplateObject != null)
            TemplateObject = new TemplateObjectSaveGameRow(building.AttachedTemplateObject);

        IsMapMarkActive = building.GetIsMapMarkActive;
        CurrentMapMarkIndex = building.CurrentMapMarkIndex;
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as Building);
    }
    /// <summary>
    /// Writes, in order: Id, the two visibility bools, the base-data flag and row, the object
    /// count, a BuildingType tag plus nested row per object, the template flag and row, the
    /// map-mark flag, and the map-mark index. Deserialize_v5_0 reads the same sequence. Nested rows
    /// are written with FormatterVersion.v14_0, while this writer itself is registered as v5_0.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        BuildingObjectSaveGameRow bosgr = row as BuildingObjectSaveGameRow;
        writer.Write(bosgr.Id);
        writer.Write(bosgr.AreButtonsHiddenByNode);
        writer.Write(bosgr.IsModelHiddenByNode);
        writer.Write(bosgr.IsInteractiveBaseDataNotNull);
        if (bosgr.IsInteractiveBaseDataNotNull)
            bosgr.InteractiveBaseData.Serialize(writer, FormatterVersion.v14_0);
        // The count is written before the entries so the reader knows how many tag-plus-row
        // records to loop over.
        writer.Write(bosgr.InteractiveObjects.Count);
        for (int i = 0; i < bosgr.InteractiveObjects.Count; i++)
        {
            // The tag written here is the only thing that tells Deserialize_v5_0 which row class
            // to construct, so each branch's tag must match the case that reads it.
            if (bosgr.InteractiveObjects[i] is CraftingObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.ActiveCrafting);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is AnimalBuildingObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.AnimalRoom);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is PassiveCraftingObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.PassiveCrafting);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is DormitoryObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.Dormitory);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is RummageObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.Rummage);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is RepairComponentDataSaveGameRow)
            {
                writer.Write((int)BuildingType.Repair);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is RatTrapComponentDataSaveGameRow)
            {
                writer.Write((int)BuildingType.RatTrap);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is TrebuchetObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.Trebuchet);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is WaterObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.Water);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
            else if (bosgr.InteractiveObjects[i] is DismantleObjectSaveGameRow)
            {
                writer.Write((int)BuildingType.Dismantle);
                bosgr.InteractiveObjects[i].Serialize(writer, FormatterVersion.v14_0);
            }
        }
        writer.Write(bosgr.IsTemplateObjectNotNull);
        if (bosgr.IsTemplateObjectNotNull)
            bosgr.TemplateObject.Serialize(writer, FormatterVersion.v14_0);
        writer.Write(bosgr.IsMapMarkActive);
        // An inactive mark stores -1 instead of the real index. For example, a row with
        // IsMapMarkActive false and CurrentMapMarkIndex 3 reloads with index -1.
        writer.Write(bosgr.IsMapMarkActive ? bosgr.CurrentMapMarkIndex : -1);
    }

    /// <summary>
    /// Reads nested rows through each row class's reader constructor, so their layout is decided by
    /// those classes. The order of reads here must match Serialize_v5_0 step for step.
    /// </summary>
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        BuildingObjectSaveGameRow bogrow = row as BuildingObjectSaveGameRow;
        bogrow.Id = reader.ReadInt32();
        bogrow.AreButtonsHiddenByNode = reader.ReadBoolean();
        bogrow.IsModelHiddenByNode = reader.ReadBoolean();
        bool hasInteractivBaseData = reader.ReadBoolean();
        if (hasInteractivBaseData)
            bogrow.InteractiveBaseData = new InteractiveBaseDataSaveGameRow(reader);
        // A new list is created even when the count is 0, so InteractiveObjects is never null
        // after reading.
        bogrow.InteractiveObjects = new List<SaveGameRow>();
        int interactiveDataCount = reader.ReadInt32();
        for (int i = 0; i < interactiveDataCount; i++)
        {
            // The tag comes before its nested row, mirroring the writer's tag-then-row order.
            BuildingType bType = (BuildingType)reader.ReadInt32();
            switch (bType)
            {
                // Expedition and RainCollector tags, like any unknown tag, read nothing more and
                // add no row; Serialize_v5_0 emits neither of them.
                case BuildingType.Expedition:
                    break;
                case BuildingType.RainCollector:
                    break;
                case BuildingType.ActiveCrafting:
                    bogrow.InteractiveObjects.Add(new CraftingObjectSaveGameRow(reader));
                    break;
                case BuildingType.AnimalRoom:
                    bogrow.InteractiveObjects.Add(new AnimalBuildingObjectSaveGameRow(reader));
                    break;
                case BuildingType.PassiveCrafting:
                    bogrow.InteractiveObjects.Add(new PassiveCraftingObjectSaveGameRow(reader));
                    break;
                case BuildingType.Dormitory:
                    bogrow.InteractiveObjects.Add(new DormitoryObjectSaveGameRow(reader));
                    break;
                case BuildingType.Rummage:
                    bogrow.InteractiveObjects.Add(new RummageObjectSaveGameRow(reader));
                    break;
                case BuildingType.Repair:
                    bogrow.InteractiveObjects.Add(new RepairComponentDataSaveGameRow(reader));
                    break;
                case BuildingType.RatTrap:
                    bogrow.InteractiveObjects.Add(new RatTrapComponentDataSaveGameRow(reader));
                    break;
                case BuildingType.Trebuchet:
                    bogrow.InteractiveObjects.Add(new TrebuchetObjectSaveGameRow(reader));
                    break;
                case BuildingType.Water:
                    bogrow.InteractiveObjects.Add(new WaterObjectSaveGameRow(reader));
                    break;
                case BuildingType.Dismantle:
                    bogrow.InteractiveObjects.Add(new DismantleObjectSaveGameRow(reader));
                    break;
                default:
                    break;
            }
        }
        // The flag variable is reused here: this second bool is the template-object presence flag,
        // not the base-data flag.
        hasInteractivBaseData = reader.ReadBoolean();
        if (hasInteractivBaseData)
            bogrow.TemplateObject = new TemplateObjectSaveGameRow(reader);
        bogrow.IsMapMarkActive = reader.ReadBoolean();
        // An inactive mark comes back as -1, as Serialize_v5_0 wrote it.
        bogrow.CurrentMapMarkIndex = reader.ReadInt32();
    }

    /// <summary>
    /// Registers the single v5_0 entry; Pair holds the reader first and the writer second.
    /// </summary>
    static BuildingObjectSaveGameRow()
    {
        _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>,
            Action<BinaryWriter, SaveGameRow>>>
        {
            {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>
                (Deserialize_v5_0,Serialize_v5_0)}
        };
    }
}
