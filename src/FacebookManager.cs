using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook side of the game. This build carries no Facebook sign-in, so the player is never
/// signed in: logins and everything that needs a session answer through their fail path, and the
/// profile stays empty.
/// </summary>
public class FacebookManager : IFacebookManager
{
	private static FacebookManager _instance;

	public static IFacebookManager Instance
	{
		get { return _instance ?? (_instance = new FacebookManager()); }
	}

	private bool _isInitialized;
	private readonly List<object> _friends = new List<object>();

	public string UserId { get; private set; }
	public string Username { get; private set; }
	public string Gender { get; private set; }
	public string Birthday { get; private set; }
	public string Location { get; private set; }

	public List<object> Friends
	{
		get { return _friends; }
	}

	public bool IsLoggedIn
	{
		get { return false; }
	}

	public bool HavePublishActions
	{
		get { return IsLoggedIn; }
	}

	public void Initialize(Action onInitDone)
	{
		_isInitialized = true;
		if (onInitDone != null)
		{
			onInitDone();
		}
	}

	public void SimpleInvite(Action successCallback = null, Action failCallback = null)
	{
		if (failCallback != null)
		{
			failCallback();
		}
	}

	public void ReportPurchase(decimal localizedPrice, string isoCode)
	{
		Debug.Log("FacebookManager: purchase " + localizedPrice + " " + isoCode + " not reported, initialized: " + _isInitialized + ", signed in: " + IsLoggedIn);
	}

	public void GetPlayerInfo(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	public void GetFriends()
	{
		_friends.Clear();
	}

	public void GetInvitableFriends()
	{
		_friends.Clear();
	}

	/// <summary>
	/// Posting needs a session, so it first asks for the login; without one it fails.
	/// </summary>
	public void Feed(string msg, string link, string source, Action onSuccess = null, Action onFail = null, Action onLoginSuccess = null)
	{
		LogInWithPublishPermissions(onLoginSuccess, onFail);
	}

	public void LogInWithPublishPermissions(Action onSuccess = null, Action onFail = null)
	{
		Debug.Log("FacebookManager: sign-in is not available");
		if (onFail != null)
		{
			onFail();
		}
	}

	public bool Buy(string storeId, int bankId)
	{
		return false;
	}

	public void Logout()
	{
		UserId = null;
		Username = null;
		Gender = null;
		Birthday = null;
		Location = null;
		_friends.Clear();
		SettingsManager.SetAuthorized(false);
	}
}
