/*
 * Builds the batch of local notifications scheduled when the game goes to the background, and
 * cancels them again. CreateAll empties the shared NotifiesToSent buffer, fills it with lives
 * reminders and then retention reminders, and hands its parallel lists to LocalNotification in one
 * call. CancelAllSent names the same two groups by their base ids.
 */
using System.Collections.Generic;
using System.Linq;
using Garmerel.Native.Crossplatform;
using PFExtensions;
using UnityEngine;

public class LocalNotificationManager
{
    private const int DAY_DURATION_SEC = 86400;

    static readonly NotifiesToSent _notifiesToSent = new NotifiesToSent();

    public static void CreateAll()
    {
        _notifiesToSent.Clear();
        CreateLevelRespawnNotifications();
        CreateRetentionNotifications();
        Debug.LogFormat("Create local notifcation count {0}", _notifiesToSent.id.Count);
        LocalNotification.CreateAll(_notifiesToSent.id.ToArray(), _notifiesToSent.subId.ToArray(),
            _notifiesToSent.notifyBar.ToArray(),
            _notifiesToSent.title.ToArray (), _notifiesToSent.description.ToArray (),
            _notifiesToSent.interval.ToArray (), _notifiesToSent.images.ToArray(), "My Design");
    }

    public static void CancelAllSent()
    {
        // Keys are a group id times 1000, matching the ids built in Add (group 1 lives, group 3
        // retention), and each value is how many of that group to cancel, with lives fixed at 5
        // here.
        var id = new Dictionary<int, int> (); // {id, countInFuture}
        id.Add (1000, 5);
        id.Add (3000, SettingsLibrary.Instance.client.retentionNotificationsCount);
        LocalNotification.CancelSentAll (id.Keys.ToArray (), id.Values.ToArray ());
    }

    class NotifiesToSent
    {
        public List<int> id = new List<int>();
        public List<int> subId = new List<int>();
        public List<string> notifyBar = new List<string>();
        public List<string> title = new List<string>();
        public List<string> description = new List<string>();
        public List<int> interval = new List<int>();
        public List<string> images = new List<string>();

        public void Add(int _id, int _subId, string _notifyBar, string _title, string _description, ref int _interval,
            string image)
        {
            Debug.Log("<color=red>Notification (Id=" + _id + ", SubId=" + _subId + ") will show at " +
                                  (PFExtension.TimestampToDateTime(PFExtension.GetTimestamp() + _interval)) +
                                  "</color>");
            // The log above shows the interval before MissNightTime adjusts it, and because
            // _interval is passed by ref, the caller's variable also gets the adjusted value.
            PFExtension.MissNightTime(ref _interval);

            // Group 1 with index 2 gives 1002, so lives and retention ids stay distinct as long as
            // subId stays below 1000.
            id.Add(_id * 1000 + _subId);
            subId.Add(_subId);
            notifyBar.Add(_notifyBar);
            title.Add(_title);
            description.Add(_description);
            interval.Add(_interval);
            images.Add(image);
        }

        public void Clear()
        {
            id.Clear();
            subId.Clear();
            notifyBar.Clear();
            title.Clear();
            description.Clear();
            interval.Clear();
            images.Clear();
        }
    }

    private static void CreateLevelRespawnNotifications()
    {
        var lib = NotificationLibrary.Instance.GetItem(NotificationLibrary.LEVEL_RESPAWN);
        if (lib == null)
            return;

        // One reminder per missing life, the first when the next life arrives and each later one
        // respawnTime seconds after it; with the next life in 300 s and respawnTime 1800, the
        // offsets are 300, 2100 and 3900.
        var countForever = _GarmeRel.Scripts.Player.Player.Instance.Lives.CountToFull();
        var firstAutoIncrementTime = _GarmeRel.Scripts.Player.Player.Instance.Lives.GetTimeToNextAutoIncrement();

        for (var i = 0; i < countForever; ++i)
        {
            var timeDeltaInSeconds = firstAutoIncrementTime + SettingsLibrary.Instance.client.health.respawnTime * i;
            // A non-positive offset is skipped with a warning, but i still advances, so later
            // entries keep their own subId.
            if (timeDeltaInSeconds > 0)
            {
                var interval = timeDeltaInSeconds;
                var randomContent = lib.text.GetRandomElement();
                _notifiesToSent.Add(1, i,
                    randomContent.shortMessage, randomContent.title, randomContent.message,
                    ref interval, "ic_stat_01_3");
            }
            else
            {
                Debug.LogWarning(
                    "Trying to schedule lives notification in the past! This does not look good...");
            }
        }
    }

    private static void CreateRetentionNotifications()
    {
        var lib = NotificationLibrary.Instance.GetItem(NotificationLibrary.RETENTION);
        if (lib == null)
            return;
        var dayInterval = 1;
        var countNotifications = SettingsLibrary.Instance.client.retentionNotificationsCount;
        for (var i = 0; i < countNotifications; i++)
        {
            var timeInSeconds = DAY_DURATION_SEC * dayInterval;
            var randomContent = lib.text.GetRandomElement();
            _notifiesToSent.Add(3, i,
                randomContent.shortMessage, randomContent.title, randomContent.message,
                ref timeInSeconds, "ic_stat_01_3");
            // The day step grows by 2, 4, 6 and so on, so reminders land on days 1, 3, 7, 13, 21
            // and onward after the pause.
            dayInterval += (i + 1) * 2;
        }
    }
}
