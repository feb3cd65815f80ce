using System;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Reply to instadesign.create: true when the design was published.
	/// </summary>
	[Serializable]
	public class RequestInstadesignCreateResponse
	{
		public bool status;
	}
}
