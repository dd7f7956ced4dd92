using System;
using System.Collections.Generic;
using System.IO;

public sealed class TodoRequirementSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Only v5_0 is registered here. Nested rows are written by passing FormatterVersion.v14_0 to
    /// their own Serialize.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>()
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public TodoRequirementSaveGameRow(TodoRequirement todoRequirement)
    {
        SetInitData(todoRequirement);
    }

    /// <summary>
    /// Fills the row from the stream. Properties that sit behind a false presence flag are left
    /// null.
    /// </summary>
    public TodoRequirementSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter => _binaryFormatters;

    public TodoRequirementType TodoRequirementType { get; private set; }

    public BastionConsequenceCategory BastionConsequenceCategory { get; private set; }

    public List<NodeObjectTriggerDataSaveGameRow> NodeTriggersData { get; private set; }

    public bool FirstTimeEquipped { get; private set; }

    public RequirementInventoryType RequirementInventoryType { get; private set; }

    public RelationshipOfOrder RelationshipOfOrder { get; private set; }

    public List<ItemInfoSaveGameRow> Resources { get; private set; }

    public int Day { get; private set; }

    public int PileId { get; private set; }

    public int ItemId { get; private set; }

    public int BuildingId { get; private set; }

    public int BedsOwned { get; private set; }

    public bool IsTutorial { get; private set; }

    public bool IsCorpse { get; private set; }

    public float BuildingDamagePercent { get; private set; }

    public List<int> OtherTasks { get; private set; }

    public List<CharacterStatusDataSaveGameRow> CharacterStatuses { get; private set; }

    public List<AnimalStatusDataSaveGameRow> AnimalStatuses { get; private set; }

    public List<uint> CharacterIds { get; private set; }

    public BastionRequirementSaveGameRow BastionRequirement { get; private set; }

    public bool Condition { get; private set; }

    public int BattleId { get; private set; }

    public int LossPoints { get; private set; }

    public bool RemoveAfterActivation { get; private set; }

    #region implementations
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as TodoRequirement);
    }

    #endregion

    /// <summary>
    /// IsTutorial is not copied here and keeps its prior value, false on a new row, yet it is still
    /// written to and read from the stream.
    /// </summary>
    public void SetInitData(TodoRequirement todoData)
    {
        TodoRequirementType = todoData.TodoRequirementType;
        BastionConsequenceCategory = todoData.BastionConsequenceCategory;
        // Node triggers, resources and statuses are each wrapped element by element in their own
        // save rows. A null source list makes its foreach throw.
        NodeTriggersData = new List<NodeObjectTriggerDataSaveGameRow>();
        foreach(NodeObjectTriggerData nodeObject in todoData.NodeTriggersData)
        {
            NodeTriggersData.Add(new NodeObjectTriggerDataSaveGameRow(nodeObject));
        }
        RemoveAfterActivation = todoData.RemoveAfterActivation;
        FirstTimeEquipped = todoData.FirstTimeEquipped;
        RequirementInventoryType = todoData.RequirementInventoryType;
        RelationshipOfOrder = todoData.RelationshipOfOrder;
        Resources = new List<ItemInfoSaveGameRow>();
        foreach (ItemInfo item in todoData.Resources)
        {
            Resources.Add(new ItemInfoSaveGameRow(item));
        }
        Day = todoData.Day;
        PileId = todoData.PileId;
        ItemId = todoData.ItemId;
        BuildingId = todoData.BuildingId;
        BedsOwned = todoData.BedsOwned;
        BattleId = todoData.BattleId;
        LossPoints = todoData.LossPoints;
        IsCorpse = todoData.IsCorpse;
        BuildingDamagePercent = todoData.BuildingDamagePercent;
        OtherTasks = new List<int>();
        foreach (int otherID in todoData.OtherTasks)
        {
            OtherTasks.Add(otherID);
        }
        CharacterStatuses = new List<CharacterStatusDataSaveGameRow>();
        foreach (var charStatus in todoData.CharacterStatuses)
        {
            CharacterStatuses.Add(new CharacterStatusDataSaveGameRow(charStatus));
        }
        AnimalStatuses = new List<AnimalStatusDataSaveGameRow>();
        foreach(var animalStatus in todoData.AnimalStatuses)
        {
            AnimalStatuses.Add(new AnimalStatusDataSaveGameRow(animalStatus));
        }
        // The List<uint> constructor copies the ids, so the row owns its list. A null source
        // throws ArgumentNullException.
        CharacterIds = new List<uint>(todoData.CharacterIds);
        // The bastion row is always created here, so after SetInitData the presence flag written
        // for it is true.
        BastionRequirement = new BastionRequirementSaveGameRow();
        BastionRequirement.SetData(todoData.BastionRequirementData);
        Condition = todoData.Condition;
    }

    #region Formatters

    #region Serialize
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var saveGameRow = row as TodoRequirementSaveGameRow;
        // Enums are written as their int values and read back by casting. An int with no named
        // member still casts without error.
        writer.Write((int)saveGameRow.TodoRequirementType);
        writer.Write((int)saveGameRow.BastionConsequenceCategory);
        // Each nested trigger row writes itself directly after this count, and Deserialize_v5_0
        // rebuilds them with the matching reader constructor.
        writer.Write(saveGameRow.NodeTriggersData.Count);
        foreach(NodeObjectTriggerDataSaveGameRow nodeObject in saveGameRow.NodeTriggersData)
        {
            nodeObject.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(saveGameRow.FirstTimeEquipped);
        writer.Write((int)saveGameRow.RequirementInventoryType);
        writer.Write((int)saveGameRow.RelationshipOfOrder);
        writer.Write(saveGameRow.Resources.Count);
        foreach (ItemInfoSaveGameRow item in saveGameRow.Resources)
        {
            item.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(saveGameRow.Day);
        writer.Write(saveGameRow.PileId); 
        writer.Write(saveGameRow.ItemId);
        writer.Write(saveGameRow.BuildingId);
        writer.Write(saveGameRow.BedsOwned);
        writer.Write(saveGameRow.IsTutorial);
        writer.Write(saveGameRow.IsCorpse);
        writer.Write(saveGameRow.BuildingDamagePercent);
        // The count is followed by the plain int ids. For OtherTasks [5, 9] the ints written are
        // 2, 5, 9.
        writer.Write(saveGameRow.OtherTasks.Count);
        foreach(int badgeID in saveGameRow.OtherTasks)
        {
            writer.Write(badgeID);
        }
        writer.Write(saveGameRow.CharacterStatuses.Count);
        foreach(var charStatus in saveGameRow.CharacterStatuses)
        {
            charStatus.Serialize(writer, FormatterVersion.v14_0);
        }
        writer.Write(saveGameRow.AnimalStatuses.Count);
        foreach(var animalStatus in saveGameRow.AnimalStatuses)
        {
            animalStatus.Serialize(writer, FormatterVersion.v14_0);
        }
        // The flag is true when CharacterIds is present, and only then are the count and the ids
        // written. For ids [10, 11] the output is true, 2, 10, 11; a null list writes only false.
        bool isCountNull = saveGameRow.CharacterIds != null;
        writer.Write(isCountNull);
        if (isCountNull)
        {
            writer.Write(saveGameRow.CharacterIds.Count);
            for (int i = 0; i < saveGameRow.CharacterIds.Count; i++)
            {
                writer.Write(saveGameRow.CharacterIds[i]);
            }
        }
        // BastionRequirement follows the same flag pattern. With a false flag nothing else is
        // written for it.
        bool isCountNotNull = saveGameRow.BastionRequirement != null;
        writer.Write(isCountNotNull);
        if (isCountNotNull)
        {
            saveGameRow.BastionRequirement.Serialize(writer, FormatterVersion.v14_0);
        }
        // These last four fields come after the optional blocks, in an order that differs from
        // SetInitData. Deserialize_v5_0 must read them in this order.
        writer.Write(saveGameRow.Condition);
        writer.Write(saveGameRow.BattleId);
        writer.Write(saveGameRow.LossPoints);
        writer.Write(saveGameRow.RemoveAfterActivation);
    }

    #endregion

    #region Deserialize

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        var saveGameRow = row as TodoRequirementSaveGameRow;
        // Mirrors Serialize_v5_0 field for field. Each list is created before its count is read,
        // so a count of 0 gives an empty list rather than null.
        saveGameRow.TodoRequirementType = (TodoRequirementType)reader.ReadInt32();
        saveGameRow.BastionConsequenceCategory = (BastionConsequenceCategory)reader.ReadInt32();
        saveGameRow.NodeTriggersData = new List<NodeObjectTriggerDataSaveGameRow>();
        int nodesCount = reader.ReadInt32();
        for (int i =0; i< nodesCount; i++)
        {
            saveGameRow.NodeTriggersData.Add(new NodeObjectTriggerDataSaveGameRow(reader));
        }
        saveGameRow.FirstTimeEquipped = reader.ReadBoolean();
        saveGameRow.RequirementInventoryType = (RequirementInventoryType)reader.ReadInt32();
        saveGameRow.RelationshipOfOrder = (RelationshipOfOrder)reader.ReadInt32();
        saveGameRow.Resources = new List<ItemInfoSaveGameRow>();
        // The same count variable is reused for every list section that follows.
        nodesCount = reader.ReadInt32();
        for (int i = 0; i < nodesCount; i++)
        {
            saveGameRow.Resources.Add(new ItemInfoSaveGameRow(reader));
        }
        
        saveGameRow.Day = reader.ReadInt32();
        saveGameRow.PileId = reader.ReadInt32();
        saveGameRow.ItemId = reader.ReadInt32();
        saveGameRow.BuildingId = reader.ReadInt32();
        saveGameRow.BedsOwned = reader.ReadInt32();
        saveGameRow.IsTutorial = reader.ReadBoolean();
        saveGameRow.IsCorpse = reader.ReadBoolean();
        saveGameRow.BuildingDamagePercent = reader.ReadSingle();
        saveGameRow.OtherTasks = new List<int>();
        nodesCount = reader.ReadInt32();
        for (int i = 0; i < nodesCount; i++)
        {
            saveGameRow.OtherTasks.Add(reader.ReadInt32());
        }

        saveGameRow.CharacterStatuses = new List<CharacterStatusDataSaveGameRow>();
        nodesCount = reader.ReadInt32();
        for (int i = 0; i < nodesCount; i++)
        {
            saveGameRow.CharacterStatuses.Add(new CharacterStatusDataSaveGameRow(reader));
        }

        saveGameRow.AnimalStatuses = new List<AnimalStatusDataSaveGameRow>();
        nodesCount = reader.ReadInt32();
        for (int i = 0; i < nodesCount; i++)
        {
            saveGameRow.AnimalStatuses.Add(new AnimalStatusDataSaveGameRow(reader));
        }

        // With a false flag CharacterIds is left unset, which is null on a fresh row, unlike the
        // other lists that are always created.
        bool isCountNotNull = reader.ReadBoolean();
        if (isCountNotNull)
        {
            int count = reader.ReadInt32();
            saveGameRow.CharacterIds = new List<uint>();
            for (int i = 0; i < count; i++)
            {
                saveGameRow.CharacterIds.Add(reader.ReadUInt32());
            }
        }
        // With a false flag BastionRequirement stays null, matching a row that had none when it
        // was written.
        bool isDataNotNull = reader.ReadBoolean();
        if (isDataNotNull)
        {
            saveGameRow.BastionRequirement = new BastionRequirementSaveGameRow(reader);
        }
        saveGameRow.Condition = reader.ReadBoolean();
        saveGameRow.BattleId = reader.ReadInt32();
        saveGameRow.LossPoints = reader.ReadInt32();
        // This is the final field of the layout. The next read on the shared reader belongs to
        // whatever follows this row.
        saveGameRow.RemoveAfterActivation = reader.ReadBoolean();
    }

    #endregion
    #endregion
}
