namespace _GarmeRel.Scripts.Player.Instadesign.Battles
{
	/// <summary>
	/// A design battle: two photos of the same house (HouseId, PhotoIndex), named on the server by
	/// its Stamp, and the player's pick. A tutorial battle is made on the device.
	/// </summary>
	public class BattleData
	{
		public BattleUserData User1 { get; private set; }
		public BattleUserData User2 { get; private set; }
		public int HouseId { get; private set; }
		public int PhotoIndex { get; private set; }
		public long Stamp { get; private set; }
		public bool IsTutorial { get; private set; }
		public int SelectedIndex { get; set; }

		public BattleData(BattleUserData user1, BattleUserData user2, int houseId, int photoIndex, long stamp, bool isTutorial)
		{
			User1 = user1;
			User2 = user2;
			HouseId = houseId;
			PhotoIndex = photoIndex;
			Stamp = stamp;
			IsTutorial = isTutorial;
			SelectedIndex = -1;
		}

		public BattleUserData GetUser(int index)
		{
			return index == 0 ? User1 : User2;
		}
	}
}
