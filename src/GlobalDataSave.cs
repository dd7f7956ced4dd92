/*
 * Stores int, float and string values by key in a binary file whose path comes from the save
 * system's file manager. The values are kept in memory in three dictionaries, and a shared key set
 * records which keys exist. Reads fall back to Unity PlayerPrefs when the file-backed dictionaries
 * lack a key. Every set or delete rewrites the whole file. On first use the static constructor
 * loads the existing file, or writes an empty one if none exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Works just like (should be used instead) Unity's <see cref="PlayerPrefs"/> but saves data to different file and doesn't support bools bc you should use ints instead.
/// </summary>
public static class GlobalDataSave
{
    public static string PathToFile { get; private set; }
    private const string _empty = "";
    /// <summary>
    /// There is one dictionary per value type. A key set under two different types lives in both
    /// dictionaries but appears once in _keysCache.
    /// </summary>
    private static Dictionary<string, int> _globalIntData;
    private static Dictionary<string, float> _globalFloatData;
    private static Dictionary<string, string> _globalStringData;

    /// <summary>
    /// Tracks the keys from all three dictionaries so HasKey needs a single lookup. It is created
    /// by DeleteAll, so the constructor must call DeleteAll before anything reads it.
    /// </summary>
    private static HashSet<string> _keysCache;

    static GlobalDataSave()
    {
        _globalIntData = new Dictionary<string, int>();
        _globalFloatData = new Dictionary<string, float>();
        _globalStringData = new Dictionary<string, string>();
        PathToFile = StaticTagFinder.SaveGameSystem.FileManager.GetGlobalDataFilePath;
        // Resetting here creates _keysCache, which the field initializers above leave unset.
        DeleteAll();
        if (File.Exists(StaticTagFinder.SaveGameSystem.FileManager.GetGlobalDataFilePath))
        {
            LoadFromFile();
        }
        else
        {
            SetPathToFile(StaticTagFinder.SaveGameSystem.FileManager.GetGlobalDataFilePath);
            // With no file yet, this writes three zero counts, which creates an empty but loadable
            // file.
            Save();
        }
    }

    public static void SetPathToFile(string path)
    {
        PathToFile = path;
    }

    public static bool HasKey(string key)
    {
        // This reports only keys held in this store. A value that is reachable only through the
        // PlayerPrefs fallback returns false.
        return _keysCache.Contains(key);
    }

    public static void DeleteAll()
    {
        _globalIntData = new Dictionary<string, int>();
        _globalFloatData = new Dictionary<string, float>();
        _globalStringData = new Dictionary<string, string>();
        _keysCache = new HashSet<string>();
    }

    public static bool DeleteKey(string key)
    {
        // Removes the key from the cache and then only from the first dictionary that holds it,
        // checked in int, float, string order.
        if (!_keysCache.Contains(key))
        {
            return false;
        }
        _keysCache.Remove(key);
        if (_globalIntData.ContainsKey(key))
        {
            _globalIntData.Remove(key);
            Save();
            return true;
        }
        if (_globalFloatData.ContainsKey(key))
        {
            _globalFloatData.Remove(key);
            Save();
            return true;
        }
        if (_globalStringData.ContainsKey(key))
        {
            _globalStringData.Remove(key);
            Save();
            return true;
        }
        return false;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        if (_globalIntData.ContainsKey(key))
        {
            return _globalIntData[key];
        }
        // A key missing from the file data is looked up in PlayerPrefs, and the given default is
        // used when PlayerPrefs lacks it too.
        defaultValue = PlayerPrefs.GetInt(key, defaultValue);
        return defaultValue;
    }

    public static bool TryToGetInt(string key, out int value, int defaultValue = 0)
    {
        if (_globalIntData.ContainsKey(key))
        {
            value = _globalIntData[key];
            return true;
        }
        value = PlayerPrefs.GetInt(key, defaultValue);
        // Returns false whenever the key is not file-backed, even if value was filled from
        // PlayerPrefs.
        return false;
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        if (_globalFloatData.ContainsKey(key))
        {
            return _globalFloatData[key];
        }
        defaultValue = PlayerPrefs.GetFloat(key, defaultValue);
        return defaultValue;
    }

    public static bool TryToGetFloat(string key, out float value, float defaultValue = 0f)
    {
        if (_globalFloatData.ContainsKey(key))
        {
            value = _globalFloatData[key];
            return true;
        }
        value = PlayerPrefs.GetFloat(key, defaultValue);
        return false;
    }

    public static string GetString(string key, string defaultValue = _empty)
    {
        if (_globalStringData.ContainsKey(key))
        {
            return _globalStringData[key];
        }
        defaultValue = PlayerPrefs.GetString(key, defaultValue);
        return defaultValue;
    }

    public static bool TryToGetString(string key, out string value, string defaultValue = _empty)
    {
        if (_globalStringData.ContainsKey(key))
        {
            value = _globalStringData[key];
            return true;
        }
        value = PlayerPrefs.GetString(key, defaultValue);
        return false;
    }

    public static void SetInt(string key, int value)
    {
        Set<int>(key, value, _globalIntData);
    }

    public static void SetFloat(string key, float value)
    {
        Set<float>(key, value, _globalFloatData);
    }

    public static void SetString(string key, string value)
    {
        Set<string>(key, value, _globalStringData);
    }

    /// <summary>
    /// The key is added to the cache and the value is inserted or overwritten. The file is then
    /// rewritten, so each set costs one full save.
    /// </summary>
    private static void Set<T>(string key, T value, Dictionary<string, T> dic)
    {
        _keysCache.Add(key);
        if (dic.ContainsKey(key))
        {
            dic[key] = value;
        }
        else
        {
            dic.Add(key, value);
        }
        Save();
    }

    public static void Save()
    {
        // FileMode.Create truncates the file. The layout is an int count followed by key/value
        // pairs for ints, then floats, then strings, with length-prefixed strings. For example, a
        // single int "a" = 5 gives count 1, the bytes 1 and 'a', the value 5, and then two zero
        // counts, for 18 bytes in total.
        using (FileStream fileStream = new FileStream(PathToFile, FileMode.Create))
        {
            BinaryWriter writer = new BinaryWriter(fileStream);
            writer.Write(_globalIntData.Count);
            foreach (var item in _globalIntData)
            {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }
            writer.Write(_globalFloatData.Count);
            foreach (var item in _globalFloatData)
            {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }
            writer.Write(_globalStringData.Count);
            foreach (var item in _globalStringData)
            {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }
        }
    }

    public static void LoadFromFile()
    {
        // Clearing first makes the load replace the in-memory contents instead of merging with
        // them.
        DeleteAll();
        int count;
        string key;
        int tmpInt;
        float tmpFloat;
        string tmpString;
        using (FileStream fileStream = new FileStream(PathToFile, FileMode.Open))
        {
            BinaryReader reader = new BinaryReader(fileStream);
            // The sections are read in the same int, float, string order that Save writes them.
            // Dictionary.Add throws if one section repeats a key.
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                key = reader.ReadString();
                tmpInt = reader.ReadInt32();
                _keysCache.Add(key);
                _globalIntData.Add(key, tmpInt);
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                key = reader.ReadString();
                tmpFloat = reader.ReadSingle();
                _keysCache.Add(key);
                _globalFloatData.Add(key, tmpFloat);
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                key = reader.ReadString();
                tmpString = reader.ReadString();
                _keysCache.Add(key);
                _globalStringData.Add(key, tmpString);
            }
        }
    }

    public static void DebugMe()
    {
        // Builds one text block listing the three dictionaries by type and sends it to the Unity
        // console.
        StringBuilder str = new StringBuilder();
        str.Append("Ints:");
        str.AppendLine();
        foreach (var item in _globalIntData)
        {
            str.AppendLine(string.Format("{0} : {1}", item.Key, item.Value));
        }
        str.AppendLine();
        str.Append("Floats:");
        str.AppendLine();
        foreach (var item in _globalFloatData)
        {
            str.AppendLine(string.Format("{0} : {1}", item.Key, item.Value));
        }
        str.AppendLine();
        str.Append("Strings:");
        str.AppendLine();
        foreach (var item in _globalStringData)
        {
            str.AppendLine(string.Format("{0} : {1}", item.Key, item.Value));
        }
        Debug.Log(str.ToString());
    }
}
