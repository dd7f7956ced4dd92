// Stand-in for the engine's UnityEngine.MeshCollider. There is no mesh data here, so queries never hit it.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
    }
}
