/*
 * Lays out the save tree under the app's persistent data folder: a Saves root holding
 * GlobalData.siege, LastSession.ini, KeyBinds.ini and Game folders that hold day-numbered .siege
 * files. Root-relative paths are computed on first use and cached in fields. SavePaths maps each
 * non-empty Game folder to its save files and is rebuilt by UpdateAllGameSessionPaths, and the
 * existence and session-number queries force a rescan before answering. New sessions and branches
 * take their numbers from GlobalDataSave counters, then create a folder, moving to a Copy-suffixed
 * name if it is taken. The loaded folder set here decides where the next day's save is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
public sealed class SaveGameSystemFileManager
{
    /// <summary>
    /// This field and the three path fields below are filled lazily by their getters and are never
    /// reset, so each path is computed once per instance.
    /// </summary>
    private string saveDirectoryFullPath_;

    private string lastSaveSessionIniFullPath_;

    /// <summary>
    /// Keys are full paths of Game folders that held at least one .siege file when scanned, and
    /// values are those folders' save file paths. The whole dictionary is replaced on each rebuild,
    /// so a reference held from before a rescan no longer updates.
    /// </summary>
    public Dictionary<string, string[]> SavePaths = new Dictionary<string, string[]>();
    private string _globalDataFilePath;

    private string _keyBindsFilePath;

    private const string SAVE_EXTENSION = "siege";

    private const string PROLOGUE_SUFIX = "_p";

    private const string GLOBAL_SAVE_NAME = "GameInfo";

    private const string DIRECTORY_NAME = "Saves";

    private const string SUBDIRECTORY_NAME = "Game";

    private const string LAST_SAVE_SESSION_INI = "LastSession.ini";

    private const string GLOBAL_DATA_NAME = "GlobalData";

    private const string KEY_BINDS_NAME = "KeyBinds.ini";

    private const string COPY_OPEN = " (Copy ";

    private const string COPY_CLOSE = ")";

    private const string UNDERSCORE = "_";

    /// <summary>
    /// Cap on entries added to SavePaths; ReachedMaxSessionCount blocks new sessions only when more
    /// than this many non-empty Game folders exist.
    /// </summary>
    private const int MAX_SESSIONS_COUNT = 1000;

    /// <summary>
    /// Once set, later UpdateAllGameSessionPaths calls without forceUpdate skip the rescan.
    /// </summary>
    private bool _isDictionaryInited;

    public string GetSaveDirectoryFullPath
    {
        get
        {
            if (string.IsNullOrEmpty(saveDirectoryFullPath_))
            {
                saveDirectoryFullPath_ = Path.GetFullPath(Path.Combine(Application.persistentDataPath, DIRECTORY_NAME));
            }
            return saveDirectoryFullPath_;
        }
    }

    public string GetLastSaveSessionIniFullPath
    {
        get
        {
            if (string.IsNullOrEmpty(lastSaveSessionIniFullPath_))
            {
                lastSaveSessionIniFullPath_ = Path.GetFullPath(Path.Combine(GetSaveDirectoryFullPath, LAST_SAVE_SESSION_INI));
            }
            return lastSaveSessionIniFullPath_;
        }
    }

    public string GetSaveGameFileNameFullPath
    {
        get
        {
            // The loaded folder is null until a session is created or set, and until then callers
            // get an empty string instead of a path.
            if (string.IsNullOrEmpty(GetCurrentlyLoadedGameDirectoryFolder))
            {
                return string.Empty;
            }
            string folderToSave = GetCurrentlyLoadedGameDirectoryFolder;
            // Example: loaded folder Saves/Game3 on day 12 gives Saves/Game3/12.siege, so saving
            // again on the same day targets the same file.
            string savePath = Path.GetFullPath(Path.Combine(folderToSave, $"{Castle.Day}.{SAVE_EXTENSION}"));
            return savePath;
        }
    }

    public const string SAVE_EXTENSION_WITH_DOT = ".siege";

    public string GetGlobalDataFilePath
    {
        get
        {
            if (string.IsNullOrEmpty(_globalDataFilePath))
            {
                _globalDataFilePath = Path.GetFullPath(Path.Combine(GetSaveDirectoryFullPath, $"{GLOBAL_DATA_NAME}.{SAVE_EXTENSION}"));
            }
            return _globalDataFilePath;
        }
    }

    public string GetKeyBindsFilePath
    {
        get
        {
            if (string.IsNullOrEmpty(_keyBindsFilePath))
            {
                _keyBindsFilePath = Path.GetFullPath(Path.Combine(GetSaveDirectoryFullPath, KEY_BINDS_NAME));
            }
            return _keyBindsFilePath;
        }
    }

    /// <summary>
    /// Day number plus "_p" when the product name contains "prologue" in any letter case, so day 7
    /// gives "7" or "7_p".
    /// </summary>
    public string GetGameSufix => $"{Castle.Day}{(Application.productName.ToLower().Contains("prologue") ? "_p" : string.Empty)}";

    /// <summary>
    /// Highest-numbered day file in the session chosen below, or null when no session folder is
    /// found.
    /// </summary>
    public string GetLoadGameFileNameFullPath => GetLastValidSaveFilePathInDirectory(GetCurrentSaveSessionDirectoryFullPath);

    public string GetCurrentlyLoadedGameDirectoryFolder { get; private set; }

    public string GetCurrentSaveSessionDirectoryFullPath
    {
        get
        {
            // The stored key only gates the search, and its value is not used to pick the folder.
            if (GlobalDataSave.TryToGetInt("LastGameKey", out var valueOut))
            {
                long latestDate = 0L;
                string pathOfLatestSave = string.Empty;
                // Each Game* folder is judged by the consistent data of the last file in its
                // listing, and the folder with the greatest date wins. Folders with no saves or
                // with unreadable data are skipped.
                string[] allGamesFolders = GetAllGamesFolders;
                foreach (string folder in allGamesFolders)
                {
                    string[] savesInFolder = GetAllSavesInDirectory(folder);
                    if (savesInFolder.Length != 0 && StaticTagFinder.SaveGameSystem.GetConsistantData(savesInFolder[savesInFolder.Length - 1]) is ConsistentDataSaveGameRow latestSave && latestSave.Date > latestDate)
                    {
                        latestDate = latestSave.Date;
                        pathOfLatestSave = folder;
                    }
                }
                // Stays empty when no folder had a date above zero.
                return pathOfLatestSave;
            }
            return string.Empty;
        }
    }

    public bool IsAnySaveExist
    {
        get
        {
            // Forces a rescan so that saves added or removed since Init are counted.
            UpdateAllGameSessionPaths(true);
            return SavePaths.Values.Any((string[] x) => x.Length > 0);
        }
    }

    public string[] GetAllGamesFolders => Directory.GetDirectories(GetSaveDirectoryFullPath, $"{SUBDIRECTORY_NAME}*");

    public bool IsItPossibleToContinueSession
    {
        get
        {
            // Requires the save root plus either LastSession.ini or the global data file before
            // any session folder is examined.
            if (!Directory.Exists(GetSaveDirectoryFullPath) || (!File.Exists(GetLastSaveSessionIniFullPath) && !File.Exists(GetGlobalDataFilePath)))
            {
                return false;
            }
            string directory = GetCurrentSaveSessionDirectoryFullPath;
            return !string.IsNullOrEmpty(directory) && Directory.Exists(directory) && GetAllSavesInDirectory(directory).Length != 0;
        }
    }

    public void Init()
    {
        // The first call builds SavePaths; any later Init does nothing because the dictionary is
        // already marked as built.
        UpdateAllGameSessionPaths();
    }

    public string GetSaveGameFolderFromFullPath(string path)
    {
        // Strips the extension and then any trailing digits: Saves/Game3/12.siege becomes
        // Saves/Game3/12 and then Saves/Game3/, where the separator stops the loop. A bare folder
        // path such as Saves/Game3 comes back as Saves/Game, since its digits are trailing too.
        path = path.Replace(".siege", string.Empty);
        while (!string.IsNullOrEmpty(path) && int.TryParse(path[path.Length - 1].ToString(), out var _))
        {
            path = path.Remove(path.Length - 1);
        }
        return path;
    }

    public int GetAvailableGameSessionNumber()
    {
        // Rescans first so that the numbers match the folders now on disk.
        UpdateAllGameSessionPaths(true);
        int i;
        // Returns the lowest n from 1 whose Game<n> is not a key suffix, or Count + 1 when every
        // number is taken: keys Game1 and Game3 give 2, and keys Game1 to Game3 give 4. Branch
        // folders such as Game2_2 end differently, so they take no number.
        for (i = 1; i <= SavePaths.Count; i++)
        {
            string subDir = SUBDIRECTORY_NAME + i;
            if (!IsKeyExist(subDir))
            {
                return i;
            }
        }
        return i;
    }

    /// <summary>
    /// Suffix match on full folder paths, so Saves/Game3 matches the key Game3 whatever the root
    /// is.
    /// </summary>
    private bool IsKeyExist(string key)
    {
        foreach (string item in SavePaths.Keys)
        {
            if (item.EndsWith(key))
            {
                return true;
            }
        }
        return false;
    }

    public void CreateGlobalDataFile(string content)
    {
        // Makes sure the save root exists and writes the content into the global data file when
        // that file does not exist yet.
        if (!File.Exists(GetGlobalDataFilePath))
        {
            Directory.CreateDirectory(GetSaveDirectoryFullPath);
            using (StreamWriter sw = new StreamWriter(GetGlobalDataFilePath))
            {
                sw.Write(content);
            }
        }
    }

    public void UpdateAllGameSessionPaths(bool forceUpdate = false)
    {
        if (!_isDictionaryInited || forceUpdate)
        {
            SavePaths = new Dictionary<string, string[]>();
            // CheckAndCreateDirectoryIfNeeded returns false when it had to create the root, so a
            // fresh root is marked as built with an empty dictionary and no scan.
            if (CheckAndCreateDirectoryIfNeeded(GetSaveDirectoryFullPath))
            {
                string[] allSubdirectories = GetAllSubdirectoriesWithPrefixInDirectory();
                foreach (string directory in allSubdirectories)
                {
                    // Folders past MAX_SESSIONS_COUNT are not added, and the method exits after
                    // logging once.
                    if (SavePaths.Count < MAX_SESSIONS_COUNT)
                    {
                        SavePaths.Add(directory, GetAllSavesInDirectory(directory));
                        continue;
                    }
                    UnityEngine.Debug.LogErrorFormat("[SaveGameFileManager] Only first {0} sessions may be stored, next ones will be ignored", new object[]
                {
                    MAX_SESSIONS_COUNT
                    });
                    return;
                }
            }
            _isDictionaryInited = true;
        }
    }

    public void CreateAndSetNewSaveSessionDirectoryPath()
    {
        // When the limit is reached, the method returns without creating a folder or touching any
        // counter.
        if (ReachedMaxSessionCount())
        {
            return;
        }
        string directory = string.Empty;
        // The counter is raised and stored, together with LastGameKey and branch 1, before the
        // folder exists. Example: a stored GameNumber of 4 targets Saves/Game5 and stores 5.
        int currentGameNumber = GlobalDataSave.GetInt("GameNumber") + 1;
        directory = Path.Combine(GetSaveDirectoryFullPath, SUBDIRECTORY_NAME + currentGameNumber);
        GlobalDataSave.SetInt("GameNumber", currentGameNumber);
        GlobalDataSave.SetInt("GameNumberBranch", 1);
        GlobalDataSave.SetInt("LastGameKey", currentGameNumber);
        GlobalDataSave.SetInt("LastGameBranch", 1);
        // If Game5 already exists, the helper moves on to Game5_1 (Copy 1), then Game5_1 (Copy 2)
        // and so on, and the loaded folder becomes whichever name was created.
        if (CreateDirForSaveFromGivenData(ref directory, currentGameNumber, 1))
        {
            GetCurrentlyLoadedGameDirectoryFolder = directory;
        }
        else
        {
            UnityEngine.Debug.LogErrorFormat("SAVE SYSTEM ERROR! Directory you want to create is already exist! ({0}) \nCheck GameNumberKey in SaveGameSystemFileManager.cs", new object[1]
            {
                directory
            });
        }
    }

    /// <summary>
    /// Forks a session: currentSaveDirectory is read as a save file, and its parent folder supplies
    /// the days to copy. Returns the re-read row of the last day copied, or null if the file can't
    /// be read, the folder can't be made, or none of days 1 to toDay exist. targetFolder stays
    /// equal to the input unless the new folder is created.
    /// </summary>
    public ConsistentDataSaveGameRow CreateNewGameBranch(string currentSaveDirectory, int toDay, out string targetFolder)
    {
        string directoryToCreate = string.Empty;
        ConsistentDataSaveGameRow row = StaticTagFinder.SaveGameSystem.GetConsistantData(currentSaveDirectory);
        targetFolder = currentSaveDirectory;
        if (row == null)
        {
            UnityEngine.Debug.LogErrorFormat("Can't load save in {0}", new object[1]
            {
                currentSaveDirectory
            });
            return null;
        }
        int gameNumber = row.GameNumber;
        // The per-game branch counter defaults to 1, so the first fork of game 4 gets branch 2 and
        // folder Game4_2, and the next fork gets Game4_3.
        int maxBranchNumber = GlobalDataSave.GetInt("GameNumberBranch" + gameNumber, 1) + 1;
        GlobalDataSave.SetInt("GameNumberBranch" + gameNumber, maxBranchNumber);
        directoryToCreate = Path.Combine(GetSaveDirectoryFullPath, SUBDIRECTORY_NAME + gameNumber + "_" + maxBranchNumber);
        // Marks the new branch as the last played game before any file is copied.
        GlobalDataSave.SetInt("LastGameKey", gameNumber);
        GlobalDataSave.SetInt("LastGameBranch", maxBranchNumber);
        if (CreateDirForSaveFromGivenData(ref directoryToCreate, gameNumber, maxBranchNumber))
        {
            DirectoryInfo parentDir = Directory.GetParent(currentSaveDirectory);
            targetFolder = directoryToCreate;
            string[] savesSource = GetAllSavesInDirectory(parentDir.FullName);
            ConsistentDataSaveGameRow consistentRow = null;
            // Copies only files named exactly 1.siege up to toDay.siege, matched
            // case-insensitively. Missing days are skipped, and existing files at the destination
            // are overwritten.
            for (int i = 1; i <= toDay; i++)
            {
                string fileName = $"{i}.{SAVE_EXTENSION}";
                if (Array.Find(savesSource, (string savePath) => string.Equals(Path.GetFileName(savePath), fileName, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    string sourcePath = Path.Combine(parentDir.FullName, fileName);
                    string destinationPath = Path.Combine(directoryToCreate, fileName);
                    File.Copy(sourcePath, destinationPath, overwrite: true);
                    consistentRow = StaticTagFinder.SaveGameSystem.GetConsistantData(destinationPath);
                    if (consistentRow != null)
                    {
                        // Each copy gets a fresh UTC tick date and the new branch number, and is
                        // then saved again with the source path passed along.
                        consistentRow.SetDate(DateTime.UtcNow.Ticks);
                        consistentRow.SetBranch(maxBranchNumber);
                        StaticTagFinder.SaveGameSystem.SaveConsistentData(destinationPath, consistentRow, sourcePath);
                        // Re-read from the destination after saving; the row from the last copied
                        // day is the one returned.
                        consistentRow = StaticTagFinder.SaveGameSystem.GetConsistantData(destinationPath);
                    }
                }
            }
            return consistentRow;
        }
        return null;
    }

    private bool CreateDirForSaveFromGivenData(ref string directoryToCreate, int gameNumber, int branchNumber)
    {
        // Tries the given path first, then Game<n>_<b> (Copy i) for i = 1, 2 and so on, leaving
        // out the branch part only when branchNumber is zero or less. On true, directoryToCreate
        // holds the path that was created.
        for (int i = 1; i < int.MaxValue; i++)
        {
            if (!Directory.Exists(directoryToCreate))
            {
                Directory.CreateDirectory(directoryToCreate);
                return true;
            }
            directoryToCreate = Path.Combine(GetSaveDirectoryFullPath, SUBDIRECTORY_NAME + gameNumber + ((branchNumber > 0) ? "_" : string.Empty) + ((branchNumber > 0) ? branchNumber.ToString() : string.Empty) + " (Copy " + i + ")");
        }
        return false;
    }

    private bool ReachedMaxSessionCount()
    {
        string[] allSubdirectories = GetAllSubdirectoriesWithPrefixInDirectory();
        // Counts only Game folders that contain saves, so a new session is still allowed when
        // exactly MAX_SESSIONS_COUNT exist.
        if (allSubdirectories.Length > MAX_SESSIONS_COUNT)
        {
            UnityEngine.Debug.LogErrorFormat("[SaveGameFileManager] Reached limit of save sessions. You should remove any save before creating new one", new object[0]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the folder was already there and false when it had to be created, which
    /// lets callers skip scanning a folder that has just been made.
    /// </summary>
    private bool CheckAndCreateDirectoryIfNeeded(string directory, string messageIfNotExist = "")
    {
        if (!Directory.Exists(directory))
        {
            UnityEngine.Debug.LogFormat("Directory doesn't exist: \"{0}\". {1}Creating . . .", new object[2]
            {
                directory,
                messageIfNotExist
            });
            Directory.CreateDirectory(directory);
            return false;
        }
        return true;
    }

    private string GetLastValidSaveFilePathInDirectory(string directory)
    {
        // Returns null for a missing folder or for one with no .siege files.
        if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
        {
            return null;
        }
        string[] files = GetAllSavesInDirectory(directory);
        if (files.Length == 0)
        {
            return null;
        }
        string latestSave = string.Empty;
        int latestDay = 0;
        for (int i = 0; i < files.Length; i++)
        {
            // Only file names that parse as integers count, so GlobalData.siege is ignored, and
            // between 3.siege and 12.siege, 12 wins. If no name parses, the result is an empty
            // string, not null.
            if (int.TryParse(Path.GetFileNameWithoutExtension(files[i]), out var day) && day > latestDay)
            {
                latestDay = day;
                latestSave = files[i];
            }
        }
        return latestSave;
    }

    public string[] GetAllSavesInDirectory(string directory)
    {
        // Full paths of .siege files directly inside the folder; subfolders are not searched.
        return Directory.GetFiles(directory, $"*.{SAVE_EXTENSION}");
    }

    private string[] GetAllSubdirectoriesWithPrefixInDirectory()
    {
        // Matches SUBDIRECTORY_NAME anywhere in the full path, whereas GetAllGamesFolders uses the
        // Game* search pattern.
        string[] result = (from x in Directory.GetDirectories(GetSaveDirectoryFullPath)
                           where x.Contains(SUBDIRECTORY_NAME)
                           select x).ToArray();
        List<string> correctDirs = new List<string>();
        for (int i = 0; i < result.Length; i++)
        {
            // Folders without saves are logged and left out, so they count toward neither
            // SavePaths nor the session limit.
            if (Directory.GetFiles(result[i], "*.siege").Length == 0)
            {
                UnityEngine.Debug.Log("Had empty directory: " + result[i]);
            }
            else
            {
                correctDirs.Add(result[i]);
            }
        }
        return correctDirs.ToArray();
    }

    public void SetCurrentlyLoadedFolderFromSave(string path)
    {
        // path is a save file, and its folder becomes the target of the next save.
        GetCurrentlyLoadedGameDirectoryFolder = Directory.GetParent(path).FullName;
    }

    public void SetCurrentlyLoadedFolderDirectly(string path)
    {
        GetCurrentlyLoadedGameDirectoryFolder = path;
    }
}
