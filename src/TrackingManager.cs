using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Asks iOS once for the permission to track the player (App Tracking Transparency) through the
/// native plug-in; the request is remembered so it is not repeated.
/// </summary>
public class TrackingManager
{
	private const string SENT_KEY = "TrackingAuthorizationSent";

	private static TrackingManager _instance;

	public static TrackingManager Instance
	{
		get { return _instance ?? (_instance = new TrackingManager()); }
	}

	public void SendAuthorization()
	{
		if (PlayerPrefs.GetInt(SENT_KEY, 0) == 1)
		{
			return;
		}

		_RequestTrackingAuthorization();
		PlayerPrefs.SetInt(SENT_KEY, 1);
		PlayerPrefs.Save();
	}

	[DllImport("__Internal")]
	private static extern void _RequestTrackingAuthorization();
}
