// Stand-in for the engine's UnityEngine.SceneManagement: a scene's content is what the host registered
// for its name (EngineHost.RegisterScene). LoadScene happens at the start of the next frame: Single
// destroys every object that is not DontDestroyOnLoad, Additive keeps them. LoadSceneAsync honours
// allowSceneActivation. Objects of a scene get Awake/OnEnable once the whole scene is built, then
// sceneLoaded is raised, then Start runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.NameOf(m_Handle); } }
        public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(name); } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return m_Handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Object.s_Live.OfType<GameObject>().Where(g => !g.m_Destroyed && g.m_SceneHandle == h && g.transform.parent == null).ToArray();
        }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadScene = 1;
        internal static readonly Dictionary<string, Action> s_Registered = new Dictionary<string, Action>();
        internal static readonly List<string> s_BuildOrder = new List<string>();
        static readonly Dictionary<int, string> s_Loaded = new Dictionary<int, string> { { DontDestroyOnLoadScene, "DontDestroyOnLoad" } };
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle = 2;
        static int s_Active;
        static int s_Building;

        class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public int Unload;
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_Loaded.Count - 1; } }

        internal static string NameOf(int handle) { string n; return s_Loaded.TryGetValue(handle, out n) ? n : ""; }
        internal static bool IsLoaded(int handle) { return handle != DontDestroyOnLoadScene && s_Loaded.ContainsKey(handle); }
        internal static int BuildIndexOf(string name) { return s_BuildOrder.IndexOf(name); }

        /// <summary>The scene that objects created now belong to.</summary>
        internal static int SceneForNewObjects
        {
            get
            {
                if (s_Building != 0) return s_Building;
                if (s_Active == 0) s_Active = NewScene("Untitled");
                return s_Active;
            }
        }

        static int NewScene(string name)
        {
            int h = s_NextHandle++;
            s_Loaded[h] = name;
            return h;
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!IsLoaded(scene.handle)) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            // Scenes are matched by name only; Unity's GetSceneByName also accepts a scene's path.
            foreach (var pair in s_Loaded)
                if (pair.Key != DontDestroyOnLoadScene && pair.Value == name) return new Scene(pair.Key);
            return new Scene(0);
        }

        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded.Keys.Where(k => k != DontDestroyOnLoadScene).ElementAt(index)); }

        static bool Known(string name)
        {
            if (name != null && s_Registered.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode });
        }

        /// <summary>
        /// A build index outside the registered list throws ArgumentOutOfRangeException from the
        /// list indexer here, where Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene(s_BuildOrder[sceneBuildIndex]); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Any loaded scene can be queued for unloading here, even the only one loaded, while
            // Unity refuses to unload the last loaded scene.
            if (!IsLoaded(scene.handle)) return null;
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { Unload = scene.handle, Operation = op });
            return op;
        }

        /// <summary>Called by the player loop at the start of each frame.</summary>
        internal static void ProcessPending()
        {
            foreach (PendingLoad p in s_Pending.ToArray())
            {
                if (p.Unload != 0)
                {
                    s_Pending.Remove(p);
                    Unload(p.Unload);
                    p.Operation.Complete();
                    continue;
                }
                if (p.Operation != null)
                {
                    if (p.Operation.progress < 0.9f) { p.Operation.progress = 0.9f; continue; }
                    if (!p.Operation.allowSceneActivation) continue;
                }
                s_Pending.Remove(p);
                Load(p.Name, p.Mode);
                if (p.Operation != null) p.Operation.Complete();
            }
        }

        static void Unload(int handle)
        {
            Scene scene = new Scene(handle);
            foreach (GameObject g in scene.GetRootGameObjects()) g.DestroyNow();
            s_Loaded.Remove(handle);
            if (s_Active == handle) s_Active = s_Loaded.Keys.FirstOrDefault(k => k != DontDestroyOnLoadScene);
            sceneUnloaded?.Invoke(scene);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (int h in s_Loaded.Keys.Where(k => k != DontDestroyOnLoadScene).ToArray()) Unload(h);
            int handle = NewScene(name);
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single || s_Active == 0) s_Active = handle;
            s_Building = handle;
            try
            {
                EngineLoop.Deferred(() => s_Registered[name]());
            }
            finally
            {
                s_Building = 0;
            }
            if (mode == LoadSceneMode.Single) Time.s_LevelLoad = Time.time;
            Scene loaded = new Scene(handle);
            if (s_Active == handle) activeSceneChanged?.Invoke(old, loaded);
            sceneLoaded?.Invoke(loaded, mode);
        }

        internal static void Reset()
        {
            s_Registered.Clear();
            s_BuildOrder.Clear();
            s_Loaded.Clear();
            s_Loaded[DontDestroyOnLoadScene] = "DontDestroyOnLoad";
            s_Pending.Clear();
            s_Active = 0;
            s_Building = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
