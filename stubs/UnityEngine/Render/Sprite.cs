// Stand-in for the engine's UnityEngine.Sprite: a rectangle of a texture with a pivot and a pixels-per-unit
// scale. A placeholder sprite loaded by name (Resources) stands on a small blank texture.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite()
        {
            texture = new Texture2D(2, 2);
            rect = new Rect(0f, 0f, 2f, 2f);
            pivot = new Vector2(1f, 1f);
            pixelsPerUnit = 100f;
        }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; private set; }

        /// <summary>The sprite's rectangle on its texture, in pixels.</summary>
        public Rect rect { get; private set; }

        public Rect textureRect { get { return rect; } }

        /// <summary>The pivot in pixels from the rectangle's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        /// <param name="pivot">Relative to the rectangle (0..1), as the engine takes it.</param>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Vector2 px = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return new Sprite(texture, rect, px, pixelsPerUnit);
        }
    }
}
