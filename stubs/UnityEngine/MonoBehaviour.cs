// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script base. The stand-in's EngineLoop sends it
// Unity's messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy ...) found by
// reflection, and runs its coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_EnableSent;
		internal bool m_StartQueued;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new System.NullReferenceException("routine is null");
			if (!gameObject || !gameObject.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", name));
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = EngineLoop.SendMessageTo(this, methodName, value);
			return result is IEnumerator e ? StartCoroutine(e) : null;
		}

		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine);

		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);

		public void StopAllCoroutines() => EngineLoop.StopAllCoroutines(this);

		public static void print(object message) => Debug.Log(message);
	}
}
