/*
 * Checks the menu's daily features for a returning player. These are claiming a currency mail and
 * a hero-selector mail, daily quests and their completion footer, achievement tiers, the check-in
 * calendar on a new day, news banners and the "don't show today" list, settings and a confirmed
 * language change, the registration and login forms, and the download screen's mini-game.
 * Server-side counts and balances are set on the account through Server.State, and the screens are
 * driven with calls and taps. Each action is followed by Host.Boot.Idle, so pending requests
 * finish before results are read from the UI and from the account.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class DailyTests
	{
		static GameServer.Account Acc(GameRun g) { return HeroScreenTests.Acc(g); }

		/// <summary>
		/// Closes the item popup left open after launch, so later popup texts come only from the
		/// test's own claims.
		/// </summary>
		static void Start(GameRun g)
		{
			g.LaunchReturning();
			g.Call("ItemGetPopupController.closeMenu");
		}

		/// <summary>
		/// Text of the item-received popup. Tests check its start for the amount paid, or its end
		/// for the wording.
		/// </summary>
		static string Popup() { return MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().PopUpMessage.text; }

		[Fact]
		public void AClaimedMailSaysItsRewardWasReceivedAndASelectorGivesTheHeroPicked()
		{
			using (GameRun g = new GameRun())
			{
				Start(g);
				g.Call("MenuControl.OpenMail");
				MailControl mail = UnityEngine.Object.FindObjectOfType<MailControl>();
				MailControl.Mail koko = mail.mails.Single(m => m.code == "KOKO");
				int diamond = PlayerData._current.diamond;
				// The mail's card sits one child past its list index, after the template. Its
				// claim button is invoked directly, and Idle lets the claim request finish.
				mail.container.transform.GetChild(mail.mails.IndexOf(koko) + 1).GetChild(3).GetComponent<Button>().onClick.Invoke();
				Host.Boot.Idle();
				Assert.Equal(diamond + koko.amount, PlayerData._current.diamond);
				Assert.DoesNotContain(mail.mails, m => m.mailid == koko.mailid);
				// A claimed mail is removed from the list, and the popup ends with the
				// received-reward wording.
				Assert.EndsWith(WordingControl.GetLocalizedString("POPUP_ACQ_09"), Popup());

				// Claiming the selector mail opens the selector with one card for each hero code
				// it offers.
				g.Call("MailControl.ClaimMail", mail.mails.Single(m => m.code == "SELECTOR").mailid);
				SelectorControl selector = MenuControl._current.GetComponentInChildren<SelectorControl>();
				// The two card templates stay first, one hero card a choice after them.
				Assert.Equal(selector.codes.Count + 2, selector.container.transform.childCount);
				// Tap's second argument picks the second button named btnPick, which is the card
				// for codes[1]. The last hero on the account then has that code.
				Assert.Equal("tapped btnPick", Host.Commands.Tap("btnPick", 2));
				Host.Boot.Idle();
				Assert.Equal(selector.codes[1], Acc(g).heroes.Last().code);
				// Both mails have now been claimed, so the server holds none.
				Assert.Empty(Acc(g).mails);
			}
		}

		[Fact]
		public void ADoneQuestPaysOnceAndTheFooterPaysWhenAllAreDone()
		{
			using (GameRun g = new GameRun())
			{
				Start(g);
				// Gives the account two POWERUP counts on the server before the quest list is
				// drawn.
				g.Server.State.Count(Acc(g), "POWERUP", 2);
				int gold = Acc(g).gundu, koko = Acc(g).koko;
				g.Call("MenuControl.OpenDailyQuest");
				DailyQuestControl quest = MenuControl._current.pnlDailyQuest.GetComponent<DailyQuestControl>();
				// Cards 2 to 5 after the two templates: in progress, in progress, claimable, in progress.
				Transform list = quest.pnlQuestList.transform;
				Assert.Equal(6, list.childCount);
				Assert.Equal("0/3", list.GetChild(2).GetChild(3).GetChild(0).GetComponent<Text>().text);
				// Child 4 of each card is its claim button. Only the third quest's button is
				// shown, so the untargeted btnClaim tap below hits that one.
				Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(2, 4).Select(i => list.GetChild(i).GetChild(4).gameObject.activeSelf));
				Assert.Equal("tapped btnClaim", Host.Commands.Tap("btnClaim"));
				Host.Boot.Idle();
				Assert.Equal(gold + 500, Acc(g).gundu);
				Assert.StartsWith("500 ", Popup());
				// Once paid, the claimed card shows its child 5.
				Assert.True(list.GetChild(4).GetChild(5).gameObject.activeSelf);

				// A second claim through ClaimReward is refused with "Error Claim", and the gundu
				// balance stays where the first claim left it.
				g.Call("DailyQuestControl.ClaimReward", "3");
				Assert.Equal("Error Claim", GameRun.Message());
				Assert.Equal(gold + 500, Acc(g).gundu);

				// Counting three of each remaining kind completes every quest. GetLists redraws
				// the list, which enables the footer button, and its claim pays 20 koko.
				foreach (string what in new[] { "CLEARSTAGE", "GACHA", "PVP" }) g.Server.State.Count(Acc(g), what, 3);
				g.Call("DailyQuestControl.GetLists");
				Assert.True(quest.pnlCOmppletion.transform.GetChild(1).GetComponent<Button>().interactable);
				g.Call("DailyQuestControl.ClaimReward", "5");
				Assert.Equal(koko + 20, Acc(g).koko);
			}
		}

		[Fact]
		public void AnAchievementCardShowsItsGroupsNextTierOnceATierIsClaimed()
		{
			using (GameRun g = new GameRun())
			{
				Start(g);
				// Giving one more hero brings the account to the three heroes that complete the
				// heroes achievement.
				HeroScreenTests.Give(g, "H01_01");
				int koko = Acc(g).koko;
				g.Call("MenuControl.OpenDailyQuest");
				g.Call("DailyQuestControl.ChangeTab", "1");
				DailyQuestControl quest = MenuControl._current.pnlDailyQuest.GetComponent<DailyQuestControl>();
				Transform list = quest.pnlQuestList.transform;
				// One card a group: stages, heroes (own 3: done), PvP wins.
				Assert.Equal(5, list.childCount);
				Assert.Equal("tapped btnClaim", Host.Commands.Tap("btnClaim"));
				Host.Boot.Idle();
				Assert.Equal(koko + 10, Acc(g).koko);
				Assert.StartsWith("10 ", Popup());
				// Reopening the tab redraws the list. The heroes card now tracks its group's next
				// tier, out of 10.
				g.Call("DailyQuestControl.ChangeTab", "1");
				Assert.Equal("4/10", list.GetChild(3).GetChild(4).GetChild(0).GetComponent<Text>().text);
			}
		}

		[Fact]
		public void TheCheckinOfANewDayOpensTheCalendarOnItsWeek()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				Acc(g).checkinCount = 7;
				// Moving the server clock 25 hours ahead makes the relaunch a new day, so the
				// check-in count goes from 7 to 8.
				g.Server.State.Offset += TimeSpan.FromHours(25);
				g.Fresh();
				g.Launch();
				Assert.Equal(8, Acc(g).checkinCount);
				DailyCheckinControl checkin = MenuControl._current.pnlDailyCheckin.GetComponent<DailyCheckinControl>();
				Transform weeks = checkin.pnlHadiah.transform;
				// With four weeks on the calendar, day 8 falls in the second week, so only child 1
				// is shown.
				Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => weeks.GetChild(i).gameObject.activeSelf));
				Assert.Equal(checkin.frameColors[1], weeks.GetChild(1).GetChild(0).GetComponent<Image>().color);
				Assert.Equal(checkin.frameColors[2], weeks.GetChild(0).GetChild(6).GetComponent<Image>().color);
			}
		}

		[Fact]
		public void NewsBannersLinkOutOrToTheMenuAndOnesNotWantedTodayAreSkipped()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				// Three banners are loaded at first. The first is marked "don't show", the second
				// opens its link when tapped, and the next step closes the panel.
				Assert.Equal(3, MenuControl._current.newsList.Count);
				g.Call("NewsUIControl.DontShow");
				g.Call("NewsUIControl.NextNews");
				Host.Commands.Tap("imgBanner");
				Assert.Contains("OpenURL http://www.portal.example/events/summer", g.Log);
				g.Call("NewsUIControl.NextNews");
				Assert.False(MenuControl._current.pnlNews.activeSelf);
				string today = DateTime.Now.ToString("yyyy/MM/dd");
				// Each "don't show" entry is stored as the banner URL, four '|' characters,
				// today's date in yyyy/MM/dd and a ';'.
				Assert.EndsWith("/news/banner1.png||||" + today + ";", SaveData._current.urlDontShow);

				// Yesterday's entry is dropped, today's kept; the func: banner opens the hero shop.
				SaveData._current.urlDontShow = "old.png||||2000/01/01;" + SaveData._current.urlDontShow;
				// The list is saved so the relaunch loads it with the old entry in front.
				SaveLoad.Save();
				g.Fresh();
				g.Launch();
				// Today's entry still hides the first banner, so two remain.
				Assert.Equal(2, MenuControl._current.newsList.Count);
				g.Call("NewsUIControl.NextNews");
				Host.Commands.Tap("imgBanner");
				Host.Boot.Idle();
				Assert.True(MenuControl._current.pnlHeroShop.activeSelf);
				MenuControl._current.pnlNews.GetComponent<NewsUIControl>().OpenNews();
				Host.Boot.Idle();
				// OpenNews rewrites the list without the entry dated in the past.
				Assert.DoesNotContain("old.png", SaveData._current.urlDontShow);
			}
		}

		[Fact]
		public void SettingsAreSavedAndANewLanguageRestartsOnlyWhenConfirmed()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				g.Call("MenuControl.OpenSetting");
				// The graphics choice is saved as soon as it is made.
				g.Call("SettingControlUI.ChangeGraphicsSetting", "1");
				Assert.Equal(1, SaveData._current.graphics);
				g.Call("SettingControlUI.OpenLanguage");
				g.Call("SettingControlUI.ChooseLanguage", "0");
				// Choosing the language already in use asks nothing.
				Assert.False(MenuControl._current.pnlLoadGame.activeSelf);
				g.Call("SettingControlUI.ChooseLanguage", "1");
				Assert.Equal(WordingControl.GetLocalizedString("NOTIF_LANG_CHANGE"), MenuControl._current.txtLoadGame.text);
				// Declining the restart leaves the saved language at 0.
				g.Call("MenuControl.No");
				Assert.Equal(0, SaveData._current.lang);
				g.Call("SettingControlUI.ChooseLanguage", "1");
				g.Call("MenuControl.Yes");
				// Confirming reloads MainMenu with the new language saved.
				Assert.Equal("MainMenu", g.Scene);
				Assert.Equal(1, SaveData._current.lang);
			}
		}

		[Fact]
		public void TheRegistrationFormChecksItsFieldsThenItsAccountSignsInAndItsLinkLocksThePortal()
		{
			using (GameRun g = new GameRun())
			{
				g.LaunchReturning();
				g.Call("MenuControl.OpenSetting");
				Host.Commands.Tap("btnEE");
				Host.Commands.Tap("btnRegister");
				// Each row types one field. Only rows with an expected error submit the form, so
				// each submission sees every field typed so far and must stop at that row's
				// message.
				foreach (var (field, text, error) in new[] {
					("inputUsername", "hero1", null), ("inputPassword", "abc", null), ("inputConfirm", "abc", null), ("inputEmail", "hero1.example.com", "NOTIF_8E_REGIS_06"),
					("inputEmail", "hero1@example.com", "NOTIF_8E_REGIS_07"), ("inputPassword", "secret1", null), ("inputConfirm", "secret2", "NOTIF_8E_REGIS_04") })
				{
					Host.Commands.Type(field, text);
					if (error == null) continue;
					g.Call("SettingControlUI.ElnenexRegister");
					Assert.Equal(WordingControl.GetLocalizedString(error), GameRun.Message());
				}
				// None of the failing submissions sent a request to the server.
				Assert.DoesNotContain("8eregister", g.Log);
				Host.Commands.Type("inputConfirm", "secret1");
				g.Call("SettingControlUI.ElnenexRegister");
				// With matching passwords the form is sent, and the server answers result 1.
				Assert.Contains("8eregister.php -> result 1", g.Log);

				// Its login form signs in and links the account.
				Host.Commands.Type("inputUsername", "hero1");
				Host.Commands.Type("inputPassword", "secret1");
				// Logging in with the new account links its eeid to the player. The two portal
				// buttons are relabelled, and the second one is disabled.
				g.Call("SettingControlUI.ElnenexLogin");
				Assert.Equal(Acc(g).eeid, PlayerData._current.eeid);
				SettingControlUI setting = MenuControl._current.pnlSetting.GetComponent<SettingControlUI>();
				Assert.Equal(WordingControl.GetLocalizedString("UI_SETTING_12"), setting.btnEE.transform.GetChild(0).GetComponent<Text>().text);
				Assert.Equal(WordingControl.GetLocalizedString("UI_SETTING_13"), setting.btnMMOG.transform.GetChild(0).GetComponent<Text>().text);
				Assert.False(setting.btnMMOG.GetComponent<Button>().interactable);
			}
		}

		[Fact]
		public void TheMiniGameScoresFourASecondEndsOnAnObstacleAndRestartsFaster()
		{
			using (GameRun g = new GameRun())
			{
				// No patch server: the download screen stays, with its mini-game.
				g.Server.Stop();
				g.Launch();
				Assert.Equal("loadingScene", g.Scene);
				MiniGameController game = MiniGameController._current;
				// The runner never jumps: the first obstacle meets it on the ground.
				EngineHost.RunSeconds(6);
				Assert.False(game.isPlaying);
				Assert.Equal(0f, game.speed);
				Assert.True(game.txtGameOver.activeSelf);

				// A jump restarts the run at speed 2 with every pooled obstacle put away.
				game.PlayerJump();
				Assert.True(game.isPlaying);
				Assert.Equal(2f, game.speed);
				Assert.DoesNotContain(game.obstaclePooling, o => o.activeSelf);
				float score = game.mgScore;
				EngineHost.RunSeconds(0.5f);
				// The score rises 4 a second: half a second adds 2, compared to one decimal place.
				Assert.Equal(score + 2f, game.mgScore, 1);

				// An obstacle just ahead: jumped over, it goes on and back to the pool past the left edge.
				GameObject rock = game.obstaclePooling[0];
				rock.SetActive(true);
				rock.transform.SetParent(game.mainBG.transform);
				// An obstacle is put 300 units ahead, 45 below the runner's position. A jump right
				// away clears it, and 0.6 s later it has gone past the left edge and back to the
				// pool.
				rock.GetComponent<RectTransform>().anchoredPosition = new Vector2(game.playerPos.x + 300, game.playerPos.y - 45);
				game.PlayerJump();
				EngineHost.RunSeconds(0.6f);
				Assert.True(game.isPlaying);
				Assert.False(rock.activeSelf);

				// Met on the ground, once the runner has landed, it ends the game.
				EngineHost.RunSeconds(0.3f);
				rock.SetActive(true);
				rock.GetComponent<RectTransform>().anchoredPosition = new Vector2(game.playerPos.x + 100, game.playerPos.y - 45);
				EngineHost.RunSeconds(0.3f);
				Assert.False(game.isPlaying);
			}
		}
	}
}
