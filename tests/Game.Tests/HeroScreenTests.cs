/*
 * Drives the hero screens: team and leader choice, power-up, rank-up, transcend, gear, selling and
 * costumes. Each test launches a returning player and adds heroes or items on the server through
 * Give or AddItem plus a refresh. It then opens a panel with Detail or menu calls and calls
 * controller methods by name. Assertions read the server rows the test kept, the client
 * PlayerData, panel texts, or the open message from GameRun.Message. They read those rows after
 * the calls, so the tests depend on the server changing the same row objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class HeroScreenTests
	{
		/// <summary>
		/// Acc is valid only after a launch has set PlayerData._current, because it keys the server
		/// account by the client's userid.
		/// </summary>
		internal static GameServer.Account Acc(GameRun g) { return g.Server.State.Accounts[PlayerData._current.userid]; }

		internal static GameServer.Hero[] Give(GameRun g, params string[] codes)
		{
			// The heroes come back in the order of the codes, so h[0] is the first code; one
			// refresh then syncs them all to the client.
			GameServer.Hero[] heroes = codes.Select(c => g.Server.State.AddHero(Acc(g), c)).ToArray();
			g.Call("MenuControl.RefreshPlayerData");
			return heroes;
		}

		/// <summary>
		/// Idx gives the client list index of an inventory id as text for Call; FindIndex gives -1
		/// when the id is absent.
		/// </summary>
		static string Idx(int inv) { return PlayerData._current.characterInventory.FindIndex(c => c.invenId == inv).ToString(); }

		static void Detail(GameRun g, int inv)
		{
			g.Call("MenuControl.OpenCharacters", "False");
			// The detail is opened by list index, so it depends on characterInventory order
			// matching the hero list.
			g.Call("HeroListControl.OpenHeroDetail", Idx(inv));
		}

		/// <summary>
		/// Passing true lets GetComponentInChildren find a controller on an inactive child.
		/// </summary>
		static T Panel<T>() where T : Component { return MenuControl._current.pnlHeroDetail.GetComponentInChildren<T>(true); }

		[Fact]
		public void TheDungeonHeroDetailSetsTheLeaderAndASecondCopyCannotJoinATeam()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				// This server-side edit reaches the client through Give's refresh on the next
				// line.
				Acc(g).tutorialidx = 5;
				GameServer.Hero[] h = Give(g, "H01_01", "H00_01");
				// The dungeon is entered from the stage select, whose controller its hero detail sends errors to.
				g.Call("MenuControl.OpenStageSelect");
				g.Tap("btnDungeon");
				g.Call("DungeonUIControl.OpenHeroList");
				g.Call("HeroListDungeonControl.OpenHeroDetail", Idx(h[0].inv));
				g.Call("HeroDetailControl.SetLeader");
				Assert.Equal(h[0].inv, Acc(g).leaderid);

				Detail(g, h[1].inv);
				// The second H00_01 copy is refused for team slot 2: its team[0] stays 0 and the
				// same-hero message opens.
				g.Call("HeroDetailControl.JoinParty");
				g.Call("HeroListControl.TeamClicked", "2");
				Assert.Equal(0, h[1].team[0]);
				Assert.Equal(WordingControl.GetLocalizedString("NOTIF_SAMEHERO"), GameRun.Message());
			}
		}

		[Fact]
		public void APowerUpFeedsTheChosenHeroesForTheirValueAtTheTiersPrice()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				// Uncommon 2 stars: tier 5 (cap 1000, 3500 a fodder); a rare 1 star is worth 200, a common 2 star 140.
				GameServer.Hero[] h = Give(g, "H01_02", "H02_01", "H00_02");
				int gold = Acc(g).gundu;
				Detail(g, h[0].inv);
				g.Call("HeroDetailControl.OpenPowerUpPanel");
				g.Call("HeroPowerUpControl.OpenConfirmation");
				Assert.Equal(WordingControl.GetLocalizedString("NOTIF_PU_NOMAT"), GameRun.Message());

				g.Call("HeroPowerUpControl.SetTumbal", h[1].inv.ToString());
				g.Call("HeroPowerUpControl.SetTumbal", h[2].inv.ToString());
				// The price reads 7,000, which is two fodders at 3500 each for this tier.
				Assert.Equal("7,000", Panel<HeroPowerUpControl>().txtPrice.text);
				g.Call("HeroPowerUpControl.OpenConfirmation");
				g.Call("HeroPowerUpControl.PowerUp");
				g.Call("HeroPowerUpControl.ClosePowerUpEffect");
				// plusexp 340 = 200 from the rare fodder + 140 from the common one.
				Assert.Equal(340, h[0].plusexp);
				Assert.Equal(gold - 7000, Acc(g).gundu);
				Assert.Null(PlayerData._current.GetCharByInvenId(h[1].inv));
			}
		}

		[Fact]
		public void NoFodderIsAddedPastThePlusCapAndTooLittleGoldIsRefused()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				// A common 1 star caps at 500, what one epic 1 star gives.
				GameServer.Hero[] h = Give(g, "H00_01", "H03_01", "H02_01");
				Detail(g, h[0].inv);
				g.Call("HeroDetailControl.OpenPowerUpPanel");
				g.Call("HeroPowerUpControl.SetTumbal", h[1].inv.ToString());
				g.Call("HeroPowerUpControl.SetTumbal", h[2].inv.ToString());
				// The epic fodder alone fills the 500 cap, so the second SetTumbal adds nothing
				// and only h[1] is listed.
				Assert.Equal(new[] { h[1].inv }, Panel<HeroPowerUpControl>().tumbals);

				// Gold of 1000 is below the price, so the confirmation is refused and plusexp
				// stays 0.
				Acc(g).gundu = 1000;
				g.Call("MenuControl.RefreshPlayerData");
				g.Call("HeroPowerUpControl.OpenConfirmation");
				Assert.Equal(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), GameRun.Message());
				Assert.Equal(0, h[0].plusexp);
			}
		}

		[Fact]
		public void ARankUpNeedsItsElementsThenStartsTheNextTierAtLevelOneWithoutPlus()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				GameServer.Hero h = Give(g, "H00_01")[0];
				// exp and plusexp are set on the server row and reach the client through the
				// refresh below.
				h.exp = 8265;
				h.plusexp = 500;
				Acc(g).gundu = 50000;
				g.Call("MenuControl.RefreshPlayerData");
				Detail(g, h.inv);
				g.Call("HeroDetailControl.OpenRankUpPanel");
				g.Call("HeroRankUpControl.RankUp");
				// With no elements owned, the rank-up is refused and the hero code is unchanged.
				Assert.Equal(WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_04"), GameRun.Message());
				Assert.Equal("H00_01", h.code);

				g.Server.State.AddItem(Acc(g), "EL_01", 6);
				g.Call("MenuControl.RefreshPlayerData");
				g.Call("HeroRankUpControl.RankUp");
				g.Call("HeroRankUpControl.CloseRankUpEffect");
				Assert.Equal("H00_02", h.code);
				Assert.Equal(0, h.plusexp);
				// Gold falls from 50000 to 40000, so this rank-up cost 10000 and six EL_01.
				Assert.Equal(40000, Acc(g).gundu);
				Assert.Equal("H00_02", PlayerData._current.GetCharByInvenId(h.inv).charCode);

				// The cost follows the tier: an uncommon 2 stars (tier 5) needs 40000 and 15 of its element.
				Detail(g, Give(g, "H01_02")[0].inv);
				g.Call("HeroDetailControl.OpenRankUpPanel");
				HeroRankUpControl rankUp = Panel<HeroRankUpControl>();
				Assert.Equal("40000", rankUp.txtGundu.text);
				// The text reads owned/needed for the element; with 0 of 15, the button stays
				// disabled.
				Assert.Equal("0/15", rankUp.elementDetail.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text);
				Assert.False(rankUp.btnRankUp.interactable);
			}
		}

		[Fact]
		public void ATranscendTakesOnlyAFreeCopyAndItsRanksPrice()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				// Leader and H06_01 in the team, the fodder gone: only the free copy is offered.
				Acc(g).heroes.RemoveAll(x => x.inv == 2);
				GameServer.Hero[] h = Give(g, "H00_01", "H00_01", "H01_01");
				// team[0] = 3 puts the first free copy in a team, so neither copy can be fodder
				// and the list is empty.
				Acc(g).heroes.First(x => x.inv == h[1].inv).team[0] = 3;
				g.Call("MenuControl.RefreshPlayerData");
				int gold = Acc(g).gundu;
				Detail(g, h[0].inv);
				g.Call("HeroDetailControl.OpenTranscendPanel");
				HeroTranscendControl transcend = Panel<HeroTranscendControl>();
				Assert.Empty(transcend.availableForTumbal);

				Acc(g).heroes.First(x => x.inv == h[1].inv).team[0] = 0;
				g.Call("HeroTranscendControl.RefreshHero");
				// availableForTumbal holds characterInventory indexes, which are mapped to
				// invenIds for the comparison.
				Assert.Equal(new[] { h[1].inv }, transcend.availableForTumbal.Select(i => PlayerData._current.characterInventory[i].invenId));
				g.Call("HeroTranscendControl.SetTumbal", h[1].inv.ToString());
				Assert.Equal("1,000", transcend.txtPrice.text);
				g.Call("HeroTranscendControl.Transcend");
				g.Call("HeroTranscendControl.CloseTranscendEffect");
				Assert.Equal(1, h[0].transcend);
				Assert.Equal(gold - 1000, Acc(g).gundu);
				Assert.DoesNotContain(Acc(g).heroes, x => x.inv == h[1].inv);
			}
		}

		[Fact]
		public void GearGoesToTheSlotOfItsTypeAndAnAccessoryToTheSlotChosen()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				GameServer.Hero h = Give(g, "H01_01")[0];
				g.Server.State.AddItem(Acc(g), "SH_001", 1);
				g.Server.State.AddItem(Acc(g), "AC_001", 1);
				g.Call("MenuControl.RefreshPlayerData");
				GameServer.ItemRow shoes = Acc(g).items.Single(i => i.code == "SH_001"), acc = Acc(g).items.Single(i => i.code == "AC_001");
				Detail(g, h.inv);
				g.Call("HeroDetailControl.OpenEquipment");
				g.Call("HeroEquipmentControl.ShowDetail", shoes.inv.ToString());
				g.Call("HeroEquipmentControl.Equip");
				// The shoes go to slot 2 by their type with no slot given.
				Assert.Equal((h.inv, 2), (shoes.hero, shoes.slot));

				g.Call("HeroEquipmentControl.ShowDetail", acc.inv.ToString());
				g.Call("HeroEquipmentControl.Equip");
				// An accessory equipped without a slot is not placed; with "4" it goes to slot 4.
				Assert.Equal(0, acc.hero);
				g.Call("HeroEquipmentControl.Equip", "4");
				Assert.Equal((h.inv, 4), (acc.hero, acc.slot));
				Assert.Equal(shoes.inv, PlayerData._current.GetCharByInvenId(h.inv).equip[2]);

				g.Call("HeroEquipmentControl.ShowEquippedDetail", "2");
				g.Call("HeroEquipmentControl.UnEquip");
				Assert.Equal(0, shoes.hero);

				// Gone from the server: the request is answered with a message.
				Acc(g).items.Remove(shoes);
				g.Call("HeroEquipmentControl.ShowDetail", shoes.inv.ToString());
				g.Call("HeroEquipmentControl.Equip");
				Assert.Equal("Error", GameRun.Message());
			}
		}

		[Fact]
		public void SellingAHeroAndAnItemPaysTheirPrice()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				GameServer.Hero h = Give(g, "H02_01")[0];
				g.Server.State.AddItem(Acc(g), "MT_001", 2);
				g.Call("MenuControl.RefreshPlayerData");
				int gold = Acc(g).gundu;
				Detail(g, h.inv);
				g.Call("HeroDetailControl.SellHero");
				g.Call("HeroDetailControl.ConfirmSell");
				Assert.DoesNotContain(Acc(g).heroes, x => x.inv == h.inv);
				Assert.Equal(gold + 200, Acc(g).gundu);

				g.Call("MenuControl.OpenInventory");
				InventoryControl inventory = MenuControl._current.pnlInventory.GetComponent<InventoryControl>();
				g.Call("InventoryControl.ShowDetail", Acc(g).items.Single().inv.ToString());
				g.Call("InventoryControl.ShowSellConfirm");
				// The sell confirmation shows "125 " with a trailing space.
				Assert.Equal("125 ", inventory.txtPriceConfirm.text);
				// Host.Commands.Tap skips GameRun's idle; "No" still closes the confirmation.
				Assert.Equal("tapped btnNo", Host.Commands.Tap("btnNo"));
				Assert.False(inventory.pnlConfirm.activeSelf);
				g.Call("InventoryControl.ShowSellConfirm");
				g.Call("InventoryControl.SellItem");
				// Client gold is 325 above the base: 200 for the hero plus 125 for one MT_001,
				// leaving one.
				Assert.Equal(gold + 325, PlayerData._current.gold);
				Assert.Equal(1, Acc(g).items.Single().amount);
			}
		}

		[Fact]
		public void AnOwnedCostumeIsWornByTheHeroChosenAndAddsItsStats()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				Acc(g).costumes.Add(new GameServer.CostumeRow { hero = "H00", id = 1 });
				g.Call("MenuControl.OpenCostume");
				g.Call("CostumeListControl.OpenCostumeDetail", "H00");
				Host.Commands.Tap("GameObject (0)(Clone)");
				g.Call("CostumeDetailControl.OpenHeroSelect");
				// The raw Tap does not idle, so Host.Boot.Idle is called by hand before equipping.
				Host.Commands.Tap("GameObject (0)(Clone)", 2);
				Host.Boot.Idle();
				g.Call("CostumeDetailControl.EquipCostume");
				GameServer.Hero ardan = Acc(g).heroes.Single(x => x.inv == Acc(g).leaderid);
				Assert.Equal(1, ardan.costume);
				Detail(g, ardan.inv);
				// The detail shows the costume's +5 attack for the leader, who now wears costume
				// 1.
				Assert.Equal("(+5)", Panel<HeroDetailControl>().txtAttackPlus.text);
			}
		}
	}
}
