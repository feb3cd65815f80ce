// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value preferences kept in memory and
// written to the JSON file EngineLoop.PlayerPrefsFile by Save() (and at EngineLoop.ApplicationQuit).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		private static Store s_Store;
		private static string s_LoadedFrom;

		private static Store Data
		{
			get
			{
				string file = EngineLoop.PlayerPrefsFile;
				// When EngineLoop.PlayerPrefsFile changes, values not yet saved are dropped and
				// the new file is read. Unity keeps one fixed store.
				if (s_Store == null || s_LoadedFrom != file)
				{
					s_LoadedFrom = file;
					s_Store = !string.IsNullOrEmpty(file) && File.Exists(file)
						? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store()
						: new Store();
				}
				return s_Store;
			}
		}

		private static void Remove(string key)
		{
			Store d = Data;
			d.strings.Remove(key);
			d.ints.Remove(key);
			d.floats.Remove(key);
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.strings[key] = value ?? string.Empty;
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.ints[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			Data.floats[key] = value;
		}

		public static string GetString(string key) => GetString(key, string.Empty);
		public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;

		public static bool HasKey(string key)
		{
			Store d = Data;
			return d.strings.ContainsKey(key) || d.ints.ContainsKey(key) || d.floats.ContainsKey(key);
		}

		public static void DeleteKey(string key) => Remove(key);

		public static void DeleteAll()
		{
			Store d = Data;
			d.strings.Clear();
			d.ints.Clear();
			d.floats.Clear();
		}

		public static void Save()
		{
			string file = EngineLoop.PlayerPrefsFile;
			if (string.IsNullOrEmpty(file)) return;
			string dir = Path.GetDirectoryName(file);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(file, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}

		// Forgets the in-memory copy; the next access reads the file again.
		internal static void ResetStandIn()
		{
			s_Store = null;
			s_LoadedFrom = null;
		}
	}
}
