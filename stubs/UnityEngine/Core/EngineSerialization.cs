// Stand-in for the engine's serializer: which fields of an object are serialized (public or
// [SerializeField], not [NonSerialized], static, const or readonly, of a serializable type), and
// Instantiate's copy of them (a null string becomes the empty string), with references inside the copied hierarchy
// pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineSerialization
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object NewInstance(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsEngineBookkeeping(FieldInfo f)
        {
            Type d = f.DeclaringType;
            return d == typeof(Object) || d == typeof(Component) || d == typeof(MonoBehaviour) || d == typeof(GameObject)
                || d == typeof(Transform) || d == typeof(ScriptableObject);
        }

        /// <summary>The fields the engine would serialize for this type. The stand-ins' own types keep all their state.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || IsEngineBookkeeping(f)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool stub = f.DeclaringType.Assembly == s_Stubs;
                    if (!stub)
                    {
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                    }
                    list.Add(f);
                }
            }
            result = list.ToArray();
            s_Fields[type] = result;
            return result;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array of arrays or of lists passes here whenever its innermost element type
            // passes, unlike Unity, which does not serialize a collection nested directly inside
            // another collection.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable || t.Assembly == s_Stubs && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        /// <summary>Copies the serialized fields of <paramref name="src"/> into <paramref name="dst"/>.</summary>
        internal static void CopyFields(object src, object dst, IDictionary<Object, Object> map)
        {
            // The copied component's own OnBeforeSerialize and OnAfterDeserialize are not called
            // here, only those of nested plain objects in CopyValue, unlike Unity, which runs them
            // for a MonoBehaviour implementing ISerializationCallbackReceiver when it is
            // instantiated.
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
            if (src is Behaviour sb && dst is Behaviour db) db.SetEnabledSilently(sb.enabled);
        }

        /// <summary>A copy of a serialized value; a null string is copied as the empty string, as the engine serializes it.</summary>
        static object CopyValue(object value, Type declared, IDictionary<Object, Object> map, int depth)
        {
            // A null field of a serializable class, array or list type stays null in the copy in
            // this stub, unlike Unity, which deserializes such a field as a new instance or an
            // empty collection.
            if (value == null) return declared == typeof(string) ? string.Empty : null;
            if (value is Object uo)
            {
                Object mapped;
                return map != null && map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t)) return value;
            if (depth > 10) return null;
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t);
                Type e = t.GetGenericArguments()[0];
                foreach (object item in list) copy.Add(CopyValue(item, e, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && t.Assembly == s_Stubs) return value;
            if (!IsSerializableType(t)) return value;
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            object clone = NewInstance(t);
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(clone, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            (clone as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return clone;
        }
    }

    /// <summary>Instantiate: copies a GameObject hierarchy (or a single object) and starts the copy's scripts.</summary>
    internal static class EngineClone
    {
        internal static object NewComponent(Type type) { return EngineSerialization.NewInstance(type); }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy;
            EngineLoop.s_Suspend++;
            int asset = Resources.s_CreatingAsset;
            Resources.s_CreatingAsset = 0;
            try
            {
                copy = CloneTree(srcGo, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) EngineSerialization.CopyFields(sc, pair.Value, map);
                copy.name = srcGo.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally
            {
                EngineLoop.s_Suspend--;
                Resources.s_CreatingAsset = asset;
            }
            if (copy.activeInHierarchy) EngineLoop.OnHierarchyActivated(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            CopyTransform(src.transform, dst.transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)EngineSerialization.NewInstance(c.GetType());
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(cc.transform);
            }
            return dst;
        }

        static void CopyTransform(Transform src, Transform dst)
        {
            dst.localPosition = src.localPosition;
            dst.localRotation = src.localRotation;
            dst.localScale = src.localScale;
            if (src is RectTransform sr && dst is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin;
                dr.anchorMax = sr.anchorMax;
                dr.pivot = sr.pivot;
                dr.sizeDelta = sr.sizeDelta;
            }
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)EngineSerialization.NewInstance(original.GetType());
            EngineSerialization.CopyFields(original, copy, null);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                EngineLoop.CallPlain(copy, "Awake");
                EngineLoop.CallPlain(copy, "OnEnable");
            }
            return copy;
        }
    }
}
