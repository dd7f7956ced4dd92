// Stand-in for the navigation package's UnityEngine.AI.NavMeshSurface: building the mesh makes an empty
// NavMeshData; there is no mesh to build (NavMesh treats every point as on it).
namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }

        public LayerMask layerMask { get; set; } = ~0;

        public void BuildNavMesh() { navMeshData = new NavMeshData(); }

        public void AddData() { }

        public AsyncOperation UpdateNavMesh(NavMeshData data)
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    /// <summary>Stand-in for the engine's baked navigation data: holds nothing.</summary>
    public class NavMeshData : Object
    {
    }
}
