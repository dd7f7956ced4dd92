// Stand-in for the engine's UnityEngine.TextMesh (3D text): its colour kept as a value; nothing is drawn.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public Color color { get; set; } = Color.white;
    }
}
