/*
 * Base class for save rows that read and write binary data using a per-type table of reader and
 * writer pairs keyed by version. Each payload is prefixed with its version as an int, and
 * SaveRequested raises OnSaveRequested for listeners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public abstract class SaveGameRow : ISaveGameRow
{
	public const FormatterVersion CurrentVersion = FormatterVersion.v14_0;

	public abstract Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
		BinaryFormatter { get; }

	public event Action<ISaveGameRow> OnSaveRequested;

	/// <summary>
	/// The four-byte version is consumed even when no reader matches; in that case the method
	/// returns false and leaves the row unchanged.
	/// </summary>
	public bool Deserialize(BinaryReader reader)
	{
		var version = (FormatterVersion) reader.ReadInt32();

		if (BinaryFormatter.ContainsKey(version))
		{
			BinaryFormatter[version].First(reader, this);
			return true;
		}

		return false;
	}

	public void Serialize(BinaryWriter writer, FormatterVersion version = CurrentVersion)
	{
		// write in recent version
		var ver = version;
		// Searches downward for the newest registered layout not above the requested one; with
		// only v5_0 registered and v14_0 requested, the loop steps down to v5_0 and writes that.
		while (ver >= FormatterVersion.v5_0)
		{
			if (BinaryFormatter.TryGetValue(ver, out var f))
			{
				writer.Write((int) ver);
				f.Second(writer, this);
				break;
			}

			ver--;
		}

		// Reached only when no layout exists at or below the request; the next higher registered
		// version is written instead, or nothing if none exists.
		if (ver < FormatterVersion.v5_0)
		{
			var lastVersion = Enum
				.GetValues(typeof(FormatterVersion))
				.Cast<FormatterVersion>()
				.Last();
			for (var formatterVersion = version + 1; formatterVersion <= lastVersion; formatterVersion++)
			{
				if (BinaryFormatter.TryGetValue(formatterVersion, out var f))
				{
					writer.Write((int) formatterVersion);
					f.Second(writer, this);
					break;
				}
			}
		}
	}

	public abstract void SetData(params object[] param);

	public void SaveRequested()
	{
		OnSaveRequested?.Invoke(this);
	}
}
