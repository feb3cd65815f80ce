namespace _GarmeRel.Scripts.Player.Instadesign.Likes
{
	/// <summary>
	/// One like a design of the player received: who liked the design of which house, and when (ms).
	/// </summary>
	public class PlayerLikeItemData
	{
		public string UserName { get; private set; }
		public int HouseIndex { get; private set; }
		public long LikeStamp { get; private set; }

		public PlayerLikeItemData(RequestInstadesignLikesHistoryResponse response)
		{
			UserName = response.fromUserInfo != null ? response.fromUserInfo.name : string.Empty;
			HouseIndex = response.level;
			LikeStamp = response.creation;
		}
	}
}
