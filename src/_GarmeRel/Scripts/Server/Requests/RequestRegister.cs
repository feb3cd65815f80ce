/*
 * Calls the register method with no arguments and reads the reply as a RegisterResponse carrying a
 * platformId.
 */
using System;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestRegister : Request
	{	
		private const string method = "register";
		
		private RequestRegister (string method) : base (method) {}

		public static void Send(Action<RegisterResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestRegister (method);
			request.ProcessSendRequest<RegisterResponse> (onSuccess, onError);
		}
	}
}
