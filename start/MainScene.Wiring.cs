// The scene SiegeMainScene: the objects under a component that its inspector references point at.
// In the engine's editor a panel's fields point at its child objects (texts, buttons, holders, inner
// panels) and at prefabs in the asset folders; Wire builds these from the field types: a child object
// named after the field holding the referenced component, or a prefab (outside the scene) for the
// fields that the game's code instantiates. A reference to a component placed elsewhere in the scene
// (Place) points at that one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        static readonly Dictionary<Type, Component> s_Placed = new Dictionary<Type, Component>();

        /// <summary>The prefabs made for references (one asset for each type and field name, as in the asset folders).</summary>
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        /// <summary>Fields the game instantiates although their names do not say "Prefab".</summary>
        static readonly HashSet<string> s_PrefabFields = new HashSet<string>
        {
            "Arrow", "EndScrollSpacer", "MoveIndicator", "ObjectToBeSpawned", "ShootObject", "SoundObject", "TemporaryVision",
            "UiAnimalStatus", "UiBuildingProgressBar", "UiButtonGlow", "UiCharacterCard", "UiCharacterProgressBar", "UiAnimalHungerIndicator",
        };

        /// <summary>World objects (characters, enemies, piles, projectiles): built by hand where the game needs them.</summary>
        static readonly HashSet<string> s_WorldTypes = new HashSet<string>
        {
            "Character", "InteractiveObjectBase", "Building", "TemplateObject", "RottingCorpse", "EnemyPatrolFight", "EnemySearchpoint",
            "EnemyWaypoint", "BastionArrowProjectile", "TrebuchetProjectile", "AiSpeech", "CharacterSpeech",
        };

        /// <summary>A UI prefab holding <typeparamref name="T"/>, its references wired as the editor's prefab has them.</summary>
        public static T UiPrefab<T>(string name) where T : Component
        {
            GameObject p = MakePrefabObject(name, true, go =>
            {
                T c = go.AddComponent<T>();
                Dress(c);
                Wire(c, 5, new List<Type> { typeof(T) }, true, go.transform);
            });
            return p.GetComponent<T>();
        }

        static bool IsWorldType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (s_WorldTypes.Contains(t.Name)) return true;
            return false;
        }

        /// <summary>
        /// Fields the editor leaves as the scripts make them: an inventory's button belongs to the UI that shows it; the
        /// fog-of-war grid is built by its manager (which runs in the editor too) with its sixteen viewer slots.
        /// </summary>
        static readonly HashSet<string> s_UnsetFields = new HashSet<string> { "Inventory.InventoryButton", "FowManager.MainGrid" };

        /// <summary>Marks <paramref name="c"/> as the scene's one object of its type: references of that type elsewhere point at it.</summary>
        public static T Place<T>(T c) where T : Component
        {
            s_Placed[c.GetType()] = c;
            return c;
        }

        static bool IsPrefabField(FieldInfo f)
        {
            return f.Name.Contains("Prefab") || f.Name.Contains("Prefb") || f.Name.EndsWith("Ref") || s_PrefabFields.Contains(f.Name);
        }

        /// <summary>Fills the null references of <paramref name="c"/> (and, to <paramref name="depth"/> levels, of what it creates).</summary>
        public static T Wire<T>(T c, int depth = 7) where T : Component
        {
            Wire(c, depth, new List<Type> { c.GetType() }, false, null);
            return c;
        }

        /// <summary>Wires every script of a prefab: a reference to a game type held elsewhere in the prefab points at that component.</summary>
        public static void WirePrefab(GameObject root, int depth = 2)
        {
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (c.GetType().Assembly != typeof(Component).Assembly)
                    Wire(c, depth, new List<Type> { c.GetType() }, true, root.transform);
        }

        static void Wire(Component c, int depth, List<Type> chain, bool inPrefab, Transform linkRoot)
        {
            if (depth <= 0) return;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    if (f.IsDefined(typeof(HideInInspector), true) || s_UnsetFields.Contains(t.Name + "." + f.Name)) continue;
                    if (f.GetValue(c) as UnityEngine.Object != null) continue;
                    object value = Referenced(c, f, depth, chain, inPrefab, linkRoot);
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        static object Referenced(Component owner, FieldInfo f, int depth, List<Type> chain, bool inPrefab, Transform linkRoot)
        {
            Type type = f.FieldType;
            bool prefab = IsPrefabField(f);
            if (type == typeof(GameObject))
                return prefab ? MakePrefabObject(f.Name, owner.transform is RectTransform, null) : Make.Child(owner.transform, f.Name);
            if (type == typeof(Transform))
                return prefab ? null : Make.Child(owner.transform, f.Name).transform;
            if (type == typeof(RectTransform))
                return prefab ? null : Make.Child(owner.transform, f.Name, typeof(RectTransform)).transform;
            if (!typeof(Component).IsAssignableFrom(type) && typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                return Resources.Load(f.Name, type);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            Component placed;
            if (s_Placed.TryGetValue(type, out placed) && placed != null) return placed;
            if (linkRoot != null && type.Assembly != typeof(Component).Assembly)
            {
                placed = linkRoot.GetComponentsInChildren<Component>(true).FirstOrDefault(x => type.IsInstanceOfType(x));
                if (placed != null) return placed;
            }
            for (Transform up = owner.transform; up != null; up = up.parent)
            {
                Component above = up.GetComponents<Component>().FirstOrDefault(x => type.IsInstanceOfType(x));
                if (above != null) return above;
            }
            if (chain.Contains(type)) return null;
            if (IsWorldType(type)) return null;
            var next = new List<Type>(chain) { type };
            if (prefab)
            {
                string key = type.FullName + "/" + f.Name;
                GameObject p;
                if (!s_Prefabs.TryGetValue(key, out p) || p == null)
                {
                    p = MakePrefabObject(f.Name, owner.transform is RectTransform || IsUiType(type), go =>
                    {
                        Component pc = go.GetComponent(type) ?? go.AddComponent(type);
                        Dress(pc);
                        Wire(pc, depth - 1, next, true, go.transform);
                    });
                    s_Prefabs[key] = p;
                }
                return p.GetComponent(type);
            }
            GameObject child = IsUiType(type) ? Make.Child(owner.transform, f.Name, typeof(RectTransform)) : Make.Child(owner.transform, f.Name);
            Component added = child.GetComponent(type) ?? child.AddComponent(type);
            Dress(added);
            Listen(owner, f.Name, added as UnityEngine.UI.Button, inPrefab);
            Wire(added, depth - 1, next, inPrefab, linkRoot);
            return added;
        }

        /// <summary>What a UI element made in the editor comes with: a selectable's image, an image's sprite.</summary>
        static void Dress(Component c)
        {
            var selectable = c as UnityEngine.UI.Selectable;
            if (selectable != null && selectable.targetGraphic == null)
                selectable.targetGraphic = c.GetComponent<UnityEngine.UI.Image>() ?? c.gameObject.AddComponent<UnityEngine.UI.Image>();
            var image = c.GetComponent<UnityEngine.UI.Image>();
            if (image != null && image.sprite == null) image.sprite = Resources.Load<Sprite>(c.gameObject.name);
        }

        /// <summary>
        /// The click of a button field "XButton" calls the owner's method "XClick" or "XButtonClick" (public, no
        /// arguments), as the persistent listener the editor stores with the button; in a prefab it is stored with the
        /// button, so that each copy calls its own owner.
        /// </summary>
        static void Listen(Component owner, string field, UnityEngine.UI.Button button, bool inPrefab)
        {
            if (button == null || !field.EndsWith("Button")) return;
            string stem = field.Substring(0, field.Length - "Button".Length);
            foreach (string name in new[] { stem + "Click", field + "Click", stem + "Clicked", field + "Clicked" })
            {
                MethodInfo m = owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (m == null) continue;
                if (inPrefab) { PersistentCall.Add(button, "onClick", owner, m.Name); return; }
                button.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), owner, m));
                return;
            }
        }

        static bool IsUiType(Type type)
        {
            return type.Name.StartsWith("Ui") || type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro";
        }

        static GameObject MakePrefabObject(string name, bool ui, Action<GameObject> build)
        {
            Action<GameObject> all = go => { if (build != null) build(go); FillSerializedDefaults(go, true); };
            return ui ? Make.UiPrefab(name, all) : Make.Prefab(name, all);
        }
    }
}
