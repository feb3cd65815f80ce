// Stand-in for UnityEngine.SceneManagement (Unity engine): Scene, SceneManager, LoadSceneMode.
// Scenes are a registry by name: loading a name creates the scene, filled by the builder the host or a
// test registered with EngineLoop.RegisterScene (empty otherwise). New GameObjects go into the active
// scene; DontDestroyOnLoad objects live in a scene of their own that is never unloaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		private static int s_NextHandle;

		public readonly int handle = ++s_NextHandle;
		public string name;
		public int buildIndex = -1;
		public bool isLoaded;
	}

	public struct Scene : IEquatable<Scene>
	{
		private readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		internal SceneData Data => m_Data;

		public int handle => m_Data != null ? m_Data.handle : 0;
		public string name => m_Data?.name;
		/// <summary>
		/// The path is built from the name under a fixed Assets/Scenes folder; Unity gives the path
		/// of the actual scene asset.
		/// </summary>
		public string path => m_Data != null ? "Assets/Scenes/" + m_Data.name + ".unity" : null;
		public int buildIndex => m_Data != null ? m_Data.buildIndex : -1;
		public bool isLoaded => m_Data != null && m_Data.isLoaded;
		public bool IsValid() => m_Data != null;
		public int rootCount => m_Data != null ? EngineLoop.RootsOf(m_Data).Count() : 0;

		public GameObject[] GetRootGameObjects() =>
			m_Data != null && m_Data.isLoaded ? EngineLoop.RootsOf(m_Data).ToArray() : new GameObject[0];

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			rootGameObjects.AddRange(GetRootGameObjects());
		}

		public static bool operator ==(Scene lhs, Scene rhs) => ReferenceEquals(lhs.m_Data, rhs.m_Data);
		public static bool operator !=(Scene lhs, Scene rhs) => !ReferenceEquals(lhs.m_Data, rhs.m_Data);
		public bool Equals(Scene other) => ReferenceEquals(m_Data, other.m_Data);
		public override bool Equals(object other) => other is Scene s && Equals(s);
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		private static readonly List<SceneData> s_Loaded = new List<SceneData>();
		private static SceneData s_Active;
		private static SceneData s_DontDestroy;
		private static SceneData s_Building;
		private static int s_NextBuildIndex;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static int sceneCount
		{
			get
			{
				EnsureFirstScene();
				return s_Loaded.Count;
			}
		}

		private static void EnsureFirstScene()
		{
			if (s_Active != null) return;
			s_Active = new SceneData { name = EngineLoop.FirstSceneName, buildIndex = s_NextBuildIndex++, isLoaded = true };
			s_Loaded.Add(s_Active);
		}

		internal static SceneData SceneForNewObjects()
		{
			if (s_Building != null) return s_Building;
			EnsureFirstScene();
			return s_Active;
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (root.m_IsAsset) return;
			if (s_DontDestroy == null) s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
			foreach (GameObject g in root.transform.SelfAndDescendants()) g.m_Scene = s_DontDestroy;
		}

		internal static void ResetStandIn()
		{
			s_Loaded.Clear();
			s_Active = null;
			s_DontDestroy = null;
			s_Building = null;
			s_NextBuildIndex = 0;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}

		public static Scene GetActiveScene()
		{
			EnsureFirstScene();
			return new Scene(s_Active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			EnsureFirstScene();
			SceneData d = scene.Data;
			if (d == null || !d.isLoaded || !s_Loaded.Contains(d)) return false;
			if (d == s_Active) return true;
			Scene previous = new Scene(s_Active);
			s_Active = d;
			activeSceneChanged?.Invoke(previous, scene);
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			EnsureFirstScene();
			return new Scene(s_Loaded.FirstOrDefault(s => s.name == name));
		}

		public static Scene GetSceneAt(int index)
		{
			EnsureFirstScene();
			if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Index out of range");
			return new Scene(s_Loaded[index]);
		}

		// Unity completes LoadScene in the next frame.
		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		// The operation reaches progress 0.9 on the next frame and activates the scene on a following
		// frame once allowSceneActivation is true.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			EnsureFirstScene();
			int frames = 0;
			return new AsyncOperation(op =>
			{
				frames++;
				if (frames == 1)
				{
					op.progress = 0.9f;
					return false;
				}
				if (!op.allowSceneActivation) return false;
				Activate(sceneName, mode);
				return true;
			});
		}

		private static void Activate(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_Loaded.ToArray()) Unload(old, false);
			}
			// Like the first scene, each load takes the next number of a running counter, so
			// loading one name twice gives two indices; Unity reads the index from the build
			// settings list, the same on every load.
			var data = new SceneData { name = sceneName, buildIndex = s_NextBuildIndex++, isLoaded = true };
			s_Loaded.Add(data);
			Scene scene = new Scene(data);
			SceneData previousActive = s_Active;
			if (mode == LoadSceneMode.Single) s_Active = data;
			Action<Scene> builder = EngineLoop.SceneBuilder(sceneName);
			if (builder != null)
			{
				SceneData outer = s_Building;
				s_Building = data;
				try
				{
					builder(scene);
				}
				finally
				{
					s_Building = outer;
				}
			}
			sceneLoaded?.Invoke(scene, mode);
			if (mode == LoadSceneMode.Single)
				activeSceneChanged?.Invoke(new Scene(previousActive), scene);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) =>
			UnloadSceneAsync(new Scene(s_Loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex)));

		// Unity refuses to unload a scene that is not loaded or the last loaded one (returns null).
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData d = scene.Data;
			if (d == null || !d.isLoaded || !s_Loaded.Contains(d) || s_Loaded.Count <= 1) return null;
			return new AsyncOperation(op =>
			{
				Unload(d, true);
				return true;
			});
		}

		private static void Unload(SceneData d, bool pickNewActive)
		{
			if (!d.isLoaded) return;
			foreach (GameObject root in EngineLoop.RootsOf(d).ToList()) EngineLoop.DestroyNow(root);
			d.isLoaded = false;
			s_Loaded.Remove(d);
			sceneUnloaded?.Invoke(new Scene(d));
			if (d == s_Active && pickNewActive && s_Loaded.Count > 0)
			{
				s_Active = s_Loaded[0];
				activeSceneChanged?.Invoke(new Scene(d), new Scene(s_Active));
			}
		}
	}
}
