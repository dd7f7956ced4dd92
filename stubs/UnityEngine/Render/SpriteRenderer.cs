// Stand-in for the engine's UnityEngine.SpriteRenderer: the sprite, tint and flips it would draw, kept as values.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
}
