/*
 * Checks that RefreshPlayerData redraws an open hero list with a hero added on the server, and
 * that each two-button error code opens the screen it names, with the shop on tab 3 for code 9101.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		static int ActiveCards(Transform list)
		{
			// Child 0 is the card template, so counting starts at 1 and only active cards are
			// counted.
			return Enumerable.Range(1, list.childCount - 1).Count(i => list.GetChild(i).gameObject.activeSelf);
		}

		[Fact]
		public void RefreshPlayerDataRedrawsTheOpenHeroList()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				game.Call("MenuControl.OpenCharacters", "False");
				Transform list = HeroListControl._current.pnlCharacterList.transform;
				Assert.Equal(3, ActiveCards(list));

				game.Server.State.AddHero(game.Server.State.Accounts[PlayerData._current.userid], "H01_01");
				game.Call("MenuControl.RefreshPlayerData");
				Assert.Equal(4, ActiveCards(list));
				Assert.Equal(4, PlayerData._current.characterInventory.Count);
			}
		}

		[Theory]
		[InlineData(9101, "pnlShop", 3)]
		[InlineData(9104, "pnlDungeon", 0)]
		[InlineData(9105, "pnlStageSelect", 0)]
		public void TwoButtonErrorCodesOpenTheScreenTheirCodeNames(int code, string panel, int shopTab)
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				MenuControl menu = MenuControl._current;
				// ShowError with one of these codes shows a second button under the message.
				menu.ShowError("short", code);
				Transform second = menu.pnlError.transform.GetChild(0).GetChild(3);
				Assert.True(second.gameObject.activeSelf);

				second.GetComponent<Button>().onClick.Invoke();
				Host.Boot.Idle();
				// The panel is read by field name through reflection, so each data row names a
				// MenuControl field.
				Assert.True(((GameObject)typeof(MenuControl).GetField(panel).GetValue(menu)).activeSelf);
				if (shopTab != 0) Assert.Equal(shopTab, ShopControl.currTab);
			}
		}
	}
}
