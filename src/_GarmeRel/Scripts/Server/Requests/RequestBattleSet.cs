using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Debug call: sets the next battle of the room (house) with the two titles and like counts.
	/// The likes go as typed text.
	/// </summary>
	public class RequestBattleSet : Request
	{
		private const string method = "battle.set";

		private RequestBattleSet (string method) : base (method) {}

		public static void Send(int room, string title1, string title2, string like1, string like2, Action<EmptyResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestBattleSet (method);
			request.AddArgument("room", room.ToString());
			request.AddArgument("title1", title1);
			request.AddArgument("title2", title2);
			request.AddArgument("like1", like1);
			request.AddArgument("like2", like2);
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
