// Stand-in for small Unity engine types (Unity engine): TextAnchor, Caching, GUI/GUIStyle (IMGUI draws
// nothing and is never clicked), and the Android Java bridge (AndroidJavaObject/Class/Runnable: no Java VM exists here, so a
// call throws like Unity does off-device).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	// The download cache of asset bundles: bundles are not cached by the stand-in.
	public static class Caching
	{
		public static bool ready => true;
		public static bool ClearCache() => true;
		public static bool IsVersionCached(string url, int version) => false;
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	// Nothing is drawn and nothing is clicked headless: a button answers false, a toggle keeps its value.
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) => false;
		public static bool Toggle(Rect position, bool value, string text) => value;
	}

	public delegate void AndroidJavaRunnable();

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			throw NoJava();
		}

		protected AndroidJavaObject(string className, bool isClass) { m_ClassName = className; }

		protected static Exception NoJava() => new AndroidJavaException("AndroidJavaObject: no Java VM in the stand-in");

		public void Call(string methodName, params object[] args) => throw NoJava();
		public T Call<T>(string methodName, params object[] args) => throw NoJava();
		public void CallStatic(string methodName, params object[] args) => throw NoJava();
		public T CallStatic<T>(string methodName, params object[] args) => throw NoJava();
		public T Get<T>(string fieldName) => throw NoJava();
		public T GetStatic<T>(string fieldName) => throw NoJava();
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
