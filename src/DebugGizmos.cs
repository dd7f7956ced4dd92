/*
 * Collects debug shapes in a list so they can be drawn later in one pass; each shape keeps its
 * color and, when DebugHeight is set, replaces its Y with FowManager.DebugYPos plus its own
 * offset. DebugGizmos adds, clears and draws only while FowManager.ShowDebug is true, otherwise
 * every call returns at once. Drawing does not empty the list, so shapes build up until
 * ClearGizmos runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Classes holding information required for gizmo drawing.
/// </summary>
public abstract class DebugGizmo
{
    public Color Color;
    /// <summary>
    /// Each constructor shown sets this from a parameter that defaults to false, so this true
    /// default only matters otherwise.
    /// </summary>
    public bool  DebugHeight = true;
    public float DebugYOffset;

    public abstract void DrawGizmo();
}

public class DebugGizmoCube : DebugGizmo
{
    public Vector3 Center;
    public Vector3 Size;

    public DebugGizmoCube(Vector3 center, Vector3 size, Color color, bool debugHeight = false, float debugYOffset = 0)
    {
        Center      = center;
        Size        = size;
        Color       = color;
        DebugHeight = debugHeight;
        DebugYOffset = debugYOffset;
    }

    public override void DrawGizmo()
    {
        Gizmos.color = Color;

        if (DebugHeight)
        {
            // Keeps X and Z but ignores Center.y: Center (3,7,5), DebugYPos 10 and offset 0.5 draw
            // at (3,10.5,5).
            Gizmos.DrawCube(new Vector3(Center.x, FowManager.DebugYPos + DebugYOffset, Center.z), Size);
        }
        else
        {
            Gizmos.DrawCube(Center, Size);
        }
    }
}

public class DebugGizmoLine : DebugGizmo
{
    public Vector3 P1;
    public Vector3 P2;

    public DebugGizmoLine(Vector3 p1, Vector3 p2, Color color, bool debugHeight = false, float debugYOffset = 0)
    {
        P1          = p1;
        P2          = p2;
        Color       = color;
        DebugHeight = debugHeight;
        DebugYOffset = debugYOffset;
    }

    public override void DrawGizmo()
    {
        Gizmos.color = Color;

        if (DebugHeight)
        {
            // Both ends get the same Y, so the line lies flat at DebugYPos plus the offset.
            Gizmos.DrawLine(new Vector3(P1.x, FowManager.DebugYPos + DebugYOffset, P1.z),
                            new Vector3(P2.x, FowManager.DebugYPos + DebugYOffset, P2.z));
        }
        else
        {
            Gizmos.DrawLine(P1, P2);
        }
    }
}

public class DebugGizmos
{
    /// <summary>
    /// Both constructors replace this initial list.
    /// </summary>
    private List<DebugGizmo> _debugGizmos = new List<DebugGizmo>();

    public DebugGizmos(int capacity)
    {
        _debugGizmos = new List<DebugGizmo>(capacity);
    }

    public DebugGizmos()
    {
        // Capacity only preallocates; the list still grows past 100.
        _debugGizmos = new List<DebugGizmo>(100);
    }

    public void AddSphere(Vector3 pos, Color color, float size, bool debugHeight = false, float debugYOffset = 0)
    {
        if (!FowManager.ShowDebug)
        {
            return;
        }

        _debugGizmos.Add(new DebugGizmoSphere(pos, color, size, debugHeight, debugYOffset));
    }

    public void AddLine(Vector3 p1, Vector3 p2, Color color, bool debugHeight = false, float debugYOffset = 0)
    {
        if (!FowManager.ShowDebug)
        {
            return;
        }

        _debugGizmos.Add(new DebugGizmoLine(p1, p2, color, debugHeight, debugYOffset));
    }

    public void AddCube(Vector3 center, Vector3 size, Color color, bool debugHeight = false, float debugYOffset = 0)
    {
        if (!FowManager.ShowDebug)
        {
            return;
        }

        _debugGizmos.Add(new DebugGizmoCube(center, size, color, debugHeight, debugYOffset));
    }

    public void AddWireCube(Vector3 center, Vector3 size, Color color, bool debugHeight = false, float debugYOffset = 0)
    {
        if (!FowManager.ShowDebug)
        {
            return;
        }

        _debugGizmos.Add(new DebugGizmoWireCube(center, size, color, debugHeight, debugYOffset));
    }

    public void ClearGizmos()
    {
        // Clearing is gated too, so shapes added while debug was on stay stored after it is turned
        // off and show again when it is turned back on.
        if (!FowManager.ShowDebug)
        {
            return;
        }

        _debugGizmos.Clear();
    }

    public void DrawGizmos()
    {
        if (!FowManager.ShowDebug)
        {
            return;
        }

        // Each shape sets Gizmos.color itself, so colors do not carry over between shapes.
        for (int i = 0; i < _debugGizmos.Count; i++)
        {
            _debugGizmos[i].DrawGizmo();
        }
    }
}
