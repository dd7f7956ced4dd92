/*
 * Converts between world positions and cells of a Resolution × Resolution grid, and gives byte
 * indexes into buffers that store four bytes per cell in row-major order. World x and z are
 * shifted by WorldOffset and then scaled by WorldScale·Resolution. With the shown values, one cell
 * spans 1500/256 ≈ 5.86 world units and the grid covers −1000 to 500 on both axes. The inverse
 * methods scale back and subtract the offset.
 */
using UnityEngine;

public static class Grid
{
    //number of grids in a row
    public static int Resolution = 256;
    
    // world map global translate scale
    public static float WorldScale = 0.00066666670f;

    public static float ChunkGlobalSize = 11.718750f;

    //offset added to world positions before they are scaled to the grid
    public static Vector2 WorldOffset = new Vector2(1000, 1000);

    /// <summary>
    /// Byte length of a full buffer, 262144 for 256 cells per row. It is computed once from
    /// Resolution when the class initializes, so later changes to Resolution do not update it.
    /// </summary>
    public static int MaxCellId = Resolution * Resolution * 4;
    
    /// <summary>
    /// Truncates toward zero, so world 0 gives cell 170 (1000·256/1500 = 170.67). Positions up to
    /// one cell below the low edge also give 0 rather than a negative cell, and there is no clamp
    /// at the upper end.
    /// </summary>
    public static Vector2Int Get2DGridPos(Vector3 globalPos)
    {
        globalPos.x += WorldOffset.x;
        globalPos.z += WorldOffset.y;

        globalPos.x *= WorldScale * Resolution;
        globalPos.z *= WorldScale * Resolution;
        
        return new Vector2Int((int)globalPos.x, (int)globalPos.z);
    }
    
    /// <summary>
    /// Row-major number z·Resolution + x of the same cell.
    /// </summary>
    public static int Get1DGridPos(Vector3 globalPos)
    {
        globalPos.x += WorldOffset.x;
        globalPos.z += WorldOffset.y;

        globalPos.x *= WorldScale * Resolution;
        globalPos.z *= WorldScale * Resolution;
        
        return (int)globalPos.z * Resolution + (int)globalPos.x;
    }
    
    /// <summary>
    /// Index of the cell's first byte; xOffset and zOffset are added in cells before truncating.
    /// </summary>
    public static int GetOcclusionPos(Vector3 globalPos, int xOffset, int zOffset)
    {
        globalPos.x += WorldOffset.x;
        globalPos.z += WorldOffset.y;

        globalPos.x *= WorldScale * Resolution;
        globalPos.z *= WorldScale * Resolution;
        
        return ((int)(globalPos.z + zOffset)) * Resolution * 4  + ((int)(globalPos.x + xOffset)) * 4;
    }
    
    public static int GetOcclusionPos(Vector3 globalPos)
    {
        globalPos.x += WorldOffset.x;
        globalPos.z += WorldOffset.y;

        globalPos.x *= WorldScale * Resolution;
        globalPos.z *= WorldScale * Resolution;
        
        return ((int)(globalPos.z)) * Resolution * 4  + ((int)(globalPos.x)) * 4;
    }
    
    public static int GetOcclusionPos(Vector2Int grid2DPos)
    {
        return grid2DPos.y * Resolution * 4 + grid2DPos.x * 4;
    }
    
    /// <summary>
    /// Treats the vector's x and y as world x and z.
    /// </summary>
    public static Vector2Int Get2DGridPos(Vector2Int globalPos)
    {
        Vector2 pos = new Vector2(globalPos.x, globalPos.y);
        
        pos.x += WorldOffset.x;
        pos.y += WorldOffset.y;

        pos.x *= WorldScale * Resolution;
        pos.y *= WorldScale * Resolution;
        
        return new Vector2Int((int)pos.x, (int)pos.y);
    }
    
    /// <summary>
    /// Inverse of Get2DGridPos, plus half of ChunkGlobalSize on each axis; cell 170 gives
    /// 170·1500/256 − 1000 + 5.86 ≈ 1.95.
    /// </summary>
    public static Vector3 GetGlobalPosCenter(Vector2Int gridPos)
    {
        Vector3 pos = new Vector3();
        
        pos.x = gridPos.x * 1f / (Resolution * 1f);
        pos.z = gridPos.y * 1f / (Resolution * 1f);
        
        pos.x /= WorldScale;
        pos.z /= WorldScale;
        
        pos.x -= (WorldOffset.x - ChunkGlobalSize * 0.5f);
        pos.z -= (WorldOffset.y - ChunkGlobalSize * 0.5f);

        return pos;
    }
    
    /// <summary>
    /// Lower edge of the cell, without any half-size shift: cell 170 gives −3.91 on that axis.
    /// </summary>
    public static Vector3 GetGlobalPos(Vector2Int gridPos)
    {
        Vector3 pos = new Vector3();
        
        pos.x = gridPos.x * 1f / (Resolution * 1f);
        pos.z = gridPos.y * 1f / (Resolution * 1f);
        
        pos.x /= WorldScale;
        pos.z /= WorldScale;

        pos.x -= (WorldOffset.x);
        pos.z -= (WorldOffset.y);

        return pos;
    }

    public static Vector3 GetGlobalPos(int x, int z)
    {
        Vector3 pos = new Vector3();

        pos.x = x * 1f / (Resolution * 1f);
        pos.z = z * 1f / (Resolution * 1f);

        pos.x /= WorldScale;
        pos.z /= WorldScale;

        pos.x -= (WorldOffset.x);
        pos.z -= (WorldOffset.y);

        return pos;
    }

    /// <summary>
    /// Same result as GetGlobalPosCenter, truncated to integers.
    /// </summary>
    public static Vector2Int GetGlobalPos2D(Vector2Int gridPos)
    {
        var pos = new Vector2();
        
        pos.x = gridPos.x * 1f / (Resolution * 1f);
        pos.y = gridPos.y * 1f / (Resolution * 1f);
        
        pos.x /= WorldScale;
        pos.y /= WorldScale;
        
        pos.x -= (WorldOffset.x - ChunkGlobalSize * 0.5f);
        pos.y -= (WorldOffset.y - ChunkGlobalSize * 0.5f);

        return new Vector2Int((int)pos.x, (int)pos.y);
    }
    
    public static Vector3 GetDebugGlobalPos(Vector2Int gridPos)
    {
        Vector3 pos = new Vector3();
        
        pos.x = gridPos.x * 1f / (Resolution * 1f);
        pos.z = gridPos.y * 1f / (Resolution * 1f);
        
        pos.x /= WorldScale;
        pos.z /= WorldScale;
        
        pos.x -= (WorldOffset.x - ChunkGlobalSize * 0.5f);
        pos.z -= (WorldOffset.y - ChunkGlobalSize * 0.5f);

        pos.y = FowManager.DebugYPos;

        return pos;
    }

    /// <summary>
    /// Converts a world distance to cells: 200 gives 200·256/1500 ≈ 34.13.
    /// </summary>
    public static float GlobalRangeToGridRange(float global)
    {
        return global * WorldScale * Resolution;
    }
}
