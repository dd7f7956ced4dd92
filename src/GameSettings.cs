/*
 * Holds the player's option values with their defaults and builds the list of screen resolutions
 * the options menu may offer. A new GameSettings starts at the largest listed resolution, so the
 * Resolutions static constructor reads Screen.resolutions before the first settings object gets
 * its size.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettings
{
    public const int MaxAudioVolume = 10;
    public const int AudioDefaultValue = 10;
    
    public OptionsPreset SelectedPreset = OptionsPreset.High;
    public Vector2Int Resolution;
    public int MasterVolume = AudioDefaultValue;
    public int MusicVolume = AudioDefaultValue; 
    public int SfxVolume = AudioDefaultValue;
    public bool Fullscreen = true;
    public bool VSync = false;

    public GameSettings()
    {
        Resolution = Resolutions.GetMaxResolution();
    }

    public GameSettings Clone()
    {
        // Every field is a value type (enum, Vector2Int, int, bool), so this shallow copy shares
        // nothing with the source.
        return (GameSettings) MemberwiseClone();
    }
}

public static class Resolutions
{
	/// <summary>
	/// Modes with width/height below this are skipped: 1920x1200 (1.6) and 1920x1080 (1.78) are
	/// kept, while 1280x1024 (1.25) is dropped.
	/// </summary>
	public const float MinRatio = 1.585f;
	public const float DefaultRatio = 1.6f;
	private const int MinWidth = 1280;
	private const int MinHeight = 768;
	
	/// <summary>
	/// The key is "WxH". The bool is true only when the mode reaches 1280x768, and only those
	/// entries are shown in the graphics dropdown.
	/// </summary>
	public static Dictionary<string, Pair<Vector2Int, bool>> ResolutionsDict;
	static Resolutions()
	{
		ResolutionsDict = new Dictionary<string, Pair<Vector2Int, bool>>();
		Resolution[] resolutions = Screen.resolutions;
		Debug.LogFormat("Current resolution: {0}", Screen.currentResolution);
		for (int i = 0; i < resolutions.Length; i++)
		{
			Vector2Int values = new Vector2Int(resolutions[i].width, resolutions[i].height);
			string key = $"{values.x}x{values.y}";
			float ratio = resolutions[i].width / (float)resolutions[i].height;
			if (ratio < MinRatio)
			{
				continue;
			}

			// Screen.resolutions can list the same size once per refresh rate, so only the first
			// entry for each size is kept.
			if (!ResolutionsDict.ContainsKey(key))
			{
				ResolutionsDict.Add(
					key,
					new Pair<Vector2Int, bool>(
						values,
						resolutions[i].width >= MinWidth && resolutions[i].height >= MinHeight
					)
				);
			}
		}

		// If every mode was filtered out, 1280x768 is added so the list is never empty.
		if (ResolutionsDict.Count == 0)
			ResolutionsDict.Add($"{MinWidth}x{MinHeight}", new Pair<Vector2Int, bool>(new Vector2Int(MinWidth, MinHeight), true));
	}

	public static Vector2Int GetMaxResolution()
	{
		// Returns the widest entry, starting from 1280x768. Because only width is compared,
		// {1280x800, 1920x1200} yields 1920x1200, and a narrower list yields 1280x768.
		Vector2Int max = new Vector2Int(MinWidth, MinHeight);
		foreach (var kvp in ResolutionsDict)
		{
			if (kvp.Value.First.x > max.x)
			{
				max.Set(kvp.Value.First.x, kvp.Value.First.y);
			}
		}

		return max;
	}
}
