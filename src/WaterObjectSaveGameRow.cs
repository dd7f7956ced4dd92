/*
 * Save row that holds only a water object's inventory, as a nested inventory row, and is built
 * either from a live object or from a binary reader.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class WaterObjectSaveGameRow : SaveGameRow
{
	#region Constructors

	public WaterObjectSaveGameRow(WaterObject waterObject)
	{
		this.SetInitData(waterObject);
	}

	public WaterObjectSaveGameRow(BinaryReader reader)
	{
		this.Deserialize(reader);
	}

	#endregion

	#region Properties

	public override Dictionary<FormatterVersion,
		Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get
		{
			return _binaryFormatters;
		}
	}

	public InventorySaveGameRow Inventory { get; private set; }

	#endregion

	#region Methods

	public void SetInitData(WaterObject waterObject)
	{
		this.Inventory = new InventorySaveGameRow(waterObject.Inventory);
	}

	/// <summary>
	/// param[0] is expected to be the WaterObject, whose inventory is copied into a new row.
	/// </summary>
	public override void SetData(params object[] param)
	{
		this.SetInitData(param[0] as WaterObject);
	}

	#endregion

	#region v5.0

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var item = row as WaterObjectSaveGameRow;
		// The nested inventory is written with its own format version, separate from this row's
		// v5_0 entry.
		item.Inventory.Serialize(writer, FormatterVersion.v14_0);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var item = row as WaterObjectSaveGameRow;
		item.Inventory = new InventorySaveGameRow(reader);
	}

	#endregion

	#region Static Fields

	/// <summary>
	/// Maps each format version to a pair with the reader first and the writer second; v5_0 is the
	/// only entry.
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
		_binaryFormatters = new Dictionary
			<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
			{
				{FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)}
			};

	#endregion
}
