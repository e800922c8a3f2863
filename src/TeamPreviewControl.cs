/*
 * Shows one of three saved teams as three hero cards plus the leader's skill. OnEnable registers
 * the static _current and reloads the team index saved in SaveData. SwitchTeam stores a new index
 * back there, disables that team's button and calls RefreshTeam. RefreshTeam rebuilds every card
 * from PlayerData and MenuControl._current. isTeamOk ends true when at least one slot holds a
 * hero.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamPreviewControl : MonoBehaviour {
	public static TeamPreviewControl _current;
	public Button btnTeamA;
	public Button btnTeamB;
	public Button btnTeamC;
	public GameObject slot1;
	public GameObject slot2;
	public GameObject slot3;
	public GameObject pnlLeaderSkill;
	public Sprite[] typeIcon;
	/// <summary>
	/// Team index 0 to 2, matching btnTeamA to btnTeamC.
	/// </summary>
	private int currTeam;
	public bool isTeamOk;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable() {
		_current = this;
		currTeam = SaveData.GetCurrent().currTeam;
		SwitchTeam(currTeam);
	}

	public void RefreshTeam () {
		
		isTeamOk = false;
		// Slots 0 to 2 map to slot1 to slot3. A member id below zero marks an empty slot, which
		// gets the empty card art and has its card details hidden.
		for (int i = 0; i < 3; i++) {
			GameObject tempSlot = null;
			if(i == 0)
				tempSlot = slot1;
			if(i == 1)
				tempSlot = slot2;
			if(i == 2)
				tempSlot = slot3;

			if(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)>=0){
				isTeamOk = true;
				tempSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
				tempSlot.transform.GetChild(0).gameObject.SetActive(true);
				CharacterData chardata = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).charCode);
				int costumeId = PlayerData.GetCurrent().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, i)).costumeid;
				// Three star images are shown up to the hero's star count. A star uses the
				// transcend sprite when transcendstat exceeds its index, so star 3 with
				// transcendstat 1 gives one transcend star and two plain ones.
				for(int j = 0; j < 3; j++) {
					if(j < chardata.star) {
						if(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).transcendstat > j) {
							tempSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
						} else {
							tempSlot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
						}
						tempSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
					} else {
						tempSlot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
					}
				}

				// The portrait lookup falls back in order: first the key icon_costumeId when
				// costumeId is non-zero, then the base icon, then the "00" entry.
				if (MenuControl._current.charIcon.ContainsKey (chardata.icon)) {
					if (costumeId != 0 && MenuControl._current.charIcon.ContainsKey (chardata.icon + "_" + costumeId)) {
						tempSlot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [chardata.icon + "_" + costumeId];
					} else {
						tempSlot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [chardata.icon];
					}
				} else {
					tempSlot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
				}

				tempSlot.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)chardata.rarity];
				tempSlot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)chardata.tipe];
				tempSlot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = chardata.nama;
				tempSlot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(chardata.title);
				// The bonus counts steps of one fifth of ExpTable.GetPlusExp for this rarity and
				// star. With 500 from that call and plusexp 250 it shows +2, and the label is
				// empty when the count is 0.
				int idxPlusExp = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).plusexp/(ExpTable.GetPlusExp(chardata.rarity, chardata.star)/5);
				int Level = 0;
				float lexp = 0f;
				PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i), out Level, out lexp);
				tempSlot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv "+ Level;
				tempSlot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = idxPlusExp >0 ? "+"+idxPlusExp : string.Empty ;
				tempSlot.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetTeamMember(currTeam, i).isLeader);
			} else {
				//teamkosong
				tempSlot.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;
				tempSlot.transform.GetChild(0).gameObject.SetActive(false);
			}
			tempSlot.GetComponent<ImageAnimation>().StartAnimation(false);
		}

		// The panel is hidden only when the leader has no leader skill code or that code finds no
		// skill. With no leader at all it stays shown with its earlier contents.
		bool isShowLeaderSkill = true;

		if (PlayerData.GetCurrent().GetLeaderChar() != null) {
			CharacterData chardata = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetLeaderChar().charCode);
			if (chardata.skillLeader == null || chardata.skillLeader == string.Empty) {
				isShowLeaderSkill = false;
			} else {
				Skill ss = MenuControl._current.skillList.GetSkillDetail (chardata.skillLeader, 0);
				if(ss == null) {
					isShowLeaderSkill = false;
				} else {
					// Unknown skill icons fall back to the "00" entry.
					if (MenuControl._current.skillIcon.ContainsKey (ss.icon)) {
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon[ss.icon];
					} else {
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon["00"];
					}

					if(ss != null) {
						pnlLeaderSkill.transform.GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString(ss.name);
					}
				}
			}
		}

		if (isShowLeaderSkill) {
			pnlLeaderSkill.SetActive(true);
		} else {
			pnlLeaderSkill.SetActive(false);
		}

		// Tutorial step 11 is raised after the cards are drawn, so it appears over the refreshed
		// team.
		if (MenuControl._current.currTutorialSeq == 11) {
			MenuControl._current.ShowTutorial(11);
		}
	}

	public void SwitchTeam(int team) {
		SaveData.GetCurrent().currTeam = team;
		currTeam = team;
		// Only the chosen team's button is non-interactable, marking it as current. Indexes other
		// than 0 to 2 change no buttons but are still saved and refreshed.
		if (team == 0) {
			btnTeamA.interactable = false;
			btnTeamB.interactable = true;
			btnTeamC.interactable = true;
		}
		if (team == 1) {
			btnTeamA.interactable = true;
			btnTeamB.interactable = false;
			btnTeamC.interactable = true;
		}
		if (team == 2) {
			btnTeamA.interactable = true;
			btnTeamB.interactable = true;
			btnTeamC.interactable = false;
		}
		RefreshTeam();
	}
}
