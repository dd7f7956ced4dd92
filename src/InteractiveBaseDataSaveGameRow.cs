/*
 * Stores the saved state of one interactive world object as a row and writes it to, or reads it
 * from, a binary save stream. A row is filled either from live InteractiveBaseData, by SetInitData
 * for the common fields and then SetAdditionalData for type-specific counters, or from a reader
 * through the versioned formatter table. The IsDestroyed flag steers every path: while it is set,
 * SetInitData and SetAdditionalData change nothing, and the serializers drop the whole object
 * block, keeping only the id and the trailing counters. The static helper sets that flag on a
 * stored row found by id.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
public sealed class InteractiveBaseDataSaveGameRow : SaveGameRow {
	#region Static Part
	/// <summary>
	/// Maps each format version to its reader and writer; Pair.First holds the deserializer and
	/// Pair.Second the serializer, the same order used for every entry below.
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;
	static InteractiveBaseDataSaveGameRow () {
		_binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> () {
			{ FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>> (Deserialize_v5_0, Serialize_v5_0) },
			{ FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>> (Deserialize_v9_0, Serialize_v9_0) }
		};
	}

	#endregion

	#region Constructor

	/// <summary>
	/// Leaves ObjectBaseData, TriggerEffects and MapMarks null and IsDestroyed false until SetData
	/// or SetDataForBuiltBuilding fills them.
	/// </summary>
	public InteractiveBaseDataSaveGameRow () {}

	public InteractiveBaseDataSaveGameRow (InteractiveBaseData baseData) : base () {
		// ObjectID is assigned only here and by the deserializer; SetData and SetInitData keep
		// whatever id the row already has.
		ObjectID = baseData.ObjectID;

		// SetInitData must run first: it captures the common data while IsDestroyed is still
		// false, and only afterwards can SetAdditionalData mark an empty vegetable object as
		// destroyed.
		SetInitData (baseData);

		SetAdditionalData (baseData);
	}

	public InteractiveBaseDataSaveGameRow (BinaryReader reader) {
		Deserialize (reader);
	}
	#endregion
	#region Fields Accessors

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter {
		get {
			return _binaryFormatters;
		}
	}

	/// <summary>
	/// Nested row for the object's base data; it is null on destroyed rows read back from a stream,
	/// because the deserializer skips the block that holds it.
	/// </summary>
	public ObjectBaseDataSaveGameRow ObjectBaseData{ get; private set; }

	public int ObjectID{ get; private set; }

	public int LayerMask{ get; private set; }

	/// <summary>
	/// The only flag with a public setter, so callers such as MarkSmallInteractiveWithIdAsDestroyed
	/// can change it directly; it decides how much of the row is serialized.
	/// </summary>
	public bool IsDestroyed{ get; set; }

	public bool IsTriggered{ get; private set; }

	public int MapMarkIndex{ get; private set; }

	public bool ShowModelAtStart{ get; private set; }

	public bool ShowButtonAtStart{ get; private set; }

	public bool FlashAtFirstApperance{ get; private set; }

	public bool FlashUntilFirstInteraction{ get; private set; }

	public bool EnableAcceleration{ get; private set; }

	public List<TriggerElementSaveGameRow> TriggerEffects{ get; private set; }

	public List<MapMarkDataSaveGameRow> MapMarks{ get; private set; }

	public int VegetableData_Count{ get; set; }

	public float Progress{ get; set;}

	public bool ScavengeSpawnerData_IsBlocked{ get; set; }

	public bool ScavengeSpawnerData_IsActive{ get; set; }

	public int DayForSpawnHangmanCorpse{ get; set; }

	#endregion

	public override void SetData (params object[] param) {
		// The hard cast throws InvalidCastException unless param[0] is InteractiveBaseData; the
		// same object is then type-tested by SetAdditionalData for its extra data.
		SetInitData ((InteractiveBaseData)param [0]);

		SetAdditionalData (param [0]);
	}

	public void SetInitData (InteractiveBaseData baseData) {
		// Once a row is destroyed its stored data is frozen; later calls change nothing.
		if (IsDestroyed == false) {
			ObjectBaseData = new ObjectBaseDataSaveGameRow (baseData);
		
			LayerMask = baseData.LayerMask;
			IsTriggered = baseData.IsTriggered;
			MapMarkIndex = baseData.MapMarkIndex;
			ShowModelAtStart = baseData.ShowModelAtStart;
			ShowButtonAtStart = baseData.ShowButtonAtStart;
			FlashAtFirstApperance = baseData.FlashAtFirstApperance;
			FlashUntilFirstInteraction = baseData.FlashUntilFirstInteraction;
			EnableAcceleration = baseData.EnableAcceleration;

			// TriggerElement
			TriggerEffects = new List<TriggerElementSaveGameRow> ();
			// The lists are recreated on every call, so repeated SetData calls replace the entries
			// instead of appending to them.
			foreach (TriggerElement element in baseData.TriggerEffects) {
				TriggerEffects.Add (new TriggerElementSaveGameRow (element));
			}
			// MapMarkData
			MapMarks = new List<MapMarkDataSaveGameRow> ();
			foreach (MapMarkData data in baseData.MapMarks) {
				MapMarks.Add(new MapMarkDataSaveGameRow (data));
			}
		}
	}

	public void SetDataForBuiltBuilding (Building building) {
		// Builds the base data from the building's transform rather than from InteractiveBaseData;
		// flags not set here keep their current values.
		ObjectBaseData = new ObjectBaseDataSaveGameRow (building.transform);
		ShowModelAtStart = true;
		ShowButtonAtStart = true;

		// Empty lists are needed so the serializer can write a count of 0 for both instead of
		// failing on null lists.
		TriggerEffects = new List<TriggerElementSaveGameRow> ();
		MapMarks = new List<MapMarkDataSaveGameRow> ();
	}

	public void SetAdditionalData (object data) {
		if (IsDestroyed == false) {
			// VegetableData
			if (data is VegetableData) {
				VegetableData_Count = ((VegetableData)data).VegetablesCount;
				Progress = ((VegetableData)data).Progress;

				// A count of zero or less marks the row destroyed; for example, a VegetableData
				// with VegetablesCount 0 saves only the id, the flag and the trailing counters.
				if (VegetableData_Count <= 0) {
					IsDestroyed = true;
				}
			}
			// ScavengeSpawnerData
			if (data is ScavengeSpawnerData) {
				// Each type test is independent, so an object matching several of these types has
				// all of their fields copied.
				ScavengeSpawnerData_IsActive = ((ScavengeSpawnerData)data).IsActive;
				ScavengeSpawnerData_IsBlocked = ((ScavengeSpawnerData)data).IsBlocked;
			}
			// HangmanData
			if (data is HangmanData) {
				DayForSpawnHangmanCorpse = ((HangmanData)data).DayForSpawnCorpse;
			}
		}
	}

	#region Binary Formatter Region

	// Version 5.0
	public static void Serialize_v5_0 (BinaryWriter writer, SaveGameRow row) {
		InteractiveBaseDataSaveGameRow _row = row as InteractiveBaseDataSaveGameRow;

		// Field order here is the file format and must match Deserialize_v5_0 exactly; nested rows
		// are written with their own v14_0 formatter and read back through their reader
		// constructors.
		writer.Write (_row.ObjectID);
		writer.Write (_row.IsDestroyed);

		// The block below is written only for live objects; the vegetable, scavenge spawner and
		// hangman fields that follow are written for every row.
		if (_row.IsDestroyed == false) {
			// InteractiveBaseData
			_row.ObjectBaseData.Serialize (writer, FormatterVersion.v14_0);

			writer.Write (_row.IsTriggered);
			writer.Write (_row.MapMarkIndex);
			writer.Write (_row.ShowModelAtStart);
			writer.Write (_row.ShowButtonAtStart);
			writer.Write (_row.FlashAtFirstApperance);
			writer.Write (_row.FlashUntilFirstInteraction);
			writer.Write (_row.EnableAcceleration);

			// TriggerElement
			writer.Write (_row.TriggerEffects.Count);
			foreach (var element in _row.TriggerEffects) {
				element.Serialize (writer, FormatterVersion.v14_0);
			}
			// MapMarkData
			writer.Write (_row.MapMarks.Count);
			foreach (var data in _row.MapMarks) {
				// Version 14.0
				data.Serialize (writer, FormatterVersion.v14_0);
			}
		}
		// VegetableData
		writer.Write (_row.VegetableData_Count);
		// BinaryWriter writes Progress as a 4-byte single, read back by ReadSingle.
		writer.Write (_row.Progress);
		
		// ScavengeSpawnerData
		writer.Write (_row.ScavengeSpawnerData_IsActive);
		writer.Write (_row.ScavengeSpawnerData_IsBlocked);

		// HangmanData
		writer.Write (_row.DayForSpawnHangmanCorpse);
	}

	public static void Deserialize_v5_0 (BinaryReader reader, SaveGameRow row) {
		InteractiveBaseDataSaveGameRow _row = row as InteractiveBaseDataSaveGameRow;

		// Reads in the writer's order; the IsDestroyed value read here decides whether the object
		// block is present in the stream.
		_row.ObjectID = reader.ReadInt32 ();

		_row.IsDestroyed = reader.ReadBoolean ();

		if (_row.IsDestroyed == false) {
			// InteractiveBaseData
			_row.ObjectBaseData = new ObjectBaseDataSaveGameRow (reader);

			_row.IsTriggered = reader.ReadBoolean();

			_row.MapMarkIndex = reader.ReadInt32 ();
			_row.ShowModelAtStart = reader.ReadBoolean();
			_row.ShowButtonAtStart = reader.ReadBoolean ();
			_row.FlashAtFirstApperance = reader.ReadBoolean ();
			_row.FlashUntilFirstInteraction = reader.ReadBoolean ();
			_row.EnableAcceleration = reader.ReadBoolean ();

			// TriggerElement
			int count = reader.ReadInt32 ();
			// Count-prefixed list: the stored count says how many nested rows follow; a count of 0
			// yields an empty list.
			_row.TriggerEffects = new List<TriggerElementSaveGameRow> ();
			for (int i = 0; i < count; i++) {
				_row.TriggerEffects.Add (new TriggerElementSaveGameRow(reader));
			}
			
			// MapMarkData
			count = reader.ReadInt32 ();
			_row.MapMarks = new List<MapMarkDataSaveGameRow> ();
			for (int i = 0; i < count; i++) {
				_row.MapMarks.Add(new MapMarkDataSaveGameRow (reader));
			}
		}
		// VegetableData
		_row.VegetableData_Count = reader.ReadInt32 ();
		_row.Progress = reader.ReadSingle();
		
		// ScavengeSpawnerData
		_row.ScavengeSpawnerData_IsActive = reader.ReadBoolean();
		_row.ScavengeSpawnerData_IsBlocked = reader.ReadBoolean();
		
		// HangmanData
		_row.DayForSpawnHangmanCorpse = reader.ReadInt32 ();
	}

	// Version 9.0
	public static void Serialize_v9_0 (BinaryWriter writer, SaveGameRow row) {
		// Version 9.0 is the 5.0 layout followed by one Int32 LayerMask; for a destroyed row that
		// is 4+1 bytes for id and flag, 4+4+1+1+4 for the counters, plus 4 for LayerMask, 23 bytes
		// in all.
		InteractiveBaseDataSaveGameRow _row = row as InteractiveBaseDataSaveGameRow;

		// Default Serialize, version 5.0
		Serialize_v5_0 (writer, row);
		
		writer.Write(_row.LayerMask);
	}
	
	public static void Deserialize_v9_0 (BinaryReader reader, SaveGameRow row) {
		// Must read the 5.0 part first so that the stream is positioned at the trailing LayerMask.
		InteractiveBaseDataSaveGameRow _row = row as InteractiveBaseDataSaveGameRow;

		// Default Deserialize, version 5_0
		Deserialize_v5_0 (reader, _row);
		
		_row.LayerMask = reader.ReadInt32();
	}

	#endregion

	/// <summary>
	/// Returns true when a row with the id is found, even if it was already destroyed, and false
	/// when the table is missing or holds no such row.
	/// </summary>
	public static bool MarkSmallInteractiveWithIdAsDestroyed (int smallInteractiveObjectId) {
		// A missing table returns false without logging, unlike a missing row.
		var table = StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType (SaveObjectType.SmallInteractiveObject);
		if (table == null) {
			return false;
		}

		InteractiveBaseDataSaveGameRow row;
		// Linear scan of the table; only the first row with a matching ObjectID is changed.
		foreach (var _row in table.Rows) {
			row = _row as InteractiveBaseDataSaveGameRow;

			if (row.ObjectID == smallInteractiveObjectId) {
				if (row.IsDestroyed == true) {
					Debug.LogFormat ("SmallInteractiveObject with id {0} already has IsDestroyed = true. There might be an error", smallInteractiveObjectId);
				}
				// Changes only the stored row, so the flag takes effect the next time the table is
				// serialized.
				row.IsDestroyed = true;
				return true;
			}
		}
		Debug.LogFormat ("SmallInteractivities Table doesn't contain row with id='{0}'. It's not possible to set as IsDestroyed", smallInteractiveObjectId);
		return false;
	}
}
