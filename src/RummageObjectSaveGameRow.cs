/*
 * Captures a rummage object's progress and inventory as a save row, and reads or writes them in
 * binary through the base class's versioned formatter table. One constructor snapshots a live
 * object through SetInitData. The other fills the row from a stream through the inherited
 * Deserialize, which dispatches to Deserialize_v5_0.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class RummageObjectSaveGameRow : SaveGameRow
{
	public RummageObjectSaveGameRow(RummageObject rummageObject)
	{
		SetInitData(rummageObject);
	}

	public RummageObjectSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	/// <summary>
	/// write changes of data structure here
	/// please record all changes here
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>,
		Action<BinaryWriter, SaveGameRow>>>
		{
			{
				// Only one layout is registered, so the base Serialize falls back to v5_0 for any
				// requested version at or above it.
				FormatterVersion.v5_0,
				new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0,
					Serialize_v5_0)
			}
		};

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
		BinaryFormatter
		=> _binaryFormatters;

	private static Action<BinaryReader, SaveGameRow> bre;
	private static Action<BinaryWriter, SaveGameRow> brf;
	public float Progress { get; private set; }
	public InventorySaveGameRow Inventory { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as RummageObject);
	}

	public void SetInitData(RummageObject rummageObject)
	{
		Progress = rummageObject.Progress;
		Inventory = new InventorySaveGameRow(rummageObject.GetInventory);
	}


	#region Binary Formatter

	/// <summary>
	/// Writes Progress as a four-byte float, then the inventory row through its own Serialize using
	/// its v14_0 layout. Deserialize_v5_0 reads them back in the same order, so the two methods
	/// must change together.
	/// </summary>
	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as RummageObjectSaveGameRow;
		writer.Write(r.Progress);
		r.Inventory.Serialize(writer, FormatterVersion.v14_0);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as RummageObjectSaveGameRow;
		r.Progress = reader.ReadSingle();
		r.Inventory = new InventorySaveGameRow(reader);
	}

	#endregion
}
