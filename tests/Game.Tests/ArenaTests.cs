/*
 * Drives the game end to end for the daily special dungeon, PvP matches and their extra entries,
 * the PvP season reward, a borrowed friend leader in a story battle, the choice of the dungeon of
 * the day, PvP tier lookup, and how hero data from the server becomes friend and opponent cards.
 * Most scenarios start a GameRun, launch it as a returning player with a fixed random seed, then
 * send the host tap, call and wait commands as one script string. They check open panels and label
 * texts, and they check the server's own account record. Because that record is the object the
 * server changes, its koko, gundu and PvP counts show each purchase or reward as soon as the
 * commands return.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// The daily dungeon, the PvP arena and its season reward, and a friend's leader in battle.
	public class ArenaTests
	{
		/// A player's taps, '|' between lines, run by the host.
		static void Run(string taps)
		{
			// Each '|' becomes a newline, so a whole sequence of taps fits on one line. The
			// runner's replies go to TextWriter.Null, so the tests check results only through game
			// state and game.Log.
			Host.Commands.Run(new StringReader(taps.Replace('|', '\n')), TextWriter.Null);
		}

		/// Puts hero card n of the open hero list of that screen into team slot `slot`.
		static string Join(string list, int card, int slot)
		{
			// Taps the card-th clone of the list's card prefab, joins that hero to the party, then
			// picks team slot `slot` on the named list screen. The trailing '|' lets fragments be
			// chained. For example, Join("Pvp", 2, 1) gives "tap GameObject (0)(Clone) 2|call
			// HeroDetailControl.JoinParty|call HeroListPvpControl.TeamClicked 1|".
			return "tap GameObject (0)(Clone) " + card + "|call HeroDetailControl.JoinParty|call HeroList" + list + "Control.TeamClicked " + slot + "|";
		}

		static GameServer.Account Launch(GameRun game)
		{
			// UnityEngine.Random is seeded before launch so that random draws in the battles
			// repeat from run to run.
			Random.seed = 13;
			game.LaunchReturning();
			// The account is looked up by the client's userid. Later asserts read this live server
			// record, so they need no refetch.
			return game.Server.State.Accounts[PlayerData._current.userid];
		}

		[Fact]
		public void TheFreeDungeonEntryIsLostThenAPaidOneIsWonBackToTheDungeon()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Launch(game);
				int koko = a.koko, gundu = a.gundu;
				// First attempt uses one hero on the free entry. The battle is lost and no koko is
				// spent.
				Run("call MenuControl.OpenSpecialDungeon|call DungeonUIControl.OpenHeroList|" + Join("Dungeon", 1, 0) +
					"call HeroListDungeonControl.OnBackPressed|call DungeonUIControl.StartGame|wait 120");
				Assert.True(GameControl._current.pnlDefeat.activeSelf);
				Assert.Equal(koko, a.koko);

				// The second start finds the free entry used, so StartGame opens the
				// extra-entrance panel priced at 25 instead of a battle.
				Run("tap btnMenu|call MenuControl.OpenSpecialDungeon|call DungeonUIControl.OpenHeroList|" + Join("Dungeon", 2, 1) +
					"call HeroListDungeonControl.OnBackPressed|call DungeonUIControl.StartGame");
				Assert.True(DungeonUIControl._current.pnlExtraEntrance.activeSelf);
				Assert.Equal("25", DungeonUIControl._current.txtExtraCoco.text);
				// The paid entry wins. It charges the 25 koko and pays 500 gundu.
				Run("call DungeonUIControl.StartGameExtra|wait 120");
				Assert.True(GameControl._current.pnlDungeonVictory.activeSelf);
				Assert.Equal(koko - 25, a.koko);
				Assert.Equal(gundu + 500, a.gundu);

				Run("tap btnDungeon");
				Assert.True(MenuControl._current.pnlDungeon.activeSelf);
				Assert.Equal(2, PlayerData._current.dungeonEntry);
				// game.Log holds everything written to the console during the run. Any
				// "Exception:" text there fails the test, even when every earlier assert passed.
				Assert.DoesNotContain("Exception:", game.Log);
			}
		}

		[Fact]
		public void APvpMatchWithFewerHeroesThanTheOpponentThenARematchOnAnExtraEntry()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Launch(game);
				// Builds a two-hero PvP team, then runs the match on auto.
				Run("call MenuControl.OpenPvp|tap btnPvpTeam|" + Join("Pvp", 1, 0) + Join("Pvp", 2, 1) +
					"call HeroListPvpControl.OnBackPressed|call PvPUIControl.GetEnemy|wait 300");
				GameControl battle = GameControl._current;
				Assert.True(GameControl.isPvp && battle.isAuto);
				Assert.Equal(1, a.pvpWin + a.pvpLose);
				// Exactly one match has been played, so the win-rate label on whichever result
				// panel is open reads "100%" after a win and "0%" after a loss.
				GameObject result = battle.pnlPvpVictory.activeSelf ? battle.pnlPvpVictory : battle.pnlPvpDefeat;
				Assert.True(result.activeSelf);
				Assert.Equal(a.pvpWin * 100 + "%", result.transform.GetChild(0).GetChild(2).GetChild(4).GetChild(0).GetComponent<Text>().text);

				// Zeroing PvP stamina on the server makes the next GetEnemy offer the paid extra
				// entry instead of a match.
				a.pvpstamina = 0;
				int koko = a.koko;
				Run("call GameControl.GetEnemy");
				Assert.True(GameControl._current.pnlPvpExtra.activeSelf);
				// The extra match costs 25 koko and raises the match count to 2. btnPvp then
				// returns to the PvP menu.
				Run("call GameControl.PvPExtra|wait 300|tap btnPvp");
				Assert.Equal(2, a.pvpWin + a.pvpLose);
				Assert.Equal(koko - 25, a.koko);
				Assert.True(MenuControl._current.pnlPvp.activeSelf);
				Assert.DoesNotContain("Exception:", game.Log);
			}
		}

		[Fact]
		public void TheSeasonRewardGoesToTheMailboxOnceThenIsRefused()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Launch(game);
				int koko = a.koko;
				// GetReward is called twice. The first call sends the season reward as a KOKO mail
				// instead of adding koko directly. The second is refused with the UI_PVP_NOTIF_03
				// message.
				Run("call MenuControl.OpenPvp|call PvPUIControl.GetReward|call PvPUIControl.GetReward");
				Assert.Equal(koko, a.koko);
				Assert.Single(a.mails, m => m.code == "KOKO" && m.title == "PvP season reward");
				Assert.Contains(MenuControl._current.pnlError.GetComponentsInChildren<Text>(), t => t.text == WordingControl.GetLocalizedString("UI_PVP_NOTIF_03"));
			}
		}

		[Fact]
		public void AFriendsLeaderFightsAStoryBattleAndIsNotKeptForTheNext()
		{
			using (GameRun game = new GameRun())
			{
				Launch(game);
				// Friend 4 is chosen on the team preview of stage 1 before the battle starts.
				Run("call MenuControl.OpenStageSelect|call PlanetChooseControl.RotateStageToCamera 1|call PlanetChooseControl.ShowTeamPreview|" +
					"call FriendUiControl.ChooseFriend 4|call PlanetChooseControl.StartGame|wait 300");
				// Heroes that fell during the battle have moved to deadHeroes, so both lists are
				// searched for the friend's H01_02 leader.
				Assert.Contains(GameControl._current.heroes.Concat(GameControl._current.deadHeroes), h => h.isProta && h.name.StartsWith("H01_02"));

				// Quitting to the stage screen clears both the friend's leader code and the
				// friend's battle data, so the next battle starts without them.
				Run("call GameControl.QuitToStage");
				Assert.Equal(string.Empty, FriendUiControl.friendLeader);
				Assert.Null(GameControl.friendData);
			}
		}

		[Theory]
		[InlineData(1, 0)]
		[InlineData(0, 6)]
		public void TheDungeonOfTheDayIsTheServersDayLessOne(int day, int index)
		{
			using (GameRun game = new GameRun())
			{
				Launch(game);
				game.Call("MenuControl.OpenSpecialDungeon");
				DungeonUIControl dungeon = DungeonUIControl._current;
				dungeon.prizes[index] = "today";
				PlayerData._current.dungeonDay = day;
				dungeon.RefreshDungeonDetail();
				Assert.Equal("today", dungeon.txtPrize.text);
				Assert.False(dungeon.pnlJadwal.transform.GetChild(index).GetChild(2).gameObject.activeSelf);
				Assert.Equal("1", dungeon.txtEntrance.text);
			}
		}

		[Fact]
		public void PvpTiersHoldTheirMinButNotTheirMaxAndFallBackToTheFirst()
		{
			// PvpTable is checked on its own, without a GameRun or a server.
			PvpTable table = new GameObject("pvpTable").AddComponent<PvpTable>();
			table.tiers = new[] { new PvpTable.Tier { min = 0, max = 100, nama = "A" }, new PvpTable.Tier { min = 100, max = 200, nama = "B" } };
			// min is inclusive and max exclusive: 99 is A and 100 is B. 200 is in no tier and
			// falls back to the first, A.
			Assert.Equal("A", table.GetTier(99).nama);
			Assert.Equal("B", table.GetTier(100).nama);
			Assert.Equal("A", table.GetTier(200).nama);
		}

		[Fact]
		public void AnOpponentsAndAFriendsHeroesTakeLevelPlusAndStarsFromWhatTheServerSends()
		{
			using (GameRun game = new GameRun())
			{
				Launch(game);
				Run("call MenuControl.OpenStageSelect|call PlanetChooseControl.RotateStageToCamera 1|call PlanetChooseControl.ShowTeamPreview");
				// A friend record whose hero has 1465 exp becomes battle data with invenid -1,
				// level 3, plus 2 and transcendId 1.
				PlayerData._current.friendList[0] = new PlayerData.Friend("f", "F", 1, "H01_02", 1465, 450, 0, 0, 0, 0, 1);
				game.Call("FriendUiControl.ChooseFriend", "0");
				GameControl.CharacterBattle friend = GameControl.friendData;
				Assert.Equal(new[] { -1, 3, 2, 1 }, new[] { friend.invenid, friend.lvl, friend.plus, friend.transcendId });
				Assert.Equal("f", FriendUiControl.friendid);

				game.Call("MenuControl.OpenPvp");
				Sprite plain = new Sprite(), transcended = new Sprite();
				// Two distinct sprites let the asserts tell by reference which star image was
				// given the transcended sprite.
				MenuControl._current.heroStarTranscend = new[] { plain, transcended };
				PvPUIControl pvp = PvPUIControl._current;
				// Three opponents for a player who owns two heroes.
				pvp.GetEnemySuccess("{\"result\":1,\"data\":{\"userid\":\"x\",\"heroes\":[{\"heroid\":\"H01_02\",\"heroexp\":1465,\"transcendstat\":1},{\"heroid\":\"H00_01\"},{\"heroid\":\"H01_01\"}]}}");
				// The first opponent card shows "lv 3" from heroexp 1465. transcendstat 1 gives
				// its first star the transcended sprite and leaves the second plain.
				Transform card = pvp.slot1e.transform.GetChild(0);
				Assert.Equal("lv 3", card.GetChild(5).GetComponent<Text>().text);
				Assert.Same(transcended, card.GetChild(1).GetChild(0).GetComponent<Image>().sprite);
				Assert.Same(plain, card.GetChild(1).GetChild(1).GetComponent<Image>().sprite);
				// The third opponent card is shown even though the player owns only two heroes.
				Assert.True(pvp.slot3e.transform.GetChild(0).gameObject.activeSelf);

				Assert.DoesNotContain("Exception:", game.Log);
			}
		}
	}
}
