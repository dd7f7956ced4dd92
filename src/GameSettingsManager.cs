/*
 * Keeps one static GameSettings instance, stores it in settings.ini as "Name:value" lines, and
 * applies each value to audio, screen, quality and post-processing. LoadConfigs starts from
 * defaults, replays the file through SetSettingValue, rewrites the file, fires the queued
 * post-load actions, and only then marks loading finished. Actions registered before that point
 * wait in _onSettingsLoaded; actions registered later run at once. Shadow distance depends on both
 * the preset and a day/night flag, so SetShadowsSettings waits in the same queue until loading is
 * done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.PostProcessing;
public static class GameSettingsManager
{
	public static GameSettings GameSettings;

	private static string _savePath;

	private static TextWriter _textWriter;

	/// <summary>
	/// Set only at the end of LoadConfigs. It decides whether post-load actions and shadow updates
	/// run now or are queued.
	/// </summary>
	private static bool _loadingFinished;

	/// <summary>
	/// Keeps SetShadowSettingsAction from being subscribed more than once while loading, since
	/// SetGraphics can call SetShadowsSettings several times before the event fires.
	/// </summary>
	private static bool _shadowSettingsActionAdded;

	/// <summary>
	/// Holds the last day/night flag passed to SetShadowsSettings. It is read when the deferred
	/// shadow action finally runs.
	/// </summary>
	private static bool _isItDayTime;

	private static readonly string _saveFileName = "settings.ini";

	private static readonly string _keyPrefix = "key";

	private static readonly int _keyPrefixLength = _keyPrefix.Length;

	private static event Action _onSettingsLoaded;

	public static void SaveSettingsToFile()
	{
		SaveSettings();
	}

	/// <summary>
	/// Before LoadConfigs completes, the action is queued. After that it runs synchronously and is
	/// not stored, so it will not run again on a later load.
	/// </summary>
	public static void AddOrInvokePostLoadingAction(Action action)
	{
		if (_loadingFinished)
		{
			action();
		}
		else
		{
			_onSettingsLoaded += action;
		}
	}

	public static void RemovePostLoadingAction(Action action)
	{
		_onSettingsLoaded -= action;
	}

	public static void LoadConfigs()
	{
		GameSettings = new GameSettings();
		if (DoesSaveFileExists())
		{
			LoadFromFile();
		}
		// Saving right after loading means the file exists on the next start, and any key missing
		// from it is written with its default value.
		SaveSettings();
		// The event is raised before _loadingFinished is set, so code inside these handlers still
		// sees loading as unfinished.
		if (_onSettingsLoaded != null)
		{
			_onSettingsLoaded();
		}
		_loadingFinished = true;
	}

	/// <summary>
	/// An entry that exactly matches a SettingType name is taken as a key, and the entry after it
	/// as its value; other entries are skipped. Values are applied in file order. In a file written
	/// by SaveSettings, VSync comes after SelectedPreset, so the stored VSync overrides the
	/// vSyncCount the preset just set. Fullscreen likewise re-applies the resolution after the
	/// Resolution entry.
	/// </summary>
	private static void LoadFromFile()
	{
		string[] fileEntries = SettingsHelper.ReadFileToStringArray(_saveFileName);
		List<string> settingNames = new List<string>();
		foreach (object value in Enum.GetValues(typeof(SettingType)))
		{
			settingNames.Add(((SettingType)value).ToString());
		}
		for (int i = 0; i < fileEntries.Length; i++)
		{
			if (settingNames.Contains(fileEntries[i]))
			{
				SetSettingValue(fileEntries[i].ToEnum(SettingType.Undefined), fileEntries[i + 1]);
			}
		}
	}

	private static bool DoesSaveFileExists()
	{
		_savePath = SettingsHelper.BuildDataPath(_saveFileName);
		return File.Exists(_savePath);
	}

	/// <summary>
	/// StreamWriter rewrites the whole file each time with seven Name:value lines. Their order here
	/// is the order in which LoadFromFile later applies them.
	/// </summary>
	private static void SaveSettings()
	{
		_savePath = SettingsHelper.BuildDataPath(_saveFileName);
		Debug.Log("save path: " + _savePath);
		_textWriter = new StreamWriter(_savePath);
		_textWriter.WriteLine(SettingType.MasterVolume.ToString() + ":" + GameSettings.MasterVolume);
		_textWriter.WriteLine(SettingType.MusicVolume.ToString() + ":" + GameSettings.MusicVolume);
		_textWriter.WriteLine(SettingType.SfxVolume.ToString() + ":" + GameSettings.SfxVolume);
		_textWriter.WriteLine(SettingType.Resolution.ToString() + ":" + GameSettings.Resolution.GetResolutionString());
		_textWriter.WriteLine(SettingType.Fullscreen.ToString() + ":" + GameSettings.Fullscreen);
		_textWriter.WriteLine(SettingType.SelectedPreset.ToString() + ":" + GameSettings.SelectedPreset);
		_textWriter.WriteLine(SettingType.VSync.ToString() + ":" + GameSettings.VSync);
		_textWriter.Close();
	}

	public static void SetNewGameSettings(GameSettings settings)
	{
		GameSettings = settings;
		SaveSettings();
		// Reloading the file just written pushes every value through SetSettingValue, so the
		// audio, screen and graphics side effects follow the new settings.
		LoadFromFile();
	}

	/// <summary>
	/// Enum.Parse, int.Parse and bool.Parse throw on text they cannot read. Setting types without a
	/// case, such as Undefined, change nothing.
	/// </summary>
	public static void SetSettingValue(SettingType settingType, string value)
	{
		switch (settingType)
		{
		case SettingType.SelectedPreset:
			GameSettings.SelectedPreset = (OptionsPreset)Enum.Parse(typeof(OptionsPreset), value);
			SetGraphics();
			break;
		case SettingType.MasterVolume:
			GameSettings.MasterVolume = int.Parse(value);
			if (StaticTagFinder.AudioController != null)
			{
				// Volumes are stored as whole numbers and passed on as a fraction of
				// MaxAudioVolume; for example, 50 against a maximum of 100 gives 0.5. Without an
				// AudioController only the stored value changes.
				StaticTagFinder.AudioController.SetMasterVolume(GameSettings.MasterVolume / (float)GameSettings.MaxAudioVolume);
			}
			break;
		case SettingType.MusicVolume:
			GameSettings.MusicVolume = int.Parse(value);
			if (StaticTagFinder.AudioController != null)
			{
				StaticTagFinder.AudioController.SetMusicVolume(GameSettings.MusicVolume / (float)GameSettings.MaxAudioVolume);
			}
			break;
		case SettingType.SfxVolume:
			GameSettings.SfxVolume = int.Parse(value);
			if (StaticTagFinder.AudioController != null)
			{
				StaticTagFinder.AudioController.SetEffectsVolume(GameSettings.SfxVolume / (float)GameSettings.MaxAudioVolume);
			}
			break;
		case SettingType.Resolution:
			GameSettings.Resolution = value.GetResolutionVector();
			// The refresh rate is fixed at 60, and the current Fullscreen flag is used, so a
			// Resolution entry and a Fullscreen entry each re-apply the full screen mode.
			Screen.SetResolution(GameSettings.Resolution.x, GameSettings.Resolution.y, GameSettings.Fullscreen, 60);
			StaticTagFinder.UiOptions.FixResolution();
			break;
		case SettingType.Fullscreen:
			GameSettings.Fullscreen = bool.Parse(value);
			Screen.SetResolution(GameSettings.Resolution.x, GameSettings.Resolution.y, GameSettings.Fullscreen, 60);
			StaticTagFinder.UiOptions.FixResolution();
			break;
		case SettingType.VSync:
		{
			bool isVSyncOn = bool.Parse(value);
			GameSettings.VSync = isVSyncOn;
			QualitySettings.vSyncCount = (isVSyncOn ? 1 : 0);
			break;
		}
		}
	}

	public static void SetShadowsSettings(bool isItDayTime)
	{
		_isItDayTime = isItDayTime;
		// Before loading ends the preset can still change, so the shadow update is queued once and
		// later runs with whichever flag was set last.
		if (!_loadingFinished)
		{
			if (!_shadowSettingsActionAdded)
			{
				_onSettingsLoaded += SetShadowSettingsAction;
				_shadowSettingsActionAdded = true;
			}
		}
		else
		{
			SetShadowSettingsAction();
		}
	}

	private static void SetShadowSettingsAction()
	{
		Debug.Log("[Settings] Set shadow settings " + (_isItDayTime ? "day time" : "night time"));
		// Custom shares Low's distances, and day gives the longer one; for example, Medium at
		// night sets 250.
		switch (GameSettings.SelectedPreset)
		{
		case OptionsPreset.Low:
		case OptionsPreset.Custom:
			QualitySettings.shadowDistance = _isItDayTime ? 350 : 200;
			break;
		case OptionsPreset.Medium:
			QualitySettings.shadowDistance = _isItDayTime ? 500 : 250;
			break;
		case OptionsPreset.High:
			QualitySettings.shadowDistance = _isItDayTime ? 600 : 350;
			break;
		}
		// Taking itself out of the queue after running stops it from firing again on the next load
		// and lets SetShadowsSettings queue it anew.
		if (_shadowSettingsActionAdded)
		{
			_onSettingsLoaded -= SetShadowSettingsAction;
			_shadowSettingsActionAdded = false;
		}
	}

	private static void SetDithering(bool active)
	{
		PostProcessingBehaviour postProcessBehaviour = StaticTagFinder.PostProcessBehaviour;
		// Dithering is changed only when a PostProcessingBehaviour is registered.
		if (postProcessBehaviour != null)
		{
			postProcessBehaviour.Profile.dithering.enabled = active;
		}
	}

	private static void SetGraphics()
	{
		// Custom uses the same values as Low. Each preset also writes vSyncCount, which a later
		// VSync setting can override.
		Application.targetFrameRate = 60;
		TerrainDetailDistanceOverride terrainDetailDistanceOverride = UnityEngine.Object.FindObjectOfType<TerrainDetailDistanceOverride>();
		switch (GameSettings.SelectedPreset)
		{
		case OptionsPreset.Low:
		case OptionsPreset.Custom:
		{
			QualitySettings.lodBias = 0.8f;
			QualitySettings.masterTextureLimit = 2;
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
			QualitySettings.softVegetation = false;
			for (int k = 0; k < Terrain.activeTerrains.Length; k++)
			{
				Terrain.activeTerrains[k].heightmapMaximumLOD = 1;
				Terrain.activeTerrains[k].heightmapPixelError = 250f;
			}
			QualitySettings.shadows = ShadowQuality.Disable;
			QualitySettings.shadowResolution = ShadowResolution.Low;
			QualitySettings.vSyncCount = 0;
			if (terrainDetailDistanceOverride != null)
			{
				terrainDetailDistanceOverride.GrassDistance = 500f;
			}
			SetDithering(false);
			break;
		}
		case OptionsPreset.Medium:
		{
			QualitySettings.lodBias = 1.5f;
			QualitySettings.masterTextureLimit = 1;
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			QualitySettings.softVegetation = true;
			for (int j = 0; j < Terrain.activeTerrains.Length; j++)
			{
				Terrain.activeTerrains[j].heightmapMaximumLOD = 1;
				Terrain.activeTerrains[j].heightmapPixelError = 200f;
			}
			QualitySettings.shadows = ShadowQuality.All;
			QualitySettings.shadowResolution = ShadowResolution.Medium;
			QualitySettings.vSyncCount = 0;
			if (terrainDetailDistanceOverride != null)
			{
				terrainDetailDistanceOverride.GrassDistance = 600f;
			}
			SetDithering(false);
			break;
		}
		case OptionsPreset.High:
		{
			QualitySettings.lodBias = 3f;
			QualitySettings.masterTextureLimit = 0;
			QualitySettings.shadows = ShadowQuality.All;
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
			QualitySettings.softVegetation = true;
			for (int i = 0; i < Terrain.activeTerrains.Length; i++)
			{
				Terrain.activeTerrains[i].heightmapMaximumLOD = 1;
				Terrain.activeTerrains[i].heightmapPixelError = 100f;
			}
			QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
			QualitySettings.vSyncCount = 1;
			if (terrainDetailDistanceOverride != null)
			{
				terrainDetailDistanceOverride.GrassDistance = 750f;
			}
			SetDithering(true);
			break;
		}
		}
		// Day time is assumed when no GameModeManager exists; otherwise it counts as day only when
		// ActualMode contains the CASTLE flag.
		SetShadowsSettings((StaticTagFinder.GameModeManager == null) ? true : (StaticTagFinder.GameModeManager.ActualMode & GameMode.CASTLE) != 0);
	}
}
