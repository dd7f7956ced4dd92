using UnityEngine;

/// <summary>
/// Manages heightmap of the map, the one that
/// extends map tiles and makes them in sort of higher position
/// </summary>
[ExecuteInEditMode]
public class WorldHeightmap : MonoBehaviour
{
	/// <summary>
	/// Resource names. A non-empty map name is prefixed as "{map}_".
	/// </summary>
	public const string HeightTextureName = "WorldHeightmap";
	public const string HeightSettingsName = "WorldHeightmapSettings";
	/// <summary>
	/// Loaded automatically only in the editor outside play mode.
	/// </summary>
	public string DefaultHeightName = "GUI_MapEdring_Layer_0";

	public Texture2D WorldHeightTexture;

	/// <summary>
	/// Get offset to apply by map renderer
	/// </summary>
	/// <param name="settings">Settings of map renderer</param>
	/// <returns>Offset in format: x, y for position and z for scale</returns>
	public static Vector3 GetOffsetScale(RenderMapSettings settings)
	{
		Vector2 size = RenderMap.GetRenderSize(settings);
		float   orthographicSize = RenderMap.GetOrtographicSize(size);

		// x and y move the map's lower-left corner to the origin. z is 1 over the full
		// orthographic height; for example, size 50 gives z = 0.01, so 100 world units map to
		// 0..1.
		return new Vector3()
		{
			x = -settings.CornerDownLeft.x,
			y = -settings.CornerDownLeft.y,
			z = 1.0f / (orthographicSize * 2.0f)
		};
	}

	/// <summary>
	/// Get additional information about camera for offset calculation
	/// </summary>
	/// <param name="settings">Settings of map renderer</param>
	/// <returns>x=RenderDistance, y=RenderYPosition</returns>
	public static Vector2 GetHeightInfo(RenderMapSettings settings)
	{
		return new Vector2()
		{
			x = settings.RenderDistance,
			y = settings.RenderYPosition
		};
	}

	/// <summary>
	/// Translate height in 0-1 range to world space depending on camera information
	/// </summary>
	/// <param name="settings">Map render settings</param>
	/// <param name="texHeight">Value in 0-1 range</param>
	/// <returns>Height offset in world space</returns>
	public static float TexHeightToWorld(RenderMapSettings settings, float texHeight)
	{
		Vector2 heightInfo = GetHeightInfo(settings);
		return TexHeightToWorld(heightInfo, texHeight);
	}

	/// <summary>
	/// Translate height in 0-1 range to world space depending on camera information
	/// </summary>
	/// <param name="heightInfo">Height information with RenderDistance and RenderYPosition</param>
	/// <param name="texHeight">Value in 0-1 range</param>
	/// <returns>Height offset in world space</returns>
	public static float TexHeightToWorld(Vector2 heightInfo, float texHeight)
	{
		// This simplifies to t(D − 0.01) + Y − D − 0.01, where D = RenderDistance and Y =
		// RenderYPosition. With D = 100 and Y = 50, t = 0 gives −50.01 and t = 1 gives 49.98.
		float heightOffset = texHeight * (heightInfo.x - 0.01f) - heightInfo.y - 0.01f;
		float worldHeight = heightOffset + (heightInfo.y - (heightInfo.x - heightInfo.y));

		return worldHeight;
	}

	/// <summary>
	/// Set needed shader parameters
	/// </summary>
	/// <param name="settings">Settings of heightmap</param>
	/// <param name="heightTexture">Heightmap to set static in shaders</param>
	public static void SetShaderParameters(WorldHeightmapSettings settings, Texture2D heightTexture)
	{
		// Global values reach every shader without per-material setup. The names must match the
		// shader properties.
		Shader.SetGlobalVector("_WorldHeightMap_OffsetScale", settings.OffsetScale);
		Shader.SetGlobalTexture("_WorldHeightMap", heightTexture);
		Shader.SetGlobalVector("_WorldHeightMap_HeightInfo", settings.HeightInfo);
	}

	public void LoadHeightmap(string mainMapName)
	{
		string textureResourceName = null;
		string settingsResourceName = null;

		// A null or empty name falls back to the unprefixed resource names.
		if (string.IsNullOrEmpty(mainMapName))
		{
			textureResourceName = HeightTextureName;
			settingsResourceName = HeightSettingsName;
		}
		else
		{
			textureResourceName = string.Format("{0}_{1}", mainMapName, HeightTextureName);
			settingsResourceName = string.Format("{0}_{1}", mainMapName, HeightSettingsName);
		}

		WorldHeightmapSettings settings = Resources.Load<WorldHeightmapSettings>(settingsResourceName);

		if (settings == null)
		{
			Debug.LogErrorFormat("WorldHeightmapSettings with name {0} not found.", settingsResourceName);
		}

		WorldHeightTexture = Resources.Load<Texture2D>(textureResourceName);

		if (WorldHeightTexture == null)
		{
			Debug.LogErrorFormat("WorldHeightTexture with name {0} not found.", textureResourceName);
		}

		SetShaderParameters(settings, WorldHeightTexture);
	}

	// ************************** EVENTS AND UNITY OVERRIDES ***************************
	public void OnEnable()
	{
		// In play mode this component loads nothing by itself.
		if (!Application.isPlaying && Application.isEditor)
		{
			LoadHeightmap(DefaultHeightName);
		}
	}
}
