/*
 * Runs a PvP menu screen that hides itself when enabled, asks the server for the leaderboard and
 * then for the player's PvP stats, and shows itself again only after both replies arrive.
 * Leaderboard rows are drawn by a small pool of reused card objects that are moved and refilled as
 * the list scrolls. The player's team is read from PlayerData team 4 and drawn into three card
 * slots. Asking for an opponent returns a compact formation string, which the preview screen
 * parses and which is handed to GameControl before the battle scene loads. Update handles the back
 * key, working down the open popups, and counts down to the next reset.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using S = Spine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class PvPUIControl : MonoBehaviour 
{
	/// <summary>
	/// Set in OnEnable so other code can reach the active instance.
	/// </summary>
	public static PvPUIControl _current;

	public Text txtUsername, txtPlayerLvl, txtPoint, txtRank;
	public Image imgRank;
	public Text txtNextReset;
	public Text txtNextResetBack;
	public Image imgNextReset;
	public GameObject slot1,slot2,slot3;
	public Text txtPower;
	public GameObject btnClaim;
	public GameObject pnlLeaderBoard;
	public GameObject pnlReward, pnlPvpShop;
	public GameObject pnlRule;
	public PvpTable pvpTable;
	public Image rewardNotif;
	public List<Rank> leaderBoard;
	public Sprite imgCoco;

	[Header("Preview")]
	public GameObject pnlPreview;
	public Text txtUsernameP, txtPointP, txtRankP;
	public Image imgRankP;
	public Text txtPlayerLvlp;
	public GameObject slot1p,slot2p,slot3p;
	public Text txtUsernameE, txtPointE, txtRankE;
	public Image imgRankE;
	public Text txtPlayerLvle;
	public GameObject imgVs;
	public GameObject slot1e,slot2e,slot3e;

	public GameObject pnlHeroList;
	public GameObject vfxFire;
	public GameObject pnlExtraEntrance;

	/// <summary>
	/// Team index passed to every PlayerData team lookup in this class; nothing here changes it.
	/// </summary>
	private int currTeam=4;
	private bool isError = false;
	/// <summary>
	/// Set true by RefreshStat just before it reactivates the object, so the OnEnable that
	/// reactivation triggers skips a second fetch. OnEnable then clears it, so the next real enable
	/// fetches fresh data.
	/// </summary>
	private bool getStatDone = false;
	/// <summary>
	/// Count of pooled leaderboard cards after the template child 0; stays 0, and RefreshPool draws
	/// nothing, until PopulatePool runs.
	/// </summary>
	private int childNeeded;
	private int currentCardIndex;
	/// <summary>
	/// True when at least one of the three team slots holds a hero; GetEnemy and ExtraEntry refuse
	/// to send a request otherwise.
	/// </summary>
	private bool isTeamOk;
	private int currWin, currLose, currPoint;
	private bool isRewardClaimed;
	/// <summary>
	/// Seconds left until the reset, taken from the getrank reply and reduced every frame in
	/// Update.
	/// </summary>
	private float nextReset;

	private void Start()
	{
		
	}

	private void Update()
	{
		// Each Escape press closes one layer, tried in priority order. While the preview or the
		// hero list is open the key does nothing.
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(pnlPreview.activeSelf){
				return;
			}
			if (pnlHeroList.activeSelf)
			{
				return;
			}
			if(MenuControl._current.pnlError.activeSelf){
				MenuControl._current.DismissError();
			}
			else if(pnlExtraEntrance.activeSelf){
				pnlExtraEntrance.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
			}
			else if(pnlPvpShop.activeSelf ){
				// While the PvP shop is open, MenuControl's shop, peek and error popups close
				// first; only then does the PvP shop itself close.
				if(MenuControl._current.pnlShop.activeSelf){
					MenuControl._current.pnlShop.SetActive(false);
					return;
				}
				if(MenuControl._current.pnlPeek.activeSelf){
					MenuControl._current.pnlPeek.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
					return;
				}
				if(MenuControl._current.pnlError.activeSelf){
					MenuControl._current.DismissError();
					return;
				}
				pnlPvpShop.SetActive(false);
				return;
			}
			else if(pnlRule.activeSelf){
				pnlRule.SetActive(false);
			}
			else if(!MenuControl._current.pnlShop.activeSelf){
				if(pnlReward.activeSelf){
					pnlReward.SetActive(false);
				}
				else{
					MenuControl._current.OpenCockpit(true);
				}
			}
		}

		// The countdown keeps running even when the object is hidden through Hide, and it can drop
		// below zero, which shows "----".
		nextReset -= Time.deltaTime;
		StringBuilder sb = new StringBuilder ();
		// Shows only the two largest units, rounding the smaller one up. For example, 90061
		// seconds gives day 1 and a remainder of 3661, and ceil(1.017) is 2, so "1D 2H".
		if (nextReset > 86400) {
			int day = Mathf.FloorToInt (nextReset / 86400);
			int hour = Mathf.CeilToInt ((nextReset % 86400) / 3600);
			sb.Append (day).Append ("D ").Append(hour).Append("H");
		} else if (nextReset > 3600) {
			int hour = Mathf.FloorToInt (nextReset / 3600);
			int min = Mathf.CeilToInt ((nextReset % 3600) / 60);
			sb.Append (hour).Append ("H ").Append(min).Append("M");
		} else if (nextReset > 0) {
			// For example, 125.3 seconds gives min 2 and sec ceil(5.3) = 6, so "2M 6S".
			int min = Mathf.FloorToInt (nextReset / 60);
			int sec = Mathf.CeilToInt (nextReset %60);
			sb.Append (min).Append ("M ").Append(sec).Append("S");
		} else {
			sb.Append ("----");
		}
		txtNextResetBack.text = txtNextReset.text = sb.ToString ();
		// Fill is the share of a 7-day week (604800 s) still left; 302400 s gives 0.5.
		imgNextReset.fillAmount = nextReset / (7 * 24 * 60 * 60);
	}

	/// <summary>
	/// Runs both on a real open and when RefreshStat's delayed call reactivates the object;
	/// getStatDone tells the two apart.
	/// </summary>
	private void OnEnable()
	{
		_current = this;
		if(!getStatDone){
			// Deactivating at once keeps the screen unseen until data loads; this starts the chain
			// GetLeaderBoard, then GetStat, then RefreshStat.
			gameObject.SetActive(false);
			GetLeaderBoard();
		}else{
			getStatDone = false;
		}
	}

	/// <summary>
	/// Makes sure the leaderboard panel holds the template child 0 plus 7 clones of it. With only
	/// the template present (1 child), the loop creates 7 clones, which become children 1 to 7;
	/// when enough children already exist, nothing is created.
	/// </summary>
	public void PopulatePool(){
		childNeeded = 7;
		if(pnlLeaderBoard.transform.childCount < childNeeded + 1){
			GameObject refChild = pnlLeaderBoard.transform.GetChild(0).gameObject;
			int startingIdx = pnlLeaderBoard.transform.childCount;
			for(int i = startingIdx; i < childNeeded + 1; i++)
			{
				GameObject newChild = (GameObject)Instantiate(refChild);
				newChild.transform.SetParent(refChild.transform.parent);
			}
		}
	}

	/// <summary>
	/// Height is 20 padding plus 150 per row, matching the positions RefreshCard uses, so 10
	/// entries give 1520.
	/// </summary>
	public void RefreshLeader()
	{
		RefreshPool();

		pnlLeaderBoard.GetComponent<RectTransform>().sizeDelta = new Vector2(840,20 + leaderBoard.Count * 150);
	}

	/// <summary>
	/// Maps each pooled card, child i + 1, to a leaderboard row near the scroll index. Rows outside
	/// the list hide their card.
	/// </summary>
	private void RefreshPool()
	{
		for(int i = 0; i < childNeeded; i++){
			GameObject currChild = pnlLeaderBoard.transform.GetChild(i + 1).gameObject;
			currChild.SetActive(true);
			// For example, index 5 gives rows 2 to 8, index 1 gives rows 0 to 6, and index 0 gives
			// rows -1 to 5, so the first card is hidden.
			currentCardIndex = index - 2 + i;
			if(index < 2) currentCardIndex = index - 1 + i;
			if(index < 0) currentCardIndex = i;
			if(index > 2) currentCardIndex = index - 3 + i;
			if(currentCardIndex < leaderBoard.Count && currentCardIndex > -1)
			{
				RefreshCard(currChild,currentCardIndex);
			}
			else
			{
				currChild.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Draws the three team slots and sets isTeamOk. Inside a slot, child 0 holds the content: 0
	/// frame (with 0 rarity background and 1 portrait), 1 stars, 2 type icon, 3 name, 4 title, 5
	/// level, 6 plus value, 7 leader mark.
	/// </summary>
	public void RefreshTeam()
	{
		isTeamOk = false;
		for(int i = 0; i < 3; i++){
			GameObject currSlot = null;
			if(i == 0) currSlot = slot1;
			if(i == 1) currSlot = slot2;
			if(i == 2) currSlot = slot3;
			if(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i) >= 0){
				isTeamOk = true;	

				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
				currSlot.transform.GetChild(0).gameObject.SetActive(true);
				CharacterData d = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).charCode);
				int costId = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).costumeid;
				// Shows up to three stars, as many as d.star. Stars whose position is below
				// transcendstat use heroStarTranscend[1], the rest use [0]; with star 3 and
				// transcendstat 1, the first star uses [1] and the other two use [0].
				for(int j = 0; j < 3; j++){
					if(j < d.star)
					{
						if(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).transcendstat > j)
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
						}	
						else
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
						}
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
					}
					else{
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
					}
				}
				// Portrait lookup order: the costume key "icon_costumeId" when the costume is
				// non-zero and present, then the base icon, then the "00" entry.
				if(MenuControl._current.charIcon.ContainsKey(d.icon))	
				{
					if(costId != 0 && MenuControl._current.charIcon.ContainsKey(d.icon + "_" + costId.ToString()))
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon + "_" + costId.ToString()];
					}
					else
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon];
					}
				}
				else
				{
					currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
				}
				currSlot.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)d.rarity];

				currSlot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)d.tipe];
				currSlot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = d.nama;
				currSlot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(d.title);

				int exps = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).plusexp;
				// The plus value counts steps of one fifth of ExpTable.GetPlusExp, using integer
				// division. If that returns 500, a step is 100, and plusexp 250 shows "+2".
				int unit = exps / (ExpTable.GetPlusExp(d.rarity,d.star) / 5);

				int lvl = 0;
				float fill = 0f;
				PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i), out lvl, out fill);
				currSlot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvl;
				currSlot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = unit > 0?"+" + unit : string.Empty;

				// The leader mark is shown only on this screen; the preview always hides it.
				currSlot.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetTeamMember(currTeam,i).isLeader);
			}
			else{
				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;
				currSlot.transform.GetChild(0).gameObject.SetActive(false);
			}
			

			currSlot.GetComponent<ImageAnimation>().StartAnimation(false);
		}
	}

	/// <summary>
	/// Power is STR + DEF + HP/10 at the given level, each stat being base plus growth times level,
	/// plus the level of each skill the character defines, rounded up. For example, STRB 10 and
	/// STRG01 2 at level 5 give 20; add DEF 15 and HP 300/10 = 30, then two skills at level 1, for
	/// 67. idx indexes characterInventory directly.
	/// </summary>
	public int GetCharPower(int idx, int level)
	{
		float result = 0;
		CharacterData ch = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().characterInventory[idx].charCode);
		float str = ch.STRB + ch.STRG01 * level;
		float hp = ch.HPB + ch.HPG01 * level;
		float def = ch.DEFB + ch.DEFG01 * level;
		float spd = ch.SPDB + ch.SPDG01 * level;
		result += str;
		result += def;
		result += hp / 10;
		if(ch.skill1 != string.Empty) result += PlayerData.GetCurrent().characterInventory[idx].skillLevel[0];
		if(ch.skill2 != string.Empty) result += PlayerData.GetCurrent().characterInventory[idx].skillLevel[1];
		if(ch.skillPasif != string.Empty) result += PlayerData.GetCurrent().characterInventory[idx].skillLevel[2];
		if(ch.skillLeader != string.Empty) result += PlayerData.GetCurrent().characterInventory[idx].skillLevel[3];

		return Mathf.CeilToInt(result);
	}

	/// <summary>
	/// Second request in the load chain. The loading overlay shown here is dismissed by
	/// RefreshStat's delayed call.
	/// </summary>
	public void GetStat()
	{
		MenuControl._current.ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid",PlayerData.GetCurrent().userid);
		form.AddField("devicetype",PlayerData.GetDevice());
		form.AddField("secret",PlayerData.GetCurrent().secret);

		MenuControl._current.SetErrorCallback(GetStat);
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/getpvpstat.php",form, RefreshStat,MenuControl._current.ShowError);
	}

	/// <summary>
	/// A reply counts as success only when result is 1 and ServerStatus, given the reply's appver,
	/// also returns 1.
	/// </summary>
	private void RefreshStat(string result)
	{
		pnlHeroList.SetActive(false);
		isRewardClaimed = false;
		Debug.Log(result);
		JSONNode rt = JSON.Parse(result);
		int serverResult = PlayerData.GetCurrent().ServerStatus(rt["appver"].ToString());
		if(rt["result"].AsInt == 1 && serverResult == 1){
			currWin = rt["data"]["pvpstat"]["currentwin"].AsInt;
			currLose = rt["data"]["pvpstat"]["currentlose"].AsInt;
			currPoint = rt["data"]["pvpstat"]["points"].AsInt;
			isRewardClaimed = rt["data"]["pvpstat"]["rewardsclaimed"].AsInt > 0;

			PvpTable.Tier tier = pvpTable.GetTier(currPoint);
			// A player whose points equal the top row's points gets the last tier, the same rule
			// RefreshCard uses for row 0. This reads leaderBoard, which GetRankSuccess fills
			// before it calls GetStat.
			if (currPoint == leaderBoard[0].point)
			{
				tier = pvpTable.tiers[pvpTable.tiers.Length - 1];
				Debug.Log(pvpTable.tiers.Length - 1 + " " + tier.nama);
			}
			txtPoint.text = currPoint + " points";
			imgRank.sprite = tier.badge;
			txtRank.text = tier.nama;

			txtUsername.text = PlayerData._current.username;
			int dum1 = 0; float dum2 = 0f;
			ExpTable.GetPlayerLevel((int)PlayerData._current.playerExp,ref dum1,ref dum2);
			txtPlayerLvl.text = "Level " + dum1;
			// Posts the points to the platform's social leaderboard; the callback ignores whether
			// it succeeded.
			Social.ReportScore(currPoint, 
			                   "LEADERBOARD_ID_PLACEHOLDER",
			                   (bool success) => {
				return;
			});

			rewardNotif.gameObject.SetActive(!isRewardClaimed);

			RefreshTeam();

			// Must be set before the delayed SetActive(true), because that call runs OnEnable,
			// which checks this flag.
			getStatDone = true;

			// After one second the loading overlay closes and the screen appears; tutorial 1 is
			// shown when sequence 1 is at step 6.
			LeanTween.delayedCall(1, ()=>{
				MenuControl._current.DismissLoading();
				gameObject.SetActive(true);

				if(MenuControl._current.currTutorialSeq == 1 && PlayerData._current.currTutorialIdx == 6){
					MenuControl._current.ShowTutorial(1);
				}
			});

			
		}else{
			// A server status other than 1 takes priority: 131 shows PlayerData's customMessage,
			// any other status passes its code. Otherwise error code 911 passes its code, and
			// anything else shows the raw reply.
			if(serverResult != 1){
				if(serverResult == 131){
					MenuControl._current.ShowError(null,PlayerData.GetCurrent().customMessage,serverResult);
				}
				else{
					MenuControl._current.ShowError(null,string.Empty,serverResult);
				}
				return;
			}
			if(rt["errorcode"].AsInt == 911){
				MenuControl._current.ShowError(null,string.Empty,rt["errorcode"].AsInt);
			}else{
				MenuControl._current.ShowError(null,result,0);
			}
		}
	}

	/// <summary>
	/// First request of the chain and the only one that sends just the userid.
	/// </summary>
	public void GetLeaderBoard()
	{
		MenuControl._current.ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid",PlayerData.GetCurrent().userid);

		MenuControl._current.SetErrorCallback(GetLeaderBoard);
		MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/getrank.php",form,GetRankSuccess,MenuControl._current.ShowError);
	}

	/// <summary>
	/// Rebuilds leaderBoard from scratch in the server's order; the code treats row 0 as the top
	/// player.
	/// </summary>
	private void GetRankSuccess(string result)
	{
		Debug.Log(result);
		JSONNode rt = JSON.Parse(result);
		if(rt["result"].AsInt == 1)
		{
			JSONArray data = rt["data"].AsArray;
			leaderBoard = new List<Rank>();
			for(int i = 0; i < data.Count; i++){
				JSONNode curr = data[i];
				leaderBoard.Add(new Rank(curr["userid"].Value,curr["username"].Value, curr["playerexp"].AsInt, curr["points"].AsInt, curr["leaderid"].Value,curr["costumeid"].AsInt));
			}

			nextReset = rt["nextreset"].AsFloat;

			// Notification 8 is sent, then cancelled, then sent again after 0.5 s, set to fire a
			// day before the reset; nextReset 200000 gives 113600.
			LocalNotification.SendNotification(8,20,"Boboiboy Galactic Heroes",WordingControl.GetLocalizedString("PUSHNOTIF_08"),new Color32(255,68,68,255),true,true,true,string.Empty,LocalNotification.NotificationExecuteMode.Inexact);
			LocalNotification.CancelNotification(8);
			LeanTween.delayedCall(.5f,()=>LocalNotification.SendNotification(8,(long)nextReset - (24 * 60 * 60),"Boboiboy Galactic Heroes",WordingControl.GetLocalizedString("PUSHNOTIF_08"),new Color32(255,68,68,255),true,true,true,string.Empty,LocalNotification.NotificationExecuteMode.Inexact));

			// Order matters: the list must be filled before GetStat, whose reply reads
			// leaderBoard[0].
			RefreshLeader();

			GetStat();
		}else{
			if(rt["errorcode"].AsInt == 911){
				MenuControl._current.ShowError(null,string.Empty,rt["errorcode"].AsInt);
			}else{
				MenuControl._current.ShowError(null,result,0);
			}
		}
	}

	/// <summary>
	/// Same request as GetEnemy but with paidentry 1; reached from the extra-entry panel that
	/// GetEnemySuccess opens on error 141, which this closes first.
	/// </summary>
	public void ExtraEntry()
	{
		pnlExtraEntrance.SetActive(false);
		if(isTeamOk){
			MenuControl._current.ShowLoading();

			WWWForm form = new WWWForm();
			form.AddField("userid",PlayerData.GetCurrent().userid);
			form.AddField("secret",PlayerData.GetCurrent().secret);
			form.AddField("paidentry",1);

			MenuControl._current.SetErrorCallback(ExtraEntry);
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/getopponent.php",form,GetEnemySuccess,MenuControl._current.ShowError);
		}
		else{
			MenuControl._current.ShowError(null,WordingControl.GetLocalizedString("SUBUI_COMPOSECONFIRM_01"),0);
		}
	}

	/// <summary>
	/// Opponent request with paidentry 0; on success GetEnemySuccess opens the preview.
	/// </summary>
	public void GetEnemy()
	{
		if(isTeamOk){
			MenuControl._current.ShowLoading();

			WWWForm form = new WWWForm();
			form.AddField("userid",PlayerData.GetCurrent().userid);
			form.AddField("secret",PlayerData.GetCurrent().secret);
			form.AddField("paidentry",0);

			MenuControl._current.SetErrorCallback(GetEnemy);
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/pvp/getopponent.php",form,GetEnemySuccess,MenuControl._current.ShowError);
		}
		else{
			MenuControl._current.ShowError(null,WordingControl.GetLocalizedString("SUBUI_COMPOSECONFIRM_01"),0);
		}
	}

	/// <summary>
	/// Filled by GetEnemySuccess, then read by OpenPreviewPvp for display and by GoToBattle for the
	/// battle scene.
	/// </summary>
	private string enemyName, enemyId;
	private int enemyPt;
	private int enemyLvl;
	private string enemyFormation;
	/// <summary>
	/// Builds enemyFormation as "code.level.plus.costume.transcend;" for each hero. A hero "H01" at
	/// level 12 with heroplusexp 300, a divider of 100, costume 2 and transcend 1 adds
	/// "H01.12.3.2.1;". Here plus is heroplusexp divided by the whole GetPlusExp(code).
	/// </summary>
	public void GetEnemySuccess(string result)
	{
		MenuControl._current.DismissLoading();
		Debug.Log(result);
		JSONNode rt = JSON.Parse(result);
		if(rt["result"].AsInt == 1)
		{
			enemyName = rt["data"]["username"].Value;
			enemyPt = rt["data"]["points"].AsInt;
			enemyFormation = string.Empty;
			enemyId = rt["data"]["userid"].Value;
			int lvl = 0; float dum = 0f;
			ExpTable.GetPlayerLevel(rt["data"]["playerexp"].AsInt,ref lvl, ref dum);
			enemyLvl = lvl;
			for(int i = 0; i < rt["data"]["heroes"].AsArray.Count; i++)
			{
				JSONNode n = rt["data"]["heroes"].AsArray[i];
				// Resets lvl and dum for each hero; enemyLvl has already saved the player-level
				// value.
				dum = lvl = 0;
				string code = n["heroid"].Value;
				ExpTable.GetCharLevel(code,n["heroexp"].AsInt,out lvl,out dum);
				enemyFormation += code + "." + lvl;
				int divider = ExpTable.GetPlusExp(code);
				enemyFormation += "." + (n["heroplusexp"].AsInt/divider);
				enemyFormation += "." + n["costumeid"].AsInt;
				enemyFormation += "." + n["transcendstat"].AsInt + ";";
			}
			OpenPreviewPvp();
			Debug.Log(enemyFormation);
		}
		else
		{
			if(rt["errorcode"].AsInt == 911){
				MenuControl._current.ShowError(null,string.Empty,rt["errorcode"].AsInt);
			}
			else if(rt["errorcode"].AsInt == 141){
				// Error 141 opens the paid extra-entry panel instead of an error; 151 shows the
				// shop message with code 9103.
				pnlExtraEntrance.SetActive(true);
			}
			else if(rt["errorcode"].AsInt == 151){
				MenuControl._current.ShowError(null,WordingControl.GetLocalizedString("UI_SHOP_08"),9103);
			}
			else{
				MenuControl._current.ShowError(null,WordingControl.GetLocalizedString("NOTIF_ERRGETEMY"),0);
			}
		}
	}

	/// <summary>
	/// Fills the preview with the player's team, drawn like RefreshTeam but without the leader mark
	/// and without touching isTeamOk, and with the enemy parsed from enemyFormation. Both tiers are
	/// shown, then the battle is scheduled.
	/// </summary>
	public void OpenPreviewPvp()
	{
		pnlPreview.SetActive(true);

		for(int i = 0; i < 3; i++){
			GameObject currSlot = null;
			if(i == 0) currSlot = slot1p;
			if(i == 1) currSlot = slot2p;
			if(i == 2) currSlot = slot3p;
			if(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i) >= 0){
				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
				currSlot.transform.GetChild(0).gameObject.SetActive(true);
				CharacterData d = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).charCode);
				int costId = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).costumeid;
				for(int j = 0; j < 3; j++){
					if(j < d.star)
					{
						if(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).transcendstat > j)
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
						}	
						else
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
						}
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
					}
					else{
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
					}
				}
				if(MenuControl._current.charIcon.ContainsKey(d.icon))	
				{
					if(costId != 0 && MenuControl._current.charIcon.ContainsKey(d.icon + "_" + costId.ToString()))
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon + "_" + costId.ToString()];
					}
					else
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon];
					}
				}
				else
				{
					currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
				}
				currSlot.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)d.rarity];

				currSlot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)d.tipe];
				currSlot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = d.nama;
				currSlot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(d.title);

				int exps = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i)).plusexp;
				int unit = exps / (ExpTable.GetPlusExp(d.rarity,d.star) / 5);

				int lvl = 0;
				float fill = 0f;
				PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId(currTeam,i), out lvl, out fill);
				currSlot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvl;
				currSlot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = unit > 0?"+" + unit : string.Empty;

				currSlot.transform.GetChild(0).GetChild(7).gameObject.SetActive(false);
			}
			else{
				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;
				currSlot.transform.GetChild(0).gameObject.SetActive(false);
			}
			

			currSlot.GetComponent<ImageAnimation>().StartAnimation(false);
		}

		// RemoveEmptyEntries drops the empty piece after the last ';'. Each entry splits on '.'
		// into [0] code, [1] level, [2] plus, [3] costume, [4] transcend. With fewer than three
		// heroes, the remaining slots show empty cards.
		string[] enemyF = enemyFormation.Split(new char[]{';'},System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < 3; i++){
			GameObject currSlot = null;
			if(i == 0) currSlot = slot1e;
			if(i == 1) currSlot = slot2e;
			if(i == 2) currSlot = slot3e;
			if(i < enemyF.Length){
				string code = enemyF[i].Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries)[0];
				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
				currSlot.transform.GetChild(0).gameObject.SetActive(true);
				CharacterData d = MenuControl._current.charTemplate.GetCharByCode(code);
				int costId = int.Parse(enemyF[i].Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries)[3]);
				for(int j = 0; j < 3; j++){
					if(j < d.star)
					{
						if(int.Parse(enemyF[i].Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries)[4]) > j)
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
						}	
						else
						{
							currSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
						}
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
					}
					else{
						currSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
					}
				}
				if(MenuControl._current.charIcon.ContainsKey(d.icon))	
				{
					if(costId != 0 && MenuControl._current.charIcon.ContainsKey(d.icon + "_" + costId.ToString()))
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon + "_" + costId.ToString()];
					}
					else
					{
						currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[d.icon];
					}
				}
				else
				{
					currSlot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
				}
				currSlot.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)d.rarity];

				currSlot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)d.tipe];
				currSlot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = d.nama;
				currSlot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(d.title);

				int lvl = int.Parse(enemyF[i].Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries)[1]);
				int plus = int.Parse(enemyF[i].Split(new char[]{'.'},System.StringSplitOptions.RemoveEmptyEntries)[2]);
				currSlot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvl;
				currSlot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plus > 0?"+" + plus : string.Empty;

				currSlot.transform.GetChild(0).GetChild(7).gameObject.SetActive(false);
			}
			else{
				currSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;
				currSlot.transform.GetChild(0).gameObject.SetActive(false);
			}


			currSlot.GetComponent<ImageAnimation>().StartAnimation(false);
		}

		// The player's tier here comes from GetTier alone, without the top-of-board rule
		// RefreshStat applies.
		PvpTable.Tier tier = pvpTable.GetTier(currPoint);
		txtPointP.text = currPoint + " points";
		imgRankP.sprite = tier.badge;
		txtRankP.text = tier.nama;
		txtUsernameP.text = PlayerData._current.username;
		// Copies the level text that RefreshStat set on the main screen.
		txtPlayerLvlp.text = txtPlayerLvl.text;

		tier = pvpTable.GetTier(enemyPt);
		txtPointE.text = enemyPt + " points";
		imgRankE.sprite = tier.badge;
		txtRankE.text = tier.nama;
		txtUsernameE.text = enemyName;
		txtPlayerLvle.text = "Level " + enemyLvl;

		// GoToBattle runs by name after 3 seconds; meanwhile the looping "idle" animation is
		// queued on track 0 of the VS skeleton.
		Invoke("GoToBattle",3);
		imgVs.GetComponent<S.Unity.SkeletonGraphic>().AnimationState.AddAnimation(0,"idle",true,0f);
	}

	/// <summary>
	/// These static GameControl fields keep their values when the scene changes, which is how the
	/// mode, the opponent id and the formation string reach the "battle" scene.
	/// </summary>
	private void GoToBattle()
	{
		GameControl.isPvp = true;
		GameControl.isDungeon = false;
		GameControl.isTutorial = false;
		GameControl.enemyPvpId = enemyId;
		GameControl.enemyPvpFormation = enemyFormation;
		Application.LoadLevelAsync("battle");
	}

	/// <summary>
	/// After the delay, hides this screen, turns the currency panel back on and opens the cockpit.
	/// </summary>
	public void BackToMenu(float delay)
	{
		LeanTween.delayedCall(delay,()=>{
			gameObject.SetActive(false);
			MenuControl._current.pnlCurrency.SetActive(true);
			MenuControl._current.OpenCockpit(true);
		});
	}

	public RectTransform scroll;
	private float lastScroll;
	private bool isDown;
	private int lastIndex;

	/// <summary>
	/// Turns the scroll offset into a first-row index: floor((y + 20) / 150), clamped at 0. At y =
	/// 430 that is 450 / 150 = 3, and the pool is then redrawn.
	/// </summary>
	public void OnScrollMove(Vector2 pos)
	{
		isDown = lastScroll - scroll.anchoredPosition.y < 0;
		lastScroll = scroll.anchoredPosition.y;
		index = Mathf.FloorToInt((lastScroll - (-20)) / 150);
		if(index < 0) index = 0;
		RefreshPool();
		lastIndex = index;
	}

	/// <summary>
	/// Scroll row index shared by OnScrollMove and RefreshPool; it starts at 0, which shows the top
	/// of the list.
	/// </summary>
	private int index;
	private int cardIndex;
	private Transform cards;
	private int topPoint;

	/// <summary>
	/// Puts a pooled card at y = -20 - 150 × row, so row 3 sits at -470, and fills it from
	/// leaderBoard[index]. The parameter hides the index field. An unknown leader code falls back
	/// to "H00_01".
	/// </summary>
	private void RefreshCard(GameObject obj, int index)
	{
		obj.transform.SetParent(pnlLeaderBoard.transform);
		obj.GetComponent<RectTransform>().localScale = Vector3.one;
		obj.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
		obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -20 + index * -150,0);

		obj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty + (index + 1);
		CharacterData ch = MenuControl._current.charTemplate.GetCharByCode(leaderBoard[index].leadercode);
		if(ch == null) ch = MenuControl._current.charTemplate.GetCharByCode("H00_01");
		obj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)ch.rarity];
		if(MenuControl._current.charIcon.ContainsKey(ch.icon))	
		{
			if(leaderBoard[index].costumeid != 0 && MenuControl._current.charIcon.ContainsKey(ch.icon + "_" + leaderBoard[index].costumeid.ToString()))
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[ch.icon + "_" + leaderBoard[index].costumeid.ToString()];
			}
			else
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[ch.icon];
			}
		}
		else
		{
			obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
		}
		obj.transform.GetChild(2).GetComponent<Text>().text = leaderBoard[index].nama;

		int lvl = 0; float dum = 0f;
		ExpTable.GetPlayerLevel(leaderBoard[index].exp, ref lvl, ref dum);
		obj.transform.GetChild(3).GetComponent<Text>().text = "level " + lvl;

		PvpTable.Tier tier = pvpTable.GetTier(leaderBoard[index].point);
		// Row 0 always shows the last tier, whatever its points.
		if(index == 0) tier = pvpTable.tiers[pvpTable.tiers.Length-1];
		obj.transform.GetChild(5).GetComponent<Text>().text = tier.nama;
		obj.transform.GetChild(6).GetComponent<Text>().text = leaderBoard[index].point + " points";
		obj.transform.GetChild(7).GetComponent<Image>().sprite = tier.badge;
	}

	/// <summary>
	/// Uses the CanvasGroup instead of deactivating, so the object stays active and Update,
	/// including Escape handling and the countdown, keeps running.
	/// </summary>
	public void Hide()
	{
		GetComponent<CanvasGroup>().alpha = 0f;
		GetComponent<CanvasGroup>().interactable = false;
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		vfxFire.SetActive(false);
	}

	/// <summary>
	/// Undoes Hide and turns the fire effect back on.
	/// </summary>
	public void Show()
	{
		GetComponent<CanvasGroup>().alpha = 1f;
		GetComponent<CanvasGroup>().interactable = true;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		vfxFire.SetActive(true);
	}

	/// <summary>
	/// isRewardClaimed comes from the last RefreshStat; if it is already claimed, a notice is shown
	/// and nothing is sent.
	/// </summary>
	public void GetReward()
	{
		if(!isRewardClaimed){
			MenuControl._current.SetErrorCallback(GetReward);
			PlayerData.GetCurrent().GetPvpReward(GetRewardSuccess,MenuControl._current.ShowError);
		}else{
			MenuControl._current.ShowError(null,WordingControl.GetLocalizedString("UI_PVP_NOTIF_03"),0);
		}
	}

	/// <summary>
	/// The reply text is not read. A popup is shown, then GetStat reloads the stats so the claim
	/// flag and the reward dot update.
	/// </summary>
	private void GetRewardSuccess(string result)
	{
		MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("KOKO",0,true);
		MenuControl._current.OpenGetItem();
		GetStat();
	}

	/// <summary>
	/// Holds one leaderboard row as built by GetRankSuccess; poin is stored in point, leader in
	/// leadercode and cost in costumeid.
	/// </summary>
	public class Rank
	{
		public int point;
		public string nama, userid;
		public int exp;
		public string leadercode;
		public int costumeid;
		public Rank(string userid, string nama, int exp, int poin, string leader, int cost)
		{
			this.userid = userid;
			this.nama = nama;
			this.exp = exp;
			this.point = poin;
			this.leadercode = leader;
			this.costumeid = cost;
		}
	}
}
