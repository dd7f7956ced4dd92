/*
 * Names where the base-game data lives and what its XML files are called. BaseGamePath joins
 * Application.dataPath with Resources/BaseGame/ when the class is first touched, which is why it
 * is static rather than const. BaseGamePathInResources is the same folder written relative to
 * Resources. Both end in a slash, so any file-name constant below appends directly, e.g.
 * BaseGamePath + MainFileName.
 */
using UnityEngine;

public static class ModEditorConstants
{
    /// <summary>
    /// A mutable static field. Reassigning it changes the folder for every later reader.
    /// </summary>
    public static string BaseGamePath = Application.dataPath + "/Resources/BaseGame/";
    /// <summary>
    /// Matches the part of BaseGamePath that follows Resources/.
    /// </summary>
    public static string BaseGamePathInResources = "BaseGame/";

    public const string BastionLogFileName = "BastionLog.xml";
    public const string MainFileName = "Main.xml";
    public const string CharactersDBFileName = "CharactersDB.xml";
    public const string NPCsFileName = "NPCs.xml";
    public const string StartItemsFileName = "StartItems.xml";
    public const string EnviDataFileName = "Environment.xml";
    public const string PilesDataFileName = "Piles.xml";
    public const string InteractivesDataFileName = "Interactives.xml";
    public const string ItemsDBFileName = "ItemDatabase.xml";
    public const string TextEventsFileName = "TextEvents.xml";
    public const string EnemiesFileName = "Enemies.xml";
    public const string BuildingsDBFileName = "BuildingsDatabase.xml";
    public const string LootpacksFileName = "Lootpacks.xml";
    public const string AnimalsFileName = "Animals.xml";
    public const string TextEventsTriggersFileName = "TextEventTriggers.xml";
    public const string TaskListFileName = "TaskList.xml";
    public const string TradersFileName = "Traders.xml";
    public const string Constants = "Constants.xml";
    public const string BastionFileName = "Bastion.xml";
    public const string ModGeneralSettingsFileName = "ModGeneralSettings.xml";
    public const string ChangeLog = "Changelog.xml";

    public const int StartGameLayer = 1;
    public const int DefaultLayer = 31;
    public const int MaxLayers = 5;
}
