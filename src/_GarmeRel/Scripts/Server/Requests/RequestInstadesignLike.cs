using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Likes one photo of a design, named by its author, house (level) and photo index. The server
	/// answers status false for an own photo or a photo already liked.
	/// </summary>
	public class RequestInstadesignLike : Request
	{
		private const string method = "instadesign.like";

		private RequestInstadesignLike (string method) : base (method) {}

		public static void Send(int userId, int level, int index, Action<RequestInstadesignLikeResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestInstadesignLike (method);
			request.AddArgument("userId", userId.ToString());
			request.AddArgument("level", level.ToString());
			request.AddArgument("index", index.ToString());
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
