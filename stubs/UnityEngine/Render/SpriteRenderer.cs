// Stand-in for the engine's UnityEngine.SpriteRenderer: a renderer of a sprite; nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer { }
}
