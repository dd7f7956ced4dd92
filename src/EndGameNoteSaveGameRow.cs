/*
 * Holds one end-game note (day, text tag, image name, character id) as a save row. SetData copies
 * the note from an EndGameNoteData, and the v5_0 delegates write and read the four fields in one
 * fixed order. GetEndGameNoteData rebuilds a new EndGameNoteData from the stored values.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class EndGameNoteSaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }

    public int Day { get; private set; }
    public string TextTag { get; private set; }
    public string ImageName { get; private set; }
    public int CharacterId { get; private set; }

    /// <summary>
    /// The string fields start as string.Empty because BinaryWriter.Write(string) throws on null,
    /// and CharacterId starts at -1 rather than 0.
    /// </summary>
    public EndGameNoteSaveGameRow()
    {
        Day = 0;
        TextTag = string.Empty;
        ImageName = string.Empty;
        CharacterId = -1;
    }

    public EndGameNoteSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override void SetData(params object[] p)
    {
        // If p[0] is not an EndGameNoteData, i is null and the first property read throws.
        EndGameNoteData i = p[0] as EndGameNoteData;

        Day = i.Day;
        TextTag = i.TextTag;
        ImageName = i.ImageName;
        CharacterId = i.CharacterId;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        EndGameNoteSaveGameRow v = row as EndGameNoteSaveGameRow;

        writer.Write(v.Day);
        writer.Write(v.TextTag);
        writer.Write(v.ImageName);
        writer.Write(v.CharacterId);
    }

    /// <summary>
    /// Field order is int, string, string, int, matching Serialize_v5_0.
    /// </summary>
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        EndGameNoteSaveGameRow v = row as EndGameNoteSaveGameRow;

        v.Day = reader.ReadInt32();
        v.TextTag = reader.ReadString();
        v.ImageName = reader.ReadString();
        v.CharacterId = reader.ReadInt32();
    }

    public EndGameNoteData GetEndGameNoteData()
    {
        // Returns a new object on each call, so changes to it do not touch this row.
        return new EndGameNoteData()
        {
            Day = this.Day,
            TextTag = this.TextTag,
            ImageName = this.ImageName,
            CharacterId = this.CharacterId
        };
    }
}
