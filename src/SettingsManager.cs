/*
 * Keeps the player's settings as "Name value" lines joined by \r\n in one PlayerPrefs string under
 * the key Settings, creating a default set on first read. Every setter rewrites the whole string
 * through SetSettingValue and then updates a static cache field. Every getter returns its cache
 * unless it still holds the unloaded marker (string.Empty or -1); in that case it parses the
 * stored line and fills the cache. Names are the Settings enum's ToString text, so renaming a
 * member leaves its stored line unmatched.
 */
using System.Collections.Generic;
using UnityEngine;
using DorbeVans;

public class SettingsManager : MonoBehaviour
{
	#region private functions

	static string GetSettingValue(Settings settingName)
	{
		return ParseSettingValue(GetSettingData(settingName));
	}

	/// <summary>
	/// Replaces the matching line in place. If no line matches, the loop ends with i equal to the
	/// old count and the pair is appended. Example: lines [Platform local, Id 0] with Id set to 7
	/// stop at i 1 and give [Platform local, Id 7]. If reading throws, the list stays empty and
	/// only this one pair is saved.
	/// </summary>
	static void SetSettingValue(Settings settingName, string settingValue)
	{
		var settings = new List<string>();

		try
		{
			settings = GetSettingsFileContentsSplit();
		}
		catch
		{
		}

		var lastSetting = settings.Count;

		var i = 0;
		foreach (var setting in settings)
		{
			var settingTitle = ParseSettingName(setting);
			if (settingTitle == settingName.ToString())
			{
				settings[i] = settingName + " " + settingValue;
				break;
			}
			
			i++;
		}

		if (i == lastSetting) settings.Add(settingName + " " + settingValue);

		var newSettingsFileContents = ConcatSettings(settings);

		SetSettingsFileContents(newSettingsFileContents);
	}

	/// <summary>
	/// On first access this seeds the defaults and saves them at once, so later reads find the key:
	/// platform local, id 0, not authorized, music and sound on, library version 16, app version 0,
	/// the system language and the current timestamp.
	/// </summary>
	static string GetSettingsFileContents()
	{
		// load contents if exists
		if (PlayerPrefs.HasKey("Settings"))
			return PlayerPrefs.GetString("Settings");
		
		// create if not exists
		var settings = new List<string>()
		{
			Settings.Platform 	+ " " + "local",
			Settings.Id 		+ " " + "0",
			Settings.IsAuthorized + " " + "false",
			Settings.MusicEnabled + " " + "1",
			Settings.SoundEnabled + " " + "1",
			Settings.LibraryVersion + " " + 16,
			Settings.Language + " " + LocalizationLibrary.GetSystemLanguage(),
			Settings.NotificationTimestamp + " " + DorbeVan.GetTimestamp(),
			Settings.AppVersion + " " + "0"
		};
		var contents = ConcatSettings(settings);
		
		PlayerPrefs.SetString("Settings", contents);
		PlayerPrefs.Save();

		return contents;
	}

	static void SetSettingsFileContents(string settingsFileContents)
	{
		PlayerPrefs.SetString("Settings", settingsFileContents);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Returns the first whole line whose name matches, or string.Empty if none does, which
	/// ParseSettingValue then turns into an empty value.
	/// </summary>
	static string GetSettingData(Settings settingName)
	{
		var settings = GetSettingsFileContentsSplit();

		var settingTitle = settingName.ToString();

		foreach (var setting in settings)
		{
			var currentSettingTitle = ParseSettingName(setting);

			if (currentSettingTitle == settingTitle)
				return setting;
		}

		return string.Empty;
	}

	static List<string> GetSettingsFileContentsSplit()
	{
		// Splitting on \r and \n separately leaves an empty entry between each pair; the loop
		// drops these.
		var separator = new [] {'\r', '\n'};
		var settingsFileContents = GetSettingsFileContents().Split(separator);

		var settings = new List<string>();

		foreach (var settingString in settingsFileContents)
		{
			if (settingString == string.Empty) continue;

			settings.Add(settingString);
		}

		return settings;
	}

	static string[] SplitSettingData(string settingData)
	{
		return settingData.Split(' ');
	}

	static string ParseSettingName(string settingData)
	{
		var splittedSetting = SplitSettingData(settingData);
		return splittedSetting[0];
	}

	static string ParseSettingValue(string settingData)
	{
		var splittedSetting = SplitSettingData(settingData);
		// Anything other than exactly one name and one value reads as empty, so a value containing
		// a space reads as empty. An empty line splits into one part and also yields empty.
		return splittedSetting.Length == 2 ? splittedSetting[1] : string.Empty;
	}

	static string ConcatSettings(List<string> settings)
	{
		var concatenatedSettings = string.Empty;

		// Every line, the last included, ends with \r\n.
		foreach (var setting in settings) concatenatedSettings += setting + "\r\n";

		return concatenatedSettings;
	}

	#endregion

	#region settings names

	public enum Settings
	{
		Platform,
		Id,
		IsAuthorized,
		Language,
		MusicEnabled,
		SoundEnabled,
		LibraryVersion,
		AppVersion,
		NotificationTimestamp
	}

	#endregion

	#region set setting

	public static void SetPlatform(string platformName)
	{
		SetSettingValue(Settings.Platform, platformName);
		_platform = platformName;
	}

	public static void SetId(string idName)
	{
		SetSettingValue(Settings.Id, idName);
		_id = idName;
	}

	public static void SetAuthorized(bool isAuth)
	{
		SetSettingValue(Settings.IsAuthorized, isAuth ? "true" : "false");
		_isAuthorized = isAuth ? 1 : 0;
	}

	public static void SetLanguage(string language)
	{
		SetSettingValue(Settings.Language, language);
		_language = language;
	}

	public static void SetSound(bool isOn)
	{
		SetSettingValue(Settings.SoundEnabled, isOn ? "1" : "0");
		_soundEnabled = isOn ? 1 : 0;
	}

	public static void SetMusic(bool isOn)
	{
		SetSettingValue(Settings.MusicEnabled, isOn ? "1" : "0");
		_musicEnabled = isOn ? 1 : 0;
	}

	public static void SetLibraryVersion(int version)
	{
		SetSettingValue(Settings.LibraryVersion, version.ToString());
		_libVer = version;
	}

	public static void SetAppVersion (string version)
	{
		SetSettingValue (Settings.AppVersion, version);
		_appVer = version;
	}

	public static void SetNotificationTimestamp (int timestamp)
	{
		SetSettingValue (Settings.NotificationTimestamp, timestamp.ToString ());
		_notificationTimestamp = timestamp;
	}

	#endregion

	#region get setting

	public static string GetPlatform()
	{
		// A stored empty value leaves the cache at its marker, so each such call rereads
		// PlayerPrefs.
		if (_platform != string.Empty) return _platform;

		var platform = GetSettingValue(Settings.Platform);
		_platform = platform;

		return _platform;
	}

	public static string GetId()
	{
		if (_id != string.Empty) return _id;

		var id = GetSettingValue(Settings.Id);
		_id = id;

		return _id;
	}

	public static bool IsAuthorized()
	{
		// is set
		if (_isAuthorized != -1) return _isAuthorized == 1;

		// get from PlayerPrefs
		var isAuth = GetSettingValue(Settings.IsAuthorized);

		// Any text other than true, including a missing line, caches 0.
		_isAuthorized = isAuth == "true" ? 1 : 0;

		return _isAuthorized == 1;
	}

	public static string GetLanguage()
	{
		if (_language != string.Empty) return _language;

		var language = GetSettingValue(Settings.Language);
		_language = language;

		return _language;
	}

	public static bool IsMusicEnable()
	{
		if (_musicEnabled != -1) return _musicEnabled == 1;

		var isOn = GetSettingValue(Settings.MusicEnabled);
		_musicEnabled = isOn == "1" ? 1 : 0;

		return _musicEnabled == 1;
	}

	public static bool IsSoundEnable()
	{
		if (_soundEnabled != -1) return _soundEnabled == 1;

		var isOn = GetSettingValue(Settings.SoundEnabled);
		_soundEnabled = isOn == "1" ? 1 : 0;

		return _soundEnabled == 1;
	}

	public static int GetLibraryVersion()
	{
		if (_libVer != -1) return _libVer;

		// int.Parse throws FormatException if the stored value is empty or not a whole number.
		var libVersion = int.Parse(GetSettingValue(Settings.LibraryVersion));
		_libVer = libVersion;

		return _libVer;
	}

	public static string GetAppVersion()
	{
		if(_appVer != string.Empty)	return _appVer;

		var appVersion = GetSettingValue(Settings.AppVersion);
		_appVer = appVersion;

		return _appVer;
	}

	public static int GetNotificationTimestamp()
	{
		if (_notificationTimestamp != -1) return _notificationTimestamp;

		var notificationTimestamp = int.Parse(GetSettingValue(Settings.NotificationTimestamp));
		_notificationTimestamp = notificationTimestamp;

		return _notificationTimestamp;
	}

	#endregion

	#region static variables

	/// <summary>
	/// Cache fields: string.Empty and -1 mean not yet loaded, and setters overwrite them with the
	/// value just saved.
	/// </summary>
	static string _platform = string.Empty;
	static string _id = string.Empty;
	static string _language = string.Empty;

	static int _isAuthorized 		= -1;
	static int _soundEnabled 		= -1;
	static int _musicEnabled 		= -1;
	static int _libVer 				= -1;
	static string _appVer			= string.Empty;
	static int _notificationTimestamp = -1;

	#endregion
}
