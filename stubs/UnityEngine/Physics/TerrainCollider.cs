// Stand-in for the engine's UnityEngine.TerrainCollider. There is no height data here, so queries never hit it.
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
    }
}
