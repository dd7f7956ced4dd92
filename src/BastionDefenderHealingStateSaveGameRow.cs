/*
 * Stores one defender's healing state, copied from a BastionDefenderHealingState, and writes or
 * reads it as a fixed 10-byte v5_0 record of a bool, an int, a bool and an int.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class BastionDefenderHealingStateSaveGameRow : SaveGameRow
{
  //declaring fields from latest form
  public bool IsHealing { private set; get; }
  /// <summary>
  /// The setters are private, so only SetInitData and the v5_0 reader assign these values.
  /// </summary>
  public int DaysHealing { private set; get; }
  public bool IsGoodBandageApplied { private set; get; }
  public int DaysWounded { private set; get; }
  //end of declaration

  //dictionary of functions vs versions
  private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>() {
    { FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
  };

  //end
  public BastionDefenderHealingStateSaveGameRow(BastionDefenderHealingState bastionDefenderHealingState)
  {
    SetInitData(bastionDefenderHealingState);
  }

  public BastionDefenderHealingStateSaveGameRow(BinaryReader reader)
  {
    Deserialize(reader);
  }

  public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>,
    System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
  {
    get { return _binaryFormatters; }
  }

  public override void SetData(params object[] param)
  {
    // Expects the state at index 0; a different type becomes null through the as cast and then
    // throws in SetInitData.
    SetInitData(param[0] as BastionDefenderHealingState);
  }

  void SetInitData(BastionDefenderHealingState state)
  {
    IsHealing = state.IsHealing;
    DaysHealing = state.DaysHealing;
    // Values are renamed on copy: IsGoodItemApplied becomes IsGoodBandageApplied and
    // DaysWoundedOrSick becomes DaysWounded.
    IsGoodBandageApplied = state.IsGoodItemApplied;
    DaysWounded = state.DaysWoundedOrSick;
  }

  #region Formatter
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
    	var stateRow = row as BastionDefenderHealingStateSaveGameRow;
    	// The order is bool, int, bool, int. For example, healing for 2 days with no bandage and 5
    	// days wounded writes one byte, four, one, then four.
    	writer.Write(stateRow.IsHealing);
    	writer.Write(stateRow.DaysHealing);
    	writer.Write(stateRow.IsGoodBandageApplied);
		  writer.Write(stateRow.DaysWounded);
    }

      public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
      {
      	var stateRow = row as BastionDefenderHealingStateSaveGameRow;
      	// Must mirror the writer exactly, because this record sits inline inside a defender record
      	// and any shift misaligns everything after it.
      	stateRow.IsHealing = reader.ReadBoolean();
      	stateRow.DaysHealing = reader.ReadInt32(); 
      	stateRow.IsGoodBandageApplied = reader.ReadBoolean();
		  stateRow.DaysWounded = reader.ReadInt32();
      }
      #endregion Formatter
}
