/*
 * Saves one trader reaction: the order relationship, a ratio, optional reaction text and whether
 * the offer is accepted. The v5_0 writer and reader handle these four values in the same sequence.
 * TraderDataSaveGameRow reads a counted list of these rows back from its own stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class TraderReactionDataSaveGameRow : SaveGameRow
{
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

	public TraderReactionDataSaveGameRow(TraderReactionData traderReactionData)
	{
		SetInitData(traderReactionData);
	}

	public TraderReactionDataSaveGameRow(BinaryReader reader)
	{
		Deserialize(reader);
	}

	public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get { return _binaryFormatters; }
	}

	public RelationshipOfOrder RelationshipOfOrder { get; private set; }
	public float Ratio { get; private set; }
	public string ReactionText { get; private set; }
	public bool AcceptOffer { get; private set; }

	public override void SetData(params object[] param)
	{
		SetInitData(param[0] as TraderReactionData);
	}

	public void SetInitData(TraderReactionData data)
	{
		RelationshipOfOrder = data.RelationshipOfOrder;
		Ratio = data.Ratio;
		ReactionText = data.ReactionText;
		AcceptOffer = data.AcceptOffer;
	}

	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var r = row as TraderReactionDataSaveGameRow;
		// The enum is stored as its Int32 value. Renumbering the RelationshipOfOrder members would
		// change what saved values mean when they are loaded.
		writer.Write((int) r.RelationshipOfOrder);
		writer.Write(r.Ratio);
		// The bool in front of the text lets null survive a round trip. With null text the row
		// takes 4 + 4 + 1 + 1 = 10 bytes.
		var hasValue = r.ReactionText != null;
		writer.Write(hasValue);
		if (hasValue)
		{
			writer.Write(r.ReactionText);
		}

		writer.Write(r.AcceptOffer);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var r = row as TraderReactionDataSaveGameRow;
		r.RelationshipOfOrder = (RelationshipOfOrder) reader.ReadInt32();
		r.Ratio = reader.ReadSingle();
		// When the flag is false, ReactionText is left as it is, which is null for a row just
		// built from a reader.
		var hasValue = reader.ReadBoolean();
		if (hasValue)
		{
			r.ReactionText = reader.ReadString();
		}

		r.AcceptOffer = reader.ReadBoolean();
	}

	static TraderReactionDataSaveGameRow()
	{
		var bf = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>();
		bf.Add(FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));
		_binaryFormatters = bf;
	}
}
