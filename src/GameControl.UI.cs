/*
 * Drives the battle scene's menus and bookkeeping: the post-battle results overview, pause and
 * star checks, ATB gauges, deaths and revives, error dialogs, auto mode, tutorial steps, audio
 * settings and the ad reward. Scene changes set static flags on MenuControl, PlanetChooseControl
 * and LoadingScreen, then load the "loading" scene, which reads them. The lists heroes, heroATBs
 * and heroAtbIcon share one index per living hero, and enemies, enemyATBs and enemyAtbIcon do the
 * same for enemies; death and revive add and remove at matching positions to keep them aligned.
 * The error dialog's button runs whatever buttonDelegate was set last, and the ad reward uses that
 * delegate together with isAd to allow claiming again after a failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public partial class GameControl : MonoBehaviour {
	/// <summary>
	/// Static, so it outlives scene loads; it stays null until code outside this class fills it.
	/// </summary>
	public static List<CharacterBattle> pvpEnemy = null;

	/// <summary>
	/// Plain data for one character taking part in a PvP battle; eqs starts empty rather than null.
	/// </summary>
	public class CharacterBattle {
		public int invenid;
		public string code;
		public int lvl;
		public int plus;
		public List<string> eqs;
		public int costumeid;
		public int transcendId;

		public CharacterBattle() {
			eqs = new List<string> ();
		}
	}

   [System.Serializable]
	public class Stage{
		public List<HeroControl> enemies;
		public GameObject obj;
		public GameObject heroArea;
		public GameObject enemyArea;
	}

	/// <summary>
	/// Each accepted tap moves the results overview forward one step (0 to 1, then 1 to 2),
	/// cancelling running tweens and drawing that step's final state.
	/// </summary>
	public void TapSkipOverview(){
		if (!overviewInit) {
			return;
		}

		// Taps within one second of overviewStart are ignored.
		if (Time.time - overviewStart < 1f) {
			return;
		}

		if (currentOverview == 0) {
			currentOverview++;
			LeanTween.cancelAll ();
			CharacterData data;
			var team = PlayerData.GetCurrent ().GetTeam ();
			for (var i = 0; i < 3; i++) {
				GameObject panel = null;
				GameObject extras = null;
				panel = pnlTeamMembers [i];
				extras = pnlTeamExtras [i];
				if (team [i] >= 0) {
					data = _current.charList.GetCharByCode (PlayerData.GetCurrent ().GetCharByInvenId (team [i]).charCode);
					var plus = PlayerData.GetCurrent ().GetCharByInvenId (team [i]).plusexp / (ExpTable.GetPlusExp (data.rarity, data.star) / 5);

					var idxCurr = 0;
					float fillCurr = 0;
					float maxCurr = 0;

					PlayerData.GetCurrent ().GetCharLevel (team [i], out idxCurr, out fillCurr);

					// The level and fill are recomputed from exp minus expGet, which gives the
					// state before this battle's experience; maxCurr is then replaced by the table
					// value for that level.
					ExpTable.GetCharLevel (PlayerData.GetCurrent ().GetCharByInvenId (team [i]).charCode, (float)(PlayerData.GetCurrent ().GetCharByInvenId (team [i]).exp - expGet), out idxCurr, out maxCurr, out fillCurr);
					maxCurr = ExpTable.GetTable (data.star)[idxCurr];

					if (extras.transform.GetChild (0).gameObject.activeSelf) {
						var penambiltanlv = 0;
						var levelfix = 0;
						var fillperbaikan = 0f;
						var maxmaxcurr = 0f;
						var fillmaxmax = 0f;
						// If the gained exp overflows the bar, the level is recomputed from the
						// full exp and levelfix becomes the number of levels gained; for example,
						// fill 80, gain 50 and max 100 gives 1.3, which takes this branch.
						if ((fillCurr + expGet) / maxCurr > 1) {
							ExpTable.GetCharLevel (PlayerData.GetCurrent ().GetCharByInvenId (team [i]).charCode, (float)(PlayerData.GetCurrent ().GetCharByInvenId (team [i]).exp), out levelfix, out maxmaxcurr, out fillmaxmax);
							maxmaxcurr = ExpTable.GetTable (data.star) [levelfix];
							penambiltanlv = idxCurr;
							levelfix = levelfix - idxCurr;
							fillperbaikan = fillmaxmax / maxmaxcurr;
						} else {
							fillperbaikan = (fillCurr + expGet) / maxCurr;
						}
						// With no level gained, the bar simply shows the new fraction, e.g. (80 +
						// 15) / 100 = 0.95.
						if (levelfix > 0) {
							penambiltanlv = idxCurr + levelfix;
							extras.transform.GetChild (2).gameObject.SetActive (true);
							panel.transform.GetChild (0).GetChild (5).GetComponent<Text> ().text = "lv " + penambiltanlv;
							// At level 30 or above the label reads "MAX LEVEL" and the fill bar is
							// hidden instead of refilled.
							if (levelfix > 0 && penambiltanlv >= 30) {
								LeanTween.alphaCanvas (extras.transform.GetChild (0).GetChild (0).GetComponent<CanvasGroup> (), 0f, 0f);
								extras.transform.GetChild (0).GetChild (0).gameObject.SetActive (false);
								extras.transform.GetChild (1).GetChild (0).gameObject.SetActive (true);
								extras.transform.GetChild (1).GetChild (0).GetComponent<Text> ().text = "MAX LEVEL";

								extras.transform.GetChild (1).GetChild (2).gameObject.SetActive (true);

								// The zero-length alpha tween exists only for its completion
								// callback, which hides the label, restores its alpha and hides
								// the level-up marker.
								LeanTween.alphaText (extras.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> (), 0f, 0f).setOnComplete (delegate {
									extras.transform.GetChild (1).GetChild (0).gameObject.SetActive (false);
									LeanTween.alphaText (extras.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> (), 1f, 0f);
									extras.transform.GetChild (2).gameObject.SetActive (false);
								});
							} else {
								extras.transform.GetChild (1).GetChild (0).gameObject.SetActive (true);
								extras.transform.GetChild (1).GetChild (0).GetComponent<Text> ().text = "LEVEL UP";
								LeanTween.alphaText (extras.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> (), 0f, 0f).setOnComplete (delegate {
									extras.transform.GetChild (1).GetChild (0).gameObject.SetActive (false);
									LeanTween.alphaText (extras.transform.GetChild (1).GetChild (0).GetComponent<RectTransform> (), 1f, 0f);
									extras.transform.GetChild (2).gameObject.SetActive (false);
								});
							}
						} else {
							extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = (fillCurr + expGet) / maxCurr;
						}

					}
				}
			}
			ShowOverview (currentOverview);
		} else if(currentOverview == 1){
			currentOverview++;
			LeanTween.cancelAll ();
			// Step 1 writes the final gold total directly after cancelling tweens.
			txtGundu.text = gold.ToString ();
			ShowOverview (currentOverview);
		}
	}

	/// <summary>
	/// The navigation methods below differ only in the MenuControl flags they set before loading
	/// the main menu through the loading scene; the flags are set first because that scene reads
	/// them.
	/// </summary>
	public void GoToMenu(){
		LeanTween.cancelAll ();
        MenuControl.isToDG = false;
		MenuControl.isToPvp = false;
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	public void GoToPvp(){
		LeanTween.cancelAll ();
        MenuControl.isToPvp = true;
		MenuControl.isToDG = false;
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	public void GoToDungeon(){
		LeanTween.cancelAll ();
        MenuControl.isToDG = true;
		MenuControl.isToPvp = false;
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	public void GoToHeroes(){
		LeanTween.cancelAll ();
        MenuControl.isGoToHeroes = true;
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	public void Retry(){
		LeanTween.cancelAll ();
		ShowLoading ();
        // The stage number within a planet is currLvl % 20 + 1, so currLvl 23 retries stage 4;
        // tutorials pass -1 as the planet. On success RetryNow reloads the battle, and on failure
        // ShowError runs.
        PlayerData.GetCurrent().StartAdventure(isTutorial ? -1 : planetIdx, (currLvl % 20) + 1, RetryNow, ShowError);
	}

    void RetryNow(string result)
    {
        LoadingScreen.levelName = "battle";
        SceneManager.LoadSceneAsync("loading");
    }

	public void NextStage(){
		LeanTween.cancelAll ();
		MenuControl.isNextStage = true;

        // Finishing tutorial stage 3 ends the tutorial and sends the player to stage 1 instead of
        // stage 4.
        if (isTutorial && lvlIdx == 3)
        {
			isTutorial = false;
			PlanetChooseControl.nextStageId = 1;
		} else{
			PlanetChooseControl.nextStageId = lvlIdx + 1;
		}
        
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	public void QuitToStage(){
		LeanTween.cancelAll ();
		MenuControl.isNextStage = true;
		PlanetChooseControl.nextStageId = lvlIdx;
		LoadingScreen.levelName = "MainMenu";
		SceneManager.LoadSceneAsync ("loading");
	}

	/// <summary>
	/// Pausing shows the star panel for normal stages, or the plain pause panel in dungeon and PvP,
	/// and freezes time; unpausing plays the close animation and restores speed shortly afterwards.
	/// </summary>
	public void Pause(bool isPause){
        // The first tutorial level cannot be paused while its tutorial is on.
        if(isTutorial && currLvl == 0 && isTutorialOn)
        {
            return;
        }

		if (!isWin) {
			if (isPause) {
				if (!isDungeon && !isPvp) {
					for (var i = 0; i < 3; i++) {
						// Each of the three slots in starcond (semicolon separated) holds a
						// condition code, which is compared against the battle counters. A slot
						// that passes sets stars[i]; this code never clears it.
						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "1") {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "2" && timeElapsed <= 60) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "3" && timeElapsed <= 180) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "4" && timeElapsed <= 240) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "5" && heroes.Count == heroCount) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "6" && heroes.Count >= heroCount - 1) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "7" && perfectQTACount >= 2) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "8" && perfectQTACount >= 3) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "9" && perfectQTACount >= 4) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "10" && skillCount == 0) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "11" && damageTotal >= 1000) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "12" && damageTotal >= 3000) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "13" && criticalCount >= 2) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "14" && doubleKillCount > 0) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "15" && tripleKillCount > 0) {
							stars [i] = true;
						}

						if (usedStageList.stageListActual [currLvl].starcond.Split (';') [i] == "16" && oneHitKillCount > 0) {
							stars [i] = true;
						}

						// Codes start at 1, so code j uses starDescs[j - 1] as its description
						// key.
						int j = int.Parse (usedStageList.stageListActual [currLvl].starcond.Split (';') [i]);

						pnlPause.transform.GetChild (0).GetChild (1).GetChild (i).GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString (starDescs [j - 1]);

						if (stars [i]) {
							pnlPause.transform.GetChild (0).GetChild (1).GetChild (i).GetComponent<CanvasGroup> ().alpha = 1f;
						} else {
							// Stars not yet earned are shown dimmed at alpha 0.1.
							pnlPause.transform.GetChild (0).GetChild (1).GetChild (i).GetComponent<CanvasGroup> ().alpha = .1f;
						}
					}
					pnlPause.SetActive (true);
				} else {
					pnlPause2.SetActive (true);
				}
				Time.timeScale = 0f;
			} else {
				// Time.timeScale is still 0 at this point, so the 0.3 s delay must count in
				// estimated (unscaled) time to fire at all.
				LeanTween.delayedCall(.3f, delegate {
					Time.timeScale = normSpeed;
				}).setUseEstimatedTime(true);

				if (!isDungeon && !isPvp) {
					pnlPause.transform.GetChild (0).GetComponent<ImageCloseAnimation> ().CloseAnimation ();
				} else {
					pnlPause2.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Enemies are matched by name and heroes by reference. The clamp to zero runs over every
	/// entry, not just the target.
	/// </summary>
	public void ReduceAtb(HeroControl target, float duration){
		for (var i = 0; i < enemies.Count; i++) {
			if (enemies [i].name == target.name) {
				enemyATBs [i] -= duration;
			}

			if (enemyATBs [i] < 0) {
				enemyATBs [i] = 0;
			}
		}

		for (var i = 0; i < heroes.Count; i++) {
			if (heroes [i] == target) {
				heroATBs [i] -= duration;
			}

			if (heroATBs [i] < 0) {
				heroATBs [i] = 0;
			}
		}
	}

	/// <summary>
	/// isProta true scans enemies for deaths, false scans heroes. When the defeat panel is already
	/// up, it only sets speedMultiplier to 0.
	/// </summary>
	public void CheckIfSomeoneDead(bool isProta){
		var killed = 0;
		if (!pnlDefeat.activeSelf) {
			// The loop runs backwards, so RemoveAt on the same list does not skip the next entry.
			for (var i = isProta ? enemies.Count - 1 : _current.heroes.Count - 1; i >= 0; i--) {
				var hero = isProta ? enemies [i] : _current.heroes [i];
				if (hero.HPRem <= 0) {
					if (hero.isProta) {
						int j = 0;
						for (j = 0; j < heroes.Count; j++) {
							if (heroes [j] == hero) {
								break;
							}
						}
						if (j < heroes.Count) {
							heroes [j].OnDead ();
							// The ATB value and icon are removed at the same index so the parallel
							// lists stay aligned.
							heroes.RemoveAt (j);
							heroATBs.RemoveAt (j);
							heroAtbIcon [j].SetActive (false);
							heroAtbIcon.RemoveAt (j);
							deadHeroes.Add (hero);
						}
					} else {
						var j = 0;
						for (j = 0; j < enemies.Count; j++) {
							if (enemies [j] == hero) {
								break;
							}
						}
						if (j < enemies.Count) {
							enemies [j].OnDead ();
							enemies.RemoveAt (j);
							enemyATBs.RemoveAt (j);
							enemyAtbIcon [j].SetActive (false);
							enemyAtbIcon.RemoveAt (j);
							deadEnemies.Add (hero);
							// Only enemy deaths count toward kills; a kill with flinchCount 1
							// counts as a one-hit kill.
							killed++;

							if (hero.flinchCount == 1) {
								oneHitKillCount++;
							}
						}
					}
				}
			}

			// Three deaths in one call increment both doubleKillCount and tripleKillCount.
			if (killed >= 2) {
				doubleKillCount++;
			}

			if (killed >= 3) {
				tripleKillCount++;
			}
		} else {
			speedMultiplier = 0f;
		}
	}

	/// <summary>
	/// HPpct is a percentage: 50 with HP 1200 restores 600. Only a target found in a dead list gets
	/// back its ATB slot and icon.
	/// </summary>
	public void ReviveHero(HeroControl target, float HPpct){
		target.isDead = false;
		target.HPRem = (HPpct / 100) * target.HP;

		if (deadHeroes.Contains (target)) {
			heroes.Add (target);
			deadHeroes.Remove (target);

			// Random.Range with ints yields 0 to 99, so the starting ATB runs from 0 up to 99 * 58
			// / 9000 ≈ 0.638, which places the icon up to about 561 units along x (ATB × 880).
			var newATB = UnityEngine.Random.Range (0, 100) * 58 / 9000f;
			heroATBs.Add (newATB);

			var newAtb = Instantiate (atbHeroTemplate);
			// Hero icons are placed under the same parent as the enemy template, so both sides
			// share one gauge.
			newAtb.transform.SetParent (atbEnemyTemplate.transform.parent);
			newAtb.transform.localScale = Vector3.one;
			newAtb.transform.localEulerAngles = new Vector3 (25f, -180f, 0f);
			newAtb.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
			newAtb.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = target.atbIconSprite;

			heroAtbIcon.Add (newAtb);

			heroAtbIcon [heroAtbIcon.Count - 1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (heroATBs [heroATBs.Count - 1] * 880, 0f);

            // Only heroes are moved back onto the current stage; revived enemies stay where they
            // are.
            target.GoToStage(stages[currStage].obj, 0);
			target.GetComponent<Animator> ().Play ("Idle", 0);
			target.GetComponent<Animator> ().SetBool ("isDead", false);
		} else if (deadEnemies.Contains (target)) {
			enemies.Add (target);
			deadEnemies.Remove (target);

			var newATB = UnityEngine.Random.Range (0, 100) * 58 / 9000f;
			enemyATBs.Add (newATB);

			var newAtb = Instantiate (atbEnemyTemplate);
			newAtb.transform.SetParent (atbEnemyTemplate.transform.parent);
			newAtb.transform.localScale = new Vector3 (.8f, -.8f, -.8f);
			newAtb.transform.localEulerAngles = new Vector3 (25f, -180f, 0f);
			newAtb.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
			newAtb.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = target.atbIconSprite;

			enemyAtbIcon.Add (newAtb);

			enemyAtbIcon [enemyAtbIcon.Count - 1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (enemyATBs [enemyATBs.Count - 1] * 880, 0f);

			target.GetComponent<Animator> ().Play ("Idle", 0);
			target.GetComponent<Animator> ().SetBool ("isDead", false);
		}

		target.GetComponent<HeroControl>().ShowBuffEfect("REVIVE", 0, false);
	}

	#region UI
	public void ShowLoading(){
		pnlLoading.SetActive (true);
	}

	public void DismissLoading(){
		pnlLoading.SetActive (false);
	}

	/// <summary>
	/// The ServerConnection is created on first use and then reused for every later post.
	/// </summary>
	public void SendAPI(string url, WWWForm content, ServerConnection.PostCompleteDelegate onComplete = null, ServerConnection.PostErrorDelegate onError = null){
		if (serconn == null) {
			serconn = new ServerConnection (this);
		}

		serconn.SendPost (url, content, onComplete, onError);
	}

    public delegate void ButtonDelegate();
    public void ShowError(string error, int errorcode = 0)
    {
		Debug.Log ("error");

        // When the pending callback is the ad reward, isAd is cleared so HandleShowResult will run
        // again when the error button is pressed.
        if (buttonDelegate == HandleShowResult)
        {
            isAd = false;
        }

        // A nonzero code not in the two-button list shows a fatal dialog whose button goes to the
        // title screen; any other error shows its raw text with no callback, except a failed ad
        // reward, whose button claims it again.
        if (errorcode != 0 && !MenuControl._current.twoBtnErrorCode.Contains(errorcode))
		{
			DismissLoading ();
			pnlError.SetActive (true);
			SetErrorCallback (GoToTitle);
			pnlError.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = WordingControl.GetLocalizedString ("HEAD_ERROR_01");

            // These codes show a localized body keyed by "SERVER_" plus the code.
            if (errorcode == 101 || errorcode == 121 || errorcode == 911)
            {
                pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
            } else if (errorcode == 111)
            {
                pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_MAINTENANCE_01");
                pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
            } else if (errorcode == 131) {
				// For code 131 the error text carries its own body, then optionally a heading
				// after a semicolon.
				pnlError.transform.GetChild (0).GetChild (1).GetComponent<Text> ().text = error.Split (';')[0];
				if (error.Split (';').Length > 1) {
					pnlError.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = error.Split (';') [1];
				}
			}
		}
		else
		{
            // A pending ad-reward callback is kept so the button retries the claim; any other
            // callback is cleared.
            if (buttonDelegate != HandleShowResult)
                SetErrorCallback(null);
			Debug.Log(error);
			pnlError.SetActive(true);
			pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error;
			DismissLoading();
		}
	}

    /// <summary>
    /// Waits 0.5 s, sets dlgt as the button callback only if it is non-null, then passes the
    /// message to the two-argument version.
    /// </summary>
    public void ShowError(ButtonDelegate dlgt, string error, int errorcode = 0) {
		LeanTween.delayedCall (.5f, delegate {
			if (dlgt != null) {
				SetErrorCallback (dlgt);
			}
			ShowError (error, errorcode);
		});
	}
    #endregion

	#region Button
	public void GoToTitle()
	{
		SceneManager.LoadScene("Splash");
	}

	public void SetAuto(bool isAuto){
		// Auto mode cannot change while locked or on the first tutorial level.
		if (isAutoLocked || (isTutorial && currLvl == 0)) {
			return;
		}

		this.isAuto = isAuto;

		if (isAuto) {
			btnAuto.GetComponent<Image> ().color = new Color (0f, .627451f, 1f, 1f);
			btnAuto.transform.GetChild (0).GetComponent<Text> ().color = Color.white;

			// Turning auto on clears isSpecial on every living hero.
			foreach (var hero in heroes) {
				hero.isSpecial = false;
			}
		} else {
			btnAuto.GetComponent<Image> ().color = new Color (0f, 1f, 1f, 1f);
			btnAuto.transform.GetChild (0).GetComponent<Text> ().color = Color.black;
		}

		// The choice is saved at once, so it carries over to later battles.
		SaveData._current.isAutoSkill = isAuto;
		SaveLoad.Save ();
	}

	public void ToggleAuto(){
		SetAuto (!isAuto);
	}
	#endregion

	#region Tutorial
    /// <summary>
    /// Each id closes its own tutorial step and performs the action it taught. Ids 5, 6 and 8 open
    /// the next step, while the others hide the panel and resume play. currTutorialSeq increases
    /// for every id once the tutorial is on, including 7, which has no branch.
    /// </summary>
    public void NextTutorial(int id)
    {
        if (!isTutorialOn)
        {
            return;
        }

        if(id == 0)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[0].SetActive(false);
            tutorials[1].SetActive(true);
        }

        if (id == 1)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[1].SetActive(false);
            SetTarget(enemies[1].gameObject);
        }

        if (id == 2)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[2].SetActive(false);
            QueueSpecial(1, 0);
        }

        if (id == 3)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[3].SetActive(false);
            // The QTA circle is resumed before the click is triggered.
            QTAControl._current.PauseCircle(false);
            QTAControl._current.OnQTAClicked();
        }

        if (id == 4)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[4].SetActive(false);
        }

        if (id == 5)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(true);
            tutorials[5].SetActive(false);
            tutorials[6].SetActive(true);
        }

        if(id == 6)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(true);
            tutorials[6].SetActive(false);
            tutorials[7].SetActive(true);
        }

        if (id == 8)
        {
            // Step 8 keeps the game paused while step 9 is shown.
            isTutorialPause = true;
            tutorials[8].SetActive(false);
            tutorials[9].SetActive(true);
        }

        if (id == 9)
        {
            isTutorialPause = false;
            pnlTutorial.SetActive(false);
            tutorials[9].SetActive(false);
            QTAControl._current.PauseCircle(false);
        }

        currTutorialSeq++;
    }
	#endregion

	/// <summary>
	/// Instance wrapper, so the static ApplySetting can be wired where an instance method is
	/// needed.
	/// </summary>
	public void ApplySetting2(){
		ApplySetting ();
	}

	/// <summary>
	/// Static so it can run with no battle loaded; the audio part runs only when a GameControl
	/// exists.
	/// </summary>
	public static void ApplySetting(){
		QualitySettings.SetQualityLevel (SaveData.GetCurrent ().graphics);

		SettingControlUI.ForceSetting ();
		if (_current != null) {
            if (_current.currBG != null) {
                _current.currBG.GetComponent<AudioSource>().volume = SaveData.GetCurrent().bgmVol;
            }
			foreach (var bgmSrc in _current.bgmSources) {
				bgmSrc.volume = SaveData.GetCurrent ().bgmVol;
			}

			foreach (var bgmSrc in _current.sfxSources) {
				bgmSrc.volume = SaveData.GetCurrent ().sfxVol;
			}
		}
	}

	/// <summary>
	/// When the app is sent to the background during a started battle that is neither won nor lost,
	/// the tutorial overlay is hidden and the pause menu opened.
	/// </summary>
	void OnApplicationPause(bool pauseStatus){
		if (pauseStatus == true) {
			if (!isWin) {
                if (!isCallLose)
                {
                    if (isStarted)
                    {
                        Debug.Log(pnlDefeat.activeSelf);
                        pnlTutorial.SetActive(false);
                        Pause(true);
                    }
                }
			}
		}
	}

	public void ShowAd(){
		ShowLoading ();
		AdManager._current.ShowRewardedVideo (_current.HandleShowResult);
	}

	/// <summary>
	/// The item points weight living heroes by team slot, 4, 2 and 1; for example, slots 0 and 2
	/// alive give 5. isAd blocks repeat claims until ShowError clears it.
	/// </summary>
	public void HandleShowResult(){
		if (!isAd) {
			var itempoint = 0;

			for (int i = 0; i < PlayerData.GetCurrent().GetTeam().Length; i++)
			{
				foreach (var hero in heroes)
				{
					if (PlayerData.GetCurrent().GetTeam()[i] == hero.charInvenidx)
					{
						if (!hero.isDead)
						{
							if (i == 0)
							{
								itempoint += 4;
							}

							if (i == 1)
							{
								itempoint += 2;
							}

							if (i == 2)
							{
								itempoint++;
							}
						}
					}
				}
			}

			// The callback and flag are set before the request, so a failed claim's error button
			// reruns this method.
			SetErrorCallback (this.HandleShowResult);
			isAd = true;
			PlayerData.GetCurrent().ExtraLoot(currPlanet, (currLvl % 20) + 1, itempoint, RecordExtraLoot, ShowError);
			pnlOverview.transform.GetChild (11).gameObject.SetActive (false);
		}
	}

    public bool IsPvpStatus() {
        return isPvp;
    }

    /// <summary>
    /// Draws random hero indices until it lands on a living hero.
    /// </summary>
    public void SetWinSpeaker() {
        heroNum = UnityEngine.Random.Range(0, heroes.Count);
        heroes[heroNum].isWinVoice = true;

        if (heroes[heroNum].isDead) {
            SetWinSpeaker();
        } else {
            return;
        }
    }

    /// <summary>
    /// Bound to the error dialog's button; does nothing when no callback is set.
    /// </summary>
    public void ErrorCallback() {
        if (buttonDelegate != null) {
            buttonDelegate();
        }
    }

    void SetErrorCallback(ButtonDelegate dlgt) {
        buttonDelegate = dlgt;
    }
}
