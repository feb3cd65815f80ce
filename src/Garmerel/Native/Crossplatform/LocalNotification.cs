using System;
using System.Collections.Generic;

namespace Garmerel.Native.Crossplatform
{
    /// <summary>
    /// Bridge to the device's local notifications. The platform plug-in is not part of this
    /// checkout, so the bridge keeps the scheduled notifications itself: each has its id, texts,
    /// icon and the local time it fires at.
    /// </summary>
    public static class LocalNotification
    {
        public class Scheduled
        {
            public int id;
            public int subId;
            public string notifyBar;
            public string title;
            public string description;
            public string image;
            public string appTitle;
            public DateTime fireTime;
        }

        private static readonly List<Scheduled> _scheduled = new List<Scheduled>();

        public static IList<Scheduled> ScheduledNotifications
        {
            get { return _scheduled.AsReadOnly(); }
        }

        private static DateTime _badgeClearedAt = DateTime.MinValue;

        /// <summary>
        /// The app icon's badge: notifications fired since the badge was last cleaned.
        /// </summary>
        public static int IconBadgeCount
        {
            get
            {
                DateTime now = DateTime.Now;
                return _scheduled.FindAll(n => n.fireTime <= now && n.fireTime > _badgeClearedAt).Count;
            }
        }

        /// <summary>
        /// Starts the bridge with nothing scheduled and a clean badge.
        /// </summary>
        public static void Init()
        {
            _scheduled.Clear();
            _badgeClearedAt = DateTime.MinValue;
        }

        public static void CancelAll()
        {
            _scheduled.Clear();
        }

        public static void CleanIconBudge()
        {
            _badgeClearedAt = DateTime.Now;
        }

        /// <summary>
        /// Schedules one notification per index; a notification with an id already scheduled
        /// replaces it.
        /// </summary>
        public static void CreateAll(int[] id, int[] subId, string[] notifyBar, string[] title, string[] description,
            int[] intervalSec, string[] image, string appTitle)
        {
            DateTime now = DateTime.Now;
            for (int i = 0; i < id.Length; i++)
            {
                _scheduled.RemoveAll(n => n.id == id[i]);
                _scheduled.Add(new Scheduled
                {
                    id = id[i],
                    subId = subId[i],
                    notifyBar = notifyBar[i],
                    title = title[i],
                    description = description[i],
                    image = image[i],
                    appTitle = appTitle,
                    fireTime = now.AddSeconds(intervalSec[i])
                });
            }
        }

        /// <summary>
        /// Cancels, for each base id, the notifications id .. id + count - 1.
        /// </summary>
        public static void CancelSentAll(int[] ids, int[] counts)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                int first = ids[i];
                int last = ids[i] + counts[i] - 1;
                _scheduled.RemoveAll(n => n.id >= first && n.id <= last);
            }
        }
    }
}
