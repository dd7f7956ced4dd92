/*
 * Editor debug aid that marks, as gizmos, the navmesh point nearest this object with a green
 * sphere. When Triangulate is on, it also marks the nearest vertex of the navmesh triangulation
 * with a red cube.
 */
using UnityEngine;
using UnityEngine.AI;

public class ClosestNavmeshPointDebug : MonoBehaviour
{
    private Vector3 pos3;
    private NavMeshTriangulation triangulation;
    public bool Triangulate;

    void OnDrawGizmos()
    {
        Vector3 pos = transform.position;
        NavMeshHit hit;

        // Searches up to 100000 units; if nothing is found, the sphere is drawn at the object's
        // own position.
        if (NavMesh.SamplePosition(pos, out hit, 100000, NavMesh.AllAreas))
        {
            pos = hit.position;
        }

        Color orig = Gizmos.color;
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(pos, 3);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(pos3, Vector3.one * 3);
        Gizmos.color = orig;
    }

    void Start()
    {
        // The triangulation is taken once, so Update does not see later navmesh changes.
        triangulation = NavMesh.CalculateTriangulation();
    }

    void Update()
    {
        if (Triangulate)
        {
            float minDist = float.MaxValue;
            Vector3 pos = transform.position;
        
            for (int i = 0; i < triangulation.vertices.Length; ++i)
            {
                // Squared distances keep the same order as real ones, so no square root is needed.
                float dist = (triangulation.vertices[i] - pos).sqrMagnitude;
                if (dist < minDist)
                {
                    pos3 = triangulation.vertices[i];
                    minDist = dist;
                }
            }
        }
    }
}
