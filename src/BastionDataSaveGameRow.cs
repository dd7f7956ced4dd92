/*
 * Snapshots the bastion's whole state from a BastionData and writes or reads it as one binary
 * record. That state includes the water and food victualling rows, every defender and three item
 * pack arrays. Only the v5_0 formatter pair exists, so its writer and reader are the single
 * definition of the layout and must be changed together. Nested rows are written by their own
 * Serialize with v14_0 and read back through their BinaryReader constructors, so each nested
 * record sits inline where its parent writes it. Every collection is written as an int count
 * followed by that many nested records.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class BastionDataSaveGameRow : SaveGameRow
{
  //declaring fields from latest form
  public int Day { private set; get; }
  /// <summary>
  /// The setters are private, so only SetInitData and the v5_0 reader, both inside this class,
  /// assign these properties.
  /// </summary>
  public int ScoutingLevel { private set; get; }
  public int Morale { private set; get; }
  public float EnemyPower { private set; get; }
  public int NextBattleDay { private set; get; }
  public bool IsMaxBattleDelaySet { private set; get; }
  public int LastAttackId { private set; get; }

  public BastionVictuallingStateDataSaveGameRow VictuallingStateWater { private set; get; }
  public BastionVictuallingStateDataSaveGameRow VictuallingStateFood { private set; get; }

  /// <summary>
  /// Unlike the surrounding properties, these two are public fields and can be assigned from
  /// outside, but they keep their fixed place in the record.
  /// </summary>
  public int DaysWithPenaltyForDrawingSickSoldiers;
  public int SickDefendersRandomedDay;

  public bool DoubleDebuffPenaltyOn { private set; get; }
  public int DaysWithDoubleDebuffPenalty { private set; get; }
  public int DaysClearingDebuffPenalty { private set; get; }

  public float DefenseMultiplier { private set; get; }

  /// <summary>
  /// SetInitData and Deserialize_v5_0 both allocate this list and the three arrays below, and the
  /// writer reads their Count and Length without null checks.
  /// </summary>
  public List<BastionDefenderSaveGameRow> Defenders { private set; get; }

  public BastionItemPackInGameSaveGameRow[] FortificationsItemPacks { private set; get; }
  public BastionItemPackInGameSaveGameRow[] ArmamentItemPacks { private set; get; }
  public BastionItemPackInGameSaveGameRow[] VictuallingItemPacks { private set; get; }

  public bool IsVictuallingMoralePenaltyApplied { private set; get; }
  public bool IsVictuallingMoraleRewardApplied { private set; get; }
  // end declaration
  private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>() {
    { FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
  };
  //end


  public BastionDataSaveGameRow(BastionData bastionData)
  {
    SetInitData(bastionData);
  }

  /// <summary>
  /// Used when loading; the stream must be positioned at the start of this row's record.
  /// </summary>
  public BastionDataSaveGameRow(BinaryReader reader)
  {
    Deserialize(reader);
  }

  public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>,
    System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
  {
    // Each instance returns the one static table, which holds only the v5_0 entry.
    get { return _binaryFormatters; }
  }

  public override void SetData(params object[] param)
  {
    // Expects a BastionData at index 0; any other type becomes null through the as cast and
    // SetInitData then throws on its first dereference.
    SetInitData(param[0] as BastionData);
  }

  /// <summary>
  /// Copies scalar state directly and rebuilds collections as new save rows. The data object, its
  /// Defenders and all three item pack arrays must be non-null.
  /// </summary>
  void SetInitData(BastionData data)
  {
    Day = data.Day;
    ScoutingLevel = data.ScoutingLevel;
    Morale = data.CurrentMorale;
    EnemyPower = data.CurrentEnemyPower;
    NextBattleDay = data.NextBattleDay;
    IsMaxBattleDelaySet = data.IsMaxBattleDelaySet;
    LastAttackId = data.LastAttackId;
    // Water and food each get their own nested row, and they are written in this order, water
    // first.
    VictuallingStateWater = new BastionVictuallingStateDataSaveGameRow(data.VictuallingStateWater);
    VictuallingStateFood = new BastionVictuallingStateDataSaveGameRow(data.VictuallingStateFood);
    DaysWithPenaltyForDrawingSickSoldiers = data.DaysWithPenaltyForDrawingSickSoldiers;
    SickDefendersRandomedDay = data.SickDefendersRandomedDay;
    DoubleDebuffPenaltyOn = data.DoubleDebuffPenaltyOn;
    DaysWithDoubleDebuffPenalty = data.DaysWithDoubleDebuffPenalty;
    DaysClearingDebuffPenalty = data.DaysClearingDebuffPenalty;

    Defenders = new List<BastionDefenderSaveGameRow>();
    foreach(BastionDefender defender in data.Defenders){
      Defenders.Add(new BastionDefenderSaveGameRow(defender));
    }
    // Each new array is sized to its source, so 3 fortification packs give a new array of length 3
    // filled index by index. The row therefore never holds the source array itself.
    int packCount = data.FortificationsItemPacks.Length;
    FortificationsItemPacks = new BastionItemPackInGameSaveGameRow[packCount];
    for(int i = 0; i < packCount; ++i)
      FortificationsItemPacks[i] = new BastionItemPackInGameSaveGameRow(data.FortificationsItemPacks[i]);
    packCount = data.ArmamentItemPacks.Length;
    ArmamentItemPacks = new BastionItemPackInGameSaveGameRow[packCount];
    for(int i = 0; i < packCount; ++i)
      ArmamentItemPacks[i] = new BastionItemPackInGameSaveGameRow(data.ArmamentItemPacks[i]);
    packCount = data.VictuallingItemPacks.Length;
    VictuallingItemPacks = new BastionItemPackInGameSaveGameRow[packCount];
    for(int i = 0; i < packCount; ++i)
      VictuallingItemPacks[i] = new BastionItemPackInGameSaveGameRow(data.VictuallingItemPacks[i]);
  }

  #region Formatter
  public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
  {
    // The cast assumes row is a BastionDataSaveGameRow; with any other type bastionRow is null and
    // the first write throws.
    var bastionRow = row as BastionDataSaveGameRow;
    writer.Write(bastionRow.Day);
    writer.Write(bastionRow.ScoutingLevel);
    writer.Write(bastionRow.Morale);
    writer.Write(bastionRow.EnemyPower);
    writer.Write(bastionRow.NextBattleDay);
    writer.Write(bastionRow.IsMaxBattleDelaySet);
    writer.Write(bastionRow.LastAttackId);
    // Nested rows are written inline at this point with v14_0 passed as their version, and the
    // reader rebuilds them at the same position.
    bastionRow.VictuallingStateWater.Serialize(writer, FormatterVersion.v14_0);
    bastionRow.VictuallingStateFood.Serialize(writer, FormatterVersion.v14_0);
    writer.Write(bastionRow.DaysWithPenaltyForDrawingSickSoldiers);
    writer.Write(bastionRow.SickDefendersRandomedDay);
    writer.Write(bastionRow.DoubleDebuffPenaltyOn);
    writer.Write(bastionRow.DaysWithDoubleDebuffPenalty);
    writer.Write(bastionRow.DaysClearingDebuffPenalty);
    writer.Write(bastionRow.DefenseMultiplier);
    // The count comes first, then each defender's record; for example, 2 defenders write the int 2
    // followed by two nested records.
    writer.Write(bastionRow.Defenders.Count);
    foreach (BastionDefenderSaveGameRow defendersRow in bastionRow.Defenders)
    {
      defendersRow.Serialize(writer, FormatterVersion.v14_0);  
    }
    // Each pack array gets its own length prefix, in the order fortifications, armament,
    // victualling. A zero length writes only the prefix.
    writer.Write(bastionRow.FortificationsItemPacks.Length);
    foreach (BastionItemPackInGameSaveGameRow itemPackInGame in bastionRow.FortificationsItemPacks)
      itemPackInGame.Serialize(writer, FormatterVersion.v14_0);
    writer.Write(bastionRow.ArmamentItemPacks.Length);
    foreach(BastionItemPackInGameSaveGameRow itemPackInGame in bastionRow.ArmamentItemPacks)
      itemPackInGame.Serialize(writer, FormatterVersion.v14_0);
    writer.Write(bastionRow.VictuallingItemPacks.Length);
    foreach(BastionItemPackInGameSaveGameRow itemPackInGame in bastionRow.VictuallingItemPacks)
      itemPackInGame.Serialize(writer, FormatterVersion.v14_0);
    // These two flags close the record, and the reader takes them as its last two bytes.
    writer.Write(bastionRow.IsVictuallingMoralePenaltyApplied);
    writer.Write(bastionRow.IsVictuallingMoraleRewardApplied);
  }

  /// <summary>
  /// Reads back in the writer's exact order and types; one mismatched step shifts every later
  /// value, nested records included.
  /// </summary>
  public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
  {
    var bastionRow = row as BastionDataSaveGameRow;
    bastionRow.Day = reader.ReadInt32();
    bastionRow.ScoutingLevel = reader.ReadInt32();
    bastionRow.Morale = reader.ReadInt32();
    bastionRow.EnemyPower = reader.ReadSingle();
    bastionRow.NextBattleDay = reader.ReadInt32();
    bastionRow.IsMaxBattleDelaySet = reader.ReadBoolean();
    bastionRow.LastAttackId = reader.ReadInt32();
    bastionRow.VictuallingStateWater = new BastionVictuallingStateDataSaveGameRow(reader);
    bastionRow.VictuallingStateFood = new BastionVictuallingStateDataSaveGameRow(reader);
    bastionRow.DaysWithPenaltyForDrawingSickSoldiers = reader.ReadInt32();
    bastionRow.SickDefendersRandomedDay = reader.ReadInt32();
    bastionRow.DoubleDebuffPenaltyOn = reader.ReadBoolean();
    bastionRow.DaysWithDoubleDebuffPenalty = reader.ReadInt32();
    bastionRow.DaysClearingDebuffPenalty = reader.ReadInt32();
    bastionRow.DefenseMultiplier = reader.ReadSingle();
    bastionRow.Defenders = new List<BastionDefenderSaveGameRow>();
    // Counts come from the stream unchecked; zero or a negative value leaves Defenders empty.
    var defendersCount = reader.ReadInt32();
    for (int i = 0; i < defendersCount; ++i)
    {
      bastionRow.Defenders.Add(new BastionDefenderSaveGameRow(reader));
    }
    // Zero gives an empty array, but a negative size makes the array allocation throw
    // OverflowException.
    var arraySize = reader.ReadInt32();
    bastionRow.FortificationsItemPacks = new BastionItemPackInGameSaveGameRow[arraySize];
    for (int i = 0; i < arraySize; ++i)
    {
      bastionRow.FortificationsItemPacks[i] = new BastionItemPackInGameSaveGameRow(reader);
    }
    arraySize = reader.ReadInt32();
    bastionRow.ArmamentItemPacks = new BastionItemPackInGameSaveGameRow[arraySize];
    for(int i = 0; i < arraySize; ++i){
      bastionRow.ArmamentItemPacks[i] = new BastionItemPackInGameSaveGameRow(reader);
    }
    arraySize = reader.ReadInt32();
    bastionRow.VictuallingItemPacks = new BastionItemPackInGameSaveGameRow[arraySize];
    for(int i = 0; i < arraySize; ++i){
      bastionRow.VictuallingItemPacks[i] = new BastionItemPackInGameSaveGameRow(reader);
    }
    // Read last, matching the two flags that end the writer's output.
    bastionRow.IsVictuallingMoralePenaltyApplied = reader.ReadBoolean();
    bastionRow.IsVictuallingMoraleRewardApplied = reader.ReadBoolean();
  }

  
  
  #endregion Formatter
}
