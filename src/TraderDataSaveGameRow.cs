/*
 * Turns a trader's static definition into a save row and back. SetInitData copies the id, name and
 * starting text, and wraps each reaction, stack and multiplier in its own row type. The v5_0
 * writer stores these fields in a fixed order and hands each nested row to its own Serialize. The
 * reader follows the same order exactly and builds the nested rows from the same BinaryReader, so
 * the two methods must always change together.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;

#endregion

public sealed class TraderDataSaveGameRow : SaveGameRow
{
	/// <summary>
	/// Shared by all instances and filled once, in the static constructor. It maps a format version
	/// to a pair of reader and writer delegates.
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TraderDataSaveGameRow(TraderData traderData)
	{
		SetInitData(traderData);
	}

	/// <summary>
	/// Builds this row from the current position of a shared stream; TraderSaveGameRow's reader
	/// uses it to consume the definition part.
	/// </summary>
	public TraderDataSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public int Id { get; private set; }
	public string Name { get; private set; }
	public string StartingText { get; private set; }
	public List<TraderReactionDataSaveGameRow> TraderReactions { get; private set; }
	public List<TraderStackSaveGameRow> TraderStacks { get; private set; }
	public List<TraderMultiplierDataSaveGameRow> Multipliers { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TraderData);
	}

	/// <summary>
	/// Each list is new and holds new row objects, so the row shares no list instance with the
	/// data. A null Name or StartingText stays null.
	/// </summary>
	public void SetInitData(TraderData data)
	{
		Id = data.Id;
		Name = data.Name;
		StartingText = data.StartingText;
		TraderReactions = new List<TraderReactionDataSaveGameRow>();
		foreach (TraderReactionData traderReactionData in data.TraderReactions)
		{
			TraderReactions.Add(new TraderReactionDataSaveGameRow(traderReactionData));
		}

		TraderStacks = new List<TraderStackSaveGameRow>();
		foreach (TraderStack traderStack in data.TraderStacks)
		{
			TraderStacks.Add(new TraderStackSaveGameRow(traderStack));
		}

		Multipliers = new List<TraderMultiplierDataSaveGameRow>();
		foreach (TraderMultiplierData multiplier in data.Multipliers)
		{
			Multipliers.Add(new TraderMultiplierDataSaveGameRow(multiplier));
		}
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TraderDataSaveGameRow;
		writer.Write(r.Id);
		// Each string has a bool flag in front because BinaryWriter cannot write a null string.
		// For example, a null Name is stored as one false byte and no string.
		var hasValue = r.Name != null;
		writer.Write(hasValue);
		if (hasValue)
		{
			writer.Write(r.Name);
		}

		hasValue = r.StartingText != null;
		writer.Write(hasValue);
		if (hasValue)
		{
			writer.Write(r.StartingText);
		}

		// Each list is written as an Int32 count followed by that many nested rows. An empty list
		// writes only the count 0.
		writer.Write(r.TraderReactions.Count);
		foreach (TraderReactionDataSaveGameRow traderReactionDataSaveGameRow in r.TraderReactions)
		{
			traderReactionDataSaveGameRow.Serialize(writer, FormatterVersion.v14_0);
		}

		writer.Write(r.TraderStacks.Count);
		foreach (TraderStackSaveGameRow traderStackSaveGameRow in r.TraderStacks)
		{
			traderStackSaveGameRow.Serialize(writer, FormatterVersion.v14_0);
		}

		writer.Write(r.Multipliers.Count);
		foreach (TraderMultiplierDataSaveGameRow multiplier in r.Multipliers)
		{
			multiplier.Serialize(writer, FormatterVersion.v14_0);
		}
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TraderDataSaveGameRow;
		r.Id = reader.ReadInt32();
		var hasValue = reader.ReadBoolean();
		if (hasValue)
		{
			r.Name = reader.ReadString();
		}

		hasValue = reader.ReadBoolean();
		if (hasValue)
		{
			r.StartingText = reader.ReadString();
		}

		// The lists are rebuilt even when the count is 0, so after loading they are empty rather
		// than null.
		var count = reader.ReadInt32();
		r.TraderReactions = new List<TraderReactionDataSaveGameRow>();
		for (var i = 0; i < count; i++)
		{
			r.TraderReactions.Add(new TraderReactionDataSaveGameRow(reader));
		}

		count = reader.ReadInt32();
		r.TraderStacks = new List<TraderStackSaveGameRow>();
		for (var i = 0; i < count; i++)
		{
			r.TraderStacks.Add(new TraderStackSaveGameRow(reader));
		}

		count = reader.ReadInt32();
		r.Multipliers = new List<TraderMultiplierDataSaveGameRow>();
		for (var i = 0; i < count; i++)
		{
			r.Multipliers.Add(new TraderMultiplierDataSaveGameRow(reader));
		}
	}

	static TraderDataSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		// The Pair holds the deserializer first and the serializer second.
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
