/*
 * Stores one item change (an item id, an amount and a ModifyMax flag copied from a
 * BastionItemChange) and writes or reads it as a 9-byte v5_0 record of int, int and bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class BastionItemChangeSaveGameRow : SaveGameRow
{
  //declaring fields from latest form
  public int ItemID { get; set; }
  /// <summary>
  /// Unlike the other rows, these properties have public setters, so callers can change them after
  /// the copy.
  /// </summary>
  public int Change { get; set; }
  public bool ModifyMax { get; set; }
  //end of declaration

  //dictionary of functions vs versions
  private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>() {
    { FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) },
  };

  //end
  public BastionItemChangeSaveGameRow(BastionItemChange bastionItem)
  {
    SetInitData(bastionItem);
  }

  public BastionItemChangeSaveGameRow(BinaryReader reader)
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
    // Expects a BastionItemChange at index 0; another type becomes null through the as cast and
    // throws in SetInitData.
    SetInitData(param[0] as BastionItemChange);
  }

  void SetInitData(BastionItemChange item)
  {
    ItemID = item.ItemID;
    Change = item.Change;
    ModifyMax = item.ModifyMax;
  }

  #region Formatter
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
    	var itemRow = row as BastionItemChangeSaveGameRow;
    	// For example, ItemID 7, Change -3 and ModifyMax true write two little-endian ints and one
    	// byte, nine bytes in all.
    	writer.Write(itemRow.ItemID);
        writer.Write(itemRow.Change);
        writer.Write(itemRow.ModifyMax);
    }

      public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
      {
      	var itemRow = row as BastionItemChangeSaveGameRow;
      	// Reads int, int, bool in the writer's order; these records are nested inside battle
      	// result records, so a mismatch here also misaligns the enclosing record.
      	itemRow.ItemID = reader.ReadInt32();
        itemRow.Change = reader.ReadInt32();
        itemRow.ModifyMax = reader.ReadBoolean();
      }
      #endregion Formatter
}
