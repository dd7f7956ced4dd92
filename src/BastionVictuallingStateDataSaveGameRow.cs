/*
 * Captures a bastion's victualling state, six flags and five day counters, as a save row and
 * converts it to and from a fixed binary record. A row comes from one of two sources. Live
 * BastionVictuallingStateData arrives through the constructor or SetData, and both pass it to
 * SetInitData. A stream arrives through the reader constructor. The static constructor registers
 * the single v5_0 reader/writer pair that BinaryFormatter returns.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class BastionVictuallingStateDataSaveGameRow : SaveGameRow
{
    /// <summary>
    /// There is no parameterless constructor, so every row is built either from live state or from
    /// a stream.
    /// </summary>
    public BastionVictuallingStateDataSaveGameRow(BastionVictuallingStateData bastionVictuallingStateData)
    {
        SetInitData(bastionVictuallingStateData);
    }
    public BastionVictuallingStateDataSaveGameRow(BinaryReader reader)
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

    public bool IsBadVictualling { get; private set; }
    public bool IsBadVictuallingPenaltyOn { get; private set; }
    public bool IsGoodVictualling { get; private set; }
    public bool IsGoodVictuallingRewardOn { get; private set; }
    public bool IsBadVictuallingClearing { get; private set; }
    public bool IsGoodVictuallingClearing { get; private set; }
    public int DaysWithBadVictualling { get; private set; }
    public int DaysWithGoodVictualling { get; private set; }
    public int DaysWithReward { get; private set; }
    public int DaysClearingBadVictuallingPenalty { get; private set; }
    public int DaysClearingGoodVictuallingReward { get; private set; }
    /// <summary>
    /// Public entry that takes the state object as param[0]. Anything that isn't a
    /// BastionVictuallingStateData becomes null through the as-cast, and SetInitData then throws.
    /// </summary>
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as BastionVictuallingStateData);
    }
    /// <summary>
    /// Copies every field one to one. All are bools and ints, so the row keeps values rather than a
    /// link to data, and later changes to the live state do not reach it.
    /// </summary>
    private void SetInitData(BastionVictuallingStateData data)
    {
        IsBadVictualling = data.IsBadVictualling;
        IsBadVictuallingPenaltyOn = data.IsBadVictuallingPenaltyOn;
        IsGoodVictualling = data.IsGoodVictualling;
        IsGoodVictuallingRewardOn = data.IsGoodVictuallingRewardOn;
        IsBadVictuallingClearing = data.IsBadVictuallingClearing;
        IsGoodVictuallingClearing = data.IsGoodVictuallingClearing;
        DaysWithBadVictualling = data.DaysWithBadVictualling;
        DaysWithGoodVictualling = data.DaysWithGoodVictualling;
        DaysWithReward = data.DaysWithReward;
        DaysClearingBadVictuallingPenalty = data.DaysClearingBadVictuallingPenalty;
        DaysClearingGoodVictuallingReward = data.DaysClearingGoodVictuallingReward;
    }
    /// <summary>
    /// Writes the six flags first, one byte each, then the five Int32 counters, 26 bytes in total
    /// (6×1 + 5×4). Deserialize_v5_0 reads in the same order, so the two methods must change
    /// together.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        BastionVictuallingStateDataSaveGameRow bvsdrow = row as BastionVictuallingStateDataSaveGameRow;

        writer.Write(bvsdrow.IsBadVictualling);
        writer.Write(bvsdrow.IsBadVictuallingPenaltyOn);
        writer.Write(bvsdrow.IsGoodVictualling);
        writer.Write(bvsdrow.IsGoodVictuallingRewardOn);
        writer.Write(bvsdrow.IsBadVictuallingClearing);
        writer.Write(bvsdrow.IsGoodVictuallingClearing);
        writer.Write(bvsdrow.DaysWithBadVictualling);
        writer.Write(bvsdrow.DaysWithGoodVictualling);
        writer.Write(bvsdrow.DaysWithReward);
        writer.Write(bvsdrow.DaysClearingBadVictuallingPenalty);
        writer.Write(bvsdrow.DaysClearingGoodVictuallingReward);
    }

    /// <summary>
    /// Public and static like the writer, but it casts row with as, so a row of any other type
    /// yields null and the first assignment throws.
    /// </summary>
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        BastionVictuallingStateDataSaveGameRow bvsdrow = row as BastionVictuallingStateDataSaveGameRow;
        bvsdrow.IsBadVictualling = reader.ReadBoolean();
        bvsdrow.IsBadVictuallingPenaltyOn = reader.ReadBoolean();
        bvsdrow.IsGoodVictualling = reader.ReadBoolean();
        bvsdrow.IsGoodVictuallingRewardOn = reader.ReadBoolean();
        bvsdrow.IsBadVictuallingClearing = reader.ReadBoolean();
        bvsdrow.IsGoodVictuallingClearing = reader.ReadBoolean();
        // The flags take the first six bytes, so the counters begin at byte 6 of the record.
        bvsdrow.DaysWithBadVictualling = reader.ReadInt32();
        bvsdrow.DaysWithGoodVictualling = reader.ReadInt32();
        bvsdrow.DaysWithReward = reader.ReadInt32();
        bvsdrow.DaysClearingBadVictuallingPenalty = reader.ReadInt32();
        bvsdrow.DaysClearingGoodVictuallingReward = reader.ReadInt32();
    }

    static BastionVictuallingStateDataSaveGameRow()
    {
        _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>,
            Action<BinaryWriter, SaveGameRow>>>
        {
            {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>
                (Deserialize_v5_0,Serialize_v5_0)}
        };
    }
}
