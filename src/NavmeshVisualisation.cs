/*
 * Shows the baked navmesh as a mesh. The first ChangeState call creates a "navmesh" object raised
 * by YOffset. Later calls toggle that object's active state. Every call reloads
 * NavMesh.CalculateTriangulation into the mesh. Start caches a triangulation for OnPostRender,
 * which emits its triangles as GL vertices. IsOn is false until the first ChangeState call,
 * because no renderer exists before then.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavmeshVisualisation : MonoBehaviour
{
    public Material Material;
    public int YOffset;

    private bool _isEnabled;

    private NavMeshTriangulation _triangulation;

    private MeshRenderer _mr;
    private MeshFilter _mf;
    private Mesh _m;

    public bool IsOn { get { return _mr != null && _mr.gameObject.activeSelf; } }

    void Start()
    {
        CalculateRtiangulation();
    }

    void OnPostRender()
    {
        if (!_isEnabled)
        {
            return;
        }
        _mr = null;
        if (_mr)
        {
            GameObject go = new GameObject("navmesh");
            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            _mr = go.AddComponent<MeshRenderer>();
            _mf = go.AddComponent<MeshFilter>();
            _m = new Mesh();
            _mf.sharedMesh = _m;

            _mr.sharedMaterial = new Material(Material);
        }

        _mr.sharedMaterial.color = Color.blue;
        // Indices are read in groups of three per triangle. The triangle index i/3 selects the
        // area entry, so i=6 gives triangle 2.
        for (int i = 0; i < _triangulation.indices.Length; i += 3)
        {
            int triangleIndex = i / 3;
            int t1 = _triangulation.indices[i];
            int t2 = _triangulation.indices[i + 1];
            int t3 = _triangulation.indices[i + 2];

            var v1 = _triangulation.vertices[t1];
            var v2 = _triangulation.vertices[t2];
            var v3 = _triangulation.vertices[t3];

            var a = _triangulation.areas[triangleIndex];

            Color co = Color.blue;

            switch (a)
            {
                default:
                    co = Color.blue;
                    break;
            }

            _mr.sharedMaterial.color = co;

            GL.Vertex(v1 + Vector3.up * YOffset);
            GL.Vertex(v2 + Vector3.up * YOffset);
            GL.Vertex(v3 + Vector3.up * YOffset);
        }
    }

    public void ChangeState()
    {
        if (_mr == null)
        {
            // The object exists only from the first call, and it is created active. IsOn therefore
            // becomes true after one call.
            GameObject go = new GameObject("navmesh");
            go.transform.position = new Vector3(0f, YOffset, 0f);
            go.transform.rotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            _mr = go.AddComponent<MeshRenderer>();
            _mf = go.AddComponent<MeshFilter>();
            _m = new Mesh();
            // 32-bit indices let the mesh hold navmeshes with more than 65535 vertices.
            _m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            _mf.sharedMesh = _m;

            // A copy of the material is used, so colour changes do not affect the shared asset.
            _mr.sharedMaterial = new Material(Material);
        }
        else
        {
            // Later calls only flip visibility. The mesh is still refreshed below, even when the
            // object is being hidden.
            _mr.gameObject.SetActive(!_mr.gameObject.activeSelf);
        }
        CalculateRtiangulation();
        // Vertices are assigned before triangles, because Unity validates triangle indices against
        // the current vertex count.
        _m.vertices = _triangulation.vertices;
        _m.triangles = _triangulation.indices;
    }

    void CalculateRtiangulation()
    {
        _triangulation = NavMesh.CalculateTriangulation();
    }
}
