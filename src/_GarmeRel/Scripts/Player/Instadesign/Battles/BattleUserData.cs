namespace _GarmeRel.Scripts.Player.Instadesign.Battles
{
	/// <summary>
	/// One side of a design battle; index is 0 (left) or 1 (right). PhotoUrl is relative to
	/// Main.staticUrl unless it is a file:// url.
	/// </summary>
	public class BattleUserData
	{
		public int index;
		public string Name { get; private set; }
		public string PhotoTitle { get; private set; }
		public string PhotoUrl { get; private set; }
		public string PreviewUrl { get; private set; }
		public string AvatarUrl { get; private set; }

		public BattleUserData(int index, string name, string photoTitle, string photoUrl, string previewUrl, string avatarUrl)
		{
			this.index = index;
			Name = name;
			PhotoTitle = photoTitle;
			PhotoUrl = photoUrl;
			PreviewUrl = previewUrl;
			AvatarUrl = avatarUrl;
		}
	}
}
