using System.Collections.Generic;

namespace _GarmeRel.Scripts.Player.Instadesign
{
	/// <summary>
	/// Most liked designs of the last day, week and month.
	/// </summary>
	public class InstadesignTopPopularData
	{
		public List<UserWork> dayly = new List<UserWork>();
		public List<UserWork> weekly = new List<UserWork>();
		public List<UserWork> monthly = new List<UserWork>();
	}
}
