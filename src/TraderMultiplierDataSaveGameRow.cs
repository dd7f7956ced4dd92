/*
 * Saves a trader multiplier: a list of int items plus sell and buy factors, copied from
 * TraderMultiplierData. It is written as a counted int list followed by two floats. For example,
 * Items [3, 7] take 4 + 8 + 4 + 4 = 20 bytes, and the reader consumes them in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TraderMultiplierDataSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TraderMultiplierDataSaveGameRow(TraderMultiplierData traderMultiplierData)
	{
		SetInitData(traderMultiplierData);
	}

	public TraderMultiplierDataSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public List<int> Items { get; private set; }
	public float Sell { get; private set; }
	public float Buy { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TraderMultiplierData);
	}

	public void SetInitData(TraderMultiplierData data)
	{
		// Copies the ints one by one into a new list, so later changes to the source list do not
		// reach the saved row.
		Items = new List<int>();
		foreach (var item in data.Items)
		{
			Items.Add(item);
		}

		Sell = data.Sell;
		Buy = data.Buy;
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TraderMultiplierDataSaveGameRow;
		writer.Write(r.Items.Count);
		foreach (var item in r.Items)
		{
			writer.Write(item);
		}

		writer.Write(r.Sell);
		writer.Write(r.Buy);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TraderMultiplierDataSaveGameRow;
		// The list is created before the count is read, so a count of 0 leaves an empty list
		// rather than null.
		r.Items = new List<int>();
		var count = reader.ReadInt32();
		for (var i = 0; i < count; i++)
		{
			r.Items.Add(reader.ReadInt32());
		}

		r.Sell = reader.ReadSingle();
		r.Buy = reader.ReadSingle();
	}

	static TraderMultiplierDataSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
