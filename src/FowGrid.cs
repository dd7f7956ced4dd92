/*
 * Holds the fog-of-war grid: a per-cell list of occluder lines, byte buffers of four bytes per
 * pixel over resolution squared pixels, and fixed target slots. ClearColors is seeded from the
 * mask texture, and MaskColors1DTempBuffer is reset from it before each pass. SetApplyMainMask
 * copies that buffer into MaskColors1D and uploads it to ComputedMask as a global shader texture.
 * IsVisible answers gameplay queries from MaskColors1D and the targets, while AddLine files
 * occluder lines into cells and records each cell index on the owning occluder.
 */
using System;
using UnityEngine;

//Specialized class to store data, computed occlusion data and game logic
[Serializable]
public class FowGrid
{
    //Line Culling
    [NonSerialized]
    public FowOccluderLines[] Lines; //This holds the Occluder lines for each cell
    public Texture2D ComputedMask;

    //Mask to store visibility data occluders/targets
    [NonSerialized]
    public byte[] MaskColors1D;
    /// <summary>
    /// Working buffer for the current pass; SetApplyMainMask copies all of it into MaskColors1D in
    /// one step, so IsVisible reads a finished pass.
    /// </summary>
    [NonSerialized]
    public byte[] MaskColors1DTempBuffer;
    [NonSerialized]
    public byte[] MaskColors1DTempNextBuffer;

    [NonSerialized]
    public byte[] ClearColors;
    [NonSerialized]
    public byte[] ClearColorsOccluded;
    /// <summary>
    /// Source of ClearColors; ResetGrid passes it back into the next constructor so it survives
    /// rebuilds.
    /// </summary>
    public Texture2D ActualMaskTexture;

    //Variables to store fow targets
    public FowTarget[] FowTargets = new FowTarget[16];

    /// <summary>
    /// Every mask buffer is resolution*resolution*4 bytes, e.g. 128 gives 65,536 bytes.
    /// </summary>
    public FowGrid(int resolution, float worldScale, Vector2 worldOffset, Texture2D maskTexture, FowTarget[] fowTargets = null)
    {
        Debug.Log("Fow rebuilding grid");
        // The line grid is sized from Grid.Resolution, not from the resolution argument, so
        // Grid.Resolution has to be set before construction.
        RebuildLinesGrid();

        //Mask
        MaskColors1D = new byte[resolution * resolution * 4];

        ClearColors = new byte[resolution * resolution * 4];
        ClearColorsOccluded = new byte[resolution * resolution * 4];
        MaskColors1DTempBuffer = new byte[resolution * resolution * 4];
        MaskColors1DTempNextBuffer = new byte[resolution * resolution * 4];

        //Initialize black color to all to obscure map
        Array.Clear(MaskColors1D, 0, MaskColors1D.Length);
        if (maskTexture != null)
        {
            ActualMaskTexture = maskTexture;
        }

        if (ActualMaskTexture != null)
        {
            var dataLoad = ActualMaskTexture.GetRawTextureData();
            // Raw data is used only when its byte count equals resolution squared times four; a
            // 64x64 RGBA32 texture (16,384 bytes) against resolution 128 (65,536) falls back to
            // zeros.
            if (dataLoad.Length == ClearColors.Length)
            {
                Buffer.BlockCopy(dataLoad, 0, ClearColors, 0, ClearColors.Length);
                Buffer.BlockCopy(dataLoad, 0, ClearColorsOccluded, 0, ClearColorsOccluded.Length);
            }
            else
            {
                Array.Clear(ClearColors, 0, ClearColors.Length);
                Array.Clear(ClearColorsOccluded, 0, ClearColorsOccluded.Length);
            }
        }
        else
        {
            Debug.Log("Fow MaskTexture is null!");
            Array.Clear(ClearColors, 0, ClearColors.Length);
            Array.Clear(ClearColorsOccluded, 0, ClearColorsOccluded.Length);
        }

        //set the first channel of each pixel to 255 (meaning occluded by default)
        for (int i = 0; i < ClearColorsOccluded.Length; i += 4)
        {
            // Stepping by four touches only byte 0 of each pixel, so ClearColorsOccluded differs
            // from ClearColors only there.
            ClearColorsOccluded[i] = 255;
        }

        // These resets have to follow the ClearColors fill, because the temp buffer is copied from
        // it; the next buffer is zeroed instead.
        ClearMaskColors1DTempBuffer();
        ClearMaskColors1DTempNextBuffer();
        ComputedMask = new Texture2D(resolution, resolution, TextureFormat.RGBA32, false, true);
        ComputedMask.wrapMode = TextureWrapMode.Clamp;

        //Copy array reference for fow targets
        if (fowTargets != null)
        {
            // Reusing the caller's array keeps already registered targets after a rebuild;
            // otherwise the grid starts with 16 empty slots.
            FowTargets = fowTargets;
        }
    }

    /// <summary>
    /// Packs each slot into a Vector4 of world x, world z, range and an occlusion flag (1 when
    /// occluded, 0 for NoOcclusion); empty slots become all zeros, and the result always has
    /// FowTargets.Length entries.
    /// </summary>
    public Vector4[] GetTargetsArray()
    {
        var targetArray = new Vector4[FowTargets.Length];
        for (int i = 0; i < FowTargets.Length; i++)
        {
            if (FowTargets[i] == null)
            {
                targetArray[i].x = 0;
                targetArray[i].y = 0;
                targetArray[i].z = 0;
                targetArray[i].w = 0;
            }
            else
            {
                targetArray[i].x = FowTargets[i].transform.position.x;
                targetArray[i].y = FowTargets[i].transform.position.z;
                targetArray[i].z = FowTargets[i].Range;
                targetArray[i].w = FowTargets[i].NoOcclusion ? 0 : 1;
            }
        }
        return targetArray;
    }

    public void UpdateTargets()
    {
        for (int i = 0; i < FowTargets.Length; i++)
        {
            if (FowTargets[i] != null)
            {
                FowTargets[i].UpdateGlobalPosition();
            }
        }
    }

    //Apply the color data to the mask texture
    public void SetApplyMainMask(bool fowActive)
    {
        // The copy runs even when fowActive is false, so IsVisible keeps seeing fresh data and
        // only the texture upload is skipped.
        Buffer.BlockCopy(MaskColors1DTempBuffer, 0, MaskColors1D, 0, MaskColors1D.Length);

        if (fowActive)
        {
            ComputedMask.LoadRawTextureData(MaskColors1D);
            ComputedMask.Apply();
            Shader.SetGlobalTexture(FowManager._FowMainMask, ComputedMask);
        }
    }

    //return the temp buffer to the original state
    public void ClearMaskColors1DTempBuffer()
    {
        Buffer.BlockCopy(ClearColors, 0, MaskColors1DTempBuffer, 0, MaskColors1DTempBuffer.Length);
    }

    //return the tempnext buffer to the original state
    public void ClearMaskColors1DTempNextBuffer()
    {
        Array.Clear(MaskColors1DTempNextBuffer, 0, MaskColors1DTempNextBuffer.Length);
    }


    /// <summary>
    /// Only cells with both coordinates in 1..Resolution-2 are accepted. The index is row-major,
    /// e.g. resolution 128 and cell (5,3) give 3*128+5 = 389. A line already in the cell is
    /// skipped; each insertion records the index on the owning occluder for RemoveLinesFromGrid.
    /// </summary>
    public void AddLine(int gridPosX, int gridPosZ, FowOccluderLine line)
    {
        if (gridPosZ < 1 || gridPosX < 1 || gridPosX >= Grid.Resolution - 1 || gridPosZ >= Grid.Resolution - 1)
        {
            return;
        }
        int index = gridPosZ * Grid.Resolution + gridPosX;
        var val = Lines[index].Lines;
        if (val == null)
        {
            val = new System.Collections.Generic.List<FowOccluderLine> { line };
            LinesCountChangedEditor = true;
            line.OccluderReference.OccupiedCellsInGrid.Add(index);
        }
        else
        {
            for (var i = 0; i < val.Count; i++)
            {
                var item = val[i];
                if (item.Equals(line))
                {
                    return;
                }
            }

            val.Add(line);
            LinesCountChangedEditor = true;
            line.OccluderReference.OccupiedCellsInGrid.Add(index);
        }
        Lines[index].Lines = val;
    }

    //Clear Occlusion Grid
    public void RebuildLinesGrid()
    {
        // Discards every registered line; occluders' OccupiedCellsInGrid lists are not cleared
        // here, which ResetGrid does before building a new grid.
        Lines = new FowOccluderLines[Grid.Resolution * Grid.Resolution];
        for (var i = 0; i < Lines.Length; i++)
        {
            Lines[i] = new FowOccluderLines();
            Lines[i].Lines = new System.Collections.Generic.List<FowOccluderLine>(1);
        }

        LinesCountChangedEditor = true;
    }

    /// <summary>
    /// Set to true by AddLine, RebuildLinesGrid and RemoveLinesFromGrid; nothing in FowGrid sets it
    /// back to false.
    /// </summary>
    public bool LinesCountChangedEditor = false;

    //Logic Check used for gameplay
    public bool IsVisible(Vector3 globalPos, bool wide = false)
    {
        //If the target has no occlusion, return always true when close
        if (FowTargets != null)
        {
            // A NoOcclusion target makes any point within its Range visible, measured in XZ
            // without the mask; e.g. target at (0,0), range 10, point (6,8): 36+64 = 100 <= 100,
            // so true.
            for (int j = 0; j < FowTargets.Length; j++)
            {
                if (FowTargets[j] != null && FowTargets[j].NoOcclusion)
                {
                    var x = globalPos.x - FowTargets[j].transform.position.x;
                    var y = globalPos.z - FowTargets[j].transform.position.z;

                    var distanceSquared = x * x + y * y;
                    if (distanceSquared <= FowTargets[j].Range * FowTargets[j].Range)
                    {
                        return true;
                    }
                }
            }
        }

        int length = MaskColors1D.Length;

        //This checks the pixel at the world position and returns visibility
        if (!wide)
        {
            int index = Grid.GetOcclusionPos(globalPos);

            if (index < 0 || index >= length)
            {
                return false;
            }

            byte c0G = MaskColors1D[index];
            byte c0A = MaskColors1D[index + 1];
            // Visible when either byte read at the index reaches 127; positions outside the mask
            // count as not visible.
            if (c0G >= 127 || c0A >= 127)
            {
                return true;
            }

        }
        else
        {//Checking the 8 neighbours too
            // Wide mode checks the 3x3 block around the cell, skipping out-of-range neighbours,
            // and succeeds on the first visible one.
            for (int j = -1; j <= 1; j++)
            {
                for (int i = -1; i <= 1; i++)
                {
                    int index = Grid.GetOcclusionPos(globalPos, i, j);
                    if (index < 0 || index >= length)
                    {
                        continue;
                    }

                    byte c0G = MaskColors1D[index];
                    byte c0A = MaskColors1D[index + 1];
                    if (c0G >= 127 || c0A >= 127)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
