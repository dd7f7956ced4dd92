/*
 * Keeps the key bindings, each game action mapped to a main and an alternative key, in a
 * tab-separated text file. The static constructor runs on first use: it resolves the file path,
 * writes the default bindings if the file is missing, and then loads the file into the private
 * dictionary. Save only writes the file; it does not update the in-memory table.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public static class KeyBindsData {
	static KeyBindsData () {
		// The dictionary must exist before LoadFromFile adds to it.
		_keys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> ();
		PathToFile = StaticTagFinder.SaveGameSystem.FileManager.GetKeyBindsFilePath;
		if (File.Exists (StaticTagFinder.SaveGameSystem.FileManager.GetKeyBindsFilePath)) {
			LoadFromFile ();
		} else {
			PathToFile = StaticTagFinder.SaveGameSystem.FileManager.GetKeyBindsFilePath;
			// A missing file is first created with the default bindings, so LoadFromFile always
			// has a file to read.
			Save ();
			LoadFromFile ();
		}
	}

	public static string PathToFile { get; private set; }

	private static Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> _keys;
	public static Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> Keys {
		get {
			// Returns a new dictionary with new Pair objects, so callers can edit the result
			// without changing the loaded bindings.
			Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> returnDic = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> ();
			foreach (var kvp in _keys) {
				returnDic.Add (kvp.Key, new Pair<KeyCode, KeyCode> (kvp.Value.First, kvp.Value.Second));
			}
			return returnDic;
		}
	}

	public static void Save (Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> keys = null) {
		if (keys == null) {
			// With no argument, the defaults from SiegeInput.DicGetDefaultKeys are copied and
			// written.
			keys = new Dictionary<SiegeKeyCode, Pair<KeyCode, KeyCode>> ();
			foreach (var kvp in SiegeInput.DicGetDefaultKeys ()) {
				keys.Add (kvp.Key, new Pair<KeyCode, KeyCode> (kvp.Value.First, kvp.Value.Second));
			}
		}

		// StreamWriter with a path replaces any existing file content.
		StreamWriter writer = new StreamWriter (PathToFile);
		foreach (var kvp in keys) {
			// One line per action: action name, main key and alternative key, separated by tabs;
			// enum values are written by their names.
			writer.WriteLine (string.Format ("{0}\t{1}\t{2}", kvp.Key, kvp.Value.First, kvp.Value.Second));
		}
		writer.Close ();
	}

	public static void LoadFromFile () {
		string output = string.Empty;
		using (StreamReader reader = new StreamReader (PathToFile)) {
			output = reader.ReadToEnd ();
		}
		using (StreamReader reader = new StreamReader (PathToFile)) {
			string line;
			// Lines without exactly three fields, or with a name not defined in its enum, are
			// skipped without error; Enum.IsDefined with a string matches names only, so numbers
			// are skipped as well.
			while ((line = reader.ReadLine ()) != null) {
				string[] words = line.Split ('\t');

				// SiegeKeyCode
				if (words.Length == 3 && System.Enum.IsDefined (typeof(SiegeKeyCode), words [0])) {
					SiegeKeyCode siegeKeyCode = (SiegeKeyCode)System.Enum.Parse (typeof(SiegeKeyCode), words [0]);
					// KeyCode
					if (System.Enum.IsDefined (typeof(KeyCode), words [1])) {
						KeyCode keyCode = (KeyCode)System.Enum.Parse (typeof(KeyCode), words [1]);
						// AlternativeKeyCode
						if (System.Enum.IsDefined (typeof(KeyCode), words [2])) {
							KeyCode alterKeyCode = (KeyCode)System.Enum.Parse (typeof(KeyCode), words [2]);

							// _keys is not cleared before loading, and Dictionary.Add throws if an
							// action name already present appears again.
							_keys.Add (siegeKeyCode, new Pair<KeyCode, KeyCode> (keyCode, alterKeyCode));
						}
					}
				}
			}
		}
	}
}
