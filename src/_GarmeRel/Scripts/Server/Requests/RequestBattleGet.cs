using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Asks for a new design battle: two photos of the same house by two other players.
	/// </summary>
	public class RequestBattleGet : Request
	{
		private const string method = "battle.get";

		private RequestBattleGet (string method) : base (method) {}

		public static void Send(Action<BattleGetResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestBattleGet (method);
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
