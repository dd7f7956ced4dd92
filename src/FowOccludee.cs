/*
 * Draws a 10-unit sphere at the object, green when the fog grid reports its position visible and
 * red otherwise.
 */
using UnityEngine;

public class FowOccludee : MonoBehaviour
{
    public bool IsWide;

    private void OnDrawGizmos()
    {
        if (StaticTagFinder.FowManager.MainGrid.IsVisible(transform.position, IsWide))
        {
            Gizmos.color = Color.green;
        }
        else
        {
            Gizmos.color = Color.red;
        }

        Gizmos.DrawSphere(transform.position, 10);
    }
}
