// Stand-in for the engine's UnityEngine.Input: the device. The host (EngineHost) feeds it key presses,
// mouse buttons, the pointer position, axes and typed characters; a press is held for one frame
// (GetKeyDown and GetKey true) and released on the next (GetKeyUp true). The mouse starts at rest in the middle
// of the screen, away from the edges where the camera scrolls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> s_Queued = new List<KeyValuePair<KeyCode, bool>>();
        static readonly HashSet<KeyCode> s_ReleaseNext = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string s_QueuedString = "";

        public static Vector3 mousePosition { get; internal set; } = ScreenMiddle();
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static string inputString { get; private set; } = "";
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        /// <summary>
        /// This is fixed at true in this stub, unlike Unity, which reports whether a mouse is
        /// actually connected.
        /// </summary>
        public static bool mousePresent { get { return true; } }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float v;
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y;
            // An axis the host never set reads as 0 here, whereas Unity throws an
            // ArgumentException for an axis that is not set up in the input manager.
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        /// <summary>
        /// This returns the same value as GetAxis. Unity's raw value skips the smoothing that
        /// GetAxis applies, but this stub has no smoothing, so the two read the same.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        /// <summary>Host side: the key goes down at the next frame and comes up the frame after.</summary>
        internal static void Tap(KeyCode key)
        {
            s_Queued.Add(new KeyValuePair<KeyCode, bool>(key, true));
            s_ReleaseNext.Add(key);
        }

        /// <summary>Host side: the key goes down (true) or up (false) at the next frame and stays so.</summary>
        internal static void Set(KeyCode key, bool down) { s_Queued.Add(new KeyValuePair<KeyCode, bool>(key, down)); }

        internal static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void TypeString(string s) { s_QueuedString += s; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in new List<KeyCode>(s_Held))
                if (s_ReleaseNext.Contains(k) && !s_Queued.Exists(q => q.Key == k && q.Value))
                {
                    s_Held.Remove(k);
                    s_Up.Add(k);
                    s_ReleaseNext.Remove(k);
                }
            foreach (var q in s_Queued)
            {
                if (q.Value)
                {
                    if (s_Held.Add(q.Key)) s_Down.Add(q.Key);
                }
                else if (s_Held.Remove(q.Key)) s_Up.Add(q.Key);
            }
            s_Queued.Clear();
            inputString = s_QueuedString;
            s_QueuedString = "";
        }

        static Vector3 ScreenMiddle() { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }

        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Queued.Clear(); s_ReleaseNext.Clear(); s_Axes.Clear();
            s_QueuedString = inputString = "";
            mousePosition = ScreenMiddle();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
