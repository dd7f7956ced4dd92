/*
 * Holds inspector-set inputs for a map rendering test: settings assets, a source texture, a
 * RawImage, per-layer object lists, corner transforms and a RenderMap. It declares no methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class RenderMapTest : MonoBehaviour
{
	public string MapNameToSave;
	public Texture2D Texture;
	public ParchmentGeneratorSettings ParchmentGeneratorSettings;
	public RenderMapSettings RenderMapSettings;
	public RawImage RawImageTest;
	/// <summary>
	/// Initialized to empty lists, so reading them is safe before anything is assigned.
	/// </summary>
	public List<GameObject> BuildingsToRender = new List<GameObject>();
	public List<GameObject> RocksToRender = new List<GameObject>();
	public List<GameObject> PassageObjectsToRender = new List<GameObject>();
	public List<GameObject> HeightmapPassageObjectsToRender = new List<GameObject>();

    public Transform CornerDownLeftTransform;
    public Transform CornerUpRightTransform;

	public bool InspectorTextureAlpha = true;
	public bool ForceRefresh = true;
	public ColorMask RenderTextureDebugMode = ColorMask.RGBA;

	public int TestResolution = 2048;

    public RenderMap RenderMap;
}
