// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GPGS <= 0.10): the social
// platform Activate puts behind UnityEngine.Social. There are no Play Games services here, so the
// user is never signed in: Authenticate and ReportProgress answer false, events are not sent.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
        private readonly PlayGamesEventsClient _events = new PlayGamesEventsClient();

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform();
                }
                return _instance;
            }
        }

        /// <summary>Makes the instance for this configuration (once).</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }
            else
            {
                Debug.LogWarning("PlayGamesPlatform stand-in: already initialized");
            }
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public PlayGamesEventsClient Events
        {
            get { return _events; }
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("PlayGamesPlatform stand-in: not signed in, achievement " + achievementID + " not reported");
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
