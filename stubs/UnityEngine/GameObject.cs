// Stand-in for UnityEngine.GameObject (Unity engine): a named object holding components in a scene
// hierarchy; SetActive/activeSelf/activeInHierarchy drive Awake/OnEnable/OnDisable of its behaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// Whether the stand-in has treated this object as active in the hierarchy (messages sent).
		internal bool m_ActiveState;
		// Set on prefab-like assets (registered with Resources or made by EngineLoop.CreatePrefab):
		// they are in no scene, never get messages and are not found by Find.
		internal bool m_IsAsset;
		internal SceneData m_Scene;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, Type.EmptyTypes) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.Attach(this);
			m_Components.Add(m_Transform);
			EngineLoop.RegisterNew(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Accepts any string and turns null or empty into "Untagged"; Unity throws for a tag
			// not defined in the project.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		/// <summary>
		/// Plain string comparison, so an undefined tag gives false instead of the error Unity
		/// reports.
		/// </summary>
		public bool CompareTag(string tag) => m_Tag == tag;

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				// A destroyed object reads as inactive here, where Unity throws
				// MissingReferenceException.
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public Scene scene => new Scene(m_IsAsset ? null : m_Scene);

		public void SetActive(bool value)
		{
			// Silently ignores a destroyed object; Unity throws MissingReferenceException.
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.RefreshActiveState(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (componentType == typeof(Transform)) return null;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(componentType, true);
			if (c is Transform newTransform)
			{
				SwapTransform(newTransform);
				return newTransform;
			}
			c.Attach(this);
			m_Components.Add(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		// A RectTransform replaces the plain Transform, keeping its place in the hierarchy.
		internal void SwapTransform(Transform newTransform)
		{
			m_Transform.CopyPlacementTo(newTransform);
			newTransform.Attach(this);
			m_Components[m_Components.IndexOf(m_Transform)] = newTransform;
			m_Transform.ReplaceWith(newTransform);
			m_Transform = newTransform;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (c && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>() => m_Components.Where(c => c && c is T).Cast<T>().ToArray();

		public Component[] GetComponents(Type type) => m_Components.Where(c => c && type.IsInstanceOfType(c)).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject go in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) =>
			GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var result = new List<Component>();
			foreach (GameObject go in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				result.AddRange(go.GetComponents(type));
			}
			return result.ToArray();
		}

		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);

		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && mb) EngineLoop.SendMessageTo(mb, methodName, value);
		}

		// ---- find ----

		// Finds an active object by name, or by a path "a/b/c" from a root.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in EngineLoop.LiveGameObjects())
				{
					if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform found = go.m_Transform.Find(path.Substring(slash + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

		/// <summary>
		/// An undefined tag yields an empty array here, while Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			EngineLoop.LiveGameObjects().Where(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
