/*
 * Renders and drives a hero detail screen. OnEnable reads the hero at the static
 * currentHeroInvenIdx from PlayerData, resolves its template through MenuControl, and
 * RefreshDetail and ShowSkill fill in level, exp, stats, stars, equipment slots, skills and party
 * buttons. The static source field selects which team counts as current, which error handler
 * server calls use, and where back navigation returns. OnBackPressed closes the topmost open
 * sub-panel in a fixed priority order before leaving the screen. Callers must set
 * currentHeroInvenIdx and source before activating the GameObject, since OnEnable renders at once.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class HeroDetailControl : MonoBehaviour {
	/// <summary>
	/// Records which screen opened the detail view. It is read by RefreshDetail to pick the current
	/// team, by OnBackPressed to pick the return target, and by the team and leader calls to pick a
	/// team number and an error handler.
	/// </summary>
	public enum HeroDetailSource {
		adventure, dungeon, pvp
	}
	/// <summary>
	/// Assigned in Start and not cleared by this class, so other code reaches this screen through
	/// it.
	/// </summary>
	public static HeroDetailControl _current = null;
	/// <summary>
	/// Inventory id of the shown hero, read again by every method that needs the hero. Changing it
	/// and calling RefreshDetail updates the texts, but the 3D model is only rebuilt after OnEnable
	/// resets isCharLoaded.
	/// </summary>
	public static int currentHeroInvenIdx;
	public static HeroDetailSource source;

	[Header("Tabbing")]
	public GameObject pnlEquip;
	public GameObject pnlPowerUp;
	public GameObject pnlRankUp;
	public GameObject pnlTranscend;
	public GameObject pnlConfirmSell;
	private int tabIdx;
	/// <summary>
	/// These three party button panels are mutually exclusive; RefreshDetail activates exactly one
	/// of them.
	/// </summary>
	public GameObject pnlBtnOffParty;
	public GameObject pnlBtnOnParty;
	public GameObject pnlBtnOnOtherParty;

	[Header("Element")]
	public GameObject pnlEquipment;
	public GameObject charStage;
	public GameObject character;
	public GameObject pnlLeft;
	public GameObject pnlDetail;
	public GameObject pnlMainButton;

	[Header("Detail")]
	public Text txtTitle;
	public Text txtLvl;
	public Text txtLvlCap;
	public Image imgExp;
	public Text txtExp;
	public Image imgType;
	public Text txtType;
	public GameObject pnlStar;
	public Text txtAttack;
	public Text txtHP;
	public Text txtDef;
	public Text txtSpeed;
	public Text txtAttackPlus;
	public Text txtHPPlus;
	public Text txtDefPlus;
	public Text txtSpeedPlus;
	public Text txtRarity;
	public Button btnPowerUp;
	public Button btnRankUp;
	public Button btnTranscend;
	public GameObject imgLeader;

	[Header("Equipment")]
	public GameObject[] pnlEquipments;

	[Header("Skill")]
	public GameObject pnlSkill1;
	public GameObject pnlSkill2;
	public GameObject pnlSkillPasif;
	public GameObject pnlSkillLeader;
	public GameObject pnlSkillDetail;

	/// <summary>
	/// Cached by RefreshDetail; SellHero reads it for the name, so it needs a prior refresh.
	/// </summary>
	private CharacterStatus charStatus;
	/// <summary>
	/// Guards the model spawn so that repeated RefreshDetail calls reuse the existing model.
	/// </summary>
	private bool isCharLoaded;
	/// <summary>
	/// While false, device back presses are ignored. This class only ever clears it, and only
	/// during tutorial steps.
	/// </summary>
	private bool isBackAvailable = true;

	// Use this for initialization
	void Start () {
		_current = this;
	}

	void Update() {
		// Passes true so the tutorial lock and the power-up rule in OnBackPressed treat this as a
		// device back press.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			OnBackPressed(true);
		}
	}

	/// <summary>
	/// Zooms the camera to 20 FOV, cancels slot-selection mode on any hero list that exists, and
	/// hides loading, power-up and skill detail. It then turns the stage to 150 degrees of yaw and
	/// shows the detail layout. isCharLoaded is reset before RefreshDetail so that the call spawns
	/// a fresh model.
	/// </summary>
	void OnEnable() {
		MenuControl._current.mainCamera.GetComponent<Camera>().fieldOfView = 20;
		if(HeroListControl._current != null)
			HeroListControl._current.isSelectingSlot = false;
		if (HeroListPvpControl._current != null)
			HeroListPvpControl._current.isSelectingSlot = false;
		if(HeroListDungeonControl._current != null)
			HeroListDungeonControl._current.isSelectingSlot = false;
		MenuControl._current.pnlLoading.SetActive(false);
		pnlPowerUp.SetActive(false);
		pnlSkillDetail.SetActive(false);
		isCharLoaded = false;
		charStage.transform.localEulerAngles = Vector3.up * 150.0f;
		pnlEquipment.SetActive(false);
		pnlLeft.SetActive(true);
		pnlDetail.SetActive(true);
		RefreshDetail();
	}

	/// <summary>
	/// Closes any open skill detail and restores the 60 FOV. Both steps are skipped when no
	/// MenuControl is current.
	/// </summary>
	void OnDisable() {
		if(MenuControl._current != null) {
			pnlSkillDetail.GetComponent<SkillDetailControl>().CloseSkill();
			MenuControl._current.mainCamera.GetComponent<Camera>().fieldOfView = 60;
		}
	}

	/// <summary>
	/// Returns without changes when the inventory id no longer maps to a hero.
	/// </summary>
	public void RefreshDetail() {
		int heroInvenIdx = currentHeroInvenIdx;
		charStatus = PlayerData.GetCurrent().GetCharByInvenId(heroInvenIdx);
		if(charStatus == null)
			return;

		CharacterData characterData = MenuControl._current.charTemplate.GetCharByCode(charStatus.charCode);
		int costumeIdx = charStatus.costumeid;
		// Splits plus exp into fifths of the cap for this rarity and star, using integer division.
		// For example, if the cap is 1000 each step is 200, so plusexp 450 gives 2 and the title
		// shows "+2".
		int plusExpLevel = charStatus.plusexp / (ExpTable.GetPlusExp(characterData.rarity, characterData.star) / 5);
		int transcendLvl = charStatus.transcendstat;

		txtTitle.text = "   " + characterData.nama + (plusExpLevel > 0 ? " +" + plusExpLevel : string.Empty);
		int currLvl = 0;
		float currExp = 0.0f;
		PlayerData.GetCurrent().GetCharLevel(heroInvenIdx, out currLvl, out currExp);
		// Treats the exp table as cumulative: the span of the current level is entry currLvl minus
		// entry currLvl-1. For example, 300 - 200 gives 100 exp needed.
		int reqExp = ExpTable.GetTable(characterData.star)[currLvl] - ExpTable.GetTable(characterData.star)[currLvl - 1];

		// Certain tutorial sequence/index pairs show tutorial step 2 and lock device back.
		// Sequence 1 locks back whatever the index is.
		if(MenuControl._current.currTutorialSeq == 2
			&& PlayerData._current.currTutorialIdx == 0) {
			isBackAvailable = false;
			MenuControl._current.ShowTutorial(2);
		}
		if(MenuControl._current.currTutorialSeq == 1
			&& PlayerData._current.currTutorialIdx == 1) {
			isBackAvailable = false;
			MenuControl._current.ShowTutorial(2);
		}
		if(MenuControl._current.currTutorialSeq == 1) {
			isBackAvailable = false;
		}
		if(MenuControl._current.currTutorialSeq == 2
			&& PlayerData._current.currTutorialIdx == 3) {
			isBackAvailable = false;
			MenuControl._current.ShowTutorial(2);
		}

		// Power-up stays available until all five plus-exp steps are filled.
		if (plusExpLevel < 5) {
			btnPowerUp.interactable = true;
		} else {
			btnPowerUp.interactable = false;
		}

		// Transcending is offered while transcendstat is below the star count, for 1 to 3 stars.
		// Otherwise the button only becomes non-interactable; it is never hidden here.
		if((characterData.star == 1 && transcendLvl < 1) || (characterData.star == 2 && transcendLvl < 2) || (characterData.star == 3 && transcendLvl < 3)) {
			btnTranscend.gameObject.SetActive(true);
			btnTranscend.interactable = true;
		} else {
			btnTranscend.interactable = false;
		}

		// A 3-star hero cannot rank up. A 1- or 2-star hero needs level 30 and +5, so a 2-star at
		// level 30 with +5 is enabled, while the same hero at level 29 is not.
		if(characterData.star == 3) {
			btnRankUp.interactable = false;
		} else if((characterData.star == 1 && currLvl == 30 && plusExpLevel == 5) || (characterData.star == 2 && currLvl == 30 && plusExpLevel == 5)) {
			btnRankUp.interactable = true;
		} else {
			btnRankUp.interactable = false;
		}

		// Rarity text key and color index 0 to 3 follow Common, Uncommon, Rare, Epic. Any other
		// rarity leaves the previous text and color in place.
		if(characterData.rarity == CharacterData.Rarity.Common) {
			txtRarity.text = WordingControl.GetLocalizedString("DESC_RTY_01");
			txtRarity.color = MenuControl._current.rarityColors[0];
		}
		if(characterData.rarity == CharacterData.Rarity.Uncommon) {
			txtRarity.text = WordingControl.GetLocalizedString("DESC_RTY_02");
			txtRarity.color = MenuControl._current.rarityColors[1];
		}
		if(characterData.rarity == CharacterData.Rarity.Rare) {
			txtRarity.text = WordingControl.GetLocalizedString("DESC_RTY_03");
			txtRarity.color = MenuControl._current.rarityColors[2];
		}
		if(characterData.rarity == CharacterData.Rarity.Epic) {
			txtRarity.text = WordingControl.GetLocalizedString("DESC_RTY_04");
			txtRarity.color = MenuControl._current.rarityColors[3];
		}

		txtLvl.text = "Lv." + currLvl;
		// currExp is a float, so this is real division: 50 of 100 gives a half-filled bar.
		imgExp.fillAmount = currExp / reqExp;
		txtExp.text = string.Format("{0:#,0}/{1:#,0}", (int)currExp, reqExp);
		// The level cap shown is fixed at 30, the same level the rank-up check requires.
		txtLvlCap.text = " /" + 30;

		// Spawns the model once per enable. If the stage already holds two children, the second (a
		// previous model) is destroyed first, leaving child 0 as the stage's own object.
		if (!isCharLoaded) {
			isCharLoaded = true;
			if(charStage.transform.childCount == 2) {
				Destroy(charStage.transform.GetChild(1).gameObject);
			}
			// A non-zero costume adds a "_<costume>" suffix, for example "_2", to the prefab name.
			// The animator name drops the prefab name's last three characters and adds the same
			// suffix.
			character = Instantiate(BundlesReferences.LoadAssetOnBundle("prefab", characterData.prefabName + (costumeIdx == 0 ? string.Empty : "_" + costumeIdx)) as GameObject);
			character.GetComponent<Animator>().runtimeAnimatorController = BundlesReferences.LoadAssetOnBundle("animatoridle", characterData.prefabName.Substring(0, characterData.prefabName.Length-3) + (costumeIdx == 0 ? string.Empty : "_" + costumeIdx)) as RuntimeAnimatorController;
			character.transform.SetParent(charStage.transform);
			// Scale, rotation and position match SetCharacterBack, so both place the model
			// identically.
			character.transform.localScale = Vector3.one * character.GetComponent<HeroControl>().realSize;
			character.transform.localEulerAngles = Vector3.zero;
			character.transform.localPosition = Vector3.zero;
			character.GetComponent<Animator>().enabled = true;
		}

		// The icon array is indexed by the enum's integer value. The text keys do not follow that
		// order: Generalist uses the fourth key.
		imgType.GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)characterData.tipe];
		if(characterData.tipe == CharacterData.Tipe.Attacker) {
			txtType.text = WordingControl.GetLocalizedString("DESC_CLASS_01");
		}
		if(characterData.tipe == CharacterData.Tipe.Generalist) {
			txtType.text = WordingControl.GetLocalizedString("DESC_CLASS_04");
		}
		if(characterData.tipe == CharacterData.Tipe.Tank) {
			txtType.text = WordingControl.GetLocalizedString("DESC_CLASS_02");
		}
		if(characterData.tipe == CharacterData.Tipe.Support) {
			txtType.text = WordingControl.GetLocalizedString("DESC_CLASS_03");
		}

		// Shows the first `star` of five slots. The first transcendstat of those use the transcend
		// sprite. For example, star 3 with transcend 1 gives slot 0 transcended, slots 1 and 2
		// normal, and slots 3 and 4 hidden.
		for(int i = 0; i < 5; i++) {
			if(i < characterData.star) {
				if(charStatus.transcendstat > i) {
					pnlStar.transform.GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
				} else {
					pnlStar.transform.GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
				}
				pnlStar.transform.GetChild(i).gameObject.SetActive(true);
			} else {
				pnlStar.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		// Flat bonuses from equipment, costume and transcend are summed here and added after the
		// level and plus-exp scaling.
		int addAtt = 0;
		int addHP = 0;
		int addDef = 0;
		int addSpd = 0;
		for(int i = 0; i < 5; i++) {
			// A slot counts as filled when it lies within the equip array and its id is 0 or more.
			// Otherwise the else branch shows the empty visual.
			if(i < charStatus.equip.Length && charStatus.equip[i] >= 0) {
				pnlEquipments[i].transform.GetChild(0).gameObject.SetActive(false);
				pnlEquipments[i].transform.GetChild(1).gameObject.SetActive(true);

				if(charStatus.equip[i] >= 0 && PlayerData.GetCurrent().GetItemByInvenId(charStatus.equip[i]) != null) {
					string itemCode = PlayerData.GetCurrent().GetItemByInvenId(charStatus.equip[i]).itemCode;
					// A template icon with no loaded sprite falls back to the "00" entry.
					if(MenuControl._current.itemIcons.ContainsKey(MenuControl._current.itemTemplate.GetItemByCode(itemCode).icon)) {
						pnlEquipments[i].transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.itemIcons[MenuControl._current.itemTemplate.GetItemByCode(itemCode).icon];
					} else {
						pnlEquipments[i].transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.itemIcons["00"];
					}
					pnlEquipments[i].GetComponent<Image>().sprite = MenuControl._current.itemRarityBGs[(int)MenuControl._current.itemTemplate.GetItemByCode(itemCode).rarity];
				} else {
					// An id with no inventory item keeps the filled layout but shows the fallback
					// icon and the Impossible rarity background.
					pnlEquipments[i].transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.itemIcons["00"];
					pnlEquipments[i].GetComponent<Image>().sprite = MenuControl._current.itemRarityBGs[(int)Item.ItemRarity.Impossible];
				}

				// An equip id with no inventory item adds no bonus, matching the branch above.
				if(PlayerData.GetCurrent().GetItemByInvenId(charStatus.equip[i]) == null)
					continue;
				// Each item's STR, HP, DEF and SPD is truncated to int before it is summed.
				Item equippingItem = MenuControl._current.itemTemplate.GetItemByCode(PlayerData.GetCurrent().GetItemByInvenId(charStatus.equip[i]).itemCode);
				addAtt += (int)equippingItem.STR;
				addHP += (int)equippingItem.HP;
				addDef += (int)equippingItem.DEF;
				addSpd += (int)equippingItem.SPD;
			} else {
				pnlEquipments[i].GetComponent<Image>().sprite = MenuControl._current.itemRarityBGs[(int)Item.ItemRarity.Impossible];
				pnlEquipments[i].transform.GetChild(0).gameObject.SetActive(true);
				pnlEquipments[i].transform.GetChild(1).gameObject.SetActive(false);
			}
		}
		if(costumeIdx != 0) {
			// Costume and transcend templates are keyed by the hero code without its last three
			// characters, plus the costume index or transcend level.
			CostumeDetail costumeData = MenuControl._current.costumeList.GetCostumeDetail(characterData.code.Substring(0, characterData.code.Length - 3), costumeIdx);
			addAtt += costumeData.att;
			addHP += costumeData.hp;
			addDef += costumeData.def;
			addSpd += costumeData.spd;
		}
		if(transcendLvl != 0) {
			TransStat transcendData = MenuControl._current.transcendList.GetTranscendByCode(characterData.code.Substring(0,characterData.code.Length-3), transcendLvl);
			addAtt += transcendData.str;
			addHP += transcendData.hp;
			addDef += transcendData.def;
			addSpd += transcendData.spd;
		}

		// Stat = (base + growth × (level − 1)) × (1 + 0.1 × plus level) + flat bonus. For example,
		// base 100, growth 5, level 11, +2 and a bonus of 20 gives 150 × 1.2 + 20 = 200. Speed
		// skips the plus-exp multiplier.
		txtAttack.text = string.Format("{0:#,0}", ((characterData.STRB + characterData.STRG01 * (currLvl - 1)) * (1 + plusExpLevel * 0.1f) + addAtt));
		txtHP.text = string.Format("{0:#,0}", ((characterData.HPB + characterData.HPG01 * (currLvl - 1)) * (1 + plusExpLevel * 0.1f) + addHP));
		txtDef.text = string.Format("{0:#,0}", ((characterData.DEFB + characterData.DEFG01 * (currLvl - 1)) * (1 + plusExpLevel * 0.1f) + addDef));
		txtSpeed.text = string.Format("{0:#,0}", (characterData.SPDB + characterData.SPDG01 * (currLvl - 1) + addSpd));

		// The "+" texts show only the flat bonuses, not the gain from the plus-exp multiplier.
		txtAttackPlus.text = string.Format("(+{0:#,0})", (addAtt));
		txtHPPlus.text = string.Format("(+{0:#,0})", (addHP));
		txtDefPlus.text = string.Format("(+{0:#,0})", (addDef));
		txtSpeedPlus.text = string.Format("(+{0:#,0})", (addSpd));

		ShowSkill();

		// isInTeam is set when the hero is in any of the five teams. isInCurrTeam is set only for
		// the team tied to source: teamA, teamB or teamC by currTeam 0, 1 or 2 for adventure,
		// teamDG for dungeon and teamPvP for pvp. For example, an adventure view with currTeam 1
		// and the hero only in teamA shows the other-party panel.
		bool isInTeam = false;
		bool isInCurrTeam = false;

		foreach(int idx in PlayerData.GetCurrent().teamA) {
			if(idx == heroInvenIdx) {
				isInTeam = true;
				if(source == HeroDetailSource.adventure && SaveData._current.currTeam == 0) {
					isInCurrTeam = true;
				}
			}
		}
		foreach(int idx in PlayerData.GetCurrent().teamB) {
			if(idx == heroInvenIdx) {
				isInTeam = true;
				if(source == HeroDetailSource.adventure && SaveData._current.currTeam == 1) {
					isInCurrTeam = true;
				}
			}
		}
		foreach(int idx in PlayerData.GetCurrent().teamC) {
			if(idx == heroInvenIdx) {
				isInTeam = true;
				if(source == HeroDetailSource.adventure && SaveData._current.currTeam == 2) {
					isInCurrTeam = true;
				}
			}
		}
		foreach (int idx in PlayerData.GetCurrent().teamDG) {
			if(idx == heroInvenIdx) {
				isInTeam = true;
				if(source == HeroDetailSource.dungeon) {
					isInCurrTeam = true;
				}
			}
		}
		foreach (int idx in PlayerData.GetCurrent().teamPvP) {
			if(idx == heroInvenIdx) {
				isInTeam = true;
				if(source == HeroDetailSource.pvp) {
					isInCurrTeam = true;
				}
			}
		}

		if(isInCurrTeam) {
			pnlBtnOffParty.SetActive(false);
			pnlBtnOnParty.SetActive(true);
			pnlBtnOnOtherParty.SetActive(false);
		} else if(isInTeam) {
			pnlBtnOffParty.SetActive(false);
			pnlBtnOnParty.SetActive(false);
			pnlBtnOnOtherParty.SetActive(true);
		} else {
			pnlBtnOffParty.SetActive(true);
			pnlBtnOnParty.SetActive(false);
			pnlBtnOnOtherParty.SetActive(false);
		}

		imgLeader.SetActive(PlayerData.GetCurrent().GetCharByInvenId(heroInvenIdx).isLeader);
	}

	/// <summary>
	/// Puts the model back under the stage with its spawn transform; does nothing when no model
	/// exists.
	/// </summary>
	public void SetCharacterBack() {
		if(character != null) {
			character.transform.SetParent(charStage.transform);
			character.transform.localScale = Vector3.one * character.GetComponent<HeroControl>().realSize;
			character.transform.localEulerAngles = Vector3.zero;
			character.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Drag handler: the horizontal pointer delta is used directly as degrees of yaw, with its sign
	/// flipped.
	/// </summary>
	public void RotateStage(BaseEventData bed) {
		PointerEventData ped = (PointerEventData)bed;
		charStage.transform.localEulerAngles += Vector3.up * -ped.delta.x;
	}

	/// <summary>
	/// Swaps the detail layout for the equipment panel, hiding the left side, detail and main
	/// buttons. At tutorial sequence 2, index 0, it shows step 3 and locks device back.
	/// </summary>
	public void OpenEquipment() {
		if(MenuControl._current.currTutorialSeq == 2
			&& PlayerData._current.currTutorialIdx == 0) {
			isBackAvailable = false;
			MenuControl._current.ShowTutorial(3);
		}

		pnlEquipment.SetActive(true);
		pnlLeft.SetActive(false);
		pnlDetail.SetActive(false);
		pnlMainButton.SetActive(false);
		MenuControl._current.PlayAudioClick(0);
	}

	/// <summary>
	/// Runs a non-device back after the delay via LeanTween, so the tutorial lock does not block
	/// it.
	/// </summary>
	public void OnBackPressed(float delay) {
		LeanTween.delayedCall(delay, () => {
			OnBackPressed(false);
		});
	}

	public void OnBackPressed(bool isBackDevice) {
		// Back is ignored entirely while the rank-up panel is active, and this check comes before
		// all others.
		if(pnlRankUp.activeSelf) {
			return;
		}

		if (isBackDevice && !isBackAvailable)
			return;

		if (MenuControl._current.pnlShop.activeSelf)
			return;

		// Only the first open layer matching this order is closed per press: error, help, sell
		// confirmation, power-up, transcend, rank-up, equipment. When none is open, the screen is
		// left.
		if(MenuControl._current.pnlError.activeSelf) {
			MenuControl._current.DismissError();
		} else if(MenuControl._current.pnlHelp.activeSelf) {
			MenuControl._current.CloseHelpMenu();
		} else if(pnlConfirmSell.activeSelf) {
			pnlConfirmSell.SetActive(false);
		} else if(pnlPowerUp.activeInHierarchy) {
			// A device back always goes through here, while a UI back also needs the power-up
			// panel's own flag. The nested error or confirmation is closed before the panel
			// itself.
			if (isBackDevice || pnlPowerUp.GetComponent<HeroPowerUpControl>().isBackAvalaible) {
				if (MenuControl._current.pnlError.activeSelf) {
					MenuControl._current.DismissError();
				} else if (pnlPowerUp.GetComponent<HeroPowerUpControl>().pnlConfirmation.activeSelf) {
					pnlPowerUp.GetComponent<HeroPowerUpControl>().CloseConfirmation();
				} else {
					ClosePowerUpPanel();
				}
			}
		} else if(pnlTranscend.activeInHierarchy) {
			// Closing the transcend confirmation restores the window and header instead of closing
			// the panel.
			if(HeroTranscendControl._current.pnlConfirmation.activeSelf) {
				HeroTranscendControl._current.pnlConfirmation.SetActive(false);
				HeroTranscendControl._current.TranscendWindowPanel.SetActive(true);
				HeroTranscendControl._current.transcendHeader.SetActive(true);
			} else
				CloseTranscendPanel();
		} else if(pnlRankUp.activeInHierarchy) {
			CloseRankUpPanel();
		}else if(pnlEquipment.activeInHierarchy) {
			// Works only while the equipment panel allows it. It closes sell confirmation, then
			// item detail, and only then returns to the detail layout.
			if(pnlEquipment.GetComponent<HeroEquipmentControl>().isBackAvalaible) {
				if(pnlEquipment.GetComponent<HeroEquipmentControl>().pnlConfirmSell.activeSelf) {
					pnlEquipment.GetComponent<HeroEquipmentControl>().pnlConfirmSell.SetActive(false);
				} else if(pnlEquipment.GetComponent<HeroEquipmentControl>().pnlItemDetail.activeSelf) {
					pnlEquipment.GetComponent<HeroEquipmentControl>().pnlItemDetail.SetActive(false);
				} else {
					pnlEquipment.SetActive(false);
					pnlLeft.SetActive(true);
					pnlDetail.SetActive(true);
					pnlMainButton.SetActive(true);
				}
			}
		} else if(source == HeroDetailSource.adventure) {
			// Adventure returns through MenuControl with the list's team-preview flag. Pvp and
			// dungeon deactivate this object instead, which triggers OnDisable and restores the
			// camera.
			MenuControl._current.OpenCharacters(HeroListControl.isFromTeamPreview);
		} else if(source == HeroDetailSource.pvp) {
			if (PvPUIControl._current != null) {
				PvPUIControl._current.Show ();
				HeroListPvpControl._current.RefreshTeam ();
			}
			gameObject.SetActive(false);
		}else {
			if(DungeonUIControl._current != null) {
				DungeonUIControl._current.RefreshTeam();
				// Restores the dungeon canvas group to fully visible, clickable and
				// raycast-blocking before this screen hides.
				DungeonUIControl._current.GetComponent<CanvasGroup>().alpha = 1f;
				DungeonUIControl._current.GetComponent<CanvasGroup>().interactable = true;
				DungeonUIControl._current.GetComponent<CanvasGroup>().blocksRaycasts = true;
				HeroListDungeonControl._current.RefreshTeam();
			}
			gameObject.SetActive(false);
			MenuControl._current.ShowCockpit();
		}
	}

	public void OpenPowerUpPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlPowerUp.SetActive(true);
	}

	/// <summary>
	/// Closing power-up or transcend re-shows the main buttons hidden by the equipment view;
	/// closing rank-up does not.
	/// </summary>
	public void ClosePowerUpPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlPowerUp.SetActive(false);
		pnlMainButton.SetActive(true);
	}

	public void OpenTranscendPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlTranscend.SetActive(true);
	}

	public void CloseTranscendPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlTranscend.SetActive(false);
		pnlMainButton.SetActive(true);
	}

	public void OpenRankUpPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlRankUp.SetActive(true);
	}

	public void CloseRankUpPanel() {
		MenuControl._current.PlayAudioClick(0);
		pnlRankUp.SetActive(false);
	}

	/// <summary>
	/// Shows the confirm dialog with the hero name in its first grandchild text; charStatus must
	/// already be set by RefreshDetail.
	/// </summary>
	public void SellHero() {
		pnlConfirmSell.SetActive(true);
		CharacterData charTemp = MenuControl._current.charTemplate.GetCharByCode(charStatus.charCode);
		pnlConfirmSell.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = charTemp.nama;
	}

	public void ConfirmSell() {
		// Registered as the error retry callback before the request, so retrying repeats the sale.
		MenuControl._current.SetErrorCallback(ConfirmSell);
		PlayerData._current.SellHero(currentHeroInvenIdx, SellSuccess, MenuControl._current.ShowError);
	}

	/// <summary>
	/// Returns to the hero list, hides power-up and plays the confirm dialog's close animation.
	/// </summary>
	private void SellSuccess(string result) {
		MenuControl._current.OpenCharacters();
		pnlPowerUp.SetActive(false);
		pnlConfirmSell.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
	}

	/// <summary>
	/// Fills four skill slots from skillLevel entries 0 to 3, hiding any slot whose code is empty.
	/// Child 0/0 is the icon, with a "00" fallback. Child 0/1 is an overlay hidden once star
	/// reaches 1, 2 or 3 for skill 1, skill 2 and passive, so a 2-star hero shows it only on
	/// passive. The leader slot has no overlay step.
	/// </summary>
	private void ShowSkill() {
		int heroInvenIdx = currentHeroInvenIdx;
		string heroCode = PlayerData.GetCurrent().GetCharByInvenId(heroInvenIdx).charCode;
		CharacterData heroTemp = MenuControl._current.charTemplate.GetCharByCode(heroCode);
		Skill skill = null;
		int skillLevel = 0;

		if(heroTemp.skill1 != string.Empty) {
			pnlSkill1.gameObject.SetActive(true);
			skillLevel = PlayerData._current.GetCharByInvenId(heroInvenIdx).skillLevel[0];
			skill = MenuControl._current.skillList.GetSkillDetail(heroTemp.skill1, skillLevel);
			if(MenuControl._current.skillIcon.ContainsKey(skill.icon)) {
				pnlSkill1.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon[skill.icon];
			} else {
				pnlSkill1.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon["00"];
			}
			if(heroTemp.star >= 1) {
				pnlSkill1.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			} else {
				pnlSkill1.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
			}
			SetSkillDetailListener(pnlSkill1.GetComponent<Button>(), heroTemp.skill1);
		} else {
			pnlSkill1.gameObject.SetActive(false);
		}

		if(heroTemp.skill2 != null && heroTemp.skill2 != string.Empty) {
			pnlSkill2.gameObject.SetActive(true);
			skillLevel = PlayerData._current.GetCharByInvenId(heroInvenIdx).skillLevel[1];
			skill = MenuControl._current.skillList.GetSkillDetail(heroTemp.skill2, skillLevel);
			if(MenuControl._current.skillIcon.ContainsKey(skill.icon)) {
				pnlSkill2.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon[skill.icon];
			} else {
				pnlSkill2.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon["00"];
			}
			if(heroTemp.star >= 2) {
				pnlSkill2.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			} else {
				pnlSkill2.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
			}
			SetSkillDetailListener(pnlSkill2.GetComponent<Button>(), heroTemp.skill2);
		} else {
			pnlSkill2.gameObject.SetActive(false);
		}

		if(heroTemp.skillPasif != null && heroTemp.skillPasif != string.Empty) {
			pnlSkillPasif.gameObject.SetActive(true);
			skillLevel = PlayerData._current.GetCharByInvenId(heroInvenIdx).skillLevel[2];
			skill = MenuControl._current.skillList.GetSkillDetail(heroTemp.skillPasif, skillLevel);
			if(MenuControl._current.skillIcon.ContainsKey(skill.icon)) {
				pnlSkillPasif.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon[skill.icon];
			} else {
				pnlSkillPasif.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon["00"];
			}
			if(heroTemp.star >= 3) {
				pnlSkillPasif.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
			} else {
				pnlSkillPasif.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
			}
			SetSkillDetailListener(pnlSkillPasif.GetComponent<Button>(), heroTemp.skillPasif);
		} else {
			pnlSkillPasif.gameObject.SetActive(false);
		}

		if(heroTemp.skillLeader != null && heroTemp.skillLeader != string.Empty) {
			pnlSkillLeader.gameObject.SetActive(true);
			skillLevel = PlayerData._current.GetCharByInvenId(heroInvenIdx).skillLevel[3];
			skill = MenuControl._current.skillList.GetSkillDetail(heroTemp.skillLeader, skillLevel);
			if(MenuControl._current.skillIcon.ContainsKey(skill.icon)) {
				pnlSkillLeader.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon[skill.icon];
			} else {
				pnlSkillLeader.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon["00"];
			}
			SetSkillDetailListener(pnlSkillLeader.GetComponent<Button>(), heroTemp.skillLeader);
		} else {
			pnlSkillLeader.gameObject.SetActive(false);
		}
	}

	public void SetSkillDetailListener(Button btn, string code) {
		// Clearing first keeps repeated refreshes from stacking handlers. The lambda captures this
		// call's code.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(() => {
			pnlSkillDetail.GetComponent<SkillDetailControl>().OpenSkill(code);
		});
	}

	/// <summary>
	/// Arms slot selection on the list matching source, then leaves through a UI back press so the
	/// tutorial lock cannot stop it.
	/// </summary>
	public void JoinParty() {
		if(source == HeroDetailSource.adventure) {
			HeroListControl._current.isSelectingSlot = true;
		}
		if(source == HeroDetailSource.pvp) {
			HeroListPvpControl._current.isSelectingSlot = true;
		}
		if(source == HeroDetailSource.dungeon) {
			HeroListDungeonControl._current.isSelectingSlot = true;
		}
		OnBackPressed(false);
	}

	public void RemoveFromCurrTeam() {
		int heroInvenIdx = currentHeroInvenIdx;
		int slotIdx = -1;
		for(int i = 0; i < 3; i++) {
			if(PlayerData.GetCurrent().GetTeam()[i] == heroInvenIdx) {
				slotIdx = i;
			}
		}
		// Registered as the retry callback before the request.
		MenuControl._current.SetErrorCallback(RemoveFromCurrTeam);
		if(source == HeroDetailSource.dungeon) {
			// Team numbers passed here are 4 for dungeon, 5 for pvp, and currTeam + 1 (1 to 3) for
			// adventure, each with -1 alongside the hero id. The dungeon view reports errors
			// through PlanetChooseControl.
			PlayerData._current.SetTeamComp(4, -1, currentHeroInvenIdx, RemoveFromTeamSuccess, PlanetChooseControl._current.ShowError);
		} else if(source == HeroDetailSource.pvp) {
			PlayerData._current.SetTeamComp(5, -1, currentHeroInvenIdx, RemoveFromTeamSuccess, MenuControl._current.ShowError);
		} else {
			PlayerData._current.SetTeamComp(SaveData._current.currTeam + 1, -1, currentHeroInvenIdx, RemoveFromTeamSuccess, MenuControl._current.ShowError);
		}
	}

	/// <summary>
	/// Removes the hero through RemoveTeam without naming a team; only the error handler depends on
	/// source.
	/// </summary>
	public void RemoveFromTeam() {
		MenuControl._current.SetErrorCallback(RemoveFromTeam);
		if(source == HeroDetailSource.dungeon) {
			PlayerData._current.RemoveTeam(currentHeroInvenIdx, RemoveFromTeamSuccess, PlanetChooseControl._current.ShowError);
		} else {
			PlayerData._current.RemoveTeam(currentHeroInvenIdx, RemoveFromTeamSuccess, MenuControl._current.ShowError);
		}
	}

	/// <summary>
	/// Success only refreshes player data; this screen's texts are not redrawn here.
	/// </summary>
	private void RemoveFromTeamSuccess(string s) {
		MenuControl._current.RefreshPlayerData();
	}

	public void SetLeader() {
		int heroInvenIdx = currentHeroInvenIdx;

		// The form carries userid, inventoryid (any negative id is sent as -1), devicetype and
		// secret, and is posted to the setleader endpoint under ServerConnection.hosturl.
		WWWForm sendData = new WWWForm();
		sendData.AddField("userid", PlayerData.GetCurrent().userid);
		if(heroInvenIdx >= 0) {
			sendData.AddField("inventoryid", heroInvenIdx);
		} else {
			sendData.AddField("inventoryid", -1);
		}
		sendData.AddField("devicetype", PlayerData.GetDevice());
		sendData.AddField("secret", PlayerData.GetCurrent().secret);
		MenuControl._current.SetErrorCallback(SetLeader);
		if(source == HeroDetailSource.dungeon) {
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/setleader.php", sendData, SetLeaderSuccess, PlanetChooseControl._current.ShowError);
		} else {
			MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/hero/setleader.php", sendData, SetLeaderSuccess, MenuControl._current.ShowError);
		}
	}

	/// <summary>
	/// Refreshes only when result is 1 and the app version status is 1. A bad status is shown with
	/// that status as the code, with the player's custom message for 131. Otherwise errorcode 911
	/// is passed through with an empty message, and anything else shows the raw response with code
	/// 0.
	/// </summary>
	private void SetLeaderSuccess(string result) {
		Debug.Log(result);
		JSONNode N = JSONNode.Parse(result);

		int appStatus = PlayerData.GetCurrent().ServerStatus(N["appver"].ToString());
		if(N["result"].AsInt == 1 && appStatus == 1) {
			MenuControl._current.RefreshPlayerData();
		} else {
			if(appStatus != 1) {
				if(appStatus == 131) {
					MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, appStatus);
				} else {
					MenuControl._current.ShowError(null, string.Empty, appStatus);
				}
			} else {
				if(N["errorcode"].AsInt == 911) {
					MenuControl._current.ShowError(null, string.Empty, N["errorcode"].AsInt);
				} else {
					MenuControl._current.ShowError(null, "Error setting leader: " + result, 0);
				}
			}
		}
	}
}
