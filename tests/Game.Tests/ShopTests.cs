/*
 * Drives the running game through its shop screens and checks each purchase against the fake
 * server. Every test signs in a returning player through a GameRun, opens a shop, and presses
 * buttons found by child index in the UI hierarchy. It then compares the server's own account
 * record with what the client shows. Press runs a button's click handlers and then Host.Boot.Idle,
 * so queued work finishes before the asserts read any state.
 */
using System.Globalization;
using System.Linq;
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
				// The server-side record for the signed-in user; the asserts read balances from it
				// rather than from the client copy.
				GameServer.Account account = game.Server.State.Accounts[PlayerData._current.userid];
				game.Call("MenuControl.OpenHeroShop");
				HeroShopControl shop = MenuControl._current.pnlHeroShop.GetComponent<HeroShopControl>();
				// Balances are captured before the purchase so the asserts can check the
				// difference.
				int koko = account.koko, heroes = account.heroes.Count;

				// Child 2 of the content is card 1 under the Card layout, where child 0 is the
				// template, so this button belongs to shopList[1] below.
				shop.pnlCharacterList.transform.GetChild(0).GetChild(2).GetChild(1).GetComponent<Button>().onClick.Invoke();
				// Lets the purchase response be handled before the account is read.
				Host.Boot.Idle();
				Assert.Equal(heroes + 1, account.heroes.Count);
				Assert.Equal(koko - shop.shopList[1].kokoPrice, account.koko);
				Assert.True(shop.shopList[1].isBought);
				// A bought hero is revealed through the gacha panel.
				Assert.True(MenuControl._current.pnlGacha.activeSelf);

				// A refresh with no cocoa offers the cocoa tab.
				account.koko = 5;
				shop.RefreshShop();
				Host.Boot.Idle();
				// btnSecond is the low-cocoa message's second button; tab 1 is where it leads.
				game.Tap("btnSecond");
				Assert.Equal(1, ShopControl.currTab);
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

				// The store purchase is not paid here, so neither the server nor the client
				// balance changes, no receipt check is sent, and the cancel error is shown.
				MenuControl._current.pnlShop.GetComponent<ShopControl>().BuyConsumable("premiumkoko1");
				Host.Boot.Idle();
				Assert.Equal(koko, account.koko);
				Assert.Equal(koko, PlayerData._current.diamond);
				Assert.DoesNotContain("checkreceipt", game.Log);
				Assert.True(MenuControl._current.pnlError.activeSelf);
				Assert.Equal(WordingControl.GetLocalizedString("USER_CANCEL_01"), MenuControl._current.pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text);
			}
		}

		/// <summary>
		/// Closes the item popup after sign-in before returning the server account, so later taps
		/// are not covered by it.
		/// </summary>
		static GameServer.Account Player(GameRun game)
		{
			game.LaunchReturning();
			game.Tap("btnGotItem");
			return game.Server.State.Accounts[PlayerData._current.userid];
		}

		/// <summary>
		/// Looks up the component again on each access, so the shop can be reopened between reads.
		/// </summary>
		static ShopControl Shop { get { return MenuControl._current.pnlShop.GetComponent<ShopControl>(); } }

		/// <summary>
		/// Idle after the click lets any request the handler started complete before the caller
		/// asserts.
		/// </summary>
		static void Press(Transform button) { button.GetComponent<Button>().onClick.Invoke(); Host.Boot.Idle(); }

		static string Text(Transform t) { return t.GetComponent<Text>().text; }

		static string Word(string code) { return WordingControl.GetLocalizedString(code); }

		/// <summary>Card i of a shop listing (child 0 of the content is the template).</summary>
		static Transform Card(GameObject listing, int i) { return listing.transform.GetChild(0).GetChild(i + 1); }

		[Fact]
		public void AnItemShopCardIsPaidInTheCurrencyItShowsOnceAndEachRefreshCostsMore()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "5");
				ShopControl shop = Shop;
				// Picks the first card priced in marbles and the first priced in cocoa; these are
				// list indices, and Card turns them into child indices.
				int[] cards = { shop.shopList.FindIndex(o => o.gunduPrice > 0), shop.shopList.FindIndex(o => o.kokoPrice > 0) };
				foreach (int i in cards)
				{
					// Price label of the card; its child 1 is the cocoa icon, which is active only
					// when the card costs cocoa.
					Transform price = Card(shop.pnlListingRandom, i).GetChild(0).GetChild(0).GetChild(3).GetChild(0);
					bool koko = price.GetChild(1).gameObject.activeSelf;
					// The label groups thousands in the current culture, so "1,500" parses to
					// 1500.
					int shown = int.Parse(Text(price), NumberStyles.AllowThousands, CultureInfo.CurrentCulture), kokoBefore = a.koko, gunduBefore = a.gundu;
					Press(Card(shop.pnlListingRandom, i).GetChild(0).GetChild(1));
					// For a cocoa card showing 30, cocoa drops by 30 and marbles by 0; for a
					// marble card, the reverse.
					Assert.Equal(koko ? shown : 0, kokoBefore - a.koko);
					Assert.Equal(koko ? 0 : shown, gunduBefore - a.gundu);
				}
				// A sold card sends none.
				int gundu = a.gundu;
				// The first card is already bought, so pressing it again takes no marbles.
				Press(Card(shop.pnlListingRandom, cards[0]).GetChild(0).GetChild(1));
				Assert.Equal(gundu, a.gundu);

				int before = a.koko;
				// Each refresh raises the cost: 25 before the first refresh, 50 after it.
				Assert.Equal("25", shop.txtRefreshCost.text);
				game.Tap("btnRefresh");
				game.Tap("btnConfirmRefresh");
				Assert.Equal(before - 25, a.koko);
				Assert.Equal("50", shop.txtRefreshCost.text);

				// With no marbles, a card priced only in marbles brings the not-enough message,
				// and its second button opens tab 3.
				a.gundu = 0;
				Press(Card(shop.pnlListingRandom, shop.shopList.FindIndex(o => o.gunduPrice > 0 && o.kokoPrice == 0)).GetChild(0).GetChild(1));
				Assert.Equal(Word("NOTIF_NOTENOUGH_01"), GameRun.Message());
				game.Tap("btnSecond");
				Assert.Equal(3, ShopControl.currTab);
			}
		}

		[Fact]
		public void MarblesAndEnergyAreCreditedForTheirPriceAndNoCocoaLeadsToTheCocoaTab()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "3");
				ShopControl shop = Shop;
				// Card 0 of the premium listing corresponds to gunduShopList[0].
				ShopControl.ShopItem offer = shop.gunduShopList[0];
				int gundu = a.gundu, koko = a.koko;
				Press(Card(shop.pnlListingPremium, 0).GetChild(0).GetChild(2));
				Assert.Equal(gundu + offer.qty, a.gundu);
				Assert.Equal(koko - offer.kokoPrice, a.koko);
				// "#,0" formats the quantity with group separators, matching the popup's text, for
				// example 1000 as "1,000" in an en-US culture.
				Assert.Contains(offer.qty.ToString("#,0"), Text(MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().PopUpMessage.transform));

				// An energy offer priced in friend points takes friend points.
				game.Tap("tab4");
				// Index of the first energy offer that costs friend points; the card at the same
				// index is pressed.
				int fp = shop.energyShopList.FindIndex(o => o.friendPrice > 0), friendpt = a.friendpt, stamina = a.stamina;
				Press(Card(shop.pnlListingPremium, fp).GetChild(0).GetChild(2));
				Assert.Equal(friendpt - shop.energyShopList[fp].friendPrice, a.friendpt);
				Assert.Equal(stamina + shop.energyShopList[fp].qty, a.stamina);

				// With no cocoa, a cocoa-priced energy offer brings the not-enough message instead
				// of a purchase.
				a.koko = 0;
				Press(Card(shop.pnlListingPremium, shop.energyShopList.FindIndex(o => o.kokoPrice > 0)).GetChild(0).GetChild(2));
				Assert.Equal(Word("NOTIF_NOTENOUGH_03"), GameRun.Message());
				// The message's Shop button changes the open shop's tab.
				game.Tap("btnSecond");
				// After the switch, card 0's label reads the UI_SHOP_03 wording.
				Assert.Equal(Word("UI_SHOP_03"), Text(Card(shop.pnlListingPremium, 0).GetChild(0).GetChild(0).GetChild(2)));
			}
		}

		[Fact]
		public void TheAdCardRewardsWhatItsTabSellsOncePerCooldown()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "1");
				// The same ad Transform is pressed on every tab, so the reward follows whichever
				// tab is active.
				Transform ad = MenuControl._current.pnlShop.GetComponent<ShopControl>().pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1);
				int koko = a.koko, gundu = a.gundu, stamina = a.stamina;
				Press(ad);
				game.Tap("tab3");
				Press(ad);
				game.Tap("tab4");
				Press(ad);
				// Tab 1 gave 5 cocoa, tab 3 gave 500 marbles, and tab 4 gave 4 stamina.
				Assert.Equal(new[] { koko + 5, gundu + 500, stamina + 4 }, new[] { a.koko, a.gundu, a.stamina });

				// Tab 2 shares the cocoa ad's cooldown.
				game.Tap("tab2");
				Press(ad);
				Assert.Equal(koko + 5, a.koko);
				// Splitting on the marker yields one more piece than there are matches, so 3
				// requests means the tab 2 press sent nothing.
				Assert.Equal(3, game.Log.Split("/player/watchedad.php ->").Length - 1);

				// Past the cooldown (on the server too) it pays again.
				EngineHost.RunSeconds(3601);
				Press(ad);
				Assert.Equal(koko + 10, a.koko);
			}
		}

		[Fact]
		public void ASlotPurchaseAddsTheFiveSlotsTheServerAddsUpToTheLimit()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "7");
				int slots = a.maxcharslot;
				// The "after" count shown before buying should become the current count once the
				// purchase completes.
				string after = Shop.txtAfterHero.text;
				game.Tap("btnHeroSlot");
				Assert.Equal(slots + 5, a.maxcharslot);
				Assert.Equal(a.maxcharslot, PlayerData._current.charSlot);
				Assert.Equal(after, Shop.txtCurrHero.text);

				// At 300 item slots the purchase is refused with UI_SHOP_NOTIF_02, and the count
				// stays at 300.
				a.maxitemslot = 300;
				game.Tap("btnItemSlot");
				Assert.Equal(Word("UI_SHOP_NOTIF_02"), GameRun.Message());
				Assert.Equal(300, a.maxitemslot);
			}
		}

		[Fact]
		public void ThePvpShopSellsEachRowForItsPointsAndShowsWhatCame()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				a.pvppt = 400;
				game.Call("MenuControl.OpenPvp");
				game.Tap("btnPvpShop");
				Transform list = PvpShopControl._current.pnlListing.transform;
				ItemGetPopupController popup = MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>();
				// Total amount held per item code before buying, used to find which code grew.
				var items = a.items.GroupBy(i => i.code).ToDictionary(g => g.Key, g => g.Sum(i => i.amount));

				// Row 3 costs 50 points (400 to 350), and row 1 costs 100 (350 to 250). Row 2 then
				// costs more than the 250 that is left.
				Press(list.GetChild(3).GetChild(1));
				Assert.Equal(350, a.pvppt);
				// Single requires exactly one item code to have grown; it throws if none or
				// several did.
				string got = a.items.GroupBy(i => i.code).Single(g => g.Sum(i => i.amount) > (items.TryGetValue(g.Key, out int n) ? n : 0)).Key;
				Assert.Equal(MenuControl._current.itemTemplate.GetItemByCode(got).nama, popup.itemName.text);
				game.Tap("btnGotItem");

				Press(list.GetChild(1).GetChild(1));
				Assert.Equal(250, a.pvppt);
				// This row delivers a mail with code HGACHA, and the popup text ends with
				// POPUP_ACQ_08.
				Assert.Contains(a.mails, m => m.code == "HGACHA");
				Assert.EndsWith(Word("POPUP_ACQ_08"), popup.PopUpMessage.text);

				Press(list.GetChild(2).GetChild(1));
				Assert.Equal(Word("NOTIF_NOTENOUGH_06"), GameRun.Message());
				Assert.Equal(250, a.pvppt);
			}
		}

		[Fact]
		public void AGachaPullRevealsTheDrawnHeroAndThreeCodesRevealThreeCards()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "8");
				int koko = a.koko, heroes = a.heroes.Count;
				game.Tap("btnGacha", 2);
				// Three seconds of engine time let the reveal animation reach the hero info.
				EngineHost.RunSeconds(3);
				Assert.Equal(koko - 50, a.koko);
				Assert.Equal(heroes + 1, a.heroes.Count);
				CharacterGachaAnimationControl reveal = MenuControl._current.pnlGacha.GetComponent<CharacterGachaAnimationControl>();
				Assert.True(reveal.pnlSingle.activeSelf);
				Assert.Equal(MenuControl._current.charTemplate.GetCharByCode(a.heroes.Last().code).nama, Text(reveal.pnlSingleInfo.transform.GetChild(2)));

				// Three ';'-separated codes open the triple reveal.
				MenuControl._current.ShowOpenedGacha("H00_01;H01_01;H02_01");
				EngineHost.RunSeconds(3);
				Assert.True(reveal.pnlTriple.activeSelf);
				// OpenAll turns over every card, which makes the done button appear.
				reveal.OpenAll();
				Host.Boot.Idle();
				Assert.Equal(3, reveal.pnlTriple.GetComponentsInChildren<GachaCardControl>().Count(c => c.isOpen));
				Assert.True(reveal.btnDone.activeSelf);

				// With 10 cocoa, below the 50 a pull costs, the UI_SHOP_08 message appears. With
				// 100 cocoa but no free hero slot, UI_MAIL_10 appears.
				a.koko = 10;
				game.Tap("btnGacha");
				Assert.Equal(Word("UI_SHOP_08"), GameRun.Message());
				game.Tap("btnOK");
				a.koko = 100;
				a.maxcharslot = a.heroes.Count;
				game.Tap("btnGacha");
				Assert.Equal(Word("UI_MAIL_10"), GameRun.Message());
			}
		}

		[Fact]
		public void ACocoaPackSellsToItsLimitAndTheMessagesOkSendsNothing()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account a = Player(game);
				game.Call("MenuControl.OpenShop", "6");
				// In the pack window, child 1 shows the price and child 2 shows bought/limit.
				Transform window = MenuControl._current.pnlPack[0].transform.GetChild(0);
				game.Tap("btnPack");
				Assert.Equal(new[] { "100", "0/1" }, new[] { Text(window.GetChild(1)), Text(window.GetChild(2)) });
				int koko = a.koko;
				game.Tap("btnBuyPack");
				Assert.Equal(koko - 100, a.koko);
				Assert.Equal(Word("POPUP_TRANS_2"), GameRun.Message());

				// OK closes the message and sends nothing.
				int before = game.Log.Length;
				game.Tap("btnOK");
				// Only the log written after the tap is searched.
				Assert.DoesNotContain("[server] POST", game.Log.Substring(before));
				Assert.DoesNotContain("Exception", game.Log.Substring(before));

				game.Tap("btnPack");
				// The pack has reached its limit of 1, so buying again is refused and no cocoa is
				// taken.
				Assert.Equal("1/1", Text(window.GetChild(2)));
				game.Tap("btnBuyPack");
				Assert.Equal(Word("UI_SHOP_NOTIF_01"), GameRun.Message());
				Assert.Equal(koko - 100, a.koko);

				// A discounted store offer shows its price before the discount: 100 / (100 - 10) of $0.99.
				game.Tap("btnOK");
				game.Tap("tab1");
				// 0.99 / 0.9 is 1.1, shown with the currency code in front.
				Assert.Equal("USD1.1", Text(Card(Shop.pnlListingPremium, 1).GetChild(0).GetChild(0).GetChild(4).GetChild(2)));
			}
		}
	}
}
