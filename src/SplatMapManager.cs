/*
 * Finds which District a world position lies in by sampling a splat-map texture. The position is
 * scaled onto texture pixels, the pixel color is read, and that color is looked up in a dictionary
 * built lazily from the inspector list; unmatched colors yield District.None.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 108, 114, 628

public class SplatMapManager : MonoBehaviour {

    protected Vector2 _worldBordersX => OtherConstants.MapWorldBordersX;


    protected Vector2 _worldBordersY => OtherConstants.MapWorldBordersY;

    protected int _zoomedSize => OtherConstants.ZoomedMapSize;
    protected int _defaultSize => OtherConstants.DefaultMapSize;
    public Texture2D SplatMapTexture;
    public GameObject TestGameobject;
    public Vector3 ObjPos;
    public Color PixelColor;
    public Vector2 MapPos;
    public District District;

    public List<SplatMapColorData> SplatMapColorsData;
    private Dictionary<Color, District> _districts = new Dictionary<Color, District>();
    private bool _dictInitialized = false;
	
	private Vector2 WorldPosToMapPos(Vector3 worldPos)
	{
		// mapScale times _defaultSize equals the texture height, so both axes span 0 to height.
		// Example: borders 0 to 100 and a 1024-pixel texture put world x 25 at pixel 256; world z
		// supplies the map's y.
		var mapScale = SplatMapTexture.height / (float)_defaultSize;
		float pX = (worldPos.x - _worldBordersX.x) / (_worldBordersX.y - _worldBordersX.x);
		float pY = (worldPos.z - _worldBordersY.x) / (_worldBordersY.y - _worldBordersY.x);
		float x = _defaultSize * pX * mapScale;
		float y = _defaultSize * pY * mapScale;
		return new Vector2(x, y);
	}

	public District GetDistrictForPosition(Vector3 worldPos)
	{
        var posOnMap = WorldPosToMapPos(worldPos);
        // The int casts truncate toward zero, and GetPixel needs a readable texture.
        var col = SplatMapTexture.GetPixel((int)posOnMap.x, (int)posOnMap.y);
		var district = GetDistrictForColor(col);
		return district;
	}

    District GetDistrictForColor(Color color)
    {
        if (!_dictInitialized)
        {
            for(int i = 0; i < SplatMapColorsData.Count;i++)
            {
                SplatMapColorData scd = SplatMapColorsData[i];
                // Duplicate colors keep the first entry, and since the dictionary is built once,
                // later list edits are not seen.
                if (!_districts.ContainsKey(scd.Color))
                {
                    _districts.Add(scd.Color, scd.District);
                }
            }
            _dictInitialized = true;
        }

        // Colors must match exactly.
        if (_districts.ContainsKey(color))
        {
            return _districts[color];
        }
        else
        {
            return District.None;
        }
    }
}
