using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using GooglePlayGames;
using SimpleJSON;

/// <summary>
/// Root controller of the main menu scene. It holds the data lists and icon tables every menu screen
/// reads, the loading, error and yes/no dialogs, the tutorial sequencer and the navigation between
/// the cockpit and the other screens. _current is set in Awake and never cleared, because the battle
/// still reads twoBtnErrorCode, transcendList and skillList of the last menu.
/// </summary>
public class MenuControl : MonoBehaviour {
	public static MenuControl _current;

	// Set by the battle for the menu's return; read and cleared when the menu starts.
	public static int gamePlayed;
	public static int gamePlayedRate;
	public static bool isGoToHeroes;
	public static bool isNextStage;
	public static bool isToDG;
	public static bool isToPvp;

	public delegate void ButtonDelegate();

	[Header("Sound")]
	public AudioSource[] bgmSources;
	public AudioSource[] sfxSources;
	public AudioSource audioClick;
	public AudioClip[] clickClips;

	[Header("Data")]
	public CharacterList charTemplate;
	public ItemList itemTemplate;
	public SkillList skillList;
	public BuffList buffList;
	public CostumeList costumeList;
	public TranscendList transcendList;
	public StageList stageList;
	public StageList tutorialList;
	public StageList dungeonList;
	public GachaDetailList gachaList;
	public DailyQuestList dailyQuestList;
	public AchievementList achievementList;
	public DailyCheckinList dailyCheckinList;
	public List<News> newsList;

	[Header("Icons")]
	public Dictionary<string, Sprite> charIcon;
	public Dictionary<string, Sprite> itemIcons;
	public Dictionary<string, Sprite> skillIcon;
	public Dictionary<string, Sprite> achievementIcons;
	public Sprite[] typeIcons;
	public Sprite[] rarityBGs;
	public Sprite[] heroRarities;
	public Color[] rarityColors;
	public Sprite[] heroStarTranscend;
	public Sprite heroCardFront;
	public Sprite heroCardEmpty;
	public Sprite[] itemRarityBGs;
	public Sprite[] itemRarityLabels;
	public Sprite[] itemRarityBGLarges;
	public Sprite[] itemTypes;
	public Sprite[] attributeIcons;
	public Sprite[] skillTypes;

	[Header("Panels")]
	public GameObject mainCamera;
	public GameObject pnlCockpit;
	public GameObject pnlCurrency;
	public GameObject pnlLoading;
	public GameObject pnlError;
	public GameObject pnlLoadGame;
	public Text txtLoadGame;
	public GameObject pnlGotItem;
	public GameObject pnlItemDetail;
	public GameObject pnlHelp;
	public GameObject pnlPeek;
	public GameObject[] pnlPack;
	public GameObject pnlShop;
	public GameObject pnlHeroShop;
	public GameObject pnlStageSelect;
	public GameObject pnlDungeon;
	public GameObject pnlCharacters;
	public GameObject pnlHeroDetail;
	public GameObject pnlInventory;
	public GameObject pnlCostum;
	public GameObject pnlPvp;
	public GameObject pnlDailyQuest;
	public GameObject pnlDailyCheckin;
	public GameObject pnlMail;
	public GameObject pnlNews;
	public GameObject pnlWebViewNews;
	public GameObject pnlSetting;
	public GameObject pnlGacha;
	public GameObject pnlRate;
	public string rateUrl;

	[Header("Codex")]
	public GameObject pnlCodex;
	public Image imgCodexIcon;
	public Image imgCodexType;
	public Image imgCodexRarity;
	public Text txtCodexName;
	public Text txtCodexTitle;
	public GameObject pnlCodexStar;

	[Header("Cockpit badges")]
	public GameObject notifQuest;
	public GameObject notifMail;
	public GameObject notifCheckin;
	public GameObject notifHero;
	public GameObject notifInventory;

	[Header("Tutorial")]
	public GameObject pnlTutorial;
	public GameObject[] tutorials;
	/// <summary>
	/// Index in tutorials of step 0 of each chapter (PlayerData.currTutorialIdx); step n of a chapter
	/// is the entry n places after it.
	/// </summary>
	public int[] tutorialChapterStarts;
	public int currTutorialSeq;

	[Header("State")]
	/// <summary>
	/// Codes that get the two-button dialog, whose second button opens the screen that can fix the
	/// error. Set here, so the battle can still read it from the last menu.
	/// </summary>
	public List<int> twoBtnErrorCode = new List<int>() { 9101, 9102, 9103, 9104, 9105, 9107 };
	public bool isQuest;
	public bool isFacebookLogin;

	private ServerConnection serconn;
	private ButtonDelegate buttonDelegate;
	private ButtonDelegate yesDelegate;
	private ButtonDelegate noDelegate;
	private bool isGachaFromSelector;

	void Awake () {
		_current = this;
		// A friend's leader is borrowed for the battles started from the team preview only.
		FriendUiControl.ClearFriend();

		itemTemplate.RefreshList();
		costumeList.RefreshList();
		gachaList.RefreshList();
		achievementList.RefreshList();
		dailyCheckinList.RefreshList();
		skillList.RefreshList();
		buffList.RefreshList();
		transcendList.RefreshList();
		dailyQuestList.RefreshList();

		charIcon = LoadIcons("charactericon");
		itemIcons = LoadIcons("item");
		skillIcon = LoadIcons("skill");
		achievementIcons = LoadIcons("achievement");
	}

	Dictionary<string, Sprite> LoadIcons (string group) {
		Dictionary<string, Sprite> icons = new Dictionary<string, Sprite>();
		foreach (Sprite sp in BundlesReferences.LoadAllAssetOnBundle<Sprite>(group)) {
			icons.Add(sp.name, sp);
		}
		return icons;
	}

	/// <summary>
	/// Loads the player's data and stars first; only then opens the screen the battle asked for, or
	/// the cockpit with today's check-in and the news.
	/// </summary>
	void Start () {
		ApplySetting();
		LoadPlayerData();
	}

	void LoadPlayerData () {
		SetErrorCallback(LoadPlayerData);
		ShowLoading();
		PlayerData.GetCurrent().GetPlayerData(PlayerDataLoaded, ShowError);
	}

	void PlayerDataLoaded (string result) {
		LoadAdventure();
	}

	void LoadAdventure () {
		SetErrorCallback(LoadAdventure);
		PlayerData.GetCurrent().GetAdventure(AdventureLoaded, ShowError);
	}

	void AdventureLoaded (string result) {
		DismissLoading();
		SetErrorCallback(null);
		PlayerDataRefreshed(result);
		EnterMenu();
	}

	void EnterMenu () {
		bool toStage = isNextStage;
		bool toPvp = isToPvp;
		bool toDungeon = isToDG;
		bool toHeroes = isGoToHeroes;
		isNextStage = false;
		isToPvp = false;
		isToDG = false;
		isGoToHeroes = false;

		if (toStage && PlayerData.GetCurrent().currTutorialIdx >= 5) {
			// PlanetChooseControl reads its own flag in Awake and OnEnable and then opens the
			// stage at nextStageId. Until the menu tutorial is done, Next (a tutorial stage's only
			// way out) comes back to the cockpit, where the next chapter starts.
			PlanetChooseControl.isNextStage = true;
			OpenStageSelect();
		} else if (toPvp) {
			OpenPvp();
		} else if (toDungeon) {
			OpenSpecialDungeon();
		} else if (toHeroes) {
			OpenCharacters();
		} else {
			OpenCockpit(false);
			if (PlayerData.GetCurrent().isDailyCheckin) {
				ClaimCheckin();
			}
			GetNews();
		}

		if (gamePlayed >= 3 && AdManager._current != null) {
			gamePlayed = 0;
			AdManager._current.SetInterstitialShownListener(RefreshDetail);
			AdManager._current.ShowInterstitial();
		}

		if (gamePlayedRate >= 5 && PlayerData.GetCurrent().isRate == 0) {
			gamePlayedRate = 0;
			pnlRate.SetActive(true);
		}
	}

	#region Dialogs
	public void ShowLoading () {
		pnlLoading.SetActive(true);
	}

	public void DismissLoading () {
		pnlLoading.SetActive(false);
	}

	public void SendAPI (string url, WWWForm content, ServerConnection.PostCompleteDelegate onComplete = null, ServerConnection.PostErrorDelegate onError = null) {
		if (serconn == null) {
			serconn = new ServerConnection(this);
		}

		serconn.SendPost(url, content, onComplete, onError);
	}

	public void SetErrorCallback (ButtonDelegate dlgt) {
		buttonDelegate = dlgt;
	}

	/// <summary>
	/// Codes in twoBtnErrorCode get a second button to the screen that fixes the error; any other
	/// nonzero code is fatal and its button goes back to the title. Code 0 shows the text as it is
	/// and clears the callback, so its OK sends nothing (a request that did not reach the server
	/// sets its retry again: ServerConnection).
	/// </summary>
	public void ShowError (string error, int errorcode = 0) {
		Transform box = pnlError.transform.GetChild(0);
		box.GetChild(2).localPosition = new Vector3(0, box.GetChild(2).localPosition.y);
		box.GetChild(3).gameObject.SetActive(false);

		if (errorcode != 0) {
			DismissLoading();
			pnlError.SetActive(true);

			if (twoBtnErrorCode.Contains(errorcode)) {
				SetErrorCallback(null);

				box.GetChild(0).GetComponent<Text>().text = string.Empty;
				box.GetChild(1).GetComponent<Text>().text = error;

				box.GetChild(2).localPosition = new Vector3(-200, box.GetChild(2).localPosition.y);
				box.GetChild(3).localPosition = new Vector3(50, box.GetChild(2).localPosition.y);
				box.GetChild(3).gameObject.SetActive(true);

				Button second = box.GetChild(3).GetComponent<Button>();
				Text label = box.GetChild(3).GetChild(0).GetComponent<Text>();
				second.onClick.RemoveAllListeners();

				if (errorcode == 9101) {
					label.text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenShopFromPlanetChoose(3); });
				} else if (errorcode == 9102) {
					label.text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenShopFromPlanetChoose(7); });
				} else if (errorcode == 9103) {
					label.text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenShopFromPlanetChoose(1); });
				} else if (errorcode == 9104) {
					label.text = WordingControl.GetLocalizedString("UI_ADVENTURE_02");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenSpecialDungeon(); });
				} else if (errorcode == 9105) {
					label.text = WordingControl.GetLocalizedString("UI_MAINMENU_12");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenStageSelect(); });
				} else if (errorcode == 9107) {
					label.text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
					second.onClick.AddListener(() => { box.GetComponent<ImageCloseAnimation>().CloseAnimation(); OpenShopFromPlanetChoose(4); });
				}
				return;
			}

			SetErrorCallback(GoToTitle);
			box.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_ERROR_01");

			if (errorcode == 101 || errorcode == 121 || errorcode == 911) {
				box.GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
			} else if (errorcode == 111) {
				box.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_MAINTENANCE_01");
				box.GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
			} else if (errorcode == 131) {
				// The text is "body;title"; the title part is optional.
				box.GetChild(1).GetComponent<Text>().text = error.Split(';')[0];
				if (error.Split(';').Length > 1) {
					box.GetChild(0).GetComponent<Text>().text = error.Split(';')[1];
				}
			}
		} else {
			SetErrorCallback(null);
			Debug.Log(error);
			pnlError.SetActive(true);
			box.GetChild(1).GetComponent<Text>().text = error;
			DismissLoading();
		}
	}

	public void ShowError (ButtonDelegate dlgt, string error, int errorcode = 0) {
		// Waits half a second; a null delegate keeps the current callback.
		LeanTween.delayedCall(0.5f, () => {
			if (dlgt != null) {
				SetErrorCallback(dlgt);
			}
			ShowError(error, errorcode);
		});
	}

	/// <summary>
	/// The error dialog's main button: closes the dialog and runs the stored callback (a retry, or
	/// the way back to the title).
	/// </summary>
	public void ErrorCallback () {
		pnlError.SetActive(false);
		if (buttonDelegate != null) {
			buttonDelegate();
		}
	}

	/// <summary>
	/// Back on an open error dialog: the same as pressing its main button.
	/// </summary>
	public void DismissError () {
		ErrorCallback();
	}

	public void SetYesCallback (ButtonDelegate dlgt) {
		yesDelegate = dlgt;
	}

	public void SetNoCallback (ButtonDelegate dlgt) {
		noDelegate = dlgt;
	}

	/// <summary>
	/// The yes/no dialog's buttons: close it and run the stored action once.
	/// </summary>
	public void Yes () {
		ButtonDelegate dlgt = yesDelegate;
		yesDelegate = null;
		noDelegate = null;
		pnlLoadGame.SetActive(false);
		if (dlgt != null) {
			dlgt();
		}
	}

	public void No () {
		ButtonDelegate dlgt = noDelegate;
		yesDelegate = null;
		noDelegate = null;
		pnlLoadGame.SetActive(false);
		if (dlgt != null) {
			dlgt();
		}
	}

	public void GoToTitle () {
		SceneManager.LoadScene("Splash");
	}

	public void PlayAudioClick (int idx = 0) {
		if (idx < clickClips.Length) {
			audioClick.clip = clickClips[idx];
			audioClick.volume = SaveData.GetCurrent().sfxVol;
			audioClick.Play();
		}
	}

	/// <summary>
	/// Static so the settings screen can call it in battle too, where _current is the destroyed menu.
	/// </summary>
	public static void ApplySetting () {
		QualitySettings.SetQualityLevel(SaveData.GetCurrent().graphics);

		SettingControlUI.ForceSetting();
		if (_current != null) {
			foreach (AudioSource src in _current.bgmSources) {
				src.volume = SaveData.GetCurrent().bgmVol;
			}
			foreach (AudioSource src in _current.sfxSources) {
				src.volume = SaveData.GetCurrent().sfxVol;
			}
		}
	}
	#endregion

	#region Player data
	/// <summary>
	/// Reloads the player's data from the server, then redraws whatever screen is open.
	/// </summary>
	public void RefreshPlayerData () {
		PlayerData.GetCurrent().GetPlayerData(PlayerDataRefreshed, ShowError);
	}

	void PlayerDataRefreshed (string result) {
		if (this == null) {
			return;
		}

		PopulatePools();

		if (pnlCharacters.activeInHierarchy) {
			pnlCharacters.GetComponent<HeroListControl>().RefreshListAndTeam();
		}
		if (HeroListDungeonControl._current != null && HeroListDungeonControl._current.gameObject.activeInHierarchy) {
			HeroListDungeonControl._current.RefreshListAndTeam();
		}
		if (HeroListPvpControl._current != null && HeroListPvpControl._current.gameObject.activeInHierarchy) {
			HeroListPvpControl._current.RefreshListAndTeam();
		}
		if (pnlInventory.activeInHierarchy) {
			InventoryControl inventory = pnlInventory.GetComponent<InventoryControl>();
			inventory.ChangeTab(inventory.currTab);
		}
		if (pnlHeroDetail.activeInHierarchy) {
			pnlHeroDetail.GetComponent<HeroDetailControl>().RefreshDetail();
		}
		if (pnlDailyQuest.activeInHierarchy) {
			pnlDailyQuest.GetComponent<DailyQuestControl>().GetLists();
		}
		if (HeroEquipmentControl._current != null && HeroEquipmentControl._current.gameObject.activeInHierarchy) {
			HeroEquipmentControl._current.RefreshInventory();
		}
		CurrencyBarControl.AddVer();
		RefreshBadges();
	}

	/// <summary>
	/// The card pools of the lists grow with the inventory; nothing else fills them.
	/// </summary>
	void PopulatePools () {
		foreach (HeroListControl c in GetComponentsInChildren<HeroListControl>(true)) c.PopulatePool();
		foreach (HeroListDungeonControl c in GetComponentsInChildren<HeroListDungeonControl>(true)) c.PopulatePool();
		foreach (HeroListPvpControl c in GetComponentsInChildren<HeroListPvpControl>(true)) c.PopulatePool();
		foreach (HeroPowerUpControl c in GetComponentsInChildren<HeroPowerUpControl>(true)) c.PopulatePool();
		foreach (HeroTranscendControl c in GetComponentsInChildren<HeroTranscendControl>(true)) c.PopulatePool();
		foreach (CostumeListControl c in GetComponentsInChildren<CostumeListControl>(true)) c.PopulatePool();
		foreach (CostumeDetailControl c in GetComponentsInChildren<CostumeDetailControl>(true)) c.PopulatePool();
		foreach (PvPUIControl c in GetComponentsInChildren<PvPUIControl>(true)) c.PopulatePool();
	}

	void RefreshBadges () {
		PlayerData pd = PlayerData.GetCurrent();
		notifQuest.SetActive(pd.isQuestDone || pd.isAchievementDone);
		notifMail.SetActive(pd.isMail);
		notifCheckin.SetActive(pd.isDailyCheckin);
		notifHero.SetActive(pd.isNewHero);
		notifInventory.SetActive(pd.isItemNew);
	}

	/// <summary>
	/// Listener for a closed interstitial ad; the ad manager outlives the menu, so it checks that this
	/// menu still exists.
	/// </summary>
	public void RefreshDetail () {
		if (this == null) {
			return;
		}
		RefreshPlayerData();
	}

	/// <summary>
	/// Reloads the purchase log of every pack the shop offers after a pack was bought: the packs at
	/// their limit make up PlayerData.boughtPackage.
	/// </summary>
	public void GetPackLog () {
		PlayerData.GetCurrent().boughtPackage = new List<string>();
		List<ShopControl.ShopItem> offers = new List<ShopControl.ShopItem>();
		if (pnlShop.GetComponent<ShopControl>().kokoShopList != null) {
			offers.AddRange(pnlShop.GetComponent<ShopControl>().kokoShopList);
		}
		if (ShopControl.kokoPackageList != null) {
			offers.AddRange(ShopControl.kokoPackageList);
		}
		foreach (ShopControl.ShopItem offer in offers) {
			if (offer.itemId.Contains("pack")) {
				ShopControl.GetBuyLog(offer.itemId, PackLogLoaded, ShowError);
			}
		}
	}

	void PackLogLoaded (string result) {
		DismissLoading();
		JSONNode n = JSON.Parse(result);
		if (n["result"].AsInt == 1) {
			string code = n["data"]["code"].Value;
			if (n["data"]["bought"].AsInt >= n["data"]["maxbuy"].AsInt && !PlayerData.GetCurrent().boughtPackage.Contains(code)) {
				PlayerData.GetCurrent().boughtPackage.Add(code);
			}
		}
	}

	/// <summary>
	/// Whether the normal stage map can be shown: false keeps the stage select on the tutorial map.
	/// </summary>
	public bool GetPatchInfo () {
		return stageList.stageListActual != null && stageList.stageListActual.Count > 0;
	}

	void ClaimCheckin () {
		SetErrorCallback(ClaimCheckin);
		ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
		form.AddField("devicetype", PlayerData.GetDevice());
		form.AddField("secret", PlayerData.GetCurrent().secret);
		SendAPI(ServerConnection.hosturl + "/player/checkin/claim.php", form, CheckinClaimed, ShowError);
	}

	/// <summary>
	/// data is the day's reward, "CODE;amount"; gacha and selector rewards arrive as a mail.
	/// </summary>
	void CheckinClaimed (string result) {
		DismissLoading();
		JSONNode n = JSON.Parse(result);
		int status = PlayerData.GetCurrent().ServerStatus(n["appver"].ToString());

		if (n["result"].AsInt == 1 && status == 1) {
			PlayerData.GetCurrent().isDailyCheckin = false;
			PlayerData.GetCurrent().checkinCount = n["currentreward"].AsInt;

			string[] reward = n["data"].Value.Split(';');
			int amount = 0;
			if (reward.Length > 1) {
				int.TryParse(reward[1], out amount);
			}
			bool isMail = reward[0] == "HGACHA" || reward[0] == "IGACHA" || reward[0] == "SELECTOR";
			pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp(reward[0], amount, isMail);

			pnlDailyCheckin.SetActive(true);
			OpenGetItem();
			RefreshPlayerData();
		} else if (status != 1) {
			ShowError(status == 131 ? PlayerData.GetCurrent().customMessage : string.Empty, status);
		} else if (n["errorcode"].AsInt == 911) {
			ShowError(string.Empty, 911);
		} else {
			// Already claimed today.
			PlayerData.GetCurrent().isDailyCheckin = false;
			RefreshBadges();
		}
	}

	void GetNews () {
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
		form.AddField("devicetype", PlayerData.GetDevice());
		form.AddField("secret", PlayerData.GetCurrent().secret);
		SendAPI(ServerConnection.hosturl + "/player/getnews.php", form, NewsLoaded, null);
	}

	void NewsLoaded (string result) {
		JSONNode n = JSON.Parse(result);
		newsList = new List<News>();
		foreach (JSONNode entry in n["data"].AsArray.Childs) {
			News news = new News();
			news.imgUrl = entry["imgUrl"].Value;
			news.url = entry["url"].Value;
			newsList.Add(news);
		}

		if (newsList.Count > 0) {
			pnlNews.GetComponent<NewsUIControl>().OpenNews();
		}
	}

	/// <summary>
	/// A news banner's "func:MenuControl.Method" link: NewsUIControl calls this on an instance of its
	/// own, so the method runs on the menu of the scene.
	/// </summary>
	public void InvokeFromNews (string method) {
		_current.Invoke(method, 0f);
	}
	#endregion

	#region Social
	/// <summary>
	/// The signed-in Google account already belongs to another save: offer to switch to it.
	/// </summary>
	public void GetSavedGame (string googleId) {
		FindSavedGame("googleid", googleId, () => {
			PlayGamesPlatform.Instance.SignOut();
			RefreshSocialButtons();
		});
	}

	public void GetSavedGameFB (string fbId) {
		FindSavedGame("facebookid", fbId, () => {
			FB.LogOut();
			RefreshSocialButtons();
		});
	}

	public void GetSavedGameEE (string eeId) {
		FindSavedGame("8eid", eeId, RefreshSocialButtons);
	}

	public void GetSavedGameMMOG (string mmogId) {
		FindSavedGame("mmogid", mmogId, RefreshSocialButtons);
	}

	void FindSavedGame (string field, string id, ButtonDelegate onDecline) {
		ShowLoading();
		SetErrorCallback(() => FindSavedGame(field, id, onDecline));

		WWWForm form = new WWWForm();
		form.AddField(field, id);
		form.AddField("devicetype", PlayerData.GetDevice());
		SendAPI(ServerConnection.hosturl + "/player/login.php", form, (result) => SavedGameFound(result, onDecline), ShowError);
	}

	/// <summary>
	/// Yes makes the found account the saved one and restarts from the title; No keeps this account
	/// and signs the social account out.
	/// </summary>
	void SavedGameFound (string result, ButtonDelegate onDecline) {
		DismissLoading();
		JSONNode n = JSON.Parse(result);
		int status = PlayerData.GetCurrent().ServerStatus(n["appver"].ToString());

		if (n["result"].AsInt == 1 && status == 1) {
			string userid = n["data"]["userid"].Value;
			SetYesCallback(() => {
				SaveData.GetCurrent().userid = userid;
				SaveLoad.Save();
				GoToTitle();
			});
			SetNoCallback(onDecline);
			pnlLoadGame.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty;
			txtLoadGame.text = WordingControl.GetLocalizedString("NOTIF_LOADGAME");
			pnlLoadGame.SetActive(true);
		} else if (status != 1) {
			ShowError(status == 131 ? PlayerData.GetCurrent().customMessage : string.Empty, status);
		} else if (n["errorcode"].AsInt == 911) {
			ShowError(string.Empty, 911);
		} else {
			onDecline();
			ShowError(WordingControl.GetLocalizedString("NOTIF_LOGINFAIL"), 0);
		}
	}

	void RefreshSocialButtons () {
		if (SettingControlUI._current != null) {
			SettingControlUI._current.RefreshSocialButtons();
		}
	}

	/// <summary>
	/// Facebook login from the settings screen: a signed-in account is linked to this player.
	/// </summary>
	public void AuthCallback (ILoginResult result) {
		if (!isFacebookLogin) {
			return;
		}

		if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null) {
			SetErrorCallback(null);
			PlayerData.GetCurrent().SetFB(AccessToken.CurrentAccessToken.UserId, string.Empty, FacebookLinked, FacebookFailed);
		} else {
			isFacebookLogin = false;
			DismissLoading();
		}
	}

	void FacebookLinked (string result) {
		isFacebookLogin = false;
		DismissLoading();
		RefreshSocialButtons();
	}

	void FacebookFailed (string error, int errorcode) {
		isFacebookLogin = false;
		ShowError(error, errorcode);
	}

	public void ReportAchievement (string gid) {
		if (Social.localUser.authenticated && !string.IsNullOrEmpty(gid)) {
			Social.ReportProgress(gid, 100.0, (bool success) => { });
		}
	}
	#endregion

	#region Navigation
	/// <summary>
	/// Every screen the cockpit leads to; going back to the cockpit closes them all.
	/// </summary>
	void CloseScreens () {
		GameObject[] screens = { pnlCharacters, pnlHeroDetail, pnlInventory, pnlStageSelect, pnlDungeon, pnlPvp, pnlShop,
			pnlHeroShop, pnlCostum, pnlMail, pnlDailyQuest, pnlDailyCheckin, pnlSetting, pnlCodex };
		foreach (GameObject screen in screens) {
			if (screen.activeSelf) {
				screen.SetActive(false);
			}
		}
	}

	public void OpenCockpit (bool refresh) {
		CloseScreens();
		mainCamera.SetActive(true);
		pnlCockpit.SetActive(true);
		pnlCurrency.SetActive(true);
		DismissLoading();
		if (refresh) {
			RefreshPlayerData();
		}

		// A chapter of the menu tutorial that has not started yet points at its first button.
		if (currTutorialSeq == 0 && PlayerData.GetCurrent().currTutorialIdx < 5) {
			ShowTutorial(0);
		}
	}

	public void OpenCockpitRefreshDelay (float delay) {
		LeanTween.delayedCall(delay, () => {
			if (this != null) {
				OpenCockpit(true);
			}
		});
	}

	/// <summary>
	/// The hero shop may have put the stage select back already; then the stage select stays.
	/// </summary>
	public void OpenCockpitNoRefreshDelay (float delay) {
		LeanTween.delayedCall(delay, () => {
			if (this != null && !pnlStageSelect.activeSelf) {
				OpenCockpit(false);
			}
		});
	}

	public void HideCockpit () {
		pnlCockpit.SetActive(false);
	}

	public void ShowCockpit () {
		pnlCockpit.SetActive(true);
	}

	public void OpenCharacters (bool isFromTeamPreview = false) {
		HeroListControl.isFromTeamPreview = isFromTeamPreview;
		pnlHeroDetail.SetActive(false);
		pnlCockpit.SetActive(false);
		mainCamera.SetActive(true);
		if (pnlCharacters.activeSelf) {
			RefreshPlayerData();
		} else {
			pnlCharacters.SetActive(true);
		}
	}

	public void OpenStageSelect () {
		CloseScreens();
		pnlCockpit.SetActive(false);
		mainCamera.SetActive(false);
		pnlStageSelect.SetActive(true);
	}

	public void OpenSpecialDungeon () {
		CloseScreens();
		pnlCockpit.SetActive(false);
		mainCamera.SetActive(true);
		pnlDungeon.SetActive(true);
	}

	public void OpenPvp () {
		CloseScreens();
		pnlCockpit.SetActive(false);
		pnlCurrency.SetActive(false);
		mainCamera.SetActive(true);
		pnlPvp.SetActive(true);
	}

	public void OpenInventory () {
		CloseScreens();
		pnlCockpit.SetActive(false);
		pnlInventory.SetActive(true);
	}

	public void OpenHeroShop () {
		CloseScreens();
		pnlCockpit.SetActive(false);
		pnlHeroShop.GetComponent<HeroShopControl>().isFromPlanetChoose = false;
		pnlHeroShop.SetActive(true);
	}

	public void OpenShop (int tab) {
		ShopControl.currTab = tab;
		pnlCockpit.SetActive(false);
		pnlShop.SetActive(true);
	}

	/// <summary>
	/// Opens the shop on a tab over the current screen. Closing it returns there: the stage select
	/// reopens its stage detail or team preview, any other screen simply stays.
	/// </summary>
	public void OpenShopFromPlanetChoose (int tab) {
		if (pnlShop.activeSelf) {
			// From a message over the open shop: only the tab changes.
			pnlShop.GetComponent<ShopControl>().ChangeTab(tab);
			return;
		}
		ShopControl.currTab = tab;
		ShopControl.shopCloseCallback = null;
		if (pnlStageSelect.activeSelf) {
			PlanetChooseControl planetChoose = pnlStageSelect.GetComponent<PlanetChooseControl>();
			if (planetChoose.pnlStageDetail.activeSelf) {
				planetChoose.shopSource = 1;
			} else if (planetChoose.pnlTeamSelect.activeSelf) {
				planetChoose.shopSource = 2;
			}
			pnlStageSelect.SetActive(false);
			ShopControl.shopCloseCallback = () => pnlStageSelect.SetActive(true);
		} else if (!pnlCockpit.activeSelf) {
			pnlShop.GetComponent<ShopControl>().closeOnlyGameObject = true;
		}
		pnlShop.SetActive(true);
	}

	public void OpenCostume () {
		PlayerData.GetCurrent().GetCostumeList(CostumesLoaded, ShowError);
	}

	void CostumesLoaded (string result) {
		CloseScreens();
		pnlCockpit.SetActive(false);
		pnlCostum.SetActive(true);
	}

	public void OpenDailyQuest () {
		pnlCurrency.SetActive(false);
		pnlDailyQuest.SetActive(true);
	}

	public void OpenDailyCheckin () {
		pnlDailyCheckin.SetActive(true);
	}

	public void CloseDailyCheckin () {
		pnlDailyCheckin.SetActive(false);
	}

	public void OpenMail () {
		pnlMail.SetActive(true);
	}

	public void OpenSetting () {
		pnlSetting.SetActive(true);
	}

	public void DismissSetting () {
		pnlSetting.SetActive(false);
	}

	public void OpenHelp () {
		pnlHelp.SetActive(true);
	}

	public void CloseHelpMenu () {
		pnlHelp.SetActive(false);
	}

	public void RateNow () {
		pnlRate.SetActive(false);
		Application.OpenURL(rateUrl);
	}

	public void CloseRate () {
		pnlRate.SetActive(false);
	}

	public void OpenPeekGacha (int id, bool fromPvpShop) {
		GachaPeekControl.id = id;
		GachaPeekControl.isSelector = false;
		pnlPeek.SetActive(true);
	}

	public void OpenPeekSelector (int id, bool fromPvpShop) {
		GachaPeekControl.id = id;
		GachaPeekControl.isSelector = true;
		pnlPeek.SetActive(true);
	}

	public void ClosePeek () {
		pnlPeek.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
	}

	/// <summary>
	/// A pack card of the shop's limited tab (6): pack window idx shows the shop's cocoa pack idx
	/// (ShopControl.kokoPackageList) with its price and its purchase log against the limit; its
	/// button buys the pack while under the limit and says sold out at it.
	/// </summary>
	public void OpenPack (int idx) {
		ShopControl.ShopItem pack = ShopControl.kokoPackageList[idx];
		ShopControl.GetBuyLog(pack.itemId, (result) => {
			DismissLoading();
			JSONNode n = JSON.Parse(result);
			bool soldOut = n["data"]["bought"].AsInt >= n["data"]["maxbuy"].AsInt;
			Transform window = pnlPack[idx].transform.GetChild(0);
			window.GetChild(0).GetComponent<Text>().text = pack.itemId;
			window.GetChild(1).GetComponent<Text>().text = pnlShop.GetComponent<ShopControl>().GetPrice(pack.itemId, false);
			window.GetChild(2).GetComponent<Text>().text = n["data"]["bought"].AsInt + "/" + n["data"]["maxbuy"].AsInt;
			Button buy = window.GetChild(3).GetComponent<Button>();
			buy.onClick.RemoveAllListeners();
			buy.onClick.AddListener(() => {
				pnlPack[idx].SetActive(false);
				if (soldOut) {
					ShowError(WordingControl.GetLocalizedString("UI_SHOP_NOTIF_01"));
				} else {
					pnlShop.GetComponent<ShopControl>().BuyKokoPack(pack.itemId);
				}
			});
			pnlPack[idx].SetActive(true);
		}, ShowError);
	}

	public bool CheckActivePackWindow () {
		for (int i = 0; i < pnlPack.Length; i++) {
			if (pnlPack[i].activeSelf) {
				return true;
			}
		}
		return false;
	}

	public void ShowItemDetail (string itemCode) {
		pnlItemDetail.GetComponent<ItemDetailControl>().OpenDetail(itemCode);
	}

	/// <summary>
	/// Shows the queued rewards a moment later, so callers may queue before or after this call, and
	/// a popup already open or an empty queue is left alone.
	/// </summary>
	public void OpenGetItem () {
		CancelInvoke("ShowGotItem");
		Invoke("ShowGotItem", 0.1f);
	}

	void ShowGotItem () {
		ItemGetPopupController popup = pnlGotItem.GetComponent<ItemGetPopupController>();
		if (!pnlGotItem.activeSelf && popup.queue != null && popup.queue.Count > 0) {
			popup.Open();
		}
	}

	/// <summary>
	/// A hero that is not necessarily owned: its template card.
	/// </summary>
	public void OpenCodexHeroDetail (string heroCode) {
		CharacterData data = charTemplate.GetCharByCode(heroCode);
		if (data == null) {
			return;
		}
		imgCodexIcon.sprite = charIcon.ContainsKey(data.icon) ? charIcon[data.icon] : charIcon["00"];
		imgCodexType.sprite = typeIcons[(int)data.tipe];
		imgCodexRarity.sprite = rarityBGs[(int)data.rarity];
		txtCodexName.text = data.nama;
		txtCodexTitle.text = WordingControl.GetLocalizedString(data.title);
		for (int i = 0; i < pnlCodexStar.transform.childCount; i++) {
			pnlCodexStar.transform.GetChild(i).gameObject.SetActive(i < data.star);
		}
		pnlCodex.SetActive(true);
	}

	public void CloseCodexHeroDetail () {
		pnlCodex.SetActive(false);
	}

	/// <summary>
	/// codes is ";"-separated (1, 3 or 10 heroes). The reveal plays over the current screen.
	/// </summary>
	public void ShowOpenedGacha (string codes, bool fromSelector = false) {
		DismissLoading();
		isGachaFromSelector = fromSelector;
		mainCamera.SetActive(false);
		pnlGacha.SetActive(true);
		pnlGacha.GetComponent<CharacterGachaAnimationControl>().DoOpen(codes);
	}

	/// <summary>
	/// Back from the reveal to where the draw came from: the daily quests, the mail (a selector pick)
	/// or the hero shop.
	/// </summary>
	public void CloseGacha () {
		pnlGacha.SetActive(false);
		mainCamera.SetActive(true);
		if (isQuest) {
			isQuest = false;
			pnlDailyQuest.SetActive(true);
		} else if (isGachaFromSelector) {
			isGachaFromSelector = false;
			pnlMail.SetActive(true);
		}
		RefreshPlayerData();
	}
	#endregion

	#region Tutorial
	int TutorialIndex (int step) {
		int chapter = PlayerData.GetCurrent().currTutorialIdx;
		if (chapter < 0 || chapter >= tutorialChapterStarts.Length) {
			return -1;
		}
		int idx = tutorialChapterStarts[chapter] + step;
		return idx < tutorials.Length ? idx : -1;
	}

	/// <summary>
	/// Shows step n of the current chapter (PlayerData.currTutorialIdx) over the screen.
	/// </summary>
	public void ShowTutorial (int step) {
		currTutorialSeq = step;
		foreach (GameObject t in tutorials) {
			t.SetActive(false);
		}
		int idx = TutorialIndex(step);
		if (idx >= 0) {
			pnlTutorial.SetActive(true);
			tutorials[idx].SetActive(true);
		}
	}

	/// <summary>
	/// The overlay of step n was tapped: it closes and the chapter moves on to step n + 1, which the
	/// screen that reaches it shows.
	/// </summary>
	public void NextTutorial (int step) {
		int idx = TutorialIndex(step);
		if (idx >= 0) {
			tutorials[idx].SetActive(false);
		}
		pnlTutorial.SetActive(false);
		currTutorialSeq = step + 1;
	}
	#endregion
}
