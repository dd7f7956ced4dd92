using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Header row of a save: which game and branch it belongs to, its day and date, how the game was
/// started and the characters in the party. It is the first table of every save file, so the
/// save lists read it alone (SaveGameSystem.GetConsistantData) without loading the rest.
/// </summary>
public sealed class ConsistentDataSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Files older than this are reported as corrupted instead of being offered an upgrade. Saves
    /// of v3_0 still load: the load warning checks games last played with version 3 or lower, and
    /// the upgrade runs a step at v4_0.
    /// </summary>
    public const FormatterVersion MinimalVersion = FormatterVersion.v3_0;

    /// <summary>
    /// Scenarios, and with them the onboarding, are saved from v9_0 on (StartingGameSettings
    /// writes the scenario type from that version), so a player whose last save is older played
    /// before onboarding existed.
    /// </summary>
    public const FormatterVersion MinimalFakeOnboardingVersion = FormatterVersion.v9_0;

    /// <summary>
    /// One layout only: SaveGameRow.Serialize falls back to it for any version asked for, and
    /// GetConsistantData reads every file with Deserialize_v14_0.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        {
            {
                FormatterVersion.v14_0,
                new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v14_0, Serialize_v14_0)
            }
        };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
        BinaryFormatter => _binaryFormatters;

    /// <summary>
    /// Day the save was made on; a loaded game resumes on it.
    /// </summary>
    public int Day { get; private set; }

    /// <summary>
    /// UTC ticks of the moment the save was made.
    /// </summary>
    public long Date { get; private set; }

    /// <summary>
    /// Number of the game folder (Game&lt;n&gt;); 0 until the first save of a new game takes the
    /// number GameManager has just handed out.
    /// </summary>
    public int GameNumber { get; private set; }

    public int GameBranchNumber { get; private set; }

    /// <summary>
    /// How many sessions of this game have been played; the next session is one higher.
    /// </summary>
    public int SessionNumber { get; private set; }

    /// <summary>
    /// FormatterVersion (as int) of the game that last played and saved this game. Upgrading a
    /// file does not change it.
    /// </summary>
    public int LastGameVersion { get; private set; }

    /// <summary>
    /// Format version of the file the row was read from; not stored in the row itself, it comes
    /// from the file header (SetGameVersion).
    /// </summary>
    public FormatterVersion GameVersion { get; private set; }

    public string GameName { get; private set; }
    public bool Mod { get; private set; }
    public bool NewGamePlus { get; private set; }
    public bool IronMode { get; private set; }
    public bool PrologueOrDemo { get; private set; }
    public ScenarioType ScenarioType { get; private set; }

    public List<ConsistentDataCharacter> CharacterData { get; private set; }

    /// <summary>
    /// A new game starts on day 1 with no game number yet; SetData fills the rest at the first
    /// save.
    /// </summary>
    public ConsistentDataSaveGameRow()
    {
        Day = 1;
        Date = DateTime.UtcNow.Ticks;
        GameBranchNumber = 1;
        LastGameVersion = (int)CurrentVersion;
        GameVersion = CurrentVersion;
        GameName = string.Empty;
        CharacterData = new List<ConsistentDataCharacter>();
    }

    /// <summary>
    /// Takes everything from the running game; the parameters are not used. The game number and
    /// branch are kept once set, so a loaded game keeps its own.
    /// </summary>
    public override void SetData(params object[] param)
    {
        Day = Castle.Day;
        Date = DateTime.UtcNow.Ticks;
        LastGameVersion = (int)CurrentVersion;
        GameVersion = CurrentVersion;

        GameManager gameManager = StaticTagFinder.GameManager;
        if (GameNumber == 0)
        {
            GameNumber = gameManager.GameNumber;
            GameBranchNumber = gameManager.GameBranch;
        }
        SessionNumber = gameManager.SessionNumber;

        Mod = LoadingManager.IsMod;
        GameName = Mod && StaticTagFinder.LoadingManager != null
            ? StaticTagFinder.LoadingManager.CurrentModData.ModName
            : gameManager.GameName;
        if (GameName == null)
        {
            GameName = string.Empty;
        }

        StartingGameSettings settings = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings;
        NewGamePlus = settings.IsItNewGamePlus;
        IronMode = settings.Ironmode;
        ScenarioType = settings.ScenarioType;
        PrologueOrDemo = PetsManager.IsPtaki;

        CharacterData = new List<ConsistentDataCharacter>();
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].CharacterSaveGameRow != null)
            {
                CharacterData.Add(new ConsistentDataCharacter(characters[i].CharacterSaveGameRow));
            }
        }
    }

    public void SetBranch(int branchNumber)
    {
        GameBranchNumber = branchNumber;
    }

    public void SetDate(long dateTicks)
    {
        Date = dateTicks;
    }

    public void SetGameVersion(FormatterVersion version)
    {
        GameVersion = version;
    }

    /// <summary>
    /// The save keeps no build changeset, so the "Loaded changeset" log line ends with the format
    /// version of the game that last saved it.
    /// </summary>
    public string GetEndOfChangesetString()
    {
        return string.Format(": {0}", (FormatterVersion)LastGameVersion);
    }

    public override string ToString()
    {
        return string.Format("Game {0}.{1}, day {2}, session {3}, saved {4:yyyy-MM-dd HH:mm} UTC, file version {5}, characters: {6}",
            GameNumber, GameBranchNumber, Day, SessionNumber, new DateTime(Date), GameVersion, CharacterData.Count);
    }

    #region Serialization

    /// <summary>
    /// Field order here must match Deserialize_v14_0 exactly: six numbers, the game name, four
    /// flags, the scenario type as int32, then the character count and each character.
    /// </summary>
    public static void Serialize_v14_0(BinaryWriter writer, SaveGameRow row)
    {
        var item = row as ConsistentDataSaveGameRow;
        writer.Write(item.Day);
        writer.Write(item.Date);
        writer.Write(item.GameNumber);
        writer.Write(item.GameBranchNumber);
        writer.Write(item.SessionNumber);
        writer.Write(item.LastGameVersion);
        writer.Write(item.GameName ?? string.Empty);
        writer.Write(item.Mod);
        writer.Write(item.NewGamePlus);
        writer.Write(item.IronMode);
        writer.Write(item.PrologueOrDemo);
        writer.Write((int)item.ScenarioType);
        writer.Write(item.CharacterData.Count);
        for (int i = 0; i < item.CharacterData.Count; i++)
        {
            item.CharacterData[i].Serialize(writer);
        }
    }

    /// <summary>
    /// The characters replace any the row held before.
    /// </summary>
    public static void Deserialize_v14_0(BinaryReader reader, SaveGameRow row)
    {
        var item = row as ConsistentDataSaveGameRow;
        item.Day = reader.ReadInt32();
        item.Date = reader.ReadInt64();
        item.GameNumber = reader.ReadInt32();
        item.GameBranchNumber = reader.ReadInt32();
        item.SessionNumber = reader.ReadInt32();
        item.LastGameVersion = reader.ReadInt32();
        item.GameName = reader.ReadString();
        item.Mod = reader.ReadBoolean();
        item.NewGamePlus = reader.ReadBoolean();
        item.IronMode = reader.ReadBoolean();
        item.PrologueOrDemo = reader.ReadBoolean();
        item.ScenarioType = (ScenarioType)reader.ReadInt32();
        int charactersCount = reader.ReadInt32();
        item.CharacterData = new List<ConsistentDataCharacter>(charactersCount);
        for (int i = 0; i < charactersCount; i++)
        {
            item.CharacterData.Add(new ConsistentDataCharacter(reader));
        }
    }

    #endregion Serialization
}
