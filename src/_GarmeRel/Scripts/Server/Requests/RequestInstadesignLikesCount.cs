/*
 * Asks the instadesign.likesCount method for like counts and returns the reply as an array of
 * items, each with one count.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestInstadesignLikesCount: Request
	{
		private static string method = "instadesign.likesCount";

		private RequestInstadesignLikesCount (string method): base (method) {}

		public static void Send (int userId = -1, int level = -1, int index = -1, Action<RequestInstadesignLikesCountResponseItem []> onSuccess = null, Action onFail = null)
		{
			var request = new RequestInstadesignLikesCount (method);

			// Negative values, such as the -1 defaults, leave an argument out; zero is sent
			// because the test is >= 0.
			if (userId >= 0) request.AddArgument("userId", userId.ToString());
			if (level >= 0) request.AddArgument("level", level.ToString());
			if (index >= 0) request.AddArgument("index", index.ToString());

			request.ProcessSendRequest(onSuccess, onFail);
		}
	}

	[Serializable]
	public class RequestInstadesignLikesCountResponseItem
	{
		public int		count;
	}
}
