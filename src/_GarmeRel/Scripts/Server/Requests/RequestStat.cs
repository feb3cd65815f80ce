/*
 * Sends batched statistics to stat.logger. Log turns each entry of every LogTable list into JSON
 * and stores four JSON-array strings in _paramList. It sends only once GenerateUniqueId invokes
 * its callback. ConstructUrl replaces the default URL and writes those pairs as one JSON object in
 * the data query parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestStat: Request
	{
		static string method = "stat.logger";

		Dictionary<string, string> _paramList;

		RequestStat (string method): base (method) 
		{
			_paramList = new Dictionary<string, string>();
		}

		public static void Log(LogTable log, Action<EmptyResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestStat(method);

			var actions = new List<string>();

			Dictionary<string, string> args = request._paramList;
			string sessions 	= string.Join (",", log.sessions.Select(JsonUtility.ToJson).ToArray());
			string authorize 	= string.Join (",", log.authorize.Select(JsonUtility.ToJson).ToArray());
			string battle 		= string.Join (",", log.battles.Select(JsonUtility.ToJson).ToArray());

			// The ten action categories are joined into one array. An empty category gives an
			// empty string, and the Where below drops it, so no stray commas appear. Example: two
			// level entries and nothing else give [{…},{…}].
			actions.Add(string.Join (",", log.level.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.virality.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.tutorial.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.boostBuy.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.boostSpend.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.decor.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.button.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.instagram.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.skipTimer.Select(JsonUtility.ToJson).ToArray()));
			actions.Add(string.Join (",", log.completeHome.Select(JsonUtility.ToJson).ToArray()));

			// sessions, authorize and battle are not filtered, so an empty list becomes [].
			args.Add("sessions", "[" + sessions + "]");
			args.Add("authorize", "[" + authorize + "]");
			args.Add("battle", "[" + battle + "]");
			args.Add("actions", "[" + string.Join (",", actions.Where(s => !string.IsNullOrEmpty(s)).ToArray()) + "]");

			// The delegate ignores anything GenerateUniqueId passes back; sending waits only on
			// the callback being called.
			Garmerel.Native.Crossplatform.SharedPrefs.GenerateUniqueId (string.Empty, delegate {
				request.ProcessSendRequest (onSuccess, onError);
			});
		}

		protected override string ConstructUrl ()
		{
			var stringBuilder = CreateDefaultStringBuilder();

			stringBuilder.Append (method);
			stringBuilder.Append ("?");

			stringBuilder.Append("data");
			stringBuilder.Append("=");

			// The first pair opens with {" and later pairs with ,", and the closing brace follows
			// the last pair, giving data={"sessions":[...],...}. Values go in as raw JSON,
			// unquoted.
			int i = 0;
			foreach(var pair in _paramList)
			{
				if (i == 0)
					stringBuilder.Append("{\"");
				else
					stringBuilder.Append(",\"");
				stringBuilder.Append(pair.Key);
				stringBuilder.Append("\":");
				stringBuilder.Append(pair.Value);
				if (i == _paramList.Count - 1)
					stringBuilder.Append("}");
				i++;
			}

			return stringBuilder.ToString ();
		}
	}
}
