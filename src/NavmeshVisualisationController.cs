/*
 * Rebakes the navmesh and shows its triangulation on the VisualisationCube mesh filter, either on
 * F11 or through Refresh. A refresh starts only while the cube is active and no earlier refresh
 * coroutine is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavmeshVisualisationController : MonoBehaviour
{
    public MeshFilter VisualisationCube;
    public NavmeshController NavmeshController;
    private Coroutine _refreshRoutine;
    private WaitForSeconds _refreshDelay = new WaitForSeconds(0.5f);

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F11))
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        if (VisualisationCube.gameObject.activeSelf && _refreshRoutine == null)
        {
            _refreshRoutine = StartCoroutine(NavmeshRerfreshDelayCoroutine());
        }
    }

    private IEnumerator NavmeshRerfreshDelayCoroutine()
    {
        NavmeshController.BakeNavmeshAsync();
        // Waits half a second after starting the async bake before reading the triangulation. The
        // same cached WaitForSeconds is reused for every refresh.
        yield return _refreshDelay;
        var triangles = NavMesh.CalculateTriangulation();

        Vector3[] vertices = triangles.vertices;

        Mesh mesh = new Mesh();
        // 32-bit indices let the mesh hold more than 65535 vertices.
        mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.vertices = vertices;
        mesh.triangles = triangles.indices;
        VisualisationCube.sharedMesh = mesh;
        // Clearing the handle lets the next Refresh start a new coroutine.
        _refreshRoutine = null;
    }
}
