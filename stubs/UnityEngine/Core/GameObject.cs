// Stand-in for the engine's UnityEngine.GameObject: active state, tag, layer, scene, the component
// list (AddComponent / GetComponent(s) / InChildren / InParent) and the Find family.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;
        internal bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = Resources.s_CreatingAsset > 0;
            if (m_IsAsset) s_Live.Remove(this);
            m_SceneHandle = m_IsAsset ? 0 : SceneManager.SceneForNewObjects;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t) || RequiresRect(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            Attach(m_Transform);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        static bool RequiresRect(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (typeof(RectTransform) == r.m_Type0 || typeof(RectTransform) == r.m_Type1 || typeof(RectTransform) == r.m_Type2) return true;
            return false;
        }

        void Attach(Component c)
        {
            c.m_GameObject = this;
            if (m_IsAsset) Object.s_Live.Remove(c);
            m_Components.Add(c);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public Scene scene { get { return new Scene(m_SceneHandle); } }

        public bool isStatic { get; set; }

        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is stored here, and null or empty becomes "Untagged". Unity
            // instead logs an error when asked to set a tag that is not defined in its tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// This is plain string equality. Unity also logs an error when the compared tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool parentActive = m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy;
            if (m_IsAsset || !parentActive) { m_ActiveSelf = value; return; }
            if (value)
            {
                m_ActiveSelf = true;
                EngineLoop.OnHierarchyActivated(this);
            }
            else
            {
                EngineLoop.OnHierarchyDeactivating(this);
                m_ActiveSelf = false;
            }
        }

        internal void SetSceneRecursive(int handle)
        {
            m_SceneHandle = handle;
            foreach (Transform child in m_Transform.m_Children) child.gameObject.SetSceneRecursive(handle);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) SwapToRectTransform();
                return m_Transform;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            // When a DisallowMultipleComponent type is already present, this stub returns null
            // without any message, whereas Unity also reports that the component is already added.
            // Required components have already been added above, so they stay even when this
            // returns null.
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
                return null;
            Component c = (Component)EngineClone.NewComponent(componentType);
            Attach(c);
            if (!m_IsAsset) EngineLoop.OnComponentAdded(c);
            return c;
        }

        void SwapToRectTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.CopyHierarchyFrom(old);
            rt.m_GameObject = this;
            int i = m_Components.IndexOf(old);
            m_Components[i] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            Object.s_Live.Remove(old);
            if (m_IsAsset) Object.s_Live.Remove(rt);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject g in SelfAndDescendants(includeInactive))
            {
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject g in SelfAndDescendants(false))
            {
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            foreach (GameObject g in SelfAndAncestors(false))
            {
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            foreach (GameObject g in SelfAndAncestors(false))
            {
                Component c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && EngineLoop.HasMethod(mb, methodName))
                {
                    found = true;
                    EngineLoop.CallByName(mb, methodName, value, false);
                }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }

        public void BroadcastMessage(string methodName, object parameter)
        {
            // Each object is messaged with DontRequireReceiver, so a broadcast that reaches no
            // receiver never logs. Unity's BroadcastMessage defaults to RequireReceiver.
            foreach (GameObject g in SelfAndDescendants(false).ToArray())
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // ---- find ----

        static IEnumerable<GameObject> ActiveObjects()
        {
            return Object.s_Live.OfType<GameObject>().Where(g => g.activeInHierarchy).ToArray();
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            string[] parts = path.Split('/');
            foreach (GameObject g in ActiveObjects())
            {
                if (g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.parent == null)) return g;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// An undefined tag gives null here, and an empty array in FindGameObjectsWithTag. Unity
        /// throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return ActiveObjects().FirstOrDefault(g => g.m_Tag == tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return ActiveObjects().Where(g => g.m_Tag == tag).ToArray(); }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            Type filter = Type.GetType("UnityEngine.MeshFilter"), renderer = Type.GetType("UnityEngine.MeshRenderer");
            if (filter != null) g.AddComponent(filter);
            if (renderer != null) g.AddComponent(renderer);
            g.AddComponent(type == PrimitiveType.Sphere ? typeof(SphereCollider) : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? typeof(CapsuleCollider)
                : type == PrimitiveType.Plane || type == PrimitiveType.Quad ? typeof(MeshCollider) : typeof(BoxCollider));
            return g;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            EngineLoop.TearDownGameObject(this);
        }

        internal void FinishDestroy()
        {
            foreach (Component c in m_Components.ToArray())
            {
                c.m_Destroyed = true;
                Object.s_Live.Remove(c);
            }
            m_Destroyed = true;
            Object.s_Live.Remove(this);
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
