/*
 * Draws a solid sphere gizmo of radius Size in Color at Pos. With DebugHeight set, it keeps Pos's
 * x and z but moves to the shared FowManager.DebugYPos plus DebugYOffset.
 */
using UnityEngine;

public class DebugGizmoSphere : DebugGizmo
{
    public Vector3 Pos;
    public float Size;

    public DebugGizmoSphere(Vector3 pos, Color color, float size, bool debugHeight = false, float debugYOffset = 0.0f)
    {
        this.Pos = pos;
        this.Color = color;
        this.Size = size;
        this.DebugHeight = debugHeight;
        this.DebugYOffset = debugYOffset;
    }

    public override void DrawGizmo()
    {
        Gizmos.color = Color;
        if (DebugHeight)
        {
            // Example: Pos (3, 0, 5), DebugYPos 10 and offset 2 draw at (3, 12, 5).
            Gizmos.DrawSphere(new Vector3(Pos.x, FowManager.DebugYPos + DebugYOffset, Pos.z), Size);
        }
        else
        {
            Gizmos.DrawSphere(Pos, Size);
        }
    }
}
