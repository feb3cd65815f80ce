using System;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Reply to instadesign.like: true when the like was counted.
	/// </summary>
	[Serializable]
	public class RequestInstadesignLikeResponse
	{
		public bool status;
	}
}
