/*
 * Requests a page of popular instadesign entries for a period sent as its ToString text. skip and
 * limit are added only when positive, and both default to 0, so by default only the period is
 * sent.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestInstadesignTopPop: Request
	{
		private static string method = "instadesign.topPop";

		private RequestInstadesignTopPop (string method): base (method) {}

		public static void Send (
			RequestInstadesignTopPopPeriod	period,
			int	from = 0,
			int	count = 0,
			Action<InstadesignTopPopularResponse []> onSuccess = null,
			Action onFail = null)
		{
			var request = new RequestInstadesignTopPop (method);
			request.AddArgument("period", period.ToString ());
			if (from  > 0) request.AddArgument("skip", from.ToString ());
			if (count > 0) request.AddArgument("limit", count.ToString ());

			request.ProcessSendRequest(onSuccess, onFail);
		}
	}

}
