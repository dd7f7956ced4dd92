// Stand-in for the engine's UnityEngine.AI.NavMeshObstacle: its settings are kept; nothing is carved.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }

        public bool carveOnlyStationary { get; set; } = true;
    }
}
