/*
 * Turns a local polyline into world-space occluder segments and registers them in the fog grid's
 * cells. RecomputeOcclusion removes the previous GlobalLines from the cells listed in
 * OccupiedCellsInGrid, then BakeGlobalLines rebuilds the segments with yaw, scale and position
 * applied and XZ rounded to whole units. Each segment is added to its endpoint cells and to cells
 * whose edges it crosses, and AddLine refills OccupiedCellsInGrid along the way. During play the
 * occluder joins a load balancer after Start, and each random tick recomputes when the transform
 * moved, RecomputeRealtime is set and the game mode is Scavenge.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FowOccluder : MonoBehaviour, ILoadBalancerTickRandom
{

    /// <summary>
    /// Local points; only x and z are used, y is dropped when baking.
    /// </summary>
    public List<Vector3> Points = new List<Vector3>();
    /// <summary>
    /// Adds a closing segment from the last point back to the first when there are more than two
    /// points.
    /// </summary>
    public bool Continuous;

    public List<FowOccluderLine> GlobalLines = new List<FowOccluderLine>();
    /// <summary>
    /// Cell indices that AddLine placed this occluder's lines in; an index can repeat when several
    /// lines share a cell.
    /// </summary>
    public List<int> OccupiedCellsInGrid = new List<int>();
    private Vector3 _previousPos;
    private Quaternion _previousRot;
    private Vector3 _previousScale;

    public bool RecomputeRealtime = true;

    private void OnEnable()
    {
        // Without a manager nothing is registered, snapshotted or computed.
        if (StaticTagFinder.FowManager == null)
            return;

        // This does nothing until Start has run, so the first registration in play comes from
        // Start and later ones from re-enabling.
        AddToLoadBalancer();

        if (!StaticTagFinder.FowManager.IsInitialized)
        {
            StaticTagFinder.FowManager.RestartManager();
        }

        _previousPos = transform.position;
        _previousRot = transform.rotation;
        _previousScale = transform.lossyScale;
        RecomputeOcclusion();
    }


    bool AddedToLoadBalancer = false;
    bool _init = false;
    LoadBalancerTickType _loadBalancerRandomTickType;
    int _loadBalancerIdRandomTick;

    private void Start()
    {
        _init = true;
        AddToLoadBalancer();
    }

    private void AddToLoadBalancer()
    {
        if (!AddedToLoadBalancer && Application.isPlaying && _init)
        {
            AddLoadBalancerTickRandom();
            AddedToLoadBalancer = true;
        }
    }

    public void UpdateTickRandom()
    {
        if (RecomputeRealtime && StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge)
        {
            // lossyScale is compared, so a change of a parent's scale also triggers a recompute.
            if (_previousPos != transform.position || _previousRot != transform.rotation || _previousScale != transform.lossyScale)
            {
                _previousPos = transform.position;
                _previousRot = transform.rotation;
                _previousScale = transform.lossyScale;
                RecomputeOcclusion();
            }
        }
    }

    private void OnDestroy()
    {
        RemoveLinesFromGrid();
    }

    private void OnDisable()
    {
        RemoveLinesFromGrid();
        if (AddedToLoadBalancer)
        {
            RemoveLoadBalancerTickRandom();
            AddedToLoadBalancer = false;
        }
    }

    //Generate a set of lines that preserve global coordinates (for mapping to texture grid)
    public void BakeGlobalLines(List<Vector3> points)
    {
        var grid = StaticTagFinder.FowManager;
        GlobalLines = new List<FowOccluderLine>();
        var yRotation = GetYRotation();

        // n points give n-1 segments; fewer than two points give none.
        for (int i = 0; i < points.Count - 1; i++)
        {
            Vector2Int gP1 = new Vector2Int();
            Vector3 p1 = new Vector3(points[i].x, 0, points[i].z);
            p1.x *= transform.lossyScale.x;
            p1.y *= transform.lossyScale.y;
            p1.z *= transform.lossyScale.z;
            Vector3 resultP1 = yRotation * p1 + transform.position;
            gP1.x = Mathf.RoundToInt(resultP1.x);
            gP1.y = Mathf.RoundToInt(resultP1.z);

            Vector2Int gP2 = new Vector2Int();
            Vector3 p2 = new Vector3(points[i + 1].x, 0, points[i + 1].z);
            p2.x *= transform.lossyScale.x;
            p2.y *= transform.lossyScale.y;
            p2.z *= transform.lossyScale.z;

            Vector3 resultP2 = yRotation * p2 + transform.position;
            gP2.x = Mathf.RoundToInt(resultP2.x);
            gP2.y = Mathf.RoundToInt(resultP2.z);

            Vector2Int gridP1 = Grid.Get2DGridPos(gP1);
            Vector2Int gridP2 = Grid.Get2DGridPos(gP2);

            // Each segment keeps rounded world coordinates, their grid cells and the unrounded
            // world points.
            GlobalLines.Add(new FowOccluderLine(gP1.x, gP1.y, gP2.x, gP2.y, gridP1.x, gridP1.y, gridP2.x, gridP2.y, resultP1, resultP2, this));
        }

        // E.g. three points give segments 0-1, 1-2 and the closing 2-0; two points get no closing
        // segment.
        if (Continuous && points.Count > 2)
        {
            Vector2Int gP1 = new Vector2Int();
            Vector3 p1 = new Vector3(points[points.Count - 1].x, 0, points[points.Count - 1].z);
            p1.x *= transform.lossyScale.x;
            p1.y *= transform.lossyScale.y;
            p1.z *= transform.lossyScale.z;
            Vector3 resultP1 = yRotation * p1 + transform.position;
            gP1.x = Mathf.RoundToInt(resultP1.x);
            gP1.y = Mathf.RoundToInt(resultP1.z);

            Vector2Int gP2 = new Vector2Int();
            Vector3 p2 = new Vector3(points[0].x, 0, points[0].z);
            p2.x *= transform.lossyScale.x;
            p2.y *= transform.lossyScale.y;
            p2.z *= transform.lossyScale.z;

            Vector3 resultP2 = yRotation * p2 + transform.position;
            gP2.x = Mathf.RoundToInt(resultP2.x);
            gP2.y = Mathf.RoundToInt(resultP2.z);

            Vector2Int gridP1 = Grid.Get2DGridPos(gP1);
            Vector2Int gridP2 = Grid.Get2DGridPos(gP2);

            GlobalLines.Add(new FowOccluderLine(gP1.x, gP1.y, gP2.x, gP2.y, gridP1.x, gridP1.y, gridP2.x, gridP2.y, resultP1, resultP2, this));
        }
    }

    /// <summary>
    /// Keeps only yaw, e.g. euler (30, 90, 10) becomes (0, 90, 0), so baked lines stay in the XZ
    /// plane.
    /// </summary>
    public Quaternion GetYRotation()
    {
        var q = transform.rotation;
        Vector3 eulerAngles = q.eulerAngles;
        eulerAngles.x = 0;
        eulerAngles.z = 0;
        return Quaternion.Euler(eulerAngles);
    }

    /// <summary>
    /// Same transform as BakeGlobalLines, but returns one point per input with y set to DebugYPos
    /// and x, z rounded, for drawing.
    /// </summary>
    public Vector3[] ConvertLocal3DPointsToGlobal3D(List<Vector3> points)
    {
        Vector3[] worldLines = new Vector3[points.Count];
        var yRotation = GetYRotation();

        for (var n = 0; n < points.Count; n++)
        {
            Vector3 p1 = new Vector3(points[n].x, 0, points[n].z);
            p1.x *= transform.lossyScale.x;
            p1.y *= transform.lossyScale.y;
            p1.z *= transform.lossyScale.z;
            Vector3 resultP1 = yRotation * p1 + transform.position;
            resultP1.y = FowManager.DebugYPos;
            resultP1.x = Mathf.RoundToInt(resultP1.x);
            resultP1.z = Mathf.RoundToInt(resultP1.z);

            worldLines[n] = resultP1;
        }

        return worldLines;
    }

    /// <summary>
    /// Solves both segments parametrically: t runs along the first segment and s along the second,
    /// and both in [0,1] means a hit, endpoints included. E.g. (0,0)-(2,2) against (0,2)-(2,0):
    /// denominator -8, s = -4/-8 = 0.5, t = 0.5, so true. Parallel segments give a zero
    /// denominator, the float division yields infinity or NaN, and the range test fails.
    /// </summary>
    public bool SegmentsIntersect(Vector2 line1P1, Vector2 line1P2, Vector2 line2P1, Vector2 line2P2)
    {
        float x1 = line1P2.x - line1P1.x;
        float y1 = line1P2.y - line1P1.y;
        float x2 = line2P2.x - line2P1.x;
        float y2 = line2P2.y - line2P1.y;

        var s = (-y1 * (line1P1.x - line2P1.x) + x1 * (line1P1.y - line2P1.y)) / (-x2 * y1 + x1 * y2);
        var t = (x2 * (line1P1.y - line2P1.y) - y2 * (line1P1.x - line2P1.x)) / (-x2 * y1 + x1 * y2);

        if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test on the x and z components, ignoring y.
    /// </summary>
    public bool SegmentsIntersectXz(Vector3 line1P1, Vector3 line1P2, Vector3 line2P1, Vector3 line2P2)
    {
        float x1 = line1P2.x - line1P1.x;
        float y1 = line1P2.z - line1P1.z;
        float x2 = line2P2.x - line2P1.x;
        float y2 = line2P2.z - line2P1.z;

        var s = (-y1 * (line1P1.x - line2P1.x) + x1 * (line1P1.z - line2P1.z)) / (-x2 * y1 + x1 * y2);
        var t = (x2 * (line1P1.z - line2P1.z) - y2 * (line1P1.x - line2P1.x)) / (-x2 * y1 + x1 * y2);

        if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when there are no lines or the manager is missing or uninitialized. It removes
    /// every current GlobalLines entry from each recorded cell but leaves OccupiedCellsInGrid as
    /// is, so callers clear it.
    /// </summary>
    public void RemoveLinesFromGrid()
    {
        FowManager grid = StaticTagFinder.FowManager;
        if (GlobalLines != null && GlobalLines.Count > 0 && grid != null && grid.IsInitialized)
        {
            for (var i = 0; i < OccupiedCellsInGrid.Count; i++)
            {
                List<FowOccluderLine> val = null;
                val = grid.MainGrid.Lines[OccupiedCellsInGrid[i]].Lines;
                if (val != null)
                {
                    for (var j = 0; j < GlobalLines.Count; j++)
                    {
                        val.Remove(GlobalLines[j]);
                    }
                }
                grid.MainGrid.LinesCountChangedEditor = true;
            }
        }
    }

    //Recompute all the points and positions of the inner vector map for 2D occlusion
    public void RecomputeOcclusion()
    {

        // Order matters below: old lines are removed while GlobalLines and OccupiedCellsInGrid
        // still describe them, and the cell list is cleared only after that, before AddLine
        // refills it.
        FowManager grid = StaticTagFinder.FowManager;
        if (grid == null)
            return;

        //Clear existing lines from grid
        RemoveLinesFromGrid();

        //Generate the global lines using the point array
        BakeGlobalLines(Points);

        //clear the occupied cells
        OccupiedCellsInGrid.Clear();

        if (Points != null)
        {
            for (var i = 0; i < GlobalLines.Count; i++)
            {
                int minX, maxX;
                var p1x = GlobalLines[i].P1Gridx;
                var p1z = GlobalLines[i].P1Gridz;
                var p2x = GlobalLines[i].P2Gridx;
                var p2z = GlobalLines[i].P2Gridz;


                // The loops below scan the bounding box of the two endpoint cells.
                if (p1x > p2x)
                {
                    minX = p2x;
                    maxX = p1x;
                }
                else
                {
                    minX = p1x;
                    maxX = p2x;
                }

                int minZ, maxZ;
                if (p1z > p2z)
                {
                    minZ = p2z;
                    maxZ = p1z;
                }
                else
                {
                    minZ = p1z;
                    maxZ = p2z;
                }

                //Assign the points to the grid start and ends
                grid.MainGrid.AddLine(p1x, p1z, GlobalLines[i]);
                // Endpoint cells get the line even when no cell edge is crossed; AddLine still
                // drops border cells.
                grid.MainGrid.AddLine(p2x, p2z, GlobalLines[i]);

                // E.g. endpoints in cells (2,5) and (4,3) scan x 2..4 and z 3..5, nine cells.
                for (int ay = minZ; ay <= maxZ; ay++)
                {
                    for (int ax = minX; ax <= maxX; ax++)
                    {
                        //global cell coords
                        Vector3 tl = Grid.GetGlobalPos(ax, ay);
                        Vector3 bl = tl;
                        tl.y = FowManager.DebugYPos;
                        bl.y = FowManager.DebugYPos;
                        // tl is the cell position from Grid.GetGlobalPos and bl lies one cell size
                        // further in x, giving the cell edge parallel to x.
                        bl.x += Grid.ChunkGlobalSize;

                        //This check needs to happen for all grid cells, based on global pos coordinates and line-wide coords
                        bool rightLine = SegmentsIntersectXz(new Vector3(GlobalLines[i].P1x, 0, GlobalLines[i].P1z), new Vector3(GlobalLines[i].P2x, 0, GlobalLines[i].P2z), tl, bl);
                        if (rightLine)
                        {
                            // Crossing that edge puts the line in this cell and in the cell at
                            // ay-1.
                            grid.MainGrid.AddLine(ax, ay, GlobalLines[i]);
                            grid.MainGrid.AddLine(ax, ay - 1, GlobalLines[i]);
                        }

                        // Moving tl one cell size in x and z makes the tested edge, from bl, run
                        // parallel to z at x plus one cell size.
                        tl.x += Grid.ChunkGlobalSize;
                        tl.z += Grid.ChunkGlobalSize;
                        bool topChunkLine = SegmentsIntersectXz(new Vector3(GlobalLines[i].P1x, 0, GlobalLines[i].P1z), new Vector3(GlobalLines[i].P2x, 0, GlobalLines[i].P2z), tl, bl);
                        if (topChunkLine)
                        {
                            // Crossing it puts the line in this cell and the next one in x.
                            grid.MainGrid.AddLine(ax, ay, GlobalLines[i]);
                            grid.MainGrid.AddLine(ax + 1, ay, GlobalLines[i]);
                        }
                    }
                }
            }
        }
    }

    public void RemoveLoadBalancerTickRandom()
    {
        if (SiegeEditorMainController.IsEditorWithSceneCheck)
        {
            return;
        }

        LoadBalancer.SafeUnregister(ref _loadBalancerIdRandomTick, _loadBalancerRandomTickType, this);
    }

    public void AddLoadBalancerTickRandom()
    {
        if (SiegeEditorMainController.IsEditorWithSceneCheck)
        {
            return;
        }

        // The chosen tick type is kept so unregistering uses the same one.
        _loadBalancerRandomTickType = StaticTagFinder.LoadBalancer.GetRandomTickType();
        _loadBalancerIdRandomTick = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, _loadBalancerRandomTickType);

    }

    void OnDrawGizmosSelected()
    {
        // Shares this occluder's height as the static DebugYPos used by the grid gizmos and
        // ConvertLocal3DPointsToGlobal3D.
        FowManager.DebugYPos = transform.position.y;
    }
}
