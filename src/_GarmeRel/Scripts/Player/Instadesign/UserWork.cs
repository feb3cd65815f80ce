/*
 * Holds one player's published design of one house and turns the server's parallel photos,
 * previews and likes lists into one UserWorkPhoto per photo; GetLikesCount sums the likes of those
 * records.
 */
using System.Collections.Generic;
using Client;

namespace _GarmeRel.Scripts.Player.Instadesign
{
	/// <summary>
	/// A published design of one house by one player, with its photos. Built from the server's
	/// parallel photos/preview/likes lists.
	/// </summary>
	public class UserWork
	{
		public int UserId { get; private set; }
		public string UserName { get; private set; }
		public int HouseId { get; private set; }
		public string WorkName { get; private set; }
		public List<UserWorkPhoto> UserWorkPhotos { get; private set; }

		public UserWork(int userId, string userName, int houseId, string workName, List<string> photos, List<string> previews, List<int> likes)
		{
			UserId = userId;
			UserName = userName;
			HouseId = houseId;
			WorkName = workName;
			UserWorkPhotos = new List<UserWorkPhoto>();

			// The photos list alone sets the count; null gives no photos, and extra previews or
			// likes are ignored.
			int count = photos == null ? 0 : photos.Count;
			for (int i = 0; i < count; i++)
			{
				// A missing preview falls back to the photo itself and a missing like count to 0,
				// e.g. 3 photos with 2 likes give the third photo 0 likes.
				string preview = previews != null && i < previews.Count ? previews[i] : photos[i];
				int likeCount = likes != null && i < likes.Count ? likes[i] : 0;
				UserWorkPhotos.Add(new UserWorkPhoto(userId, houseId, i, photos[i], preview, likeCount));
			}
		}

		public int GetLikesCount()
		{
			int count = 0;
			foreach (var photo in UserWorkPhotos)
			{
				count += photo.Likes;
			}
			return count;
		}
	}
}
