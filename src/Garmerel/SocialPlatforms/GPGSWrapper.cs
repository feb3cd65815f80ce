/*
 * Static layer over Google Play Games: Init builds a default configuration, activates the platform
 * and signs in the local user. The other two methods report event increments and achievements.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Garmerel.SocialPlatforms
{
	public static class GPGSWrapper
	{
		static bool _isInited = false;

		public static void Init (Action<bool> callback = null)
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
			_isInited = true;

			// The optional callback gets the sign-in result.
			Social.localUser.Authenticate((bool success) => {
				// handle success or failure
				if (callback != null)
					callback.Invoke(success);
			});
		}

		public static void UpdateGPGSEvent(string eventId, uint increment)
		{
			// Reads PlayGamesPlatform.Instance, so Init needs to have run first.
			PlayGamesPlatform.Instance.Events.IncrementEvent(eventId, increment);
		}

		public static void UnlockAchievement(string achievementId)
		{
			// Progress 100 reports the achievement as fully complete; the result is only logged.
			Social.ReportProgress(achievementId, 100.0f, (bool success) => {
				Debug.Log("Achievement unlocked " + success);
			});
		}
	}
}
