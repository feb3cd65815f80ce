// Stand-in for Google Play Games plugin for Unity (GooglePlayGames): the local user. No Play Games
// services exist here, so signing in always fails (callback false) and the user stays signed out.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser()
        {
        }

        public bool authenticated
        {
            get { return false; }
        }

        /// <summary>Empty while signed out.</summary>
        public string userName
        {
            get { return string.Empty; }
        }

        /// <summary>Empty while signed out.</summary>
        public string id
        {
            get { return string.Empty; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("PlayGamesPlatform stand-in: no Play Games services, not signed in");
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
