/*
 * Captures the state of a BastionItemInGame as a flat save row and writes or reads it in one
 * binary layout. A row is filled either from a live item through SetInitData or from a stream
 * through the base Deserialize. The static table exposed by BinaryFormatter pairs the v5_0 reader
 * with the v5_0 writer. Both walk the fields in the same fixed order, use presence flags for the
 * two optional members, and place the nested BastionItemSaveGameRow inline.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class BastionItemInGameSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Only v5_0 is registered; each Pair holds the reader first and the writer second, matching
    /// its type arguments.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public int Id { get; private set; }

    public int Amount { get; private set; }

    public float OnePieceValue { get; private set; }

    public float BaseMaxAmount { get; private set; }

    public int DependentItemId { get; private set; }

    public bool IsMaxAmountDepndentOnItem { get; private set; }

    public bool IsValueDepndentOnItem { get; private set; }

    public bool MultiplyAmountByDefenders { get; private set; }

    public bool CountWoundedDefenders { get; private set; }

    public bool ModifySoldiersLossValue { get; private set; }

    public int BrokenItemId { get; private set; }

    public string DependencyErrorTag { get; private set; }

    /// <summary>
    /// Unlike the other members this setter is public, so the nested data can be replaced or
    /// cleared after construction; the writer handles null here through a presence flag.
    /// </summary>
    public BastionItemSaveGameRow BastionItemInitData { get; set; }

    public BastionItemInGameSaveGameRow(BastionItemInGame bastionItemInGame)
    {
        SetInitData(bastionItemInGame);
    }

    public BastionItemInGameSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get => _binaryFormatters; }

    public override void SetData(params object[] param)
    {
        // Only the first argument is used; a value that is not a BastionItemInGame becomes null
        // through as, and SetInitData then throws on its first member access.
        SetInitData(param[0] as BastionItemInGame);
    }

    private void SetInitData(BastionItemInGame item)
    {
        Id = item.Id;
        Amount = item.Amount;
        OnePieceValue = item.OnePieceValue;
        BaseMaxAmount = item.GetBaseMaxAmount();
        // When there is no dependent item, -1 is stored instead of an id, so -1 means none in the
        // saved data.
        DependentItemId = item.DependentItemRef == null ? -1 : item.DependentItemRef.Id;
        IsMaxAmountDepndentOnItem = item.IsMaxAmountDepndentOnItem;
        IsValueDepndentOnItem = item.IsValueDependentOnItem;
        MultiplyAmountByDefenders = item.MultiplyAmountByDefenders;
        CountWoundedDefenders = item.CountWoundedDefenders;
        ModifySoldiersLossValue = item.ModifySoldiersLossValue;
        BrokenItemId = item.BrokenItemId;
        DependencyErrorTag = item.DependencyErrorTag;
        // The nested row is built from the item's init data, so this row holds its own copy of
        // those values.
        BastionItemInitData = new BastionItemSaveGameRow(item.BastionItemInitData);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var returnRow = row as BastionItemInGameSaveGameRow;
        // Fixed part: the ints Id and Amount, the floats OnePieceValue and BaseMaxAmount, the int
        // DependentItemId, five one-byte bools and the int BrokenItemId, 29 bytes before the first
        // flag; Deserialize_v5_0 must read them in exactly this order.
        writer.Write(returnRow.Id);
        writer.Write(returnRow.Amount);
        writer.Write(returnRow.OnePieceValue);
        writer.Write(returnRow.BaseMaxAmount);
        writer.Write(returnRow.DependentItemId);
        writer.Write(returnRow.IsMaxAmountDepndentOnItem);
        writer.Write(returnRow.IsValueDepndentOnItem);
        writer.Write(returnRow.MultiplyAmountByDefenders);
        writer.Write(returnRow.CountWoundedDefenders);
        writer.Write(returnRow.ModifySoldiersLossValue);
        writer.Write(returnRow.BrokenItemId);
        // A null tag writes only a false byte; otherwise a true byte precedes the length-prefixed
        // string.
        bool isPresent = returnRow.DependencyErrorTag != null;
        writer.Write(isPresent);
        if (isPresent)
            writer.Write(returnRow.DependencyErrorTag);
        isPresent = returnRow.BastionItemInitData != null;
        writer.Write(isPresent);
        if (isPresent)
            returnRow.BastionItemInitData.Serialize(writer, FormatterVersion.v14_0);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {

        var returnRow = row as BastionItemInGameSaveGameRow;
        returnRow.Id = reader.ReadInt32();
        returnRow.Amount = reader.ReadInt32();
        returnRow.OnePieceValue = reader.ReadSingle();
        returnRow.BaseMaxAmount = reader.ReadSingle();
        returnRow.DependentItemId = reader.ReadInt32();
        returnRow.IsMaxAmountDepndentOnItem = reader.ReadBoolean();
        returnRow.IsValueDepndentOnItem = reader.ReadBoolean();
        returnRow.MultiplyAmountByDefenders = reader.ReadBoolean();
        returnRow.CountWoundedDefenders = reader.ReadBoolean();
        returnRow.ModifySoldiersLossValue = reader.ReadBoolean();
        returnRow.BrokenItemId = reader.ReadInt32();
        // When a flag reads false the property is left unassigned and stays null.
        if (reader.ReadBoolean())
            returnRow.DependencyErrorTag = reader.ReadString();
        if (reader.ReadBoolean())
            returnRow.BastionItemInitData = new BastionItemSaveGameRow(reader);
    }
}
