namespace _GarmeRel.Scripts.Player.Instadesign.Battles
{
	/// <summary>
	/// Outcome of a battle pick: the winning side, the hard reward for a right pick and the likes
	/// of the left and right photos.
	/// </summary>
	public class BattleResultData
	{
		public int WinPlayerIndex { get; private set; }
		public int HardDropCount { get; private set; }
		public int LeftUserLikes { get; private set; }
		public int RightUserLikes { get; private set; }

		/// <summary>
		/// win tells whether the selected side won; likes are given as selected and other.
		/// </summary>
		public BattleResultData(int selectedIndex, BattleChooseResponse response, int hardDropCount)
		{
			WinPlayerIndex = response.win ? selectedIndex : 1 - selectedIndex;
			HardDropCount = hardDropCount;
			int selectedLikes = response.likes != null ? response.likes.selected : 0;
			int otherLikes = response.likes != null ? response.likes.other : 0;
			LeftUserLikes = selectedIndex == 0 ? selectedLikes : otherLikes;
			RightUserLikes = selectedIndex == 0 ? otherLikes : selectedLikes;
		}
	}
}
