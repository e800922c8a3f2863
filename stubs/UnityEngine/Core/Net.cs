// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, finished on a later frame; bundles cached per version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// WWW and WWWForm here send real HTTP requests through one shared HttpClient on a worker task,
	/// and a request is marked done only when the engine calls Finish on a later frame.
	/// LoadFromCacheOrDownload keeps the downloaded bytes in a file for each URL and version, and
	/// reads that file instead of the network when it already exists.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public WWWForm() { }
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		/// <summary>
		/// The encoding argument is ignored, so every value is sent as UTF-8, whereas Unity encodes
		/// the value with the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable, IPending
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string _url;
		Task<Reply> task;
		Reply reply;
		bool done;
		string cacheFile;
		AssetBundle bundle;

		class Reply { public byte[] body; public string error; public Dictionary<string, string> headers = new Dictionary<string, string>(); }

		public WWW(string url) { _url = url; Send(HttpMethod.Get, null, null); }
		public WWW(string url, WWWForm form) { _url = url; Send(HttpMethod.Post, form.data, form.headers); }
		public WWW(string url, byte[] postData) { _url = url; Send(HttpMethod.Post, postData, null); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { _url = url; Send(HttpMethod.Post, postData, headers); }
		WWW(string url, string cacheFile)
		{
			_url = url;
			this.cacheFile = cacheFile;
			if (File.Exists(cacheFile)) { reply = new Reply { body = File.ReadAllBytes(cacheFile) }; Engine.pending.Add(this); }
			else Send(HttpMethod.Get, null, null);
		}

		void Send(HttpMethod method, byte[] body, Dictionary<string, string> headers)
		{
			HttpRequestMessage req = new HttpRequestMessage(method, _url);
			if (body != null)
			{
				req.Content = new ByteArrayContent(body);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
					{
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			task = Task.Run(() => Fetch(req));
			Engine.pending.Add(this);
		}

		static async Task<Reply> Fetch(HttpRequestMessage req)
		{
			Reply r = new Reply();
			try
			{
				using (HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					r.body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!resp.IsSuccessStatusCode) r.error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				r.body = new byte[0];
				r.error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			return r;
		}

		Task IPending.Task { get { return task; } }
		void IPending.Finish()
		{
			if (task != null) reply = task.Result;
			if (cacheFile != null && reply.error == null && !File.Exists(cacheFile))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
				File.WriteAllBytes(cacheFile, reply.body);
			}
			done = true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }
		/// <summary>
		/// The crc argument is ignored here, whereas Unity checks a nonzero CRC against the
		/// downloaded bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, Caching.FileFor(url, version)); }

		public override bool keepWaiting { get { return !done; } }
		public string url { get { return _url; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// This is only ever 0 or 1, whereas Unity reports the fraction that has been downloaded so
		/// far.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? reply.error : null; } }
		public byte[] bytes { get { return done && reply.body != null ? reply.body : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return done ? reply.headers : new Dictionary<string, string>(); } }
		/// <summary>
		/// This gives a new, empty texture each time and never decodes the downloaded bytes,
		/// whereas Unity builds the texture from the image data.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle != null || !done || reply.error != null) return bundle;
				string path = new Uri(_url).AbsolutePath;
				try { bundle = AssetBundle.FromBytes(Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)), reply.body); }
				catch (Exception e) { Debug.LogError("The AssetBundle '" + _url + "' can't be loaded: " + e.Message); }
				return bundle;
			}
		}
		/// <summary>
		/// This does nothing in this stub, whereas Unity's Dispose aborts the request and frees
		/// what it holds.
		/// </summary>
		public void Dispose() { }
	}
}
