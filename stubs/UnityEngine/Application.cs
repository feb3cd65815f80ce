// Stand-in for UnityEngine.Application, Screen and SystemInfo (Unity engine): values come from the
// EngineLoop settings; Quit() records the request; logMessageReceived is raised by Debug.Log*.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		private static readonly System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)> s_Queued =
			new System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)>();

		// As in Unity, the event is raised on the main thread: messages from other threads wait for the next frame.
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (EngineLoop.OnMainThread) logMessageReceived?.Invoke(condition, stackTrace, type);
			else s_Queued.Enqueue((condition, stackTrace, type));
		}

		internal static void DeliverQueuedLogs()
		{
			while (s_Queued.TryDequeue(out var m)) logMessageReceived?.Invoke(m.Item1, m.Item2, m.Item3);
		}

		public static string persistentDataPath => EnsureFolder(EngineLoop.PersistentDataPath);
		public static string streamingAssetsPath => EngineLoop.StreamingAssetsPath;
		public static string dataPath => EngineLoop.DataPath;
		public static string temporaryCachePath => EnsureFolder(EngineLoop.TemporaryCachePath);
		public static RuntimePlatform platform => EngineLoop.Platform;
		public static string version => EngineLoop.Version;
		public static string identifier => EngineLoop.Identifier;
		public static SystemLanguage systemLanguage => EngineLoop.SystemLanguage;
		public static NetworkReachability internetReachability => EngineLoop.InternetReachability;
		/// <summary>
		/// Always true here. Unity gives false in the Editor outside Play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>
		/// This only sets EngineLoop's flag. In Unity, Quit shuts the player down, and the Editor
		/// ignores it.
		/// </summary>
		public static void Quit() => EngineLoop.QuitRequested = true;

		// No browser here: the stand-in logs the address and keeps it (EngineLoop.LastOpenedUrl).
		public static void OpenURL(string url)
		{
			EngineLoop.LastOpenedUrl = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		private static string EnsureFolder(string path)
		{
			if (!string.IsNullOrEmpty(path)) Directory.CreateDirectory(path);
			return path;
		}

		internal static void ResetStandIn()
		{
			logMessageReceived = null;
			while (s_Queued.TryDequeue(out _)) { }
			targetFrameRate = -1;
		}
	}

	public static class Screen
	{
		public static int width => EngineLoop.ScreenWidth;
		public static int height => EngineLoop.ScreenHeight;
		public static float dpi => EngineLoop.ScreenDpi;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "StandIn";
		public static string operatingSystem => Environment.OSVersion.ToString();
		/// <summary>
		/// This is the memory the .NET GC counts as available to this process, in megabytes. Unity
		/// reports the device's system memory.
		/// </summary>
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static string graphicsDeviceVersion => "None (stand-in)";
		public static int graphicsShaderLevel => 50;
	}
}
