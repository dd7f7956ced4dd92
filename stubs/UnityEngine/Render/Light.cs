// Stand-in for the engine's UnityEngine.Light: the light's colour, intensity, range and area size kept as values;
// nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Vector2 areaSize { get; set; } = Vector2.one;
    }
}
