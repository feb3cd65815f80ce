using System;
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Base;

namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Publishes a finished design: house (level), title and the JPEG photos with their previews,
	/// sent as a multipart form (photo0.., preview0..).
	/// </summary>
	public class RequestInstadesignCreate : Request
	{
		private const string method = "instadesign.create";
		private const string JPEG_MIME = "image/jpeg";

		private RequestInstadesignCreate (string method) : base (method) {}

		public static void Send(int level, string title, List<byte[]> photos, List<byte[]> previews, Action<RequestInstadesignCreateResponse> onSuccess = null, Action onError = null)
		{
			var request = new RequestInstadesignCreate (method);
			request.AddArgument("level", level.ToString());
			request.AddArgument("title", title);
			for (int i = 0; i < photos.Count; i++)
			{
				request.AddBinaryArgument("photo" + i, photos[i], "photo" + i + ".jpg", JPEG_MIME);
			}
			for (int i = 0; i < previews.Count; i++)
			{
				request.AddBinaryArgument("preview" + i, previews[i], "preview" + i + ".jpg", JPEG_MIME);
			}
			request.ProcessSendRequest (onSuccess, onError);
		}
	}
}
