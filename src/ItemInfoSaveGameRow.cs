/*
 * Saves an item entry of id, amount and loot pack index as a row, filled from an ItemInfo or read
 * from a binary stream. The single version 5.0 format is three Int32 values, 12 bytes per row.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class ItemInfoSaveGameRow : SaveGameRow {
	#region Static

	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;
	static ItemInfoSaveGameRow () {
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> () {
			{ FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>> (Deserialize_v5_0, Serialize_v5_0) }
		};
	}

	#endregion

	#region Cosntructors
	/// <summary>
	/// Copies the fields at once through SetInitData.
	/// </summary>
	public ItemInfoSaveGameRow (ItemInfo itemInfo) : base () {
		SetInitData (itemInfo);
	}

	public ItemInfoSaveGameRow (BinaryReader reader) : base () {
		Deserialize (reader);
	}

	#endregion
	#region Field Accessors
	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter {
		get {
			return _binaryFormatters;
		}
	}

	public int Id{ get; private set; }

	public int Amount{ get; private set; }

	public int LootpackIndex{ get; private set; }

	#endregion

	/// <summary>
	/// param[0] must be an ItemInfo: with the as cast anything else arrives as null, and
	/// SetInitData then throws on the first property access.
	/// </summary>
	public override void SetData (params object[] param) {
		SetInitData (param [0] as ItemInfo);
	}

	public void SetInitData (ItemInfo itemInfo) {
		Id = itemInfo.Id;
		Amount = itemInfo.Amount;
		LootpackIndex = itemInfo.LootpackIndex;
	}
	#region Binary Formatter Region

	// Version 5.0
	public static void Serialize_v5_0 (BinaryWriter writer, SaveGameRow row) {
		ItemInfoSaveGameRow _row = row as ItemInfoSaveGameRow;

		// Order Id, Amount, LootpackIndex is the format and must match Deserialize_v5_0.
		writer.Write (_row.Id);
		writer.Write (_row.Amount);
		writer.Write (_row.LootpackIndex);
	}

	public static void Deserialize_v5_0 (BinaryReader reader, SaveGameRow row) {
		ItemInfoSaveGameRow _row = row as ItemInfoSaveGameRow;

		// Reads back the three values in the order they were written.
		_row.Id = reader.ReadInt32 ();
		_row.Amount = reader.ReadInt32 ();
		_row.LootpackIndex = reader.ReadInt32 ();
	}
	#endregion

}
