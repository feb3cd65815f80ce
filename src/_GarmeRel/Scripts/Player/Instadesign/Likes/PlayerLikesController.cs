using System;
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Requests;
using Client;
using UnityEngine;

namespace _GarmeRel.Scripts.Player.Instadesign.Likes
{
	/// <summary>
	/// Likes: polls the likes the player's designs received (history of the last
	/// client.instadesign.playerLikesCount and the total count) every playerLikesUpdateDelay
	/// seconds, errorRefreshDelay after a failure, and sends the player's likes. Photos liked by
	/// the player are remembered in PlayerPrefs, as is the newest like seen in the likes window.
	/// </summary>
	public class PlayerLikesController
	{
		private const string LIKED_PREFS_KEY = "LikedPhotos";
		private const string SEEN_PREFS_KEY = "LikesSeenStamp";

		public event Action<int> OnPlayerTotalLikesCountChanged;

		public List<PlayerLikeItemData> PlayerLikesHistory { get; private set; }

		private readonly PlayerModel _model;
		private readonly HashSet<string> _likedPhotos = new HashSet<string>();
		private int _totalLikesCount;
		private bool _prepared;
		private bool _isUpdating;
		private int _nextUpdateStamp;

		public PlayerLikesController(PlayerModel model)
		{
			_model = model;
			PlayerLikesHistory = new List<PlayerLikeItemData>();

			string liked = PlayerPrefs.GetString(LIKED_PREFS_KEY, string.Empty);
			foreach (var key in liked.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries))
			{
				_likedPhotos.Add(key);
			}
		}

		private static ControlLibrary.ControlClient.InstadesignSettings Settings
		{
			get { return SettingsLibrary.Instance.client.instadesign; }
		}

		/// <summary>
		/// Newest first.
		/// </summary>
		public List<PlayerLikeItemData> PlayerSortedLikesHistory
		{
			get
			{
				var sorted = new List<PlayerLikeItemData>(PlayerLikesHistory);
				sorted.Sort((a, b) => b.LikeStamp.CompareTo(a.LikeStamp));
				return sorted;
			}
		}

		public void Prepare()
		{
			_prepared = true;
			UpdateLikes();
		}

		public void Update()
		{
			if (_prepared && !_isUpdating && PFExtension.GetTimestamp() >= _nextUpdateStamp)
			{
				UpdateLikes();
			}
		}

		public int GetTotalLikesCount()
		{
			return _totalLikesCount;
		}

		public void MarkLikesSeen()
		{
			long newest = 0;
			foreach (var like in PlayerLikesHistory)
			{
				newest = Math.Max(newest, like.LikeStamp);
			}
			PlayerPrefs.SetString(SEEN_PREFS_KEY, newest.ToString());
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A photo can be liked unless it is the player's own or the player has liked it.
		/// </summary>
		public void CheckCanLikeUserPhoto(UserWorkPhoto photo, Action<bool> callback)
		{
			bool canLike = photo != null && photo.UserId != _model.id && !_likedPhotos.Contains(GetPhotoKey(photo));
			if (callback != null)
			{
				callback(canLike);
			}
		}

		/// <summary>
		/// A counted like adds one to the photo. A refused like (own or already liked) is
		/// remembered too; a failed request answers status false.
		/// </summary>
		public void LikeUserWork(UserWorkPhoto photo, Action<RequestInstadesignLikeResponse> callback)
		{
			RequestInstadesignLike.Send(photo.UserId, photo.HouseId, photo.Index, response =>
			{
				if (response == null)
				{
					response = new RequestInstadesignLikeResponse();
				}
				if (response.status)
				{
					photo.Likes++;
				}
				RememberLiked(photo);
				if (callback != null)
				{
					callback(response);
				}
			}, () =>
			{
				if (callback != null)
				{
					callback(new RequestInstadesignLikeResponse());
				}
			});
		}

		private void RememberLiked(UserWorkPhoto photo)
		{
			if (_likedPhotos.Add(GetPhotoKey(photo)))
			{
				PlayerPrefs.SetString(LIKED_PREFS_KEY, string.Join(";", new List<string>(_likedPhotos).ToArray()));
				PlayerPrefs.Save();
			}
		}

		private static string GetPhotoKey(UserWorkPhoto photo)
		{
			return photo.UserId + "_" + photo.HouseId + "_" + photo.Index;
		}

		/// <summary>
		/// The count is asked for first, so the history stored with it holds at least the likes
		/// counted.
		/// </summary>
		private void UpdateLikes()
		{
			_isUpdating = true;
			RequestInstadesignLikesCount.Send(_model.id, -1, -1, counts =>
			{
				int total = counts != null && counts.Length > 0 ? counts[0].count : 0;
				RequestInstadesignLikesHistory.Send(Settings.playerLikesCount, history =>
				{
					var list = new List<PlayerLikeItemData>();
					if (history != null)
					{
						foreach (var item in history)
						{
							list.Add(new PlayerLikeItemData(item));
						}
					}
					PlayerLikesHistory = list;
					FinishUpdate(Settings.playerLikesUpdateDelay);

					if (total != _totalLikesCount)
					{
						_totalLikesCount = total;
						if (OnPlayerTotalLikesCountChanged != null)
						{
							OnPlayerTotalLikesCountChanged(total);
						}
					}
				}, () => FinishUpdate(Settings.errorRefreshDelay));
			}, () => FinishUpdate(Settings.errorRefreshDelay));
		}

		private void FinishUpdate(int delay)
		{
			_isUpdating = false;
			_nextUpdateStamp = PFExtension.GetTimestamp() + delay;
		}
	}
}
