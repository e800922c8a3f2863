/*
 * Sends a real form post through ServerConnection to the in-process server. It checks that a
 * reply's body reaches the complete callback, that a refused connection reaches the error callback
 * with code 0, and that the menu's ErrorCallback sends a failed request again.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ServerConnectionTests
	{
		/// <summary>
		/// ServerConnection is built with a MonoBehaviour owner, and this empty one serves for
		/// that.
		/// </summary>
		class Owner : MonoBehaviour { }

		static void Post(string url, ServerConnection.PostCompleteDelegate ok, ServerConnection.PostErrorDelegate err)
		{
			WWWForm form = new WWWForm();
			form.AddField("devicetype", -1);
			new ServerConnection(new GameObject("owner").AddComponent<Owner>()).SendPost(url, form, ok, err);
			// The engine is run so the post completes and its callback has fired before the caller
			// asserts.
			EngineHost.Settle(30);
			EngineHost.RunSeconds(0.1f);
		}

		[Fact]
		public void AnAnswersBodyGoesToOnComplete()
		{
			using (GameRun game = new GameRun())
			{
				string body = null;
				Post(ServerConnection.hosturl + "/player/register.php", r => body = r, (m, c) => Assert.Fail(m));
				Assert.Contains("\"userid\"", body);
				Assert.Contains("\"result\":1", body);
			}
		}

		[Fact]
		public void ARefusedConnectionGoesToOnErrorWithCodeZero()
		{
			using (GameRun game = new GameRun())
			{
				// Stopping the server makes the connection fail, and the error callback gets code
				// 0 and a message.
				game.Server.Stop();
				string message = null;
				int code = -1;
				Post(ServerConnection.hosturl + "/player/register.php", r => Assert.Fail(r), (m, c) => { message = m; code = c; });
				Assert.False(string.IsNullOrEmpty(message));
				Assert.Equal(0, code);
			}
		}

		[Fact]
		public void TheMenusMessageResendsARequestThatDidNotReachTheServer()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				game.Server.Stop();
				game.Call("MenuControl.RefreshPlayerData");
				// Only log text written after this point is searched, so the match must come from
				// the resend.
				int before = game.Log.Length;
				game.Call("MenuControl.ErrorCallback");
				Assert.Contains("getplayerdetail.php failed", game.Log.Substring(before));
			}
		}
	}
}
