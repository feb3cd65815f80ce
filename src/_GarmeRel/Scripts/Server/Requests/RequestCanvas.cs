using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Asks the initial host where the game's api and static files are; sent before Main.apiUrl is
	/// known, so it goes to Main.initialUrl.
	/// </summary>
	public class RequestCanvas : Request
	{
		private const string method = "canvas";

		private RequestCanvas (string method) : base (method) {}

		public static void Send(Action<CanvasResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestCanvas (method);
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
