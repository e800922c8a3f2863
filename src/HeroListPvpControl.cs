/*
 * Shows the player's hero inventory as a pooled, scrollable grid of four cards per row, next to
 * three PvP team slots and the leader's skill. OnEnable resets sorting and starts a data refresh.
 * RefreshListAndTeam sets initdone, which the list builders need before they will draw anything,
 * then fills the grid and the team. Scrolling moves a window of at most 20 pooled cards over the
 * sorted inventory, and clicking a card or slot opens the hero detail menu. When isSelectingSlot
 * is set, a slot click sends a team change, and its callback refreshes the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroListPvpControl : MonoBehaviour {
	[Header("HeroDetailMenu")]
	public HeroDetailControl heroDetail;

	[Header("Element")]
	public Camera mainCamera;
	public GameObject pnlTeam;
	public GameObject pnlLeaderSkill;
	public GameObject slot1;
	public GameObject slot2;
	public GameObject slot3;
	public Text txtPower;
	public GameObject pnlCharacterList;
	public Text txtSlot;
	public static HeroListPvpControl _current;
	public GameObject dragObject;
	public bool isSelectingSlot;
	public Text txtSort;
	public GameObject btnDescending;

	//private variables
	private int sortType;
	private bool isDescending = true;

	/// <summary>
	/// Team number passed to PlayerData's team lookups; SendSetTeam sends currTeam + 1 to the
	/// server instead.
	/// </summary>
	private int currTeam = 4; //4 for Pvp
	private int maxSlot;

	private bool isLeaderAktif;
	private bool initdone = false;
	/// <summary>
	/// Pooled card count, at most 20 and never more than the inventory size; set by PopulatePool
	/// and read by both list builders.
	/// </summary>
	private int childNeeded;
	private int currentCardIndex = 0;

	private int selectedId;

	public RectTransform scroll;
	private float lastScroll;
	private bool isDown = false;

	private int lastIndex = 0;
	/// <summary>
	/// First visible row as computed by OnScrollMove; the list builders turn it into the inventory
	/// offset of the pooled window.
	/// </summary>
	private int index = 0;

	private int cardIndex = 0;
	private Transform cards;

	/// <summary>
	/// Inventory index of the last hero opened, so OnBackPressed can reopen it while a slot is
	/// being chosen.
	/// </summary>
	private int currHeroIdx = -1;

	void Awake(){
		_current = this;
	}
	// Use this for initialization
	void Start () {
		scroll = pnlCharacterList.GetComponent<RectTransform>();
	}

	// Update is called once per frame
	void Update () {
		// The drag object is hidden again on every frame.
		dragObject.SetActive(false);

		if(Input.GetKeyUp(KeyCode.Escape)){
			OnBackPressed ();
		}
	}

	void OnEnable(){
		// Clearing initdone stops the list builders from drawing until RefreshListAndTeam runs
		// after the data refresh.
		initdone = false;

		isDescending = true;
		sortType = 0;
		MenuControl._current.ShowLoading();
		RefreshPlayerData(string.Empty);
	}

	/// <summary>
	/// Outside slot selection this only asks MenuControl to reload player data; while selecting, it
	/// refreshes the team preview and redraws the list and team directly.
	/// </summary>
	void RefreshPlayerData(string s){
		if (!isSelectingSlot) {
			MenuControl._current.RefreshPlayerData ();
		} else {
			//refresh team status
			if (TeamPreviewControl._current != null) {
				TeamPreviewControl._current.RefreshTeam ();
			}		
			RefreshListAndTeam ();
		}
	}

	public void RefreshListAndTeam(){
		initdone = true;
		PopulateCharachaterList (false);
		SwitchTeam(currTeam);
		RefreshTeam ();
		MenuControl._current.DismissLoading ();
		PlayerData._current.ViewHeroList();
	}

	/// <summary>
	/// Child 0 of the list is a template that is never shown as a card; it is cloned until the list
	/// has childNeeded + 1 children. With 13 heroes, 13 clones are used; with 50, only 20.
	/// </summary>
	public void PopulatePool(){
		childNeeded = 20;
		if (childNeeded > PlayerData.GetCurrent ().characterInventory.Count) {
			childNeeded = PlayerData.GetCurrent ().characterInventory.Count;
		}
		if (pnlCharacterList.transform.childCount >= childNeeded + 1) {
			return;
		}

		GameObject go = pnlCharacterList.transform.GetChild(0).gameObject;
		for(int i = pnlCharacterList.transform.childCount; i < childNeeded+1; i++){
			GameObject g = GameObject.Instantiate(go) as GameObject;
			g.transform.SetParent(go.transform.parent);	
		}
	}

	/// <summary>
	/// isEmpty = true skips the initdone check and hides every pooled card instead of filling it.
	/// </summary>
	void RefreshPool(bool isEmpty = false){
		if (isEmpty == false) {
			if (!initdone) {
				return;
			}
		}
		for(int i=0;i<childNeeded;i++){
			// Pool cards start at child 1 because child 0 is the template.
			GameObject g = pnlCharacterList.transform.GetChild(i+1).gameObject;
			g.SetActive(true);
			//set element components according to new index
			currentCardIndex = index * 4 + i;
			if (index > 1) {
				currentCardIndex = (index - 1) * 4 + i;
			}
			if (index >= Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count / 4f) - 3f && Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count / 4f) - 3f > 0) {
				currentCardIndex = (index - 2) * 4 + i;
			}			
			if (currentCardIndex < PlayerData.GetCurrent().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
				RefreshCard (g, currentCardIndex);
				// The offset added to i is always a multiple of 4, so i % 4 is the card's column.
				// Card 21 at i = 1 lands at x = 113 + 245 = 358 and row 5, so y = -197.5 - 1750 =
				// -1947.5.
				g.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (113 + ((i % 4) * 245), -197.5f - ((currentCardIndex / 4) * 350), 0);
			} else {
				g.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sorts the inventory, hides all pooled cards, fills them through RefreshPool, then replays a
	/// spawn animation on the cards it filled. It also updates the slot counter, the leader skill
	/// panel and the sort controls.
	/// </summary>
	void PopulateCharachaterList(bool isEmpty = false){
		if (isEmpty == false) {
			if (!initdone) {
				return;
			}
		}
		PlayerData._current.SortHeroes (sortType, isDescending);
		// Children are hidden down to index 1, leaving the template at 0 untouched.
		for(int i=pnlCharacterList.transform.childCount-1;i>0;i--){
			pnlCharacterList.transform.GetChild(i).gameObject.SetActive(false);
		}
		// RefreshPool reactivates and fills the cards in the window; the loop below only starts
		// their animation or hides those outside the inventory.
		RefreshPool (false);
		for(int i=0;i<childNeeded;i++){
			GameObject g = pnlCharacterList.transform.GetChild(i+1).gameObject;
			//set element components according to new index
			currentCardIndex = index * 4 + i;
			if (index > 1) {
				currentCardIndex = (index - 1) * 4 + i;
			}
			if (index >= Mathf.Ceil(PlayerData.GetCurrent ().characterInventory.Count / 4f) - 3f && Mathf.Ceil(PlayerData.GetCurrent().characterInventory.Count / 4f) - 3f > 0) {
				currentCardIndex = (index - 2) * 4 + i;
			}

			if (currentCardIndex < PlayerData.GetCurrent ().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
				// The delay grows by column (0.1, 0.25, 0.4, 0.55 s), so each row pops in from
				// left to right.
				g.GetComponent<PoppingAnimationControl> ().ShowSpawn (0.1f + (i % 4) * 0.15f);
			} else {
				g.SetActive(false);
			}
		}

		// The content height fits every row, not just the pooled ones: 40 heroes give 10 * 350 +
		// 35 = 3535.
		pnlCharacterList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (950, (Mathf.Ceil (PlayerData.GetCurrent().characterInventory.Count / 4f))* 350 + 35);

		txtSlot.text = string.Empty+PlayerData.GetCurrent().characterInventory.Count + "/" + PlayerData.GetCurrent().charSlot;

		// The leader skill panel is shown when there is no leader at all, and hidden only when a
		// leader exists but its skill code is empty or no skill detail is found.
		bool isSkillExist = true;
		if(PlayerData.GetCurrent().GetLeaderChar() != null){
			CharacterData c = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetLeaderChar().charCode);
			if(c.skillLeader == null || c.skillLeader == string.Empty){
				isSkillExist = false;
			}else{
				Skill skill = MenuControl._current.skillList.GetSkillDetail(c.skillLeader, 0);
				if(skill == null){
					isSkillExist = false;
				}else{
					// Missing icon keys fall back to the "00" entry.
					if (MenuControl._current.skillIcon.ContainsKey (skill.icon)) {
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon [skill.icon];
					} else {
						pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon ["00"];
					}
					
					if (skill != null) {
						pnlLeaderSkill.transform.GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString (skill.name);
					}					
				}
			}
		}
		if (isSkillExist) {
			pnlLeaderSkill.SetActive (true);
		} else {
			pnlLeaderSkill.SetActive (false);
		}

		if (sortType == 0) {
			txtSort.text = "RANK";
		}
		if (sortType == 1) {
			txtSort.text = "LEVEL";
		}
		if (sortType == 2) {
			txtSort.text = "RARITY";
		}
		if (sortType == 3) {
			txtSort.text = "TYPE";
		}

		// A y scale of -1 flips the arrow graphic while the order is descending.
		btnDescending.transform.localScale = new Vector3 (1,isDescending? -1 : 1,1);
	}

	/// <summary>
	/// Hides the PvP UI and cockpit, shows loading, and opens the detail menu. It passes the hero
	/// through the static inventory id and marks the source as pvp. i is an index into
	/// characterInventory.
	/// </summary>
	public void OpenHeroDetail(int i){
		PvPUIControl._current.Hide ();
		MenuControl._current.HideCockpit ();
		MenuControl._current.pnlLoading.SetActive(true);
		MenuControl._current.PlayAudioClick (0);
		currHeroIdx = i;
		HeroDetailControl.currentHeroInvenIdx = PlayerData.GetCurrent().characterInventory[i].invenId;		
		HeroDetailControl.source = HeroDetailControl.HeroDetailSource.pvp;
		heroDetail.gameObject.SetActive (true);
	}
	void AddHeroListListener(Button b, int i){
		// Pooled buttons are reused for different heroes, so old listeners are removed before the
		// new index is bound.
		b.onClick.RemoveAllListeners ();
		b.onClick.AddListener (() => OpenHeroDetail (i));
	}

	/// <summary>
	/// Draws the three team slots from the member inventory ids stored for currTeam; an id below 0
	/// marks an empty slot, shown with the empty card sprite.
	/// </summary>
	public void RefreshTeam(){

		for(int i=0;i<3;i++){
			GameObject g = null;
			if(i == 0)g= slot1;
			if(i == 1)g= slot2;
			if(i == 2)g= slot3;
			if (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, i) >= 0) { //get character from slot
				g.GetComponent<Image> ().sprite = MenuControl._current.heroCardFront;
				g.transform.GetChild (0).gameObject.SetActive (true);
				CharacterData c = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent().GetCharByInvenId (PlayerData.GetCurrent().GetTeamMemberId (currTeam, i)).charCode);
				int costumeid = PlayerData.GetCurrent().GetCharByInvenId (PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).costumeid;
				for(int j=0;j<3;j++){
					// Up to three star images are shown, one per star of the template. Each uses
					// the transcend sprite while its position is below transcendstat.
					if(j < c.star){
						if (PlayerData.GetCurrent ().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, i)).transcendstat > j) {
							g.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend[1];
						} else {
							g.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend[0];
						}
						g.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
					}else{
						g.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
					}
				}				
				// Icon lookup order: the costume-specific key "icon_costumeid" when costumeid is
				// nonzero and present, then the plain icon, then "00".
				if (MenuControl._current.charIcon.ContainsKey (c.icon)) {
					if (costumeid != 0 && MenuControl._current.charIcon.ContainsKey (c.icon + "_" + costumeid)) {
						g.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [c.icon + "_" + costumeid];
					} else {
						g.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [c.icon];
					}
				} else {
					g.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
				}
				g.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)c.rarity];
				g.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)c.tipe];
				g.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = c.nama;
				g.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(c.title);
				// Integer division into fifths of the rarity/star plus-exp total: if that total is
				// 1000, each step is 200, so plusexp 450 shows "+2" and anything below 200 shows
				// nothing.
				int plusExp = PlayerData.GetCurrent().GetCharByInvenId (PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).plusexp/(ExpTable.GetPlusExp(c.rarity,c.star)/5);
				int level = 0;
				float xp = 0;
				PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId (currTeam, i), out level, out xp);
				g.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + level;
				g.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plusExp > 0? "+" + plusExp : string.Empty;
				g.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetTeamMember(currTeam, i).isLeader);
			} else { //if slot is empty
				g.GetComponent<Image> ().sprite = MenuControl._current.heroCardEmpty;
				g.transform.GetChild (0).gameObject.SetActive (false);

			}
			// The second child of each slot is only visible while a slot is being chosen.
			g.transform.GetChild(1).gameObject.SetActive(isSelectingSlot);
		}
		MenuControl._current.DismissLoading ();
		// After 0.2 s the three slots play their animation in order 3, 2, 1.
		LeanTween.delayedCall (0.2f, () => {
			slot3.GetComponent<ImageAnimation>().StartAnimation(false);
			slot2.GetComponent<ImageAnimation>().StartAnimation(false);
			slot1.GetComponent<ImageAnimation>().StartAnimation(false);
		});
	}

	/// <summary>
	/// In normal mode a filled slot opens that member's detail. In selecting mode the slot id is
	/// stored and a team change is sent. Either way selection mode ends here.
	/// </summary>
	public void TeamClicked(int id){
		if (!isSelectingSlot) {
			if (PlayerData.GetCurrent().GetTeamMemberId (currTeam, id) >= 0) {
				OpenHeroDetail (PlayerData.GetCurrent().GetCharIdxByInvenId (PlayerData.GetCurrent().GetTeamMemberId (currTeam, id)));
			}
		} else {
			SelectedId(id);
			SendSetTeam();
		}
		isSelectingSlot = false;
	}

	//this function used to set team view on top memberList
	void SendSetTeam(){
		// Registering itself as the error callback lets the error dialog retry the same request.
		// On success the request calls RefreshPlayerData, whose branch depends on isSelectingSlot
		// at that moment.
		MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(SendSetTeam));
		// The hero in HeroDetailControl.currentHeroInvenIdx is placed into slot selectedId.
		PlayerData.GetCurrent().SetTeamComp(currTeam+1, selectedId, HeroDetailControl.currentHeroInvenIdx, RefreshPlayerData, MenuControl._current.ShowError);
	}
	void SelectedId(int Id){
		selectedId = Id;
	}

	//sort heroes
	public void Sort(int type){
		isSelectingSlot = false;
		sortType = type;
		PopulateCharachaterList(false);
	}

	//false = ASC, true = DESC
	public void ToggleDescending(){
		isSelectingSlot = false;
		isDescending = !isDescending;
		PopulateCharachaterList(false);
	}

	/// <summary>
	/// Back is ignored while the hero detail or shop is open. During slot selection it returns to
	/// the hero being placed; otherwise it closes an open error or shows loading and requests PvP
	/// stats.
	/// </summary>
	public void OnBackPressed(){
		if (heroDetail.gameObject.activeSelf) {
			return;
		}
		if (MenuControl._current.pnlShop.activeSelf) {
			return;
		}
		if (isSelectingSlot) {
			isSelectingSlot = false;
			OpenHeroDetail (currHeroIdx);
			//go to hero detail here
		}else if(MenuControl._current.pnlError.activeSelf){
			MenuControl._current.DismissError();
		} else {
			MenuControl._current.PlayAudioClick (0);
			MenuControl._current.ShowLoading ();
			PvPUIControl._current.GetStat();
			isSelectingSlot = false;
		}
	}
	public void SwitchTeam(int team){
		MenuControl._current.PlayAudioClick (0);
		RefreshTeam ();
	}

	/// <summary>
	/// Maps the content's vertical position to a row: y = 1072.5 gives floor(1050 / 350) = 3. The
	/// pool is refilled only while index is below Count / 4 - 2, using integer division here.
	/// </summary>
	public void OnScrollMove(Vector2 pos){
		lastScroll = scroll.anchoredPosition.y;
		index = Mathf.FloorToInt((lastScroll - 22.5f)/350);
		if (index < 0)
			index = 0;

		if (index >= 0 && index < Mathf.Ceil (PlayerData.GetCurrent().characterInventory.Count / 4) - 2f) { 
			RefreshPool (false);
		}

		lastIndex = index;
	}

	/// <summary>
	/// index is an inventory position, used both for the template lookup by id and for the
	/// inventory entry.
	/// </summary>
	void RefreshCard(GameObject obj, int index){
		CharacterData c = MenuControl._current.charTemplate.GetCharById (index);
		int costumeid = PlayerData.GetCurrent().characterInventory [index].costumeid;
		for(int i=0;i<3;i++){
			if(i < c.star){
				if (PlayerData.GetCurrent ().characterInventory [index].transcendstat > i) {
					obj.transform.GetChild(2).GetChild(i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend[1];
				} else {
					obj.transform.GetChild(2).GetChild(i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend[0];
				}
				obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
			}else{
				obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
			}
		}

		obj.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)c.rarity];
		if (MenuControl._current.charIcon.ContainsKey (c.icon)) {
			if (costumeid != 0 && MenuControl._current.charIcon.ContainsKey (c.icon + "_" + costumeid)) {
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [c.icon + "_" + costumeid];
			} else {
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [c.icon];
			}
		} else {
			obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
		}
		obj.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)c.tipe];
		obj.transform.GetChild (3).GetComponent<Text> ().text = c.nama;
		obj.transform.GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString (c.title);
		int plusExp = PlayerData.GetCurrent().characterInventory [index].plusexp/(ExpTable.GetPlusExp(c.rarity,c.star)/5);
		int level = 0;
		float xp = 0;
		PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().characterInventory[index].invenId, out level, out xp);
		obj.transform.GetChild (5).GetComponent<Text> ().text = "lv " + level;
		obj.transform.GetChild (6).GetComponent<Text> ().text = plusExp > 0? "+" + plusExp : string.Empty;


		// A card is greyed if the hero's inventory id appears in any of the five team lists, not
		// just the PvP one.
		bool isGreyed = false;
		foreach(int isi in PlayerData._current.teamA){
			if(isi == PlayerData.GetCurrent().characterInventory [index].invenId){
				isGreyed = true;
			}
		}
		foreach(int isi in PlayerData._current.teamB){
			if(isi == PlayerData.GetCurrent().characterInventory [index].invenId){
				isGreyed = true;
			}
		}
		foreach(int isi in PlayerData._current.teamC){
			if(isi == PlayerData.GetCurrent().characterInventory [index].invenId){
				isGreyed = true;
			}
		}
		foreach(int isi in PlayerData._current.teamDG){
			if(isi == PlayerData.GetCurrent().characterInventory [index].invenId){
				isGreyed = true;
			}
		}
		foreach(int isi in PlayerData._current.teamPvP){
			if(isi == PlayerData.GetCurrent().characterInventory [index].invenId){
				isGreyed = true;
			}
		}
		if (isGreyed) {
			obj.transform.GetChild (7).gameObject.SetActive (true);
		} else {
			obj.transform.GetChild (7).gameObject.SetActive (false);
		}
		if (PlayerData.GetCurrent ().characterInventory [index].isLeader) {
			obj.transform.GetChild (8).gameObject.SetActive (true);
		} else {
			obj.transform.GetChild (8).gameObject.SetActive (false);
		}
		// The click handler opens the detail view for this inventory index.
		AddHeroListListener (obj.GetComponent<Button> (), index);

	}
}
