using System.Collections.Generic;

namespace _GarmeRel.Scripts.Player.Instadesign
{
	/// <summary>
	/// The player's own published designs; Rank is the sum of their likes.
	/// </summary>
	public class InstadesignUsersData
	{
		public List<UserWork> works = new List<UserWork>();

		public int Rank
		{
			get
			{
				int rank = 0;
				foreach (var work in works)
				{
					rank += work.GetLikesCount();
				}
				return rank;
			}
		}
	}
}
