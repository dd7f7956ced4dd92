/*
 * Keeps the game's save data in one table per save object type, writes those tables to a binary
 * save file, and reads them back, upgrading old saves one formatter version at a time. A file
 * begins with the formatter version as an int, then the table count, then one int key per table,
 * then each table's own block in the order the tables were written. Loading fills the tables; each
 * game system then reports itself through LoadingFinishedForSpecificSystem, and once every type
 * has reported, the queued post-load actions run once and are cleared. Saving into a file that
 * already exists starts a new game branch folder instead of overwriting it, except while a save is
 * being upgraded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class SaveGameSystem : DontDestroyOnLoadStaticTagFinderObject
{
    /// <summary>
    /// Set to true by LoadAndUpgradeIfAgreedGame and to false by NewGame; InitLoad(ModData) only
    /// rebuilds the tables when it is false.
    /// </summary>
    public bool IsItLoadedGame { get; private set; }

    /// <summary>
    /// True only while LoadGameData runs with needToRewrite; SaveGame then skips creating a new
    /// branch, so each upgraded version overwrites the file it was read from.
    /// </summary>
    public bool IsUpgradingSave { get; private set; }

    /// <summary>
    /// Version the save had before the upgrade started; it is set together with IsUpgradingSave and
    /// is not reset afterwards.
    /// </summary>
    public FormatterVersion InitialFormatterVersionOnUpgrade { get; private set; }

    public SaveGameSystemFileManager FileManager
    {
        get { return saveFileManager; }
    }

    public event System.Action OnSaveRemoved;

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.SaveGame; }
    }

    /// <summary>
    /// Wraps onGameLoaded_ and records every handler in _onGameLoadedSubscribers, so
    /// ClearAllOnGameLoadedSubscribers can detach handlers one by one without knowing who added
    /// them.
    /// </summary>
    private event System.Action _onGameLoaded
    {
        add
        {
            onGameLoaded_ += value;
            _onGameLoadedSubscribers.Add(value);
        }
        remove
        {
            onGameLoaded_ -= value;
            _onGameLoadedSubscribers.Remove(value);
        }
    }

    private event System.Action onGameLoaded_;

    /// <summary>
    /// True once every system has reported its load, or straight away for a new game;
    /// AddPostLoadingAction reads it to decide between running an action now and queueing it.
    /// </summary>
    private bool _loadingFinished;
    /// <summary>
    /// One table per save object type, created by InitDictionary; most accessors index it directly,
    /// so they need InitDictionary to have run first.
    /// </summary>
    private Dictionary<SaveObjectType, ISaveGameTable> _loadedObjects;
    /// <summary>
    /// Load flag per table type; loading counts as finished only when every entry is true.
    /// </summary>
    private Dictionary<SaveObjectType, bool> _systemsLoaded;
    /// <summary>
    /// Static so that the deferred load action can be reached from the static OnGameWillBeLoaded
    /// handler after the scene reloads.
    /// </summary>
    private static System.Action SceneLoadAction;

    private string _outputLogFileName = "output_log.txt";
    private string _editorLogFileName = "Editor.log";

    private readonly List<System.Action> _onGameLoadedSubscribers = new List<System.Action>();
    private readonly SaveGameSystemFileManager saveFileManager = new SaveGameSystemFileManager();

    /// <summary>
    /// The file manager is initialised before base.Awake, so its paths are ready as soon as the
    /// base class registers this object.
    /// </summary>
    protected override void Awake()
    {
        saveFileManager.Init();
        base.Awake();
    }

    /// <summary>
    /// The tables are built here, so calls that index _loadedObjects directly need Start to have
    /// run, or InitDictionary to have been called, beforehand.
    /// </summary>
    private void Start()
    {
        InitDictionary();
        DontDestroyOnLoad(gameObject);
        StaticTagFinder.GameManager.OnGameWillBeStarted += GameWillBeStarted;
    }

    /// <summary>
    /// Passes an empty path; CheckVersionAndLoadGame takes the path to load from the file manager
    /// after refreshing the session paths.
    /// </summary>
    public void ContinueGame()
    {
        CheckVersionAndLoadGame(string.Empty);
    }

    /// <summary>
    /// The remove accessor also takes the handler out of the list, so the list gets shorter on each
    /// pass and the loop stops when it is empty.
    /// </summary>
    public void ClearAllOnGameLoadedSubscribers()
    {
        while (_onGameLoadedSubscribers.Count > 0)
        {
            _onGameLoaded -= _onGameLoadedSubscribers[0];
        }
    }

    /// <summary>
    /// Adds to the table for the given type and returns what that table's AddRow returns; it throws
    /// if the tables were never built.
    /// </summary>
    public ISaveGameRow AddRow(SaveObjectType saveObjectType, ISaveGameRow saveGameObject)
    {
        return _loadedObjects[saveObjectType].AddRow(saveGameObject);
    }

    /// <summary>
    /// Returns false instead of throwing when the tables have not been built yet.
    /// </summary>
    public bool RemoveRow(SaveObjectType saveObjectType, ISaveGameRow gameRowToRemove)
    {
        if (_loadedObjects == null)
            return false;
        return _loadedObjects[saveObjectType].RemoveRow(gameRowToRemove);
    }

    //Tutaj nie mam przekazanej modyfikacji w take-nu nowe gry.
    public void GameWillBeStarted(bool newGame)
    {
        if (newGame)
        {
            NewGame();
        }
    }

    /// <summary>
    /// Marks loading as finished and queues two actions: create a fresh session folder, then write
    /// the first save into it. They run in that order when the last system reports through
    /// LoadingFinishedForSpecificSystem, so the save lands in the new folder.
    /// </summary>
    private void NewGame()
    {
        IsItLoadedGame = false;
        _loadingFinished = true;
        _onGameLoaded += saveFileManager.CreateAndSetNewSaveSessionDirectoryPath;
        _onGameLoaded += CreateSaveOfNewGame;
    }

    /// <summary>
    /// Only the new-game branch does anything: it rebuilds every table and seeds it with init data
    /// from the given mod. For a loaded game the tables come from the file instead.
    /// </summary>
    public void InitLoad(ModData modData)
    {
        if (IsItLoadedGame)
        {
            //Laduje zapis
        }
        else
        {
            InitDictionary();
            foreach (var dictionaryElement in _loadedObjects)
            {
                InitLoad(modData, dictionaryElement.Key);
            }
            //Nowa gra
        }
    }

    /// <summary>
    /// Replaces the table's initial data with the default values for that type taken from the given
    /// mod data.
    /// </summary>
    private void InitLoad(ModData modData, SaveObjectType objectType)
    {
        _loadedObjects[objectType].SetInitData(SaveGameSystemInitValues.GetInitData(objectType, modData));
    }

    /// <summary>
    /// An empty savePath falls back to the file manager's current save file. If that file already
    /// exists and no upgrade is running, a new game branch is created from it (using the previous
    /// day), the current folder is switched to that branch, the new consistent data is loaded into
    /// the game manager, and each consistent-data row is stamped with the new branch number before
    /// writing.
    /// </summary>
    public void SaveGame(string savePath, FormatterVersion version)
    {
        var saveFilePath = string.IsNullOrEmpty(savePath) ? saveFileManager.GetSaveGameFileNameFullPath : savePath;
        
        if (!IsUpgradingSave)
        {
            if (File.Exists(saveFilePath))
            {
                string newGameFolderPath;
                var newConsistentData = FileManager.CreateNewGameBranch(saveFilePath, Castle.Day - 1, out newGameFolderPath);
                if (newConsistentData != null)
                {
                    FileManager.SetCurrentlyLoadedFolderDirectly(newGameFolderPath);
                    saveFilePath = saveFileManager.GetSaveGameFileNameFullPath;
                    StaticTagFinder.GameManager.LoadConsistentData(newConsistentData);
                    foreach (ConsistentDataSaveGameRow row in _loadedObjects[SaveObjectType.ConsistentData].Rows)
                    {
                        row.SetBranch(newConsistentData.GameBranchNumber);
                    }
                }
            }
        }

        // The path is empty when there is no current session, so nothing is written.
        if (string.IsNullOrEmpty(saveFilePath))
        {
            Debug.LogErrorFormat("[SaveGameSystem] GetSaveGameFileNameFullPath is null or empty, probably because current session is empty. Game will not be saved. If you fired game from \"{0}\" (devuser work), it's ok (by design).", "SiegeMainScene");
            return;
        }

        var currentGameFolderPath = FileManager.GetCurrentlyLoadedGameDirectoryFolder;

        Debug.LogFormat("SAVE PATH: {0}", saveFilePath);
        Debug.LogFormat("FOLDER PATH: {0}", currentGameFolderPath);
        
        // FileMode.Create truncates any existing file, so the whole file is rewritten. The header
        // is the version, then the table count, then all the type keys, and only after that each
        // table's block. The loader reads all the keys first, so the two loops must stay separate.
        using (var saveStream = new FileStream(saveFilePath, FileMode.Create))
        {
            var writer = new BinaryWriter(saveStream);


            writer.Write((int)version);
            writer.Write(_loadedObjects.Count);
            foreach (var dictionaryElement in _loadedObjects)
            {
                writer.Write((int)dictionaryElement.Key);
            }
            foreach (var dictionaryElement in _loadedObjects)
            {
                // Each table gets SaveRequested before its Save call.
                dictionaryElement.Value.SaveRequested();
                dictionaryElement.Value.Save(writer, version);
            }
        }

        // The logs and mod data go to the folder taken before writing; if a branch was created
        // above, that is already the new branch folder.
        TryCopyLogsToSaveFolder(currentGameFolderPath);
        SiegeModSaver.SaveModToSave(StaticTagFinder.LoadingManager == null ? LoadingManager.BaseGameData : StaticTagFinder.LoadingManager.CurrentModData, currentGameFolderPath);
        
        if (StaticTagFinder.UiSaveGameMarker != null)
        {
            StaticTagFinder.UiSaveGameMarker.Show();
        }

        Debug.LogFormat("Game SAVED: {0}", saveFilePath);
    }

    /// <summary>
    /// Rewrites only the consistent-data block of the save at readPath into savePath and copies
    /// everything else unchanged. It reads the block in the same place GetConsistantData does,
    /// right after the type-key list, so the ConsistentData table must be the first block in the
    /// file.
    /// </summary>
    public void SaveConsistentData(string savePath, ConsistentDataSaveGameRow consistentData, string readPath)
    {
        var saveFilePath = string.IsNullOrEmpty(savePath) ? saveFileManager.GetSaveGameFileNameFullPath : savePath;

        if (string.IsNullOrEmpty(saveFilePath))
        {
            Debug.LogErrorFormat("[SaveGameSystem] GetSaveGameFileNameFullPath is null or empty, probably because current session is empty. Game will not be saved. If you fired game from \"{0}\" (devuser work), it's ok (by design).", "SiegeMainScene");
            return;
        }

        var currentGameFolderPath = saveFileManager.GetSaveGameFolderFromFullPath(saveFilePath);

        Debug.LogFormat("SAVE PATH: {0}", saveFilePath);
        Debug.LogFormat("FOLDER PATH: {0}", currentGameFolderPath);

        // Both streams are disposed when the block ends; readPath must exist, because
        // FileMode.Open throws otherwise.
        using (var saveStream = new FileStream(saveFilePath, FileMode.Create))
        using (var loadStream = new FileStream(readPath, FileMode.Open))
        {
            var writer = new BinaryWriter(saveStream);
            var reader = new BinaryReader(loadStream);


            //Bierzemy informacje o wersji formatowania, liczbie plikow i typach plików
            writer.Write(reader.ReadInt32());
            var rowsCount = reader.ReadInt32();
            writer.Write(rowsCount);
            for (int i = 0; i < rowsCount; i++)
            {
                writer.Write(reader.ReadInt32());
            }

            // These two ints sit between the type list and the row data; they are copied as they
            // are, in the same place where GetConsistantData skips them.
            writer.Write(reader.ReadInt32());
            writer.Write(reader.ReadInt32());
            // The old row is read into a discarded object only to move the reader past it; the
            // replacement is then written in the v14_0 layout.
            ConsistentDataSaveGameRow.Deserialize_v14_0(reader, new ConsistentDataSaveGameRow());
            ConsistentDataSaveGameRow.Serialize_v14_0(writer, consistentData);

            // Copies the rest of the source file unchanged, so every table after the consistent
            // data keeps its bytes.
            var bytes = ReadAllBytes(reader);
            writer.Write(bytes);
        }

        SiegeModSaver.SaveModToSave(
            StaticTagFinder.LoadingManager == null
                ? LoadingManager.BaseGameData
                : StaticTagFinder.LoadingManager.CurrentModData, currentGameFolderPath);
        if (StaticTagFinder.UiSaveGameMarker != null)
        {
            StaticTagFinder.UiSaveGameMarker.Show();
        }

        Debug.LogFormat("Game SAVED: {0}", saveFilePath);
    }

    /// <summary>
    /// Reads in 4096-byte chunks until Read returns 0 and gathers them in a memory stream. A reader
    /// already at its end gives an empty array.
    /// </summary>
    public static byte[] ReadAllBytes(BinaryReader reader)
    {
        using (var ms = new MemoryStream())
        {
            byte[] buffer = new byte[4096];
            int count;
            while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
                ms.Write(buffer, 0, count);
            return ms.ToArray();
        }
    }

    public void SetGlobalData()
    {
    }


    /// <summary>
    /// Refreshes the session paths, loads the file manager's current load path, and rejects saves
    /// that are too old, unreadable, or not allowed in this mode. A save from a different version
    /// goes through the upgrade confirmation window; a save from the current version loads straight
    /// away.
    /// </summary>
    public void CheckVersionAndLoadGame(string loadPath)
    {
        var fileManager = StaticTagFinder.SaveGameSystem.FileManager;
        fileManager.UpdateAllGameSessionPaths(true);

        string gamePath = saveFileManager.GetLoadGameFileNameFullPath;
        // Finds the save that comes before the loaded one in its branch. For a path array [a, b,
        // c] with c being loaded, previous becomes b; for [c] it becomes null. If no array ends
        // with the load path, previous stays equal to the load path.
        string previous = saveFileManager.GetLoadGameFileNameFullPath;
        foreach (var keyValue in fileManager.SavePaths)
        {
            if (keyValue.Value == null || keyValue.Value.Length == 0) continue;
            if (keyValue.Value[keyValue.Value.Length - 1] == saveFileManager.GetLoadGameFileNameFullPath)
            {
                previous = keyValue.Value.Length > 1 ? keyValue.Value[keyValue.Value.Length - 2] : null;
            }
        }

        if (string.IsNullOrEmpty(gamePath))
        {
            Debug.LogErrorFormat("Directory doesn't contain save files or doesn't contain valid save files: \"{0}\". Nothing to load", saveFileManager.GetSaveDirectoryFullPath);
            return;
        }

        Debug.LogFormat("LOAD PATH: {0}", gamePath);
        int day;
        var currentVersion = GetSaveVersionAndDay(gamePath, out day);
        // Versions below the minimum have no consistent-data block this reader understands, so the
        // user gets the corrupted-save message.
        if (currentVersion < ConsistentDataSaveGameRow.MinimalVersion)
        {
            StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiSaveCorrupted"), null, null, true,
                true);
            return;
        }

        var consistentData = GetConsistantData(gamePath);
        if (consistentData == null)
        {
            StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiSaveCorrupted"), null, null, true,
                true);
            return;
        }

        // When PetsManager.IsPtaki is set, only saves flagged as prologue or demo are accepted.
        if (PetsManager.IsPtaki && !consistentData.PrologueOrDemo)
        {
            StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiPrologueSaveError"), null, null,
                true, true);
            return;
        }

        if (currentVersion != StaticTagFinder.GameVersion.ActualGameVersion)
        {
            // Before the main upgrade, the pre-update action upgrades the previous save in the
            // branch, if there is one, using the current save's version.
            LoadAndUpgradeIfAgreedGameWithConfirmationWindow(gamePath, currentVersion, true, false,
                delegate { if (previous != null) LoadGameData(previous, currentVersion, true); });
        }
        else
        {
            LoadAndUpgradeIfAgreedGame(gamePath, currentVersion, false);
        }
    }

    /// <summary>
    /// Reads the formatter version from the first int, skips the second, and returns the third
    /// through day. The version starts at v1_0 and the day at 1, but those defaults are never
    /// returned, since opening or reading a missing or short file throws.
    /// </summary>
    public FormatterVersion GetSaveVersionAndDay(string savePath, out int day)
    {
        var formatterVersion = FormatterVersion.v1_0;
        day = 1;
        using (var saveStream = new FileStream(savePath, FileMode.Open))
        {
            var reader = new BinaryReader(saveStream);

            formatterVersion = (FormatterVersion) reader.ReadInt32();

            reader.ReadInt32();
            day = reader.ReadInt32();
        }
        return formatterVersion;
    }
    
    /// <summary>
    /// For each game folder it checks only the last path returned by GetAllSavesInDirectory, and
    /// returns true as soon as one of them is older than the given version. Empty folders are
    /// skipped.
    /// </summary>
    public bool HasOldSaves(FormatterVersion olderThan)
    {
        foreach (var gameFolderPath in FileManager.GetAllGamesFolders)
        {
            var gameSavesPaths = FileManager.GetAllSavesInDirectory(gameFolderPath);
            var saveslength = gameSavesPaths.Length;
            if (saveslength > 0)
            {
                int day;
                FormatterVersion lastSaveVersion = GetSaveVersionAndDay(gameSavesPaths[saveslength - 1], out day);
                if (lastSaveVersion < olderThan)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Walks the same header as SaveGame wrote it: version, count, type keys, then two ints. It
    /// then reads the consistent-data row and stamps it with the file's version. Returns null for
    /// files below the minimal version.
    /// </summary>
    public ConsistentDataSaveGameRow GetConsistantData(string dataPath)
    {
        var formatterVersion = FormatterVersion.v1_0;
        ConsistentDataSaveGameRow dataSaveGameRow = new ConsistentDataSaveGameRow();
        using (var saveStream = new FileStream(dataPath, FileMode.Open))
        {
            var reader = new BinaryReader(saveStream);

            formatterVersion = (FormatterVersion) reader.ReadInt32();

            if (formatterVersion < ConsistentDataSaveGameRow.MinimalVersion)
                return null;

            var rowsCount = reader.ReadInt32();
            for (var i = 0; i < rowsCount; i++)
            {
                reader.ReadInt32();
            }
            reader.ReadInt32();
            reader.ReadInt32();
            ConsistentDataSaveGameRow.Deserialize_v14_0(reader, dataSaveGameRow);
            dataSaveGameRow.SetGameVersion(formatterVersion);
        }
        return dataSaveGameRow;
    }

    /// <summary>
    /// Opens a decision window; nothing is loaded until the user confirms. When path is a file,
    /// only that save is processed; otherwise it is treated as a game folder and every save in it
    /// is processed. updateOnly rewrites each save to newer versions without starting the game;
    /// otherwise each save goes through the full load.
    /// </summary>
    public void LoadAndUpgradeIfAgreedGameWithConfirmationWindow(string path, FormatterVersion currentVersion, bool needToRewrite, bool updateOnly, System.Action preUpdateAction = null, System.Action postUpdateAction = null)
    {
        Debug.LogErrorFormat("Save version: {0}", currentVersion);
        var uiWindowDecision = StaticTagFinder.WindowsManager.UiWindowGameDecision;

        uiWindowDecision.Init(delegate
        {
            if (preUpdateAction != null) preUpdateAction.Invoke();
            // A save file path upgrades that save alone; a game folder path upgrades every save in it.
            var saves = File.Exists(path) ? new[] { path } : StaticTagFinder.SaveGameSystem.FileManager.GetAllSavesInDirectory(path);
            if (updateOnly)
            {
                for (int i = 0; i < saves.Length; i++)
                {
                    LoadGameData(saves[i], currentVersion, true);
                }
            }
            else
            {
                for (int i = 0; i < saves.Length; i++)
                {
                    LoadAndUpgradeIfAgreedGame(saves[i], currentVersion, true);
                }
            }

            if (postUpdateAction != null) postUpdateAction.Invoke();
        }, string.Format(LanguageManager.Translate("GuiSaveNotCompatible"), currentVersion, StaticTagFinder.GameVersion.ActualGameVersion),
        null, null, false, false);

        // Sets the window up for the main menu and leaves the character HUD usable while it is
        // open.
        uiWindowDecision.BlockCharactersHud = false;
        uiWindowDecision.IsInMainMenu = true;

        uiWindowDecision.OpenWindow();
    }

    /// <summary>
    /// Marks the session as a loaded game and points the file manager at the save's folder. With
    /// loadAfterSceneReload the data is read only when LoadingManager raises OnGameWillBeLoaded;
    /// without it, the data is read first and the game load is requested only if reading succeeded.
    /// </summary>
    public void LoadAndUpgradeIfAgreedGame(string path, FormatterVersion currentVersion, bool needToRewrite, bool loadAfterSceneReload = false)
    {
        IsItLoadedGame = true;
        _loadingFinished = false;
        FileManager.SetCurrentlyLoadedFolderFromSave(path);
        if (loadAfterSceneReload)
        {
            SceneLoadAction = () => 
            {
                LoadGameData(path, currentVersion, needToRewrite);
            };
            // Unsubscribing first keeps the handler from being attached twice when this is called
            // repeatedly before the scene reloads.
            LoadingManager.OnGameWillBeLoaded -= OnGameWillBeLoaded;
            LoadingManager.OnGameWillBeLoaded += OnGameWillBeLoaded;
            StaticTagFinder.GameManager.RequestLoadGame();
            Debug.LogFormat("GameData LOADED: {0}", path);
        }
        else
        {
            if (LoadGameData(path, currentVersion, needToRewrite))
            {
                StaticTagFinder.GameManager.RequestLoadGame();
                Debug.LogFormat("GameData LOADED: {0}", path);
            }
        }
    }

    /// <summary>
    /// Detaches itself before running, so the deferred load runs once per request.
    /// </summary>
    private static void OnGameWillBeLoaded()
    {
        LoadingManager.OnGameWillBeLoaded -= OnGameWillBeLoaded;
        SceneLoadAction();
    }

    /// <summary>
    /// Goes through every FormatterVersion value that is not lower than the save's version,
    /// rereading the file on each pass. With needToRewrite, each pass saves the file in that pass's
    /// version, so the next pass reads the upgraded data. For a save at version A, the passes are
    /// A, then each later enum value in turn.
    /// </summary>
    public bool LoadGameData(string path, FormatterVersion currentVersion, bool needToRewrite)
    {
        if (needToRewrite)
        {
            IsUpgradingSave = true;
            InitialFormatterVersionOnUpgrade = currentVersion;
        }

        // Saves whose version number is above 14 are rejected as corrupted before the file is
        // opened.
        if ((int)currentVersion > 14)
        {
            IsUpgradingSave = false;
            Debug.LogError("Failed to load save");
            StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiSaveCorrupted"), null, null, true,
                true);
            return false;
        }

        foreach (FormatterVersion currentFormattingVersion in System.Enum.GetValues(typeof (FormatterVersion)))
        {
            if (currentFormattingVersion >= currentVersion)
            {
                using (var saveStream = new FileStream(path, FileMode.Open))
                {
                    var reader = new BinaryReader(saveStream);

                    reader.ReadInt32();

                    List<SaveObjectType> objectTypesWritenInSave = new List<SaveObjectType>();

                    var rowsCount = reader.ReadInt32();
                    for (var i = 0; i < rowsCount; i++)
                    {
                        SaveObjectType saveObjectType = (SaveObjectType) reader.ReadInt32();
                        objectTypesWritenInSave.Add(saveObjectType);
                    }

                    // Every known type except None is handled: types the file lacks get default
                    // data from the base game, and types it contains are read in enum order. One
                    // failed read stops the load and shows the corrupted-save message.
                    foreach (SaveObjectType saveObjectType in System.Enum.GetValues(typeof (SaveObjectType)))
                    {
                        if (saveObjectType == SaveObjectType.None)
                        {
                            continue;
                        }
                        if (!objectTypesWritenInSave.Contains(saveObjectType))
                        {
                            InitLoad(LoadingManager.BaseGameData, saveObjectType);
                        }
                        else
                        {
                            var isReadCorrectly = SaveObjectTypeToSystem(saveObjectType, reader);
                            if (!isReadCorrectly)
                            {
                                IsUpgradingSave = false;
                                Debug.LogError("Failed to load save");
                                StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiSaveCorrupted"), null, null, true, true);
                                return false;
                            }
                        }
                        ManualUpdateTableBetweenVersions(saveObjectType, currentFormattingVersion);
                    }
                }
                if(needToRewrite)
                    SaveGame(path, currentFormattingVersion);
            }
        }
        IsUpgradingSave = false;
        return true;
    }


    /// <summary>
    /// Reads one table with the row class that matches its type. A type with no case here logs an
    /// error and returns false, which LoadGameData treats as a corrupted save.
    /// </summary>
    public bool SaveObjectTypeToSystem(SaveObjectType objType, BinaryReader reader)
    {
        bool isReadCorrectly = false;
        switch (objType)
        {
            case SaveObjectType.ConsistentData:
                isReadCorrectly = _loadedObjects[objType].Load<ConsistentDataSaveGameRow>(reader);
                break;
            case SaveObjectType.Character:
                isReadCorrectly = _loadedObjects[objType].Load<CharacterSaveGameRow>(reader);
                break;
            case SaveObjectType.AlertLevel:
                isReadCorrectly = _loadedObjects[objType].Load<AlertLevelSaveGameRow>(reader);
                break;
            case SaveObjectType.InventoryItem:
                isReadCorrectly = _loadedObjects[objType].Load<InventorySaveGameRow>(reader);
                break;
            case SaveObjectType.PileObject:
                isReadCorrectly = _loadedObjects[objType].Load<PileObjectSaveGameRow>(reader);
                break;
            case SaveObjectType.BuildingObject:
                isReadCorrectly = _loadedObjects[objType].Load<BuildingObjectSaveGameRow>(reader);
                break;
            case SaveObjectType.SmallInteractiveObject:
                isReadCorrectly = _loadedObjects[objType].Load<InteractiveBaseDataSaveGameRow>(reader);
                break;
            case SaveObjectType.TextEventTrigger:
                isReadCorrectly = _loadedObjects[objType].Load<TextEventTriggerSaveGameRow>(reader);
                break;
            case SaveObjectType.TodoManager:
                isReadCorrectly = _loadedObjects[objType].Load<TodoManagerSaveGameRow>(reader);
                break;
            case SaveObjectType.Trader:
                isReadCorrectly = _loadedObjects[objType].Load<TraderSaveGameRow>(reader);
                break;
            case SaveObjectType.Enemy:
                isReadCorrectly = _loadedObjects[objType].Load<EnemySaveGameRow>(reader);
                break;
            case SaveObjectType.Weather:
                isReadCorrectly = _loadedObjects[objType].Load<WeatherSaveGameRow>(reader);
                break;
            case SaveObjectType.Bastion:
                isReadCorrectly = _loadedObjects[objType].Load<BastionManagerSaveGameRow>(reader);
                break;
            case SaveObjectType.GateRepairObject:
                isReadCorrectly = _loadedObjects[objType].Load<RepairComponentDataSaveGameRow>(reader);
                break;
            case SaveObjectType.NightChoicesVars:
                isReadCorrectly = _loadedObjects[objType].Load<NightChoicesManagerSaveGameRow>(reader);
                break;
            case SaveObjectType.StartingGameSettings:
                isReadCorrectly = _loadedObjects[objType].Load<StartingGameSettingsSaveGameRow>(reader);
                break;
            case SaveObjectType.GameSummaryNotes:
                isReadCorrectly = _loadedObjects[objType].Load<GameSummarySaveGameRow>(reader);
                break;
            default:
                Debug.LogErrorFormat("There is SaveObjectType that has no load function: {0}", objType);
                break;
        }

        return isReadCorrectly;
    }

    /// <summary>
    /// Actions added after loading has finished run at once; earlier ones wait for the loaded event
    /// and run once before the subscriber list is cleared.
    /// </summary>
    public void AddPostLoadingAction(System.Action action)
    {
        //Czy działanie powinno być wykonane od razu, czy po załadowaniu gry (pozyia obiektu i podobne)
        if (_loadingFinished)
        {
            action();
        }
        else
        {
            _onGameLoaded += action;
        }
    }

    #region Game data load
    /// <summary>
    /// Creates a fresh, empty table for each saved type and marks every type as not loaded; any
    /// rows or flags from earlier are discarded. The insertion order puts ConsistentData first.
    /// </summary>
    public void InitDictionary()
    {
        _loadedObjects = new Dictionary<SaveObjectType, ISaveGameTable>();
        _loadedObjects.Add(SaveObjectType.ConsistentData, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.Character, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.AlertLevel, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.InventoryItem, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.PileObject, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.BuildingObject, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.SmallInteractiveObject, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.TextEventTrigger, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.TodoManager, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.Trader, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.Enemy, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.Weather, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.Bastion, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.GateRepairObject, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.NightChoicesVars, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.StartingGameSettings, new SaveGameTable());
        _loadedObjects.Add(SaveObjectType.GameSummaryNotes, new SaveGameTable());

        _systemsLoaded = new Dictionary<SaveObjectType, bool>();
        foreach (var loadedObject in _loadedObjects)
        {
            _systemsLoaded.Add(loadedObject.Key, false);
        }
    }

    /// <summary>
    /// Returns null when the tables have not been built; otherwise it throws for a type with no
    /// table.
    /// </summary>
    public ISaveGameTable GetSaveGameTableOfType(SaveObjectType type)
    {
        return _loadedObjects == null ? null : _loadedObjects[type];
    }
    
    /// <summary>
    /// Hands the table to the caller's loading code and then marks that type as loaded, which can
    /// trigger the post-load actions.
    /// </summary>
    public void LoadSingleSystem(SaveObjectType type, System.Action<ISaveGameTable> loadingAction)
    {
        var currentTable = GetSaveGameTableOfType(type);

        loadingAction(currentTable);

        LoadingFinishedForSpecificSystem(type);
    }

    /// <summary>
    /// Setting the flag through the indexer also adds types that were not in the dictionary. Only
    /// when every flag is true are the queued actions invoked and then detached, so each action
    /// runs at most once.
    /// </summary>
    public void LoadingFinishedForSpecificSystem(SaveObjectType type)
    {
        _systemsLoaded[type] = true;

        if (_systemsLoaded.All(x => x.Value))
        {
            _loadingFinished = true;
            if (onGameLoaded_ != null)
            {
                onGameLoaded_();
                ClearAllOnGameLoadedSubscribers();
            }
        }
    }

    /// <summary>
    /// Saves to the current session's default path using the running game's version, so a new game
    /// has a save file from the start.
    /// </summary>
    private void CreateSaveOfNewGame()
    {
        StaticTagFinder.SaveGameSystem.SaveGame(string.Empty, StaticTagFinder.GameVersion.ActualGameVersion);
    }
    #endregion
    
    #region Save remove
    /// <summary>
    /// Needs a folder that exists; otherwise it only logs. With askQuestion the deletion waits for
    /// the user to confirm in the decision window. The two-argument call binds to the private
    /// overload, because an exact match beats one that relies on the optional parameter.
    /// </summary>
    public void RemoveSave(string saveFolderPath, System.Action onSaveRemoved, bool askQuestion = true)
    {
        if (!string.IsNullOrEmpty(saveFolderPath) && Directory.Exists(saveFolderPath)) 
        {
            if (askQuestion)
            {
                StaticTagFinder.UiWindowDecision.Init(delegate { RemoveSave(saveFolderPath, onSaveRemoved); }, "GuiRemoveSavedGamesConfirmation", null, null, true, false);
            }
            else
            {
                RemoveSave(saveFolderPath, onSaveRemoved);
            }
        }
        else
        {
            Debug.LogError("[UiSingleSaveInfoWindow] Directory to remove is null or empty or does not exist");
        }
    }

    /// <summary>
    /// Deletes the folder and its contents, refreshes the list of session paths, then calls the
    /// caller's callback before raising OnSaveRemoved.
    /// </summary>
    private void RemoveSave(string saveFolderPath, System.Action onSaveRemoved)
    {
        Directory.Delete(saveFolderPath, true);
        FileManager.UpdateAllGameSessionPaths(true);

        if (onSaveRemoved != null)
        {
            onSaveRemoved();
        }
        if (OnSaveRemoved != null)
        {
            OnSaveRemoved();
        }
    }
    #endregion

    #region Copy logs to save folder

    /// <summary>
    /// Day the current play session started from; it becomes part of the log file names.
    /// </summary>
    private int _gameStartedFromDayThisSession;

    public void SetSessionDayStatred(int day)
    {
        _gameStartedFromDayThisSession = day;
    }

    /// <summary>
    /// Copies the editor log or the player's output log into the save folder, named by day, session
    /// and start day. It then deletes logs from earlier days of the same session. Example: start
    /// day 3, day 5, session 2 writes "5 - session 2 - from day 3.txt" and deletes the files named
    /// for days 3 and 4. Copy and delete errors are only logged.
    /// </summary>
    private void TryCopyLogsToSaveFolder(string saveFolderPath)
    {
        if (StaticTagFinder.GameManager.ConsistentData == null)
            return;

        int sessionNumber = StaticTagFinder.GameManager.ConsistentData.SessionNumber;
        if (sessionNumber != 0) //Jak zaloadowalo save od razu z palacu, to nie generujemy loga.
        {
            string userFilesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string unityProjectLogsPath = Path.Combine(userFilesFolder, "Unity");
            unityProjectLogsPath = Path.Combine(unityProjectLogsPath, "Editor");
            unityProjectLogsPath = Path.Combine(unityProjectLogsPath, _editorLogFileName);

            string logFilePath = Path.Combine(Application.persistentDataPath, _outputLogFileName);

            string logFilePathInGameFolder = Path.Combine(saveFolderPath, string.Format("{0} - session {1} - from day {2}.txt", Castle.Day, sessionNumber, _gameStartedFromDayThisSession));
            try
            {
                // The third argument lets the copy overwrite a log already saved for the same day.
                File.Copy(Application.isEditor ? unityProjectLogsPath : logFilePath, logFilePathInGameFolder, true);

                if (_gameStartedFromDayThisSession < Castle.Day)
                {
                    for (int i = _gameStartedFromDayThisSession; i < Castle.Day; i++)
                    {
                        string oldLogFile = Path.Combine(saveFolderPath, string.Format("{0} - session {1} - from day {2}.txt", i, sessionNumber, _gameStartedFromDayThisSession));
                        if (File.Exists(oldLogFile))
                        {
                            File.Delete(oldLogFile);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Debug.LogErrorFormat("Problem during copying logs to save folder: {0}", exception.ToString());
            }
        }
    }

    #endregion


    #region Manual update

    //Updatuej jawnie tabele, bo bez tego updateu nie jesteśmy w stanie zapisać
    //poprawnie wartości dla nich. Nie zrobimy tego w saveGameTable, 
    //bo tam nie wiemy o którym typie tabeli się myslimy.
    private void ManualUpdateTableBetweenVersions(SaveObjectType saveObjectType, FormatterVersion v)
    {
        if (IsUpgradingSave && v == FormatterVersion.v4_0)
        {
            foreach (var save in _loadedObjects[saveObjectType].Rows)
            {
                var characterCast = save as CharacterSaveGameRow;
                if (characterCast != null)
                {
                }

                var bastionCast = save as BastionManagerSaveGameRow;
                if (bastionCast != null)
                {
                    if (bastionCast.CurrentData != null)
                    {
                    }
                }
            }
        }

    }

    #endregion
}
