// Builds "MainMenu": MenuControl, its data lists and every screen of the menu, wired as the scene file would.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class MainMenuBuilder
	{
		public static void Build()
		{
			GameObject root = new GameObject("MainMenu");
			root.SetActive(false);
			MenuControl menu = root.AddComponent<MenuControl>();

			// ImageCloseAnimation looks for the Canvas under the scene root.
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
			canvas.transform.SetParent(root.transform);
			canvas.AddComponent<Canvas>();

			// Data lists: each StageList loads its own file.
			menu.charTemplate = Add<CharacterList>(root, "charTemplate", true);
			menu.itemTemplate = Add<ItemList>(root, "itemTemplate", true);
			menu.skillList = Add<SkillList>(root, "skillList", true);
			menu.buffList = Add<BuffList>(root, "buffList", true);
			menu.costumeList = Add<CostumeList>(root, "costumeList", true);
			menu.transcendList = Add<TranscendList>(root, "transcendList", true);
			menu.gachaList = Add<GachaDetailList>(root, "gachaList", true);
			menu.dailyQuestList = Add<DailyQuestList>(root, "dailyQuestList", true);
			menu.achievementList = Add<AchievementList>(root, "achievementList", true);
			menu.dailyCheckinList = Add<DailyCheckinList>(root, "dailyCheckinList", true);
			menu.stageList = Add<StageList>(root, "stageList", true);
			menu.tutorialList = Add<StageList>(root, "tutorialList", true);
			menu.tutorialList.isTutorial = true;
			menu.dungeonList = Add<StageList>(root, "dungeonList", true);
			menu.dungeonList.isDungeon = true;

			// Sound.
			GameObject sound = Obj(root, "Sound", true);
			menu.audioClick = sound.AddComponent<AudioSource>();
			menu.bgmSources = new AudioSource[] { Add<AudioSource>(sound, "BGM", true) };
			menu.sfxSources = new AudioSource[] { menu.audioClick };
			menu.clickClips = new AudioClip[2];

			// Icon tables indexed by enums.
			menu.typeIcons = new Sprite[4];
			menu.rarityBGs = new Sprite[4];
			menu.heroRarities = new Sprite[4];
			menu.rarityColors = new Color[] { Color.white, Color.green, new Color(0f, 0f, 1f), new Color(1f, 0f, 1f) };
			menu.heroStarTranscend = new Sprite[4];
			menu.itemRarityBGs = new Sprite[4];
			menu.itemRarityLabels = new Sprite[4];
			menu.itemRarityBGLarges = new Sprite[4];
			menu.itemTypes = new Sprite[8];
			menu.attributeIcons = new Sprite[4];
			menu.skillTypes = new Sprite[8];

			// The menu's 3D camera, the cockpit and the currency bar are on at start.
			menu.mainCamera = Obj(root, "mainCamera", true);
			Camera camera = menu.mainCamera.AddComponent<Camera>();
			camera.fieldOfView = 60;
			menu.pnlCockpit = Add<CockpitControl>(canvas, "pnlCockpit", true).gameObject;
			menu.notifQuest = Obj(menu.pnlCockpit, "notifQuest", false);
			menu.notifMail = Obj(menu.pnlCockpit, "notifMail", false);
			menu.notifCheckin = Obj(menu.pnlCockpit, "notifCheckin", false);
			menu.notifHero = Obj(menu.pnlCockpit, "notifHero", false);
			menu.notifInventory = Obj(menu.pnlCockpit, "notifInventory", false);
			menu.pnlCurrency = Add<CurrencyBarControl>(canvas, "pnlCurrency", true).gameObject;

			// Dialogs: child 0 is the window whose close animation hides the panel.
			menu.pnlLoading = Obj(canvas, "pnlLoading", false);
			menu.pnlError = Dialog(canvas, "pnlError");
			// The message: title, text, OK (its callback; Back presses it) and the second button of a two-button code.
			GameObject box = menu.pnlError.transform.GetChild(0).gameObject;
			foreach (string text in new[] { "txtTitle", "txtMessage" }) Add<Text>(box, text, true);
			Add<Button>(box, "btnOK", true).onClick.AddListener(menu.ErrorCallback);
			Add<Text>(Add<Button>(box, "btnSecond", false).gameObject, "Text", true);
			menu.pnlLoadGame = Dialog(canvas, "pnlLoadGame");
			Add<Text>(menu.pnlLoadGame.transform.GetChild(0).gameObject, "Title", true);
			menu.txtLoadGame = Add<Text>(menu.pnlLoadGame.transform.GetChild(0).gameObject, "txtLoadGame", true);
			// Its yes and no (the restore prompt's and the language change's answers).
			Add<Button>(menu.pnlLoadGame.transform.GetChild(0).gameObject, "btnYes", true).onClick.AddListener(menu.Yes);
			Add<Button>(menu.pnlLoadGame.transform.GetChild(0).gameObject, "btnNo", true).onClick.AddListener(menu.No);
			// The reward popup is filled while still hidden (Open shows it).
			ItemGetPopupController gotItem = Add<ItemGetPopupController>(canvas, "pnlGotItem", false);
			gotItem.titleText = Add<Text>(gotItem.gameObject, "titleText", true);
			gotItem.itemName = Add<Text>(gotItem.gameObject, "itemName", true);
			gotItem.PopUpMessage = Add<Text>(gotItem.gameObject, "PopUpMessage", true);
			gotItem.quantityText = Add<Text>(gotItem.gameObject, "quantityText", true);
			gotItem.popUpIcon = Add<Image>(gotItem.gameObject, "popUpIcon", true).gameObject;
			Add<Button>(gotItem.gameObject, "btnGotItem", true).onClick.AddListener(gotItem.closeMenu);
			menu.pnlGotItem = gotItem.gameObject;
			menu.pnlItemDetail = Add<ItemDetailControl>(canvas, "pnlItemDetail", false).gameObject;
			menu.pnlHelp = Obj(canvas, "pnlHelp", false);
			menu.pnlPeek = Dialog(canvas, "pnlPeek");
			menu.pnlPeek.AddComponent<GachaPeekControl>();
			menu.pnlRate = Obj(canvas, "pnlRate", false);
			menu.pnlCodex = Obj(canvas, "pnlCodex", false);
			menu.pnlCodexStar = Obj(menu.pnlCodex, "pnlCodexStar", true);
			menu.txtCodexName = Add<Text>(menu.pnlCodex, "txtCodexName", true);
			menu.txtCodexTitle = Add<Text>(menu.pnlCodex, "txtCodexTitle", true);
			for (int i = 0; i < 5; i++) Obj(menu.pnlCodexStar, "star" + i, true);

			// Shops.
			ShopControl shop = Add<ShopControl>(canvas, "pnlShop", false);
			shop.tabs = Buttons(shop.gameObject, "tab", 9);
			shop.bgItemRarity = new Color[4];
			shop.spriteRarity = new Sprite[4];
			// The hero tab is a hero shop listing of its own, awake once the shop is open.
			HeroShopControl shopHeroes = Add<HeroShopControl>(shop.gameObject, "pnlListingHeroes", true);
			shopHeroes.bgItemRarity = new Color[4];
			shop.pnlListingHeroes = shopHeroes.gameObject;
			menu.pnlShop = shop.gameObject;
			HeroShopControl heroShop = Add<HeroShopControl>(canvas, "pnlHeroShop", false);
			heroShop.bgItemRarity = new Color[4];
			// The tabs; each footer's refresh button asks first; the gacha tab's pulls (one a hero gacha list);
			// the limited tab's pack cards, each opening its pack window.
			for (int i = 0; i < shop.tabs.Length; i++) { int tab = i; shop.tabs[i].onClick.AddListener(() => shop.ChangeTab(tab)); }
			shop.pnlRefreshConfirm = RefreshConfirm(shop.pnlFooter = Obj(shop.gameObject, "pnlFooter", false), shop.RefreshShop);
			heroShop.pnlRefreshConfirm = RefreshConfirm(heroShop.pnlFooter = Obj(heroShop.gameObject, "pnlFooter", true), heroShop.RefreshShop);
			shop.pnlListingGacha = Obj(shop.gameObject, "pnlListingGacha", false);
			shop.pnlListingSlot = Obj(shop.gameObject, "pnlListingSlot", false);
			GameObject slots = Obj(shop.pnlListingSlot, "Content", true);
			shop.txtCurrHero = Add<Text>(slots, "txtCurrHero", true); shop.txtAfterHero = Add<Text>(slots, "txtAfterHero", true);
			shop.txtCurrInven = Add<Text>(slots, "txtCurrInven", true); shop.txtAfterInven = Add<Text>(slots, "txtAfterInven", true);
			Add<Button>(slots, "btnHeroSlot", true).onClick.AddListener(() => shop.BuySlot(0));
			Add<Button>(slots, "btnItemSlot", true).onClick.AddListener(() => shop.BuySlot(1));
			shop.pnlListingPackages = Obj(shop.gameObject, "pnlListingPackages", false);
			for (int i = 0; i < 3; i++)
			{
				int type = i;
				Button pull = Add<Button>(shop.pnlListingGacha, "btnGacha", true);
				Add<Text>(pull.gameObject, "Text", true).text = WordingControl.GetLocalizedString("GACHA_NAME_0" + (i + 1));
				pull.onClick.AddListener(() => PlayerData.GetCurrent().GetGachaHero(type, codes => menu.ShowOpenedGacha(codes), menu.ShowError));
			}
			menu.pnlPack = new GameObject[2];
			for (int i = 0; i < menu.pnlPack.Length; i++)
			{
				int pack = i;
				Add<Button>(shop.pnlListingPackages, "btnPack", true).onClick.AddListener(() => menu.OpenPack(pack));
				menu.pnlPack[i] = Dialog(canvas, "pnlPack");
				GameObject window = menu.pnlPack[i].transform.GetChild(0).gameObject;
				foreach (string text in new[] { "txtPackName", "txtPackPrice", "txtPackLimit" }) Add<Text>(window, text, true);
				Add<Button>(window, "btnBuyPack", true);
				Add<Button>(window, "btnClosePack", true).onClick.AddListener(window.GetComponent<ImageCloseAnimation>().CloseAnimation);
			}
			menu.pnlHeroShop = heroShop.gameObject;

			// Heroes: the three hero lists share one hero detail, which holds the power-up, rank-up,
			// transcend, equipment and skill panels.
			HeroDetailControl heroDetail = Add<HeroDetailControl>(canvas, "pnlHeroDetail", false);
			menu.pnlHeroDetail = heroDetail.gameObject;
			HeroPowerUpControl powerUp = Add<HeroPowerUpControl>(heroDetail.gameObject, "pnlPowerUp", false);
			powerUp.pnlCharacterList = Obj(powerUp.gameObject, "pnlCharacterList", true);
			powerUp.tumbalObjs = Objs(powerUp.gameObject, "tumbal", 5);
			heroDetail.pnlPowerUp = powerUp.gameObject;
			heroDetail.pnlRankUp = Add<HeroRankUpControl>(heroDetail.gameObject, "pnlRankUp", false).gameObject;
			HeroTranscendControl transcend = Add<HeroTranscendControl>(heroDetail.gameObject, "pnlTranscend", false);
			transcend.pnlCharacterList = Obj(transcend.gameObject, "pnlCharacterList", true);
			heroDetail.pnlTranscend = transcend.gameObject;
			HeroEquipmentControl equipment = Add<HeroEquipmentControl>(heroDetail.gameObject, "pnlEquipment", false);
			equipment.pnlHeroDetail = heroDetail.gameObject;
			equipment.pnlItemDetail = Dialog(equipment.gameObject, "pnlItemDetail");
			equipment.pnlItemDetail.AddComponent<ItemDetailControl>();
			equipment.pnlConfirmSell = Dialog(equipment.gameObject, "pnlConfirmSell");
			equipment.eqObjects = Objs(equipment.gameObject, "eq", 5);
			heroDetail.pnlEquipment = equipment.gameObject;
			SkillDetailControl skillDetail = Add<SkillDetailControl>(heroDetail.gameObject, "pnlSkillDetail", false);
			// The detail's OnDisable closes the skill popup even if it never opened.
			skillDetail.pnlContent = Obj(Obj(skillDetail.gameObject, "Window", true), "pnlContent", false);
			heroDetail.pnlSkillDetail = skillDetail.gameObject;
			heroDetail.pnlConfirmSell = Dialog(heroDetail.gameObject, "pnlConfirmSell");
			heroDetail.pnlEquipments = Objs(heroDetail.gameObject, "equip", 5);

			HeroListControl heroList = Add<HeroListControl>(canvas, "pnlCharacters", false);
			heroList.heroDetail = heroDetail;
			heroList.mainCamera = camera;
			heroList.pnlCharacterList = Obj(heroList.gameObject, "pnlCharacterList", true);
			menu.pnlCharacters = heroList.gameObject;
			// The team slots (slot1 to slot3): a tap is TeamClicked with the slot's index.
			GameObject[] teamSlots = { heroList.slot1 = Obj(heroList.gameObject, "slot1", true), heroList.slot2 = Obj(heroList.gameObject, "slot2", true), heroList.slot3 = Obj(heroList.gameObject, "slot3", true) };
			for (int i = 0; i < teamSlots.Length; i++) { int id = i; teamSlots[i].AddComponent<Button>().onClick.AddListener(() => heroList.TeamClicked(id)); }

			InventoryControl inventory = Add<InventoryControl>(canvas, "pnlInventory", false);
			inventory.mainCamera = camera;
			inventory.pnlDetailEq = Add<ItemDetailControl>(inventory.gameObject, "pnlDetailEq", false).gameObject;
			// The sell confirm starts hidden; its No button closes it beside DismissSellConfirm's click.
			inventory.pnlConfirm = Obj(inventory.gameObject, "pnlConfirm", false);
			inventory.txtItemConfirm = Add<Text>(inventory.pnlConfirm, "txtItemConfirm", true);
			inventory.txtPriceConfirm = Add<Text>(inventory.pnlConfirm, "txtPriceConfirm", true);
			Button sellNo = Add<Button>(inventory.pnlConfirm, "btnNo", true);
			sellNo.onClick.AddListener(inventory.DismissSellConfirm);
			sellNo.onClick.AddListener(() => inventory.pnlConfirm.SetActive(false));
			menu.pnlInventory = inventory.gameObject;

			CostumeListControl costumes = Add<CostumeListControl>(canvas, "pnlCostum", false);
			costumes.pnlCharacterList = Obj(costumes.gameObject, "pnlCharacterList", true);
			CostumeDetailControl costumeDetail = Add<CostumeDetailControl>(canvas, "pnlCostumeDetail", false);
			costumeDetail.pnlCostumeList = Obj(costumeDetail.gameObject, "pnlCostumeList", true);
			// The hero choice is a dialog whose window closes it once a hero is picked.
			costumeDetail.pnlHeroSelection = Dialog(costumeDetail.gameObject, "pnlHeroSelection");
			costumeDetail.pnlAvailableHeroList = Obj(costumeDetail.pnlHeroSelection.transform.GetChild(0).gameObject, "pnlAvailableHeroList", true);
			costumeDetail.cardBackSmall = new Sprite[4];
			costumes.pnlCostumeDetail = costumeDetail.gameObject;
			menu.pnlCostum = costumes.gameObject;

			// Stage select with its own camera, planets and team preview.
			PlanetChooseControl planet = Add<PlanetChooseControl>(canvas, "pnlStageSelect", false);
			planet.mainCamera = Add<Camera>(planet.gameObject, "mainCamera", true);
			planet.galaxyList = Add<GalaxyList>(planet.gameObject, "galaxyList", true);
			Galaxy galaxy = new Galaxy();
			galaxy.namaGalaxy = "GALAXY_01";
			galaxy.planets = new GameObject[4];
			for (int i = 0; i < galaxy.planets.Length; i++) {
				PlanetInfo info = Add<PlanetInfo>(planet.galaxyList.gameObject, "Planet" + (i + 1), false);
				info.namaPlanet = "Planet " + (i + 1);
				info.deskripsi = "PLANET_DESC_0" + (i + 1);
				// Child 0 is the planet itself, children 1 to 20 its stages.
				Objs(info.gameObject, "stage", 21);
				galaxy.planets[i] = info.gameObject;
			}
			planet.galaxyList.galaxys = new Galaxy[] { galaxy };
			planet.pnlError = menu.pnlError;
			planet.pnlLoadGame = menu.pnlLoadGame;
			planet.txtLoadGame = menu.txtLoadGame;
			planet.tutorialStagePoints = Objs(planet.gameObject, "tutorialStagePoint", 8);
			// Each tutorial point's button (btnStage1 to btnStage8) is its last child; point i opens tutorial stage i.
			for (int i = 0; i < planet.tutorialStagePoints.Length; i++)
			{
				int stage = i;
				Add<Button>(planet.tutorialStagePoints[i], "btnStage" + (i + 1), true).onClick.AddListener(() => planet.RotateStageToCamera(stage));
			}
			planet.pnlStar = Objs(planet.gameObject, "star", 3);
			planet.starSprites = new Sprite[16];
			planet.starDescs = new string[16];
			for (int i = 0; i < planet.starDescs.Length; i++) planet.starDescs[i] = "STAR_COND_" + (i + 1);
			planet.imgStageIlusts = new Sprite[galaxy.planets.Length + 1];
			planet.iconPlanets = new Sprite[galaxy.planets.Length + 1];
			planet.stageColors = new Color[] { new Color(1f, 0.92f, 0.016f), Color.white, Color.gray };
			planet.pnlTeamSelect = Add<TeamPreviewControl>(planet.gameObject, "pnlTeamSelect", false).gameObject;
			Add<FriendUiControl>(planet.pnlTeamSelect, "pnlFriend", true);
			// The stage select's dungeon button (the way into the daily dungeon).
			planet.btnDungeon = Obj(planet.gameObject, "btnDungeon", true);
			planet.btnDungeon.AddComponent<Button>().onClick.AddListener(menu.OpenSpecialDungeon);
			menu.pnlStageSelect = planet.gameObject;

			DungeonUIControl dungeon = Add<DungeonUIControl>(canvas, "pnlDungeon", false);
			HeroListDungeonControl dungeonList = Add<HeroListDungeonControl>(dungeon.gameObject, "pnlHeroList", false);
			dungeonList.heroDetail = heroDetail;
			dungeonList.pnlCharacterList = Obj(dungeonList.gameObject, "pnlCharacterList", true);
			dungeon.pnlHeroList = dungeonList.gameObject;
			dungeon.banners = new Sprite[7];
			dungeon.prizes = new string[7];
			for (int i = 0; i < dungeon.prizes.Length; i++) dungeon.prizes[i] = string.Empty;
			menu.pnlDungeon = dungeon.gameObject;

			PvPUIControl pvp = Add<PvPUIControl>(canvas, "pnlPvp", false);
			pvp.pnlLeaderBoard = Obj(pvp.gameObject, "pnlLeaderBoard", true);
			HeroListPvpControl pvpList = Add<HeroListPvpControl>(pvp.gameObject, "pnlHeroList", false);
			pvpList.heroDetail = heroDetail;
			pvpList.pnlCharacterList = Obj(pvpList.gameObject, "pnlCharacterList", true);
			pvp.pnlHeroList = pvpList.gameObject;
			PvpShopControl pvpShop = Add<PvpShopControl>(pvp.gameObject, "pnlPvpShop", false);
			pvpShop.bgItemRarity = new Color[4];
			pvpShop.spriteRarity = new Sprite[4];
			pvp.pnlPvpShop = pvpShop.gameObject;
			// The scene's buttons that open the PvP team's hero list and the PvP shop.
			Add<Button>(pvp.gameObject, "btnPvpTeam", true).onClick.AddListener(() => pvpList.gameObject.SetActive(true));
			Add<Button>(pvp.gameObject, "btnPvpShop", true).onClick.AddListener(() => pvpShop.gameObject.SetActive(true));
			pvp.pvpTable = Add<PvpTable>(pvp.gameObject, "pvpTable", true);
			PvpTable.Tier tier = new PvpTable.Tier();
			tier.min = 0;
			tier.max = int.MaxValue;
			tier.nama = "Bronze";
			tier.level = 1;
			pvp.pvpTable.tiers = new PvpTable.Tier[] { tier };
			menu.pnlPvp = pvp.gameObject;

			// Quests, check-in, mail, news, settings, gacha.
			DailyQuestControl quest = Add<DailyQuestControl>(canvas, "pnlDailyQuest", false);
			// The footer (daily tab only) holds the completion panel, whose child 1 collects the last quest (all the others done), position 5.
			quest.pnlCOmppletion = Obj(quest.pnlFooter = Obj(quest.gameObject, "pnlFooter", true), "pnlCOmppletion", true);
			Obj(quest.pnlCOmppletion, "bar", true);
			Add<Button>(quest.pnlCOmppletion, "btnCollect", true).onClick.AddListener(() => quest.ClaimReward(5));
			// Card templates: child 0 the quest card (clones show as made; state children 3 to 5 start hidden),
			// child 1 the hidden achievement card.
			quest.pnlQuestList = Obj(quest.gameObject, "pnlQuestList", true);
			Card(quest.pnlQuestList, "questCard", true, "txtName", "reward", "desc", "-progress", "-btnClaim", "-claimed");
			Card(quest.pnlQuestList, "achievementCard", false, "txtName", "icon", "desc", "reward", "-progress", "-btnClaim", "-claimed");
			menu.pnlDailyQuest = quest.gameObject;
			DailyCheckinControl checkin = Add<DailyCheckinControl>(canvas, "pnlDailyCheckin", false);
			checkin.tabControl = Add<DailyCheckinTabControl>(checkin.gameObject, "tabControl", true);
			checkin.frameColors = new Color[] { Color.white, new Color(1f, 0.92f, 0.016f), Color.gray };
			// One tab a week of the 28-day calendar.
			for (int i = 0; i < 4; i++) { int week = i; Add<Button>(checkin.tabControl.gameObject, "tabWeek" + (i + 1), true).onClick.AddListener(() => checkin.SwitchTab(week)); }
			menu.pnlDailyCheckin = checkin.gameObject;
			MailControl mail = Add<MailControl>(canvas, "pnlMail", false);
			SelectorControl selector = Add<SelectorControl>(canvas, "pnlSelector", false);
			// Card templates: child 0 a hero card, child 1 an item card; each clone shows its child 0.
			selector.container = Obj(selector.gameObject, "container", true);
			Card(selector.container, "heroCard", true, "-card", "btnPick");
			Card(selector.container, "itemCard", true, "-card", "btnPick");
			mail.pnlSelector = selector.gameObject;
			menu.pnlMail = mail.gameObject;
			menu.pnlNews = Dialog(canvas, "pnlNews");
			menu.pnlNews.AddComponent<NewsUIControl>();
			menu.pnlWebViewNews = Add<WebViewControl>(canvas, "pnlWebViewNews", false).gameObject;
			SettingControlUI setting = Add<SettingControlUI>(canvas, "pnlSetting", false);
			setting.pnlLoadGame = menu.pnlLoadGame;
			setting.txtLoadGame = menu.txtLoadGame;
			// The account forms: Window / Form / fields 1 to 4, each field's child 1 the Text it shows. The 8e and
			// portal buttons open their login forms; the login form's Register button turns it into the registration form.
			setting.pnlEiteLogin = Form(canvas, "pnlEiteLogin", "inputUsername", "inputPassword");
			setting.pnlEiteRegis = Form(canvas, "pnlEiteRegis", "inputUsername", "inputEmail", "inputPassword", "inputConfirm");
			setting.pnlMMOGLogin = Form(canvas, "pnlMMOGLogin", "inputUsername", "inputPassword");
			Add<Button>(setting.pnlEiteLogin.transform.GetChild(0).gameObject, "btnRegister", true).onClick.AddListener(() => { setting.pnlEiteLogin.SetActive(false); setting.pnlEiteRegis.SetActive(true); });
			setting.btnEE = Obj(setting.gameObject, "btnEE", true);
			setting.btnEE.AddComponent<Button>().onClick.AddListener(() => setting.pnlEiteLogin.SetActive(true));
			setting.btnMMOG = Obj(setting.gameObject, "btnMMOG", true);
			setting.btnMMOG.AddComponent<Button>().onClick.AddListener(() => setting.pnlMMOGLogin.SetActive(true));
			menu.pnlSetting = setting.gameObject;
			CharacterGachaAnimationControl gacha = Add<CharacterGachaAnimationControl>(root, "pnlGacha", false);
			gacha.backRarity = new Sprite[4];
			// The card flight paths: one per card of a three-draw, one per row of five of a ten-draw.
			gacha.movePointTriple = Obj(gacha.gameObject, "movePointTriple", true);
			foreach (GameObject path in Objs(gacha.movePointTriple, "path", 3)) Objs(path, "point", 3);
			gacha.movePointTen = Obj(gacha.gameObject, "movePointTen", true);
			foreach (GameObject path in Objs(gacha.movePointTen, "path", 2)) Objs(path, "point", 3);
			menu.pnlGacha = gacha.gameObject;

			// Tutorial overlays: one flat list; each chapter (PlayerData.currTutorialIdx) starts at
			// its entry in tutorialChapterStarts.
			menu.pnlTutorial = Obj(canvas, "pnlTutorial", false);
			menu.tutorials = Objs(menu.pnlTutorial, "tutorial", 40);
			foreach (GameObject t in menu.tutorials) t.SetActive(false);
			menu.tutorialChapterStarts = new int[] { 0, 5, 13, 18, 24 };
			// Each step the code shows names what to do; its button does what the step points at and moves
			// the chapter on. The hero cards the steps point at are the controls' tutorial cards.
			// Chapter 1, power-up: the hero list's tutorial card is the first hero.
			Step(menu, 5, "Heroes: tap to see your heroes", () => { menu.ShowTutorial(1); menu.OpenCharacters(); });
			heroList.heroCardTutorials = new GameObject[] { Obj(menu.tutorials[6], "heroCard", true), Obj(menu.tutorials[19], "heroCard", true) };
			Step(menu, 6, "Tap your leader", () => heroList.OpenHeroDetail(0));
			Step(menu, 7, "Power Up: tap to strengthen your leader", () => { menu.NextTutorial(2); heroDetail.OpenPowerUpPanel(); });
			powerUp.heroCardTutorials = new GameObject[] { Obj(menu.tutorials[8], "heroCard", true) };
			Step(menu, 8, "Tap this hero to feed it to your leader", () => powerUp.SetTumbal(2));
			Step(menu, 9, "Power Up: tap", () => { menu.ShowTutorial(5); powerUp.OpenConfirmation(); });
			Step(menu, 10, "Tap to confirm the power-up", powerUp.PowerUp);
			Step(menu, 11, "Your leader is stronger. Tap to go back", () => { powerUp.ClosePowerUpEffectTutorial(""); menu.ShowTutorial(7); });
			Step(menu, 12, "Adventure: tap, then play the next stage", () => { menu.NextTutorial(7); menu.OpenStageSelect(); });
			// Chapter 2, the hero shop's free hero: the card is drawn into step 2 while step 1 shows.
			Step(menu, 13, "Hero Shop: tap to hire a new hero", () => { menu.OpenHeroShop(); menu.ShowTutorial(1); });
			Step(menu, 14, "Heroes here cost friend points or cocoa; the first is free. Tap", () => menu.ShowTutorial(2));
			heroShop.tutorialCards = new GameObject[] { Obj(menu.tutorials[15], "heroCard", true) };
			Step(menu, 15, "Tap the hero to hire it", () => { menu.NextTutorial(2); heroShop.tutorialCards[0].transform.GetChild(1).GetComponent<Button>().onClick.Invoke(); });
			Step(menu, 17, "A new hero! Tap, then play the next stage", () => { gacha.CloseSingle(); menu.NextTutorial(4); menu.OpenStageSelect(); });
			// Chapter 3, the team: the new hero joins in the middle slot (slot2, the only one the list accepts).
			Step(menu, 18, "Heroes: tap to put your new hero in the team", () => menu.OpenCharacters());
			Step(menu, 19, "Tap your new hero", () => { menu.NextTutorial(1); heroList.OpenHeroDetail(0); });
			Step(menu, 20, "Join Team: tap, then tap the middle slot", () => { menu.NextTutorial(2); heroDetail.JoinParty(); });
			Step(menu, 22, "Your team is set. Tap, then play the next stage", () => { menu.NextTutorial(4); menu.OpenStageSelect(); });
			// Chapter 4, the stage select: tutorial stage 5 from its point, the stage detail and the team preview.
			Step(menu, 24, "Adventure: tap, then tap stage 5", () => { menu.NextTutorial(0); menu.OpenStageSelect(); });
			Step(menu, 26, "The stage's enemies, loot and stars. Tap", () => menu.ShowTutorial(3));
			Step(menu, 27, "Team: tap to see who fights", () => { menu.NextTutorial(3); planet.ShowTeamPreview(); });
			Step(menu, 29, "Start: tap to fight", () => { menu.ShowTutorial(7); planet.StartGame(); });

			root.SetActive(true);
		}

		/// <summary>A tutorial step's text and the button that covers it.</summary>
		static void Step(MenuControl menu, int idx, string text, UnityEngine.Events.UnityAction tap)
		{
			Add<Text>(menu.tutorials[idx], "txtTutorial", true).text = text;
			menu.tutorials[idx].AddComponent<Button>().onClick.AddListener(tap);
		}

		/// <summary>The footer's refresh button opens the confirm popup, whose button refreshes.</summary>
		static GameObject RefreshConfirm(GameObject footer, UnityEngine.Events.UnityAction refresh)
		{
			PopupControl confirm = Add<PopupControl>(footer.transform.parent.gameObject, "pnlRefreshConfirm", false);
			Add<Button>(footer, "btnRefresh", true).onClick.AddListener(confirm.Open);
			Add<Button>(confirm.gameObject, "btnConfirmRefresh", true).onClick.AddListener(refresh);
			return confirm.gameObject;
		}

		internal static GameObject Obj(GameObject parent, string name, bool active)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			go.SetActive(active);
			return go;
		}

		internal static T Add<T>(GameObject parent, string name, bool active) where T : Component
		{
			return Obj(parent, name, active).AddComponent<T>();
		}

		internal static GameObject[] Objs(GameObject parent, string name, int count)
		{
			GameObject[] objs = new GameObject[count];
			for (int i = 0; i < count; i++) objs[i] = Obj(parent, name + i, true);
			return objs;
		}

		static Button[] Buttons(GameObject parent, string name, int count)
		{
			Button[] buttons = new Button[count];
			for (int i = 0; i < count; i++) buttons[i] = Add<Button>(parent, name + i, true);
			return buttons;
		}

		/// <summary>A card template: one child a name, in order; a name starting with '-' starts hidden.</summary>
		static void Card(GameObject parent, string name, bool active, params string[] children)
		{
			GameObject card = Obj(parent, name, active);
			foreach (string child in children) Obj(card, child.TrimStart('-'), !child.StartsWith("-"));
		}

		/// <summary>A hidden dialog holding a form: child 0 of the window's child 0 a title, then one InputField a name.</summary>
		static GameObject Form(GameObject parent, string name, params string[] fields)
		{
			GameObject panel = Dialog(parent, name);
			GameObject form = Obj(panel.transform.GetChild(0).gameObject, "Form", true);
			Add<Text>(form, "Title", true);
			foreach (string field in fields)
			{
				InputField input = Add<InputField>(form, field, true);
				Obj(input.gameObject, "Placeholder", true);
				input.textComponent = Add<Text>(input.gameObject, "Text", true);
			}
			return panel;
		}

		/// <summary>A hidden dialog whose child 0 (the window) closes the whole panel (the battle builder shares these helpers).</summary>
		internal static GameObject Dialog(GameObject parent, string name)
		{
			GameObject panel = Obj(parent, name, false);
			ImageCloseAnimation close = Add<ImageCloseAnimation>(panel, "Window", true);
			close.gameObject.AddComponent<CanvasGroup>();
			close.animationType = ImageAnimationType.fadein;
			close.animationTime = 0.2f;
			close.finalAlpha = 0f;
			close.disableParentInstead = true;
			return panel;
		}
	}
}
