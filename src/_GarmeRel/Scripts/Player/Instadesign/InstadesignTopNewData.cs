using System.Collections.Generic;

namespace _GarmeRel.Scripts.Player.Instadesign
{
	/// <summary>
	/// Newest designs of all players (global) and of players with the same locale (local).
	/// </summary>
	public class InstadesignTopNewData
	{
		public List<UserWork> global = new List<UserWork>();
		public List<UserWork> local = new List<UserWork>();
	}
}
