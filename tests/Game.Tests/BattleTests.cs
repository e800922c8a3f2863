/*
 * Plays story battles end to end, from the stage select to the victory or defeat panel, and checks
 * the rewards on both the in-process server account and the client's PlayerData. Each test builds
 * a GameRun and starts a stage with StartStory, or with a scripted tutorial run. It then
 * alternates GameRun taps and calls, which idle the host after each, with RunUntil, which pumps
 * EngineHost frames until a panel shows. Battle state is read through statics such as
 * GameControl._current, so a test reads them again after a scene load.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		/// <summary>Runs frames until the condition holds (at most the given virtual seconds).</summary>
		internal static void RunUntil(Func<bool> done, float max = 300f)
		{
			// The deadline is measured in unscaled time, so a double speed or a pause (timeScale
			// 0) neither shortens nor freezes the limit.
			float end = Time.unscaledTime + max;
			while (!done() && Time.unscaledTime < end) EngineHost.Frame();
			// Checking again after the loop makes a timeout fail the test instead of returning
			// quietly.
			Assert.True(done());
		}

		/// <summary>A returning player past the tutorial picks story stage N in the stage select and starts it.</summary>
		internal static GameServer.Account StartStory(GameRun game, int stage, Action<GameServer.Account> setup = null)
		{
			game.LaunchReturning();
			// The account is the server's own row for the client's userid, so edits to it take
			// effect server-side.
			GameServer.Account account = game.Server.State.Accounts[PlayerData._current.userid];
			// The setup runs after this line, so a setup such as a => a.tutorialidx = 3 overrides
			// the 5.
			account.tutorialidx = 5;
			setup?.Invoke(account);
			// The refresh pulls the edited account into the client before the menus read it.
			game.Call("MenuControl.RefreshPlayerData");
			game.Call("MenuControl.OpenStageSelect");
			// Call takes only strings, so the stage number is passed as text; the stage is rotated
			// to and previewed before StartGame.
			game.Call("PlanetChooseControl.RotateStageToCamera", stage.ToString());
			game.Call("PlanetChooseControl.ShowTeamPreview");
			game.Call("PlanetChooseControl.StartGame");
			return account;
		}

		/// <summary>
		/// activeInHierarchy, unlike activeSelf, treats a panel under an inactive parent as hidden.
		/// </summary>
		static bool Shown(GameObject panel) { return panel.activeInHierarchy; }

		[Fact]
		public void AStoryStageStartsFromTheStageSelectAndItsAutoWinBringsStarsLootAndExp()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account account = StartStory(game, 1);
				Assert.Equal("battle", game.Scene);
				GameControl battle = GameControl._current;
				Assert.False(GameControl.isTutorial);
				Assert.Equal(1, GameControl.lvlIdx);
				// Stamina is read after the start, so the value already reflects what starting the
				// stage took.
				Assert.Equal(5, account.stamina);
				// The gold before the battle is kept as the base for the reward deltas below.
				int gundu = account.gundu;

				game.Tap("btnSkip");
				game.Call("GameControl.SetAuto", "True");
				RunUntil(() => Shown(battle.pnlDialog));
				game.Tap("pnlDialog");
				RunUntil(() => Shown(battle.pnlVictory));
				// Stage 1's goals: clear it, within 60 s, with no special skill (auto casts them).
				Assert.True(battle.timeElapsed <= 60 && battle.skillCount > 0);
				// Stars one and two are set and three is not, which matches skillCount > 0 above.
				Assert.Equal(new[] { 1, 1, 0 }, new[] { account.stars[0].s1, account.stars[0].s2, account.stars[0].s3 });
				Assert.Equal(gundu + 100, account.gundu);
				Assert.Equal(20, account.heroes.Find(h => h.inv == account.leaderid).exp);
				// The victory panel's descendant at child 2, then child 1, must have finished
				// fading in to alpha 1.
				Assert.Equal(1f, battle.pnlVictory.transform.GetChild(2).GetChild(1).GetComponent<CanvasGroup>().alpha);

				game.Tap("pnlVictory");
				// The ad's extra loot, refused once, is claimed again from the message's OK.
				EngineHost.RunSeconds(10);
				account.extraReady = false;
				game.Tap("btnWatchAd");
				account.extraReady = true;
				int koko = account.koko;
				game.Tap("btnOk");
				Assert.Equal(koko + 5, account.koko);
				game.Tap("btnOverviewMenu");
				Assert.Equal("MainMenu", game.Scene);
				// Back on the menu, client gold is 200 above the pre-battle base, while the server
				// showed +100 right after the victory.
				Assert.Equal(2, PlayerData._current.stageClearance[0].GetStar());
				Assert.Equal(gundu + 200, PlayerData._current.gold);
			}
		}

		[Fact]
		public void AStageIsWonByHandWithAChosenTargetAQueuedSpecialAndAPerfectQte()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account account = StartStory(game, 1);
				GameControl battle = GameControl._current;
				game.Tap("btnSkip");
				// The test waits for the battle's first stage to start before it picks a target.
				RunUntil(() => battle.currStage == 1 && battle.isStarted);
				HeroControl chosen = battle.enemies[1];
				// The 2 is Tap's count n; the host answers with a "touched" message, and 0.1 s
				// lets the target change land.
				Assert.Equal("touched H01_01(Clone)", Host.Commands.Tap("H01_01(Clone)", 2));
				EngineHost.RunSeconds(0.1f);
				Assert.Same(chosen.gameObject, battle.enemyTarget);

				// The call returns when the hero's turn opens the QTE; the ring is in the perfect band 1 s in.
				game.Call("GameControl.QueueSpecial", account.leaderid.ToString(), "0");
				// The QTE circle must already be up when QueueSpecial returns, leader id and skill
				// index "0".
				Assert.True(QTAControl._current.qtaCircle.activeSelf);
				EngineHost.RunSeconds(1f);
				game.Tap("qtaCircle");
				Assert.Equal(1, battle.perfectQTACount);
				float hp = chosen.HPRem;
				// The recorded HP confirms that the special actually damaged the chosen enemy.
				RunUntil(() => chosen.HPRem < hp);

				RunUntil(() => Shown(battle.pnlDialog));
				game.Tap("pnlDialog");
				RunUntil(() => Shown(battle.pnlVictory));
				game.Tap("pnlVictory");
				game.Tap("btnOverviewNextStage");
				Assert.Equal("MainMenu", game.Scene);
				// Next stage returns to the menu with stage 2 active, while stage 1 keeps its
				// first star.
				Assert.Equal(2, PlanetChooseControl._current.stageActiveIdx);
				Assert.Equal(1, account.stars[0].s1);
			}
		}

		[Fact]
		public void ATeamTooWeakLosesRetriesAndQuitsToTheStageSelectFromThePause()
		{
			using (GameRun game = new GameRun())
			{
				// The leader alone against stage 10.
				GameServer.Account account = StartStory(game, 10, a => a.heroes.Find(h => h.code == "H06_01").team[0] = 0);
				GameControl battle = GameControl._current;
				Assert.Single(battle.heroes);
				game.Tap("btnSkip");
				game.Call("GameControl.SetDoubleSpeed");
				Assert.Equal(2f, Time.timeScale);
				RunUntil(() => Shown(battle.pnlDefeat));
				// A defeat awards no stars, so the account's star list stays empty.
				Assert.Empty(account.stars);

				game.Tap("btnRetry");
				Assert.Equal("battle", game.Scene);
				Assert.Equal(10, GameControl.lvlIdx);
				// Stamina reads 0 after the retry, so retrying spent stamina again.
				Assert.Equal(0, account.stamina);
				game.Tap("btnSkip");
				// GameControl._current is read afresh here, because the retry loaded the battle
				// scene again.
				RunUntil(() => GameControl._current.isStarted);
				game.Tap("btnPause");
				Assert.Equal(0f, Time.timeScale);
				Assert.True(GameControl._current.pnlPause.activeSelf);
				game.Tap("btnExit");
				Assert.Equal("MainMenu", game.Scene);
				// Exiting from the pause lands on the menu with the stage select open.
				Assert.True(MenuControl._current.pnlStageSelect.activeSelf);
			}
		}

		[Fact]
		public void TheGuestLeavesTheInventoryAndTheTeamOnceTutorialStage4IsWon()
		{
			using (GameRun game = new GameRun())
			{
				// The setup sets tutorialidx to 3, which overrides the 5 that StartStory wrote.
				StartStory(game, 3, a => a.tutorialidx = 3);
				game.Call("GameControl.SetAuto", "True");
				RunUntil(() => Shown(GameControl._current.pnlVictory));
				Assert.DoesNotContain(PlayerData._current.characterInventory, c => c.charCode == "H06_01");
				Assert.DoesNotContain(1, PlayerData._current.teamA);
			}
		}

		[Fact]
		public void TheTutorialLeadsThroughEachMenuChapterToTheStoryStagesTheTeamItLeavesWins()
		{
			using (GameRun game = new GameRun())
			{
				// A fixed seed makes the random parts of the run repeat between runs.
				UnityEngine.Random.seed = 13;
				// Launch rather than LaunchReturning, so the first-run tutorial plays from the
				// start.
				game.Launch();
				string script = "wait 20|tap pnlDialog|tap pnlDialog|tap pnlDialog|wait 3|tap tutorial0|wait 30|tap tutorial1|wait 10|tap tutorial2|wait 5|tap tutorial8|tap tutorial9|wait 2|tap tutorial3|wait 10|tap tutorial4|wait 100|tap pnlDialog|wait 10|tap pnlVictory|wait 10|tap tutorial5|tap tutorial6|tap tutorial7|tap btnOverviewMenu"
					+ "|tap tutorial5|tap tutorial6|tap tutorial7|tap tutorial8|tap tutorial9|tap tutorial10|wait 3|tap tutorial11|tap tutorial12|tap btnStage2";
				string stage = "|call PlanetChooseControl.ShowTeamPreview|call PlanetChooseControl.StartGame|call GameControl.SetAuto True|wait 300|tap pnlDialog|wait 10|tap pnlVictory|wait 10|tap btnOverviewNextStage";
				script += stage + "|tap tutorial13|tap tutorial14|tap tutorial15|wait 10|tap tutorial17|tap btnStage3" + stage
					+ "|tap tutorial18|tap tutorial19|tap tutorial20|tap slot2|tap tutorial22|tap btnStage4" + stage
					+ "|tap tutorial24|tap btnStage5|tap tutorial26|tap tutorial27|tap tutorial29|wait 300|tap pnlVictory|wait 10|tap btnOverviewNextStage" + stage.Replace("StartGame", "StartGame|tap btnSkip") + stage;
				// The pipe-separated script becomes one command per line; the host's output goes
				// to a StringWriter and is ignored.
				Host.Commands.Run(new StringReader(script.Replace('|', '\n')), new StringWriter());
				// Hired free (buyheroshoptutorial.php), into the middle slot.
				PlayerData player = PlayerData._current;
				// The middle team slot (teamA[1]) must hold the server shop's first hero, and
				// friendpt must be 500.
				Assert.Equal((500, game.Server.State.Accounts[player.userid].heroShop[0].code), (player.friendpt, player.GetCharByInvenId(player.teamA[1]).charCode));
				Assert.Equal(100, player.GetLeaderChar().plusexp);
				Assert.Equal(2, player.stageClearance.Count);
				// A new start on the same data folder must land on MainMenu, so the saved progress
				// survives the restart.
				game.Fresh();
				game.Launch();
				Assert.Equal("MainMenu", game.Scene);
			}
		}
	}
}
