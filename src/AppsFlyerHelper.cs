/*
 * Sends analytics events to AppsFlyer once the SDK is set up. TryInitialize asks SharedPrefs for a
 * unique id and passes Initialize as the callback. Initialize uses that id as the customer user id
 * and sets _isInited. Every Send method checks Enable, which only mirrors _isInited, so events
 * sent before a successful setup are dropped without notice. Purchase events also need a
 * three-letter currency stored through SetCurrency.
 */
using System.Collections.Generic;
using Garmerel.Native.Crossplatform;
using UnityEngine;

public class AppsFlyerHelper
{
	public static string currency;
	private static bool _isInited;
	public static void TryInitialize()
	{
		if (!_isInited)
		{
			SharedPrefs.GenerateUniqueId(string.Empty, Initialize);
		}
	}
	private static void Initialize()
	{
		// Initialize checks the flag again itself, so the callback does nothing once setup has
		// succeeded.
		if (_isInited) return;

		// An empty id leaves _isInited false, so a later TryInitialize call tries again.
		if (string.IsNullOrEmpty(SharedPrefs.UniqueId))
		{
			Debug.Log("AppsFlyer SharedPrefs.UniqueId is empty!");
			return;
		}

		Debug.Log("Start AppsFlyer initialization");
		_isInited = true;
		// SDK debug output is on in development builds only.
		AppsFlyer.setIsDebug(Debug.isDebugBuild);
		AppsFlyer.setCustomerUserID(SharedPrefs.UniqueId);
		Debug.Log("AppsFlyer CustomerUserID = " + SharedPrefs.UniqueId);
		Debug.Log("AppsFlyer unique install ID = " + AppsFlyer.getAppsFlyerId());
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
	}

	public static void SendRevenue(string price, string id)
	{
		if (!Enable)
			return;

		// Revenue is sent only with a three-character code such as "USD"; null or any other length
		// just logs.
		if (currency != null && currency.Length == 3)
		{
			var parameters = new Dictionary<string, string>
				{
					{"af_currency", currency},
					{"af_revenue", price},
					{"af_quantity", "1"},
					{"af_content_id", id}
				};
			AppsFlyer.trackRichEvent("af_purchase", parameters);
			Debug.Log("af_purchase: " + price + " " + currency + " " + id);
		}
		else
		{
			Debug.Log("Currency is not in a legal format");
		}
	}

	public static void SendLevelAchieved(string level)
	{
		if (!Enable)
			return;

		var parameters = new Dictionary<string, string>
			{
				{"af_level", level}
			};
		AppsFlyer.trackRichEvent("af_level_achieved", parameters);
	}

	public static void SendLevelCompleted(string level)
	{
		if (!Enable)
			return;

		var parameters = new Dictionary<string, string>
			{
				{"af_level", level}
			};
		// The event name carries the level: level "5" gives "5_level_completed". SendLevelAchieved
		// uses one fixed name instead.
		AppsFlyer.trackRichEvent(level + "_level_completed", parameters);
	}

	public static void SendUniqueIdGenerated()
	{
		if (!Enable)
			return;

		var parameters = new Dictionary<string, string>
			{
				{"platform", DeviceInfo.Platform}
			};
		AppsFlyer.trackRichEvent("unique_id_generated", parameters);
		Debug.Log("==== UniqueIdGenerated has sent");
	}

	public static bool Enable
	{
		get { return _isInited; }
	}

	public static void SetCurrency(string cur)
	{
		// Currency is written only while the stored value is missing or not three characters long.
		// After "USD" is stored, a later "EUR" is ignored. The incoming cur is not checked, so an
		// invalid value can be stored and then replaced.
		if (string.IsNullOrEmpty(currency) || currency.Length != 3)
		{
			currency = cur;
			Debug.Log("AppsFlyerHelper.currency = " + currency);
		}
	}
}
