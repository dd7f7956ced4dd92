/*
 * Holds one pile's saved state and converts it to and from a binary stream. A row is filled in one
 * of three ways: from a live PileObject, from PileBaseData plus an Inventory, or from a
 * BinaryReader through the inherited Deserialize. The static constructor registers a single
 * reader/writer pair under v5_0, and the BinaryFormatter override hands that table to the base
 * class. The writer and reader must match field for field. A destroyed row carries only Id and the
 * flag, and only DeadAnimal rows add a prefab name.
 */
using System.Collections.Generic;
using System.IO;

public sealed class PileObjectSaveGameRow: SaveGameRow
{
    /// <summary>
    /// Shared by every instance and built once, in the static constructor. Each version key maps to
    /// a pair holding the reader first and the writer second.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    public int Id { get; private set; }
    /// <summary>
    /// This is the only public setter. Setting it to true before SetInitData(PileObject) makes that
    /// call change nothing. When it is true, the writer emits only Id and this flag.
    /// </summary>
    public bool IsDestroyed { get; set; }
    public PileType Type { get; private set; }

    public bool AlreadyLooted { get; private set; }
    public float Progress { get; private set; }
    public bool IsButtonHiddenByNode { get; private set; }
    public bool IsModelHiddenByNode { get; private set; }
    public int CurrentMapMarkIndex { get; private set; }

    public PileBaseDataSaveGameRow PileBaseData { get; private set; }
    public InventorySaveGameRow Inventory { get; private set; }
    /// <summary>
    /// Filled only for DeadAnimal rows and null otherwise. The writer emits it only for DeadAnimal,
    /// so a row of that type needs a value here when it is saved.
    /// </summary>
    public string PrefabName { get; private set; }

    /// <summary>
    /// Both SetInitData overloads set this to string.Empty for any type other than PlayerBody, so
    /// it is never null after either one.
    /// </summary>
    public string CharacterOwnerName { get; private set; }

    public PileObjectSaveGameRow() { }

    public PileObjectSaveGameRow(PileBaseData data, Inventory inv, PileType pileType = PileType.Default)
    {
        // Type is set before SetInitData because this overload of SetInitData never assigns Type,
        // so the argument survives.
        Type = pileType;
        SetInitData(data, inv);
    }

    public PileObjectSaveGameRow(PileObject pile, PileType pileType = PileType.Default) 
    {
        Type = pileType;
        // SetInitData overwrites Type with pile.PileType, so the check below tests the pile's own
        // type rather than the pileType argument.
        SetInitData(pile);

        if (Type == PileType.DeadAnimal)
        {
            // This mirrors the writer's DeadAnimal-only field, so that prefab name and type stay
            // consistent.
            PrefabName = pile.Data.PrefabName;
        }
    }

    public PileObjectSaveGameRow(BinaryReader reader) 
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    public void SetInitData(PileObject pile)
    {
        // A row already marked destroyed keeps its current values. Only the reduced Id-and-flag
        // record of it is written.
        if (!IsDestroyed)
        {
            Id = pile.Data.Id;
            AlreadyLooted = pile.AlreadyLooted;

            Progress = pile.Progress;
            IsButtonHiddenByNode = pile.IsButtonHiddenByNode;
            IsModelHiddenByNode = pile.IsModelHiddenByNode;
            CurrentMapMarkIndex = pile.CurrentMapMarkIndex;

            PileBaseData = new PileBaseDataSaveGameRow(pile.PileBaseData);
            Inventory = new InventorySaveGameRow(pile.Inventory);
            Type = pile.PileType;
            // GetTagOwner is read only for player bodies. Every other type stores an empty string,
            // which still gets written.
            CharacterOwnerName = Type == PileType.PlayerBody ? pile.GetTagOwner : string.Empty;
        }
    }

    /// <summary>
    /// Progress stays at its default of 0, and Type keeps whatever the constructor set. The hidden
    /// flags are the inverse of the start flags: for example, ShowButtonAtStart true gives
    /// IsButtonHiddenByNode false.
    /// </summary>
    public void SetInitData(PileBaseData pileBaseData, Inventory inv)
    {
        Id = pileBaseData.Id;
        AlreadyLooted = pileBaseData.AlreadyLooted;

        IsButtonHiddenByNode = !pileBaseData.ShowButtonAtStart;
        IsModelHiddenByNode = !pileBaseData.ShowModelAtStart;
        CurrentMapMarkIndex = pileBaseData.MapMarkIndex;

        PileBaseData = new PileBaseDataSaveGameRow(pileBaseData);
        Inventory = new InventorySaveGameRow(inv);
        CharacterOwnerName = string.Empty;
    }

    public override void SetData(params object[] param)
    {
        // Only param[0] is used. It is routed through the PileObject overload, so the destroyed
        // guard applies here too.
        SetInitData(param[0] as PileObject);
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        PileObjectSaveGameRow pileObjectSaveGameRow = (PileObjectSaveGameRow)row;

        // Id and IsDestroyed always come first, because the reader needs the flag before it
        // decides whether anything else follows.
        writer.Write(pileObjectSaveGameRow.Id);
        writer.Write(pileObjectSaveGameRow.IsDestroyed);

        if (!pileObjectSaveGameRow.IsDestroyed)
        {
            writer.Write((int)pileObjectSaveGameRow.Type);
            writer.Write(pileObjectSaveGameRow.AlreadyLooted);

            writer.Write(pileObjectSaveGameRow.Progress);
            writer.Write(pileObjectSaveGameRow.IsButtonHiddenByNode);
            writer.Write(pileObjectSaveGameRow.IsModelHiddenByNode);
            writer.Write(pileObjectSaveGameRow.CurrentMapMarkIndex);

            // The nested rows write themselves with the v14_0 formatter. On load, their
            // BinaryReader constructors read them back in this same position.
            pileObjectSaveGameRow.PileBaseData.Serialize(writer, FormatterVersion.v14_0);
            pileObjectSaveGameRow.Inventory.Serialize(writer, FormatterVersion.v14_0);

            // The prefab name sits between the inventory and the owner name only for DeadAnimal.
            // The reader branches on the Type it has just read, so both sides must use the same
            // test.
            if (pileObjectSaveGameRow.Type == PileType.DeadAnimal)
            {
                writer.Write(pileObjectSaveGameRow.PrefabName);
            }

            writer.Write(pileObjectSaveGameRow.CharacterOwnerName);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        PileObjectSaveGameRow pileObjectSaveGameRow = (PileObjectSaveGameRow)row;

        pileObjectSaveGameRow.Id = reader.ReadInt32();
        pileObjectSaveGameRow.IsDestroyed = reader.ReadBoolean();

        // When the flag is true, reading stops here. Type, the nested rows and the names then keep
        // their defaults.
        if (!pileObjectSaveGameRow.IsDestroyed)
        {
            pileObjectSaveGameRow.Type = (PileType)reader.ReadInt32();
            pileObjectSaveGameRow.AlreadyLooted = reader.ReadBoolean();

            pileObjectSaveGameRow.Progress = reader.ReadSingle();
            pileObjectSaveGameRow.IsButtonHiddenByNode = reader.ReadBoolean();
            pileObjectSaveGameRow.IsModelHiddenByNode = reader.ReadBoolean();
            pileObjectSaveGameRow.CurrentMapMarkIndex = reader.ReadInt32();

            pileObjectSaveGameRow.PileBaseData = new PileBaseDataSaveGameRow(reader);
            pileObjectSaveGameRow.Inventory = new InventorySaveGameRow(reader);

            if (pileObjectSaveGameRow.Type == PileType.DeadAnimal)
            {
                pileObjectSaveGameRow.PrefabName = reader.ReadString();
            }

            pileObjectSaveGameRow.CharacterOwnerName = reader.ReadString();
        }
    }

    /// <summary>
    /// Runs once per type before first use, so _binaryFormatters is populated before any instance
    /// can hand it to the base class.
    /// </summary>
    static PileObjectSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));

        _binaryFormatters = dict;
    }

}
