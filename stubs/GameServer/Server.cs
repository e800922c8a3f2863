// Stand-in for the game's own game server and patch server: one HttpListener on 127.0.0.1.
//
// new Server(dataRoot) (dataRoot holds Resources/ and AssetBundles/, the Game output folder), Start(port; 0
// for a free one), Url, Stop(). The host points BundlesReferences.URL_ASSETBUNDLE at Url + "/patch/" and
// ServerConnection.hosturl at Url.
// Patch server: /patch/CRC/AssetBundles.list, /patch/CRC/<bundle>.ver ("version;crc") and /patch/<bundle>,
// a zip of <dataRoot>/AssetBundles/<bundle>/.
// Game server: /player/....php, every endpoint the client (src/) calls, each a static method marked
// [Api("/player/x.php")] (Api.cs holds Req and the reply helpers), answering {"result","errorcode","data"}
// from the account the userid picks (a new one for an unknown userid); a secret other than the one the
// account's last sign-in gave answers 911. An unknown path answers {"result":0} and logs.
// A new account: H00_01 the leader (team 1 slot 1), H06_01 (inventory id 1, team 1 slot 3), an H00_01 at
// inventory id 2 to power up with, 5000 koko, 100000 gundu, 500 friend points, two welcome mails and the
// PvP ladder's bot players as friends. State.Clock and Offset give its time: start + Clock() s (the host's
// virtual time) + Offset.

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		public string Url { get; private set; }
		public readonly string DataRoot;
		public readonly GameData Data;
		public readonly State State;

		HttpListener listener;
		Thread thread;
		readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		readonly Dictionary<string, int> bundleVersions = new Dictionary<string, int>();
		static Dictionary<string, Func<Req, JsonNode>> routes;
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public Server(string dataRoot)
		{
			DataRoot = dataRoot;
			Data = new GameData(Path.Combine(dataRoot, "Resources"));
			State = new State(Data);
		}

		/// <summary>Listens on that port, or on a free one for port 0.</summary>
		public void Start(int fixedPort = 0)
		{
			MakeBundles();
			if (routes == null) routes = FindRoutes();
			for (int attempt = 0; ; attempt++)
			{
				int port = fixedPort != 0 ? fixedPort : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try { l.Start(); }
				catch (HttpListenerException) { if (fixedPort == 0 && attempt < 10) continue; throw; }
				listener = l;
				Url = "http://127.0.0.1:" + port;
				break;
			}
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			Console.WriteLine("[server] listening on " + Url);
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l == null) return;
			try { l.Stop(); l.Close(); } catch (Exception) { }
		}

		static int FreePort()
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return port;
		}

		void Loop()
		{
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			try
			{
				string path = ctx.Request.Url.AbsolutePath;
				if (path.StartsWith("/patch/")) Patch(ctx, Uri.UnescapeDataString(path.Substring(7)));
				else if (path.StartsWith("/news/")) Send(ctx, 200, "image/png", new byte[0], path + " -> image");
				else Game(ctx, path);
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] " + ctx.Request.Url.AbsolutePath + " -> exception " + e);
				try { Send(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message), null); } catch (Exception) { }
			}
		}

		void Send(HttpListenerContext ctx, int status, string type, byte[] body, string log)
		{
			// Logged before the reply, so the line comes before whatever the client does with it.
			if (log != null) Console.WriteLine("[server] " + ctx.Request.HttpMethod + " " + log);
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = type;
			res.ContentLength64 = body.Length;
			if (ctx.Request.HttpMethod != "HEAD") res.OutputStream.Write(body, 0, body.Length);
			res.OutputStream.Close();
		}

		// ---- patch server ----

		void MakeBundles()
		{
			string root = Path.Combine(DataRoot, "AssetBundles");
			if (!Directory.Exists(root)) return;
			foreach (string dir in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal))
			{
				string name = Path.GetFileName(dir);
				var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
					.Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/'))
					.OrderBy(f => f, StringComparer.Ordinal).ToList();
				var ms = new MemoryStream();
				using (var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
				{
					using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
					{
						foreach (string rel in files)
						{
							byte[] bytes = File.ReadAllBytes(Path.Combine(dir, rel));
							var entry = zip.CreateEntry(rel);
							entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
							using (var s = entry.Open()) s.Write(bytes, 0, bytes.Length);
							sha.AppendData(Encoding.UTF8.GetBytes(rel + "\n"));
							sha.AppendData(bytes);
						}
					}
					byte[] h = sha.GetHashAndReset();
					bundleVersions[name] = 1 + (int)(BitConverter.ToUInt32(h, 0) % 1000000000u);
				}
				bundles[name] = ms.ToArray();
			}
		}

		void Patch(HttpListenerContext ctx, string rel)
		{
			if (rel == "CRC/AssetBundles.list")
			{
				string list = string.Concat(bundles.Keys.Select(k => k + "\n"));
				Send(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(list), "/patch/" + rel + " -> " + bundles.Count + " bundles");
				return;
			}
			if (rel.StartsWith("CRC/") && rel.EndsWith(".ver"))
			{
				string name = rel.Substring(4, rel.Length - 8);
				if (bundleVersions.TryGetValue(name, out int v))
					Send(ctx, 200, "text/plain", Encoding.UTF8.GetBytes(v + ";0"), "/patch/" + rel + " -> " + v + ";0");
				else
					Send(ctx, 404, "text/plain", new byte[0], "/patch/" + rel + " -> 404");
				return;
			}
			if (bundles.TryGetValue(rel, out byte[] zip))
				Send(ctx, 200, "application/octet-stream", zip, "/patch/" + rel + " -> " + zip.Length + " bytes");
			else
				Send(ctx, 404, "text/plain", new byte[0], "/patch/" + rel + " -> 404");
		}

		// ---- game server ----

		static Dictionary<string, Func<Req, JsonNode>> FindRoutes()
		{
			var d = new Dictionary<string, Func<Req, JsonNode>>();
			foreach (Type t in typeof(Server).Assembly.GetTypes())
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					foreach (ApiAttribute a in m.GetCustomAttributes<ApiAttribute>())
					{
						if (d.ContainsKey(a.Path)) Console.WriteLine("[server] " + a.Path + " routed twice; " + t.Name + "." + m.Name + " answers it");
						d[a.Path] = (Func<Req, JsonNode>)Delegate.CreateDelegate(typeof(Func<Req, JsonNode>), m);
					}
			return d;
		}

		void Game(HttpListenerContext ctx, string path)
		{
			var form = new Dictionary<string, string>();
			foreach (var kv in ParseForm(ctx.Request.Url.Query.TrimStart('?'))) form[kv.Key] = kv.Value;
			if (ctx.Request.HasEntityBody)
			{
				string body;
				using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
				string ct = ctx.Request.ContentType ?? "";
				if (!ct.StartsWith("multipart/"))
					foreach (var kv in ParseForm(body)) form[kv.Key] = kv.Value;
				else
					foreach (var kv in ParseMultipart(body, ct)) form[kv.Key] = kv.Value;
			}
			JsonNode reply;
			if (routes.TryGetValue(path, out var f))
			{
				lock (State)
				{
					var req = new Req(this, path, form);
					// A session's secret is the one its account's last sign-in gave; an older one has expired.
					reply = req["secret"] != "" && State.Accounts.TryGetValue(req["userid"], out var acc) && acc.secret != req["secret"] ? Req.Err(911) : f(req);
				}
			}
			else
			{
				reply = new JsonObject { ["result"] = 0 };
				Console.WriteLine("[server] unknown path " + path);
			}
			string text = reply.ToJsonString(JsonOptions);
			string result = reply is JsonObject o && o["result"] != null ? o["result"].ToString() : "?";
			string code = reply is JsonObject o2 && o2["errorcode"] != null ? " errorcode " + o2["errorcode"] : "";
			Send(ctx, 200, "application/json", Encoding.UTF8.GetBytes(text), path + " -> result " + result + code);
		}

		static IEnumerable<KeyValuePair<string, string>> ParseForm(string s)
		{
			if (string.IsNullOrEmpty(s)) yield break;
			foreach (string part in s.Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string k = eq < 0 ? part : part.Substring(0, eq);
				string v = eq < 0 ? "" : part.Substring(eq + 1);
				yield return new KeyValuePair<string, string>(Decode(k), Decode(v));
			}
		}

		static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

		static IEnumerable<KeyValuePair<string, string>> ParseMultipart(string body, string contentType)
		{
			int b = contentType.IndexOf("boundary=");
			if (b < 0) yield break;
			string boundary = "--" + contentType.Substring(b + 9).Trim('"');
			foreach (string part in body.Split(boundary))
			{
				int nm = part.IndexOf("name=\"");
				int sep = part.IndexOf("\r\n\r\n");
				if (nm < 0 || sep < 0) continue;
				int end = part.IndexOf('"', nm + 6);
				string value = part.Substring(sep + 4);
				if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				yield return new KeyValuePair<string, string>(part.Substring(nm + 6, end - nm - 6), value);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ApiAttribute : Attribute
	{
		public readonly string Path;
		public ApiAttribute(string path) { Path = path; }
	}
}
