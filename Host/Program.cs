// The start: does the part of Unity's player and of the scene files that are not here, and no more.
// `dotnet run --project Host [--data DIR] [--port N] [--patch URL]`, then a player's taps on standard input,
// one a line (README lists them).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
			// A fixed port keeps the addresses the game saves (news banners) the same from run to run.
			int port = 8780;
			string patch = null;
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--patch") patch = args[i + 1];
			}
			GameServer.Server server = Boot.Start(data, port);
			// The patch server's address, the stand-in's unless given.
			if (patch != null) BundlesReferences.URL_ASSETBUNDLE = patch;
			try
			{
				Boot.Launch();
				Commands.Run(Console.In, Console.Out);
			}
			finally
			{
				server.Stop();
			}
			return 0;
		}
	}

	/// <summary>What the host does before the first scene: the server stand-in, the two settings, the data folder, the scene builders.</summary>
	public static class Boot
	{
		public static int sceneLoads;
		static bool registered;

		/// <summary>Port 0: a free port.</summary>
		public static GameServer.Server Start(string dataDir, int port = 0)
		{
			GameServer.Server server = new GameServer.Server(AppContext.BaseDirectory);
			server.Start(port);
			// The server's time goes on with the engine's virtual time.
			server.State.Clock = () => Time.unscaledTime;
			BundlesReferences.URL_ASSETBUNDLE = server.Url + "/patch/";
			ServerConnection.hosturl = server.Url;
			Directory.CreateDirectory(dataDir);
			EngineHost.PersistentDataPath = dataDir;
			if (!registered)
			{
				registered = true;
				Scenes.Register();
				EngineHost.SceneLoaded += name => { sceneLoads++; Console.WriteLine("scene: " + name); };
			}
			return server;
		}

		/// <summary>Loads the first scene and runs frames until the game waits for the player.</summary>
		public static void Launch()
		{
			SceneManager.LoadScene("loadingScene");
			Idle();
		}

		/// <summary>Runs frames while requests, scene loads and their timers go on. In a battle it stops as soon as a
		/// QTE opens (waiting up to 30 s for the turn of a hero whose special is queued by hand), and runs a tap's
		/// worth (0.1 s) while one is open, so the next line lands inside the QTE's window.</summary>
		public static void Idle()
		{
			if (QteOpen()) { EngineHost.RunSeconds(0.1f); return; }
			int loads, guard = 0;
			do
			{
				loads = sceneLoads;
				float end = Time.unscaledTime + 2f - 0.0001f;
				while ((Time.unscaledTime < end || SpecialQueued() && Time.unscaledTime < end + 28f) && !QteOpen()) EngineHost.Frame();
				if (QteOpen()) return;
				EngineHost.Settle(60);
			} while (loads != sceneLoads && ++guard < 20);
		}

		static bool SpecialQueued()
		{
			GameControl game = GameControl._current;
			return game != null && !game.isAuto && game.isStarted
				&& game.heroes.Any(h => h.isSpecial || h.isAttacking && h.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Special"));
		}

		static bool QteOpen()
		{
			QTAControl qta = QTAControl._current;
			return qta != null && GameControl._current != null && GameControl._current.isStarted && (qta.qtaCircle.activeSelf || qta.qtaSeries.activeSelf || qta.qtaRoullette.activeSelf || qta.qtaBar.activeSelf);
		}
	}

	public static class Commands
	{
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				switch (words[0])
				{
					case "quit":
						return;
					case "scene":
						output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
						break;
					case "wait":
						EngineHost.RunSeconds(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
						EngineHost.Settle(60);
						break;
					case "call":
						output.WriteLine(Call(words[1], words.Skip(2).ToArray()));
						Boot.Idle();
						break;
					case "tap":
						// The name may hold spaces ("GameObject (1)"); a last word that is a number is N.
						int n = words.Length > 2 && int.TryParse(words[words.Length - 1], out n) ? n : 0;
						output.WriteLine(Tap(string.Join(" ", words.Skip(1).Take(words.Length - (n > 0 ? 2 : 1))), Math.Max(n, 1)));
						Boot.Idle();
						break;
					case "type":
						string rest = line.Substring(4).TrimStart();
						output.WriteLine(Type(words[1], rest.Length > words[1].Length ? rest.Substring(words[1].Length + 1) : ""));
						break;
					case "show":
						foreach (Component c in Active<Component>(null).Where(c => c is Text || c is InputField))
							output.WriteLine(c.name + ": " + (c is Text t ? t.text : ((InputField)c).text));
						break;
					default:
						output.WriteLine("unknown command: " + words[0]);
						break;
				}
			}
		}

		/// <summary>Calls Type.Method on the active scene's component of that type, converting the words to the parameters.</summary>
		public static string Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			if (dot < 0) return "call: expected Type.Method";
			string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null);
			if (type == null) return "call: no type " + typeName;
			UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(type);
			if (component == null) return "call: no active " + typeName;
			// The overload whose parameters the words convert to.
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.Where(m => m.Name == methodName && m.GetParameters().Length == args.Length))
			{
				ParameterInfo[] ps = method.GetParameters();
				object[] values = new object[args.Length];
				try
				{
					for (int i = 0; i < args.Length; i++)
					{
						Type p = ps[i].ParameterType;
						values[i] = p.IsEnum ? Enum.Parse(p, args[i]) : Convert.ChangeType(args[i], p, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException) { continue; }
				Handle(() => method.Invoke(method.IsStatic ? null : component, values));
				return "called " + target;
			}
			return "call: no method " + methodName + " with " + args.Length + " arguments of those types";
		}

		/// <summary>Presses the Button of the Nth active object of that name, as a player's tap runs its onClick.</summary>
		public static string Tap(string name, int n = 1)
		{
			Button button = Active<Button>(name).Skip(n - 1).FirstOrDefault();
			// A 3D object with a collider (a battle unit) is touched: pressed and released over two frames.
			Collider collider = button == null ? Active<Collider>(name).Skip(n - 1).FirstOrDefault() : null;
			if (collider != null) { EngineHost.Touch(collider.gameObject); return "touched " + name; }
			if (button == null) return "tap: no active button " + name + (n > 1 ? " " + n : "");
			if (!button.interactable) return "tap: " + name + " is not interactable";
			Handle(() => button.onClick.Invoke());
			return "tapped " + name;
		}

		/// <summary>Sets the text of the active InputField of that name, as a player's typing does.</summary>
		public static string Type(string name, string text)
		{
			InputField field = Active<InputField>(name).FirstOrDefault();
			if (field == null) return "type: no active field " + name;
			field.text = text;
			return "typed " + name;
		}

		/// <summary>The active components of type T in hierarchy order, those on objects of that name where a name is given.</summary>
		static T[] Active<T>(string name) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
				.SelectMany(t => t.GetComponentsInChildren<T>()).Where(c => name == null || c.name == name).ToArray();
		}

		/// <summary>An exception in a handler is logged as the Unity player logs it, and the frames go on.</summary>
		static void Handle(Action handler)
		{
			try { handler(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
