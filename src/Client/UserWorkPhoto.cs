namespace Client
{
	/// <summary>
	/// One photo of a published design: its author, house and index name it for a like; Photo and
	/// Preview are urls relative to Main.staticUrl.
	/// </summary>
	public class UserWorkPhoto
	{
		public int UserId { get; private set; }
		public int HouseId { get; private set; }
		public int Index { get; private set; }
		public string Photo { get; private set; }
		public string Preview { get; private set; }
		public int Likes { get; set; }

		public UserWorkPhoto(int userId, int houseId, int index, string photo, string preview, int likes)
		{
			UserId = userId;
			HouseId = houseId;
			Index = index;
			Photo = photo;
			Preview = preview;
			Likes = likes;
		}
	}
}
