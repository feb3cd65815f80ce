// Stand-in API (not in Unity): the frame loop and settings of the Unity engine stand-in. The host and
// the tests drive the game with RunFrame, point the data folders at this machine, and register scenes
// and resources. It sends Unity's messages to MonoBehaviours (found by reflection, private and
// base-class methods included, the most-derived declaration wins), runs coroutines and async operations
// and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// ---- settings ----

		private static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "unity-standin");

		/// <summary>Application.persistentDataPath.</summary>
		public static string PersistentDataPath = Path.Combine(TempRoot, "persistent");
		/// <summary>Application.streamingAssetsPath.</summary>
		public static string StreamingAssetsPath = Path.Combine(TempRoot, "StreamingAssets");
		/// <summary>Application.dataPath.</summary>
		public static string DataPath = Path.Combine(TempRoot, "Data");
		/// <summary>Application.temporaryCachePath.</summary>
		public static string TemporaryCachePath = Path.Combine(TempRoot, "cache");
		/// <summary>File PlayerPrefs are kept in (JSON).</summary>
		public static string PlayerPrefsFile = Path.Combine(TempRoot, "playerprefs.json");
		/// <summary>Folder Resources.Load reads files from ("a/b" finds a/b.txt, a/b.png ...); null: none.</summary>
		public static string ResourcesFolder = Path.Combine(TempRoot, "Resources");
		/// <summary>Name of the scene that exists before any load (Unity's scene 0).</summary>
		public static string FirstSceneName = "Main";
		/// <summary>Debug.isDebugBuild.</summary>
		public static bool IsDebugBuild = true;
		/// <summary>Whether Debug.Log* print to the console.</summary>
		public static bool LogToConsole = true;
		/// <summary>Screen.width / Screen.height / Screen.dpi.</summary>
		public static int ScreenWidth = 1080;
		public static int ScreenHeight = 1920;
		public static float ScreenDpi = 420f;
		/// <summary>Application.platform, version, identifier, systemLanguage, internetReachability.</summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static string Version = "1.0";
		public static string Identifier = "com.garmerel.game";
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>The last address given to Application.OpenURL.</summary>
		public static string LastOpenedUrl { get; internal set; }

		/// <summary>Set by Application.Quit(); the stand-in does not end the process.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Raised once per frame after the MonoBehaviour Updates (and before coroutines).</summary>
		public static event Action OnUpdate;

		// ---- state ----

		private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action<Scene>> s_SceneBuilders = new Dictionary<string, Action<Scene>>();
		private static bool s_InEndOfFrame;
		private static System.Threading.Thread s_MainThread;

		// Whether the caller runs on the thread that runs the frames (any thread before the first frame).
		internal static bool OnMainThread => s_MainThread == null || s_MainThread == System.Threading.Thread.CurrentThread;

		// ---- frame loop ----

		/// <summary>Runs one frame: log messages queued by other threads, finished async operations (scene activation, requests), pending Starts,
		/// Update, OnUpdate, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then destroys.</summary>
		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			s_MainThread = System.Threading.Thread.CurrentThread;
			Time.Advance(deltaTime);
			Application.DeliverQueuedLogs();
			TickOperations();
			RunPendingStarts();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_EnableSent && !mb.m_Destroyed) SendMessageTo(mb, "Update", null);
			OnUpdate?.Invoke();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_EnableSent && !mb.m_Destroyed) SendMessageTo(mb, "LateUpdate", null);
			ProcessDestroyQueue();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_EnableSent && !mb.m_Destroyed) SendMessageTo(mb, "OnGUI", null);
			RunCoroutines(true);
			ProcessDestroyQueue();
		}

		/// <summary>Runs frames until the condition holds or maxFrames have run; returns whether it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame(deltaTime);
			}
			return condition();
		}

		/// <summary>Sends OnApplicationPause(paused) to every live behaviour; going to the background then writes
		/// PlayerPrefs, as Unity does on mobile.</summary>
		public static void ApplicationPause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}

		/// <summary>Sends OnApplicationFocus(focused) to every live behaviour.</summary>
		public static void ApplicationFocus(bool focused) => Broadcast("OnApplicationFocus", focused);

		/// <summary>What Unity does at quit: OnApplicationQuit to every live behaviour, then PlayerPrefs saved.</summary>
		public static void ApplicationQuit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		private static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.m_ActiveState) SendMessageTo(mb, message, arg);
		}

		/// <summary>Destroys every object, forgets scenes, registrations, coroutines, PlayerPrefs cache,
		/// input and time (for tests).</summary>
		public static void Reset()
		{
			// An OnDestroy may bring new objects to life (a lazy singleton touched while shutting down):
			// those are destroyed in further passes; any still made after that are dropped without messages.
			for (int pass = 0; pass < 16; pass++)
			{
				GameObject[] roots = s_GameObjects.Where(go => !go.m_Destroyed && go.transform.m_Parent == null).ToArray();
				if (roots.Length == 0) break;
				foreach (GameObject go in roots)
					if (!go.m_Destroyed) DestroyNow(go);
			}
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				go.m_ActiveState = false;
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Operations.Clear();
			s_DestroyQueue.Clear();
			s_SceneBuilders.Clear();
			OnUpdate = null;
			QuitRequested = false;
			LastOpenedUrl = null;
			SceneManager.ResetStandIn();
			Resources.ResetStandIn();
			PlayerPrefs.ResetStandIn();
			Time.ResetStandIn();
			Input.ResetStandIn();
			Application.ResetStandIn();
			Social.Active = null;
			EventSystems.EventSystem.current = null;
		}

		// ---- registration hooks ----

		/// <summary>Registers what a scene loaded by this name contains: the builder runs when the scene
		/// activates, with new GameObjects going into that scene.</summary>
		public static void RegisterScene(string sceneName, Action<Scene> builder) => s_SceneBuilders[sceneName] = builder;

		internal static Action<Scene> SceneBuilder(string sceneName) =>
			s_SceneBuilders.TryGetValue(sceneName, out var b) ? b : null;

		/// <summary>Registers an asset for Resources.Load(path). A GameObject becomes a prefab asset.</summary>
		public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

		/// <summary>Makes a prefab-like asset: in no scene, never sent messages, not found by Find; children
		/// parented under it and components added to it stay assets. Instantiate gives live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name);
			MakeAsset(go);
			return go;
		}

		internal static void MakeAsset(GameObject go)
		{
			foreach (GameObject g in go.transform.SelfAndDescendants().ToList())
			{
				g.m_IsAsset = true;
				g.m_Scene = null;
			}
			RefreshActiveState(go);
		}

		// ---- objects ----

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset && go.m_Scene != null && go.m_Scene.isLoaded) yield return go;
		}

		internal static IEnumerable<GameObject> RootsOf(SceneData scene) =>
			s_GameObjects.Where(go => !go.m_Destroyed && !go.m_IsAsset && go.m_Scene == scene && go.transform.m_Parent == null).ToList();

		internal static int RootSiblingIndex(GameObject go)
		{
			if (go.m_Scene == null) return 0;
			return RootsOf(go.m_Scene).ToList().IndexOf(go);
		}

		internal static void RegisterNew(GameObject go)
		{
			go.m_Scene = SceneManager.SceneForNewObjects();
			s_GameObjects.Add(go);
			go.m_ActiveState = true;
		}

		// A GameObject that gets no messages until Introduce (used while cloning).
		internal static GameObject NewDormant(string name)
		{
			var go = new GameObject(name);
			go.m_ActiveState = false;
			return go;
		}

		// Registers the behaviours of a cloned hierarchy and sends Awake/OnEnable where it is active.
		internal static void Introduce(GameObject root)
		{
			foreach (GameObject g in root.transform.SelfAndDescendants())
				foreach (Component c in g.m_Components)
					if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
			RefreshActiveState(root);
		}

		internal static void ParentChanged(GameObject go)
		{
			Transform p = go.transform.m_Parent;
			if (p == null) return;
			GameObject pg = p.m_GameObject;
			foreach (GameObject g in go.transform.SelfAndDescendants())
			{
				g.m_Scene = pg.m_Scene;
				g.m_IsAsset = pg.m_IsAsset;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			s_Behaviours.Add(mb);
			GameObject go = c.m_GameObject;
			if (!go.m_ActiveState) return;
			Activate(mb);
		}

		private static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				SendMessageTo(mb, "Awake", null);
			}
			if (mb.enabled && !mb.m_EnableSent && !mb.m_Destroyed && mb.m_GameObject.m_ActiveState)
			{
				mb.m_EnableSent = true;
				SendMessageTo(mb, "OnEnable", null);
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_StartQueue.Add(mb);
				}
			}
		}

		private static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.m_EnableSent) return;
			mb.m_EnableSent = false;
			SendMessageTo(mb, "OnDisable", null);
		}

		// Brings the messages of go's subtree in line with activeInHierarchy.
		internal static void RefreshActiveState(GameObject go)
		{
			if (go == null || go.m_Destroyed) return;
			bool active = !go.m_IsAsset && go.activeInHierarchy;
			if (active != go.m_ActiveState)
			{
				go.m_ActiveState = active;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
					if (active)
					{
						if (!go.m_ActiveState) break;
						Activate(mb);
					}
					else
					{
						if (go.m_ActiveState) break;
						Deactivate(mb);
						StopAllCoroutines(mb);
					}
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				RefreshActiveState(child.m_GameObject);
		}

		internal static void RefreshEnabledState(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null) return;
			if (!mb.m_GameObject.m_ActiveState) return;
			if (mb.enabled) Activate(mb);
			else Deactivate(mb);
		}

		private static void RunPendingStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_EnableSent) continue;
					mb.m_Started = true;
					object r = SendMessageTo(mb, "Start", null);
					if (r is IEnumerator e && mb.m_GameObject.m_ActiveState) StartCoroutine(mb, e);
				}
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj.m_DestroyQueued && delay <= 0f)
			{
				for (int i = 0; i < s_DestroyQueue.Count; i++)
					if (ReferenceEquals(s_DestroyQueue[i].Key, obj))
						s_DestroyQueue[i] = new KeyValuePair<Object, float>(obj, Math.Min(s_DestroyQueue[i].Value, Time.time));
				return;
			}
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void ProcessDestroyQueue()
		{
			while (true)
			{
				var due = s_DestroyQueue.Where(p => p.Value <= Time.time).ToList();
				if (due.Count == 0) return;
				foreach (var p in due) s_DestroyQueue.Remove(p);
				foreach (var p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_Destroyed) return;
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					DestroyComponent(c);
					break;
				default:
					obj.m_Destroyed = true;
					break;
			}
		}

		private static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = go.transform.SelfAndDescendants().ToList();
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) Deactivate(mb);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
					{
						StopAllCoroutines(mb);
						if (mb.m_Awoken) SendMessageTo(mb, "OnDestroy", null);
					}
				}
			}
			Transform t = go.transform;
			t.m_Parent?.m_Children.Remove(t);
			t.m_Parent = null;
			foreach (GameObject g in all)
			{
				g.m_ActiveState = false;
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
				}
				s_GameObjects.Remove(g);
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				Deactivate(mb);
				StopAllCoroutines(mb);
				if (mb.m_Awoken) SendMessageTo(mb, "OnDestroy", null);
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
			c.m_GameObject?.m_Components.Remove(c);
		}

		// ---- messages ----

		private static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

		private static MethodInfo FindMessage(Type type, string name, Type argType)
		{
			var key = (type, name, argType);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 || (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		// Calls the message method on mb (a MonoBehaviour or ScriptableObject, with value if the method takes one); returns its result.
		// An exception thrown by the method is logged, as Unity does.
		internal static object SendMessageTo(object mb, string methodName, object value)
		{
			MethodInfo m = FindMessage(mb.GetType(), methodName, value?.GetType());
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { m_Owner = owner, m_Root = routine };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
		{
			if (routine == null) return;
			if (routine.m_Owner == owner) Finish(routine);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == owner && ReferenceEquals(c.m_Root, routine)) Finish(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
		}

		private static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			s_Coroutines.Remove(c);
		}

		private static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					Finish(c);
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done) return;
				if (!moved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = y;
				c.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_ResumeTime = Time.time + w.m_Seconds;
				c.m_WaitEndOfFrame = y is WaitForEndOfFrame;
				c.m_YieldedInEndOfFrame = s_InEndOfFrame;
				return;
			}
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (c.m_WaitEndOfFrame)
				return endOfFrame && !(c.m_YieldedInEndOfFrame && c.m_YieldFrame == Time.frameCount);
			if (endOfFrame) return false;
			switch (w)
			{
				case Coroutine other:
					return other.m_Done;
				case AsyncOperation op:
					return op.isDone;
				case WaitForSeconds _:
					return c.m_YieldFrame < Time.frameCount && Time.time >= c.m_ResumeTime;
				default:
					return c.m_YieldFrame < Time.frameCount;
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			try
			{
				foreach (Coroutine c in s_Coroutines.ToArray())
				{
					if (c.m_Done) continue;
					MonoBehaviour owner = c.m_Owner;
					if (owner == null || owner.m_Destroyed || !owner.m_GameObject.m_ActiveState)
					{
						Finish(c);
						continue;
					}
					if (Ready(c, endOfFrame)) Step(c);
				}
			}
			finally
			{
				s_InEndOfFrame = false;
			}
		}

		// ---- async operations ----

		internal static void AddOperation(AsyncOperation op) => s_Operations.Add(op);

		private static void TickOperations()
		{
			foreach (AsyncOperation op in s_Operations.ToArray())
			{
				bool done;
				try
				{
					done = op.Poll();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
				}
				if (!done) continue;
				s_Operations.Remove(op);
				op.Complete();
			}
		}
	}
}
