// The scene SiegeMainScene: what a scene file saved by the engine's editor holds beyond the values set
// by hand. Its serializer writes every serialized list, array and plain serializable class of a
// component, empty when nothing was set, so the game's scripts never meet them null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>Runs <paramref name="build"/> and gives every object it created the serializer's empty values.</summary>
        public static void AsSaved(Action build)
        {
            var before = new HashSet<GameObject>(AllObjects());
            build();
            foreach (GameObject go in AllObjects().Where(g => !before.Contains(g)).ToArray())
                FillSerializedDefaults(go);
        }

        /// <summary>A prefab as saved by the editor: built, then given the serializer's empty values.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            return Make.Prefab(name, go => { build(go); FillSerializedDefaults(go, true); });
        }

        static IEnumerable<GameObject> AllObjects() { return Resources.FindObjectsOfTypeAll(typeof(GameObject)).Cast<GameObject>(); }

        /// <summary>Empty lists, arrays and serializable objects in place of null in the components of <paramref name="go"/> (and its children).</summary>
        public static void FillSerializedDefaults(GameObject go, bool children = false)
        {
            foreach (Component c in children ? go.GetComponentsInChildren<Component>(true) : go.GetComponents<Component>())
                if (c is MonoBehaviour) Fill(c, 0);
        }

        /// <summary>The same for a ScriptableObject made in code.</summary>
        public static T Asset<T>(T asset) where T : ScriptableObject
        {
            Fill(asset, 0);
            return asset;
        }

        internal static void FillDefaults(object obj) { Fill(obj, 0); }

        static void Fill(object obj, int depth)
        {
            if (depth > 7) return;
            for (Type t = obj.GetType(); t != null && t.Assembly != typeof(UnityEngine.Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    if (s_UnsetFields.Contains(t.Name + "." + f.Name)) continue;
                    object value = f.GetValue(obj);
                    if (value == null)
                    {
                        value = EmptyValue(f.FieldType);
                        if (value == null) continue;
                        f.SetValue(obj, value);
                    }
                    if (IsPlainSerializable(f.FieldType)) Fill(value, depth + 1);
                }
            }
        }

        static object EmptyValue(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsPlainSerializable(type))
                return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            return null;
        }

        static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type)
                && type != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && !type.IsGenericType;
        }
    }
}
