// Stand-in for Unity's engine: WWW and WWWForm, fetching over HTTP with HttpClient (and file:// from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		readonly List<(string field, byte[] data, string file, string mime)> m_files = new List<(string, byte[], string, string)>();
		public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => m_files.Add((fieldName, contents, fileName, mimeType));
		/// <summary>
		/// Unity's multipart Content-Type carries the boundary; this value has none and is only a
		/// hint, since ToContent builds the real body.
		/// </summary>
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", m_files.Count > 0 ? "multipart/form-data" : "application/x-www-form-urlencoded" } };
		/// <summary>
		/// Always the URL-encoded fields, even when binary data was added, where Unity returns the
		/// multipart body; file parts are left out.
		/// </summary>
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var kv in m_fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value)); }
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
		internal HttpContent ToContent()
		{
			if (m_files.Count == 0) return new FormUrlEncodedContent(m_fields);
			var mp = new MultipartFormDataContent();
			foreach (var kv in m_fields) mp.Add(new StringContent(kv.Value), kv.Key);
			foreach (var f in m_files) { var c = new ByteArrayContent(f.data ?? new byte[0]); c.Headers.TryAddWithoutValidation("Content-Type", f.mime); mp.Add(c, f.field, f.file); }
			return mp;
		}
	}

	/// <summary>A download that runs in the background; a coroutine yielding it waits until it is done.</summary>
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		float m_progress;
		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		public string url { get; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, null, postData, headers) { }
		WWW(string url, WWWForm form, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(form, postData, headers));
		}

		async Task Fetch(WWWForm form, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url == null) throw new ArgumentException("url is null");
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring(7));
					if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
					else m_error = "Couldn't open file " + path;
					return;
				}
				HttpRequestMessage req;
				if (form != null) req = new HttpRequestMessage(HttpMethod.Post, url) { Content = form.ToContent() };
				else if (postData != null) req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
				else req = new HttpRequestMessage(HttpMethod.Get, url);
				if (headers != null)
					foreach (var kv in headers)
						if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
						{ req.Content.Headers.Remove(kv.Key); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); }
				using (var resp = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					foreach (var h in resp.Headers) m_headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					foreach (var h in resp.Content.Headers) m_headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					m_headers["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
			finally { m_progress = 1f; m_done = true; }
		}

		public override bool keepWaiting => !m_done;
		public bool isDone => m_done;
		/// <summary>
		/// Stays 0 while the fetch runs and jumps to 1 when it ends, where Unity reports progress
		/// during the download.
		/// </summary>
		public float progress => m_progress;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes : new byte[0];
		public int size => bytes.Length;
		public string text
		{
			get
			{
				var b = bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}
		public Dictionary<string, string> responseHeaders => m_done ? new Dictionary<string, string>(m_headers) : new Dictionary<string, string>();
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Nothing is loaded from the bytes, unlike Unity: a finished request with no error gives
		/// an empty AssetBundle named by the URL.
		/// </summary>
		public AssetBundle assetBundle => m_done && m_error == null ? new AssetBundle { name = url } : null;
		/// <summary>
		/// Does nothing, whereas Unity aborts a running request on Dispose; the background fetch
		/// here still runs to its end.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		/// <summary>Form-style escaping as Unity does it: spaces become '+', everything but letters and digits %xx.</summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else bytes.AddRange(e.GetBytes(c.ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}
}
