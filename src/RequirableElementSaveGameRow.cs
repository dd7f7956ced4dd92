using System.Collections.Generic;
using System.IO;

public sealed class RequirableElementSaveGameRow: SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public int Id { get; private set; }
    public List<TodoRequirementSaveGameRow> ActivationRequirements { get; private set; }

    public RequirableElementSaveGameRow(RequirableElement requirableElement)
    {
        SetInitData(requirableElement);
    }

    public RequirableElementSaveGameRow(BinaryReader reader) 
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as RequirableElement);
    }

    /// <summary>
    /// Always builds a new list, so an element with no requirements yields an empty list rather
    /// than null.
    /// </summary>
    public void SetInitData(RequirableElement element)
    {
        Id = element.Id;

        ActivationRequirements = new List<TodoRequirementSaveGameRow>();
        foreach (TodoRequirement todoRequirement in element.ActivationRequirements)
        {
            ActivationRequirements.Add(new TodoRequirementSaveGameRow(todoRequirement));
        }        
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        RequirableElementSaveGameRow requirableElementSaveGameRow = (RequirableElementSaveGameRow)row;

        writer.Write(requirableElementSaveGameRow.Id);
        // The count precedes the items so the reader knows how many nested records to consume. For
        // example, Id 7 with two requirements writes 7, 2 and then two item records.
        writer.Write(requirableElementSaveGameRow.ActivationRequirements.Count);
        foreach (TodoRequirementSaveGameRow item in requirableElementSaveGameRow.ActivationRequirements)
        {
            item.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        RequirableElementSaveGameRow requirableElementSaveGameRow = (RequirableElementSaveGameRow)row;

        requirableElementSaveGameRow.Id = reader.ReadInt32();
        // The count is read before the list is created, so zero produces an empty list. Each
        // nested row reads its own full record.
        int count = reader.ReadInt32();
        requirableElementSaveGameRow.ActivationRequirements = new List<TodoRequirementSaveGameRow>();
        for (int i = 0; i < count; i++)
        {
            requirableElementSaveGameRow.ActivationRequirements.Add(new TodoRequirementSaveGameRow(reader));
        }
    }

    /// <summary>
    /// Only v5_0 is registered, so this table has a single entry.
    /// </summary>
    static RequirableElementSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));

        _binaryFormatters = dict;
    }

}
