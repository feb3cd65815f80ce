/*
 * Requests library data from the lib method with no arguments, using the base class's default URL
 * building.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestLib : Request
	{
		private static string method = "lib";

		private RequestLib (string method) : base (method) {}
	
		public static void Send(Action<LibraryData> onSuccess = null, Action onError = null)
		{
			var request = new RequestLib (method);
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
