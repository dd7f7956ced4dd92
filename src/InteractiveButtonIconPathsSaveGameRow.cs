/*
 * Saves the four image paths of an interactive button as a row, copied from
 * InteractiveButtonIconPaths or read from a binary stream. Only format version 5.0 exists, and its
 * writer and reader handle the strings in the same fixed order.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class InteractiveButtonIconPathsSaveGameRow : SaveGameRow {
	#region Static

	/// <summary>
	/// Single entry table: Pair.First is the reader and Pair.Second the writer for version 5.0.
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;
	static InteractiveButtonIconPathsSaveGameRow () {
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> () {
			{ FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>> (Deserialize_v5_0, Serialize_v5_0) }
		};
	}

	#endregion

	#region Constructors

	public InteractiveButtonIconPathsSaveGameRow (InteractiveButtonIconPaths iconPaths) : base () {
		SetInitData (iconPaths);
	}

	/// <summary>
	/// Reads the fields through the base Deserialize, which uses the formatter table above.
	/// </summary>
	public InteractiveButtonIconPathsSaveGameRow (BinaryReader reader) : base () {
		Deserialize (reader);
	}

	#endregion
	#region Fields Accessors

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter {
		get {
			return _binaryFormatters;
		}
	}

	public string IconDefaultPath{ get; private set; }

	public string IconHighlightedPath{ get; private set; }

	public string IconPressedPath{ get; private set; }

	public string BackgroundPath{ get; private set; }

	#endregion
	#region Set Data

	/// <summary>
	/// Copies the four paths as they are; null paths are kept, which matters to the serializer
	/// below.
	/// </summary>
	public void SetInitData (InteractiveButtonIconPaths iconPaths) {
		IconDefaultPath = iconPaths.IconDefaultPath;

		IconHighlightedPath = iconPaths.IconHighlightedPath;

		IconPressedPath = iconPaths.IconPressedPath;

		BackgroundPath = iconPaths.BackgroundPath;
	}

	public override void SetData (params object[] param) {
		// param[0] must be an InteractiveButtonIconPaths: with the as cast anything else arrives
		// as null, and SetInitData then throws on the first property access.
		SetInitData (param [0] as InteractiveButtonIconPaths);
	}
	#endregion

	#region Binary Formatter Part
	// Version 5.0
	public static void Serialize_v5_0 (BinaryWriter writer, SaveGameRow row) {
		InteractiveButtonIconPathsSaveGameRow _row = row as InteractiveButtonIconPathsSaveGameRow;

		// BinaryWriter.Write(string) length-prefixes each string and throws ArgumentNullException
		// on null, so every path must be set before saving; the order here must match
		// Deserialize_v5_0.
		writer.Write (_row.IconDefaultPath);
		writer.Write (_row.IconHighlightedPath);
		writer.Write (_row.IconPressedPath);
		writer.Write (_row.BackgroundPath);
	}

	public static void Deserialize_v5_0 (BinaryReader reader, SaveGameRow row) {
		InteractiveButtonIconPathsSaveGameRow _row = row as InteractiveButtonIconPathsSaveGameRow;

		// Reads each length-prefixed string back in the writer's order.
		_row.IconDefaultPath = reader.ReadString ();
		_row.IconHighlightedPath = reader.ReadString ();
		_row.IconPressedPath = reader.ReadString ();
		_row.BackgroundPath = reader.ReadString ();
	}
	#endregion
}
