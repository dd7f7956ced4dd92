// Stand-in for the engine's UnityEngine.Cursor, CursorLockMode and CursorMode: the cursor's visibility,
// lock state and last set image kept as values.
namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        static Cursor()
        {
            EngineHost.AddResetAction(() => { visible = true; lockState = CursorLockMode.None; texture = null; hotspot = Vector2.zero; });
        }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>The image set last (null is the system arrow) and its hotspot.</summary>
        internal static Texture2D texture { get; private set; }
        internal static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
