// Stand-in for the engine's UnityEngine.ScriptableObject: a data object; CreateInstance calls its
// Awake and OnEnable as the engine does.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Creates a data object by type or class name, then calls its Awake and OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)EngineSerialization.NewInstance(type);
            EngineLoop.CallPlain(so, "Awake");
            EngineLoop.CallPlain(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
    }
}
