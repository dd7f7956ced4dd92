/*
 * Lazily finds and caches the Terrain tagged "MainTerrain", its original data loaded from
 * Resources, and a runtime clone of that data. The first TerrainDataInstance read clones the
 * terrain's current data and assigns the clone to both the Terrain and its TerrainCollider. After
 * that, edits change the copy and not the asset.
 */
using System;
using UnityEngine;

public class MainTerrain
{
  public static TerrainData OriginalTerrainData
  {
    get
    {
      if(_originalTerrainData == null)
      {
        // Loads a Terrain from Resources by name and keeps only its terrainData.
        _originalTerrainData = Resources.Load<Terrain>("Terrain_Main").terrainData;

      }
      return _originalTerrainData;
    }
  }

  public static TerrainData TerrainDataInstance
  {
    get
    {
      if(_terrainDataInstance == null)
      {
        var o = GameObject.FindGameObjectWithTag("MainTerrain");
        var terrain = o.GetComponent<Terrain>();
        // The clone is taken from whatever data the terrain holds right now, not from
        // OriginalTerrainData.
        _terrainDataInstance = UnityEngine.Object.Instantiate(terrain.terrainData);
        terrain.terrainData = _terrainDataInstance;
        o.GetComponent<TerrainCollider>().terrainData = _terrainDataInstance;
      }
      return _terrainDataInstance;
    }
    // The setter only replaces the cache; setting null makes the next read clone again.
    set { _terrainDataInstance = value; }
  }

  public static Terrain Terrain
  {
    get
    {
      if (_terrain == null)
      {
        var o = GameObject.FindGameObjectWithTag("MainTerrain");
        _terrain = o.GetComponent<Terrain>();
      }

      return _terrain;
    }
  }

  public static TerrainData _originalTerrainData = null;

  public static TerrainData _terrainDataInstance;
  public static Terrain _terrain;
}
