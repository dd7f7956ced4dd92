/*
 * Captures the definition of a BastionItem as a flat save row and writes or reads it in a single
 * v5_0 binary layout. The row is built either from a live item through SetInitData or from a
 * stream through the base Deserialize. It also serves as the nested init data inside
 * BastionItemInGameSaveGameRow. Each field is a fixed-size value except DependencyErrorTag, which
 * follows a presence flag.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class BastionItemSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    /// <summary>
    /// These mirror BastionItem's members under partly different names; SetInitData sets the
    /// mapping, not the names.
    /// </summary>
    public int ItemID { get; private set; }
    public float Value { get; private set; }
    public int StartAmount { get; private set; }
    public float MaxAmount { get; private set; }
    public int BrokenItemId { get; private set; }
    public bool ValueIsItemDependent { get; private set; }
    public bool MaxAmountIsItemDependent { get; private set; }
    public int ItemDependentId { get; private set; }
    public bool MultiplyMaxAmountByDefenders { get; private set; }
    public bool CountWoundedDefenders { get; private set; }
    public bool ModifySoldiersLossValue { get; private set; }
    public string DependencyErrorTag { get; private set; }

    public BastionItemSaveGameRow(BastionItem bastionItem)
    {
        SetInitData(bastionItem);
    }

    public BastionItemSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get => _binaryFormatters; }

    public override void SetData(params object[] param)
    {
        // Only the first argument is read; a value that is not a BastionItem becomes null through
        // as, and SetInitData then throws at its first member access.
        SetInitData(param[0] as BastionItem);
    }

    private void SetInitData(BastionItem item)
    {
        ItemID = item.ItemID;
        Value = item.Value;
        StartAmount = item.StartAmount;
        MaxAmount = item.MaxAmount;
        BrokenItemId = item.BrokenItemId;
        ValueIsItemDependent = item.ValueIsItemDependent;
        MaxAmountIsItemDependent = item.MaxAmountIsItemDependent;
        // The item's DependentItemId is stored under the name ItemDependentId.
        ItemDependentId = item.DependentItemId;
        MultiplyMaxAmountByDefenders = item.MultiplyMaxAmountByDefenders;
        CountWoundedDefenders = item.CountWoundedDefenders;
        // ModifySoldiersLossValue is filled from the item's AddValueToArmour, not from a member of
        // the same name.
        ModifySoldiersLossValue = item.AddValueToArmour;
        DependencyErrorTag = item.DependencyErrorTag;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var returnRow = row as BastionItemSaveGameRow;
        // Fixed part: five 4-byte values (ItemID, Value, StartAmount, MaxAmount, BrokenItemId),
        // two bool bytes, the int ItemDependentId and three bool bytes, 29 bytes before the tag
        // flag. The order differs from BastionItemInGameSaveGameRow, so the two layouts are not
        // interchangeable, and Deserialize_v5_0 must follow this one exactly.
        writer.Write(returnRow.ItemID);
        writer.Write(returnRow.Value);
        writer.Write(returnRow.StartAmount);
        writer.Write(returnRow.MaxAmount);
        writer.Write(returnRow.BrokenItemId);
        writer.Write(returnRow.ValueIsItemDependent);
        writer.Write(returnRow.MaxAmountIsItemDependent);
        writer.Write(returnRow.ItemDependentId);
        writer.Write(returnRow.MultiplyMaxAmountByDefenders);
        writer.Write(returnRow.CountWoundedDefenders);
        writer.Write(returnRow.ModifySoldiersLossValue);

        // A null tag writes only a false byte; otherwise a true byte precedes the length-prefixed
        // string.
        bool hasDependencyErrorTag = returnRow.DependencyErrorTag != null;
        writer.Write(hasDependencyErrorTag);
        if (hasDependencyErrorTag)
            writer.Write(returnRow.DependencyErrorTag);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {

        var returnRow = row as BastionItemSaveGameRow;
        returnRow.ItemID = reader.ReadInt32();
        returnRow.Value = reader.ReadSingle();
        returnRow.StartAmount = reader.ReadInt32();
        returnRow.MaxAmount = reader.ReadSingle();
        returnRow.BrokenItemId = reader.ReadInt32();
        returnRow.ValueIsItemDependent = reader.ReadBoolean();
        returnRow.MaxAmountIsItemDependent = reader.ReadBoolean();
        returnRow.ItemDependentId = reader.ReadInt32();
        returnRow.MultiplyMaxAmountByDefenders = reader.ReadBoolean();
        returnRow.CountWoundedDefenders = reader.ReadBoolean();
        returnRow.ModifySoldiersLossValue = reader.ReadBoolean();
        // A false flag leaves the tag null, as it was at write time.
        if (reader.ReadBoolean())
            returnRow.DependencyErrorTag = reader.ReadString();
    }
}
