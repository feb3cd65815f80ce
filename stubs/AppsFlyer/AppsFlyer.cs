// Stand-in for the AppsFlyer Unity SDK v4 (install attribution and events, global static class
// AppsFlyer). Nothing is sent anywhere: events are only logged while debug is on, and dropped
// before init.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AppsFlyer
{
    private static bool _isDebug;
    private static string _customerUserId;
    private static string _devKey;
    private static string _appId;
    private static string _gcmProjectNumber;
    private static string _installId;

    public static void setIsDebug(bool shouldEnable)
    {
        _isDebug = shouldEnable;
    }

    public static void setCustomerUserID(string id)
    {
        _customerUserId = id;
    }

    /// <summary>The id of this install, made on first use.</summary>
    public static string getAppsFlyerId()
    {
        if (_installId == null)
        {
            _installId = System.Guid.NewGuid().ToString("N");
        }
        return _installId;
    }

    public static void init(string devKey)
    {
        _devKey = devKey;
        Log("started, dev key " + _devKey);
    }

    public static void setAppID(string appleAppId)
    {
        _appId = appleAppId;
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
        _gcmProjectNumber = googleGCMNumber;
        Log("push project " + _gcmProjectNumber);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        if (_devKey == null)
        {
            Log("not started, event " + eventName + " dropped");
            return;
        }

        StringBuilder text = new StringBuilder("event " + eventName + " (app " + _appId + ", user " + _customerUserId + ")");
        if (eventValues != null)
        {
            foreach (KeyValuePair<string, string> pair in eventValues)
            {
                text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            }
        }
        Log(text.ToString());
    }

    private static void Log(string message)
    {
        if (_isDebug)
        {
            Debug.Log("AppsFlyer stand-in: " + message);
        }
    }
}
