/*
 * Sends one DebugLogger report to the log method with a fixed index, the report type as text and
 * its JSON as doc; the reply is typed as RegisterResponse.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestLog : Request
	{	
		private static string	method = "log";

		private RequestLog (string method) : base (method) {}
	
		public static void Send(DebugLogger.LogForm report, Action<RegisterResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestLog (method);
			request.AddArgument ("index", "mydesign");
			request.AddArgument ("type", report.type.ToString ());
			request.AddArgument ("doc", report.Json);

			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
