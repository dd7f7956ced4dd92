/*
 * Stores one defender as its state enum plus a nested healing state row, and writes or reads them
 * as one v5_0 record with the nested record inline after the state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class BastionDefenderSaveGameRow : SaveGameRow
{
  //declaring fields from latest form
  public BastionDefenderState State { private set; get; }
  /// <summary>
  /// Built as a new nested row from the live defender in SetInitData, or read from the stream in
  /// Deserialize_v5_0.
  /// </summary>
  public BastionDefenderHealingStateSaveGameRow BastionDefenderHealingState{ private set; get; }
  //end of declaration

  //dictionary of functions vs versions
  private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>() {
    { FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
  };

  //end
  public BastionDefenderSaveGameRow(BastionDefender bastionDefender)
  {
    SetInitData(bastionDefender);
  }

  public BastionDefenderSaveGameRow(BinaryReader reader)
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
    // Expects a BastionDefender at index 0; another type becomes null through the as cast and
    // throws in SetInitData.
    SetInitData(param[0] as BastionDefender);
  }

  void SetInitData(BastionDefender defender)
  {
    State = defender.State;
    // The defender's healing state must be non-null, since the nested row's constructor copies
    // fields from it.
    BastionDefenderHealingState = new BastionDefenderHealingStateSaveGameRow(defender.BastionDefenderHealingState);
  }

  #region Formatter
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
    	var defenderRow = row as BastionDefenderSaveGameRow;
    	// The state enum is written as an int, so changing enum member values changes what older
    	// saves load as.
    	writer.Write((int)defenderRow.State);
    	// The nested healing record follows immediately, with v14_0 passed as its version.
    	defenderRow.BastionDefenderHealingState.Serialize(writer, FormatterVersion.v14_0);
    }

      public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
      {
      	var defenderRow = row as BastionDefenderSaveGameRow;
      	defenderRow.State = (BastionDefenderState)reader.ReadInt32();
		// Reading the int first and then the nested row matches the writer's order.
		defenderRow.BastionDefenderHealingState =  new BastionDefenderHealingStateSaveGameRow(reader);
      }
      #endregion Formatter
}
