/*
 * Casts shadows for one viewer into the FowManager's MainGrid and merges the unshadowed cells into
 * its visibility buffer. UpdateFow clears the shadow buffer and builds a clamped square around
 * GlobalPosition with SetSidePoints. It then visits grid cells from the viewer's cell outward,
 * ring by ring. CheckGridForLines turns each new occluder line found there into a polygon that
 * reaches from the wall to the square's edge, offsets it and rasterizes it as 255 into the first
 * byte of every covered cell. BlendResult then raises each in-range cell to 255 minus its shadow
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug= UnityEngine.Debug;

/// <summary>
/// ExecuteInEditMode makes Unity call OnEnable, OnDisable and OnDestroy in the editor too, so
/// targets register with the FowManager outside play mode as well.
/// </summary>
[ExecuteInEditMode]
public class FowTarget : MonoBehaviour
{
    /// <summary>
    /// World-unit sight radius. Example: 200 gives a square half-size of 200 + 11.72 = 211.72, 17
    /// rings of cells in UpdateFow, and a blend radius of 200·256/1500 ≈ 34.13 cells.
    /// </summary>
    public float Range = 200;
    /// <summary>
    /// Corners of the clamped view square in the order (+x,+z), (+x,−z), (−x,−z), (−x,+z). Side k
    /// runs from corner k to corner k+1, so sides 0 to 3 are the +x, −z, −x and +z edges. The fifth
    /// entry repeats corner 0 so that side 3 can read index 4.
    /// </summary>
    private Vector3[] _sidePoints = new Vector3[5];
    /// <summary>
    /// Grid cells of the four corners; BlendResult reads corner 2 as its lower bound and corner 0
    /// as its upper bound.
    /// </summary>
    private Vector2Int[] _sidePointsGrid = new Vector2Int[4];

    /// <summary>
    /// Lines already shadowed during the current UpdateFow, so a line listed in more than one cell
    /// is rasterized only once; cleared at the start of each update.
    /// </summary>
    private HashSet<FowOccluderLine> _checkedLines = new HashSet<FowOccluderLine>();

    /// <summary>
    /// When set, UpdateFow returns before clearing or blending, so this viewer writes nothing to
    /// either buffer.
    /// </summary>
    public bool NoOcclusion;

    /// <summary>
    /// World units by which every polygon vertex is pushed away from the viewer before rasterizing;
    /// zero or less turns the push off.
    /// </summary>
    public float RadiusOffset = 10;

    /// <summary>
    /// Vertex list of the polygon being built; a new list replaces it for each line.
    /// </summary>
    private List<Vector3> _polygonPoints;
    
    [NonSerialized]
    public DebugGizmos Gizmos;
    
    /// <summary>
    /// Cached world position from which all geometry in UpdateFow is measured.
    /// </summary>
    public Vector3 GlobalPosition;

    private Stopwatch _watch;
    
    /// <summary>
    /// UpdateFow only reads GlobalPosition and never refreshes it, so this must run first for the
    /// viewer's current transform position to be used.
    /// </summary>
    public void UpdateGlobalPosition()
    {
        GlobalPosition = transform.position;
    }

    /// <summary>
    /// Intersects, in the x-z plane, the ray that starts at r0 and passes through r1 (unbounded
    /// beyond r1) with the segment a–b. Solving r0 + t·(r1−r0) = a + s·(b−a) with 2D cross products
    /// gives s and t; a hit needs s in [0,1] and t ≥ 0. For parallel lines the shared denominator
    /// is zero, so s becomes infinite or NaN, the test fails and the method returns false. The
    /// result's y is always 0.
    /// </summary>
    public bool RaySegmentIntersectionXz(Vector3 r0, Vector3 r1, Vector3 a, Vector3 b, out Vector3 intersection)
    {
        intersection = new Vector3();

        var rUnityDirection = r1 - r0;
        var segDir = b - a;

        // Example in (x,z): r0 = (0,0), r1 = (1,0), a = (2,−1), b = (2,1) gives denominator 2, s =
        // 0.5 and t = 2, so the hit is (2,0).
        var s = (-rUnityDirection.z * (r0.x - a.x) + rUnityDirection.x * (r0.z - a.z)) /
                (-segDir.x * rUnityDirection.z + rUnityDirection.x * segDir.z);
        var t = (segDir.x * (r0.z - a.z) - segDir.z * (r0.x - a.x)) /
                (-segDir.x * rUnityDirection.z + rUnityDirection.x * segDir.z);
        
        if (s >= 0 && s <= 1 && t >= 0)
        {
            intersection.x = r0.x + t * (rUnityDirection.x);
            intersection.z = r0.z + t * (rUnityDirection.z);
            
            return true;    
        }
        
        return false;
    }
    
    /*returns side index*/
    private int SideCollided(Vector3 rayStartPoint, Vector3 rayDirectionPoint, out Vector3 intersectionPoint)
    {
        // Tests the sides in order 0 to 3 and returns the first hit rather than the nearest, or −1
        // if there is none. A ray starting inside the square leaves through a single side, and a
        // ray through a corner reports the side tested first.
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[0], _sidePoints[1], out intersectionPoint))
        {
            return 0;            
        }
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[1], _sidePoints[2], out intersectionPoint))
        {
            return 1;            
        } 
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[2], _sidePoints[3], out intersectionPoint))
        {
            return 2;            
        }
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[3], _sidePoints[0], out intersectionPoint))
        {
            return 3;
        }
            
        return -1;
    }

    /// <summary>
    /// Collects every side the ray crosses and returns the one whose hit is closest to the ray
    /// start in x-z, with that hit in closestIntersect. It returns −1 and a zero vector when
    /// nothing is hit. A ray starting outside the square can cross two sides, so test order alone
    /// cannot pick the right one here, unlike in SideCollided.
    /// </summary>
    private int SideCollidedClosest(Vector3 rayStartPoint, Vector3 rayDirectionPoint, out Vector3 closestIntersect)
    {
        closestIntersect = new Vector3();
        
        var allIntersectPoints = new List<Vector3>(4);
        var allIntersectIndex = new List<int>(4);
        
        int collidedSide = -1;
        
        Vector3 inter1;
        
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[0], _sidePoints[1], out inter1))
        {
            allIntersectPoints.Add(inter1);
            allIntersectIndex.Add( 0);            
        }
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[1], _sidePoints[2], out inter1))
        {
            allIntersectPoints.Add(inter1);
            allIntersectIndex.Add( 1);            
        } 
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[2], _sidePoints[3], out inter1))
        {
            allIntersectPoints.Add(inter1);
            allIntersectIndex.Add( 2);            
        }
        if (RaySegmentIntersectionXz(rayStartPoint, rayDirectionPoint, _sidePoints[3], _sidePoints[0], out inter1))
        {
            allIntersectPoints.Add(inter1);
            allIntersectIndex.Add( 3);
        }

        // Squared distances compare the same way as real ones, and the strict < keeps the
        // earlier-tested side when two hits are equally far away, as at a corner.
        float minDist = Single.MaxValue;
        for (var i = 0; i < allIntersectPoints.Count; i++)
        {
            var p = allIntersectPoints[i];
            float dist = (rayStartPoint.x - p.x) * (rayStartPoint.x - p.x) + (rayStartPoint.z - p.z) * (rayStartPoint.z - p.z);

            if (dist < minDist)
            {
                closestIntersect = p;
                minDist = dist;
                collidedSide = allIntersectIndex[i];
            }
        }
        
        
        return collidedSide;
    }

    /// <summary>
    /// Twice the signed area of triangle a, b, p in x-z. It is positive on one side of the directed
    /// line a→b, negative on the other and zero on the line. Example: a = (0,0), b = (1,0), p =
    /// (0,1) gives 1·1 − 0·0 = 1.
    /// </summary>
    private float Side(Vector3 p, Vector3 a, Vector3 b)
    {
        float value = (b.x - a.x) * (p.z - a.z) - (p.x - a.x) * (b.z - a.z);
        
        return value;
    }

    private void SetFirstFourPoints(Vector3 intersectPoint1, Vector3 intersectPoint2, FowOccluderLine line, ref List<Vector3> points)
    {
        points.Add(intersectPoint1);
        points.Add(line.P1Precise);
        points.Add(line.P2Precise);
        points.Add(intersectPoint2);
    }

    private void SetFirstFourPointsReverse(Vector3 intersectPoint1, Vector3 intersectPoint2, FowOccluderLine line, ref List<Vector3> points)
    {
        points.Add(intersectPoint2);
        points.Add(line.P2Precise);
        points.Add(line.P1Precise);
        points.Add(intersectPoint1);
    }
    
    /// <summary>
    /// True when the point lies strictly outside the square, using corner 0 as the maximum and
    /// corner 2 as the minimum; points on an edge count as inside.
    /// </summary>
    private bool OutOfBounds(Vector3 point)
    {
        if (   point.z > _sidePoints[0].z 
            || point.z < _sidePoints[2].z
            || point.x > _sidePoints[0].x 
            || point.x < _sidePoints[2].x)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shadows every not-yet-processed occluder line stored in one grid cell. Returns false for
    /// cells outside the Resolution×Resolution grid or with no lines, and true otherwise, even when
    /// all of its lines were already processed. Each line becomes one polygon made of the wall, the
    /// points where its shadow meets the square and any square corners between them. That polygon
    /// is then offset and rasterized.
    /// </summary>
    private bool CheckGridForLines(int gridPosX, int gridPosZ)
    {
        if (gridPosX < 0 || gridPosZ < 0 || gridPosX >= Grid.Resolution || gridPosZ >= Grid.Resolution)
        {
            return false;
        }
        
        // Cells are stored row-major: cell (x, z) is at z·Resolution + x, so (3, 2) is at 2·256 +
        // 3 = 515.
        List<FowOccluderLine> curGrid = StaticTagFinder.FowManager.MainGrid.Lines[gridPosZ * Grid.Resolution + gridPosX].Lines;
        
        if (curGrid == null || curGrid.Count <= 0)
        {
            return false;
        }
        
        for (int j = 0; j < curGrid.Count; j++)
        {
            FowOccluderLine line = curGrid[j];

            if (_checkedLines.Contains(line))
            {
                continue;
            }
            
            _checkedLines.Add(line);
            
            Vector3 intersect1, intersect2;

            // The vertex order below is mirrored when the viewer is on the negative side of the
            // line. RasterizePolygon needs this because it fills only rows where its ascending
            // edges lie to the right of its descending ones.
            bool reverse = Side(GlobalPosition, line.P1Precise, line.P2Precise) < 0;

            int sideIntersect1 = -1;
            int sideIntersect2 = -1;

            // An endpoint outside the square is replaced by where the wall itself crosses the
            // square, starting from the inner endpoint, or from the endpoint itself when both lie
            // outside; an endpoint inside casts a ray from the viewer through it to the square edge.
            bool p1OutOfBounds = OutOfBounds(line.P1Precise);
            bool p2OutOfBounds = OutOfBounds(line.P2Precise);
            
            if (p1OutOfBounds)
            {
                sideIntersect1 = p2OutOfBounds
                    ? SideCollidedClosest(line.P1Precise, line.P2Precise, out intersect1)
                    : SideCollidedClosest(line.P2Precise, line.P1Precise, out intersect1);
            }
            else
            {
                sideIntersect1 = SideCollided(GlobalPosition, line.P1Precise, out intersect1);
            }
            
            if (p2OutOfBounds)
            {
                sideIntersect2 = p1OutOfBounds
                    ? SideCollidedClosest(line.P2Precise, line.P1Precise, out intersect2)
                    : SideCollidedClosest(line.P1Precise, line.P2Precise, out intersect2);
            }
            else
            {
                sideIntersect2 = SideCollided(GlobalPosition, line.P2Precise, out intersect2);
            }

            // Holds up to six points: two shadow hits, two wall endpoints and two corners.
            _polygonPoints = new List<Vector3>(6);

            // An endpoint inside the square contributes itself and its shadow hit, while one
            // outside contributes only the hit. The reverse order is hit1, P1, P2, hit2; the other
            // order is hit2, P2, P1, hit1.
            if (reverse)
            {
                if (p1OutOfBounds)
                {
                    _polygonPoints.Add(intersect1);
                }
                else
                {            
                    _polygonPoints.Add(intersect1);
                    _polygonPoints.Add(line.P1Precise);
                }

                
                if (p2OutOfBounds)
                {
                    _polygonPoints.Add(intersect2);
                }
                else
                {
                    _polygonPoints.Add(line.P2Precise);
                    _polygonPoints.Add(intersect2);
                }                
            }
            else
            {
                if (p2OutOfBounds)
                {
                    _polygonPoints.Add(intersect2);
                }
                else
                {            
                    _polygonPoints.Add(intersect2);
                    _polygonPoints.Add(line.P2Precise);
                }
                
                
                if (p1OutOfBounds)
                {
                    _polygonPoints.Add(intersect1);
                }
                else
                {
                    _polygonPoints.Add(line.P1Precise);
                    _polygonPoints.Add(intersect1);
                }                               
            }
            
            // When both hits lie on the same side, the polygon closes directly along that edge and
            // no corner is added.
            if (sideIntersect1 != sideIntersect2)
            {
                // rays hit opposite sides, so the shadow covers two corners
                if (sideIntersect1 - sideIntersect2 == 2 || sideIntersect1 - sideIntersect2 == -2)
                {
                    // Side k+1 is 4 when k is 3, which is why _sidePoints has a repeated fifth
                    // entry. Example without reverse, with side1 = 0 and side2 = 2: corners 0 and
                    // 3 are added, which are the two +z corners.
                    if (reverse)
                    {
                        _polygonPoints.Add(_sidePoints[sideIntersect2]);
                        _polygonPoints.Add(_sidePoints[sideIntersect1 + 1]);
                    }
                    else
                    {
                        _polygonPoints.Add(_sidePoints[sideIntersect1]);
                        _polygonPoints.Add(_sidePoints[sideIntersect2 + 1]);
                    }
                }
                // if lines cover some border part of the map
                else
                {
                    // Adjacent sides share one corner: side k ends at corner k+1, where side k+1
                    // begins. Example: side1 = 0, side2 = 1 adds corner 1 at (+x,−z); side1 = 1,
                    // side2 = 0 takes the else branch and also adds corner 1. Side1 = 3, side2 = 0
                    // wraps to corner 0.
                    if (sideIntersect2 == (sideIntersect1 + 1) % 4)
                    {
                        _polygonPoints.Add(_sidePoints[(sideIntersect1 + 1) % 4]);
                    }
                    else
                    {
                        _polygonPoints.Add(_sidePoints[sideIntersect1]);
                    }   
                }
            }

            // The offset comes before rasterizing, so the shifted vertices are the ones that get
            // filled.
            OffsetPolygonPoints(_polygonPoints);
            
            RasterizePolygon(_polygonPoints);
        }

        return true;
    }

    /// <summary>
    /// Wraps the last vertex back to 0 so that the edge loop closes the polygon.
    /// </summary>
    private int GetNextIndex(int currentIndex, int arraySize)
    {
        if (currentIndex + 1 >= arraySize)
        {
            return 0;
        }

        return currentIndex + 1;
    }
    
    /// <summary>
    /// Scan-converts a polygon into the shadow buffer. Vertices become grid cells, and the walk
    /// starts at the topmost vertex (the first one found with the largest z). Each edge is walked
    /// one row at a time: edges going down store their x per row in leftBuffer, edges going up
    /// store it in rightBuffer, and every edge cell gets 255 in the first of its four bytes.
    /// ConnectBuffers then fills each row between the two. Indexes are not range-checked, so every
    /// vertex must map inside the grid.
    /// </summary>
    private void RasterizePolygon(List<Vector3> points)
    {
        int index;
        // Bytes per grid row, at four per cell.
        int cellIdByteCount = 4 * Grid.Resolution;

        int pointsCount = points.Count;
        //x in grid
        int[] xGrid = new int[pointsCount];
        //z in grid
        int[] zGrid = new int[pointsCount];
        
        for (var i = 0; i < pointsCount; i++)
        {
            Vector2Int temp = Grid.Get2DGridPos(points[i]);

            xGrid[i] = temp.x;
            zGrid[i] = temp.y;
        }

        int smallestZ = zGrid[0];
        int largestZ = zGrid[0];

        int smallestZIndex = 0;
        int largestZIndex = 0;
        
        for (int i = 1; i < pointsCount; i++)
        {
            if (zGrid[i] < smallestZ)
            {
                smallestZ = zGrid[i];
                smallestZIndex = i;
            }

            if (zGrid[i] > largestZ)
            {
                largestZ = zGrid[i];
                largestZIndex = i;
            }
        }

        // Number of rows the polygon spans, with the top row at buffer index 0; grid row z maps to
        // index largestZ − z.
        int bufferSize = Mathf.Max((largestZ - smallestZ), 0) + 1;
        
        int[] leftBuffer = new int[bufferSize];
        int[] rightBuffer = new int[bufferSize];

        int activeIndex = largestZIndex;
        int bufferStartPos = bufferSize - 1;
        int largestZPos = zGrid[largestZIndex];

        for (var i = 0; i < pointsCount; i++)
        {
            int nextIndex = GetNextIndex(activeIndex, pointsCount);

            int z = zGrid[activeIndex];
            int z1 = zGrid[nextIndex];

            int x = xGrid[activeIndex];
            int x1 = xGrid[nextIndex];

            int dx = x - x1;
            
            int gridDeltaZ = z1 - z;
            // This is infinite when the edge is horizontal; only the horizontal branch sees that
            // case, and it does not use the value.
            float invDeltaZ = 1f / gridDeltaZ;

            int deltaZ = z - z1;
            
            //straight up moving direction
            if (deltaZ > 0)
            {
                int curZ = z;
                int curX = x;

                leftBuffer[largestZPos - curZ] = curX;

                int prevX = curX;
                
                index = curZ * cellIdByteCount + curX * 4;
                
                StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                
                for (curZ = z - 1; curZ >= z1; curZ--)
                {
                    // The x for each row is x + round(dx·(z − row)/(z1 − z)), which reaches x1 at
                    // row z1. Example: edge (10,20)→(4,17) gives x 8, 6 and 4 for rows 19, 18 and
                    // 17.
                    curX = Mathf.RoundToInt(dx * ((z - curZ) * invDeltaZ));
                    curX += x;
                    
                    leftBuffer[largestZPos - curZ] = curX;
                    
                    int deltaLeft = prevX - curX;
                    
                    //fix holes in the lines
                    if (deltaLeft > 1)
                    {

                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        
                        float invDeltaX = 1f * deltaLeft;
                        
                        // When x jumps by more than one cell between rows, the skipped cells are
                        // marked too. Each goes to the previous row (curZ + 1) once it is more
                        // than halfway from curX to prevX. Example: prevX 10, curX 6: cells 7 and
                        // 8 (d 0.25 and 0.5) stay in curZ, and cell 9 (d 0.75) goes to curZ + 1.
                        for (var i1 = curX + 1; i1 < prevX; i1++)
                        {
                            float d = 1f * (i1 - curX) / invDeltaX;
                            
                            int finalZ = d > 0.5f ? curZ + 1 : curZ;
                            
                            index = finalZ * cellIdByteCount + i1 * 4;
                            StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        }
                    }
                    else if (deltaLeft < -1)
                    {

                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        
                        float invDeltaX = 1f * -deltaLeft;
                        
                        for (var i1 = prevX + 1; i1 < curX; i1++)
                        {
                            float d = 1f * (i1 - prevX) / invDeltaX;
                            
                            // Mirror case where x moved right: cells nearer prevX (d < 0.5) go to
                            // the previous row.
                            int finalZ = d < 0.5f ? curZ + 1 : curZ;
                            
                            index = finalZ * cellIdByteCount + i1 * 4;
                            StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        }
                    }
                    else
                    {
                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                    }

                    prevX = curX;
                }
            }
            //back direction
            else if (deltaZ < 0)
            {
                // An upward edge is walked from its top end z1 down to z, so rows are visited
                // top-down as on the other side, and its x values go to rightBuffer.
                int curZ = z1;
                int curX = Mathf.RoundToInt(dx * ((z - curZ) * invDeltaZ));
                curX += x;

                rightBuffer[largestZPos - curZ] = curX;

                int prevX = curX;
                index = curZ * cellIdByteCount + curX * 4;
                
                StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;                

                for (curZ = z1 - 1; curZ >= z; curZ--)
                {
                    curX = Mathf.RoundToInt(dx * ((z - curZ) * invDeltaZ));
                    curX += x;

                    rightBuffer[largestZPos - curZ] = curX;
                    
                    int deltaRight = prevX - curX;

                    if (deltaRight > 1)
                    {

                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;

                        float invDeltaX = 1f * deltaRight;
                        
                        for (var i1 = curX + 1; i1 < prevX; i1++)
                        {
                            float d = 1f * (i1 - curX) / invDeltaX;

                            int finalZ = d > 0.5f ? curZ + 1 : curZ;
                            
                            index = finalZ * cellIdByteCount + i1 * 4;
                            StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        }
                    }
                    else if (deltaRight < -1)
                    {

                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        
                        float invDeltaX = 1f * -deltaRight;

                        for (var i1 = prevX + 1; i1 < curX; i1++)
                        {
                            float d = 1f * (i1 - prevX) / invDeltaX;

                            int finalZ = d < 0.5f ? curZ + 1 : curZ;
                            
                            index = finalZ * cellIdByteCount + i1 * 4;
                            StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                        }
                    }
                    else
                    {
                        index = curZ * cellIdByteCount + curX * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                    }

                    prevX = curX;
                }
            }
            //horizontal
            else
            {
                // A same-row edge writes no buffer entry. It marks both end cells, plus the cells
                // between them when x lies more than one cell to the right of x1.
                if (dx > 1)
                {
                    for (var i1 = x1 + 1; i1 < x; i1++)
                    {
                        index = z * cellIdByteCount + i1 * 4;
                        StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                    }    
                }
                index = z * cellIdByteCount + x * 4;
                StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                index = z1 * cellIdByteCount + x1 * 4;
                StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;                
            }

            activeIndex = nextIndex;
        }
        
        ConnectBuffers(bufferSize, ref rightBuffer, ref leftBuffer, largestZ);
    }

    /// <summary>
    /// For each row, fills the cells strictly between the descending-edge x and the ascending-edge
    /// x, but only where the ascending x is larger. Rows where it is not get no interior, so vertex
    /// order decides whether a polygon is filled. Buffer index i maps back to grid row largestZ −
    /// i.
    /// </summary>
    private void ConnectBuffers(int bufferSize, ref int [] rightBuffer, ref int[] leftBuffer, int largestZ)
    {
        int index;
        int rowIdByteCount = 4 * Grid.Resolution;
        
        for (int i = 0; i < bufferSize; i++)
        {
            if (rightBuffer[i] > leftBuffer[i])
            {

                for (int j = leftBuffer[i] + 1; j <= rightBuffer[i] - 1; j++)
                {
                    index = (largestZ - i) * rowIdByteCount + j * 4;
                    StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer[index] = 255;
                }
            }
        }
    }
    
    /// <summary>
    /// Moves each vertex RadiusOffset units further along its 3D direction from GlobalPosition,
    /// shifting the shadow away from the viewer. A vertex at the viewer itself has no direction and
    /// stays in place. With the default of 10, below the 11.72 margin SetSidePoints keeps from the
    /// grid edge, shifted vertices stay inside the grid.
    /// </summary>
    private void OffsetPolygonPoints(List<Vector3> points)
    {
        if (RadiusOffset <= 0)
        {
            return;
        }
        
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 dir = (points[i] - GlobalPosition).normalized * RadiusOffset;
            points[i] = points[i] + dir;
        }
        
    }
    
    /// <summary>
    /// Builds the view square of half-size Range + ChunkGlobalSize around GlobalPosition and clamps
    /// it to the grid area minus a ChunkGlobalSize margin on each side. With the shown Grid values
    /// that area runs from −988.28 to 488.28 on both axes.
    /// </summary>
    private void SetSidePoints()
    {
        float fullRange = Range + Grid.ChunkGlobalSize;

        _sidePoints = new Vector3[5];
        
        _sidePoints[0] = GlobalPosition + new Vector3(fullRange, 0, fullRange);
        _sidePoints[1] = GlobalPosition + new Vector3(fullRange, 0, -fullRange);
        _sidePoints[2] = GlobalPosition + new Vector3(-fullRange, 0, -fullRange);
        _sidePoints[3] = GlobalPosition + new Vector3(-fullRange, 0, fullRange);

        float minX = -Grid.WorldOffset.x + Grid.ChunkGlobalSize;
        // 1/WorldScale is the world width the grid covers, which is 1500 units with the shown
        // values.
        float maxX = -Grid.WorldOffset.x + 1f / Grid.WorldScale - Grid.ChunkGlobalSize;
        float minZ = -Grid.WorldOffset.y + Grid.ChunkGlobalSize;
        float maxZ = -Grid.WorldOffset.y + 1f / Grid.WorldScale - Grid.ChunkGlobalSize;

        if (_sidePoints[2].x < minX)
        {
            _sidePoints[2].x = minX;
            _sidePoints[3].x = minX;

            // If the whole square lies past a bound, the method returns here. Corner 4 then stays
            // zero and _sidePointsGrid keeps the values from the previous call.
            if (_sidePoints[0].x < minX)
            {
                return;
            }
        }

        if (_sidePoints[0].x > maxX)
        {
            _sidePoints[0].x = maxX;
            _sidePoints[1].x = maxX;
            
            if (_sidePoints[2].x > maxX)
            {
                return;
            }
        }
        
        if (_sidePoints[1].z < minZ)
        {
            _sidePoints[1].z = minZ;
            _sidePoints[2].z = minZ;
            
            if (_sidePoints[0].z < minZ)
            {
                return;
            }
        }

        if (_sidePoints[3].z > maxZ)
        {
            _sidePoints[3].z = maxZ;
            _sidePoints[0].z = maxZ;

            if (_sidePoints[1].z > maxZ)
            {
                return;
            }
        }

        _sidePoints[4] = _sidePoints[0];
        
        _sidePointsGrid[0] = Grid.Get2DGridPos(_sidePoints[0]);
        _sidePointsGrid[1] = Grid.Get2DGridPos(_sidePoints[1]);
        _sidePointsGrid[2] = Grid.Get2DGridPos(_sidePoints[2]);
        _sidePointsGrid[3] = Grid.Get2DGridPos(_sidePoints[3]);
    }
    
    public void UpdateFow()
    {
        _watch = new Stopwatch();
        _watch.Reset();
        _watch.Start();
        
        _checkedLines.Clear();
        
        if (NoOcclusion)
        {
            return;
        }
        
        // Clears the buffer that the polygons are rasterized into; BlendResult reads it at the
        // end.
        StaticTagFinder.FowManager.MainGrid.ClearMaskColors1DTempNextBuffer();
        
        // Range in cells; it is squared later for BlendResult's circle test.
        float gridRange = Grid.GlobalRangeToGridRange(Range);

        
        Vector2Int centerGrid = Grid.Get2DGridPos(GlobalPosition);

        float fullRange = Range + Grid.ChunkGlobalSize;

        SetSidePoints();
        
        // Works out to floor(Range / ChunkGlobalSize) rings around the centre cell, which is 17
        // for Range 200. Range 0 checks only the centre, and a negative Range gives a negative
        // count that skips even the centre.
        int squareCount = (int) (fullRange / Grid.ChunkGlobalSize) - 1;

        if (squareCount >= 0)
        {
            bool success = CheckGridForLines(centerGrid.x, centerGrid.y);    
        }
        
        // Four walkers, one per ring side; each ring moves walker 1 one cell to +z, walker 2 to
        // −z, walker 4 to +x and walker 3 to −x.
        int startX1 = centerGrid.x;
        int startY1 = centerGrid.y;

        int startX2 = centerGrid.x;
        int startY2 = centerGrid.y;

        int startX3 = centerGrid.x;
        int startY3 = centerGrid.y;

        int startX4 = centerGrid.x;
        int startY4 = centerGrid.y;
        
        
        int linesCount = 2;
        
        int maskOffset = 1;
        int signSwitcher  = 1;

        for (int i = 0; i < squareCount; i++)
        {
            startX1 = centerGrid.x;
            startY1++;

            startX2 = centerGrid.x;
            startY2--;

            startX4++;
            startY4 = centerGrid.y;

            startX3--;
            startY3 = centerGrid.y;
            
            signSwitcher = 1;
            
            // Ring d = i + 1 takes linesCount = 2d steps per side, covering offsets −(d−1) to +d,
            // so the four sides together visit each of the ring's 8d cells once. Example d = 1:
            // top (0,1),(1,1); +x side (1,0),(1,−1); bottom (0,−1),(−1,−1); −x side (−1,0),(−1,1).
            for (int j = 0; j < linesCount; j++)
            {
                CheckGridForLines(startX1, startY1);
                CheckGridForLines(startX2, startY2);
                CheckGridForLines(startX4, startY4);
                CheckGridForLines(startX3, startY3);

                startX1 += signSwitcher;
                startX2 -= signSwitcher;
                startY4 -= signSwitcher;
                startY3 += signSwitcher;

                // Steps run +1, −2, +3, −4 and so on, so each walker visits offsets 0, +1, −1, +2,
                // −2 from the side's middle, nearest first. maskOffset flips once per step and
                // linesCount is always even, so it is back at 1 when the next ring starts.
                signSwitcher = (-signSwitcher - maskOffset);
                maskOffset = -maskOffset;
                
            }

            linesCount += 2;
        }

        // Squared so that BlendResult can compare squared distances without a square root.
        BlendResult(centerGrid.x, centerGrid.y, gridRange * gridRange);
        
        _watch.Stop();
    }

    /// <summary>
    /// Merges the shadow buffer into MaskColors1DTempBuffer for cells within the square's grid
    /// bounds (upper bounds exclusive) and inside the circle whose squared radius the caller passes
    /// as gridRange. Each cell's first byte becomes the larger of its current value and 255 minus
    /// the shadow, so the value is never lowered.
    /// </summary>
    private void BlendResult(int centerGridX, int centerGridZ, float gridRange)
    {
        int minX = _sidePointsGrid[2].x;
        int maxX = _sidePointsGrid[0].x;
        int minZ = _sidePointsGrid[2].y;
        int maxZ = _sidePointsGrid[0].y;
        int resolution = Grid.Resolution;
        var blendFrom = StaticTagFinder.FowManager.MainGrid.MaskColors1DTempBuffer;
        var blendTo = StaticTagFinder.FowManager.MainGrid.MaskColors1DTempNextBuffer;
        
        for (int x = minX; x < maxX; x++)
        {
            // Example for Range 200, where the squared range is about 1165: a cell 30 columns and
            // 15 rows away (1125) is blended, and one 30 and 20 away (1300) is skipped.
            for (int z = minZ; z < maxZ; z++)
            {
                //skip cells out of range
                
                if (((centerGridX-x)*(centerGridX-x) + (centerGridZ-z)*(centerGridZ-z)) > gridRange) continue;
                
                int index = z * resolution * 4  + x * 4;
                
                // A shadow of 255 yields 0, which leaves the cell unchanged; an open cell yields
                // 255.
                blendFrom[index] = System.Math.Max(blendFrom[index], (byte)(255 - blendTo[index]));
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
    }

    private void AddToFowManager()
    {
        // If no FowManager is found, registration is skipped without error, and the same holds for
        // removal below.
        FowManager manager = StaticTagFinder.FowManager;

        if (manager != null)
        {
            manager.AddTarget(this);
        }

    }

    private void RemovefromFowManager()
    {
        FowManager manager = StaticTagFinder.FowManager;

        if (manager != null)
        {
            manager.RemoveTarget(this);            
        }
    }

    /// <summary>
    /// Enabling registers the target; disabling or destroying it unregisters it.
    /// </summary>
    private void OnEnable()
    {
        AddToFowManager();
    }

    private void OnDisable()
    {
        RemovefromFowManager();
    }

    private void OnDestroy()
    {
        RemovefromFowManager();
    }
}
