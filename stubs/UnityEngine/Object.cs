// Stand-in for UnityEngine.Object (Unity engine): base of every engine object. Keeps Unity's
// "destroyed compares equal to null" (==, !=, implicit bool), Instantiate (clones a hierarchy and the
// serialized fields of its components, remapping references inside the clone), Destroy (at end of frame),
// DestroyImmediate, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceId;

		private int m_InstanceID;
		private string m_Name;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public Object()
		{
			m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
			m_Name = string.Empty;
		}

		/// <summary>
		/// Getting or setting the name of a destroyed object still works here; Unity throws
		/// MissingReferenceException.
		/// </summary>
		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? string.Empty; }
		}

		public int GetInstanceID() => m_InstanceID;

		internal Object CloneShallow()
		{
			var copy = (Object)MemberwiseClone();
			copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			return copy;
		}

		internal bool IsAlive => !m_Destroyed;

		public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.m_Destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
			if (xNull && yNull) return true;
			if (yNull) return x.m_Destroyed;
			if (xNull) return y.m_Destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && m_Destroyed;
		}

		public override int GetHashCode() => m_InstanceID;

		public override string ToString() => m_Destroyed ? "null" : string.Format("{0} ({1})", name, GetType().FullName);

		// ---- Instantiate ----

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
			Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Cloner.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
			Cloner.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
			(T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
			(T)Instantiate((Object)original, position, rotation, parent);

		// ---- Destroy ----

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

		/// <summary>
		/// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset unless it
		/// is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!obj) return;
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!go) return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) result.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (!c || !type.IsInstanceOfType(c)) continue;
					result.Add(c);
				}
			}
			return result.ToArray();
		}
	}
}
