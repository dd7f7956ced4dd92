/*
 * Renders a parchment image on the GPU into a pooled render texture and shows it in a RawImage.
 * Settings are copied into a private instance at construction or through SetSettings, so later
 * edits to the caller's object reach the output only after SetSettings is called again. Render
 * swaps the previous MainTexture for a new temporary one sized from RenderResolution, loads the
 * source textures from Resources, pushes every setting to the lazily created material, draws one
 * full-screen pass and unloads the textures. SetRawImage then displays MainTexture cropped to
 * RenderRect, and ReleaseTexture hands it back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ParchmentGenerator
{
	/// <summary>
	/// Resolution at which Scale is authored; Render divides Scale by the output size relative to
	/// this value so the pattern keeps its proportions at other output sizes.
	/// </summary>
	private const int ReferenceResolution = 2048;

	/// <summary>
	/// Owned settings instance, created in the constructor; being readonly, it is updated in place
	/// by CopyTo rather than replaced.
	/// </summary>
	public readonly ParchmentGeneratorSettings	LocalSettings;

	/// <summary>
	/// Created on first access from the shader found by name and cached in _generatorMaterial, so
	/// every Render reuses one material.
	/// </summary>
	public Material				GeneratorMaterial	{ get { if (_generatorMaterial == null)
																_generatorMaterial = new Material(		Shader.Find("Hidden/ParchmentGenerator"));
															return _generatorMaterial;
														}
	}
	/// <summary>
	/// Result of the last Render; null before the first Render and after ReleaseTexture, and
	/// returned to the temporary pool rather than destroyed.
	/// </summary>
	public RenderTexture		MainTexture			{ get; private set; }


	private Material			_generatorMaterial	= null;


	/// <summary>
	/// Инициализация
	/// </summary>
	public ParchmentGenerator(ParchmentGeneratorSettings settings = null)
	{
		// CreateInstance yields the settings class's field defaults, which stay in effect when no
		// settings are passed.
		LocalSettings	= ScriptableObject.CreateInstance<ParchmentGeneratorSettings>();
		if (settings != null)
			SetSettings(settings);
	}

	/// <summary>
	/// Задать настройки
	/// </summary>
	public void SetSettings(ParchmentGeneratorSettings settings)
	{
		// Values are copied into LocalSettings; the caller's object is not retained.
		settings.CopyTo(LocalSettings);
	}

	/// <summary>
	/// Уничтожить основную render-текстуру
	/// </summary>
	public void ReleaseTexture()
	{
		if (MainTexture != null)
		{
			// MainTexture comes from the temporary pool, so its GPU memory is freed and the object
			// is handed back there rather than destroyed.
			MainTexture.Release();
			RenderTexture.ReleaseTemporary(MainTexture);
		}

		// Cleared so that the next Render does not hand the same pooled texture back a second
		// time.
		MainTexture	= null;
	}

	/// <summary>
	/// Создать render-текстуру
	/// </summary>
	private RenderTexture		GetCreateTemporaryRenderTexture			(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
	{
		// The pool may return a texture whose GPU resource was released, for example after
		// ReleaseTexture called Release on it; Create is called only in that case.
		RenderTexture	rt		= RenderTexture.GetTemporary(width, height, depth, format, readWrite, antiAliasing);

		if (!rt.IsCreated())
			rt.Create();

		return	rt;
	}


	/// <summary>
	/// Автоматическая установка текстуры для RawImage
	/// </summary>
	public static void SetRawImage(RawImage rawImage, float maxSize, Rect rect, Texture texture)
	{
		rawImage.texture	= texture;
		rawImage.uvRect		= rect;
		// maxSize is the on-screen size of the whole texture and rect is in UV units, so maxSize
		// 512 with a rect 0.5 wide and 1 high sizes the image to 256 by 512.
		rawImage.rectTransform.SetSize(new Vector2(maxSize * rect.width, maxSize * rect.height));
	}

	/// <summary>
	/// Автоматическая установка текстуры для RawImage (используется дефолтное основное изображение, rect для uv коордиат)
	/// </summary>
	public void SetRawImage(RawImage rawImage, float maxSize)
	{
		// Uses the same RenderRect that Render passed to the shader; before the first Render the
		// texture assigned is null.
		SetRawImage(rawImage,	maxSize, LocalSettings.RenderRect, MainTexture);
	}

	/// <summary>
	/// Создание пергамента
	/// </summary>
	public void Render()
	{
		// RectSize-----------------------------------------------------------
		GeneratorMaterial.SetVector("_RenderRect",				new Vector4		(LocalSettings.RenderRect.x,
																					LocalSettings.RenderRect.y,
																					LocalSettings.RenderRect.width,
																					LocalSettings.RenderRect.height));

		// The previous result goes back to the pool before a new one is requested, so repeated
		// renders do not pile up temporary textures.
		if (MainTexture != null)
			RenderTexture.ReleaseTemporary(MainTexture);

		// Square target whose side is the integer value of RenderResolution, with no depth buffer,
		// linear read/write and no anti-aliasing.
		MainTexture				= GetCreateTemporaryRenderTexture((int)		LocalSettings.RenderResolution,
																		(int) LocalSettings.RenderResolution,
																	  0,
																		RenderTextureFormat				.ARGB32,
																		RenderTextureReadWrite			.Linear,
																	  1);

		// Loaded on every call and unloaded after the blit, so these textures stay in memory only
		// while rendering.
		Texture2D paperMask		= Resources.Load<Texture2D>("parchment_bg");
		Texture2D paperMaskTopB	= Resources.Load<Texture2D>("parchment_bg_top");
		Texture2D paperMaskBotB	= Resources.Load<Texture2D>("parchment_bg_bottom");
		Texture2D paperMaskLefB	= Resources.Load<Texture2D>("parchment_bg_left");
		Texture2D paperMaskRigB	= Resources.Load<Texture2D>("parchment_bg_right");
		Texture2D paperTile1	= Resources.Load<Texture2D>("parchment_tile1");
		Texture2D paperTile2	= Resources.Load<Texture2D>("parchment_tile2");
		Texture2D paperTile3	= Resources.Load<Texture2D>("parchment_tile3");
		Texture2D paperTile4	= Resources.Load<Texture2D>("parchment_tile4");
		Texture2D paperTileNoise= Resources.Load<Texture2D>("parchment_tile_noise");

		GeneratorMaterial.SetTexture("_ParchmentBg",					paperMask);
		GeneratorMaterial.SetTexture("_ParchmentBgTop",					paperMaskTopB);
		GeneratorMaterial.SetTexture("_ParchmentBgBottom",				paperMaskBotB);
		GeneratorMaterial.SetTexture("_ParchmentBgLeft",				paperMaskLefB);
		GeneratorMaterial.SetTexture("_ParchmentBgRight",				paperMaskRigB);
		GeneratorMaterial.SetTexture("_ParchmentTile1",					paperTile1);
		GeneratorMaterial.SetTexture("_ParchmentTile2",					paperTile2);
		GeneratorMaterial.SetTexture("_ParchmentTile3",					paperTile3);
		GeneratorMaterial.SetTexture("_ParchmentTile4",					paperTile4);
		GeneratorMaterial.SetTexture("_ParchmentTileNoise",				paperTileNoise);


		GeneratorMaterial.SetFloat("_SidesOverlap",						LocalSettings.SidesOverlap);
		// Ratio of the mask's pixel width to the output size, e.g. a 1024-wide mask at a 2048
		// output gives 0.5.
		GeneratorMaterial.SetFloat("_TextureScale",						paperMask.width		* 1.0f / (int)LocalSettings.RenderResolution);
		GeneratorMaterial.SetFloat("_MainResolution",					(int)LocalSettings.RenderResolution);
		GeneratorMaterial.SetFloat("_TileBorderOffset",					LocalSettings.TileBorderOffset);
		GeneratorMaterial.SetFloat("_TileBorderBlend",					LocalSettings.TileBorderBlend);
		GeneratorMaterial.SetFloat("_TileBevelSize",					LocalSettings.TileBevelSize);
		GeneratorMaterial.SetColor("_StainsColor1",						LocalSettings.StainsColor1);
		GeneratorMaterial.SetColor("_StainsColor2",						LocalSettings.StainsColor2);
		GeneratorMaterial.SetVector("_LightShadowPosition",				LocalSettings.LightShadowPosition);
		GeneratorMaterial.SetFloat("_LightShadowWidth",					LocalSettings.LightShadowWidth);
		GeneratorMaterial.SetColor("_LightColor",						LocalSettings.LightColor);
		GeneratorMaterial.SetColor("_ShadowColor",						LocalSettings.ShadowColor);
		// Booleans reach the shader as the integers 0 or 1.
		GeneratorMaterial.SetInt("_RoseActive",							LocalSettings.RoseActive ? 1 : 0);
		GeneratorMaterial.SetVector("_RosePosition",					LocalSettings.RosePosition);
		GeneratorMaterial.SetColor("_RoseColor",						LocalSettings.RoseColor);
		GeneratorMaterial.SetFloat("_RoseScale",						LocalSettings.RoseScale);
		GeneratorMaterial.SetFloat("_RoseRotation",						LocalSettings.RoseRotation);
		// Scale divided by output size over ReferenceResolution: Scale 1 gives 1 at 2048 and 1 /
		// 0.5 = 2 at 1024.
		GeneratorMaterial.SetFloat("_ParchmentScale",					LocalSettings.Scale / ((int)LocalSettings.RenderResolution * 1.0f / ReferenceResolution));
		GeneratorMaterial.SetVector("_TextureOffset",					new Vector2(LocalSettings.TextureOffset.x, LocalSettings.TextureOffset.y));
		GeneratorMaterial.SetInt("_ContentTextureOffset",				LocalSettings.ContentTextureOffset);
		GeneratorMaterial.SetFloat("_ContentBevelSize",					LocalSettings.ContentBevelSize);
		GeneratorMaterial.SetFloat("_ContentBlendOffset",				LocalSettings.ContentBlendOffset);
		GeneratorMaterial.SetFloat("_ContentBlendSize",					LocalSettings.ContentBlendSize);
		GeneratorMaterial.SetInt("_FoldsActive",						LocalSettings.FoldsActive ? 1 : 0);
		GeneratorMaterial.SetFloat("_FoldsSize",						LocalSettings.FoldsSize);
		GeneratorMaterial.SetFloat("_FoldsSharpness",					LocalSettings.FoldsSharpness);
		GeneratorMaterial.SetFloat("_FoldsContrast",					LocalSettings.FoldsContrast);
		GeneratorMaterial.SetFloat("_Brightness",						LocalSettings.Brightness);
		GeneratorMaterial.SetFloat("_LuminanceNoiseContrast1",			LocalSettings.LuminanceNoiseContrast1);
		GeneratorMaterial.SetFloat("_LuminanceNoiseMiddleTone1",		LocalSettings.LuminanceNoiseMiddleTone1);

		// With a null source the material's pass 0 is drawn over all of MainTexture, so every
		// property above must be set before this call.
		Graphics.Blit(null, MainTexture, GeneratorMaterial, 0);

		Resources.UnloadAsset(paperMask);
		Resources.UnloadAsset(paperMaskTopB);
		Resources.UnloadAsset(paperMaskBotB);
		Resources.UnloadAsset(paperMaskLefB);
		Resources.UnloadAsset(paperMaskRigB);
		Resources.UnloadAsset(paperTile1);
		Resources.UnloadAsset(paperTile2);
		Resources.UnloadAsset(paperTile3);
		Resources.UnloadAsset(paperTile4);
		Resources.UnloadAsset(paperTileNoise);
	}
}
