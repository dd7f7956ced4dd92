// Stand-in for the engine's UnityEngine.TerrainCollider: keeps its terrain data; queries never hit it.
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
    }
}
