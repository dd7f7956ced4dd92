/*
 * Holds the tunable values for the parchment render as a ScriptableObject, so they can be kept as
 * an asset or created at runtime. The generator reads these fields into shader properties, and
 * CopyTo duplicates them into another instance, which the generator uses to hold its own copy. The
 * trailing range notes are not enforced anywhere here.
 */
using System;
using UnityEngine;

public class ParchmentGeneratorSettings : ScriptableObject
{
	/// <summary>
	/// Parameterless callback type used by SettingsChanged.
	/// </summary>
	public delegate void		SettingsChangeDelegate	();

	public float				SidesOverlap				= 0.1f;			// 0 - 0.3
	public float				TileBorderOffset			= 0.16f;		// 0 - 2
	public float				TileBorderBlend				= 12.0f;		// 1 - 50	
	public float				TileBevelSize				= 2.5f;			// 0 - 4
	public Color				StainsColor1				= new Color32	(88,	77,		66,		255);
	public Color				StainsColor2				= new Color32	(109,	102,	89,		255);
	public Vector2				LightShadowPosition			= new Vector2	(-0.08f, 0.14f);
	public float				LightShadowWidth			= 0.87f;		// 0 - 1	
	/// <summary>
	/// Color32 components become Color components divided by 255, so an alpha of 123 becomes about
	/// 0.48.
	/// </summary>
	public Color				LightColor					= new Color32	(133,	133,	133,	123);
	public Color				ShadowColor					= new Color32	(79,	83,		86,		194);
	public bool					RoseActive					= true;
	public Vector2				RosePosition				= new Vector2(0.874f, 0.874f);
	public Color				RoseColor					= new Color32	(77,	77,		77,		255);
	public float				RoseScale					= 1.0f;		// 0.5 - 2
	public float				RoseRotation;							// 0-1	[0, 360]

	public Vector2				Offset						= new		Vector2(-0.015f, -0.015f);
	public float				Scale						= 1.0f;				// 0.5 - 2
	/// <summary>
	/// Integer pixel offset, passed to the shader as a Vector2.
	/// </summary>
	public Vector2Int			TextureOffset				= new Vector2Int(-44, -44);
	public int					ContentTextureOffset		= -44;
	/// <summary>
	/// In UV units of the output: Render passes it as x, y, width, height and SetRawImage uses it
	/// as the uvRect, so the default shows the whole texture.
	/// </summary>
	public Rect					RenderRect					= new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	/// <summary>
	/// Its integer value becomes the output texture's side in pixels and the divisor for the
	/// texture and parchment scale values.
	/// </summary>
	public RenderResolutions	RenderResolution			= RenderResolutions.Resolution2048;

	// Фильтры---------------------------------------------------
	public bool					FoldsActive					= true;
	public float				FoldsContrast				= 0.1f;			// 0 - 0.5
	public float				FoldsSharpness				= 200;			// 0 - 500
	public float				FoldsSize					= 0.32f;
	public float				Brightness					= 1.0f;
	public float				LuminanceNoiseMiddleTone1	= 0.5f;			// middletone		0 - 1
	public float				LuminanceNoiseContrast1		= 1.0f;			// contrast			0.5 - 2
	public float				ContentBlendOffset			= 0.09f;		// 0 - 0.25
	public float				ContentBlendSize			= 4;			// 1 - 10
	public float				ContentBevelSize			= 1.1f;			// 0 - 5

	// Маркерочка отстуствия сериализации
	[NonSerialized]
	public bool					IsDirty;


	// События
	public SettingsChangeDelegate	SettingsChanged;


	#region ------------------------ Методы -------------------------------------
	/// <summary>
	/// Скопировать в другие настройки
	/// </summary>
	public void CopyTo(ParchmentGeneratorSettings copyTo)
	{
		// Every copied field is a value type, so the target shares no state with the source;
		// IsDirty and the SettingsChanged subscribers are not copied, and nothing here invokes
		// SettingsChanged.
		copyTo.SidesOverlap				= SidesOverlap;
		copyTo.TileBorderOffset			= TileBorderOffset;
		copyTo.TileBorderBlend			= TileBorderBlend;
		copyTo.TileBevelSize			= TileBevelSize;
		copyTo.StainsColor1				= StainsColor1;
		copyTo.StainsColor2				= StainsColor2;
		copyTo.LightShadowPosition		= LightShadowPosition;
		copyTo.LightShadowWidth			= LightShadowWidth;
		copyTo.LightColor				= LightColor;
		copyTo.ShadowColor				= ShadowColor;
		copyTo.RoseActive				= RoseActive;
		copyTo.RosePosition				= RosePosition;
		copyTo.RoseColor				= RoseColor;
		copyTo.RoseScale				= RoseScale;
		copyTo.RoseRotation				= RoseRotation;
		copyTo.Offset					= Offset;
		copyTo.Scale					= Scale;
		copyTo.TextureOffset			= TextureOffset;
		copyTo.ContentTextureOffset		= ContentTextureOffset;
		copyTo.RenderRect				= RenderRect;
		// The target's next Render sizes its texture from this copied value.
		copyTo.RenderResolution			= RenderResolution;
		copyTo.FoldsActive				= FoldsActive;
		copyTo.FoldsContrast			= FoldsContrast;
		copyTo.FoldsSharpness			= FoldsSharpness;
		copyTo.FoldsSize				= FoldsSize;
		copyTo.Brightness				= Brightness;
		copyTo.LuminanceNoiseMiddleTone1= LuminanceNoiseMiddleTone1;
		copyTo.LuminanceNoiseContrast1	= LuminanceNoiseContrast1;
		copyTo.ContentBlendOffset		= ContentBlendOffset;
		copyTo.ContentBlendSize			= ContentBlendSize;
		copyTo.ContentBevelSize			= ContentBevelSize;
	}

	#endregion
}
