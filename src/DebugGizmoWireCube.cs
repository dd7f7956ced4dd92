/*
 * Draws a wireframe box gizmo in Color with full edge lengths Size around Center. With DebugHeight
 * set, it keeps Center's x and z but sits at FowManager.DebugYPos plus DebugYOffset.
 */
using UnityEngine;

public class DebugGizmoWireCube : DebugGizmo
{
    public Vector3 Center;
    public Vector3 Size;

    public DebugGizmoWireCube(Vector3 center, Vector3 size, Color color, bool debugHeight = false, float debugYOffset = 0.0f)
    {
        this.Center = center;
        this.Size = size;
        this.Color = color;
        this.DebugHeight = debugHeight;
        this.DebugYOffset = debugYOffset;
    }

    public override void DrawGizmo()
    {
        Gizmos.color = Color;
        if (DebugHeight)
        {
            // Example: Center (1, 4, 2), DebugYPos 10 and offset -1 draw around (1, 9, 2).
            Gizmos.DrawWireCube(new Vector3(Center.x, FowManager.DebugYPos + DebugYOffset, Center.z), Size);
        }
        else
        {
            Gizmos.DrawWireCube(Center, Size);
        }
    }
}
