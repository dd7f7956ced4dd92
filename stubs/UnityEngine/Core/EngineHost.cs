// The host's side of the engine stand-in (what the engine's player and its scenes do): the start
// program and the tests register scene contents and prefabs, run frames and feed the device.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Game time that one frame lasts (unscaled), in seconds.</summary>
        public static float FrameSeconds { get; set; } = 1f / 30f;

        /// <summary>True once Application.Quit has stopped the loop.</summary>
        public static bool HasQuit { get { return EngineLoop.s_Quitted; } }

        /// <summary>Registers what a scene holds: <paramref name="build"/> creates its root objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.s_Registered[name] = build;
            if (!SceneManager.s_BuildOrder.Contains(name)) SceneManager.s_BuildOrder.Add(name);
        }

        /// <summary>Registers a prefab that Resources.Load finds under <paramref name="path"/>.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { Resources.s_Prefabs[path] = build; }

        /// <summary>Registers how the animations move their objects: the root-motion velocity of an animator in its current state.</summary>
        public static void SetRootMotion(Func<Animator, Vector3> velocity) { Animator.s_RootMotion = velocity; }

        /// <summary>Builds a prefab: an object outside every scene whose scripts do not run; Instantiate copies it into the scene.</summary>
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            Resources.s_CreatingAsset++;
            try { return build(); }
            finally { Resources.s_CreatingAsset--; }
        }

        /// <summary>Builds objects as a scene does: their Awake/OnEnable run once <paramref name="build"/> has returned.</summary>
        public static void Build(Action build) { EngineLoop.Deferred(build); }

        /// <summary>Runs one frame.</summary>
        public static void Step() { EngineLoop.Step(FrameSeconds); }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of unscaled game time have passed.</summary>
        public static void RunFor(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameSeconds - 0.0001f));
            RunFrames(frames);
        }

        /// <summary>Runs frames until <paramref name="done"/> holds or <paramref name="maxFrames"/> have run; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        public static void Quit() { Application.Quit(); Step(); }

        /// <summary>Called each frame before the scripts run (the device side of other stand-ins hooks here).</summary>
        public static void AddFrameStartAction(Action action) { EngineLoop.s_FrameStartActions.Add(action); }

        // ---- the device ----

        public static void PressKey(KeyCode key) { Input.Tap(key); }
        public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void SetAxis(string axis, float value) { Input.SetAxis(axis, value); }
        public static void SetScroll(float delta) { Input.mouseScrollDelta = new Vector2(0f, delta); }
        public static void TypeText(string text) { Input.TypeString(text); }

        /// <summary>Where Debug messages go (type, text).</summary>
        public static void SetLogSink(Action<LogType, string> sink) { Debug.s_Sink = sink; }

        /// <summary>Forgets everything: objects, scenes, prefabs, time and input (between tests).</summary>
        public static void Reset()
        {
            EngineLoop.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Application.ResetDataPath();
            Animator.s_RootMotion = null;
            foreach (Action a in s_ResetActions) a();
        }

        static readonly System.Collections.Generic.List<Action> s_ResetActions = new System.Collections.Generic.List<Action>();

        /// <summary>Other stand-ins register how to clear their own state on Reset.</summary>
        public static void AddResetAction(Action action) { if (!s_ResetActions.Contains(action)) s_ResetActions.Add(action); }
    }
}
