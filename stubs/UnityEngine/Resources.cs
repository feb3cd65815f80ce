// Stand-in for UnityEngine.Resources (Unity engine): assets registered in memory by the host/tests
// (EngineLoop.RegisterResource), else files under EngineLoop.ResourcesFolder: text files
// (.txt .json .bytes .xml .csv .html .yaml) as TextAsset, images (.png .jpg) as Texture2D or Sprite.
// Load gives null where no asset exists. Asking a prefab for a component type gives that component.
// LoadAll gives every asset of the type at the path or under that folder (and its subfolders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };

		internal static void Register(string path, Object asset)
		{
			if (asset is GameObject go && !go.m_IsAsset) EngineLoop.MakeAsset(go);
			s_Registered[Normalize(path)] = asset;
		}

		internal static void ResetStandIn()
		{
			s_Registered.Clear();
			s_Loaded.Clear();
		}

		private static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim('/');

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			if (s_Registered.TryGetValue(key, out Object asset) && asset) return Fit(asset, systemTypeInstance);
			return Fit(LoadFile(key, systemTypeInstance), systemTypeInstance);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			var result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			var keys = new SortedSet<string>(StringComparer.Ordinal);
			foreach (var pair in s_Registered)
				if (InFolder(pair.Key, key) && pair.Value) keys.Add(pair.Key);
			string folder = EngineLoop.ResourcesFolder;
			if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
			{
				string root = Path.GetFullPath(folder);
				var files = new List<string>();
				string dir = Path.Combine(root, key);
				if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				string parent = Path.GetDirectoryName(dir);
				if (key.Length > 0 && Directory.Exists(parent))
					files.AddRange(Directory.GetFiles(parent, Path.GetFileName(dir) + ".*"));
				foreach (string file in files)
				{
					string ext = Path.GetExtension(file).ToLowerInvariant();
					if (Array.IndexOf(TextExtensions, ext) < 0 && Array.IndexOf(ImageExtensions, ext) < 0) continue;
					string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
					keys.Add(rel.Substring(0, rel.Length - ext.Length));
				}
			}
			var result = new List<Object>();
			foreach (string k in keys)
			{
				Object asset = Load(k, systemTypeInstance);
				if (asset && !result.Contains(asset)) result.Add(asset);
			}
			return result.ToArray();
		}

		private static bool InFolder(string assetKey, string folderKey) =>
			folderKey.Length == 0 || assetKey == folderKey || assetKey.StartsWith(folderKey + "/", StringComparison.Ordinal);

		private static Object Fit(Object asset, Type type)
		{
			if (!asset) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			if (asset is Texture2D tex && type == typeof(Sprite))
				return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			return null;
		}

		private static Object LoadFile(string key, Type type)
		{
			string folder = EngineLoop.ResourcesFolder;
			if (string.IsNullOrEmpty(folder) || key.Length == 0) return null;
			bool wantsImage = type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type);
			string cacheKey = key + (type == typeof(Sprite) ? "#sprite" : "");
			if (s_Loaded.TryGetValue(cacheKey, out Object cached) && cached) return cached;
			Object loaded = null;
			if (!wantsImage)
			{
				foreach (string ext in TextExtensions)
				{
					string file = Path.Combine(folder, key + ext);
					if (!File.Exists(file)) continue;
					loaded = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
					break;
				}
			}
			if (loaded == null && (wantsImage || type == typeof(Object)))
			{
				foreach (string ext in ImageExtensions)
				{
					string file = Path.Combine(folder, key + ext);
					if (!File.Exists(file)) continue;
					var tex = new Texture2D(2, 2) { name = Path.GetFileName(key) };
					if (!tex.LoadImage(File.ReadAllBytes(file))) break;
					loaded = type == typeof(Sprite)
						? Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f))
						: (Object)tex;
					if (loaded is Sprite sp) sp.name = tex.name;
					break;
				}
			}
			if (loaded != null) s_Loaded[cacheKey] = loaded;
			return loaded;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// GameObjects and components are ignored silently; Unity's UnloadAsset rejects them
			// with an error saying it may only be used on individual assets.
			if (assetToUnload is GameObject || assetToUnload is Component) return;
			foreach (var pair in new List<KeyValuePair<string, Object>>(s_Loaded))
				if (ReferenceEquals(pair.Value, assetToUnload)) s_Loaded.Remove(pair.Key);
		}

		/// <summary>
		/// Nothing is freed, not even the cached file assets in s_Loaded, and the callback reports
		/// done on its first run; Unity's call unloads the assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(op => true);
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset() : this(string.Empty) { }

		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty); }

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}
}
