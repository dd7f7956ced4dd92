using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Writes what the game itself writes into a data folder, through the game's own code: a saved game
/// as a new game's first save makes it (the SaveGameSystem numbers a Game folder in the global data
/// and saves day 1 with every table, the header row first, plus the base game's data in Mod/), a player's
/// progress across games in the global data, and a local scenario as the scenario editor saves it (PDP/Mods/&lt;name&gt;).
/// </summary>
public static class GameData
{
    /// <summary>A saved game's first day; an older <paramref name="version"/> writes it as an older game did.</summary>
    public static void WriteSavedGame(string dataDir, FormatterVersion version = SaveGameRow.CurrentVersion)
    {
        InDataFolder(dataDir, () =>
        {
            SaveGameSystem saves = OpenGlobalData();
            saves.InitDictionary();
            saves.AddRow(SaveObjectType.ConsistentData, new ConsistentDataSaveGameRow());
            Castle.Day = 1;
            saves.FileManager.CreateAndSetNewSaveSessionDirectoryPath();
            saves.SaveGame(string.Empty, version);
        });
    }

    /// <summary>What a player has reached across games, as the game keeps it in the global data: the onboarding
    /// finished (a game played to day 6, which unlocks the challenges and the custom game) and the given characters unlocked.</summary>
    public static void WriteProgress(string dataDir, params uint[] unlockedCharacters)
    {
        InDataFolder(dataDir, () =>
        {
            OpenGlobalData();
            GlobalDataSave.SetInt("EverFinishedOnboarding", 1);
            foreach (uint id in unlockedCharacters)
                GlobalDataSave.SetString("UnlockedCharacters", GlobalDataSave.GetString("UnlockedCharacters", "") + ";" + id);
        });
    }

    /// <summary>The save system of the data folder, and its global data read from there (or begun empty).</summary>
    static SaveGameSystem OpenGlobalData()
    {
        SaveGameSystem saves = null;
        EngineHost.Build(() =>
        {
            new GameObject("SceneLoader").AddComponent<SceneLoader>();
            saves = new GameObject("SaveGameSystem").AddComponent<SaveGameSystem>();
        });
        GlobalDataSave.SetPathToFile(saves.FileManager.GetGlobalDataFilePath);
        if (File.Exists(GlobalDataSave.PathToFile)) GlobalDataSave.LoadFromFile();
        else GlobalDataSave.DeleteAll();
        return saves;
    }

    public static void WriteScenario(string dataDir, string name)
    {
        ModData scenario = SiegeModSaver.LoadBaseGameData();
        scenario.MainModule.ModName = name;
        scenario.MainModule.ScenarioTitle = name;
        string folder = Path.Combine(dataDir, "Mods", name);
        // The editor makes a new scenario's folder with its three picture folders, then writes the parts.
        foreach (string pictures in new[] { SiegeModSaver.CUSTOM_PORTRAITS_FOLDER_NAME, SiegeModSaver.CUSTOM_ICONS_FOLDER_NAME, SiegeModSaver.CUSTOM_STORY_BACKGROUNDS_FOLDER_NAME })
            Directory.CreateDirectory(Path.Combine(folder, pictures));
        SiegeModSaver.SaveToFolder(scenario, folder);
    }

    static void InDataFolder(string dataDir, Action write)
    {
        string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        try
        {
            EngineHost.Reset();
            Start.MenuPrefabs.Register();
            write();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
            EngineHost.Reset();
            ForgetPersistentObjects();
        }
    }

    /// <summary>The game's register of persistent objects (one a kind) outlives the engine's reset; once the objects made
    /// in a test are gone, it is emptied, so later tests start as a fresh process would.</summary>
    public static void ForgetPersistentObjects()
    {
        object made = typeof(DontDestroyOnLoadStaticTagFinderObject).GetField("_initializedData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        made.GetType().GetMethod("Clear").Invoke(made, null);
    }
}
