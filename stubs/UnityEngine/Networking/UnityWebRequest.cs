// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest, its async operation, download
// and upload handlers, over System.Net.Http.HttpClient. A request runs on a task; its operation
// completes on a later frame of EngineLoop. file:// URLs (and plain absolute paths, which stand for the
// device's jar:file: streaming-assets URLs) read the file: a missing file answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false })
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		private Dictionary<string, string> m_ResponseHeaders;
		private UnityWebRequestAsyncOperation m_Operation;
		private CancellationTokenSource m_Cancel;

		public UnityWebRequest() : this(null, kHttpVerbGET) { }

		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
			: this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError => responseCode >= 400;
		public bool isDone => m_Operation != null && m_Operation.isDone;

		public static UnityWebRequest Get(string uri) =>
			new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (formData != null)
			{
				byte[] body = formData.data;
				if (body.Length > 0)
				{
					r.uploadHandler = new UploadHandlerRaw(body) { contentType = formData.headers["Content-Type"] };
				}
			}
			return r;
		}

		/// <summary>
		/// The version and crc are ignored here. Unity caches the bundle under a nonzero version,
		/// and it refuses to load a bundle whose checksum does not match a nonzero crc.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) =>
			new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);

		/// <summary>
		/// Any name and value are stored at any time. Unity throws for a null or empty name, and
		/// once the request has been sent.
		/// </summary>
		public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

		public string GetResponseHeader(string name) =>
			m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out string v) ? v : null;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			Task<Result> task = Run(m_Cancel.Token);
			m_Operation = new UnityWebRequestAsyncOperation(this, op =>
			{
				if (!task.IsCompleted) return false;
				Apply(task.IsFaulted || task.IsCanceled ? new Result { networkError = "Request aborted" } : task.Result);
				return true;
			});
			return m_Operation;
		}

		public void Abort() => m_Cancel?.Cancel();

		public void Dispose()
		{
			m_Cancel?.Cancel();
			downloadHandler?.Dispose();
			uploadHandler?.Dispose();
		}

		private sealed class Result
		{
			public long code;
			public byte[] body;
			public string networkError;
			public Dictionary<string, string> headers;
		}

		private void Apply(Result r)
		{
			responseCode = r.code;
			m_ResponseHeaders = r.headers;
			if (r.networkError != null)
			{
				isNetworkError = true;
				error = r.networkError;
			}
			else if (r.code >= 400)
			{
				error = "HTTP/1.1 " + r.code + " " + ReasonPhrase(r.code);
			}
			downloadHandler?.Receive(r.body ?? new byte[0]);
		}

		private static string ReasonPhrase(long code)
		{
			string s = ((System.Net.HttpStatusCode)code).ToString();
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i])) sb.Append(' ');
				sb.Append(s[i]);
			}
			return sb.ToString();
		}

		private Task<Result> Run(CancellationToken token)
		{
			string target = url ?? string.Empty;
			byte[] body = uploadHandler?.data;
			string contentType = uploadHandler?.contentType;
			string verb = method ?? kHttpVerbGET;
			var headers = new Dictionary<string, string>(m_Headers);
			return Task.Run(async () =>
			{
				Uri uri;
				if (Path.IsPathRooted(target) && !target.Contains("://")) uri = new Uri(Path.GetFullPath(target));
				else if (!Uri.TryCreate(target, UriKind.Absolute, out uri)) return new Result { networkError = "Cannot resolve destination host" };
				if (uri.IsFile)
				{
					string path = uri.LocalPath;
					return File.Exists(path)
						? new Result { code = 200, body = File.ReadAllBytes(path) }
						: new Result { code = 404, body = new byte[0] };
				}
				try
				{
					using (var msg = new HttpRequestMessage(new HttpMethod(verb), uri))
					{
						if (body != null)
						{
							msg.Content = new ByteArrayContent(body);
							msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
						}
						foreach (var h in headers)
							if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
							{
								msg.Content.Headers.Remove(h.Key);
								msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						using (HttpResponseMessage resp = await s_Client.SendAsync(msg, token).ConfigureAwait(false))
						{
							var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
							foreach (var h in resp.Headers) rh[h.Key] = string.Join(", ", h.Value);
							foreach (var h in resp.Content.Headers) rh[h.Key] = string.Join(", ", h.Value);
							byte[] data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
							return new Result { code = (long)resp.StatusCode, body = data, headers = rh };
						}
					}
				}
				catch (OperationCanceledException)
				{
					return new Result { networkError = token.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted" };
				}
				catch (HttpRequestException)
				{
					return new Result { networkError = "Cannot connect to destination host" };
				}
			});
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request, Func<AsyncOperation, bool> poll) : base(poll)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; }
	}

	public abstract class DownloadHandler : IDisposable
	{
		private byte[] m_Data;

		public bool isDone { get; private set; }
		public byte[] data => m_Data;
		public string text => m_Data != null ? Encoding.UTF8.GetString(m_Data) : null;

		internal virtual void Receive(byte[] bytes)
		{
			m_Data = bytes;
			isDone = true;
		}

		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	// The stand-in cannot read Unity bundle contents: a downloaded bundle holds its bytes and no assets.
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		private AssetBundle m_Bundle;

		public DownloadHandlerAssetBundle(string url, uint crc) { }

		public AssetBundle assetBundle => m_Bundle ?? (data != null && data.Length > 0 ? m_Bundle = AssetBundle.LoadFromMemory(data) : null);

		public static AssetBundle GetContent(UnityWebRequest www)
		{
			var h = www.downloadHandler as DownloadHandlerAssetBundle;
			// A missing or wrong handler, a failed request, or one not yet done gives null here.
			// Unity throws InvalidOperationException for an unfinished request or a missing
			// handler.
			if (h == null || www.isNetworkError || www.isHttpError) return null;
			return h.assetBundle;
		}
	}

	public abstract class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}
}
