/*
 * Saves a live trader: its unlimited inventory, its definition as a TraderDataSaveGameRow, and the
 * indexes of stacks already used. SetDataBeforeSaving refreshes the inventory and indexes on every
 * call but builds the definition row only once, so a row made from TraderData keeps that
 * definition. The v5_0 format writes the inventory, then the definition, then a counted list of
 * ints. The reader fills an existing row in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TraderSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	/// <summary>
	/// Leaves all properties null until SetData or SetDataBeforeSaving fills them.
	/// </summary>
	public TraderSaveGameRow()
	{
	}

	public TraderSaveGameRow(TraderData traderData)
	{
		TraderData = new TraderDataSaveGameRow(traderData);
		UsedStacksIndexes = new List<int>();
	}

	public TraderSaveGameRow(Trader trader)
	{
		SetDataBeforeSaving(trader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public InventorySaveGameRow UnlimitedInventory { get; private set; }
	public TraderDataSaveGameRow TraderData { get; private set; }
	public List<int> UsedStacksIndexes { get; private set; }

	public override void SetData(params object[] param)
	{
		SetDataBeforeSaving(param[0] as Trader);
	}

	public void SetDataBeforeSaving(Trader trader)
	{
		UnlimitedInventory = new InventorySaveGameRow(trader.UnlimitedInventory.Inventory);
		// An existing TraderData row, such as one set by the TraderData constructor or read from a
		// save, is kept rather than replaced.
		if (TraderData == null)
		{
			TraderData = new TraderDataSaveGameRow(trader.TraderData);
		}

		UsedStacksIndexes = new List<int>();
		foreach (var i in trader.UsedStacksIndexes)
		{
			UsedStacksIndexes.Add(i);
		}
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TraderSaveGameRow;
		(r.UnlimitedInventory).Serialize(writer,FormatterVersion.v14_0);
		(r.TraderData).Serialize(writer,FormatterVersion.v14_0);
		writer.Write(r.UsedStacksIndexes.Count);
		foreach (var i in r.UsedStacksIndexes)
		{
			writer.Write(i);
		}
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TraderSaveGameRow;
		r.UnlimitedInventory = new InventorySaveGameRow(reader);
		r.TraderData = new TraderDataSaveGameRow(reader);
		var i = reader.ReadInt32();
		r.UsedStacksIndexes = new List<int>();
		for (var k = 0; k < i; k++)
		{
			r.UsedStacksIndexes.Add(reader.ReadInt32());
		}
	}

	static TraderSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
