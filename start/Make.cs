// Small builders for the scenes' objects: what a scene file or a prefab holds in the engine's editor
// (objects, components, the inspector's references, buttons whose click calls a method of the game).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Make
    {
        /// <summary>A root object of the scene being built, with the given components.</summary>
        public static GameObject Root(string name, params Type[] components) { return new GameObject(name, components); }

        /// <summary>A root object holding one component, which is returned.</summary>
        public static T Root<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

        /// <summary>A child object; under a UI object it is a UI object too.</summary>
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            bool ui = parent is RectTransform;
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A child object holding one component, which is returned.</summary>
        public static T Child<T>(Transform parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

        /// <summary>A child object with a text label.</summary>
        public static Text Label(Transform parent, string name, string text)
        {
            Text t = Child<Text>(parent, name);
            t.text = text;
            return t;
        }

        /// <summary>A button whose click calls <paramref name="onClick"/>, as a persistent listener set in the editor does.</summary>
        public static Button Button(Transform parent, string name, UnityAction onClick)
        {
            GameObject go = Child(parent, name, typeof(Image));
            Button b = go.AddComponent<Button>();
            b.targetGraphic = go.GetComponent<Image>();
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>A screen-space canvas with its scaler and raycaster.</summary>
        public static Canvas Canvas(string name, string tag)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            if (tag != null) go.tag = tag;
            RectTransform rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            return go.GetComponent<Canvas>();
        }

        /// <summary>The event system every UI scene holds.</summary>
        public static EventSystem EventSystem()
        {
            GameObject go = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            return go.GetComponent<EventSystem>();
        }

        /// <summary>A prefab (outside the scene, its scripts not running) that the inspector points at.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            return EngineHost.MakePrefab(() =>
            {
                GameObject go = new GameObject(name);
                build(go);
                return go;
            });
        }

        /// <summary>A UI prefab (its root is a UI object).</summary>
        public static GameObject UiPrefab(string name, Action<GameObject> build)
        {
            return EngineHost.MakePrefab(() =>
            {
                GameObject go = new GameObject(name, typeof(RectTransform));
                build(go);
                return go;
            });
        }
    }
}
