/*
 * Saves an inventory as a row: its slot count, its container type and a flat array of item
 * records, copied from a live Inventory or read from a binary stream. Serialization writes the
 * array length followed by one fixed group of fields per item, and the reader rebuilds the array
 * from that length.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class InventorySaveGameRow : SaveGameRow {
	#region Static
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;
	static InventorySaveGameRow () {
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> () {
			{ FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>> (Deserialize_v5_0, Serialize_v5_0) }
		};
	}
	#endregion

	#region Constructors

	/// <summary>
	/// Leaves Items null until SetData or the deserializer fills it.
	/// </summary>
	public InventorySaveGameRow () {}

	public InventorySaveGameRow (Inventory inventory) : base () {
		SetInitData (inventory);
	}

	public InventorySaveGameRow (BinaryReader reader) : base () {
		Deserialize (reader);
	}
	#endregion
	#region Set Data

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter {
		get {
			return _binaryFormatters;
		}
	}

	public int SlotsCount { get; set; }

	/// <summary>
	/// Container type, stored in the stream as its Int32 value.
	/// </summary>
	public ItemContainer InventoryType {get; private set;}

	public SaveGameItem[] Items{ get; private set; }

	public void SetInitData (Inventory inventoryData) {
		SlotsCount = inventoryData.Slots;

		InventoryType = inventoryData.ItemPlace;

		int count = inventoryData.Items.Count;
		// The array has one entry per inventory entry, null ones included, so indexes match the
		// source list.
		Items = new SaveGameItem[count];
		Item item;
		for (int i = 0; i < count; i++) {
			item = inventoryData.Items[i];

			if (item == null) {
				// A null inventory entry leaves its array element at its default value, and that
				// element is still written out.
				continue;
			}

			Items [i].Id = item.Id;
			Items [i].Amount = item.Amount;
			Items [i].Slot = item.Slot;
			Items [i].RotTime = item.RotTime;
		}
	}

	public override void SetData (params object[] param) {
		SetInitData (param [0] as Inventory);
	}

	#endregion

	#region Binary Formatter Part
	// Version 5.0
	public static void Serialize_v5_0 (BinaryWriter writer, SaveGameRow row) {
		InventorySaveGameRow _row = row as InventorySaveGameRow;

		writer.Write (_row.SlotsCount);

		// The enum is written as Int32 and cast back from Int32 when read.
		writer.Write ((int)_row.InventoryType);

		int count = _row.Items.Length;
		// Count prefix: for 2 items the stream holds 2 and then two groups of id, amount, slot and
		// rot time.
		writer.Write (count);
		SaveGameItem item;
		for (int i = 0; i < count; i++) {
			item = _row.Items [i];

			writer.Write (item.Id);
			writer.Write (item.Amount);
			writer.Write (item.Slot);
			writer.Write (item.RotTime);
		}
	}

	public static void Deserialize_v5_0 (BinaryReader reader, SaveGameRow row) {
		InventorySaveGameRow _row = row as InventorySaveGameRow;

		_row.SlotsCount = reader.ReadInt32 ();

		_row.InventoryType = (ItemContainer)reader.ReadInt32 ();

		// The stored count sizes the array; a count of 0 gives an empty array and the loop does
		// not run.
		_row.Items = new SaveGameItem[reader.ReadInt32()];
		int id, amount, slot;
		float rot;
		for (int i = 0; i < _row.Items.Length; i++) {
			// Reads three Int32 values and a Single per item, in the writer's order.
			id = reader.ReadInt32 ();
			amount = reader.ReadInt32 ();
			slot = reader.ReadInt32 ();
			rot = reader.ReadSingle ();

			SaveGameItem item = new SaveGameItem () {
				Id = id,
				Amount = amount,
				Slot = slot,
				RotTime = rot
			};

			_row.Items [i] = item;
		}
	}
	#endregion
}
