/*
 * Captures one bastion battle outcome, copied from a BastionBattleResultData and its notification
 * list, and writes or reads it as a flat binary record. Each version's writer and reader first
 * calls the previous version and then appends its own tail. As a result, v14_0 is the v5_0 layout,
 * then ResultDescriptionIndex, then GameLostTooFewSoldiers. Item changes are stored as nested rows
 * and notifications as their enum values cast to int. The static table pairs each version with its
 * reader and writer and is handed to the SaveGameRow base through BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.IO;

//class representing row of save game file
public sealed class BastionBattleResultDataSaveGameRow : SaveGameRow
{
  //declaring fields from latest form
  public BastionConsequenceCategory BastionBattleConsequenceType;
  /// <summary>
  /// Both consequence fields are written as ints in declaration order, so changing an enum member's
  /// value changes what older saves decode to.
  /// </summary>
  public BastionBattleConsequenceType BattleResult;
  public int BattleId;
  public int Day;
  public int Hour;

  /// <summary>
  /// Each int and each float takes four bytes in the record, and the reader reads them back by type
  /// in this same order.
  /// </summary>
  public int DeadDefenders;
  public int WoundedDefenders;
  public int SickDefenders;
  public float FortificationsChange;
  public float ArmamentChange;
  public int MoraleChange;
  /// <summary>
  /// SetInitData fills this from the source's CurrentMorale value.
  /// </summary>
  public float CurrentLossPoints;
  public float VictuallingChange;

  /// <summary>
  /// GameLostTooFewSoldiers is written only by the v14_0 formatter, so it is false after loading
  /// an older row.
  /// </summary>
  public bool GameLostTooFewSoldiers;
  public bool GameLostTooFewHealthySoldiers;
  public bool GameLostDueToMorale;
  public bool EnemyFled;

  /// <summary>
  /// A null list is written as a count of zero and read back as an empty list, so a round trip
  /// never restores null.
  /// </summary>
  public List<BastionItemChangeSaveGameRow> ItemChanges;
  /// <summary>
  /// Only each notification's type is kept, not the whole BastionNotificationData.
  /// </summary>
  public List<BastionNotificationType> Notifications;

  /// <summary>
  /// Written from the v7_0 formatter on, which appends it after the whole v5_0 layout.
  /// </summary>
  public int ResultDescriptionIndex;
  //end of declaration

  //dictionary of functions vs versions
  private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>() {
    { FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
    { FormatterVersion.v7_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v7_0, Serialize_v7_0) },
    { FormatterVersion.v14_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v14_0, Serialize_v14_0) },
  };
  //end
  public BastionBattleResultDataSaveGameRow(BastionBattleResultData data, List<BastionNotificationData> notifications)
  {
    SetInitData(data, notifications);
  }

  /// <summary>
  /// Used when loading; the stream must be positioned at the start of this row's record.
  /// </summary>
  public BastionBattleResultDataSaveGameRow(BinaryReader reader)
  {
    Deserialize(reader);
  }

  public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>,
    System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
  {
    // Every instance returns the same static table; the first element of each pair reads and the
    // second writes.
    get { return _binaryFormatters; }
  }

  public override void SetData(params object[] param)
  {
    // Expects the result data at index 0 and the notification list at index 1; a wrong type
    // becomes null through the as cast and is then dereferenced in SetInitData.
    SetInitData(param[0] as BastionBattleResultData, param[1] as List<BastionNotificationData>);
  }

  /// <summary>
  /// Both arguments and data.ItemChanges must be non-null, because they are dereferenced or
  /// enumerated without checks.
  /// </summary>
  void SetInitData(BastionBattleResultData data, List<BastionNotificationData> notifications)
  {
    BastionBattleConsequenceType = data.BastionConsequenceCategory;
    BattleResult = data.BattleResult;
    BattleId = data.BattleId;
    Day = data.Day;
    Hour = data.Hour;

    DeadDefenders = data.DeadDefenders;
    WoundedDefenders = data.WoundedDefenders;
    SickDefenders = data.SickDefenders;
    FortificationsChange = data.FortificationsChange;
    ArmamentChange = data.ArmamentChange;
    MoraleChange = data.MoraleChange;
    CurrentLossPoints = data.CurrentMorale;
    VictuallingChange = data.VictuallingChange;

    GameLostTooFewSoldiers = data.GameLostTooFewSoldiers;
    GameLostTooFewHealthySoldiers = data.GameLostTooFewHealthySoldiers;
    GameLostDueToMorale = data.GameLostDueToMorale;
    EnemyFled = data.EnemyFled;

    // New lists are allocated, so later adds or removals on the source lists leave this row's
    // lists unchanged.
    ItemChanges = new List<BastionItemChangeSaveGameRow>();
    foreach(BastionItemChange item in data.ItemChanges){
      ItemChanges.Add(new BastionItemChangeSaveGameRow(item));
    }
    Notifications = new List<BastionNotificationType>();
    foreach(BastionNotificationData notification in notifications){
      Notifications.Add(notification.NotificationType);
    }

    ResultDescriptionIndex = data.ResultDescriptionIndex;
  }

  #region Formatter
  //_v<version of save game files for which this method can be used>
  public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
  {
    // The cast assumes row is this type; otherwise resultRow is null and the first write throws.
    // With no item changes and no notifications the record is 63 bytes: 52 for the thirteen
    // scalars, 3 for the flags and 4 for each count.
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    writer.Write((int)resultRow.BastionBattleConsequenceType);
    writer.Write((int)resultRow.BattleResult);
    writer.Write(resultRow.BattleId);
    writer.Write(resultRow.Day);
    writer.Write(resultRow.Hour);

    writer.Write(resultRow.DeadDefenders);
    writer.Write(resultRow.WoundedDefenders);
    writer.Write(resultRow.SickDefenders);
    writer.Write(resultRow.FortificationsChange);
    writer.Write(resultRow.ArmamentChange);
    writer.Write(resultRow.MoraleChange);
    writer.Write(resultRow.CurrentLossPoints);
    writer.Write(resultRow.VictuallingChange);

    // Only three of the four loss flags are written here; the reader expects exactly these three
    // booleans in this order, and v14_0 appends the fourth.
    writer.Write(resultRow.GameLostTooFewHealthySoldiers);
    writer.Write(resultRow.GameLostDueToMorale);
    writer.Write(resultRow.EnemyFled);

    // The reader always expects a count here, so writing 0 for a null list keeps it aligned.
    int count = (resultRow.ItemChanges != null) ? resultRow.ItemChanges.Count : 0;
    writer.Write(count);
    for (int i = 0; i < count; ++i)
    {
      // Nested rows are passed v14_0 whatever version this outer row is being written as.
      resultRow.ItemChanges[i].Serialize(writer, FormatterVersion.v14_0);
    }
    count = (resultRow.Notifications != null) ? resultRow.Notifications.Count : 0;
    writer.Write(count);
    for (int i = 0; i < count; ++i)
    {
      // Notifications are raw enum ints; for example, two entries write a count of 2 followed by
      // two ints, 12 bytes in all.
      writer.Write((int)resultRow.Notifications[i]);
    }
  }

  /// <summary>
  /// Must match the writer's order and types exactly. GameLostTooFewSoldiers and
  /// ResultDescriptionIndex are left untouched here and are filled only by the later readers.
  /// </summary>
  public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
  {
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    resultRow.BastionBattleConsequenceType = (BastionConsequenceCategory)reader.ReadInt32();
    resultRow.BattleResult = (BastionBattleConsequenceType)reader.ReadInt32();
    resultRow.BattleId = reader.ReadInt32();
    resultRow.Day = reader.ReadInt32();
    resultRow.Hour = reader.ReadInt32();

    resultRow.DeadDefenders = reader.ReadInt32();
    resultRow.WoundedDefenders = reader.ReadInt32();
    resultRow.SickDefenders = reader.ReadInt32();
    resultRow.FortificationsChange = reader.ReadSingle();
    resultRow.ArmamentChange = reader.ReadSingle();
    resultRow.MoraleChange = reader.ReadInt32();
    resultRow.CurrentLossPoints = reader.ReadSingle();
    resultRow.VictuallingChange = reader.ReadSingle();

    resultRow.GameLostTooFewHealthySoldiers = reader.ReadBoolean();
    resultRow.GameLostDueToMorale = reader.ReadBoolean();
    resultRow.EnemyFled = reader.ReadBoolean();

    // The count is read with no range check; 0 gives an empty list, and a negative value makes the
    // loop skip.
    int count = reader.ReadInt32();
    resultRow.ItemChanges = new List<BastionItemChangeSaveGameRow>();
    for (int i = 0; i < count; ++i)
    {
      resultRow.ItemChanges.Add(new BastionItemChangeSaveGameRow(reader));
    }
    count = reader.ReadInt32();
    resultRow.Notifications = new List<BastionNotificationType>();
    for (int i = 0; i < count; ++i)
    {
      resultRow.Notifications.Add((BastionNotificationType)reader.ReadInt32());
    }
  }

  public static void Serialize_v7_0(BinaryWriter writer, SaveGameRow row)
  {
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    // The v5_0 body must come first because the index is appended after it; with empty lists the
    // record grows from 63 to 67 bytes.
    Serialize_v5_0(writer, row);
    writer.Write(resultRow.ResultDescriptionIndex);
  }

  public static void Deserialize_v7_0(BinaryReader reader, SaveGameRow row)
  {
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    Deserialize_v5_0(reader, row);
    resultRow.ResultDescriptionIndex = reader.ReadInt32();
  }

  public static void Serialize_v14_0(BinaryWriter writer, SaveGameRow row)
  {
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    // v14_0 is the v7_0 layout plus the loss flag that the older layouts leave out.
    Serialize_v7_0(writer, row);
    // BinaryWriter writes a bool as one byte, taking the empty-list record from 67 to 68 bytes.
    writer.Write(resultRow.GameLostTooFewSoldiers);
  }

  public static void Deserialize_v14_0(BinaryReader reader, SaveGameRow row)
  {
    var resultRow = (row as BastionBattleResultDataSaveGameRow);
    Deserialize_v7_0(reader, row);
    // Read last, matching the writer; only records in the v14_0 layout carry this byte.
    resultRow.GameLostTooFewSoldiers = reader.ReadBoolean();
  }
  #endregion Formatter
}
