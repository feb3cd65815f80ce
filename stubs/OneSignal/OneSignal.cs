// Stand-in for the OneSignal Unity SDK 2.x (push notifications, global class OneSignal). There is
// no push service here: initialising only logs, and no device id is ever handed out, so the
// IdsAvailable callback is not called.
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        Notification
    }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>How a push that arrives while the app is open is shown.</summary>
    public static OSInFocusDisplayOption inFocusDisplayType;

    private static string _appId;

    /// <summary>Begins the set-up for an app id; EndInit on the builder finishes it.</summary>
    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder(appID);
    }

    /// <summary>No push service registers this device here, so the callback never gets ids.</summary>
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailable)
    {
        Debug.Log("OneSignal stand-in: no push service, device ids are not available"
            + (_appId == null ? " (not initialised)" : " for app " + _appId));
    }

    public class UnityBuilder
    {
        private readonly string _builderAppId;

        internal UnityBuilder(string appID)
        {
            _builderAppId = appID;
        }

        public void EndInit()
        {
            _appId = _builderAppId;
            Debug.Log("OneSignal stand-in: initialised for app " + _appId + " (no push service)");
        }
    }
}
