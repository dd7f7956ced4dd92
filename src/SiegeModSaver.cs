/*
 * Reads and writes mods as folders of XML files, one file per part of a ModData. Mods are saved
 * under a Mods folder in Unity's persistent data path, or under a Mod folder inside a save-game
 * folder. The base game's data is read from Resources text assets. SaveToFolder and LoadFromFolder
 * are the central pair: the other save and load methods pick the target folder, call one of them,
 * and then set the mod's local path and workshop flag. The file also builds environment data from
 * a castle hierarchy in the scene, loads PNG textures from a mod's image folders, and compares
 * files byte by byte.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class SiegeModSaver
{
	public const string CUSTOM_PORTRAITS_FOLDER_NAME = "Custom Portraits";
	public const string CUSTOM_ICONS_FOLDER_NAME = "Custom Icons";
	public const string CUSTOM_STORY_BACKGROUNDS_FOLDER_NAME = "Custom Story Backgrounds";

	private const string _APP_DATA_MOD_FOLDER_NAME = "Mods";
	private const string _SAVE_DATA_MOD_FOLDER_NAME = "Mod";

	private const string _fileExtension = ".xml";

	/// <summary>
	/// Flags for saves written into a save-game folder: Environment and ChangeLog are turned off,
	/// so those copies have no Environment.xml or Changelog.xml; the other flags come from the
	/// constructor. TryToLoadModFromSave relies on this by not reading the changelog.
	/// </summary>
	private static SaveInformations _toSave = new SaveInformations(true)
	{
		Environment = false,
		ChangeLog = false,
	};

	/// <summary>
	/// Raised only after SaveModToAppData has written every file and updated the mod's local path
	/// and workshop flag.
	/// </summary>
	public static event Action OnScenarioSavedToAppData;

	private static string appDataRootModDirectory_;

	/// <summary>
	/// Worked out on first read and cached for later reads; the folder on disk is not created here.
	/// </summary>
	public static string AppDataRootModDirectory
	{
		get
		{
			if (string.IsNullOrEmpty(appDataRootModDirectory_))
			{
				appDataRootModDirectory_ = Path.GetFullPath(Path.Combine(Application.persistentDataPath, _APP_DATA_MOD_FOLDER_NAME));
			}
			return appDataRootModDirectory_;
		}
	}

	public static string GeneratePathToAppDataMod(string modName)
	{
		return Path.Combine(AppDataRootModDirectory, modName);
	}

	/// <summary>
	/// When the mod was renamed, the folder under the old name is moved to the new name, or deleted
	/// when it can't be moved, so the old and new names don't both stay on disk. Workshop mods and
	/// mods with no stored path fall back to the
	/// app data folder for the old name.
	/// </summary>
	public static bool OverrideMod(ModData data, string oldModName)
	{
		// When the name is unchanged, nothing is moved or deleted and the mod is saved in place
		// under its current name.
		if (data.ModName != oldModName)
		{
			var path = data.MainModule.PathToLocalStorage;
			if (string.IsNullOrEmpty(path) || data.IsSteamWorkshopMod)
			{
				path = GeneratePathToAppDataMod(oldModName);
			}

			var newPath = GeneratePathToAppDataMod(data.ModName);
			// The folder is moved only when the old folder exists and no folder has the new name
			// yet. Otherwise the old folder is deleted, and SaveModToAppData then writes into, or
			// creates, the folder for the new name.
			if (Directory.Exists(path) && !Directory.Exists(newPath))
			{
				// Directory.Move needs the parent of the destination to exist, so the root mods
				// folder is created first.
				CreateRootAppDataModDirectoryIfDoesntExist();
				Directory.Move(path, newPath);
			}
			else
			{
				DeleteMod(path);
			}
		}
		return SaveModToAppData(data);
	}

	/// <summary>
	/// Deletes the folder recursively. Any exception, including one for a folder that does not
	/// exist, is logged and turned into a false return.
	/// </summary>
	public static bool DeleteMod(string fullPathToMod)
	{
		try
		{
			Directory.Delete(fullPathToMod, true);
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
			ColorDebug.Log("Delete mod folder failed!", Color.red, "Mod system");
			return false;
		}
		return true;
	}

	private static void CreateRootAppDataModDirectoryIfDoesntExist()
	{
		var rootPath = AppDataRootModDirectory;
		if (!Directory.Exists(rootPath))
		{
			Directory.CreateDirectory(rootPath);
		}
	}

	private static bool TrySetCurrentChangesetAsModVersion(ModData data)
	{
		Debug.LogFormat("[SiegeModSaver] Unable to overwrite changeset moddata or mainmodule is null, if you see this message from build it's ok");
		return false;
	}

	public static bool SaveModToAppData(ModData data)
	{
		TrySetCurrentChangesetAsModVersion(data);

		CreateRootAppDataModDirectoryIfDoesntExist();

		// The folder is always named after the mod, whatever PathToLocalStorage held before.
		var pathToMod = GeneratePathToAppDataMod(data.ModName);
		var path = Path.Combine(pathToMod, "Main.xml");
		var enviPath = Path.Combine(pathToMod, "Environment.xml");

		// The three image subfolders are created only with a new mod folder; an existing folder is
		// left as it is.
		if (!Directory.Exists(pathToMod))
		{
			Directory.CreateDirectory(pathToMod);
			Directory.CreateDirectory(Path.Combine(pathToMod, CUSTOM_PORTRAITS_FOLDER_NAME));
			Directory.CreateDirectory(Path.Combine(pathToMod, CUSTOM_ICONS_FOLDER_NAME));
			Directory.CreateDirectory(Path.Combine(pathToMod, CUSTOM_STORY_BACKGROUNDS_FOLDER_NAME));
		}

		// saveInformations is null here, so every part of the mod is written.
		if (SaveToFolder(data, pathToMod))
		{
			ColorDebug.Log(string.Format("Saved to {0}", path), new Color(0.05f, 0.3f, 0.05f), "Mod system");
			// The local path and workshop flag change only after a successful write, so a failed
			// save leaves them as they were.
			data.MainModule.PathToLocalStorage = pathToMod;
			data.IsSteamWorkshopMod = false;
			OnScenarioSavedToAppData?.Invoke();
			return true;
		}
		return false;
	}

	public static bool SaveModToSave(ModData data, string savePath)
	{
		var pathToMod = Path.Combine(savePath, _SAVE_DATA_MOD_FOLDER_NAME);

		// Files are written only when the Mod folder is new; if it already exists, nothing is
		// written and false is returned.
		if (!Directory.Exists(pathToMod))
		{
			var modDirectory = Directory.CreateDirectory(pathToMod);

			var fullPathToMod = modDirectory.FullName;
			var path = Path.Combine(fullPathToMod, "Main.xml");

			if (!Directory.Exists(fullPathToMod))
			{
				Directory.CreateDirectory(fullPathToMod);
				Directory.CreateDirectory(Path.Combine(fullPathToMod, CUSTOM_PORTRAITS_FOLDER_NAME));
				Directory.CreateDirectory(Path.Combine(fullPathToMod, CUSTOM_ICONS_FOLDER_NAME));
				Directory.CreateDirectory(Path.Combine(fullPathToMod, CUSTOM_STORY_BACKGROUNDS_FOLDER_NAME));
			}

			if (SaveToFolder(data, fullPathToMod, _toSave))
			{
				Debug.LogFormat(string.Format("Saved to {0}", path));
				return true;
			}
		}
		return false;
	}

	public static string SetNameForNewMod(List<string> existingModNames)
	{
		// When the list is empty, the plain name is returned. Otherwise only numbered names are
		// tried, e.g. ["New0","New1"] gives "New2" and ["New"] gives "New0".
		if (existingModNames == null || existingModNames.Count == 0)
		{
			return "New";
		}

		var i = 0;
		var name = string.Empty;
		do
		{
			name = string.Format("New{0}", i);
			i++;
		}
		while (existingModNames.Contains(name));

		return name;
	}

	/// <summary>
	/// A null saveInformations writes every part; otherwise each flag decides whether its file is
	/// written. A part whose data is null is logged by Serialize and skipped, and the method still
	/// returns true.
	/// </summary>
	public static bool SaveToFolder(ModData fileData, string folderPath, SaveInformations saveInformations = null)
	{
		if (!Directory.Exists(Application.streamingAssetsPath))
		{
			Directory.CreateDirectory(Application.streamingAssetsPath);
		}

		// If an exception occurs, the files already written stay on disk and the remaining parts
		// are not written.
		try
		{
			if (saveInformations == null || saveInformations.Main)
			{
				// Main.xml is written from a new MainModule built from the mod's own module.
				var mainModule = new MainModule(fileData.MainModule);
				Serialize(mainModule, folderPath, "Main.xml");
			}

			if (saveInformations == null || saveInformations.CharactersDB)
			{
				Serialize(fileData.CharactersData, folderPath, "CharactersDB.xml");
			}

			if (saveInformations == null || saveInformations.NPCs)
			{
				Serialize(fileData.NpcsData, folderPath, "NPCs.xml");
			}

			if (saveInformations == null || saveInformations.StartItems)
			{
				Serialize(fileData.ItemsData, folderPath, "StartItems.xml");
			}

			if (saveInformations == null || saveInformations.Environment)
			{
				Serialize(fileData.EnvironmentData, folderPath, "Environment.xml");
			}

			if (saveInformations == null || saveInformations.Piles)
			{
				Serialize(fileData.PilesData, folderPath, "Piles.xml");
			}

			if (saveInformations == null || saveInformations.Interactives)
			{
				// Only the three placed-object lists are copied into a fresh module, so any other
				// members of the mod's InteractivesModule are not written.
				var interactivesData = new InteractivesModule()
				{
					PlacedInteractivesData = fileData.InteractivesModule.PlacedInteractivesData,
					PlacedSmallInteractivesData = fileData.InteractivesModule.PlacedSmallInteractivesData,
					PlacedNPCsData = fileData.InteractivesModule.PlacedNPCsData
				};

				Serialize(interactivesData, folderPath, "Interactives.xml");
			}

			if (saveInformations == null || saveInformations.ItemsDB)
			{
				Serialize(fileData.ItemPropertiesData, folderPath, "ItemDatabase.xml");
			}

			if (saveInformations == null || saveInformations.TextEvents)
			{
				Serialize(fileData.TextEventsData, folderPath, "TextEvents.xml");
			}

			if (saveInformations == null || saveInformations.AnimalData)
			{
				Serialize(fileData.AnimalBaseData, folderPath, "Animals.xml");
			}

			if (saveInformations == null || saveInformations.Enemies)
			{
				// As with interactives, only the enemies, search points and waypoints lists go
				// into Enemies.xml.
				var enemiesData = new EnemiesModule()
				{
					EnemiesData = fileData.EnemiesModule.EnemiesData,
					SearchPointsData = fileData.EnemiesModule.SearchPointsData,
					WaypointsData = fileData.EnemiesModule.WaypointsData,
				};

				Serialize(enemiesData, folderPath, "Enemies.xml");
			}

			if (saveInformations == null || saveInformations.Buildings)
			{
				Serialize(fileData.BuildingsData, folderPath, "BuildingsDatabase.xml");
			}

			if (saveInformations == null || saveInformations.Lootpacks)
			{
				Serialize(fileData.Lootpacks, folderPath, "Lootpacks.xml");
			}

			if (saveInformations == null || saveInformations.TextEventTriggers)
			{
				Serialize(fileData.TextEventTriggers, folderPath, "TextEventTriggers.xml");
			}

			if (saveInformations == null || saveInformations.TaskList)
			{
				Serialize(fileData.TodoSystemData, folderPath, "TaskList.xml");
			}

			if (saveInformations == null || saveInformations.Traders)
			{
				Serialize(fileData.Traders, folderPath, "Traders.xml");
			}

			if (saveInformations == null || saveInformations.Constants)
			{
				Serialize(fileData.Constants, folderPath, "Constants.xml");
			}

			if (saveInformations == null || saveInformations.Bastion)
			{
				Serialize(fileData.BastionData, folderPath, "Bastion.xml");
			}

			if (saveInformations == null || saveInformations.GeneralSettings)
			{
				Serialize(fileData.ModGeneralSettings, folderPath, "ModGeneralSettings.xml");
			}

			if (saveInformations == null || saveInformations.ChangeLog)
			{
				Serialize(fileData.ModChangeData, folderPath, "Changelog.xml");
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
			ColorDebug.Log("Save mod failed!", Color.red, "Mod system");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Deep copy made by an XML round trip in memory: only members that XmlSerializer handles
	/// survive, and the result shares no references with the input.
	/// </summary>
	public static ModData GetCopyOfModData(ModData modData)
    {
        using (MemoryStream memoryStream = new MemoryStream())
        {
            XmlSerializer formatter = new XmlSerializer(typeof(ModData));
            formatter.Serialize(memoryStream, modData);
            memoryStream.Position = 0;
            return (ModData)formatter.Deserialize(memoryStream);
        }
    }

	/// <summary>
	/// StreamWriter creates or overwrites the file. A null object is only logged, not thrown, so
	/// callers carry on with the next part.
	/// </summary>
	public static void Serialize(object obj, string folderPath, string fileName)
	{
		if (obj != null)
		{
			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			TextWriter textWriter = new StreamWriter(Path.Combine(folderPath, fileName));
			serializer.Serialize(textWriter, obj);
			textWriter.Close();
		}
		else
		{
			Debug.LogError("Can't serialize. Object is null. " + fileName);
		}
	}

	/// <summary>
	/// Reads each part from Resources under the base game path. A missing asset keeps the value
	/// already in the new ModData and logs an error. With loadEnviro false, the environment is an
	/// empty list.
	/// </summary>
	public static ModData LoadBaseGameData(bool loadEnviro = true)
	{
		var data = new ModData();
		var startingPath = ModEditorConstants.BaseGamePathInResources;
		data.MainModule = LoadDataFromAsset<MainModule>(startingPath + "Main.xml", data.MainModule);
		data.CharactersData = LoadDataFromAsset<List<CharacterBaseData>>(startingPath + "CharactersDB.xml", data.CharactersData);
		data.NpcsData = LoadDataFromAsset<List<CharacterBaseData>>(startingPath + "NPCs.xml", data.NpcsData);
		data.ItemsData = LoadDataFromAsset<List<ItemsModData>>(startingPath + "StartItems.xml", data.ItemsData);
		data.EnvironmentData = loadEnviro ? LoadDataFromAsset<List<EnviBaseData>>(startingPath + "Environment.xml", data.EnvironmentData) : new List<EnviBaseData>();
		data.PilesData = LoadDataFromAsset<List<PileBaseData>>(startingPath + "Piles.xml", data.PilesData);
		data.InteractivesModule = LoadDataFromAsset<InteractivesModule>(startingPath + "Interactives.xml", data.InteractivesModule);
		data.ItemPropertiesData = LoadDataFromAsset<List<ItemPropertiesBaseData>>(startingPath + "ItemDatabase.xml", data.ItemPropertiesData);
		data.TextEventsData = LoadDataFromAsset<List<TextEventBaseData>>(startingPath + "TextEvents.xml", data.TextEventsData);
		data.AnimalBaseData = LoadDataFromAsset<List<AnimalBaseData>>(startingPath + "Animals.xml", data.AnimalBaseData);
		data.EnemiesModule = LoadDataFromAsset<EnemiesModule>(startingPath + "Enemies.xml", data.EnemiesModule);
		data.BuildingsData = LoadDataFromAsset<List<BuildingBaseData>>(startingPath + "BuildingsDatabase.xml", data.BuildingsData);
		data.Lootpacks = LoadDataFromAsset<List<LootpackData>>(startingPath + "Lootpacks.xml", data.Lootpacks);
		data.TextEventTriggers = LoadDataFromAsset<List<TextEventTriggerData>>(startingPath + "TextEventTriggers.xml", data.TextEventTriggers);
		data.TodoSystemData = LoadDataFromAsset<TodoSystemData>(startingPath + "TaskList.xml", data.TodoSystemData);
		data.Traders = LoadDataFromAsset<List<TraderData>>(startingPath + "Traders.xml", data.Traders);
		data.Constants = LoadDataFromAsset<ModConstants>(startingPath + "Constants.xml", data.Constants);
		data.BastionData = LoadDataFromAsset<BastionInitData>(startingPath + "Bastion.xml", data.BastionData);
		data.ModGeneralSettings = LoadDataFromAsset<ModGeneralSettings>(startingPath + "ModGeneralSettings.xml", data.ModGeneralSettings);
		data.ModChangeData = LoadDataFromAsset<List<ModChangeData>>(startingPath + "Changelog.xml", data.ModChangeData);
		return data;
	}

	/// <summary>
	/// Resources.Load takes paths without the file extension, so a trailing ".xml" is cut off
	/// first, e.g. "Folder/Main.xml" becomes "Folder/Main". A path no longer than the extension is
	/// used unchanged.
	/// </summary>
	public static T LoadDataFromAsset<T>(string assetPath, T obj)
	{
		if (assetPath.Length > _fileExtension.Length)
		{
			var extension = assetPath.GetLast(_fileExtension.Length);
			if (extension.Equals(_fileExtension))
			{
				assetPath = assetPath.Remove(assetPath.Length - _fileExtension.Length);
			}
		}
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		// A missing asset makes the method return the obj passed in, which lets callers supply the
		// fallback value.
		var asset = (TextAsset)Resources.Load(assetPath);
		if (asset != null)
		{
			StringReader stringReader = new StringReader(asset.text);
			obj = (T)serializer.Deserialize(stringReader);
			stringReader.Close();
			return obj;
		}
		else
		{
			Debug.LogError("Can't find asset or obj is null: " + assetPath);
		}
		return obj;
	}

	/// <summary>
	/// Unlike the asset loader, a missing file or bad XML throws to the caller. The obj argument
	/// only fixes T and is replaced by the result.
	/// </summary>
	public static T LoadDataFromXml<T>(string filePath, T obj)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		StreamReader streamReader = new StreamReader(filePath);
		// DTDs are ignored and no resolver is set, so document type declarations and external
		// references in the file are not processed.
		XmlReader xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
		obj = (T)serializer.Deserialize(xmlReader);
		xmlReader.Close();
		streamReader.Close();
		return obj;
	}

	/// <summary>
	/// This method either returns true or throws: a missing or unreadable part file ends the whole
	/// load by exception. The two flags replace Environment.xml and Changelog.xml with empty lists
	/// instead of reading them.
	/// </summary>
	public static bool LoadFromFolder(string folderPath, out ModData fileData, bool loadEnviro = true, bool loadChangelog = true)
	{
		Debug.Log(string.Format("Loading mod from: {0}", folderPath));
		fileData = new ModData();
		fileData.MainModule = LoadDataFromXml<MainModule>(Path.Combine(folderPath, "Main.xml"), fileData.MainModule);
		fileData.CharactersData = LoadDataFromXml<List<CharacterBaseData>>(Path.Combine(folderPath, "CharactersDB.xml"), fileData.CharactersData);
		fileData.NpcsData = LoadDataFromXml<List<CharacterBaseData>>(Path.Combine(folderPath, "NPCs.xml"), fileData.NpcsData);
		fileData.ItemsData = LoadDataFromXml<List<ItemsModData>>(Path.Combine(folderPath, "StartItems.xml"), fileData.ItemsData);
		fileData.EnvironmentData = loadEnviro ? LoadDataFromXml<List<EnviBaseData>>(Path.Combine(folderPath, "Environment.xml"), fileData.EnvironmentData) : new List<EnviBaseData>();
		fileData.PilesData = LoadDataFromXml<List<PileBaseData>>(Path.Combine(folderPath, "Piles.xml"), fileData.PilesData);
		fileData.InteractivesModule = LoadDataFromXml<InteractivesModule>(Path.Combine(folderPath, "Interactives.xml"), fileData.InteractivesModule);
		fileData.ItemPropertiesData = LoadDataFromXml<List<ItemPropertiesBaseData>>(Path.Combine(folderPath, "ItemDatabase.xml"), fileData.ItemPropertiesData);
		fileData.TextEventsData = LoadDataFromXml<List<TextEventBaseData>>(Path.Combine(folderPath, "TextEvents.xml"), fileData.TextEventsData);
		fileData.EnemiesModule = LoadDataFromXml<EnemiesModule>(Path.Combine(folderPath, "Enemies.xml"), fileData.EnemiesModule);
		fileData.BuildingsData = LoadDataFromXml<List<BuildingBaseData>>(Path.Combine(folderPath, "BuildingsDatabase.xml"), fileData.BuildingsData);
		fileData.Lootpacks = LoadDataFromXml<List<LootpackData>>(Path.Combine(folderPath, "Lootpacks.xml"), fileData.Lootpacks);
		fileData.AnimalBaseData = LoadDataFromXml<List<AnimalBaseData>>(Path.Combine(folderPath, "Animals.xml"), fileData.AnimalBaseData);
		fileData.TextEventTriggers = LoadDataFromXml<List<TextEventTriggerData>>(Path.Combine(folderPath, "TextEventTriggers.xml"), fileData.TextEventTriggers);
		fileData.TodoSystemData = LoadDataFromXml<TodoSystemData>(Path.Combine(folderPath, "TaskList.xml"), fileData.TodoSystemData);
		fileData.Traders = LoadDataFromXml<List<TraderData>>(Path.Combine(folderPath, "Traders.xml"), fileData.Traders);
		fileData.Constants = LoadDataFromXml<ModConstants>(Path.Combine(folderPath, "Constants.xml"), fileData.Constants);
		fileData.BastionData = LoadDataFromXml<BastionInitData>(Path.Combine(folderPath, "Bastion.xml"), fileData.BastionData);
		fileData.ModGeneralSettings = LoadDataFromXml<ModGeneralSettings>(Path.Combine(folderPath, "ModGeneralSettings.xml"), fileData.ModGeneralSettings);
		fileData.ModChangeData = loadChangelog ? LoadDataFromXml<List<ModChangeData>>(Path.Combine(folderPath, "Changelog.xml"), fileData.ModChangeData) : new List<ModChangeData>();

		return true;
	}

	public static bool TryToLoadModFromSave(out ModData modData, bool loadEnviro = true)
	{
		modData = null;
		try
		{
			var folder = Path.Combine(StaticTagFinder.SaveGameSystem.FileManager.GetCurrentlyLoadedGameDirectoryFolder, _SAVE_DATA_MOD_FOLDER_NAME);
			// The changelog is not read because save copies are written without Changelog.xml.
			if (LoadFromFolder(folder, out modData, loadEnviro, false))
			{
				return true;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Loading Mod failed.");
			Debug.LogError(e.ToString());
		}
		return false;
	}

	public static bool TryToLoadModWithPath(string path, out ModData modData)
	{
		modData = null;
		try
		{
			if (LoadFromFolder(path, out modData))
			{
				// Sets the same local path and workshop flag as a save to app data, so a later
				// save or rename treats the mod as local.
				modData.MainModule.PathToLocalStorage = path;
				modData.IsSteamWorkshopMod = false;
				return true;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Loading Mod failed.");
			Debug.LogError(e.ToString());
		}
		return false;
	}

	public static bool LoadAllModsFromFile(out List<ModData> modsData)
	{
		modsData = new List<ModData>();

		CreateRootAppDataModDirectoryIfDoesntExist();

		var result = true;
		// Each direct subfolder of the mods root is treated as one mod, and an exception from any
		// of them ends the whole call.
		var directoriePaths = Directory.GetDirectories(AppDataRootModDirectory);
		foreach (var directory in directoriePaths)
		{
			Debug.Log(string.Format("Found mod path: {0}", directory));
			ModData modData = null;
			if (LoadFromFolder(directory, out modData))
			{
				modsData.Add(modData);
			}
			else { return false; }
		}
		return result;
	}

	/// <summary>
	/// Reads only Main.xml from each mod folder, which is enough to list the mods. A folder that
	/// fails is logged and skipped, the rest are still read, and the method returns false.
	/// </summary>
	public static bool LoadAllMainModModulesFromFile(out List<MainModule> mainModules)
	{
		mainModules = new List<MainModule>();

		var result = true;

		CreateRootAppDataModDirectoryIfDoesntExist();

		var directoriePaths = Directory.GetDirectories(AppDataRootModDirectory);
		foreach (var directory in directoriePaths)
		{
			Debug.Log(string.Format("Found mod path: {0}", directory));
			var mainModule = new MainModule();
			try
			{
				mainModule = LoadDataFromXml(Path.Combine(directory, "Main.xml"), mainModule);
				// The folder the module was read from is recorded, because the XML does not supply
				// it.
				mainModule.PathToLocalStorage = directory;
				mainModules.Add(mainModule);
			}
			catch (Exception ex)
			{
				Debug.Log("Error loading mod: " + ex.ToString());
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Starts from the base game data, replaces its environment list with objects found under
	/// castleTransform, and returns the mod without saving it.
	/// </summary>
	public static ModData SaveCastleAsBaseGame(Transform castleTransform)
	{
		var mod = LoadBaseGameData();
		var enviData = mod.EnvironmentData;
		enviData.Clear();
		var database = StaticTagFinder.IODatabase;
		database.SetInitFlagsToFalse();
		var prefabs = database.EnviPrefabs;
		var names = database.GetAllEnviPrefabNames();
		database.SetInitFlagsToFalse();
		// Only descendants whose names, with any "(...)" suffix removed, are environment prefab
		// names are collected; their own children are not searched.
		var childs = GetAllChilds(castleTransform, names);

		for (int i = 0; i < childs.Count; i++)
		{
			var go = childs[i].gameObject;
			// Objects with names of four characters or fewer are skipped.
			if (go.name.Length > 4)
			{
				var name = go.name;
				if (name.Contains("(") && name.Contains(")"))
				{
					// Removes a suffix such as " (3)" from the scene name, e.g. "Wall (3)" becomes
					// "Wall", to match the prefab name.
					name = name.Remove(name.IndexOf("(")).TrimEnd();
				}

				for (int o = 0; o < prefabs.Count; o++)
				{
					var enviLoader = prefabs[o];
					// Each prefab whose name matches adds one entry, so two prefabs with the same
					// name add two.
					if (enviLoader != null && string.Equals(enviLoader.gameObject.name, name))
					{
						// For these two names, the data is built from the database prefab, and
						// only the position, rotation and scale come from the scene object.
						if (string.Equals(name, "prefab_plot_oboz_bandytow3") || string.Equals(name, "prefab_plot_oboz_bandytow1"))
						{
							var prefab = new EnviBaseData(database.GetEnviPrefabWithName(name).gameObject)
							{
								ModelPath = name
							};

							prefab.Position = go.transform.position.ToSiegeVector3();
							prefab.Rotation = go.transform.rotation.ToSiegeQuatenion();

							prefab.Scale = GetProperScale(go);
							enviData.Add(prefab);
						}
						else
						{
							var prefab = new EnviBaseData(go)
							{
								ModelPath = name
							};

							enviData.Add(prefab);
						}
					}
				}
			}
		}
		return mod;
	}

	private static void SetAllChildsNonStatic(GameObject go)
	{
		go.isStatic = false;
		var allChilds = GetAllChilds(go.transform);
		for (int i = 0; i < allChilds.Count; i++)
		{
			allChilds[i].gameObject.isStatic = false;
		}
	}

	/// <summary>
	/// With the parent removed, Unity keeps the world transform, so localScale then holds the
	/// object's world scale. The original parent is put back before returning.
	/// </summary>
	private static SiegeVector3 GetProperScale(GameObject go)
	{
		var originalParent = go.transform.parent;
		go.transform.parent = null;
		var scale = go.transform.localScale.ToSiegeVector3();
		go.transform.parent = originalParent;
		return scale;
	}

	/// <summary>
	/// Depth-first walk that calls GetChilds on each direct child. includeInactive applies only to
	/// these direct children; the nested calls use the default, so inactive objects deeper down are
	/// skipped.
	/// </summary>
	public static List<Transform> GetAllChilds(Transform transform, List<string> namesFilter = null, bool includeInactive = false)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			bool active = child.gameObject.activeSelf;
			if (active || includeInactive)
			{
				list.AddRange(GetChilds(child, namesFilter));
			}
		}
		return list;
	}

	/// <summary>
	/// With a name filter, a matching object is added without its descendants and a non-matching
	/// one is searched further. Without a filter, the object and all its active descendants are
	/// added in pre-order.
	/// </summary>
	private static List<Transform> GetChilds(Transform transform, List<string> names)
	{
		List<Transform> list = new List<Transform>();
		if (names != null)
		{
			string name = transform.gameObject.name;
			if (name.Contains("(") && name.Contains(")"))
			{
				name = name.Remove(name.IndexOf("(")).TrimEnd();
			}
			if (names.Contains(name))
			{
				list.Add(transform);
			}
			else if (transform.childCount > 0)
			{
				list.AddRange(GetAllChilds(transform, names));
			}
		}
		else
		{
			list.Add(transform);
			if (transform.childCount > 0)
			{
				list.AddRange(GetAllChilds(transform));
			}
		}
		return list;
	}

	/// <summary>
	/// Reads only the PNG files directly in the folder. A missing folder makes Directory.GetFiles
	/// throw.
	/// </summary>
	public static Texture2D[] LoadPNG(string modFullPath, string folderName)
	{
		var path = Path.Combine(modFullPath, folderName);
		//Find all images
		string[] fileEntries = Directory.GetFiles(path, "*.png", SearchOption.TopDirectoryOnly);
		Texture2D[] tarr = new Texture2D[fileEntries.Length];
		for (int i = 0; i < tarr.Length; i++)
		{
			Debug.Log(fileEntries[i]);
			var filearray = File.ReadAllBytes(fileEntries[i]);
			// The 2x2 size is only a starting size: LoadImage resizes the texture to the decoded
			// image.
			tarr[i] = new Texture2D(2, 2);
			tarr[i].LoadImage(filearray);
			// The texture name keeps the ".png" extension.
			tarr[i].name = Path.GetFileName(fileEntries[i]);
		}
		return tarr;
	}

	public static Sprite CreateSpriteBasedOnModel(Sprite modelSprite, Texture2D texture)
	{
		// Keeps the model sprite's pivot and pixels per unit, but sizes the rect to the whole new
		// texture.
		var rect = new Rect(0, 0, texture.width, texture.height);
		var sprite = Sprite.Create(texture, rect, modelSprite.pivot, modelSprite.pixelsPerUnit);
		return sprite;
	}
	/// <summary>
	/// Compares folder names exactly and case-sensitively. The root folder is not created here, so
	/// a missing root makes GetDirectories throw.
	/// </summary>
	public static bool IsScenarioWithNameExistInAppData(string scenarioName)
	{
		var directoriePaths = Directory.GetDirectories(AppDataRootModDirectory);
		for (var i = 0; i < directoriePaths.Length; i++)
		{
			var name = new DirectoryInfo(directoriePaths[i]).Name;
			if (name == scenarioName)
			{
				return true;
			}
		}
		return false;
	}

	#region compareFiles
	public static bool FilesContentsAreEqual(FileInfo fileInfo1, FileInfo fileInfo2)
	{
		bool result;

		// Files of different lengths are reported unequal without opening them.
		if (fileInfo1.Length != fileInfo2.Length)
			result = false;
		else
		{
			using (var file1 = fileInfo1.OpenRead())
			{
				using (var file2 = fileInfo2.OpenRead())
				{
					result = StreamsContentsAreEqual(file1, file2);
				}
			}
		}

		return result;
	}
	const int BYTES_TO_READ = 8192;
	private static bool StreamsContentsAreEqual(Stream stream1, Stream stream2)
	{
		byte[] one = new byte[BYTES_TO_READ];
		byte[] two = new byte[BYTES_TO_READ];

		for (; ; )
		{
			int read = stream1.Read(one, 0, BYTES_TO_READ);

			int read2 = stream2.Read(two, 0, BYTES_TO_READ);

			if (read != read2)
				return false;

			else if (read == 0)
				return true;

			// Compares the block eight bytes at a time, rounding up: a full read of 8192 bytes
			// gives 1024 comparisons, and a read of 10 bytes gives 2.
			int iterations = (int)Math.Ceiling((double)read / sizeof(Int64));
			for (int i = 0; i < iterations; i++)
			{
				if (BitConverter.ToInt64(one, i * sizeof(Int64)) != BitConverter.ToInt64(two, i * sizeof(Int64)))
				{
					return false;
				}
			}
		}
	}
	#endregion

}
