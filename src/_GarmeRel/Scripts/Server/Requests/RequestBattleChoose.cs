using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Sends the player's pick in the battle the server gave (named by its house, photo index and
	/// stamp); the reply tells whether the pick won and the likes of both photos.
	/// </summary>
	public class RequestBattleChoose : Request
	{
		private const string method = "battle.choose";

		private RequestBattleChoose (string method) : base (method) {}

		public static void Send(int houseId, int photoIndex, long stamp, int selected, Action<BattleChooseResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestBattleChoose (method);
			request.AddArgument("houseId", houseId.ToString());
			request.AddArgument("photoIndex", photoIndex.ToString());
			request.AddArgument("stamp", stamp.ToString());
			request.AddArgument("selected", selected.ToString());
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
