using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Fetches the published designs of one user, one item per house.
	/// </summary>
	public class RequestInstadesignGet : Request
	{
		private const string method = "instadesign.get";

		private RequestInstadesignGet (string method) : base (method) {}

		public static void Send(int userId, Action<InstadesignGetResponse []> onSuccess = null, Action onError = null)
		{
			var request = new RequestInstadesignGet (method);
			request.AddArgument("userId", userId.ToString());
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
