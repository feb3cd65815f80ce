using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Fetches the likes the player's designs received, newest first; a positive count limits
	/// them.
	/// </summary>
	public class RequestInstadesignLikesHistory : Request
	{
		private const string method = "instadesign.likesHistory";

		private RequestInstadesignLikesHistory (string method) : base (method) {}

		public static void Send(int count, Action<RequestInstadesignLikesHistoryResponse []> onSuccess = null, Action onError = null)
		{
			var request = new RequestInstadesignLikesHistory (method);
			if (count > 0) request.AddArgument("limit", count.ToString());
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
