/*
 * Every frame, in the editor as well, sets the detail-object (grass) draw distance of each active
 * terrain to GrassDistance, writing only when the value differs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainDetailDistanceOverride : MonoBehaviour
{
    public float GrassDistance = 250;

    private void Update()
    {
        for (int i = 0; i < Terrain.activeTerrains.Length; i++)
        {
            if (Terrain.activeTerrains[i].detailObjectDistance != GrassDistance)
            {
                Terrain.activeTerrains[i].detailObjectDistance = GrassDistance;
            }
        }
    }
}
