/*
 * Captures Unity log output and tracked flows on the device, stores them in PlayerPrefs as JSON,
 * and sends stored errors to the server when Load runs. HandleLog keeps a rolling buffer of recent
 * lines. On errors, exceptions and asserts it saves a LogForm that holds that buffer and the names
 * of active trackings. StartTracking, StepTracking and FinishTracking keep one record per name and
 * save after each change. Records still saved when a later run first reads the tracking key become
 * suspects. Load checks the build version, merges saved errors and leftover trackings, then sends
 * entries one at a time and keeps a list of sent messages.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;

public class DebugLogger : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every elapsedTime is the span from here to the event, written as TimeSpan text
	/// such as 00:01:05.1234567.
	/// </summary>
	private DateTime _startTime;

	[System.Serializable]
	public class LogForm
	{
		[System.Serializable]
		private struct LogDic
		{
			public string index;
			public string index_type;
			public DataDic data;

			[System.Serializable]
			public struct DataDic
			{
				public TypeDic mobile;
				public UserDic user;
			}

			[System.Serializable]
			public struct TypeDic
			{
				public string build_type;
				public ErrorDic error;

				[System.Serializable]
				public struct ErrorDic
				{
					public string build_version;
					public string session_id;
					public string message;
					public string elapsed_time;
					public string log;
					public string stack_trace;
					public string tracking;
					public SystemData capabilities;

					[System.Serializable]
					public struct SystemData
					{
						public string model;
						public string os;
						public string memory;
						public string lang;
					}
				}
			}

			[System.Serializable]
			public struct UserDic
			{
				public string platform;
				public string social_id;
				public string uid;
			}
		}

		public string errorMessage;
		public string stackTrace;
		public string elapsedTime;
		public string debugLog;
		public LogType type;
		public string tracking;

		public string platform;
		public string social_id;
		public string uid;

		public string session_id;

		/// <summary>
		/// Builds the nested object fresh on each read, so device model, OS, memory and language
		/// are sampled at call time rather than stored. The result has the shape
		/// {"mobile":{"build_type":...,"error":{...}},"user":{...}}. The type field is not written,
		/// and platform comes from Platform rather than the field.
		/// </summary>
		public string Json
		{
			get
			{
				LogDic.TypeDic.ErrorDic.SystemData systemData = new LogDic.TypeDic.ErrorDic.SystemData
				{
					model = SystemInfo.deviceModel,
					os = SystemInfo.operatingSystem,
					memory = SystemInfo.systemMemorySize.ToString(),
					lang = Application.systemLanguage.ToString(),
				};

				LogDic.TypeDic.ErrorDic error = new LogDic.TypeDic.ErrorDic
				{
					build_version = CurrentVersion,
					session_id = session_id,
					message = errorMessage,
					elapsed_time = elapsedTime,
					log = debugLog,
					stack_trace = stackTrace,
					tracking = tracking,
					capabilities = systemData
				};

				LogDic.TypeDic type = new LogDic.TypeDic
				{
					build_type = BuildType,
					error = error
				};

				LogDic.UserDic user = new LogDic.UserDic
				{
					platform = Platform,
					social_id = social_id,
					uid = uid
				};

				LogDic.DataDic data = new LogDic.DataDic
				{
					mobile = type,
					user = user
				};

				return JsonUtility.ToJson(data);
			}
		}
	}

	public const string elasticSearchDb = "mydesign";

	private static string Platform => "and";

	private static string BuildType
	{
		get
		{
			if (Debug.isDebugBuild == true)
				return "debug";

			return "release";
		}
	}

	private static string CurrentVersion
	{
		// Bundle version with the version code in parentheses, e.g. 1.2(34). SendToServer compares
		// it with the stored value to discard logs from another build.
		get { return Garmerel.Native.Crossplatform.DeviceInfo.BundleVersion + "(" + Garmerel.Native.Crossplatform.DeviceInfo.VersionCode + ")"; }
	}

	/// <summary>
	/// Each buffered line is cut to 255 chars and stack traces to 1023. The line buffer and
	/// StepTracking's step text are held to 32, and error lists are trimmed against 50.
	/// </summary>
	private const int MAX_MESSAGE_LENGTH = 255;
	private const int MAX_STACK_TRACE_LENGTH = 1023;
	private const int MAX_DEBUG_LOG = 32;
	private const int MAX_ERROR_LOG = 50;

	private const string CURRENT_VERSION_KEY = "DebugObserverVer";

	private const string LOG_FILE_NAME = "error.log";
	private const string LOG_SERVER_FILE_NAME = "server.log";
	private const string TRACKING_FILE_NAME = "tracking.log";
	private const string SUSPECT_FILE_NAME = "suspect.log";

	private const string TRACKING_START = "start";

	public const string LoadZone = "Load";
	public const string MapZone = "Map";
	public const string LevelZone = "Level";
	public const string BankZone = "Bank";
	public const string MarketZone = "Market";
	public const string UpgradeZone = "Upgrade";
	public const string BookZone = "Book";
	public const string HeroZone = "Hero";
	public const string BonusZone = "Bonus";
	public const string ChestZone = "Chest";
	public const string AchieveZone = "Achieve";

	/// <summary>
	/// Active trackings by name. The keys appear in each error's tracking text, and the values are
	/// what SaveTracking persists.
	/// </summary>
	private readonly Dictionary<string, LogForm> _stackTracking = new Dictionary<string, LogForm>();
	/// <summary>
	/// Names left unfinished in an earlier run, filled by CheckTracking. StepTracking records steps
	/// only for these.
	/// </summary>
	private readonly List<string> _suspectTracking = new List<string>();

	private readonly List<string> _messageLog = new List<string>(MAX_DEBUG_LOG);
	private readonly List<LogForm> _localErrorList = new List<LogForm>(MAX_ERROR_LOG);

	/// <summary>
	/// Sent messages and the send queue. Both are non-null only between SendServerLogFile and
	/// SaveServerList.
	/// </summary>
	private List<string> _serverErrorList;
	private List<LogForm> _sendErrorList;
	private MessageList _unfinishedTracking;

	[System.Serializable]
	private class MessageList
	{
		public LogForm[] array;

		public MessageList(List<LogForm> list)
		{
			array = list.ToArray();
		}

		public MessageList(Dictionary<string, LogForm> dic)
		{
			List<LogForm> list = new List<LogForm>(dic.Values);
			array = list.ToArray();
		}

		public string Json
		{
			get { return JsonUtility.ToJson(this); }
		}
	}

	[System.Serializable]
	private class ReceiveList
	{
		public string[] array;

		public ReceiveList(List<string> list)
		{
			array = list.ToArray();
		}

		public string Json
		{
			get { return JsonUtility.ToJson(this); }
		}
	}

	private static DebugLogger _instance;

	/// <summary>
	/// The static instance lets the static tracking methods reach this component. DontDestroyOnLoad
	/// keeps it, and its start time, across scene loads.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		_startTime = DateTime.Now;

		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Call once per run. SendToServer merges saved entries into the in-memory lists, and
	/// LoadTracking reads the tracking key only the first time.
	/// </summary>
	public void Load()
	{
		SendToServer();
	}

	private void OnEnable()
	{
		AttachLogListener();
	}

	private void OnDisable()
	{
		DetachLogListener();
	}

	private void OnDestroy()
	{
		DetachLogListener();
	}


	private void AttachLogListener()
	{
		// Unity's log callback fires in every build, so HandleLog alone keeps each line once.
		Application.logMessageReceived += HandleLog;
	}

	private void DetachLogListener()
	{
		Application.logMessageReceived -= HandleLog;
	}

	/// <summary>
	/// The snapshot is taken before this line joins the buffer, so an error's debugLog holds the
	/// lines before it, not the error text itself.
	/// </summary>
	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		if (string.IsNullOrEmpty(logString))
			return;

		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			SaveErrorList(logString, stackTrace, type);

		ProcessAddMessageLog(logString);
	}

	private void ProcessAddMessageLog(string logString)
	{
		// E.g. a 300-character line keeps its first 255 characters. The oldest lines are then
		// dropped so the buffer holds at most 32 after the add.
		if (logString.Length > MAX_MESSAGE_LENGTH)
			logString = logString.Substring(0, MAX_MESSAGE_LENGTH);

		while (_messageLog.Count >= MAX_DEBUG_LOG)
			_messageLog.RemoveAt(0);

		_messageLog.Add(logString);
	}

	private void SaveErrorList(string logString, string stackTrace, LogType type)
	{
		if (stackTrace.Length > MAX_STACK_TRACE_LENGTH)
			stackTrace = stackTrace.Substring(0, MAX_STACK_TRACE_LENGTH);

		StringBuilder stringBuilder = new StringBuilder();

		foreach (string debug in _messageLog)
		{
			stringBuilder.AppendLine(debug);
		}

		StringBuilder trackingBuf = new StringBuilder();

		// Names of trackings in progress, space-separated (e.g. "Load Map"), so a report shows
		// which flows were active.
		string[] all = _stackTracking.Keys.ToArray();

		foreach (string name in all)
		{
			trackingBuf.AppendFormat(name + " ");
		}

		LogForm log = new LogForm
		{
			errorMessage = logString,
			stackTrace = stackTrace,
			elapsedTime = (DateTime.Now - _startTime).ToString(),
			debugLog = stringBuilder.ToString(),
			type = type,
			tracking = trackingBuf.ToString().TrimEnd(),
			platform = Platform,
			social_id = "none",
			uid = Main.Instance.player != null ? Main.Instance.player.id.ToString() : "none",
			session_id = (Main.Instance.player != null ? Main.Instance.session.counter.ToString() : string.Empty),
		};

		if (_localErrorList.Count >= MAX_ERROR_LOG)
			_localErrorList.RemoveRange(0, _localErrorList.Count - MAX_ERROR_LOG);

		_localErrorList.Add(log);

		// The whole list is rewritten on every error, so the saved copy is current even if the app
		// ends before the next Load.
		MessageList list = new MessageList(_localErrorList);
		PlayerPrefs.SetString(LOG_FILE_NAME, list.Json);
		PlayerPrefs.Save();
	}

	public static void StartTracking(string name)
	{
		if (_instance == null)
			return;

		if (_instance._stackTracking.ContainsKey(name))
			return;

		// A tracking record starts with its step set to "start" and an empty step history. A name
		// already tracked is ignored above, so it keeps its first start time.
		LogForm log = new LogForm
		{
			errorMessage = name,
			stackTrace = TRACKING_START,
			elapsedTime = (DateTime.Now - _instance._startTime).ToString(),
			debugLog = string.Empty,
			type = LogType.Assert,
			tracking = name,
			platform = Platform,
			social_id = "none",
			uid = "none"
		};

		_instance._stackTracking.Add(name, log);
		_instance.SaveTracking();
	}

	public static void StepTracking(string name, string step)
	{
		if (_instance == null)
			return;

		LogForm log;

		if (_instance._stackTracking.TryGetValue(name, out log) == false)
			return;

		// Steps are stored only for names flagged as suspects in an earlier run. Other names keep
		// just their start record.
		if (_instance._suspectTracking.Contains(name) == false)
			return;

		log.stackTrace = step;
		log.debugLog += step + ", ";

		// Keeps the last 32 characters of the step history. E.g. appending "c, " to a 31-char
		// history gives 34 chars, and the first 2 are dropped.
		if (log.debugLog.Length > MAX_DEBUG_LOG)
			log.debugLog = log.debugLog.Substring(log.debugLog.Length - MAX_DEBUG_LOG);

		log.elapsedTime = (DateTime.Now - _instance._startTime).ToString();

		_instance.SaveTracking();
	}

	public static void FinishTracking(string name)
	{
		if (_instance == null)
			return;

		if (_instance._stackTracking.ContainsKey(name) == false)
			return;

		// Removing the name and resaving takes it out of the saved file, so a finished flow is not
		// flagged next run.
		_instance._stackTracking.Remove(name);
		_instance.SaveTracking();
	}



	public static void PauseTracking()
	{
		if (_instance == null)
			return;

		// Prefixes each active tracking's step, e.g. "step2" becomes "pause step2", and adds it to
		// the history.
		LogForm[] all = _instance._stackTracking.Values.ToArray();

		foreach (LogForm log in all)
		{
			string pause = "pause " + log.stackTrace;
			log.stackTrace = pause;
			log.debugLog += pause + ", ";
		}

		// With no suspects the marks are not saved, and the tracking key is deleted, so nothing
		// from this run is flagged later.
		if (_instance._suspectTracking.Count > 0)
		{
			_instance.SaveTracking();
			return;
		}

		PlayerPrefs.DeleteKey(TRACKING_FILE_NAME);
	}

	private void SaveTracking()
	{
		// Reading the old key first moves the previous run's trackings into _unfinishedTracking
		// before this run's records overwrite it.
		LoadTracking();

		MessageList list = new MessageList(_stackTracking);
		PlayerPrefs.SetString(TRACKING_FILE_NAME, list.Json);
		PlayerPrefs.Save();
	}

	private void CheckTracking()
	{
		// Suspect names accumulate across runs: first the saved names, then every name from the
		// previous run's leftover trackings, without duplicates.
		string suspect = PlayerPrefs.GetString(SUSPECT_FILE_NAME);
		if (string.IsNullOrEmpty(suspect) == false)
		{
			ReceiveList list = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<ReceiveList>(suspect);
			_suspectTracking.AddRange(list.array);
		}

		LoadTracking();

		foreach (LogForm log in _unfinishedTracking.array)
		{
			if (_suspectTracking.Contains(log.errorMessage) == false)
				_suspectTracking.Add(log.errorMessage);

			// Leftover trackings are appended as error entries. The oldest entries are dropped so
			// each add leaves at most 32.
			while (_localErrorList.Count >= MAX_DEBUG_LOG)
				_localErrorList.RemoveAt(0);

			_localErrorList.Add(log);
		}

		ReceiveList newList = new ReceiveList(_suspectTracking);
		PlayerPrefs.SetString(SUSPECT_FILE_NAME, newList.Json);
		PlayerPrefs.Save();
	}

	private void LoadTracking()
	{
		// Reads the key at most once per run. An empty save gives an empty array, so CheckTracking
		// can loop without a null check.
		if (_unfinishedTracking != null)
			return;

		string save = PlayerPrefs.GetString(TRACKING_FILE_NAME, string.Empty);

		if (string.IsNullOrEmpty(save) == true)
		{
			_unfinishedTracking = new MessageList(new List<LogForm>(1));
		}
		else
		{
			_unfinishedTracking = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<MessageList>(save);
			PlayerPrefs.DeleteKey(TRACKING_FILE_NAME);
		}
	}

	private void SendToServer()
	{
		// On the first run the default makes ver equal CurrentVersion, so nothing is dropped.
		// After a version change, the saved errors and the sent list are deleted and nothing is
		// sent this run.
		string ver = PlayerPrefs.GetString(CURRENT_VERSION_KEY, CurrentVersion);
		PlayerPrefs.SetString(CURRENT_VERSION_KEY, CurrentVersion);

		if (ver.Equals(CurrentVersion) == false)
		{
			PlayerPrefs.DeleteKey(LOG_SERVER_FILE_NAME);
			PlayerPrefs.DeleteKey(LOG_FILE_NAME);
			return;
		}

		string save = PlayerPrefs.GetString(LOG_FILE_NAME);
		MessageList list = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<MessageList>(save);
		if (list != null && list.array.Length > 0)
		{
			_localErrorList.AddRange(list.array);
		}

		// Order matters: saved errors go in first, then leftover trackings, then everything is
		// sent.
		CheckTracking();
		SendServerLogFile();
	}

	private void SendServerLogFile()
	{
		_serverErrorList = new List<string>();
		ReceiveList list = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<ReceiveList>(PlayerPrefs.GetString(LOG_SERVER_FILE_NAME));
		if (list != null && list.array.Length > 0)
		{
			_serverErrorList.AddRange(list.array);
		}

		// Entries move into the send queue and the local list is emptied. Errors logged during
		// sending land in that local list, and SaveServerList saves them.
		_sendErrorList = new List<LogForm>(_localErrorList.Count);
		foreach (var log in _localErrorList)
		{
			if (IsUniqueLine(log))
				_sendErrorList.Add(log);
		}

		_localErrorList.Clear();

		if (_sendErrorList.Count > 0)
		{
			ElasticSend();
		}
		else
		{
			_serverErrorList = null;
			_sendErrorList = null;
		}
	}

	private bool IsUniqueLine(LogForm error)
	{
		// Only entries with an empty message are filtered out. Every other entry counts as unique.
		if (string.IsNullOrEmpty(error.errorMessage))
			return false;

		return true;
	}

	private void ElasticSend()
	{
		if (_sendErrorList.Count <= 0)
		{
			SaveServerList();
			return;
		}

		// Sends one entry at a time. On success, RequestSuccess removes it and sends the next. The
		// other callback, SaveServerList, leaves the entry queued.
		RequestLog.Send(_sendErrorList[0],
			RequestSuccess,
			SaveServerList);

		return;
	}

	private void RequestSuccess(RegisterResponse data)
	{
		if (_sendErrorList.Count > 0)
			{
				_serverErrorList.Add(_sendErrorList[0].errorMessage);
				_sendErrorList.RemoveAt(0);
				ElasticSend();
			}
			else
				SaveServerList();
	}
	
	private void SaveServerList()
	{
		// Unsent entries and errors logged since the cycle began are saved back together. If both
		// are empty, the saved key is removed.
		List<LogForm> pendingList = _sendErrorList.Concat(_localErrorList).ToList();

		if (pendingList.Count <= 0)
		{
			PlayerPrefs.DeleteKey(LOG_FILE_NAME);
		}
		else
		{
			MessageList sendList = new MessageList(pendingList);
			PlayerPrefs.SetString(LOG_FILE_NAME, sendList.Json);
			PlayerPrefs.Save();
		}

		// Keeps the newest 50 sent messages, e.g. with 53 the first 3 are dropped.
		if (_serverErrorList.Count > MAX_ERROR_LOG)
			_serverErrorList.RemoveRange(0, _serverErrorList.Count - MAX_ERROR_LOG);

		ReceiveList receiveList = new ReceiveList(_serverErrorList);
		PlayerPrefs.SetString(LOG_SERVER_FILE_NAME, receiveList.Json);

		_serverErrorList = null;
		_sendErrorList = null;
	}
}
