// Runs the game as the host joins it: the server stand-in in process, the host's own builders, frames pumped.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameRun : IDisposable
	{
		public readonly GameServer.Server Server;
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		readonly StringWriter log = new StringWriter();
		readonly TextWriter console = Console.Out;

		public GameRun()
		{
			Console.SetOut(log);
			Server = Host.Boot.Start(DataDir);
			Fresh();
		}

		/// <summary>A new start of the program on the same data folder and server.</summary>
		public void Fresh()
		{
			// The server's clock goes on across the restart.
			Server.State.Offset += TimeSpan.FromSeconds(Time.unscaledTime);
			EngineHost.Reset();
			PlayerData._current = null;
			SaveData._current = null;
			BundlesReferences.Bundles.Clear();
			BundleList.bundlelist = null;
			GameControl.isPvp = GameControl.isDungeon = false;
			EngineHost.PersistentDataPath = DataDir;
			SaveLoad.path = DataDir + "/savedGames.ec";
		}

		public void Launch() { Host.Boot.Launch(); }

		/// <summary>A first run, the first tutorial battle won (as GameControl.EnemiesAllDead records it), then a new start.</summary>
		public void LaunchReturning()
		{
			Launch();
			SaveData._current.isFirstTutorialDone = true;
			SaveLoad.Save();
			Fresh();
			Launch();
		}

		public string Call(string target, params string[] args)
		{
			string r = Host.Commands.Call(target, args);
			Host.Boot.Idle();
			return r;
		}

		public string Tap(string name, int n = 1)
		{
			string r = Host.Commands.Tap(name, n);
			Host.Boot.Idle();
			return r;
		}

		/// <summary>The open message's text, or null.</summary>
		public static string Message()
		{
			GameObject error = MenuControl._current.pnlError;
			return error.activeSelf ? error.transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text : null;
		}

		public string Scene { get { return SceneManager.GetActiveScene().name; } }

		public string Log { get { return log.ToString(); } }

		public void Dispose()
		{
			Server.Stop();
			EngineHost.Reset();
			Console.SetOut(console);
		}
	}
}
