/*
 * Sends a sync call carrying the given object's JSON under game, or safeMode true when no object
 * is given; either way the reply is read as a SyncResponse.
 */
using System;
using UnityEngine;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestSync : Request
	{
		protected static string	method = "sync";

		public RequestSync (string method) : base (method) {}

		public static void Send(object dataToSave = null, Action<SyncResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestSync (method);

			if (dataToSave != null)
			{
				var json = JsonUtility.ToJson (dataToSave);
				request.AddArgument("game", json);
			}
			else
				request.AddArgument("safeMode", "true");
			
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
