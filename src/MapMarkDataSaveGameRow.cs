/*
 * Saves a map marker as a row: optional text plus a nested row holding its button icon paths.
 * Version 5.0 writes a flag for the text, the text when present, and then the nested row.
 */
using System;
using System.IO;
using System.Collections.Generic;

public sealed class MapMarkDataSaveGameRow : SaveGameRow {
	#region Static

	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;
	static MapMarkDataSaveGameRow () {
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> () {
			{ FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter,SaveGameRow>> (Deserialize_v5_0, Serialize_v5_0) }
		};
	}

	#endregion
	#region Constructor

	public MapMarkDataSaveGameRow (MapMarkData mapMarkData) : base () {
		SetInitData (mapMarkData);
	}

	public MapMarkDataSaveGameRow (BinaryReader reader) : base () {
		Deserialize (reader);
	}

	#endregion
	#region Field Accessors

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter {
		get {
			return _binaryFormatters;
		}
	}

	public string Text {get;private set;}

	/// <summary>
	/// Nested icon row; public field rather than a property, so callers can replace it directly.
	/// </summary>
	public InteractiveButtonIconPathsSaveGameRow IconPaths;

	#endregion

	public void SetInitData (MapMarkData mapMarkData) {
		Text = mapMarkData.Text;
		// The icon paths are copied into a new nested row, not shared with mapMarkData.
		IconPaths = new InteractiveButtonIconPathsSaveGameRow (mapMarkData.IconPaths);
	}

	public override void SetData (params object[] param) {
		// param[0] must be a MapMarkData: with the as cast anything else arrives as null, and
		// SetInitData then throws on the first property access.
		SetInitData (param [0] as MapMarkData);
	}
	#region Binary Formatter Part

	// Version 5.0
	public static void Serialize_v5_0 (BinaryWriter writer, SaveGameRow row) {
		MapMarkDataSaveGameRow _row = row as MapMarkDataSaveGameRow;

		// BinaryWriter.Write(string) throws on null, so a flag comes first; a null Text is stored
		// as a single false byte and no string follows.
		bool textIsNotNull = _row.Text != null;
		writer.Write (textIsNotNull);
		if (textIsNotNull) {
			writer.Write (_row.Text);
		}

		// The nested row is written through its own formatter and read back below by its reader
		// constructor.
		_row.IconPaths.Serialize (writer, FormatterVersion.v14_0);
	}

	public static void Deserialize_v5_0 (BinaryReader reader, SaveGameRow row) {
		MapMarkDataSaveGameRow _row = row as MapMarkDataSaveGameRow;

		bool textIsNotNull = reader.ReadBoolean ();

		if (textIsNotNull) {
			// When the flag is false, Text keeps its default of null.
			_row.Text = reader.ReadString ();
		}

		_row.IconPaths = new InteractiveButtonIconPathsSaveGameRow (reader);
	}
	#endregion
}
