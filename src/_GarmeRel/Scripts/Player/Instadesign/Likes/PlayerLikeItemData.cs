namespace _GarmeRel.Scripts.Player.Instadesign.Likes
{
	/// <summary>
	/// One like a design of the player received: who liked which house's photo and when (ms).
	/// </summary>
	public class PlayerLikeItemData
	{
		public int FromUserId { get; private set; }
		public string UserName { get; private set; }
		public int HouseIndex { get; private set; }
		public int PhotoIndex { get; private set; }
		public long LikeStamp { get; private set; }

		public PlayerLikeItemData(RequestInstadesignLikesHistoryResponse response)
		{
			FromUserId = response.fromUserId;
			UserName = response.fromUserInfo != null ? response.fromUserInfo.name : string.Empty;
			HouseIndex = response.level;
			PhotoIndex = response.photoIndex;
			LikeStamp = response.creation;
		}
	}
}
