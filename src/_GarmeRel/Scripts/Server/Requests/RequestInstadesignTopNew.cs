/*
 * Requests a page of new instadesign entries under a filter, which is sent as its ToString text.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestInstadesignTopNew: Request
	{
		static string method = "instadesign.topNew";

		RequestInstadesignTopNew (string method): base (method) {}

		public static void Send (
			int	from,
			int	count,
			RequestInstadesignTopNewFilter	filter,
			Action<InstadesignTopNewResponse []> onSuccess = null,
			Action onFail = null)
		{
			var request = new RequestInstadesignTopNew (method);
			request.AddArgument("filter", filter.ToString ());
			// skip and limit are sent only when positive, so from 0 with count 10 sends just
			// filter and limit.
			if (from  > 0) request.AddArgument("skip", from.ToString ());
			if (count > 0) request.AddArgument("limit", count.ToString ());

			request.ProcessSendRequest(onSuccess, onFail);
		}
	}
}
