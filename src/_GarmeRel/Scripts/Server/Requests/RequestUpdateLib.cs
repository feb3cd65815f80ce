/*
 * Requests the library from a caller-chosen host with its own URL layout. Send wraps the caller's
 * callbacks in OnRequestSuccess and OnRequestFailed, so the requested locale is passed back with
 * the result or the failure.
 */
using System;
using System.Text;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	public class RequestUpdateLib : Request
	{
		private static string method = "lib";

		private string _host;
		private string _locale;
		private string _libver;
		private string _replacePlatform;

		private Action<LibraryData, string> _onSuccess;
		private Action<string>				_onError;

		private RequestUpdateLib (string host, string locale, string libver, Action<LibraryData, string> onSuccess, Action<string> onError, string replacePlatform) : base (method) 
		{
			_host = host;
			_locale = locale;
			_libver = libver;
			_replacePlatform = replacePlatform;

			_onSuccess = onSuccess;
			_onError = onError;
		}

		public static void Send(string host, string locale, string libver, Action<LibraryData, string> onSuccess = null, Action<string> onError = null, string replacePlatform = "")
		{
			var requestUpdateLib = new RequestUpdateLib (host, locale, libver, onSuccess, onError, replacePlatform);
			requestUpdateLib.ProcessSendRequest<LibraryData>(requestUpdateLib.OnRequestSuccess, requestUpdateLib.OnRequestFailed);
		}
	
		protected override string ConstructUrl ()
		{
			// replacePlatform is appended verbatim, so whatever it holds lands directly after the
			// JSON's closing brace.
			var authvars = "?authvars={\"platformId\":\"1\",\"locale\":\"" +
				_locale + "\",\"libver\":\"" +
				_libver + "\"}" + _replacePlatform; ;
			
			_urlStringBuilder = CreateDefaultStringBuilder();
			
			_urlStringBuilder.Append(_method);
			_urlStringBuilder.Append(authvars);
			
			return _urlStringBuilder.ToString ();
		}

		/// <summary>
		/// Example: host h, platform p and lastKnownHostId 3 give h-p/3/, followed by
		/// lib?authvars=...; a null or empty host id drops the 3/ segment.
		/// </summary>
		protected override StringBuilder CreateDefaultStringBuilder ()
		{
			var stringBuilder = new StringBuilder();

			stringBuilder.Append (_host);
			stringBuilder.Append ("-");
			stringBuilder.Append (Garmerel.Native.Crossplatform.DeviceInfo.Platform);
			stringBuilder.Append ("/");

			if (!string.IsNullOrEmpty (Main.lastKnownHostId)) {
				stringBuilder.Append (Main.lastKnownHostId);
				stringBuilder.Append ("/");
			}

			return stringBuilder;
		}

		/// <summary>
		/// Null callbacks are skipped, so both are optional.
		/// </summary>
		void OnRequestSuccess (LibraryData libraryData)
		{
			if(_onSuccess != null) { _onSuccess.Invoke(libraryData, _locale); }
		}

		void OnRequestFailed ()
		{
			if(_onError != null) { _onError.Invoke(_locale); }
		}
	}
}
