/*
 * Drives a hero inventory screen. It shows a scrollable grid of hero cards built from PlayerData's
 * characterInventory, the three slots of the selected team, sort controls, a leader skill panel
 * and tutorial locks on going back. OnEnable resets the sort and calls RefreshPlayerData. In
 * slot-selection mode that runs RefreshListAndTeam, which switches team, redraws the slots and
 * fills the grid. The grid reuses a small pool of cards: child 0 of pnlCharacterList is a
 * template, PopulatePool clones more, and RefreshPool refills and moves them as OnScrollMove
 * changes the top row. A card or a filled slot opens HeroDetailControl and hides this object. In
 * slot-selection mode a slot click sends SetTeamComp with RefreshPlayerData as its callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroListControl : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static HeroListControl _current;
	/// <summary>
	/// Static flag that Back reads to return to stage select instead of the cockpit.
	/// </summary>
	public static bool isFromTeamPreview = false;

	[Header("HeroDetailMenu")]
	public HeroDetailControl heroDetail;
	/// <summary>
	/// Sort direction; PopulateCharachaterList also mirrors btnDescending vertically from it.
	/// </summary>
	private bool isDescending = true;
	/// <summary>
	/// Set to true only in OnEnable and cleared by several tutorial steps; while false, Back does
	/// not navigate.
	/// </summary>
	private bool isBackAvalaible = true;

	[Header("Element")]
	public bool isSelectingSlot = false;
	/// <summary>
	/// 0 to 3, shown as RANK, LEVEL, RARITY and TYPE in txtSort.
	/// </summary>
	private int sortType = 0;
	/// <summary>
	/// Inventory index of the hero last opened by OpenHeroDetail; it stays -1 until one is opened.
	/// </summary>
	private int currHeroIdx = -1;
	/// <summary>
	/// Team 0 to 2 for buttons A to C; SendSetTeam sends it one-based.
	/// </summary>
	private int currTeam = 0;
	public Camera mainCamera;

	public GameObject pnlTeam;
	public Button btnTeamA;
	public Button btnTeamB;
	public Button btnTeamC;

	public GameObject slot1;
	public GameObject slot2;
	public GameObject slot3;

	public Text txtPower;

	public GameObject pnlCharacterList;
	public Text txtSlot;
	public Text txtSort;
	public GameObject btnDescending;
	public GameObject pnlLeaderSkill;

	private int maxSlot;

	[Header("Tutorial")]
	public GameObject [] heroCardTutorials;
	public GameObject heroCardTutorialJoin;
	/// <summary>
	/// Set for tutorial sequence 1 step 1 and cleared for sequence 0 step 3.
	/// </summary>
	private bool isDragDisTutorial = false;

	/// <summary>
	/// Gates PopulateCharachaterList and RefreshPool unless they are called with isEmpty. OnEnable
	/// clears it, so the grid is not drawn until RefreshListAndTeam runs.
	/// </summary>
	private bool initdone = false;
	/// <summary>
	/// PopulatePool caps it at 20, which is five rows of four cards, whatever the inventory size.
	/// </summary>
	private int childNeeded = 0;//di set didalam populate sesuai dengan banyak heronya
	private int currentCardIndex;//index card saat ini
	/// <summary>
	/// Team slot (0 to 2) chosen in TeamClicked and sent by SendSetTeam.
	/// </summary>
	private int selectedId;
	public RectTransform scroll;
	private float lastScroll;
	private bool isDown = false;
	private int lastIndex;
	/// <summary>
	/// Top visible row, computed in OnScrollMove; it picks which inventory entries the pooled cards
	/// show.
	/// </summary>
	private int index;
	private int cardIndex;
	private Transform cards; 

	private void Awake () {
		// Awake runs before OnEnable, so the static handle exists before the first refresh.
		_current = this;
	}

	// Use this for initialization
	void Start () {
		// Overrides any inspector value; OnScrollMove reads this panel's anchored y.
		scroll = pnlCharacterList.GetComponent<RectTransform>(); //rect transform scroll mode content
	}
	
	// Update is called once per frame
	void Update () {
		// Escape is also the Android back button in Unity.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			Back (); 
		}
	}

	/// <summary>
	/// Every time the screen is shown, the sort returns to RANK descending and the grid is locked
	/// until the next list refresh.
	/// </summary>
	void OnEnable(){
		isBackAvalaible = true;
		initdone = false;
		isDescending = true;
		sortType = 0;
		// RefreshPlayerData ignores its string; the parameter lets it also serve as the
		// SetTeamComp callback.
		RefreshPlayerData(string.Empty);
	}
		

	void RefreshPlayerData(string data){
		// Outside slot selection the refresh goes to MenuControl. Inside it, the team preview and
		// this list are rebuilt here.
		if(!isSelectingSlot){	
			MenuControl._current.RefreshPlayerData();
		}else{
			if (TeamPreviewControl._current != null)
				TeamPreviewControl._current.RefreshTeam();
			
			RefreshListAndTeam();
		}	

		// Tutorial sequence 4 at step 3 blocks Back and shows tutorial 4.
		if(MenuControl._current.currTutorialSeq == 4 && PlayerData.GetCurrent().currTutorialIdx == 3){
			isBackAvalaible = false;
			Debug.Log ("dari sini");
			MenuControl._current.ShowTutorial(4);
		}

		if(PlayerData._current.currTutorialIdx == 3)
		{
			isBackAvalaible = false;
		}
	}

	/// <summary>
	/// initdone must be set first, or PopulateCharachaterList would return at once. SwitchTeam
	/// already calls RefreshTeam, so the slots are redrawn twice.
	/// </summary>
	public void RefreshListAndTeam(){
		initdone = true;
		PlayerData._current.ViewHeroList ();
		SwitchTeam (currTeam);			
		RefreshTeam ();
		PopulateCharachaterList(false);
	}

	/// <summary>
	/// Card children after the template must number at least childNeeded. For example, 7 heroes
	/// need 8 children, so a panel holding only the template gets 7 clones. The pool only grows; an
	/// empty inventory adds nothing.
	/// </summary>
	public void PopulatePool()
	{
		childNeeded = 20;
		if (childNeeded > PlayerData.GetCurrent ().characterInventory.Count) {
			childNeeded = PlayerData.GetCurrent ().characterInventory.Count;
		}
		if(pnlCharacterList.transform.childCount >= childNeeded + 1)
			return;
		// Child 0 is the template; it is cloned but never used as a card.
		var temp = pnlCharacterList.transform.GetChild(0).gameObject;
		for(int i = pnlCharacterList.transform.childCount; i < childNeeded + 1; i++){	
			var tempcard = GameObject.Instantiate(temp);
			tempcard.transform.SetParent(temp.transform.parent);
		}
	}

	/// <summary>
	/// Sorts the inventory, hides every pooled card, lets RefreshPool fill and place them, and then
	/// plays a pop-in on those that map to a hero. isEmpty forces all cards hidden.
	/// </summary>
	private void PopulateCharachaterList(bool isEmpty = false) {
		if(!initdone && !isEmpty) return;
		PlayerData._current.SortHeroes (sortType, isDescending);
		// Stops above 0 so the template child is left alone.
		for (int i = pnlCharacterList.transform.childCount - 1; i > 0; i--) {
			pnlCharacterList.transform.GetChild (i).gameObject.SetActive(false);
		}
		RefreshPool(isEmpty);
		for (int j = 0; j < childNeeded ; j++) {
			GameObject charata = pnlCharacterList.transform.GetChild(j + 1).gameObject;
			// Maps pooled card j to an inventory index. Rows start at index for index 0 or 1, one
			// row above it after that, and two rows above when within three rows of the end. For
			// example, 40 heroes make 10 rows: index 5 starts at 16, and index 7 starts at 20 and
			// covers rows 5 to 9.
			currentCardIndex = index *  4 + j;
			if(index > 1)
				currentCardIndex = (index - 1) * 4 + j;
			if(index >=  Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count/4f) - 3 && Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count/4f) - 3 > 0)
				currentCardIndex = (index - 2) * 4 + j;
			// Delay grows by column: 0.1, 0.25, 0.4 and 0.55 seconds.
			if(currentCardIndex < PlayerData.GetCurrent().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
				charata.GetComponent<PoppingAnimationControl>().ShowSpawn( 0.1f + ((currentCardIndex %4) * 0.15f));
			} else {
				charata.SetActive(false);
			}
		}
		// Height is 350 per row plus 35; for example, 9 heroes make 3 rows and 1085.
		pnlCharacterList.GetComponent<RectTransform>().sizeDelta = new Vector2(950, Mathf.Ceil(PlayerData.GetCurrent ().characterInventory.Count/4f) * 350 + 35 );
		txtSlot.text = string.Empty + PlayerData.GetCurrent ().characterInventory.Count + "/" + PlayerData.GetCurrent ().charSlot;

		// The panel stays visible when there is no leader. It is hidden only when the leader's
		// template has no leader skill or the skill lookup returns null. A missing icon falls back
		// to key "00".
		bool isLeaderSkill = true;
		if (PlayerData.GetCurrent ().GetLeaderChar () != null) {
			CharacterData charLeader = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent ().GetLeaderChar ().charCode);
			if (charLeader.skillLeader == null || charLeader.skillLeader == string.Empty) {
				isLeaderSkill = false;
			} else {
				Skill skill = MenuControl._current.skillList.GetSkillDetail (charLeader.skillLeader, 0);
				if (skill == null) {
					isLeaderSkill = false;
				} else {					
					if (MenuControl._current.skillIcon.ContainsKey (skill.icon))
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild(0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon [skill.icon];
					else
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild(0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon ["00"];

					if (skill != null)
						pnlLeaderSkill.transform.GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString (skill.name);
				}
			}
		}

		if (isLeaderSkill) {
			pnlLeaderSkill.SetActive (true);
		} else {
			pnlLeaderSkill.SetActive (false);
		}

		if (sortType == 0)
			txtSort.text = "RANK";
		if (sortType == 1)
			txtSort.text = "LEVEL";
		if (sortType == 2)
			txtSort.text = "RARITY";
		if (sortType == 3)
			txtSort.text = "TYPE";
		// A Y scale of -1 flips the arrow while descending.
		btnDescending.transform.localScale = new Vector3 (1, isDescending ? -1 : 1, 1);

		SetTutorialCard();

		// Tutorial steps 0, 1 and 3 always block Back. Sequences 1 and 0 also show tutorial 1 at
		// steps 0 and 3.
		if(MenuControl._current.currTutorialSeq == 1 && PlayerData._current.currTutorialIdx == 0)
		{
			isBackAvalaible = false;
			MenuControl._current.ShowTutorial(1);			
		}

		if(PlayerData._current.currTutorialIdx == 0)
		{
			isBackAvalaible = false;
		}

		if(MenuControl._current.currTutorialSeq == 1 && PlayerData._current.currTutorialIdx == 1)
		{
			isBackAvalaible = false;	
			isDragDisTutorial = true;
		}	

		if(PlayerData._current.currTutorialIdx == 1)
		{
			isBackAvalaible = false;
		}

		if(MenuControl._current.currTutorialSeq == 0 && PlayerData._current.currTutorialIdx == 3)
		{
			isBackAvalaible = false;
			MenuControl._current.ShowTutorial(1);	
			isDragDisTutorial = false;		
		}	

		if(PlayerData._current.currTutorialIdx == 3)
		{
			isBackAvalaible = false;
		}
	}

	/// <summary>
	/// Reactivates each pooled card, maps it like PopulateCharachaterList, and fills and places it,
	/// or hides it past the inventory end. It draws nothing before PopulatePool has set
	/// childNeeded.
	/// </summary>
	private void RefreshPool(bool isEmpty = false) {
		if(!initdone && !isEmpty) return;
		for (int j = 0; j < childNeeded ; j++) {
			GameObject charata = pnlCharacterList.transform.GetChild(j + 1).gameObject;
			charata.SetActive(true);
			currentCardIndex = index *  4 + j;
			if(index > 1)
				currentCardIndex = (index - 1) * 4 + j;
			if(index >=  Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count/4f) - 3 && Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count/4f) - 3 > 0)
				currentCardIndex = (index - 2) * 4 + j;
			if(currentCardIndex < PlayerData.GetCurrent().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
				RefreshCard(charata, currentCardIndex);
				// x = 113 + column × 245 and y = -197.5 - row × 350. For example, inventory index
				// 9 is column 1, row 2, which gives (358, -897.5).
				charata.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((113 + ((currentCardIndex %4) * 245)), -197.5f - ((int)(currentCardIndex/4) * 350));
			} else {
				charata.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Fills every tutorial card from template id 0 and inventory entry 0, so it expects at least
	/// one hero whenever heroCardTutorials is non-empty. The join card is filled only when there
	/// are two or more heroes, and its team and leader badges are always hidden.
	/// </summary>
	public void SetTutorialCard(){
		foreach(GameObject obj in heroCardTutorials){
			CharacterData charData = MenuControl._current.charTemplate.GetCharById (0);
			// Three star slots; those at or above charData.star are hidden.
			for (int i = 0; i < 3; i++) {
				if (i < charData.star) {
					obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
				} else {
					obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
				}
			}

			obj.transform.GetChild (0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)charData.rarity];
			if (MenuControl._current.charIcon.ContainsKey (charData.icon))
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
			else
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];


			obj.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)charData.tipe];
			obj.transform.GetChild(3).GetComponent<Text>().text = charData.nama;
			obj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(charData.title);

			// Integer division by a fifth of GetPlusExp. For example, plusexp 40 with GetPlusExp
			// 100 gives 40 / 20 = 2, shown as "+2". GetPlusExp must be at least 5, or the divisor
			// is zero and the division throws.
			int plusexp = PlayerData.GetCurrent().characterInventory[0].plusexp/(ExpTable.GetPlusExp(charData.rarity, charData.star)/5);
			int lv = 0;
			float currexp = 0;
			PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().characterInventory[0].invenId, out lv, out currexp);
			obj.transform.GetChild(5).GetComponent<Text>().text = "lv "+lv;
			obj.transform.GetChild(6).GetComponent<Text>().text = plusexp > 0 ? "+" + plusexp : string.Empty;

			// The team badge turns on when any of the five team lists holds 1.
			bool ada = false;
			foreach(int i in PlayerData._current.teamA){
				if(i == 1){
					ada = true;
				}
			}
			foreach(int i in PlayerData._current.teamB){
				if(i == 1){
					ada = true;
				}
			}
			foreach(int i in PlayerData._current.teamC){
				if(i == 1){
					ada = true;
				}
			}
			foreach(int i in PlayerData._current.teamDG){
				if(i == 1){
					ada = true;
				}
			}
			foreach(int i in PlayerData._current.teamPvP){
				if(i == 1){
					ada = true;
				}
			}
			if(ada){
				obj.transform.GetChild(7).gameObject.SetActive(true);
			}else{
				obj.transform.GetChild(7).gameObject.SetActive(false);
			}

			if(PlayerData.GetCurrent().characterInventory[0].isLeader) {
				obj.transform.GetChild(8).gameObject.SetActive(true);
			} else {
				obj.transform.GetChild(8).gameObject.SetActive(false);
			}
		}
		if(PlayerData.GetCurrent().characterInventory.Count > 1){
			CharacterData charData = MenuControl._current.charTemplate.GetCharById (0);
			for (int i = 0; i < 3; i++) {
				if (i < charData.star) {
					heroCardTutorialJoin.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
				} else {
					heroCardTutorialJoin.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
				}
			}

			heroCardTutorialJoin.transform.GetChild (0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)charData.rarity];
			if (MenuControl._current.charIcon.ContainsKey (charData.icon))
				heroCardTutorialJoin.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
			else
				heroCardTutorialJoin.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];


			heroCardTutorialJoin.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)charData.tipe];
			heroCardTutorialJoin.transform.GetChild(3).GetComponent<Text>().text = charData.nama;
			heroCardTutorialJoin.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(charData.title);

			int plusexp = PlayerData.GetCurrent().characterInventory[0].plusexp/(ExpTable.GetPlusExp(charData.rarity, charData.star)/5);
			int lv = 0;
			float currexp = 0;
			PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().characterInventory[0].invenId, out lv, out currexp);
			heroCardTutorialJoin.transform.GetChild(5).GetComponent<Text>().text = "lv "+lv;
			heroCardTutorialJoin.transform.GetChild(6).GetComponent<Text>().text = plusexp > 0 ? "+" + plusexp : string.Empty;
			heroCardTutorialJoin.transform.GetChild(7).gameObject.SetActive(false);
			heroCardTutorialJoin.transform.GetChild(8).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// i is an index into the inventory as it is currently sorted. The hero's invenId is passed to
	/// the detail screen through static fields. Deactivating this object means OnEnable runs again
	/// when it returns.
	/// </summary>
	public void OpenHeroDetail(int i){		
		MenuControl._current.pnlLoading.SetActive(true);
		MenuControl._current.PlayAudioClick(0);
		currHeroIdx = i;
		HeroDetailControl.currentHeroInvenIdx = PlayerData.GetCurrent().characterInventory[i].invenId;
		HeroDetailControl.source = HeroDetailControl.HeroDetailSource.adventure;
		heroDetail.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Needs currHeroIdx set by an earlier OpenHeroDetail; with -1 the inventory lookup fails.
	/// </summary>
	public void ReturnToHeroDetail(){
		MenuControl._current.pnlLoading.SetActive(true);
		MenuControl._current.PlayAudioClick(0);
		HeroDetailControl.currentHeroInvenIdx = PlayerData.GetCurrent().characterInventory[currHeroIdx].invenId;		                                                     
		heroDetail.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Pooled cards are rebound on every refresh, so old listeners are removed first to keep one
	/// handler per card.
	/// </summary>
	void AddHeroListListener(Button b, int i){
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener(()=>{
			OpenHeroDetail(i);
		});
	}	

	/// <summary>
	/// A member id below 0 means an empty slot, which gets the empty card art and hides its
	/// content. The loading overlay is dismissed and the slot animations start 0.2 s later.
	/// </summary>
	public void RefreshTeam(){
		for(int j = 0; j < 3; j++){
			GameObject slot = null;
			if(j == 0){
				slot = slot1;
			}
			if(j == 1){
				slot = slot2;
			}
			if(j == 2){
				slot = slot3;
			}

			if(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j) >= 0){
				
				slot.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
				slot.transform.GetChild(0).gameObject.SetActive(true);
				CharacterData charData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j)).charCode);

				int costume = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j)).costumeid;
				for (int i = 0; i < 3; i++) {					
					if (i < charData.star) {
						// A star index below transcendstat uses the transcend sprite, index 1 of
						// heroStarTranscend.
						if(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j)).transcendstat > i){
							slot.transform.GetChild(0).GetChild(1).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
						}else{
							slot.transform.GetChild(0).GetChild(1).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
						}	
						slot.transform.GetChild(0).GetChild(1).GetChild(i).gameObject.SetActive(true);
					} else {						
						slot.transform.GetChild(0).GetChild(1).GetChild(i).gameObject.SetActive(false);
					}
				}

				//BG
				if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
					// A costume uses the key icon_costume, for example "12_2". The base icon is
					// used if that key is missing, and "00" if the base is missing too.
					if (costume != 0 && MenuControl._current.charIcon.ContainsKey (charData.icon + "_" + costume))
						slot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon + "_" + costume];
					else
						slot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
				} else {
					slot.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
				}
				slot.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)charData.rarity];

				//TYPE
				slot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)charData.tipe];
				slot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = charData.nama;
				slot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(charData.title);


				int plusexp = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j)).plusexp/(ExpTable.GetPlusExp(charData.rarity, charData.star)/5);
				int lv = 0;
				float currexp = 0;
				PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId(currTeam, j), out lv, out currexp);
				slot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv "+lv;


				slot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plusexp > 0 ? "+" + plusexp : string.Empty;
				slot.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetTeamMember(currTeam, j).isLeader);
			}else{
				slot.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;		
				slot.transform.GetChild(0).gameObject.SetActive(false);
			}

			// In tutorial sequence 3 step 3, only the middle slot shows the overlay, matching the
			// one click TeamClicked accepts.
			if(MenuControl._current.currTutorialSeq == 3 && PlayerData.GetCurrent().currTutorialIdx == 3){
				isBackAvalaible = false;
				slot.transform.GetChild(1).gameObject.SetActive(slot == slot2);
			}else{
				slot.transform.GetChild(1).gameObject.SetActive(isSelectingSlot);
			}
		}
		MenuControl._current.DismissLoading();

		LeanTween.delayedCall(0.2f, () => {
			slot3.GetComponent<ImageAnimation>().StartAnimation(false);
			slot2.GetComponent<ImageAnimation>().StartAnimation(false);
			slot1.GetComponent<ImageAnimation>().StartAnimation(false);
		});
	}

	/// <summary>
	/// id is the slot index 0 to 2. Outside selection, a filled slot opens its hero's detail
	/// through the hero's inventory index. During tutorial sequence 3 step 3, only id 1 completes
	/// the selection. Other ids are recorded but stay in selection mode.
	/// </summary>
	public void TeamClicked(int id){
		if(!isSelectingSlot){
			if(MenuControl._current.currTutorialSeq == 3 && PlayerData.GetCurrent().currTutorialIdx == 3){
				return;
			}

			if(PlayerData.GetCurrent().GetTeamMemberId(currTeam, id) >= 0){				
				OpenHeroDetail(PlayerData.GetCurrent().GetCharIdxByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, id)));
			}
		}else{
			SelectedId(id);

			if(MenuControl._current.currTutorialSeq == 3 && PlayerData.GetCurrent().currTutorialIdx == 3){								
				if(id == 1){					
					MenuControl._current.NextTutorial(3);			
					isSelectingSlot = false;
					SendSetTeam();
				}
			}else{				
				isSelectingSlot = false;
				SendSetTeam();
			}
		}
	}

	private void SelectedId(int Id){
		selectedId = Id;
	}

	/// <summary>
	/// Registers itself as the retry for the error dialog, then sets the hero last opened in detail
	/// (HeroDetailControl.currentHeroInvenIdx) into selectedId of the one-based team.
	/// </summary>
	private void SendSetTeam(){		
		MenuControl._current.SetErrorCallback(SendSetTeam);
		PlayerData.GetCurrent().SetTeamComp(currTeam+1, selectedId ,HeroDetailControl.currentHeroInvenIdx,RefreshPlayerData,MenuControl._current.ShowError);
	}

	/// <summary>
	/// Leaves slot selection without redrawing the slot overlays. The list redraws only if initdone
	/// is set.
	/// </summary>
	public void Sort(int type) {
		isSelectingSlot = false;
		sortType = type;
		PopulateCharachaterList();
		Debug.Log ("sorted " + type);
	}

	public void ToggleDescending() {
		isSelectingSlot = false;
		isDescending = !isDescending;
		PopulateCharachaterList();
	}

	/// <summary>
	/// Saves the team to SaveData and disables the active team's button so it reads as selected.
	/// Values outside 0 to 2 leave the buttons unchanged.
	/// </summary>
	public void SwitchTeam(int team){
		MenuControl._current.PlayAudioClick(0);
		SaveData.GetCurrent ().currTeam = team;
		currTeam = team;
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
		RefreshTeam ();
	}

	/// <summary>
	/// Does nothing while the detail or shop panel is open. Otherwise, in priority order, it
	/// dismisses the error, goes back from slot selection to the hero's detail, returns to stage
	/// select, or opens the cockpit.
	/// </summary>
	public void Back(){
		if(heroDetail.gameObject.activeSelf){
			return;
		}
		if(MenuControl._current.pnlShop.activeSelf){
			return;
		}
		if( isBackAvalaible)
		{
			if (MenuControl._current.pnlError.activeSelf) {
				MenuControl._current.DismissError ();
			} else if (isSelectingSlot) {
				isSelectingSlot = false;
				OpenHeroDetail(currHeroIdx);
			} else if (isFromTeamPreview) {
				MenuControl._current.pnlCharacters.SetActive(false);
				MenuControl._current.mainCamera.SetActive (false);
				PlanetChooseControl._current.mainCamera.gameObject.SetActive (true);
				TeamPreviewControl._current.RefreshTeam ();
				MenuControl._current.pnlStageSelect.gameObject.SetActive (true);
			} else {
				MenuControl._current.OpenCockpitRefreshDelay (0.4f);

			}	
		}
		// Skipped by the early returns, but still run when isBackAvalaible blocks navigation.
		isSelectingSlot = false;
	}
		
	public void OnScrollMove(Vector2 pos){
		lastScroll = scroll.anchoredPosition.y;
		// Top row from the scroll offset; for example, y = 800 gives floor(777.5 / 350) = 2.
		index = Mathf.FloorToInt((lastScroll -22.5f)/350);
		if(index < 0) {index = 0;}
		// Count/4 is integer division here, so 42 heroes give 10 rows and the pool refreshes only
		// for index below 8.
		if(index >= 0 && index < Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count/4) - 2)
			RefreshPool(false);
		lastIndex = index;
	}

	/// <summary>
	/// index is an inventory index. Child 2 holds the stars, child 0 the background and icon, child
	/// 1 the type, children 3 to 6 the name, title, level and plus, children 7 and 8 the team and
	/// leader badges, and child 10 the new badge.
	/// </summary>
	private void RefreshCard(GameObject obj, int index){
		CharacterData charData = MenuControl._current.charTemplate.GetCharById (index);		
		int costume = PlayerData.GetCurrent().characterInventory[index].costumeid;
		for (int j = 0; j < 3; j++) {					
			if (j < charData.star) {
				if (PlayerData.GetCurrent ().characterInventory [index].transcendstat > j) {
					obj.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
				} else {
					obj.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
				}	
				obj.transform.GetChild (2).GetChild (j).gameObject.SetActive (true);
			} else {
				obj.transform.GetChild (2).GetChild (j).gameObject.SetActive (false);
			}
		}

		//BG
		obj.transform.GetChild (0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)charData.rarity];
		if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
			if(costume != 0 && MenuControl._current.charIcon.ContainsKey(charData.icon+"_"+costume))
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon+"_"+costume];
			else
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
		} else {
			obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
		}
		obj.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)charData.tipe];
		obj.transform.GetChild(3).GetComponent<Text>().text = charData.nama;
		obj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(charData.title);

		int plusexp = PlayerData.GetCurrent().characterInventory[index].plusexp/(ExpTable.GetPlusExp(charData.rarity, charData.star)/5);
		int lv = 0;
		float currexp = 0;
		PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().characterInventory[index].invenId, out lv, out currexp);
		obj.transform.GetChild(5).GetComponent<Text>().text = "lv "+lv;
		obj.transform.GetChild(6).GetComponent<Text>().text = plusexp > 0 ? "+" + plusexp : string.Empty;
		obj.transform.GetChild(10).gameObject.SetActive(PlayerData.GetCurrent().characterInventory[index].isNew );

		// The badge shows when this hero's invenId is in team A, B or C, the DG team or the PvP
		// team.
		bool ada = false;
		foreach(int i in PlayerData._current.teamA){
			if(i == PlayerData.GetCurrent().characterInventory[index].invenId){
				ada = true;
			}
		}
		foreach(int i in PlayerData._current.teamB){
			if(i == PlayerData.GetCurrent().characterInventory[index].invenId){
				ada = true;
			}
		}
		foreach(int i in PlayerData._current.teamC){
			if(i == PlayerData.GetCurrent().characterInventory[index].invenId){
				ada = true;
			}
		}
		foreach(int i in PlayerData._current.teamDG){
			if(i == PlayerData.GetCurrent().characterInventory[index].invenId){
				ada = true;
			}
		}
		foreach(int i in PlayerData._current.teamPvP){
			if(i == PlayerData.GetCurrent().characterInventory[index].invenId){
				ada = true;
			}
		}
		if(ada){
			obj.transform.GetChild(7).gameObject.SetActive(true);
		}else{
			obj.transform.GetChild(7).gameObject.SetActive(false);
		}

		if(PlayerData.GetCurrent().characterInventory[index].isLeader) {
			obj.transform.GetChild(8).gameObject.SetActive(true);
		} else {
			obj.transform.GetChild(8).gameObject.SetActive(false);
		}
		// Rebinds the click so the card opens whichever hero it now shows.
		AddHeroListListener (obj.GetComponent<Button>(), index);
	}
}
