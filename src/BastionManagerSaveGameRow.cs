/*
 * Holds the saved state of the bastion: the data history and current data, battle results with
 * each day's notifications, the bastion box's sending state and inventories, view lock flags,
 * trebuchet state and the used battle summary descriptions. A row starts from GetInitRow for a new
 * game, from SetData reading the live BastionManager and related objects, or from a stream. Three
 * layouts are registered, and each extends the previous one. v7_0 writes or reads all of v5_0 and
 * then appends four int lists, and v13_0 does the same with v7_0 and then appends two flags.
 * Members a version does not carry keep their defaults on reading.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public sealed class BastionManagerSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Each Pair holds the reader first and the writer second; the newer entries call the older
    /// ones, so all three formats share one prefix.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
        { FormatterVersion.v7_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v7_0, Serialize_v7_0) },
        { FormatterVersion.v13_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v13_0, Serialize_v13_0) },
    };

    public bool EnabledScouting { get; private set; }

    public List<BastionDataSaveGameRow> BastionDataGameHistory { get; private set; }

    public List<BastionBattleResultDataSaveGameRow> BastionBattleResultHistory { get; private set; }

    public BastionDataSaveGameRow CurrentData { get; private set; }

    public bool IsBastionUnlocked { get; private set; }

    public bool FlashAtFirstAppearance { get; private set; }

    public bool SendingAvailable { get; private set; }

    public float Progress { get; private set; }

    public InventorySaveGameRow BeforeSendInventory { get; private set; }

    public InventorySaveGameRow Inventory { get; private set; }

    public bool FortificationViewLocked { get; private set; }

    public bool VictuallingViewLocked { get; private set; }

    public bool ArmamentViewLocked { get; private set; }

    public bool CurrentPhaseEndBlocked { get; private set; }

    public bool IsTrebuchetUnlocked { get; private set; }

    public bool IsTrebuchetRepaired { get; private set; }

    public BastionBombardmentType LastBombardmentType { get; private set; }

    public List<int> UsedBigVictoryDescriptions { get; private set; }

    public List<int> UsedSmallVictoryDescriptions { get; private set; }

    public List<int> UsedBigDefeatDescriptions { get; private set; }

    public List<int> UsedSmallDefeatDescriptions { get; private set; }

    /// <summary>
    /// Leaves every member at its default so that GetInitRow and the read path can fill it
    /// afterwards.
    /// </summary>
    public BastionManagerSaveGameRow()
    {
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get => _binaryFormatters; }

    /// <summary>
    /// Builds the starting row for a new game from the current mod data, without needing a
    /// BastionManager instance.
    /// </summary>
    public static BastionManagerSaveGameRow GetInitRow()
    {
        BastionInitData baseInitData = StaticTagFinder.LoadingManager.CurrentModData.BastionData;
        // Each start number is shifted by BastionManager's matching change value before
        // BastionData is built; a base of 100 healthy defenders with a change of -5 starts the
        // data at 95.
        baseInitData.HealthyDefendersStartNumber += BastionManager.SoldiersCountChangeAtStart;
        baseInitData.WoundedDefendersStartNumber += BastionManager.WoundedSoldiersCountChangeAtStart;
        baseInitData.SickDefendersStartNumber += BastionManager.SickSoldiersCountChangeAtStart;
        BastionData bastionData = new BastionData(baseInitData);
        // Victualling is set in a separate call after construction, from the same adjusted init
        // data.
        bastionData.SetVictualling(baseInitData);

        // SendingAvailable, Progress, both inventories, LastBombardmentType and the four
        // used-description lists are not set here and keep false, 0, null, the enum's zero value
        // and null; CurrentPhaseEndBlocked falls back to false when there is no CoreLoop.
        return new BastionManagerSaveGameRow
        {
            EnabledScouting = NightChoicesManager.EnabledScouting,
            BastionDataGameHistory = new List<BastionDataSaveGameRow>(),
            BastionBattleResultHistory = new List<BastionBattleResultDataSaveGameRow>(),
            CurrentData = new BastionDataSaveGameRow(bastionData),

            IsBastionUnlocked = BastionManager.IsBastionUnlocked,
            FlashAtFirstAppearance = true,
            FortificationViewLocked = !BastionManager.FortificationsUnlocked,
            ArmamentViewLocked = !BastionManager.IsArmamentUnlocked,
            VictuallingViewLocked = !BastionManager.VictuallingUnlocked,
            IsTrebuchetUnlocked = false,
            IsTrebuchetRepaired = false,
            CurrentPhaseEndBlocked = StaticTagFinder.CoreLoop != null ? StaticTagFinder.CoreLoop.IsNodeConsequenceEndPhaseBLocked : false,
        };
    }

    /// <summary>
    /// param[0] must be the BastionManager; scouting, unlock flags, the bastion box and the core
    /// loop are read through static accessors.
    /// </summary>
    public override void SetData(params object[] param)
    {
        BastionManager bastionManager = param[0] as BastionManager;
        EnabledScouting = NightChoicesManager.EnabledScouting;
        BastionDataGameHistory = new List<BastionDataSaveGameRow>();
        // Each BastionData becomes its own row in enumeration order, so the saved list keeps the
        // manager's order.
        foreach (BastionData data in bastionManager.BastionDataGameHistory)
        {
            BastionDataGameHistory.Add(new BastionDataSaveGameRow(data));
        }
        CurrentData = new BastionDataSaveGameRow(bastionManager.CurrentData);

        IsBastionUnlocked = BastionManager.IsBastionUnlocked;
        // Reads through UiWindow.UiBastionButton, so the window and its button must exist when
        // saving.
        FlashAtFirstAppearance = bastionManager.UiWindow.UiBastionButton.FlashAtFirstAppearance;

        // Sending state, progress and both inventories come from the BastionBox, not from the
        // BastionManager.
        BastionBox bastionBox = StaticTagFinder.InteractiveObjectManager.BastionBox;
        SendingAvailable = bastionBox.SendingAvailable;
        Progress = bastionBox.Progress;
        BeforeSendInventory = new InventorySaveGameRow(bastionBox.BeforeSendInventory);
        Inventory = new InventorySaveGameRow(bastionBox.Inventory);

        FortificationViewLocked = !BastionManager.FortificationsUnlocked;
        ArmamentViewLocked = !BastionManager.IsArmamentUnlocked;
        VictuallingViewLocked = !BastionManager.VictuallingUnlocked;
        // Unlike GetInitRow, this reads CoreLoop without a null check, so SetData needs a core
        // loop to exist.
        CurrentPhaseEndBlocked = StaticTagFinder.CoreLoop.IsNodeConsequenceEndPhaseBLocked;
        BastionBattleResultHistory = new List<BastionBattleResultDataSaveGameRow>();
        // Each battle result is paired with the notifications stored under its Day.
        foreach (BastionBattleResultData data in bastionManager.BattleSummaryResults)
        {
            // If a day has no notifications, TryGetValue sets the list to null, and that null is what
            // the result row receives.
            var dayNotifications = new List<BastionNotificationData>();
            bastionManager.BastionNotificationsHistory.TryGetValue(data.Day, out dayNotifications);
            BastionBattleResultHistory.Add(new BastionBattleResultDataSaveGameRow(data, dayNotifications));
        }
        IsTrebuchetUnlocked = bastionManager.TrebuchetUnlocked;
        LastBombardmentType = bastionManager.LastBombardmentType;
        IsTrebuchetRepaired = bastionManager.TrebuchetRepaired;

        // Each list is copied into a new List<int>, so later changes to the manager's collections
        // leave the saved row unchanged.
        var usedSummaryDescriptions = bastionManager.GetUsedSummaryDescriptions();
        UsedBigVictoryDescriptions = new List<int>(usedSummaryDescriptions[BastionBattleConsequenceType.BigVictory]);
        UsedSmallVictoryDescriptions = new List<int>(usedSummaryDescriptions[BastionBattleConsequenceType.SmallVictory]);
        UsedBigDefeatDescriptions = new List<int>(usedSummaryDescriptions[BastionBattleConsequenceType.BigLoss]);
        UsedSmallDefeatDescriptions = new List<int>(usedSummaryDescriptions[BastionBattleConsequenceType.SmallLoss]);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        // v5_0 layout: scouting flag, history count and rows, current data row, unlock and flash
        // flags, sending flag, float progress, two inventory rows, fortification and victualling
        // lock flags, battle history count and rows, two trebuchet flags and the bombardment type
        // as an int; ArmamentViewLocked, CurrentPhaseEndBlocked and the description lists are not
        // part of it.
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        writer.Write(returnRow.EnabledScouting);
        writer.Write(returnRow.BastionDataGameHistory.Count);
        foreach (var data in returnRow.BastionDataGameHistory)
        {
            // Nested rows carry no length prefix, so the reader must consume them in exactly this
            // sequence.
            data.Serialize(writer, FormatterVersion.v14_0);
        }
        returnRow.CurrentData.Serialize(writer, FormatterVersion.v14_0);

        writer.Write(returnRow.IsBastionUnlocked);
        writer.Write(returnRow.FlashAtFirstAppearance);
        writer.Write(returnRow.SendingAvailable);
        writer.Write(returnRow.Progress);
        returnRow.BeforeSendInventory.Serialize(writer, FormatterVersion.v14_0);
        returnRow.Inventory.Serialize(writer, FormatterVersion.v14_0);
        writer.Write(returnRow.FortificationViewLocked);
        writer.Write(returnRow.VictuallingViewLocked);
        // A null battle history writes a count of 0, so it reads back as an empty list rather than
        // null.
        int count = returnRow.BastionBattleResultHistory != null ? returnRow.BastionBattleResultHistory.Count : 0;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            returnRow.BastionBattleResultHistory[i].Serialize(writer, FormatterVersion.v14_0);
        writer.Write(returnRow.IsTrebuchetUnlocked);
        writer.Write(returnRow.IsTrebuchetRepaired);
        // The enum is stored as its int value and cast back on reading, so renumbering
        // BastionBombardmentType would change what old saves load as.
        writer.Write((int)returnRow.LastBombardmentType);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        returnRow.EnabledScouting = reader.ReadBoolean();
        int length = reader.ReadInt32();
        // A new list is created even for a count of 0, so BastionDataGameHistory is never null
        // after reading.
        returnRow.BastionDataGameHistory = new List<BastionDataSaveGameRow>();
        for (int i = 0; i < length; i++)
        {
            returnRow.BastionDataGameHistory.Add(new BastionDataSaveGameRow(reader));
        }
        returnRow.CurrentData = new BastionDataSaveGameRow(reader);

        returnRow.IsBastionUnlocked = reader.ReadBoolean();
        returnRow.FlashAtFirstAppearance = reader.ReadBoolean();
        returnRow.SendingAvailable = reader.ReadBoolean();
        returnRow.Progress = reader.ReadSingle();
        returnRow.BeforeSendInventory = new InventorySaveGameRow(reader);
        returnRow.Inventory = new InventorySaveGameRow(reader);
        returnRow.FortificationViewLocked = reader.ReadBoolean();
        returnRow.VictuallingViewLocked = reader.ReadBoolean();
        length = reader.ReadInt32();
        returnRow.BastionBattleResultHistory = new List<BastionBattleResultDataSaveGameRow>();
        for (int i = 0; i < length; i++)
            returnRow.BastionBattleResultHistory.Add(new BastionBattleResultDataSaveGameRow(reader));
        returnRow.IsTrebuchetUnlocked = reader.ReadBoolean();
        returnRow.IsTrebuchetRepaired = reader.ReadBoolean();
        // A save read only as v5_0 ends here; the description lists stay null, and
        // ArmamentViewLocked and CurrentPhaseEndBlocked stay false.
        returnRow.LastBombardmentType = (BastionBombardmentType)reader.ReadInt32();
    }

    public static void Serialize_v7_0(BinaryWriter writer, SaveGameRow row)
    {
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        // Writes the whole v5_0 layout first, so a v7_0 stream begins byte for byte like a v5_0
        // one.
        Serialize_v5_0(writer, row);

        // Each list becomes an int count followed by its ints: [3, 7] writes 2, 3, 7, 12 bytes,
        // and a null list writes a lone 0.
        int count = returnRow.UsedBigVictoryDescriptions != null ? returnRow.UsedBigVictoryDescriptions.Count : 0;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            writer.Write(returnRow.UsedBigVictoryDescriptions[i]);

        count = returnRow.UsedSmallVictoryDescriptions != null ? returnRow.UsedSmallVictoryDescriptions.Count : 0;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            writer.Write(returnRow.UsedSmallVictoryDescriptions[i]);

        count = returnRow.UsedBigDefeatDescriptions != null ? returnRow.UsedBigDefeatDescriptions.Count : 0;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            writer.Write(returnRow.UsedBigDefeatDescriptions[i]);

        count = returnRow.UsedSmallDefeatDescriptions != null ? returnRow.UsedSmallDefeatDescriptions.Count : 0;
        writer.Write(count);
        for (int i = 0; i < count; i++)
            writer.Write(returnRow.UsedSmallDefeatDescriptions[i]);
    }

    public static void Deserialize_v7_0(BinaryReader reader, SaveGameRow row)
    {
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        // Has to consume the complete v5_0 prefix before the four lists can be read.
        Deserialize_v5_0(reader, row);

        // Creating the lists first means a count of 0 leaves an empty list, not null.
        returnRow.UsedBigVictoryDescriptions = new List<int>();
        returnRow.UsedSmallVictoryDescriptions = new List<int>();
        returnRow.UsedBigDefeatDescriptions = new List<int>();
        returnRow.UsedSmallDefeatDescriptions = new List<int>();

        // Lists are read in write order: big victory, small victory, big defeat, small defeat.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            returnRow.UsedBigVictoryDescriptions.Add(reader.ReadInt32());

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            returnRow.UsedSmallVictoryDescriptions.Add(reader.ReadInt32());

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            returnRow.UsedBigDefeatDescriptions.Add(reader.ReadInt32());

        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            returnRow.UsedSmallDefeatDescriptions.Add(reader.ReadInt32());

    }

    public static void Serialize_v13_0(BinaryWriter writer, SaveGameRow row)
    {
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        // The two flags follow the whole v7_0 block; ArmamentViewLocked is written only here,
        // while the other view locks are already in v5_0.
        Serialize_v7_0(writer, row);
        writer.Write(returnRow.ArmamentViewLocked);
        writer.Write(returnRow.CurrentPhaseEndBlocked);
    }

    public static void Deserialize_v13_0(BinaryReader reader, SaveGameRow row)
    {
        BastionManagerSaveGameRow returnRow = row as BastionManagerSaveGameRow;
        // Reads the v7_0 prefix, and through it v5_0, before the two trailing flags, in the same
        // order as Serialize_v13_0.
        Deserialize_v7_0(reader, returnRow);
        returnRow.ArmamentViewLocked = reader.ReadBoolean();
        returnRow.CurrentPhaseEndBlocked = reader.ReadBoolean();
    }
}
