/*
 * Saves a trader stack as a list of RandomValueSaveGameRow items, each built from a RandomValue.
 * The v5_0 writer stores an Int32 count and then each item's own serialized bytes. The reader
 * creates that many items from the same stream, so an empty stack is just a count of 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TraderStackSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TraderStackSaveGameRow(TraderStack traderStack)
	{
		SetInitData(traderStack);
	}

	public TraderStackSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public List<RandomValueSaveGameRow> Items { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TraderStack);
	}

	public void SetInitData(TraderStack stack)
	{
		// Builds a new list of new rows on each call, replacing any previous Items.
		Items = new List<RandomValueSaveGameRow>();
		foreach (RandomValue item in stack.Items)
		{
			Items.Add(new RandomValueSaveGameRow(item));
		}
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TraderStackSaveGameRow;
		writer.Write(r.Items.Count);
		foreach (RandomValueSaveGameRow item in r.Items)
		{
			item.Serialize(writer,FormatterVersion.v14_0);
		}
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TraderStackSaveGameRow;
		// Created before the count is read, so even a count of zero leaves Items as an empty list.
		r.Items = new List<RandomValueSaveGameRow>();
		var count = reader.ReadInt32();
		for (var i = 0; i < count; i++)
		{
			r.Items.Add(new RandomValueSaveGameRow(reader));
		}
	}

	static TraderStackSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
