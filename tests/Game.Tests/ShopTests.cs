using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		[Fact]
		public void AHeroShopBuyTakesItsPriceAndRevealsTheHero()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				GameServer.Account account = game.Server.State.Accounts[PlayerData._current.userid];
				game.Call("MenuControl.OpenHeroShop");
				HeroShopControl shop = MenuControl._current.pnlHeroShop.GetComponent<HeroShopControl>();
				int koko = account.koko, heroes = account.heroes.Count;

				shop.pnlCharacterList.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Button>().onClick.Invoke();
				Host.Boot.Idle();
				Assert.Equal(heroes + 1, account.heroes.Count);
				Assert.Equal(koko - shop.shopList[1].kokoPrice, account.koko);
				Assert.True(shop.shopList[1].isBought);
				Assert.True(MenuControl._current.pnlGacha.activeSelf);
			}
		}

		[Fact]
		public void AStoreProductIsNotPaidSoNothingIsCredited()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				GameServer.Account account = game.Server.State.Accounts[PlayerData._current.userid];
				game.Call("MenuControl.OpenShop", "1");
				int koko = account.koko;

				MenuControl._current.pnlShop.GetComponent<ShopControl>().BuyConsumable("premiumkoko1");
				Host.Boot.Idle();
				Assert.Equal(koko, account.koko);
				Assert.Equal(koko, PlayerData._current.diamond);
				Assert.DoesNotContain("checkreceipt", game.Log);
				Assert.True(MenuControl._current.pnlError.activeSelf);
				Assert.Equal(WordingControl.GetLocalizedString("USER_CANCEL_01"), MenuControl._current.pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text);
			}
		}
	}
}
