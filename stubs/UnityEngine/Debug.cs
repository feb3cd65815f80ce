// Stand-in for UnityEngine.Debug and LogType (Unity engine): logs print to the console (setting
// EngineLoop.LogToConsole) and raise Application.logMessageReceived like Unity.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool isDebugBuild => EngineLoop.IsDebugBuild;

		public static void Log(object message) => Write(LogType.Log, message);
		/// <summary>
		/// The context object is ignored by this and the other context overloads, unlike Unity,
		/// which links the logged message to that object.
		/// </summary>
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogError(object message, Object context) => Write(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		public static void LogException(Exception exception, Object context) => LogException(exception);

		private static void Write(LogType type, object message, string stackTrace = null)
		{
			string text = message is null ? "Null" : message.ToString();
			if (stackTrace == null) stackTrace = new StackTrace(2, false).ToString();
			if (EngineLoop.LogToConsole)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.WriteLine(prefix + text);
				if (type == LogType.Exception) Console.WriteLine(stackTrace);
			}
			Application.RaiseLog(text, stackTrace, type);
		}

	}
}
