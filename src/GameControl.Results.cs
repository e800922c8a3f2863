/*
 * Ends a fight and shows its results, from clearing an adventure stage, dungeon or PvP match to
 * finding a PvP opponent and opening its preview. GameWin2 routes by the isPvp and isDungeon
 * flags. Each server call pairs a request method (ClearAdventure, DungeonWin, PvpWin, PvpLose,
 * GetEnemy, PvPExtra) with a callback that parses the JSON reply and fills a result panel. The
 * request registers itself through SetErrorCallback before sending. The opponent path runs
 * GetEnemy or PvPExtra, then GetEnemySuccess builds enemyFormation, and OpenPreviewPvp shows both
 * teams and calls GoToBattle three seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public partial class GameControl : MonoBehaviour {

	#region GameWin
	/// <summary>
	/// PvP and dungeon wins return early to their own server calls. Only adventure stages compute
	/// local rewards and stars here.
	/// </summary>
	public void GameWin2(){
		if (isPvp) {
			PvpWin ();
			return;
		}
		if (isDungeon) {
			DungeonWin ();
			return;
		}

		// These local values are provisional; RecordLoot replaces gold and expGain with the
		// server's figures when a signed-in clear succeeds.
		loot = new List<StageContent.Loot>();
		StageContent currStage = usedStageList.stageListActual [currLvl];

		expGain = currStage.lootExp;
		// The int overload of Random.Range excludes its upper bound, so lootGoldMin 10 and
		// lootGoldMax 20 yield 10 to 19.
		gold = UnityEngine.Random.Range(currStage.lootGoldMin, currStage.lootGoldMax);
		choco = 0;

		#region CekStars
		if (!isDungeon) {
			// starcond must hold at least three ';'-separated codes, or indexing [i] throws. Each
			// code is checked against a battle statistic, e.g. "1;5;10": star 0 is granted
			// outright, star 1 only if heroes.Count == heroCount, star 2 only if skillCount == 0.
			// A code matching no case leaves that star unchanged.
			for (int i = 0; i < 3; i++) {
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "1") {
					stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "2") {
					if (timeElapsed <= 60f)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "3") {
					if (timeElapsed <= 180f)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "4") {
					if (timeElapsed <= 240f)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "5") {
					if (heroes.Count == heroCount)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "6") {
					if (heroes.Count >= (heroCount - 1))
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "7") {
					if (perfectQTACount >= 2)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "8") {
					if (perfectQTACount >= 3)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "9") {
					if (perfectQTACount >= 4)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "10") {
					if (skillCount == 0)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "11") {
					if (damageTotal >= 1000)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "12") {
					if (damageTotal >= 3000)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "13") {
					if (criticalCount >= 2)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "14") {
					if (doubleKillCount > 0)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "15") {
					if (tripleKillCount > 0)
						stars [i] = true;
				}
				if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "16") {
					if (oneHitKillCount > 0)
						stars [i] = true;
				}
			}
			PlayerData.StageClearance currClear = new PlayerData.StageClearance ();
		} else {
			stars [0] = true;
			stars [1] = true;
			stars [2] = true;
		}
		#endregion

		// With no user id the result is shown at once from the local values; otherwise the clear
		// goes to the server and ShowVictory runs only after RecordLoot accepts the reply.
		if (PlayerData.GetCurrent ().userid == null || PlayerData.GetCurrent ().userid.Length == 0) {
			ShowVictory();
		} else {
			ClearAdventure();
		}
	}
	#endregion

	/// <summary>
	/// Registering itself as the error callback means invoking that delegate repeats this same
	/// request.
	/// </summary>
	void ClearAdventure(){
		SetErrorCallback(new ButtonDelegate(ClearAdventure));
		// Builds a 3-bit mask of which team slots have a living hero: slot 0 adds 4, slot 1 adds
		// 2, slot 2 adds 1. Slots 0 and 2 alive give 5, all three give 7.
		int charAlive = 0;
		for (int i = 0; i < PlayerData.GetCurrent().GetTeam().Length; i++) {
			foreach (var hero in heroes) {
				if (PlayerData.GetCurrent().GetTeam()[i] == hero.charInvenidx && !hero.isDead) {
					if(i == 0)
						charAlive += 4;
					if(i == 1)
						charAlive += 2;
					if(i == 2)
						charAlive += 1;
				}
			}
		}
		// The stage number sent is 1-based within a block of 20, so currLvl 23 sends stage 4. A
		// non-empty friend id selects the overload that also passes it.
		if (FriendUiControl.friendid != null && FriendUiControl.friendid != string.Empty)
			PlayerData.GetCurrent().ClearAdventure (currPlanet, (currLvl % 20) + 1, charAlive, stars[0], stars[1], stars[2], FriendUiControl.friendid, RecordLoot, ShowError);
		else
			PlayerData.GetCurrent().ClearAdventure (currPlanet, (currLvl % 20) + 1, charAlive, stars[0], stars[1], stars[2], RecordLoot, ShowError);
	}

	/// <summary>
	/// The server reply, not local state, decides the dungeon rewards shown by ShowDungeonWin.
	/// </summary>
	public void DungeonWin(){
		SetErrorCallback(new ButtonDelegate(DungeonWin));
		PlayerData.GetCurrent().ClearDungeon(ShowDungeonWin, ShowError);
	}

	/// <summary>
	/// Only a result of 1 fills the panel; any other reply is passed whole to ShowError as its
	/// message.
	/// </summary>
	public void ShowDungeonWin(string result){
		var data = SimpleJSON.JSON.Parse(result);
		if (data ["result"].AsInt == 1) {
			string loots = data ["drops"].Value;
			gold = data["gundu"].AsInt;
			loot = new List<StageContent.Loot>();
			// drops is a list of "code:qty" pairs split on ';', e.g. "X:2;Y:1" gives two loots.
			// Empty pieces are dropped, but a piece without ':' or with a non-numeric quantity
			// throws.
			foreach (string indLoot in loots.Split(new char[]{';'}, System.StringSplitOptions.RemoveEmptyEntries)) {
				loot.Add(new StageContent.Loot(indLoot.Split(new char[]{':'})[0], int.Parse(indLoot.Split(new char[]{':'})[1])));
			}
			pnlDungeonVictory.SetActive (true);
			// The panel shows only the first loot entry, with the "00" sprite if its icon is
			// missing. With no loot it shows the marble count taken from gundu instead.
			if (loot.Count > 0) {
				Item item = itemTemplate.GetItemByCode (loot [0].code);
				if (itemIcons.ContainsKey (item.icon))
					pnlDungeonVictory.transform.GetChild (0).GetChild (2).GetChild (0).GetComponent<Image> ().sprite = itemIcons [item.icon];
				else
					pnlDungeonVictory.transform.GetChild (0).GetChild (2).GetChild (0).GetComponent<Image> ().sprite = itemIcons ["00"];
				pnlDungeonVictory.transform.GetChild (0).GetChild (2).GetChild (2).GetComponent<Text> ().text = string.Empty + item.nama + " x" + loot[0].qty;
			} else {
				pnlDungeonVictory.transform.GetChild (0).GetChild (2).GetChild (0).GetComponent<Image> ().sprite = itemIcons ["IC_UI_gundu"];
				pnlDungeonVictory.transform.GetChild (0).GetChild (2).GetChild (2).GetComponent<Text> ().text = string.Empty + "MARBLES x" + gold;
			}
			AnalyticsHelper.DungeonComplete();
		} else {
			ShowError (null, result, 0);
		}
	}

	/// <summary>
	/// true marks the match as a win; ShowPvpWin receives the updated points and record.
	/// </summary>
	public void PvpWin(){
		SetErrorCallback(new ButtonDelegate(PvpWin));
		PlayerData.GetCurrent().ClearPvp(enemyPvpId, true, ShowPvpWin, ShowError);
	}

	/// <summary>
	/// The reply's data block carries total points, points gained and win and loss counts, stored
	/// in fields before the panel is filled.
	/// </summary>
	public void ShowPvpWin(string result){
		var data = SimpleJSON.JSON.Parse (result);

		// Unlike the other callbacks, this one does not check result before reading the data
		// block.
		point = data ["data"] ["pts"].AsInt;
		pointGet = data ["data"] ["ptsget"].AsInt;
		win = data ["data"] ["wincount"].AsInt;
		lose = data ["data"] ["losecount"].AsInt;

		pnlPvpVictory.SetActive (true);
		PvpTable.Tier tier = pvpTable.GetTier (point);

		pnlPvpVictory.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = tier.badge;
		// The bar shows progress inside the current tier, e.g. tier min 1000, max 1500 and 1200
		// points give 0.4.
		pnlPvpVictory.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().fillAmount = ((1f) * (point - tier.min)) / (tier.max - tier.min);
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (1).GetComponent<Text> ().text = tier.nama;
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (2).GetComponent<Text> ().text = "(+" + pointGet + ")";
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (2).GetChild (0).GetComponent<Text> ().text = string.Empty + point;
		// [winrate] is blanked in this sentence because the percentage is written to the child
		// text below; [matchcount] becomes win + lose.
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString ("UI_PVPRES_04").Replace ("[winrate]", string.Empty).Replace ("[matchcount]", string.Empty+(win+lose));
		// Integer division truncates the rate: 2 wins and 1 loss show 66%, 7 wins and 3 losses
		// show 70%.
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (4).GetChild(0).GetComponent<Text> ().text = string.Empty + ((win * 100) / (win + lose)) + "%";
		pnlPvpVictory.transform.GetChild (0).GetChild (2).GetChild (4).GetChild(1).GetComponent<Text> ().text = WordingControl.GetLocalizedString ("UI_PVPRES_05").Replace ("[wincount]", string.Empty + win).Replace ("[losecount]", string.Empty + lose);

		AnalyticsHelper.PvPComplete();
	}

	/// <summary>
	/// Same request as PvpWin with false as the win flag, routed to ShowPvpLose.
	/// </summary>
	public void PvpLose(){
		SetErrorCallback(new ButtonDelegate(PvpLose));
		PlayerData.GetCurrent().ClearPvp(enemyPvpId, false, ShowPvpLose, ShowError);
	}

	public void ShowPvpLose(string result){
		var data = SimpleJSON.JSON.Parse (result);

		point = data ["data"] ["pts"].AsInt;
		pointGet = data ["data"] ["ptsget"].AsInt;
		win = data ["data"] ["wincount"].AsInt;
		lose = data ["data"] ["losecount"].AsInt;

		pnlPvpDefeat.SetActive (true);
		PvpTable.Tier tier = pvpTable.GetTier (point);

		pnlPvpDefeat.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = tier.badge;
		pnlPvpDefeat.transform.GetChild (0).GetChild (1).GetChild (0).GetComponent<Image> ().fillAmount = ((1f) * (point - tier.min)) / (tier.max - tier.min);
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (1).GetComponent<Text> ().text = tier.nama;
		// No '+' is prefixed here, unlike ShowPvpWin, so pointGet is printed with whatever sign it
		// has, e.g. -15 shows as "(-15)".
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (2).GetComponent<Text> ().text = "(" + pointGet + ")";
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (2).GetChild (0).GetComponent<Text> ().text = string.Empty + point;
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString ("UI_PVPRES_04").Replace ("[winrate]", string.Empty).Replace ("[matchcount]", string.Empty+(win+lose));
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (4).GetChild(0).GetComponent<Text> ().text = string.Empty + ((win * 100) / (win + lose)) + "%";
		pnlPvpDefeat.transform.GetChild (0).GetChild (2).GetChild (4).GetChild(1).GetComponent<Text> ().text = WordingControl.GetLocalizedString ("UI_PVPRES_05").Replace ("[wincount]", string.Empty + win).Replace ("[losecount]", string.Empty + lose);
	}

	/// <summary>
	/// Shows the loading indicator, which GetEnemySuccess dismisses.
	/// </summary>
	public void GetEnemy(){
		_current.SetErrorCallback(new ButtonDelegate(GetEnemy));
		ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
		form.AddField("secret", PlayerData.GetCurrent().secret);
		// paidentry 0 asks for a normal opponent; PvPExtra sends the same request with 1.
		form.AddField("paidentry", 0);
		SetErrorCallback(new ButtonDelegate(GetEnemy));
		SendAPI (ServerConnection.hosturl + "/player/pvp/getopponent.php", form, GetEnemySuccess, ShowError);
	}

	/// <summary>
	/// Hides the panel that GetEnemySuccess opens on errorcode 141 before resending with paidentry
	/// 1.
	/// </summary>
	public void PvPExtra(){
		pnlPvpExtra.SetActive (false);
		_current.SetErrorCallback(new ButtonDelegate(PvPExtra));
		ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
		form.AddField("secret", PlayerData.GetCurrent().secret);
		form.AddField("paidentry", 1);
		SetErrorCallback(new ButtonDelegate(PvPExtra));
		SendAPI (ServerConnection.hosturl + "/player/pvp/getopponent.php", form, GetEnemySuccess, ShowError);
	}

	/// <summary>
	/// On result 1 the opponent's name, points, id, level and team are stored in fields that
	/// OpenPreviewPvp and GoToBattle read.
	/// </summary>
	public void GetEnemySuccess(string result){
		DismissLoading();
		var data = SimpleJSON.JSON.Parse(result);
		if (data ["result"].AsInt == 1) {
			enemyName = data["data"]["username"].Value;
			enemyPt = data["data"]["points"].AsInt;
			enemyFormation = string.Empty;
			enemyId = data["data"]["userid"].Value;
			int lvl = 0;
			float plusEx = 0f;
			// Player level is computed locally from raw experience; plusEx is not used here.
			ExpTable.GetPlayerLevel(data["data"]["playerexp"].AsInt, ref lvl, ref plusEx);
			enemyLvl = lvl;
			// Each hero appends "code.level.plus.costume.transcend;" to enemyFormation.
			// OpenPreviewPvp reads these five fields by position, so their order must match.
			foreach (var hero in data["data"]["heroes"].AsArray.Childs) {
				lvl = 0; plusEx = 0;
				string charcode = hero["heroid"].Value;
				ExpTable.GetCharLevel (charcode, hero ["heroexp"].AsInt, out lvl, out plusEx);
				enemyFormation += charcode + "." + lvl;
				int maxPlus = ExpTable.GetPlusExp(charcode);
				// The plus value is whole steps of maxPlus, e.g. heroplusexp 250 with maxPlus 100
				// stores 2.
				enemyFormation += "." + hero["heroplusexp"].AsInt / maxPlus;
				enemyFormation += "." + hero["costumeid"].AsInt;
				enemyFormation += "." + hero["transcendstat"].AsInt +";";
			}


			OpenPreviewPvp();
		} else if (data ["errorcode"].AsInt == 911) {
			// This error code goes to ShowError as a code with an empty message; the other
			// failures pass a message with code 0.
			ShowError (null, string.Empty, data ["errorcode"].AsInt);
		}else if (data ["errorcode"].AsInt == 141) {
			// This error code opens the paid-entry panel instead of reporting an error.
			pnlPvpExtra.SetActive (true);
		}else if (data ["errorcode"].AsInt == 151) {
			ShowError (null, WordingControl.GetLocalizedString ("NOTIF_SPECIALDUNGEON_08"), 0);
		}else {
			ShowError (null, "Error get enemy!", 0);
		}
	}

	/// <summary>
	/// Fills three player cards from team index 4 and three enemy cards from enemyFormation, then
	/// both header rows, and schedules the scene change.
	/// </summary>
	public void OpenPreviewPvp(){
		pnlPreview.SetActive (true);
		CharacterData tmpData; GameObject g;
		#region yourheroes
		for (int i = 0; i < 3; i++){
			g = null;
			if (i == 0)
				g = slot1p;
			if (i == 1)
				g = slot2p;
			if (i == 2)
				g = slot3p;

			// A negative member id marks an empty slot, which shows only the card front with its
			// details hidden.
			if (PlayerData.GetCurrent().GetTeamMemberId (4, i) >= 0) {
				g.GetComponent<Image>().sprite = _current.heroCardFront;
				g.transform.GetChild(0).gameObject.SetActive(true);
				tmpData = _current.charList.GetCharByCode (PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId (4, i)).charCode);
				int costumeid = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId (4, i)).costumeid;

				// Shows one star per point of tmpData.star, up to three; the first transcendstat
				// of them use sprite [1]. A 3-star hero with transcendstat 1 shows one [1] star
				// and two [0] stars.
				for (int j = 0; j < 3; j++) {
					if (j < tmpData.star){
						if(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId (4, i)).transcendstat > j){
							g.transform.GetChild (0).GetChild (1).GetChild (j).GetComponent<Image> ().sprite = _current.heroStarTranscend [1];
						} else {
							g.transform.GetChild (0).GetChild (1).GetChild (j).GetComponent<Image> ().sprite = _current.heroStarTranscend [0];
						}
						g.transform.GetChild (0).GetChild (1).GetChild (j).gameObject.SetActive (true);
					} else {
						g.transform.GetChild (0).GetChild (1).GetChild (j).gameObject.SetActive (false);
					}
				}
				// The costume icon key appends "_" and the costume id when it is non-zero, e.g.
				// icon "A" with costume 2 looks up "A_2". It falls back to the base icon, then to
				// "00".
				if (_current.charIcons.ContainsKey (tmpData.icon))
					if(charIcons.ContainsKey(tmpData.icon + (costumeid==0?string.Empty:("_"+costumeid)))){
						g.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = 
							_current.charIcons [tmpData.icon + (costumeid==0?string.Empty:("_"+costumeid))];
					}
					else{
						g.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = 
						_current.charIcons [tmpData.icon];
					}
				else
					g.transform.GetChild (0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = 
						_current.charIcons ["00"];
				g.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Image> ().sprite = 
										_current.bgCharRarity [(int)tmpData.rarity];
				g.transform.GetChild (0).GetChild(2).GetComponent<Image> ().sprite = 
										_current.CharTypeIcons [(int)tmpData.tipe];
				g.transform.GetChild (0).GetChild(3).GetComponent<Text> ().text = tmpData.nama;
				g.transform.GetChild (0).GetChild(4).GetComponent<Text> ().text = 
					WordingControl.GetLocalizedString(tmpData.title);
				// The plus badge counts fifths of the rarity and star plus-exp cap, e.g. plusexp
				// 120 against a cap of 200 gives 120 / 40 = 3. Zero hides the badge.
				int hplus = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId (4, i)).plusexp
					/ (ExpTable.GetPlusExp (tmpData.rarity, tmpData.star) / 5);
				int lvl = 1;
				float plusEx = 0f;
				PlayerData.GetCurrent ().GetCharLevel (PlayerData.GetCurrent ().GetTeamMemberId (4, i), out lvl, out plusEx);
				g.transform.GetChild (0).GetChild(5).GetComponent<Text> ().text = "lv " + lvl;
				g.transform.GetChild (0).GetChild(6).GetComponent<Text> ().text = hplus > 0 ? "+"+hplus : string.Empty;
				g.transform.GetChild (0).GetChild(7).gameObject.SetActive(false);
			}else{
				g.GetComponent<Image>().sprite = _current.heroCardFront;
				g.transform.GetChild(0).gameObject.SetActive(false);
			}
			g.GetComponent<ImageAnimation>().StartAnimation(false);
		}
		#endregion
		#region enemyheroes
		// Fewer than three entries leave the remaining enemy cards blank. Each entry must carry
		// all five fields, or the indexed reads below throw.
		string[] enemies = enemyFormation.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < 3; i++){
			g = null;
			if (i == 0)
				g = slot1e;
			if (i == 1)
				g = slot2e;
			if (i == 2)
				g = slot3e;
			if (i < enemies.Length) {
				string charcode = enemies [i].Split (new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries) [0];
				g.GetComponent<Image>().sprite = _current.heroCardFront;
				g.transform.GetChild(0).gameObject.SetActive(true);
				tmpData = _current.charList.GetCharByCode (charcode);
				// Fields 3 and 4 are costume and transcend, as written by GetEnemySuccess.
				int costumeid = int.Parse(enemies [i].Split (new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries) [3]);
				int tscd = int.Parse(enemies [i].Split (new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries) [4]);

				for (int j = 0; j < 3; j++) {
					if (j < tmpData.star){
						if(tscd > j){
							g.transform.GetChild (0).GetChild (1).GetChild (j).GetComponent<Image> ().sprite = _current.heroStarTranscend [1];
						} else {
							g.transform.GetChild (0).GetChild (1).GetChild (j).GetComponent<Image> ().sprite = _current.heroStarTranscend [0];
						}
						g.transform.GetChild (0).GetChild (1).GetChild (j).gameObject.SetActive (true);
					} else {
						g.transform.GetChild (0).GetChild (1).GetChild (j).gameObject.SetActive (false);
					}
				}
				if (_current.charIcons.ContainsKey (tmpData.icon)) {
					if (charIcons.ContainsKey (tmpData.icon + (costumeid == 0 ? string.Empty : ("_" + costumeid))))
						g.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = 
							_current.charIcons [tmpData.icon + (costumeid == 0 ? string.Empty : ("_" + costumeid))];
					else	
						g.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = 
							_current.charIcons [tmpData.icon];
				}
				else
					g.transform.GetChild (0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = 
						_current.charIcons ["00"];
				g.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Image> ().sprite = 
					_current.bgCharRarity [(int)tmpData.rarity];
				g.transform.GetChild (0).GetChild(2).GetComponent<Image> ().sprite = 
					_current.CharTypeIcons [(int)tmpData.tipe];
				g.transform.GetChild (0).GetChild(3).GetComponent<Text> ().text = tmpData.nama;
				g.transform.GetChild (0).GetChild(4).GetComponent<Text> ().text = 
					WordingControl.GetLocalizedString(tmpData.title);
				// Level and plus come precomputed from the formation string, unlike the player
				// cards, which compute them from inventory data.
				int lvl = int.Parse(enemies [i].Split (new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries) [1]);
				int hplus = int.Parse(enemies [i].Split (new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries) [2]);
				g.transform.GetChild (0).GetChild(5).GetComponent<Text> ().text = "lv " + lvl;
				g.transform.GetChild (0).GetChild(6).GetComponent<Text> ().text = hplus > 0 ? "+"+hplus : string.Empty;
				g.transform.GetChild (0).GetChild(7).gameObject.SetActive(false);
			}else{
				g.GetComponent<Image>().sprite = _current.heroCardFront;
				g.transform.GetChild(0).gameObject.SetActive(false);
			}
			g.GetComponent<ImageAnimation>().StartAnimation(false);
		}
		#endregion
		// The player's tier comes from the point field, which ShowPvpWin or ShowPvpLose set when
		// one of them has run.
		PvpTable.Tier tiers = pvpTable.GetTier (point);
		txtPointP.text = point + " points";
		imgRankP.sprite = tiers.badge;
		txtRankP.text = tiers.nama;
		txtUsernameP.text = PlayerData._current.username;
		int li = 0; float pl = 0f;
		ExpTable.GetPlayerLevel ((int)PlayerData.GetCurrent ().playerExp, ref li, ref pl);
		txtPlayerLvlp.text = "Level " + li;

		tiers = pvpTable.GetTier (enemyPt);
		txtPointE.text = enemyPt + " points";
		imgRankE.sprite = tiers.badge;
		txtRankE.text = tiers.nama;
		txtUsernameE.text = enemyName;
		txtPlayerLvle.text = "Level " + enemyLvl;

		// The preview stays up for three seconds before GoToBattle loads the battle scene.
		Invoke ("GoToBattle",3f);
	}

	/// <summary>
	/// These values are static, so they survive the scene load. In the new scene isPvp sends
	/// GameWin2 to PvpWin, which reports the result against enemyPvpId.
	/// </summary>
	void GoToBattle(){
		GameControl.isPvp = true;
		GameControl.enemyPvpId = enemyId;
		GameControl.enemyPvpFormation = enemyFormation;
		Application.LoadLevelAsync("battle");
	}

	#region VictoryCharge
	/// <summary>
	/// The server's gold and hero exp override the values GameWin2 computed; then loot, gold and
	/// tutorial progress are applied locally and saved before the victory screen.
	/// </summary>
	void RecordLoot(string result){
		var data = SimpleJSON.JSON.Parse(result);
		if (data ["result"].AsInt == 1) {
			string loots = data ["drops"].Value;
			gold = data ["gundu"].AsInt;
			expGain = data ["heroexp"].AsInt;
			playerExp = data ["playerexp"].AsInt;
			// Level-up fields are read only when playerlvup is non-empty; otherwise they keep
			// their earlier values.
			if (data ["playerlvup"].Count > 0) {
				isPlayerLvUp = data ["playerlvup"] ["levelup"].AsInt == 1;
				kokobonus = data ["playerlvup"] ["koko"].AsInt;
				staminabonus = data ["playerlvup"] ["stamina"].AsInt;
				heroslot = data ["playerlvup"] ["heroslot"].AsInt;
				itemslot = data ["playerlvup"] ["itemslot"].AsInt;
				lvUnlocks = data ["playerlvup"] ["unlock"].Value;
			}
			loot = new List<StageContent.Loot>();
			foreach (string indLoot in loots.Split(new char[]{';'}, System.StringSplitOptions.RemoveEmptyEntries)) {
				loot.Add(new StageContent.Loot(indLoot.Split(new char[]{':'})[0], int.Parse(indLoot.Split(new char[]{':'})[1])));
			}
			// A code found in the character list adds a new character; otherwise a known item goes
			// to the inventory, with true passed for HEAD items. Codes matching neither are
			// skipped.
			for (int i = 0; i < loot.Count; i++) {
				if (charList.GetCharByCode (loot[i].code) != null)
					PlayerData.GetCurrent ().characterInventory.Add (new CharacterStatus (loot[i].code));
				else if(itemTemplate.GetItemByCode(loot[i].code) != null)
					PlayerData.GetCurrent().AddInventory(loot[i].code, 
					                                     itemTemplate.GetItemByCode(loot[i].code).type == Item.itemType.HEAD ? true : false);
			}
			oldExps = new float[3];

			// choco was set to 0 in GameWin2, so diamonds change here only if another path set it.
			PlayerData.GetCurrent().gold += gold;
			PlayerData.GetCurrent().diamond += choco;
			// Tutorial progress only moves forward; replaying an earlier tutorial stage never
			// lowers currTutorialIdx.
			if (isTutorial && currLvl + 1 > PlayerData.GetCurrent ().currTutorialIdx) {
				PlayerData.GetCurrent ().currTutorialIdx = currLvl + 1;
			}
			// At tutorial stage 3, if inventory entry 1 has the code "H06_01", that entry is
			// removed.
			if (isTutorial && currLvl == 3) {
				if(PlayerData.GetCurrent().characterInventory.Count > 1 && PlayerData.GetCurrent().characterInventory[1].charCode == "H06_01"){
					PlayerData.GetCurrent().characterInventory.RemoveAt(1);
					// Team slots holding index 1 are set to -1, the empty marker, so no team keeps
					// pointing at the removed entry.
					for (int i = 0; i < 3; i++) {
						if(PlayerData.GetCurrent().teamA[i] == 1){
							PlayerData.GetCurrent().teamA[i] = -1;
						}
						if(PlayerData.GetCurrent().teamB[i] == 1){
							PlayerData.GetCurrent().teamB[i] = -1;
						}
						if(PlayerData.GetCurrent().teamC[i] == 1){
							PlayerData.GetCurrent().teamC[i] = -1;
						}
					}
				}
			}
			// Saving comes before ShowVictory, so the rewards are stored even if the victory
			// screen is left early.
			SaveLoad.Save();
			ShowVictory ();
		}
	}
	
	#endregion
}
