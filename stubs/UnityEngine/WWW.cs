// Stand-in for UnityEngine.WWW and WWWForm (Unity engine). WWW is the old download API: a yieldable
// wrapper over the stand-in UnityWebRequest (done on a later frame). WWWForm builds a POST body:
// url-encoded fields, or multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		private readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Files =
			new List<(string, byte[], string, string)>();
		private readonly string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
			m_Files.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			{ "Content-Type", m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" }
		};

		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
				{
					var sb = new StringBuilder();
					foreach (var f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				var ms = new MemoryStream();
				void Write(string s)
				{
					byte[] b = Encoding.UTF8.GetBytes(s);
					ms.Write(b, 0, b.Length);
				}
				foreach (var f in m_Fields)
				{
					Write("--" + m_Boundary + "\r\n");
					Write("Content-Disposition: form-data; name=\"" + f.Key + "\"\r\n");
					Write("Content-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
					Write(f.Value + "\r\n");
				}
				foreach (var f in m_Files)
				{
					Write("--" + m_Boundary + "\r\n");
					Write("Content-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n");
					Write("Content-Type: " + f.mimeType + "\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					Write("\r\n");
				}
				Write("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly UnityWebRequest m_Request;
		private readonly AsyncOperation m_Operation;

		public WWW(string url)
		{
			m_Request = UnityWebRequest.Get(url);
			m_Operation = m_Request.SendWebRequest();
		}

		public WWW(string url, WWWForm form)
		{
			m_Request = UnityWebRequest.Post(url, form);
			m_Operation = m_Request.SendWebRequest();
		}

		public string url => m_Request.url;
		public bool isDone => m_Operation.isDone;
		public override bool keepWaiting => !m_Operation.isDone;
		public byte[] bytes => isDone ? m_Request.downloadHandler.data ?? new byte[0] : new byte[0];
		public string text => isDone ? m_Request.downloadHandler.text ?? string.Empty : string.Empty;
		public string error => isDone ? m_Request.error : null;

		// A new texture on every read, as in Unity; it is blank-sized 8x8 when the bytes are no image.
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose() => m_Request.Dispose();
	}
}
