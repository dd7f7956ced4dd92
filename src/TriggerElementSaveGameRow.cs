/*
 * Saves one trigger element: its requirable part as a nested RequirableElementSaveGameRow, then
 * the effect type, index and special expression. The v5_0 writer puts the nested row's bytes
 * first. The reader rebuilds that row from the same stream before it reads the other three fields,
 * so the order of these steps fixes the file layout.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TriggerElementSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TriggerElementSaveGameRow(TriggerElement triggerElement)
	{
		SetInitData(triggerElement);
	}

	public TriggerElementSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public RequirableElementSaveGameRow RequirableElement { get; private set; }
	public TriggerEffectType TriggerEfectType { get; private set; }
	public int Index { get; private set; }
	public string SpecialExpression { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TriggerElement);
	}

	public void SetInitData(TriggerElement element)
	{
		// Wraps the same element a second time as a requirable element, so its requirable state is
		// stored inside this row.
		RequirableElement = new RequirableElementSaveGameRow(element);
		TriggerEfectType = element.TriggerEfectType;
		Index = element.Index;
		SpecialExpression = element.SpecialExpression;
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TriggerElementSaveGameRow;
		r.RequirableElement.Serialize(writer,FormatterVersion.v14_0);
		// The effect type is stored as its Int32 value and cast back on load.
		writer.Write((int) r.TriggerEfectType);
		writer.Write(r.Index);
		// Written as a length-prefixed string with no presence flag, which matches the plain
		// ReadString in the reader.
		writer.Write(r.SpecialExpression);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TriggerElementSaveGameRow;
		r.RequirableElement = new RequirableElementSaveGameRow(reader);
		r.TriggerEfectType = (TriggerEffectType) reader.ReadInt32();
		r.Index = reader.ReadInt32();
		r.SpecialExpression = reader.ReadString();
	}

	static TriggerElementSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
