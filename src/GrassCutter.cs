/*
 * Thins grass and other detail layers in a circle around this object's position, working on the
 * runtime copy of the terrain data from MainTerrain. Two inspector checkboxes work as one-shot
 * buttons: Update polls them, and it also runs in edit mode. One of them puts the original terrain
 * data back on the Terrain. Each instance registers with GrassCuttersManager on Awake and
 * unregisters on destroy.
 */
using UnityEngine;
using Vector2Int = UnityEngine.Vector2Int;

[ExecuteInEditMode]
public class GrassCutter : MonoBehaviour
{
  [SerializeField]
  private bool _cutGrass;
  [SerializeField]
  private bool _restoreTerrain;
  public float CutRadius = 5;
  public float CutIntensity = 1;

  private void Awake()
  {
    GrassCuttersManager.Register(this);
  }

  private void OnDestroy()
  {
    GrassCuttersManager.Unregister(this);
  }

  private void Update()
  {
    // Each flag is cleared before its action runs, so ticking the box triggers the action once.
    if (_restoreTerrain)
    {
      _restoreTerrain = false;
      RestoreTerrain();
    }
    if(_cutGrass)
    {
      _cutGrass = false;
      CutSphereGrass(CutRadius, CutIntensity);
    }
  }

  void RestoreTerrain()
  {
    // Only the Terrain gets the original data back, not the TerrainCollider. Clearing the cached
    // instance makes the next TerrainDataInstance read clone fresh data.
    MainTerrain.Terrain.terrainData = MainTerrain.OriginalTerrainData;
    MainTerrain.TerrainDataInstance = null;
  }

  public void CutSphereGrass()
  {
    CutSphereGrass(CutRadius, CutIntensity);
  }

  public void CutSphereGrass(float radius, float cutIntensity)
  {
    // Reading TerrainDataInstance clones the terrain data on first use, so edits below never touch
    // the original asset.
    var terrainData = MainTerrain.TerrainDataInstance;
    var terrain = MainTerrain.Terrain;
    int x,z;
    GetDetailCoordFromPos(terrain, transform.position, out x, out z);
    int detRadius = GetDetailRadius(terrain, radius);
    int sqrRadius = detRadius*detRadius;
    for (int i = 0; i < terrainData.detailPrototypes.Length; ++i)
    {
      int[,] terrainDetails = terrainData.GetDetailLayer(0,0,terrainData.detailResolution,terrainData.detailResolution,i);
      Vector2Int vec = new Vector2Int();
      // The range x - r up to x + r - 1 is half-open, so the square is one cell short on the high
      // side.
      for (int q = x - detRadius; q < x + detRadius; ++q)
      {
        for (int w = z - detRadius; w < z + detRadius; ++w)
        {
          // Cells outside the detail map are skipped, so a cutter near the terrain edge only
          // changes the part that lies on the terrain.
          if (q >= 0 && w >= 0 && q < terrainData.detailResolution && w < terrainData.detailResolution)
          {
            vec.x = q - x;
            vec.y = w - z;
            if (vec.sqrMagnitude < sqrRadius)
            {
              // progress is the squared distance over the squared radius: 0 at the centre,
              // approaching 1 at the edge. Example: radius 10 cells, cell 5 away, density 8.
              // progress is 25/100 = 0.25, so intensity 1 gives 2 and intensity 2 gives 0.0625*8 =
              // 0.5, which truncates to 0.
              float progress = vec.sqrMagnitude/(1f*sqrRadius);
              // Detail layers are indexed [row, column], which here is [z, x].
              terrainDetails[w, q] = (int)(terrainDetails[w, q]*Mathf.Pow(progress, cutIntensity));
            }
          }
        }
      }
      // Each prototype layer is read whole and written back whole, once per prototype.
      terrainData.SetDetailLayer(0,0,i, terrainDetails);
    }
  }

  void GetDetailCoordFromPos(Terrain terrain, Vector3 pos, out int x, out int z)
  {
    // Converts world position to detail cells: take the offset from the terrain origin, divide by
    // terrain size, then multiply by detail width or height. Example: offset 500 on a 1000-wide
    // terrain with 1024 detail width gives cell 512.
    Vector3 posCopy = pos - terrain.transform.position;
    posCopy.x /= terrain.terrainData.size.x;
    posCopy.z /= terrain.terrainData.size.z;
    posCopy.x *= terrain.terrainData.detailWidth;
    posCopy.z *= terrain.terrainData.detailHeight;
    z = Mathf.RoundToInt(posCopy.z);
    x = Mathf.RoundToInt(posCopy.x);
  }

  int GetDetailRadius(Terrain terrain, float radius)
  {
    // Only size.x and detailResolution are used, so the radius assumes square terrain and detail
    // cells.
    radius /= terrain.terrainData.size.x;
    radius *= terrain.terrainData.detailResolution;
    return Mathf.RoundToInt(radius);
  }
}
