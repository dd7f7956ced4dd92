// Stand-in for the engine's UnityEngine.Object: names, instance ids, the destroyed-is-null comparison,
// Instantiate (a copy of the serialized fields and of the child hierarchy), Destroy at the end of the
// frame, DontDestroyOnLoad and the FindObjectOfType family over the live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        internal static readonly List<Object> s_Live = new List<Object>();

        internal readonly int m_InstanceID;
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;
        string m_Name;

        public Object()
        {
            m_InstanceID = s_NextId++;
            s_Live.Add(this);
        }

        public virtual string name
        {
            get { return m_Name ?? ""; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null) return false;
            return this == o;
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) { return EngineClone.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return EngineClone.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return EngineClone.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineClone.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return EngineClone.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // ---- Destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.m_DestroyQueued) return;
            if (t > 0f) { EngineLoop.ScheduleDestroy(obj, t); return; }
            obj.m_DestroyQueued = true;
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The allowDestroyingAssets flag is ignored here, and any object, an asset included,
            // is torn down; Unity refuses to destroy an asset unless this flag is true.
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        /// <summary>Runs the object's teardown and marks it destroyed.</summary>
        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (go == null) return;
            // Moves the root of the given object's hierarchy, so passing a child carries its whole
            // hierarchy along; Unity applies DontDestroyOnLoad only to root GameObjects and warns
            // when given a child.
            Transform root = go.transform.root;
            root.gameObject.SetSceneRecursive(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // ---- Find ----

        internal static IEnumerable<Object> LiveOfType(Type type, bool includeInactive)
        {
            foreach (Object o in s_Live.ToArray())
            {
                if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                if (!includeInactive)
                {
                    if (o is Component c && (c.gameObject == null || !c.gameObject.activeInHierarchy)) continue;
                    if (o is GameObject g && !g.activeInHierarchy) continue;
                }
                yield return o;
            }
        }

        public static Object FindObjectOfType(Type type) { return LiveOfType(type, false).FirstOrDefault(); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return LiveOfType(type, includeInactive).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static Object[] FindObjectsOfType(Type type) { return LiveOfType(type, false).ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return LiveOfType(type, includeInactive).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return LiveOfType(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return LiveOfType(typeof(T), includeInactive).Cast<T>().ToArray(); }
    }

    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }
}
