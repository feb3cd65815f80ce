using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.Networking;

namespace _GarmeRel.Scripts.Server.Base
{
	/// <summary>
	/// Base of every game-server call. The url is
	/// &lt;host&gt;-&lt;platform&gt;/[&lt;hostId&gt;/]&lt;method&gt;?authvars={"platformId":..,"locale":..,"libver":..};
	/// the host is Main.apiUrl once the canvas call has given it, before that Main.initialUrl.
	/// Arguments go in a POST form (a GET is sent when there are none). The reply text is parsed
	/// with JsonUtility into the success type; an array type is parsed through a wrapper, because
	/// JsonUtility reads only objects. Transport, HTTP and parse errors go to onFail.
	/// </summary>
	public abstract class Request
	{
		private const string DEFAULT_SCHEME = "https://";

		protected string _method;
		protected StringBuilder _urlStringBuilder;

		private readonly List<KeyValuePair<string, string>> _arguments = new List<KeyValuePair<string, string>>();
		private readonly List<BinaryArgument> _binaryArguments = new List<BinaryArgument>();

		private class BinaryArgument
		{
			public string key;
			public byte[] data;
			public string fileName;
			public string mimeType;
		}

		[Serializable]
		private class ArrayWrapper<TItem>
		{
			public TItem[] items;
		}

		protected Request(string method)
		{
			_method = method;
		}

		protected void AddArgument(string key, string value)
		{
			_arguments.Add(new KeyValuePair<string, string>(key, value));
		}

		/// <summary>
		/// Adds a file part; a request with file parts is sent as a multipart form.
		/// </summary>
		protected void AddBinaryArgument(string key, byte[] data, string fileName, string mimeType)
		{
			_binaryArguments.Add(new BinaryArgument { key = key, data = data, fileName = fileName, mimeType = mimeType });
		}

		protected void ProcessSendRequest<T>(Action<T> onSuccess, Action onFail)
		{
			string url = ConstructUrl();
			WWWForm form = CreateForm();
			MainBehavior.Instance.StartCoroutine(SendRoutine(url, form, onSuccess, onFail));
		}

		protected virtual string ConstructUrl()
		{
			_urlStringBuilder = CreateDefaultStringBuilder();
			_urlStringBuilder.Append(_method);
			_urlStringBuilder.Append("?authvars=");
			_urlStringBuilder.Append(Uri.EscapeDataString(CreateAuthvars()));
			return _urlStringBuilder.ToString();
		}

		/// <summary>
		/// Host, dash, platform and slash, then the host id and a slash when the canvas has given
		/// one. A host written without a scheme gets https.
		/// </summary>
		protected virtual StringBuilder CreateDefaultStringBuilder()
		{
			var stringBuilder = new StringBuilder();

			string host = string.IsNullOrEmpty(Main.apiUrl) ? Main.initialUrl : Main.apiUrl;
			if (!host.Contains("://"))
			{
				stringBuilder.Append(DEFAULT_SCHEME);
			}
			stringBuilder.Append(host);
			stringBuilder.Append("-");
			stringBuilder.Append(DeviceInfo.Platform);
			stringBuilder.Append("/");

			if (!string.IsNullOrEmpty(Main.lastKnownHostId))
			{
				stringBuilder.Append(Main.lastKnownHostId);
				stringBuilder.Append("/");
			}

			return stringBuilder;
		}

		private static string CreateAuthvars()
		{
			return "{\"platformId\":\"" + (SharedPrefs.UniqueId ?? string.Empty) +
				"\",\"locale\":\"" + SettingsManager.GetLanguage() +
				"\",\"libver\":\"" + SettingsManager.GetLibraryVersion() + "\"}";
		}

		private WWWForm CreateForm()
		{
			if (_arguments.Count == 0 && _binaryArguments.Count == 0)
			{
				return null;
			}

			var form = new WWWForm();
			foreach (var argument in _arguments)
			{
				form.AddField(argument.Key, argument.Value ?? string.Empty);
			}
			foreach (var argument in _binaryArguments)
			{
				form.AddBinaryData(argument.key, argument.data, argument.fileName, argument.mimeType);
			}
			return form;
		}

		private IEnumerator SendRoutine<T>(string url, WWWForm form, Action<T> onSuccess, Action onFail)
		{
			using (UnityWebRequest webRequest = form == null ? UnityWebRequest.Get(url) : UnityWebRequest.Post(url, form))
			{
				yield return webRequest.SendWebRequest();

				if (webRequest.isNetworkError || webRequest.isHttpError)
				{
					Debug.LogWarningFormat("Request {0} failed: {1} {2}", _method, webRequest.responseCode, webRequest.error);
					if (onFail != null)
					{
						onFail();
					}
					yield break;
				}

				T response;
				try
				{
					response = Parse<T>(webRequest.downloadHandler.text);
				}
				catch (Exception e)
				{
					Debug.LogWarningFormat("Request {0}: reply not readable: {1}", _method, e.Message);
					if (onFail != null)
					{
						onFail();
					}
					yield break;
				}

				if (onSuccess != null)
				{
					onSuccess(response);
				}
			}
		}

		/// <summary>
		/// An empty reply gives the default (null), which callers take as "nothing new".
		/// </summary>
		private static T Parse<T>(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return default(T);
			}

			Type type = typeof(T);
			if (!type.IsArray)
			{
				return Tools.JsonUtility.FromJson<T>(text);
			}

			var parseArray = typeof(Request).GetMethod("ParseArray", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.MakeGenericMethod(type.GetElementType());
			try
			{
				return (T) parseArray.Invoke(null, new object[] { text });
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		private static TItem[] ParseArray<TItem>(string text)
		{
			var wrapper = Tools.JsonUtility.FromJson<ArrayWrapper<TItem>>("{\"items\":" + text + "}");
			return wrapper.items ?? new TItem[0];
		}
	}
}
