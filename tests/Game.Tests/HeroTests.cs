/*
 * Checks that a hero added on the server, opened from the hero list and joined to team slot 0, is
 * recorded both in the server's team data and in the client's team.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class HeroTests
	{
		[Fact]
		public void AHeroJoinsTheTeamThroughItsDetailAndTheServerKeepsIt()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				// The hero is added directly on the server. RefreshPlayerData then pulls it into
				// the client's inventory.
				GameServer.Hero hero = game.Server.State.AddHero(game.Server.State.Accounts[PlayerData._current.userid], "H01_01");
				game.Call("MenuControl.RefreshPlayerData");
				game.Call("MenuControl.OpenCharacters", "False");
				HeroListControl list = HeroListControl._current;
				int idx = PlayerData._current.characterInventory.FindIndex(c => c.charCode == "H01_01");
				// Cards sit one child past their inventory index, after the template.
				list.pnlCharacterList.transform.GetChild(idx + 1).GetComponent<Button>().onClick.Invoke();
				Host.Boot.Idle();
				Assert.Equal(hero.inv, HeroDetailControl.currentHeroInvenIdx);

				game.Call("HeroDetailControl.JoinParty");
				Assert.True(MenuControl._current.pnlCharacters.activeSelf);
				game.Call("HeroListControl.TeamClicked", "0");
				// The server's record holds the team entry for the current team, so the join
				// reached the server.
				Assert.Equal(1, hero.team[SaveData._current.currTeam]);
				Assert.Equal(hero.inv, PlayerData._current.GetTeamMemberId(SaveData._current.currTeam, 0));
				Assert.DoesNotContain("Exception:", game.Log);
			}
		}
	}
}
