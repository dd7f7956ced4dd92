/*
 * Saves a BastionItemPackInGame as a row holding its name tag, its pick-best flag and one
 * BastionItemInGameSaveGameRow per item. Rows come either from a live pack through SetInitData or
 * from a stream through the base Deserialize, with only a v5_0 reader and writer registered. The
 * item rows are written back to back after a count, each in its own layout.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class BastionItemPackInGameSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public string NameTag { get; private set; }

    public bool PickBestFromPack { get; private set; }

    public BastionItemInGameSaveGameRow[] BastionItems { get; private set; }

    public BastionItemPackInGameSaveGameRow(BastionItemPackInGame bastionItemPackInGame)
    {
        SetInitData(bastionItemPackInGame);
    }

    public BastionItemPackInGameSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get => _binaryFormatters; }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as BastionItemPackInGame);
    }

    private void SetInitData(BastionItemPackInGame itemPack)
    {
        NameTag = itemPack.NameTag;
        PickBestFromPack = itemPack.PickBestFromPack;

        // Items are wrapped in the pack's array order, so index i here matches index i in the
        // pack.
        var length = itemPack.BastionItems.Length;
        BastionItems = new BastionItemInGameSaveGameRow[length];
        for (int i = 0; i < length; i++)
            BastionItems[i] = new BastionItemInGameSaveGameRow(itemPack.BastionItems[i]);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        var returnRow = row as BastionItemPackInGameSaveGameRow;

        // Layout: flag byte, optional length-prefixed NameTag, PickBestFromPack byte, int item
        // count, then the item rows; an unnamed pack with PickBestFromPack true and two items
        // starts with the bytes 0 and 1, then the int 2.
        bool hasNameTag = returnRow.NameTag != null;
        writer.Write(hasNameTag);
        if (hasNameTag)
            writer.Write(returnRow.NameTag);

        writer.Write(returnRow.PickBestFromPack);

        // BastionItems is read without a null check, so it has to be set before writing; an empty
        // pack writes a count of 0 and reads back as an empty array.
        var length = returnRow.BastionItems.Length;
        writer.Write(length);
        for (int i = 0; i < length; i++)
            returnRow.BastionItems[i].Serialize(writer, FormatterVersion.v14_0);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {

        var returnRow = row as BastionItemPackInGameSaveGameRow;
        if (reader.ReadBoolean())
            returnRow.NameTag = reader.ReadString();
        returnRow.PickBestFromPack = reader.ReadBoolean();
        // The count sizes the array, and each element then reads its own bytes from the same
        // reader in sequence.
        var length = reader.ReadInt32();
        returnRow.BastionItems = new BastionItemInGameSaveGameRow[length];
        for (int i = 0; i < length; i++)
            returnRow.BastionItems[i] = new BastionItemInGameSaveGameRow(reader);
    }
}
