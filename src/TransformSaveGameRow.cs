/*
 * Saves a transform as three float arrays: position, rotation and scale. SetInitData takes the
 * world position and rotation but the local scale from a Unity Transform. The other constructor
 * takes values that are already converted. The v5_0 format is ten floats, 40 bytes: position x y
 * z, then the four rotation components, then scale x y z.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TransformSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TransformSaveGameRow(SiegeVector3 position, SiegeQuaternion rotation, UnityEngine.Vector3 scale)
	{
		Position = position.ToFloatArray();
		Rotation = rotation.ToFloatArray();
		Scale = scale.ToFloatArray();
	}

	public TransformSaveGameRow(UnityEngine.Transform transform)
	{
		SetInitData(transform);
	}

	public TransformSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public float[] Position { get; private set; }
	public float[] Rotation { get; private set; }
	public float[] Scale { get; private set; }

	public void SetInitData(UnityEngine.Transform transform)
	{
		Position = transform.position.ToFloatArray();
		Rotation = transform.rotation.ToFloatArray();
		Scale = transform.localScale.ToFloatArray();
	}

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as UnityEngine.Transform);
	}

	/// <summary>
	/// Reads fixed indexes, so Position and Scale need at least three elements and Rotation at
	/// least four. Each array is written in its own element order.
	/// </summary>
	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TransformSaveGameRow;
		writer.Write(r.Position[0]);
		writer.Write(r.Position[1]);
		writer.Write(r.Position[2]);
		writer.Write(r.Rotation[0]);
		writer.Write(r.Rotation[1]);
		writer.Write(r.Rotation[2]);
		writer.Write(r.Rotation[3]);
		writer.Write(r.Scale[0]);
		writer.Write(r.Scale[1]);
		writer.Write(r.Scale[2]);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TransformSaveGameRow;
		// Array initializer elements are evaluated left to right, so each array receives the
		// floats in the order they were written.
		r.Position = new float[] {reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()};
		r.Rotation = new float[] {reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()};
		r.Scale = new float[] {reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()};
	}

	static TransformSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
