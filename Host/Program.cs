// The start: does the part of Unity's player and of the scene files that are not here, and no more.
// `dotnet run --project Host [--data DIR]`, then a player's taps on standard input, one a line:
//   call Type.Method [args]   a public method of the active scene's component of that type, as a button's OnClick
//   wait SECONDS              virtual seconds
//   scene                     prints the active scene
//   quit
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
			}
			GameServer.Server server = Boot.Start(data);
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

		public static GameServer.Server Start(string dataDir)
		{
			GameServer.Server server = new GameServer.Server(AppContext.BaseDirectory);
			server.Start();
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

		/// <summary>Runs frames while requests, scene loads and their timers go on.</summary>
		public static void Idle()
		{
			int loads, guard = 0;
			do
			{
				loads = sceneLoads;
				EngineHost.RunSeconds(2);
				EngineHost.Settle(60);
			} while (loads != sceneLoads && ++guard < 20);
		}
	}

	public static class Commands
	{
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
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
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null) return "call: no method " + methodName + " with " + args.Length + " arguments";
			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type p = ps[i].ParameterType;
				values[i] = p.IsEnum ? Enum.Parse(p, args[i]) : Convert.ChangeType(args[i], p, System.Globalization.CultureInfo.InvariantCulture);
			}
			method.Invoke(method.IsStatic ? null : component, values);
			return "called " + target;
		}
	}
}
