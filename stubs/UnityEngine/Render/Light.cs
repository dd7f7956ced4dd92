// Stand-in for the engine's UnityEngine.Light: the light's colour, intensity and range kept as values;
// nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
