// Stand-in for the engine's UnityEngine.Cursor and CursorMode: the cursor's visibility and last set image
// kept as values.
namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        static Cursor()
        {
            EngineHost.AddResetAction(() => { visible = true; s_Texture = null; s_Hotspot = Vector2.zero; });
        }

        public static bool visible { get; set; } = true;

        /// <summary>The image set last (null is the system arrow) and its hotspot.</summary>
        internal static Texture2D s_Texture;
        internal static Vector2 s_Hotspot;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            s_Texture = texture;
            s_Hotspot = hotspot;
        }
    }
}
