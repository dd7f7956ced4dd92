/*
 * Holds one bastion requirement as a save row and converts it to and from a fixed binary record. A
 * row is filled in one of two ways: from a BastionRequirementData through SetData or SetInitData,
 * or from a stream through the reader constructor. The static constructor registers the single
 * v5_0 reader/writer pair, which the BinaryFormatter override returns.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class BastionRequirementSaveGameRow : SaveGameRow
{
    public BastionRequirementSaveGameRow() { }
    /// <summary>
    /// Fills the row through the inherited Deserialize rather than through SetInitData.
    /// </summary>
    public BastionRequirementSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>
        , Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        BinaryFormatter
    {
        get { return _binaryFormatters; }
    }
    public BastionRequirementType RequirementType { get; private set; }
    public BastionDefenderState BastionDefenderState { get; private set; }
    public bool IsRelativeValue { get; private set; }
    public float Value { get; private set; }
    public RelationshipOfOrder RelationshipOfOrder { get; private set; }
    public int DaysOfStatusPersisting { get; private set; }
    public bool IsFood { get; private set; }

    /// <summary>
    /// Reads the seven fields in the same order Serialize_v5_0 writes them: int32, int32, bool,
    /// single, int32, int32, bool, which is 22 bytes in all (4+4+1+4+4+4+1). Any change to one
    /// method must be mirrored in the other.
    /// </summary>
    private static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        BastionRequirementSaveGameRow wtrow = row as BastionRequirementSaveGameRow;
        // Enums are stored as their Int32 values, so renumbering BastionRequirementType,
        // BastionDefenderState or RelationshipOfOrder changes what stored rows mean.
        wtrow.RequirementType = (BastionRequirementType)reader.ReadInt32();
        wtrow.BastionDefenderState = (BastionDefenderState)reader.ReadInt32();
        wtrow.IsRelativeValue = reader.ReadBoolean();
        wtrow.Value = reader.ReadSingle();
        wtrow.RelationshipOfOrder = (RelationshipOfOrder)reader.ReadInt32();
        wtrow.DaysOfStatusPersisting = reader.ReadInt32();
        wtrow.IsFood = reader.ReadBoolean();
    }

    private static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        BastionRequirementSaveGameRow wtrow = row as BastionRequirementSaveGameRow;
        writer.Write((int)wtrow.RequirementType);
        writer.Write((int)wtrow.BastionDefenderState);
        writer.Write(wtrow.IsRelativeValue);
        writer.Write(wtrow.Value);
        writer.Write((int)wtrow.RelationshipOfOrder);
        writer.Write(wtrow.DaysOfStatusPersisting);
        writer.Write(wtrow.IsFood);
    }
    /// <summary>
    /// param[0] must be a BastionRequirementData, because the as-cast turns any other object into
    /// null and SetInitData then throws a NullReferenceException.
    /// </summary>
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as BastionRequirementData);
    }

    public void SetInitData(BastionRequirementData reqData)
    {
        RequirementType = reqData.RequirementType;
        BastionDefenderState = reqData.BastionDefenderState;
        IsRelativeValue = reqData.IsRelativeValue;
        Value = reqData.Value;
        RelationshipOfOrder = reqData.RelationshipOfOrder;
        DaysOfStatusPersisting = reqData.DaysOfStatusPersisting;
        IsFood = reqData.IsFood;
    }

    /// <summary>
    /// Pair takes the reader first and the writer second.
    /// </summary>
    static BastionRequirementSaveGameRow()
    {
        _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>,
            Action<BinaryWriter, SaveGameRow>>>
        {
            {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>
                (Deserialize_v5_0,Serialize_v5_0)}
        };
    }
}
