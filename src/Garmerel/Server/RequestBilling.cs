using System;
using _GarmeRel.Scripts.Server.Base;

namespace Garmerel.Server
{
	/// <summary>
	/// Hands a validated store purchase (token, package, product and bank item) to the server,
	/// which checks the token with the store. The reply is not read.
	/// </summary>
	public class RequestBilling : Request
	{
		private const string method = "billing.callback";

		private RequestBilling (string method) : base (method) {}

		public static void Callback(string purchaseToken, string packageName, string productId, int bankId, Action<EmptyResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestBilling (method);
			request.AddArgument("purchaseToken", purchaseToken);
			request.AddArgument("packageName", packageName);
			request.AddArgument("productId", productId);
			request.AddArgument("bankId", bankId.ToString());
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
