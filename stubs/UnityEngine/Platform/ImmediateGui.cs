// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, Event): OnGUI is never run by
// the stand-in's player loop, so nothing is drawn; the calls give back what was passed in or nothing
// pressed, and Event.current is a blank event.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }

    public sealed class GUILayoutOption { }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

    public sealed class Event
    {
        static readonly Event s_Blank = new Event();

        /// <summary>The event being handled: a blank one, as no GUI events are sent.</summary>
        public static Event current { get { return s_Blank; } }

        public EventType type { get; set; } = EventType.Ignore;
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }
}
