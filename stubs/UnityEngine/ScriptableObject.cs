// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset; CreateInstance sends it
// Awake and OnEnable like Unity.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineLoop.SendMessageTo(so, "Awake", null);
			EngineLoop.SendMessageTo(so, "OnEnable", null);
			return so;
		}
	}
}
