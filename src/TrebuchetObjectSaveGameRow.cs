/*
 * Saves a trebuchet's attack counter as a single Int32, so the v5_0 format is four bytes. The
 * value is copied from AttacksCounter when the row is built or SetData is called, and restored
 * into AttacksCount on load.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TrebuchetObjectSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TrebuchetObjectSaveGameRow(TrebuchetObject trebuchetObject)
	{
		SetInitData(trebuchetObject);
	}

	public TrebuchetObjectSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public int AttacksCount { get; private set; }

	public void SetInitData(TrebuchetObject trebuchetObject)
	{
		AttacksCount = trebuchetObject.AttacksCounter;
	}

	/// <summary>
	/// The first argument must be a TrebuchetObject. Any other type becomes null through the as
	/// cast before SetInitData reads it.
	/// </summary>
	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TrebuchetObject);
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TrebuchetObjectSaveGameRow;
		writer.Write(r.AttacksCount);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TrebuchetObjectSaveGameRow;
		r.AttacksCount = reader.ReadInt32();
	}

	static TrebuchetObjectSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
