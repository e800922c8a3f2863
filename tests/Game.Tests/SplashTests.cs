/*
 * Follows the path from launch into the game. A first launch registers a new account and plays the
 * prologue into the tutorial battle. A relaunch with saved data logs in to the same server
 * account. A session whose secret has expired returns to the splash scene. Two theories call
 * PlayerData's status and version checks directly, without launching the game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SplashTests
	{
		[Fact]
		public void AFirstRunRegistersThenThePrologueLeadsToTheTutorialBattle()
		{
			using (GameRun game = new GameRun())
			{
				game.Launch();
				Assert.Contains("/player/register.php -> result 1", game.Log);
				Assert.Equal("Prolog", game.Scene);
				// Registration leaves a saved user id, a matching server account and three
				// starting characters.
				Assert.False(string.IsNullOrEmpty(SaveData._current.userid));
				Assert.True(game.Server.State.Accounts.ContainsKey(SaveData._current.userid));
				Assert.Equal(3, PlayerData._current.characterInventory.Count);

				// Thirty seconds of engine time let the prologue finish and load the tutorial
				// battle.
				EngineHost.RunSeconds(30);
				Host.Boot.Idle();
				Assert.True(GameControl.isTutorial);
				Assert.Equal(0, GameControl.lvlIdx);
				Assert.Equal("battle", game.Scene);
			}
		}

		[Fact]
		public void AReturningPlayerSignsInToTheSameAccountAndTheMenuShowsTheirData()
		{
			using (GameRun game = new GameRun())
			{
				game.Launch();
				string userid = SaveData._current.userid;
				game.Server.State.Accounts[userid].koko = 4321;
				SaveData._current.isFirstTutorialDone = true;
				// Saving before the relaunch makes the second launch read this user id and the
				// finished tutorial flag.
				SaveLoad.Save();
				game.Fresh();
				game.Launch();

				Assert.Equal("MainMenu", game.Scene);
				Assert.Contains("/player/login.php -> result 1", game.Log);
				Assert.Equal(userid, PlayerData._current.userid);
				// The day's check-in, claimed when the menu opens, adds to what the server held.
				Assert.Equal(game.Server.State.Accounts[userid].koko, PlayerData._current.diamond);
				// The lower bound of 4322 means the check-in added at least one to the 4321 set on
				// the server.
				Assert.InRange(PlayerData._current.diamond, 4322, 5000);
				Assert.Equal(3, PlayerData._current.characterInventory.Count);
				Assert.True(MenuControl._current.pnlCockpit.activeSelf);
				Assert.Contains(PlayerData._current.diamond.ToString("#,0"), Object.FindObjectOfType<CurrencyBarControl>().txtDiamond.text);
			}
		}

		[Theory]
		[InlineData("", 1)]
		[InlineData("{\"online\":1,\"forcekick\":0,\"maintenance\":0,\"appver\":\"1.0.0\",\"patchver\":0}", 1)]
		[InlineData("{\"online\":1,\"forcekick\":1,\"appver\":\"1.0.0\",\"customtext\":\"Back soon;News\"}", 131)]
		[InlineData("{\"online\":0,\"appver\":\"1.0.0\"}", 101)]
		[InlineData("{\"online\":1,\"maintenance\":1,\"appver\":\"1.0.0\"}", 111)]
		[InlineData("{\"online\":1,\"maintenance\":0,\"appver\":\"2.0.0\"}", 121)]
		[InlineData("{\"online\":1,\"forcekick\":1,\"maintenance\":0,\"appver\":\"1.0.0\"}", 101)]
		public void ServerStatusGivesTheCodeOfEachState(string appver, int status)
		{
			// Clearing the instance makes GetCurrent build a fresh one, so no state carries over
			// from an earlier case.
			PlayerData._current = null;
			// An empty string and the plain online status both give 1. A force kick with
			// customtext gives 131 and keeps that text, and one without it gives 101. Offline
			// gives 101, maintenance 111, and a newer appver 121.
			Assert.Equal(status, PlayerData.GetCurrent().ServerStatus(appver));
			if (status == 131) Assert.Equal("Back soon;News", PlayerData._current.customMessage);
		}

		[Theory]
		[InlineData("1.2.0", true)]
		[InlineData("1.1.5", true)]
		[InlineData("1.2.1", false)]
		[InlineData("1.3.0", false)]
		[InlineData("0.2.0", false)]
		[InlineData("1.2", false)]
		public void VersionCheckComparesMajorMinorPatchInOrder(string server, bool accepted)
		{
			// With app version 1.2.0, server versions up to 1.2.0 are accepted, while newer ones,
			// a lower major, and the two-part "1.2" are rejected.
			Application.version = "1.2.0";
			try
			{
				Assert.Equal(accepted, PlayerData.VersionCheck(server));
			}
			finally
			{
				// Restored to 1.0.0, the version the status cases and launched games compare
				// against.
				Application.version = "1.0.0";
			}
		}

		[Fact]
		public void AnExpiredSessionSendsThePlayerBackToTheTitle()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				Assert.Equal("MainMenu", game.Scene);
				// The same account signs in elsewhere: this session's secret has expired.
				WWW other = new WWW(ServerConnection.hosturl + "/player/login.php", Form("userid", PlayerData._current.userid));
				EngineHost.Settle(30);

				MenuControl._current.RefreshPlayerData();
				Host.Boot.Idle();
				Assert.Contains("-> result 0 errorcode 911", game.Log);
				Assert.True(MenuControl._current.pnlError.activeSelf);
				Assert.Equal(WordingControl.GetLocalizedString("SERVER_911"), MenuControl._current.pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text);

				int before = game.Log.Length;
				game.Call("MenuControl.ErrorCallback");
				// The first scene change logged after the callback must be Splash.
				Assert.StartsWith("scene: Splash", game.Log.Substring(before).Split('\n').First(l => l.StartsWith("scene: ")));
			}
		}

		static WWWForm Form(string key, string value)
		{
			WWWForm f = new WWWForm();
			f.AddField(key, value);
			return f;
		}
	}
}
