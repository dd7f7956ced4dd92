// Stand-in for the engine's UnityEngine.Shader: Find returns one named shader object per name (nothing is
// compiled); PropertyToID gives a stable id per property name; the global properties are kept by value.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        internal static readonly MaterialProperties s_Globals = new MaterialProperties();

        static Shader()
        {
            EngineHost.AddResetAction(() => { s_Found.Clear(); s_Globals.Clear(); });
        }

        Shader() { }

        /// <summary>The shader with this name (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any name, even one no shader has, gives a new named shader here and is stored for
            // later calls, whereas Unity's Shader.Find gives null for a shader it cannot find.
            if (!s_Found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                s_Found[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Names.Count + 1;
                s_Ids[name] = id;
                s_Names.Add(name);
            }
            return id;
        }

        internal static string IdToName(int id) { return id >= 1 && id <= s_Names.Count ? s_Names[id - 1] : "#" + id; }

        public static void SetGlobalFloat(string name, float value) { s_Globals.SetFloat(name, value); }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals.SetFloat(IdToName(nameID), value); }
        public static void SetGlobalInt(string name, int value) { s_Globals.SetFloat(name, value); }
        public static void SetGlobalInt(int nameID, int value) { s_Globals.SetFloat(IdToName(nameID), value); }
        public static void SetGlobalColor(string name, Color value) { s_Globals.SetVector(name, value); }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals.SetVector(IdToName(nameID), value); }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals.SetVector(name, value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals.SetVector(IdToName(nameID), value); }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals.SetTexture(name, value); }
        public static void SetGlobalTexture(int nameID, Texture value) { s_Globals.SetTexture(IdToName(nameID), value); }
        public static void SetGlobalVectorArray(string name, Vector4[] values) { s_Globals.SetVectorArray(name, values); }
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) { s_Globals.SetVectorArray(IdToName(nameID), values); }
    }
}
