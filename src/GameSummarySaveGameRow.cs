/*
 * Holds a game-summary save record: the notes collected during a run, fourteen lists of ids and
 * the highest defense strength. SetData fills an instance from an EndGameNoteData array and a
 * GameSummaryManager, and copies every manager list. A static table pairs each FormatterVersion
 * with a reader and a writer, and BinaryFormatter exposes that table. The v8_0 layout begins with
 * the v5_0 notes section. Each list follows as a count-prefixed run of ints in a fixed order, and
 * the highest defense strength comes last, so the reader and writer must keep the same sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Wrapper class for <see cref="GameSummaryManager"/>
/// </summary>
public sealed class GameSummarySaveGameRow : SaveGameRow
{
    /// <summary>
    /// Shared by all instances and built once in the static constructor. In each pair the first
    /// action reads a row and the second writes one.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        _binaryFormatters;

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        BinaryFormatter => _binaryFormatters;
    /// <summary>
    /// Notes found by player during the game
    /// </summary>
    public List<EndGameNoteSaveGameRow> SummaryNotes { get; private set; }
    /// <summary>
    /// The highest defense strength achieved during the game
    /// </summary>
    public int HighestDefenseStrength { get; private set; }
    /// <summary>
    /// These lists start empty, so a row that was never filled serializes each one as a single zero
    /// count.
    /// </summary>
    public List<int> SearchedPilesIds = new List<int>();
    public List<int> TreasurePileIds = new List<int>();
    public List<int> BurntBodies = new List<int>();
    public List<int> ScavengeTextEventTriggers = new List<int>();
    public List<int> StartedScavengeTextEvents = new List<int>();
    public List<int> UnlockedNgPlusCharacters = new List<int>();
    public List<int> UnlockedTraders = new List<int>();

    /// <summary>
    /// Held as District values but stored in the stream as their int casts.
    /// </summary>
    public List<District> VisitedZones = new List<District>();
    public List<int> AvailableBuildings = new List<int>();
    public List<int> BuildingsBuilt = new List<int>();
    public List<int> AvailableUpgrades = new List<int>();
    public List<int> UpgradesBuilt = new List<int>();
    public List<int> CharactersSetAsPlayable = new List<int>();
    public List<int> DeadCharacters = new List<int>();

    static GameSummarySaveGameRow()
    {
        // Only the v5_0 and v8_0 keys are registered. The v5_0 layout carries just the notes, and
        // v8_0 adds the lists and the defense strength after them.
        _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        {
            {
                FormatterVersion.v5_0,
                new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)
            },
            {
                FormatterVersion.v8_0,
                new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v8_0, Serialize_v8_0)
            }
        };
    }

    public GameSummarySaveGameRow()
    {
        // Notes start as an empty list so a fresh row can be serialized, or have notes appended,
        // without a null check.
        SummaryNotes = new List<EndGameNoteSaveGameRow>();
    }


    public override void SetData(params object[] p)
    {
        // Notes are replaced rather than appended to, so calling SetData more than once does not
        // pile up notes. With no arguments the notes end up empty and every other field keeps its
        // value.
        SummaryNotes = new List<EndGameNoteSaveGameRow>();
        if (p.Length > 0)
        {
            // The code expects p[0] to be the notes array and p[1] to be the manager. The as casts
            // yield null when an argument has another type.
            EndGameNoteData[] notesData = p[0] as EndGameNoteData[];
            GameSummaryManager manager = p[1] as GameSummaryManager;
            for (int i = 0; i < notesData.Length; i++)
            {
                SetNoteInitData(notesData[i]);
            }

            SetSummaryManagerInitData(manager);
        }
    }

    /// <summary>
    /// Wraps one note's data in its own save row and appends it, so SummaryNotes keeps the order of
    /// the input array.
    /// </summary>
    private void SetNoteInitData(EndGameNoteData noteData)
    {
        EndGameNoteSaveGameRow endGameNoteSaveGameRow = new EndGameNoteSaveGameRow();
        endGameNoteSaveGameRow.SetData(noteData);
        SummaryNotes.Add(endGameNoteSaveGameRow);
    }

    private void SetSummaryManagerInitData(GameSummaryManager manager)
    {
        // Each list is built as a new copy, so later changes to the manager's collections do not
        // alter what this row saves.
        SearchedPilesIds = new List<int>(manager.SearchedPilesIds);
        TreasurePileIds = new List<int>();
        SearchedPilesIds = new List<int>(manager.SearchedPilesIds);
        TreasurePileIds = new List<int>(manager.TreasurePileIds);
        BurntBodies = new List<int>(manager.BurntBodies);
        ScavengeTextEventTriggers = new List<int>(manager.ScavengeTextEventTriggers);
        StartedScavengeTextEvents = new List<int>(manager.StartedScavengeTextEvents);
        UnlockedNgPlusCharacters = new List<int>(manager.UnlockedNgPlusCharacters);
        UnlockedTraders = new List<int>(manager.UnlockedTraders);
        VisitedZones = new List<District>(manager.VisitedZones);
        AvailableBuildings = new List<int>(manager.AvailableBuildings);
        BuildingsBuilt = new List<int>(manager.BuildingsBuilt);
        AvailableUpgrades = new List<int>(manager.AvailableUpgrades);
        UpgradesBuilt = new List<int>(manager.UpgradesBuilt);
        CharactersSetAsPlayable = new List<int>(manager.CharactersSetAsPlayable);
        DeadCharacters = new List<int>(manager.DeadCharacters);
        HighestDefenseStrength = manager.HighestDefenseStrength;
    }

    #region Serialization

    /// <summary>
    /// Writes a 4-byte note count and then each note's block. For example, two notes give the count
    /// 2 followed by two note blocks.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        GameSummarySaveGameRow gameSummary = row as GameSummarySaveGameRow;
        writer.Write(gameSummary.SummaryNotes.Count);
        foreach (EndGameNoteSaveGameRow summaryNote in gameSummary.SummaryNotes)
        {
            // Every note is written with the v14_0 note format whatever the outer version is. The
            // reader rebuilds each note through the EndGameNoteSaveGameRow(reader) constructor, so
            // the two must agree.
            summaryNote.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        GameSummarySaveGameRow gameSummary = row as GameSummarySaveGameRow;
        // The note list is replaced before reading, so notes from a previous load do not remain.
        gameSummary.SummaryNotes = new List<EndGameNoteSaveGameRow>();
        int notesCount = reader.ReadInt32();
        for (int i = 0; i < notesCount; i++)
        {
            gameSummary.SummaryNotes.Add(new EndGameNoteSaveGameRow(reader));
        }
    }

    public static void Serialize_v8_0(BinaryWriter writer, SaveGameRow row)
    {
        GameSummarySaveGameRow gameSummary = row as GameSummarySaveGameRow;
        // The notes section goes first, so a v8_0 stream starts with exactly the v5_0 layout.
        Serialize_v5_0(writer, row);

        // Each list is written as an int count followed by one 4-byte int per entry. For example,
        // SearchedPilesIds holding 3 and 7 takes 12 bytes: 2, 3, 7.
        int tmpCount = gameSummary.SearchedPilesIds.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.SearchedPilesIds[i]);
        }

        tmpCount = gameSummary.TreasurePileIds.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.TreasurePileIds[i]);
        }

        tmpCount = gameSummary.BurntBodies.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.BurntBodies[i]);
        }

        tmpCount = gameSummary.ScavengeTextEventTriggers.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.ScavengeTextEventTriggers[i]);
        }

        tmpCount = gameSummary.StartedScavengeTextEvents.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.StartedScavengeTextEvents[i]);
        }

        tmpCount = gameSummary.UnlockedNgPlusCharacters.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.UnlockedNgPlusCharacters[i]);
        }

        tmpCount = gameSummary.UnlockedTraders.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.UnlockedTraders[i]);
        }

        // The enum values are written as ints, which matches the int read and cast back in
        // Deserialize_v8_0.
        tmpCount = gameSummary.VisitedZones.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write((int)gameSummary.VisitedZones[i]);
        }

        tmpCount = gameSummary.AvailableBuildings.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.AvailableBuildings[i]);
        }

        tmpCount = gameSummary.BuildingsBuilt.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.BuildingsBuilt[i]);
        }

        tmpCount = gameSummary.AvailableUpgrades.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.AvailableUpgrades[i]);
        }

        tmpCount = gameSummary.UpgradesBuilt.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.UpgradesBuilt[i]);
        }

        tmpCount = gameSummary.CharactersSetAsPlayable.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.CharactersSetAsPlayable[i]);
        }

        tmpCount = gameSummary.DeadCharacters.Count;
        writer.Write(tmpCount);
        for (int i = 0; i < tmpCount; i++)
        {
            writer.Write(gameSummary.DeadCharacters[i]);
        }

        // The defense strength is the last field of the layout.
        writer.Write(gameSummary.HighestDefenseStrength);
    }

    public static void Deserialize_v8_0(BinaryReader reader, SaveGameRow row)
    {
        GameSummarySaveGameRow gameSummary = row as GameSummarySaveGameRow;
        // The read order must mirror Serialize_v8_0 exactly. Reading a list out of sequence would
        // shift every later count and value.
        Deserialize_v5_0(reader, row);

        // Entries are appended to whatever the list already holds. The lists are not cleared
        // first, so a freshly constructed row yields exactly the stored values.
        int tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.SearchedPilesIds.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.TreasurePileIds.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.BurntBodies.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.ScavengeTextEventTriggers.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.StartedScavengeTextEvents.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.UnlockedNgPlusCharacters.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.UnlockedTraders.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            // The stored int is cast back to District as written.
            gameSummary.VisitedZones.Add((District)reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.AvailableBuildings.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.BuildingsBuilt.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.AvailableUpgrades.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.UpgradesBuilt.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.CharactersSetAsPlayable.Add(reader.ReadInt32());
        }

        tmpCount = reader.ReadInt32();
        for (int i = 0; i < tmpCount; i++)
        {
            gameSummary.DeadCharacters.Add(reader.ReadInt32());
        }

        // The final int of the layout restores the highest defense strength.
        gameSummary.HighestDefenseStrength = reader.ReadInt32();
    }

    #endregion Serialization
}
