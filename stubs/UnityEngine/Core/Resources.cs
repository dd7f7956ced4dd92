// Stand-in for the engine's UnityEngine.Resources. Loads from the folder Resources beside the program
// (copied from src/Resources): a TextAsset from .txt/.xml/.json/.bytes/.csv, a ScriptableObject from
// its .json (else a fresh instance), a prefab from what the host registered for its path
// (EngineHost.RegisterPrefab); art (sprites, textures, clips, materials, meshes ...) is a blank placeholder
// with the asked name. A loaded asset is loaded once and the same object is returned afterwards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static int s_CreatingAsset;
        internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            string key = path + "|" + systemTypeInstance.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object result = LoadUncached(path, systemTypeInstance);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        internal static GameObject LoadPrefab(string path)
        {
            Func<GameObject> build;
            if (!s_Prefabs.TryGetValue(path, out build)) return null;
            string key = path + "|prefab";
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return (GameObject)cached;
            s_CreatingAsset++;
            GameObject go;
            try { go = build(); }
            finally { s_CreatingAsset--; }
            if (go != null && string.IsNullOrEmpty(go.name)) go.name = Path.GetFileName(path);
            s_Cache[key] = go;
            return go;
        }

        static string FindFile(string path, IEnumerable<string> extensions)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string leaf = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(file), leaf, StringComparison.OrdinalIgnoreCase)) continue;
                if (extensions == null || extensions.Contains(Path.GetExtension(file).ToLowerInvariant())) return file;
            }
            return null;
        }

        static Object LoadUncached(string path, Type type)
        {
            string leaf = Path.GetFileName(path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab != null)
                {
                    if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
                    return prefab.GetComponent(type);
                }
                if (typeof(Component).IsAssignableFrom(type)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, s_TextExtensions);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = leaf };
                if (type == typeof(TextAsset)) return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                ScriptableObject so = (ScriptableObject)EngineSerialization.NewInstance(type);
                so.name = leaf;
                string file = FindFile(path, new[] { ".json" });
                if (file != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                EngineLoop.CallPlain(so, "Awake");
                EngineLoop.CallPlain(so, "OnEnable");
                return so;
            }
            if (type == typeof(Object)) return null;
            return Placeholder(type, leaf);
        }

        /// <summary>A blank stand-in for art that is not here (a sprite, a clip, a material, a model ...).</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                s_CreatingAsset++;
                try { return new GameObject(name); }
                finally { s_CreatingAsset--; }
            }
            if (type.IsAbstract) return null;
            Object o = (Object)EngineSerialization.NewInstance(type);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var names = new List<string>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    names.Add(Path.Combine(path, Path.GetRelativePath(dir, file)).Replace('\\', '/'));
            var result = new List<Object>();
            foreach (string name in names.Select(n => n.Substring(0, n.Length - Path.GetExtension(n).Length)).Distinct())
            {
                Object o = Load(name, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) result.Add(o);
            }
            foreach (string prefab in s_Prefabs.Keys.Where(k => path.Length == 0 || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)).ToArray())
            {
                Object o = Load(prefab, systemTypeInstance);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            IEnumerable<Object> assets = s_Cache.Values.Where(o => o != null && type.IsInstanceOfType(o));
            return Object.LiveOfType(type, true).Concat(assets).Distinct().ToArray();
        }

        /// <summary>
        /// Gives a blank instance named after the path, not the engine's built-in asset that Unity
        /// returns.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) { return Placeholder(type, path); }

        /// <summary>
        /// Does nothing here, so the asset stays in the cache and later Load calls return the same
        /// object; Unity frees the asset and loads it again on the next Load.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes at once and frees nothing; Unity's operation runs over frames and unloads
            // assets that are no longer referenced.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset()
        {
            s_Cache.Clear();
            s_Prefabs.Clear();
        }
    }
}
