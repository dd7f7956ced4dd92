// Stand-in for the engine's UnityEngine.PlayerPrefs: key/value preferences kept in the file
// PlayerPrefs.txt under persistentDataPath (one "key<TAB>type<TAB>value" a line).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only reads are offered, and each one reads the file anew; Unity's PlayerPrefs also sets,
    /// deletes and saves keys and serves reads from memory.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> Read(out Dictionary<string, string> types)
        {
            var values = new Dictionary<string, string>();
            types = new Dictionary<string, string>();
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (!File.Exists(file)) return values;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3) continue;
                types[parts[0]] = parts[1];
                values[parts[0]] = parts[2];
            }
            return values;
        }

        static bool TryGet(string key, string type, out string value)
        {
            Dictionary<string, string> types;
            Dictionary<string, string> values = Read(out types);
            string t;
            value = null;
            return values.TryGetValue(key, out value) && types.TryGetValue(key, out t) && t == type;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string v; int r;
            return TryGet(key, "int", out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            string v; float r;
            return TryGet(key, "float", out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return TryGet(key, "string", out v) ? v : defaultValue;
        }
    }
}
