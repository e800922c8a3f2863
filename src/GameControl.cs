/*
 * Runs one battle scene. Start reads the static mode flags (planetIdx, lvlIdx, isPvp, isTutorial,
 * isDungeon), then loads the background, dialog XML, icon sprites and the player's team before it
 * sets up heroes, ATB gauges and enemy skills. Update drives an active-time-battle loop. While
 * nothing is attacking and no hold or tutorial pause is active, each non-stunned unit's gauge
 * grows by deltaTime × aspd/100 × speedMultiplier, and the first unit found at 1 or more attacks.
 * When the enemy list empties, EnemiesAllDead runs one second later and either wins the battle or
 * moves camera and heroes to the next wave. Time.timeScale switches between normSpeed and
 * doubleSpeed through a toggle that is saved to SaveData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;

public partial class GameControl : MonoBehaviour
{
	[SerializeField]
	private string gameID = "YOUR_GAME_ID";

	/// <summary>
	/// Set to this instance in Start so other components can reach the running battle statically.
	/// </summary>
	public static GameControl _current;

	public static CharacterBattle friendData;
	public List <CharacterBattle> heroData;
	private bool isTutorialOn = true;
	/// <summary>
	/// Selects the background: unless in the tutorial it is incremented into currPlanet, so
	/// planetIdx 0 gives the background code "P1".
	/// </summary>
	public static int planetIdx;
	/// <summary>
	/// Copied into currLvl in Start; outside the tutorial it is decremented there, so normal levels
	/// are numbered from one and tutorial levels from zero.
	/// </summary>
	public static int lvlIdx;
	public static bool isPvp;
	public static bool isTutorial;
	public static bool isDungeon;
	public static string enemyPvpId;
	public static string enemyPvpFormation;
	/// <summary>
	/// Zero-based level used for the stage label and for the dialog asset name "stage" + optional
	/// "T" + (currLvl + 1).
	/// </summary>
	private int currLvl;
	private bool isAd;

	/// <summary>
	/// One entry per wave; currStage indexes it, and each entry supplies an enemies list and a
	/// scene object that the camera and heroes travel to.
	/// </summary>
	public Stage[] stages;
	public int currStage;

	[Header ("Sound")]
	public AudioSource[] bgmSources;
	public AudioSource[] sfxSources;
	public AudioSource asVictory;

	[Header ("Resourece")]
	public GameObject bgPlaceHolder;
	public GameObject mainCamera;
	public CostumeList costumeList;
	public StageList stageList;
	public StageList tutorialList;
	public StageList dungeonList;
	public CharacterList charList;
	public ItemList itemTemplate;
	public SkillList skillList;
	public BuffList buffList;
	public StageBGList stageBgList;
	public AudioClip audioLose;
	public AudioClip audioWin;
	public DialogContainer dialogs;
	public GameObject pnlLoading;
	public GameObject pnlError;
	public Sprite[] bgItemRarity;
	public Sprite[] bgCharRarity;
	public Sprite[] attributeIcon;
	public Sprite[] CharTypeIcons;
	public Sprite[] skillTypes;
	/// <summary>
	/// Sprite lookups keyed by sprite name, filled from asset bundles in Start.
	/// </summary>
	private Dictionary <string, Sprite> charIcons;
	private Dictionary <string, Sprite> dialogIcons;
	private Dictionary <string, Sprite> skillIcons;
	private Dictionary <string, Sprite> itemIcons;
	public Dictionary <string, Sprite> buffIcons;
	public StageList usedStageList;
	/// <summary>
	/// Stays false until Start has finished, so Update does nothing on frames where lists and
	/// gauges are not yet built.
	/// </summary>
	private bool isGameReady;

	[Header ("Positioning")]
	public List <GameObject> heroSlot;
	public List <GameObject> EnemySlot;
	public GameObject atbEnemyTemplate;
	public GameObject atbHeroTemplate;
	public List <GameObject> heroAtbIcon;
	public List <GameObject> enemyAtbIcon;

	[Header ("Character")]
	public List <HeroControl> heroes;
	public List <HeroControl> enemies;
	public List <HeroControl> deadHeroes;
	public List <HeroControl> deadEnemies;

	[Header ("Turn")]
	public Text txtTime;
	public Text txtStage;
	public bool isAuto;
	public GameObject btnDoubleSpeed;
	public GameObject btnAuto;
	public bool isStarted;
	public bool isLastHero;
	public bool isAttacking;
	public bool isCounter;
	public bool canAttackAgain;
	/// <summary>
	/// Parallel to heroes and heroAtbIcon by index; a value of 1 or more means that hero may act.
	/// </summary>
	public List <float> heroATBs;
	public List <float> enemyATBs;
	private bool isDialog;

	[Header ("Effects")]
	public GameObject hitEffect;
	public GameObject targetMarker;
	public GameObject buffEffect;

	[Header ("UI")]
	public GameObject pnlSkill;
	public GameObject pnlSetting;
	[Header ("Awalan")]
	public GameObject pnlComic;
	public GameObject pnlDialog;
	public Image imgDialogRight;
	public Image imgDialogLeft;
	public Text txtDialogName;
	public Text txtDialog;

	[Header ("Victory")]
	public Sprite[] starSprites;
	public string[] starDescs;

	public GameObject pnlGameUI;
	public GameObject pnlVictory;
	public GameObject heroVictoryStages;
	public GameObject pnlOverview;
	public GameObject pnlOverviewStageName;
	public GameObject btnOverviewNextStage;
	public GameObject btnOverviewRetry;
	public GameObject btnOverviewExit;
	public GameObject btnOverviewMenu;
	public GameObject txtNoItem;
	public GameObject[] pnlTeamMembers;
	public GameObject[] pnlTeamExtras;
	public Text txtGundu;
	public Text txtGunduBonus;
	public GameObject pnlStar;
	public GameObject pnlLoot;
	public GameObject pnlDefeat;
	public GameObject pnlDungeonVictory;
	public Sprite heroCardFront;
	public Sprite heroCardBack;
	public Sprite[] heroStarTranscend;
	private int currPlanet;

	[Header ("VictoryPvp")]
	public PvpTable pvpTable;
	public GameObject pnlPvpVictory;
	public GameObject pnlPvpDefeat;

	[Header ("Preview")]
	public GameObject pnlPreview;
	public Text txtUsernameP;
	public Text txtPointP;
	public Text txtRankP;
	public Image imgRankP;
	public Text txtPlayerLvlp;
	public GameObject slot1p;
	public GameObject slot2p;
	public GameObject slot3p;
	public Text txtUsernameE;
	public Text txtPointE;
	public Text txtRankE;
	public Image imgRankE;
	public Text txtPlayerLvle;
	public GameObject slot1e;
	public GameObject slot2e;
	public GameObject slot3e;

	[Header ("Tutorial")]
	public GameObject pnlTutorial;
	public GameObject[] tutorials;
	private bool isAutoLocked;

	public float timeElapsed;
	private float timeElapsedSinceWave;
	public int heroCount;
	public int perfectQTACount;
	public int skillCount;
	public int damageTotal;
	public int criticalCount;
	public int doubleKillCount;
	public int tripleKillCount;
	public int oneHitKillCount;

	public int currTutorialSeq;
	public bool isTutorialPause;
	public GameObject currBG;

	private ButtonDelegate buttonDelegate;
	private bool tutorialSkill;

	[Header ("GameOVer Pause")]
	public GameObject pnlBGGameOver;
	public GameObject pnlPause;
	public GameObject pnlPause2;

	/// <summary>
	/// Set when EnemiesAllDead is scheduled so that Update schedules it once, and cleared at the
	/// end of that method.
	/// </summary>
	bool isHold;
	/// <summary>
	/// Time.time when the last wave change began; Update restarts the battle once movingTime + 1
	/// seconds have passed.
	/// </summary>
	private float startMoveStage;
	private float movingTime;
	private bool isDoubleSpeed;
	public HeroControl attacker;
	public GameObject enemyTarget;
	private int waveCount;
	private bool isDialogStart;
	private int dialogId;
	private bool isSkipComicStart;
	private bool isSkipComicEnd;
	private bool isSkipDialogStart;
	private bool isSkipDialogEnd;
	private bool isCallWin;
	private bool isCallLose;
	private bool isWin;
	private bool[] stars;
	private int point;
	private int pointGet;
	private int win;
	private int lose;
	public GameObject pnlPvpExtra;
	private string enemyName;
	private string enemyId;
	private int enemyPt;
	private int enemyLvl;
	private string enemyFormation;
	private float[] oldExps;
	private int heroslot;
	private int itemslot;
	private int staminabonus;
	private int kokobonus;
	private string lvUnlocks;
	private int extrakoko;
	private int extragundu;
	private int extraheroexp;
	private int hadiahAmt;
	private string hadiahFinal;
	private int gold;
	private int choco;
	private int expGain;
	private int playerExp;
	private List <StageContent.Loot> loot;
	private int star;
	private int currentOverview;
	private int currentPlayerLv;
	private int expGet;
	private bool isOVerview;
	private bool overviewInit;
	private bool isPlayerLvUp;
	private float sectDelay;
	private float overviewStart;
	private ServerConnection serconn;
	private int heroNum;
	private List <string> hadiah = new List<string> ();

	void Start()
	{
		// The second assignment is the one that takes effect, keeping the screen awake during
		// battle.
		Screen.sleepTimeout = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Resources.UnloadUnusedAssets ();
		Debug.Log ("id level" + lvlIdx);
		txtTime.text = "00:00";
		isGameReady = false;
		isDoubleSpeed = SaveData._current.isDoubleSpeed;
		isAuto =  SaveData._current.isAutoSkill;

		MenuControl.gamePlayed++;
		MenuControl.gamePlayedRate++;

		serconn = new ServerConnection (this);

		// Lists are refreshed before any lookup, since stageBgList.GetStageByCode and the later
		// setup calls read them.
		costumeList.RefreshList ();
		itemTemplate.RefreshList ();
		charList.RefreshList ();
		tutorialList.RefreshList ();
		dungeonList.RefreshList ();
		stageList.RefreshList ();
		skillList.RefreshList ();
		buffList.RefreshList ();
		stageBgList.RefreshList ();
		deadHeroes = new List<HeroControl> ();
		deadEnemies = new List<HeroControl> ();
		GameControl._current = this;
		currPlanet = planetIdx;
		if (!isTutorial) {
			currPlanet++;
		}

		string code = string.Empty;

		// Dungeon takes precedence over PvP, and PvP over the planet code.
		if (isDungeon) {
			code = "DG";
		} else if (isPvp) {
			code = "PVP";
		} else {
			code = "P" + currPlanet;
		}

		StageBG stageBG = stageBgList.GetStageByCode (code);
		// The background prefab comes from the "stagebg" bundle and is placed at the placeholder
		// with its local transform reset.
		currBG = Instantiate (BundlesReferences.LoadAssetOnBundle ("stagebg", stageBG.bgName)) as GameObject;
		currBG.transform.SetParent (bgPlaceHolder.transform);
		currBG.transform.localEulerAngles = Vector3.zero;
		currBG.transform.localScale = Vector3.one;
		currBG.transform.localPosition = Vector3.zero;
		currBG.SetActive (true);

		// Stage fog components are stored on a 0–255 scale and converted to Unity's 0–1 range, so
		// 255 maps to 1.
		RenderSettings.fogColor = new Color(stageBG.fogr / 255f, stageBG.fogg / 255f, stageBG.fogb / 255f);

		XmlSerializer sr = new XmlSerializer (typeof(DialogContainer));
		currLvl = lvlIdx;
		if (!isTutorial) {
			currLvl--;
		}

		string xml = string.Empty;
		// For example, lvlIdx 3 outside the tutorial gives currLvl 2 and the asset "stage3", while
		// tutorial lvlIdx 0 gives "stageT1".
		TextAsset xmlAsset = BundlesReferences.LoadAssetOnBundle ("xml", "stage" + (isTutorial ? "T" : string.Empty) + (currLvl + 1)) as TextAsset;if (xmlAsset != null) {
			xml = xmlAsset.ToString ();
		}

	// Dungeons never load dialogs, and a missing asset falls back to a freshly constructed
	// container.
	if (!isDungeon && xmlAsset != null) {
			byte[] byteArray = Encoding.UTF8.GetBytes (xml);
			MemoryStream stream2 = new MemoryStream (byteArray);
			dialogs = sr.Deserialize (stream2) as DialogContainer;
			stream2.Close (); 
		} else {
			dialogs = new DialogContainer ();
		}

		// Dictionary.Add throws if two sprites in one bundle share a name.
		Sprite[] activeBundle = BundlesReferences.LoadAllAssetOnBundle <Sprite> ("charactericon");
		charIcons = new Dictionary<string, Sprite> ();
		foreach (Sprite sp in activeBundle) {
			charIcons.Add (sp.name, sp);
		}

		activeBundle = BundlesReferences.LoadAllAssetOnBundle <Sprite> ("dialog");
		dialogIcons = new Dictionary<string, Sprite> ();
		foreach (Sprite sp in activeBundle) {
			dialogIcons.Add (sp.name, sp);
		}

		activeBundle = BundlesReferences.LoadAllAssetOnBundle<Sprite> ("skill");
		skillIcons = new Dictionary<string, Sprite> ();
		foreach (Sprite sp in activeBundle) {
			skillIcons.Add (sp.name, sp);
		}

		activeBundle = BundlesReferences.LoadAllAssetOnBundle<Sprite> ("buff");
		buffIcons = new Dictionary<string, Sprite> ();
		foreach (Sprite sp in activeBundle) {
			buffIcons.Add (sp.name, sp);
		}

		activeBundle = BundlesReferences.LoadAllAssetOnBundle<Sprite> ("item");
		itemIcons = new Dictionary<string, Sprite> ();
		foreach (Sprite sp in activeBundle) {
			itemIcons.Add (sp.name, sp);
		}
			
		currStage = 0;

		// Tutorial takes precedence over dungeon when both flags are set.
		if (isTutorial) {
			usedStageList = tutorialList;
		} else if (isDungeon) {
			usedStageList = dungeonList;
		} else {
			usedStageList = stageList;
		}

		heroData = new List<CharacterBattle> ();
		// The default team is replaced by team 3 in dungeons or team 4 in PvP, and negative
		// inventory ids mark empty slots that are skipped.
		List <int> temp = new List<int> (PlayerData.GetCurrent ().GetTeam ());
		
		if (isDungeon) {
			temp = new List<int> (PlayerData.GetCurrent ().GetTeam (3));
		}

		if (isPvp) {
			temp = new List<int> (PlayerData.GetCurrent ().GetTeam (4));
		}

		for (int i = 0; i < temp.Count; i++) {
			if (temp[i] >= 0) {
				CharacterBattle newChar = new CharacterBattle ();
				newChar.invenid = temp [i];
				CharacterStatus charStat = PlayerData.GetCurrent ().GetCharByInvenId (temp [i]);
				int costumeid = PlayerData.GetCurrent ().GetCharByInvenId(temp [i]).costumeid;
				int transcendId = PlayerData.GetCurrent ().GetCharByInvenId(temp [i]).transcendstat;
				newChar.code = charStat.charCode;
				int newLvl;
				float tmp;
				charStat.GetLevel (out newLvl, out tmp);
				newChar.lvl = newLvl;
				// The plus level counts fifths of the character's plus-exp cap: with integer
				// values, a cap of 500 gives steps of 100, so plusexp 250 yields 2.
				newChar.plus = charStat.plusexp / (ExpTable.GetPlusExp (charStat.charCode) / 5);
				newChar.eqs = new List <string> ();
				newChar.costumeid = costumeid;
				newChar.transcendId = transcendId;
				for (int j = 0; j < charStat.equip.Length; j++) {
					// Equipment slots holding a negative id, or an id with no matching inventory
					// item, are left out of eqs.
					if (charStat.equip [j] >= 0 && PlayerData.GetCurrent ().GetItemByInvenId (charStat.equip [j]) != null) {
						newChar.eqs.Add (PlayerData.GetCurrent ().GetItemByInvenId (charStat.equip [j]).itemCode);
					}
				}
				heroData.Add (newChar);
			}
		}

		PrepareHero ();
		heroCount = heroes.Count;
		// enemies must be assigned before PrepareAtb, which builds one gauge and icon per enemy.
		enemies = stages [currStage].enemies;
		PrepareAtb ();
		ApplySetting ();

		if (dialogs.sequence.Count > 0) {
			isDialog = true;
		}
		// Opening dialogs run only outside PvP and dungeons; otherwise the ready screen appears at
		// once.
		if (!isDialog || isPvp || isDungeon) {
			GameUIControl._current.ShowReady ();
		} else {
			StartDialog (true);
		}
		// For example, currLvl 2, currStage 0 and waveCount 3 produce the localized prefix
		// followed by "3 (1/3)".
		txtStage.text = WordingControl.GetLocalizedString("UI_INBATTLE_03") + " " + (currLvl + 1) + " (" + (currStage + 1) + "/" + waveCount + ")";
		if (isPvp) {
			SetAuto (true);
		}
		// PvP forces auto mode and locks it.
		isAutoLocked = isPvp;
		isGameReady = true;
		stars = new bool[3];
		Time.timeScale = isDoubleSpeed ? doubleSpeed : normSpeed;
		PrepareEnemySkill ();
	}

	#region SPEED METHOD

	/// <summary>
	/// Mirrors the double-speed toggle as 1 or 2; Update rewrites it every frame.
	/// </summary>
	public float timeMult = 1f;
	public bool isQtaOn = true;
	/// <summary>
	/// Scales both gauge growth and the battle timer; EnemiesAllDead sets it to 0 to freeze the
	/// battle while the defeat panel is shown.
	/// </summary>
	public float speedMultiplier = 2f;

	public float normSpeed = 1f;
	public float doubleSpeed = 2f;

	/// <summary>
	/// Forces normal speed regardless of the toggle; ResumeTime restores whichever speed
	/// isDoubleSpeed selects.
	/// </summary>
	public void NormalizeTime() 
	{
		Time.timeScale = normSpeed;
	}

	public void ResumeTime() 
	{
		if (isDoubleSpeed) 
		{
			Time.timeScale = doubleSpeed;
		} 
		else if (!isDoubleSpeed)
		{
			Time.timeScale = normSpeed;
		}
	}

	/// <summary>
	/// Invoked by Update one second after the enemy list empties. Clearing the last wave wins the
	/// battle, and in a dungeon clearing any wave does. A following wave with no enemies also wins,
	/// unless the defeat panel is showing, in which case speedMultiplier is set to 0.
	/// </summary>
	public void EnemiesAllDead()
	{
		deadEnemies.Clear ();
		RemoveAllHeroBuff ();
		isStarted = false;
		if ((currStage + 1) >= waveCount || isDungeon) {
			CallGameWin ();
			SaveData._current.isFirstTutorialDone = true;
			SaveLoad.Save ();
		} else if (currStage + 1 >= waveCount || stages [currStage + 1].enemies.Count == 0) {
			if (!pnlDefeat.activeSelf) {
				CallGameWin ();
			} else {
				speedMultiplier = 0f;
			}
		} else {
			if (!pnlDefeat.activeSelf) {
				// Advancing sets isStarted false above and records this moment; Update turns
				// isStarted back on after the travel time plus one second.
				startMoveStage = Time.time;
				currStage += 1;
				enemies = stages [currStage].enemies;
				PrepareAtb ();
				PrepareEnemySkill ();

				PrepareHeroPassiveSkill ();
				PrepareHeroItemSkill ();

				// Travel time is the horizontal distance between wave objects divided by 10. For
				// example, objects at x = 0 and x = 30 give 3 seconds, so combat resumes after
				// about 4 seconds.
				movingTime = stages [currStage].obj.transform.position.x - stages [currStage - 1].obj.transform.position.x;
				movingTime /= 10f;//speed 10

				movingTime = Mathf.Abs (movingTime);
				CameraRotateControl._current.GoToStage (stages [currStage].obj, movingTime);

				foreach (HeroControl hero in heroes) {
					hero.GoToStage (stages [currStage].obj, movingTime);
				}

				timeElapsedSinceWave = 0f;

				txtStage.text = "Stage " + (currLvl + 1) + " (" + (currStage + 1) + "/" + waveCount + ")";
			}else{
				speedMultiplier = 0f;
			}
		}
		// Cleared on every path so that a later empty enemy list can schedule this method again.
		isHold = false;
	}


	public void SetQtaOn ()
	{
		isQtaOn = !isQtaOn;
	}

	#endregion

	public void SetDoubleSpeed()
	{
		// Speed cannot be toggled on the first tutorial level; otherwise the new choice is applied
		// and saved immediately.
		if (isTutorial && currLvl == 0) {
			return;
		}
		isDoubleSpeed = !isDoubleSpeed;
		if (isDoubleSpeed) 
		{
			Time.timeScale = doubleSpeed;
		} 
		else if (!isDoubleSpeed)
		{
			Time.timeScale = normSpeed;
		}
		SaveData._current.isDoubleSpeed = isDoubleSpeed;
		SaveLoad.Save ();
	}

	public Stage GetCurrentStage()
	{
		return stages [currStage];
	}


	void PrepareAtb ()
	{
		// Walks the children backwards and keeps the first two children of the icon container,
		// removing the previous wave's icons.
		for (int i = atbEnemyTemplate.transform.parent.childCount - 1; i > 1; i--) {
			Destroy (atbEnemyTemplate.transform.parent.GetChild (i).gameObject);
		}

		stages[currStage].obj.SetActive (true);

		heroATBs = new List<float> ();
		heroAtbIcon = new List<GameObject> ();
		for (int i = 0; i < heroes.Count; i++) {
			// Random.Range with integer bounds returns 0–99, so starting gauges fall between 0 and
			// 99 × 58 / 9000 ≈ 0.638.
			float x = UnityEngine.Random.Range (0, 100) * 58 / 9000f;
			// On the first tutorial level the first hero starts at 0.5 and the second at 0.4.
			// Enemies start at 0.1, 0.2 and so on, so the attack order is scripted.
			if (isTutorial && currLvl == 0) {
				if (i == 0) {
					x = 0.5f;
				}
				if (i == 1) {
					x = 0.4f;
				}
			}
			heroATBs.Add (x);
			heroes [i].PrepareEffects (hitEffect);
			GameObject go = Instantiate (atbHeroTemplate) as GameObject;
			go.transform.SetParent (atbEnemyTemplate.transform.parent);
			go.transform.localScale = Vector3.one;
			go.GetComponent <RectTransform> ().anchoredPosition3D = Vector3.zero;
			go.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = heroes [i].atbIconSprite; 
			heroAtbIcon.Add (go);
			// Icons are placed proportionally to the gauge, here with an 880-unit track.
			heroAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (heroATBs [i] * 880, 0);
		}

		enemyATBs = new List<float> ();
		enemyAtbIcon = new List<GameObject> ();
		for (int i = 0; i < enemies.Count; i++) {
			float x = UnityEngine.Random.Range (0, 100) * 58 / 9000f;
			if (isTutorial && currLvl == 0) {
				x = 0.1f * (i + 1);
			}
			enemyATBs.Add (x);
			enemies [i].PrepareEffects (hitEffect);
			GameObject go  = Instantiate (atbEnemyTemplate) as GameObject;
			go.transform.SetParent (atbEnemyTemplate.transform.parent);
			go.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
			go.GetComponent <RectTransform> ().anchoredPosition3D = Vector3.zero;
			go.transform.GetChild (0).GetChild (0).GetComponent <Image> ().sprite = enemies [i].atbIconSprite; 
			enemyAtbIcon.Add (go);
			enemyAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (enemyATBs [i] * 880, 0);
		}
	}

	public bool isAnybodyAttacking()
	{
		// Returns true if any hero or enemy has an attack in progress; the gauge loop and the
		// wave-clear check both wait for it to be false.
		bool a = false;
		foreach (HeroControl hero in heroes)
			if (hero.isAttacking)
				a = true;
		foreach (HeroControl enemy in enemies)
			if (enemy.isAttacking)
				a = true;

		return a;
	}

	/// <summary>
	/// Records who is acting; isLastHero decides which side Update checks first for the next
	/// attack.
	/// </summary>
	public void DoAttack (HeroControl hero, bool isHero)
	{
		attacker = hero;
		isLastHero = isHero;
		isAttacking = true;
	}

	void Update ()
	{
		// Forces a garbage collection every targetFrameRate × 5 frames, which is every 300 frames
		// at 60 fps.
		if (Time.frameCount % (Application.targetFrameRate * 5) == 0) {
			System.GC.Collect ();
		}
		if (!isGameReady) {
			return;
		}
		if (Input.GetKeyUp (KeyCode.Escape))
		{
			// A zero time scale means the game is paused, so Escape closes the settings panel
			// first, then unpauses.
			if (Time.timeScale == 0f) {
				if (pnlSetting.activeSelf) {
					pnlSetting.SetActive (false);
				} else {
					Pause (false);
				}
			} else {
				// Escape pauses only when no result panel or the overview's child 11 is open, and
				// not on the first tutorial level while the tutorial runs. Otherwise it closes or
				// leaves the topmost panel in the order listed. Child 11 is found by index, so
				// reordering the overview's children changes which panel this checks.
				if ((!isTutorial || currLvl != 0 || !isTutorialOn) && !pnlPvpDefeat.activeInHierarchy && !pnlPvpVictory.activeInHierarchy && !pnlDungeonVictory.activeInHierarchy && !pnlDefeat.activeInHierarchy && !pnlOverview.activeSelf && !(pnlOverview.transform.GetChild (11).gameObject.activeSelf)) {
					Pause (true);
				} else if (pnlError.activeSelf) {
					pnlError.SetActive (false);
				} else if(pnlPvpExtra.activeSelf){
					pnlPvpExtra.SetActive(false);
				} else if (pnlOverview.transform.GetChild (11).gameObject.activeSelf) {
					pnlOverview.transform.GetChild (11).gameObject.SetActive (false);
				} else if ((!isTutorial || currLvl != 0 || !isTutorialOn) && (pnlDefeat.activeSelf || pnlOverview.activeSelf)) {
					QuitToStage ();
				} else if (pnlPvpDefeat.activeSelf || pnlPvpVictory.activeSelf) {
					GoToPvp ();
				} else if (pnlDungeonVictory.activeSelf) {
					GoToDungeon ();
				}
			}
		}

		if (heroes.Count == 0) {
			isStarted = false;
			CallGameLose ();
		} else if (enemies.Count == 0) {
			// Waits until no attack is in progress, no tutorial popup is open and nothing is
			// already scheduled, then schedules the wave check once.
			if (!isAnybodyAttacking () && !isTutorialPause && !isHold) {
				isHold = true;
				Invoke ("EnemiesAllDead", 1f);
			}
		} else if (startMoveStage > 0f) {
			if (Time.time - startMoveStage > movingTime + 1) {
				isStarted = true;
			}
		}

		if (isTutorial && currLvl == 0 && isTutorialOn) {
			// The skill panel stays hidden until tutorial step 2 or wave 2; after that,
			// tutorialSkill keeps it shown.
			if (!tutorialSkill && currTutorialSeq != 2 && currStage != 2) {
				pnlSkill.SetActive (false);
			} else {
				tutorialSkill = true;
				pnlSkill.SetActive (true);
			}
			// Each popup sets isTutorialPause, which stops the gauges and timer until something
			// else clears it. Popups appear at step 0 after 1 s of battle, at step 1 after 1 s of
			// wave 1, and at step 2 after 2 s of wave 2.
			if (currTutorialSeq == 0 && timeElapsed > 1f && isTutorialOn) {
				pnlTutorial.SetActive (true);
				tutorials [0].SetActive (true);
				isTutorialPause = true;
			}
			if (currTutorialSeq == 1 && currStage == 1 && timeElapsedSinceWave > 1f && isTutorialOn) {
				pnlTutorial.SetActive (true);
				tutorials [1].SetActive (true);
				isTutorialPause = true;
			}
			if (currTutorialSeq == 2 && currStage == 2 && timeElapsedSinceWave > 2f && isTutorialOn) {
				pnlTutorial.SetActive (true);
				tutorials [2].SetActive (true);
				isTutorialPause = true;
			}
		}

		if (enemyTarget != null) 
		{
			// The marker follows the chosen target only while that target is still in the enemies
			// list; a removed target is dropped.
			if (!enemies.Contains (enemyTarget.GetComponent <HeroControl> ())) 
			{
				enemyTarget = null;
				targetMarker.SetActive (false);
			}
			else 
			{
				targetMarker.transform.position = enemyTarget.transform.position;
				targetMarker.SetActive (true);
			}
		} 
		else 
		{
			targetMarker.SetActive (false);
		}

		if (isAuto) 
		{
			btnAuto.GetComponent <Image> ().color = new Color (0f, (160f / 255f), (255f / 255f), 1f);
			btnAuto.transform.GetChild (0).GetComponent <Text> ().color = Color.white;
		} 
		else 
		{
			btnAuto.GetComponent <Image> ().color = new Color (0f, 255f / 255f, 255f / 255f, 1f);
			btnAuto.transform.GetChild (0).GetComponent <Text> ().color = Color.black;
		}

		if (isDoubleSpeed) 
		{
			btnDoubleSpeed.GetComponent <Image> ().color = new Color (0f, (169f / 255f), (255f / 255f), 1f);
			btnDoubleSpeed.transform.GetChild (0).GetComponent <Text> ().color = Color.white;
			timeMult = 2f;
		} 
		else 
		{
			btnDoubleSpeed.GetComponent <Image> ().color = new Color (0f, 255f / 255f, 255f / 255f, 1f);
			btnDoubleSpeed.transform.GetChild (0).GetComponent <Text> ().color = Color.black;
			timeMult = 1f;
		}

		if (isStarted) {
			if (!isAnybodyAttacking () && !isHold && !isTutorialPause) {
				// deltaTime already includes timeScale, so double speed and speedMultiplier
				// compound. With aspd 100, speedMultiplier 1 and 0.016 s frames, a gauge gains
				// 0.016 per frame and fills from 0 in about 63 frames.
				timeElapsed += Time.deltaTime * speedMultiplier;
				timeElapsedSinceWave += Time.deltaTime * speedMultiplier;
				// Shows whole minutes and seconds, so 75 seconds reads "01:15".
				txtTime.text = string.Format ("{0:0,0}:{1:0,0}", Mathf.FloorToInt (timeElapsed) / 60, Mathf.FloorToInt (timeElapsed) % 60);
				for (int i = 0; i < enemies.Count; i++) {
					if (!enemies [i].isStun) {
						enemyATBs [i] += Time.deltaTime * (enemies [i].aspd / 100f) * speedMultiplier;
					}
				}

				for (int i = 0; i < heroes.Count; i++) {
					if (!heroes [i].isStun) {
						heroATBs [i] += Time.deltaTime * (heroes [i].aspd / 100f) * speedMultiplier;
					}
				}

				for (int i = 0; i < heroATBs.Count; i++) {
					heroAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (heroATBs [i] * 820, 0);
				}

				for (int i = 0; i < enemyATBs.Count; i++) {
					enemyAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (enemyATBs [i] * 820, 0);
				}

				// Only one unit starts an attack per frame because each find returns at once. The
				// side that did not act last is checked first so the sides alternate when both are
				// ready, and within a side the lowest index wins. The gauge resets to 0, dropping
				// any overshoot.
				if (isLastHero) {
					for (int i = 0; i < enemies.Count; i++) {
						if (enemyATBs [i] >= 1 && !enemies [i].isDead) {
							enemyAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (820, 0);
							DoAttack (enemies [i], false);
							enemyATBs [i] = 0f;
							enemies [i].Attack ();
							return;
						}
					}

					for (int i = 0; i < heroes.Count; i++) {
						if (heroATBs [i] >= 1 && !heroes [i].isDead) {
							heroAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (820, 0);
							DoAttack (heroes [i], true);
							heroATBs [i] = 0f;
							heroes [i].Attack ();
							return;
						}
					}
				} else {
					for (int i = 0; i < heroes.Count; i++) {
						if (heroATBs [i] >= 1 && !heroes [i].isDead) {
							heroAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (820, 0);
							DoAttack (heroes [i], true);
							heroATBs [i] = 0f;
							heroes [i].Attack ();
							return;
						}
					}

					for (int i = 0; i < enemies.Count; i++) {
						if (enemyATBs [i] >= 1 && !enemies [i].isDead) {
							enemyAtbIcon [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (820, 0);
							DoAttack (enemies [i], false);
							enemyATBs [i] = 0f;
							enemies [i].Attack ();
							return;
						}
					}
				}
			}
		}
	}



}
