// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, Event): OnGUI is never run by
// the stand-in's player loop, so nothing is drawn; the calls give back what was passed in or nothing
// pressed, and Event.current is a blank event (no key).
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
    }

    public static class GUILayout
    {
        public static bool Button(string text) { return false; }
    }

    public sealed class Event
    {
        static readonly Event s_Blank = new Event();

        /// <summary>The event being handled: a blank one, as no GUI events are sent.</summary>
        public static Event current { get { return s_Blank; } }

        public bool isKey { get { return false; } }
        public KeyCode keyCode { get { return KeyCode.None; } }
    }
}
