/*
 * Drives the dungeon hero-list screen: a scrolling grid of the player's heroes and a three-slot
 * team panel for the team in currTeam. OnEnable resets sorting and goes through RefreshPlayerData,
 * which either asks MenuControl to reload or, during slot selection, redraws the list and team
 * directly. The grid reuses a small pool of card objects cloned from child 0 of pnlCharacterList,
 * and OnScrollMove maps the scroll offset to a row in index so RefreshPool can rebind those cards
 * to the right heroes. Clicking a team slot either opens hero detail or sends a team change to the
 * server, whose reply calls RefreshPlayerData again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class HeroListDungeonControl : MonoBehaviour {

	/// <summary>
	/// Set in Awake so other screens can reach the live instance.
	/// </summary>
	public static HeroListDungeonControl _current;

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

	public GameObject dragObject;

	public bool isSelectingSlot;

	public Text txtSort;

	public GameObject btnDescending;

	private bool isDescending = true;

	private int sortType = 0;

	/// <summary>
	/// Team number passed to every PlayerData team query here; SendSetTeam sends currTeam + 1.
	/// </summary>
	private int currTeam = 3;

	/// <summary>
	/// Inventory index last opened in hero detail; OnBackPressed reopens it when a slot selection
	/// is cancelled.
	/// </summary>
	private int currHeroIdx = -1;

	private int maxSlot;

	/// <summary>
	/// Gate for PopulateCharachaterList and RefreshPool: both return early until RefreshListAndTeam
	/// sets it, unless called with isEmpty.
	/// </summary>
	private bool initdone = false;

	/// <summary>
	/// Number of pooled cards bound to heroes; only PopulatePool sets it, so until that runs the
	/// card loops do nothing.
	/// </summary>
	private int childNeeded = 0;

	/// <summary>
	/// Working value written by the card loops: the inventory index the current pooled card shows.
	/// </summary>
	private int currentCardIndex;

	private int selectedId=0;

	public RectTransform scroll;
	
	private float lastScroll = 0;
	private bool isDown;

	private int lastIndex = 0;
	
	/// <summary>
	/// First visible grid row, derived from the scroll offset in OnScrollMove and read by both
	/// card-binding loops.
	/// </summary>
	private int index = 0;

	private int cardIndex;

	private Transform cards;

	private void Awake(){
		_current = this;
	
	}

	// Use this for initialization
	void Start () {
		// OnScrollMove reads this RectTransform's anchored y to work out the visible row.
		scroll =  pnlCharacterList.GetComponent<RectTransform>();

	}
	
	// Update is called once per frame
	void Update () {
		// Hidden every frame, so the drag object never stays visible across frames.
		dragObject.SetActive(false);
		if(Input.GetKeyUp(KeyCode.Escape)){
			OnBackPressed();
		}
	}

	void OnEnable () {
		initdone = false;
		// Each time the panel is shown, sorting goes back to rank, descending.
		isDescending = true;
		sortType = 0;
		RefreshPlayerData(string.Empty);

	}

	/// <summary>
	/// The string parameter fits ServerConnection.PostCompleteDelegate, so this also serves as the
	/// success callback of SendSetTeam.
	/// </summary>
	private void RefreshPlayerData (string s) {
		if (!isSelectingSlot) {
			MenuControl._current.RefreshPlayerData();
		} else {
			if(TeamPreviewControl._current != null)
				TeamPreviewControl._current.RefreshTeam ();
			
			RefreshListAndTeam();
		}
	}

	/// <summary>
	/// Marks init done before populating; otherwise PopulateCharachaterList would return at once.
	/// </summary>
	public void RefreshListAndTeam () {
		initdone = true;
		PopulateCharachaterList (false);
		SwitchTeam (currTeam);
		RefreshTeam ();
		PlayerData._current.ViewHeroList ();
	}

	/// <summary>
	/// Keeps one template (child 0) plus up to 20 clones, fewer when the inventory is smaller; e.g.
	/// 7 heroes give 8 children. Existing children are never removed.
	/// </summary>
	public void PopulatePool(){
		childNeeded = 20;

		if (childNeeded > PlayerData.GetCurrent ().characterInventory.Count) {
			childNeeded = PlayerData.GetCurrent ().characterInventory.Count;
		}
		// Already enough children, so nothing is cloned.
		if (pnlCharacterList.transform.childCount >= childNeeded+1) return;

		GameObject card1 = pnlCharacterList.transform.GetChild (0).gameObject;
		for (int i = pnlCharacterList.transform.childCount; i < childNeeded+1; i++) {
			GameObject card = Instantiate (card1) as GameObject;
			card.transform.SetParent (card1.transform.parent);
		}

	}

	/// <summary>
	/// Rebinds each pooled card to a hero for the current row index and moves it to that hero's
	/// grid cell; cards that map outside the inventory, or every card when isEmpty is set, are
	/// hidden.
	/// </summary>
	void RefreshPool (bool isEmpty = false) {
		if (!initdone && !isEmpty) {
			return;
		}

		for (int i = 0; i < childNeeded; i++) {
			// Child 0 is the template, so pooled card i sits at child i + 1.
			GameObject card = pnlCharacterList.transform.GetChild (i + 1).gameObject;
			card.SetActive (true);
			// With 40 heroes (10 rows, so a threshold of 7): index 0 gives i, index 1 gives 4 + i,
			// index 2 gives 4 + i, and index 7 or more gives (index - 2) * 4 + i, e.g. 20 + i at
			// index 7. The last rule overrides the second.
			currentCardIndex = index * 4 + i; //4 mean: 4 cards per row look "pattern index"
			if(index > 1)
			{
				currentCardIndex = (index-1) * 4 + i;
			}
			if(index >= Mathf.Ceil ((float)PlayerData.GetCurrent ().characterInventory.Count / 4f)-3 && Mathf.Ceil ((float)PlayerData.GetCurrent ().characterInventory.Count / 4f)-3 > 0)
			{
				currentCardIndex = (index-2) * 4 + i;
			}
			if (currentCardIndex < PlayerData.GetCurrent ().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
					RefreshCard (card, currentCardIndex);
					// Four columns 245 apart and rows 350 apart; e.g. currentCardIndex 21 with i =
					// 1 lands at x 358, row 5, y -1947.5.
					card.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (113 + (i % 4) * 245, -197.5f - (currentCardIndex / 4) * 350, 0f);
			} else {
				card.SetActive (false);
			}
		}
	}
	/// <summary>
	/// Sorts the inventory first so card indexes match the new order, then hides and rebinds the
	/// pool and plays each card's pop-in. It also resizes the content, updates the slot count, the
	/// leader-skill panel and the sort controls.
	/// </summary>
	private void PopulateCharachaterList (bool isEmpty = false) {
		if (!initdone && !isEmpty) {
			return;
		}


		PlayerData._current.SortHeroes (sortType, isDescending);
		
		// Counts down to 1, hiding every pooled card but leaving the template alone.
		for (int i = pnlCharacterList.transform.childCount - 1; i > 0; i--) {
			GameObject card = pnlCharacterList.transform.GetChild (i).gameObject;
			card.SetActive (false);
		}
		RefreshPool ();

		// Second pass over the same mapping, only to start the spawn animation on cards that point
		// at a real hero.
		for (int i = 0; i < childNeeded; i++) {

			GameObject card = pnlCharacterList.transform.GetChild (i + 1).gameObject;
			currentCardIndex = index * 4 + i; //4 mean: 4 cards per row look "pattern index"
			if(index > 1)
			{
				currentCardIndex = (index-1) * 4 + i;
			}
			if(index >= Mathf.Ceil ((float)PlayerData.GetCurrent ().characterInventory.Count / 4f)-3 && Mathf.Ceil ((float)PlayerData.GetCurrent ().characterInventory.Count / 4f)-3 > 0)
			{
				currentCardIndex = (index-2) * 4 + i;
			}
			if (currentCardIndex < PlayerData.GetCurrent ().characterInventory.Count && currentCardIndex > -1 && !isEmpty) {
				// Delay grows by column: 0.1, 0.25, 0.4 and 0.55 seconds for columns 0 to 3.
				card.GetComponent<PoppingAnimationControl> ().ShowSpawn (0.1f + (i % 4) * 0.15f);

			} else {
				card.SetActive (false);
			}	
		}

		// Height covers every row, not just the pooled ones; e.g. 41 heroes give ceil(10.25) = 11
		// rows, so 11 * 350 + 35 = 3885.
		pnlCharacterList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (950, (Mathf.Ceil ((float)PlayerData.GetCurrent ().characterInventory.Count / 4)) * 350 + 35);
		txtSlot.text = string.Empty + PlayerData.GetCurrent ().characterInventory.Count + "/" + PlayerData.GetCurrent ().charSlot;

		// The panel hides only when a leader exists but has no leader skill or the skill can't be
		// resolved; with no leader the flag stays true.
		bool isGetLeaderSkill = true;
		if (PlayerData.GetCurrent ().GetLeaderChar () != null) {
			CharacterData charData = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent ().GetLeaderChar ().charCode);
			if (charData.skillLeader == null || charData.skillLeader == string.Empty) {
				isGetLeaderSkill = false;
			} else {
				Skill skillLeader = MenuControl._current.skillList.GetSkillDetail (charData.skillLeader, 0);

				if (skillLeader == null) {
					isGetLeaderSkill = false;
				} else if (MenuControl._current.skillIcon.ContainsKey (skillLeader.icon)) {
					// Skill icon by key, falling back to the "00" icon when the key is missing.
					pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon [skillLeader.icon];
				} else {
					pnlLeaderSkill.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.skillIcon ["00"];
				}
				if (skillLeader != null)
					pnlLeaderSkill.transform.GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString (skillLeader.name);
			}
		}

		if(isGetLeaderSkill)
		{
			pnlLeaderSkill.SetActive(true);	
		}else{
			pnlLeaderSkill.SetActive(false);
		}

		if(sortType==0)
			txtSort.text = "RANK";
		if(sortType==1)
			txtSort.text = "LEVEL";
		if(sortType==2)
			txtSort.text = "RARITY";
		if(sortType==3)
			txtSort.text = "TYPE";

		// Flipping the arrow's y scale to -1 marks descending order.
		btnDescending.transform.localScale = new Vector3(1, (isDescending ? -1 : 1), 1);
	}

	/// <summary>
	/// Hides the dungeon UI through its CanvasGroup and sets HeroDetailControl's static hero id and
	/// source before activating heroDetail, so they are in place when it turns on. i is an index
	/// into characterInventory.
	/// </summary>
	public void OpenHeroDetail (int i) {
		DungeonUIControl._current.GetComponent<CanvasGroup> ().alpha = 0;
		DungeonUIControl._current.GetComponent<CanvasGroup> ().interactable = false;
		DungeonUIControl._current.GetComponent<CanvasGroup> ().blocksRaycasts = false;
		MenuControl._current.HideCockpit ();
		MenuControl._current.pnlLoading.SetActive (true);
		MenuControl._current.PlayAudioClick (0);
		currHeroIdx = i;
		HeroDetailControl.currentHeroInvenIdx = PlayerData.GetCurrent ().characterInventory [i].invenId;
		HeroDetailControl.source = HeroDetailControl.HeroDetailSource.dungeon;

		heroDetail.gameObject.SetActive (true);
	}
	void AddHeroListListener (Button b, int i) {
		// Pooled cards are rebound on every scroll, so old listeners must be cleared or one click
		// would open several heroes.
		b.onClick.RemoveAllListeners ();
		b.onClick.AddListener (() => OpenHeroDetail (i));
	}

	/// <summary>
	/// Draws slot1 to slot3 for currTeam; a member id below 0 means the slot is empty and gets the
	/// empty card face. Child 1 of each slot is shown only while a slot is being chosen.
	/// </summary>
	public void RefreshTeam () {
		for (int t = 0; t < 3; t++) {
			GameObject obj = null;
			if (t == 0) {
				obj = slot1;
			}
			if (t == 1) {
				obj = slot2;
			}
			if (t == 2) {
				obj = slot3;
			}
			if (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t) >= 0) {
				obj.GetComponent<Image> ().sprite = MenuControl._current.heroCardFront;
				obj.transform.GetChild (0).gameObject.SetActive (true);
				CharacterData charData = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent ().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t)).charCode);
				int selCostume = PlayerData.GetCurrent ().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t)).costumeid;
				for (int i = 0; i < 3; i++) {
					// Shows up to three stars, one per star of the hero; the first transcendstat
					// of them use the transcended sprite.
					if (i < charData.star) {
						if (PlayerData.GetCurrent ().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t)).transcendstat > i) {
							obj.transform.GetChild (0).GetChild (1).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
						} else {
							obj.transform.GetChild (0).GetChild (1).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
						}
						obj.transform.GetChild (0).GetChild (1).GetChild (i).gameObject.SetActive (true);
					} else {
						obj.transform.GetChild (0).GetChild (1).GetChild (i).gameObject.SetActive (false);
					}
				}
				
				if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
					// Costume icon keyed "icon_costume" when present, otherwise the base icon,
					// otherwise "00".
					if (selCostume != 0 && MenuControl._current.charIcon.ContainsKey (charData.icon + "_" + selCostume)) {
						obj.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon + "_" + selCostume];
					} else {
						obj.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
					}
				} else {
					obj.transform.GetChild (0).GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
				}

				obj.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)charData.rarity];

				obj.transform.GetChild (0).GetChild (2).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)charData.tipe];

				obj.transform.GetChild (0).GetChild (3).GetComponent<Text> ().text = charData.nama;
				obj.transform.GetChild (0).GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString (charData.title);


				// Bonus level from extra exp; e.g. if GetPlusExp returns 500, each step is 100
				// exp, so 250 plusexp shows "+2".
				int levelcount = PlayerData.GetCurrent ().GetCharByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t)).plusexp / (ExpTable.GetPlusExp (charData.rarity, charData.star) / 5);
				int levelnum = 0;
				float plusTemp = 0;
				PlayerData.GetCurrent ().GetCharLevel (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, t), out levelnum, out plusTemp);
				obj.transform.GetChild (0).GetChild (5).GetComponent<Text> ().text = "lv " + levelnum;
				obj.transform.GetChild (0).GetChild (6).GetComponent<Text> ().text = levelcount > 0 ? "+" + levelcount : string.Empty;

				obj.transform.GetChild (0).GetChild (7).gameObject.SetActive (PlayerData.GetCurrent ().GetTeamMember (currTeam, t).isLeader);
			} else {
				obj.GetComponent<Image> ().sprite = MenuControl._current.heroCardEmpty;
				obj.transform.GetChild (0).gameObject.SetActive (false);
			}

			obj.transform.GetChild (1).gameObject.SetActive (isSelectingSlot);
		}
		MenuControl._current.DismissLoading ();

		// Slot animations start 0.2 s later, after the loading overlay has been dismissed.
		LeanTween.delayedCall (0.2f, () => {
			slot3.GetComponent<ImageAnimation>().StartAnimation(false);
			slot2.GetComponent<ImageAnimation>().StartAnimation(false);
			slot1.GetComponent<ImageAnimation>().StartAnimation(false);
		});
	}

	/// <summary>
	/// Outside selection mode a filled slot opens that hero's detail. In selection mode the slot id
	/// is stored and sent to the server. Both paths end selection mode.
	/// </summary>
	public void TeamClicked (int id) {
		if (!isSelectingSlot) {
			if (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, id) >= 0) {
				OpenHeroDetail (PlayerData.GetCurrent ().GetCharIdxByInvenId (PlayerData.GetCurrent ().GetTeamMemberId (currTeam, id)));
			}
		} else {
			SelectedId (id);
			SendSetTeam ();
		}
		
		isSelectingSlot = false;
	}

	void SendSetTeam () {
		// Registering itself as the error callback lets a retry from the error panel send the same
		// request again.
		MenuControl._current.SetErrorCallback (new MenuControl.ButtonDelegate (SendSetTeam));
		PlayerData.GetCurrent ().SetTeamComp (currTeam + 1, selectedId, HeroDetailControl.currentHeroInvenIdx, new ServerConnection.PostCompleteDelegate (RefreshPlayerData), new ServerConnection.PostErrorDelegate (MenuControl._current.ShowError));
	}

	private void SelectedId (int Id) {
		selectedId=Id;				
	}

	/// <summary>
	/// Any re-sort cancels a pending slot selection before repopulating.
	/// </summary>
	public void Sort (int type) {
		isSelectingSlot = false;
		sortType = type;
		PopulateCharachaterList (false);
	}

	public void ToggleDescending () {
		isSelectingSlot = false;
		isDescending = !isDescending;
		PopulateCharachaterList (false);
	}

	/// <summary>
	/// Ignored while hero detail or the shop is open. A pending slot selection is cancelled and
	/// detail is reopened for currHeroIdx. Execution then goes on: an open error panel is dismissed
	/// first; otherwise this panel closes and the dungeon UI redraws its team.
	/// </summary>
	public void OnBackPressed () {
		if (heroDetail.gameObject.activeSelf) {
			return;
		}
		if (MenuControl._current.pnlShop.activeSelf) {
			return;
		}
		if (isSelectingSlot) {
			isSelectingSlot = false;
			OpenHeroDetail (currHeroIdx);
		}
		
		if (MenuControl._current.pnlError.activeSelf) {
			MenuControl._current.DismissError ();
			return;
		} else {
			MenuControl._current.PlayAudioClick (0);
			this.gameObject.SetActive (false);
			DungeonUIControl._current.RefreshTeam ();
			isSelectingSlot = false;
		}
	}


	/// <summary>
	/// Plays the click sound and redraws the slots for currTeam.
	/// </summary>
	public void SwitchTeam (int team) {
		MenuControl._current.PlayAudioClick (0);
		RefreshTeam ();
	}

	public void OnScrollMove(Vector2 pos)
	{
		lastScroll = scroll.anchoredPosition.y;
		// A row is 350 units with a 22.5 offset; e.g. y 1000 gives floor(977.5 / 350) = 2.
		index = Mathf.FloorToInt((lastScroll - 22.5f) / 350f);
		//35+315y tinggi 1 item

		if(index<0)
		{
			index=0;
		}


		// Count / 4 here is integer division before the cast, so 41 heroes give 10 rows and
		// rebinding happens only while index is below 8.
		if(index>=0 && index < Mathf.Ceil((float)(PlayerData.GetCurrent().characterInventory.Count / 4)) -2)
			RefreshPool(false);
		
		lastIndex = index;

	}

	/// <summary>
	/// Fills one pooled card for inventory slot index: stars, rarity background, icon, type, name,
	/// title and level. It sets the in-team and leader badges and rebinds the click to open this
	/// hero.
	/// </summary>
	void RefreshCard (GameObject obj, int index) {
		CharacterData charData = MenuControl._current.charTemplate.GetCharById (index);
		
		int selCostume = PlayerData.GetCurrent ().characterInventory [index].costumeid;
		for (int i = 0; i < 3; i++) {
			if (i < charData.star) {
				if (PlayerData.GetCurrent ().characterInventory [index].transcendstat > i) {
					obj.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
				} else {
					obj.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
				}
				obj.transform.GetChild (2).GetChild (i).gameObject.SetActive (true);
			} else {
				obj.transform.GetChild (2).GetChild (i).gameObject.SetActive (false);
			}
		}

		obj.transform.GetChild (0).GetChild (0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs [(int)charData.rarity];

		if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
            if (selCostume != 0 && MenuControl._current.charIcon.ContainsKey (charData.icon + "_" + selCostume)) {
                obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[charData.icon + "_" + selCostume];
            }
            else
            {
                obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[charData.icon];
            }
		} else {
			obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"]; 
		}

		obj.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)charData.tipe];
		obj.transform.GetChild(3).GetComponent<Text>().text = charData.nama;
		obj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(charData.title);

		int levelcount = PlayerData.GetCurrent ().characterInventory [index].plusexp / (ExpTable.GetPlusExp (charData.rarity, charData.star) / 5);
		int levelnum = 0;
		float plusTemp = 0;
		PlayerData.GetCurrent ().GetCharLevel (PlayerData.GetCurrent ().characterInventory[index].invenId, out levelnum, out plusTemp);
		obj.transform.GetChild (5).GetComponent<Text> ().text = "lv " + levelnum;
		obj.transform.GetChild (6).GetComponent<Text> ().text = levelcount > 0 ? "+" + levelcount : string.Empty;

		bool isInTeam = false;

		// The in-team badge looks at every team list, not just currTeam, matching by invenId.
		foreach (int i in PlayerData._current.teamA){
			if(i == PlayerData.GetCurrent ().characterInventory[index].invenId){
				isInTeam = true;
			}
		}

		foreach (int i in PlayerData._current.teamB){
			if(i == PlayerData.GetCurrent ().characterInventory[index].invenId){
				isInTeam = true;
			}
		}
		
		foreach (int i in PlayerData._current.teamC){
			if(i == PlayerData.GetCurrent ().characterInventory[index].invenId){
				isInTeam = true;
			}
		}

		foreach (int i in PlayerData._current.teamDG){
			if(i == PlayerData.GetCurrent ().characterInventory[index].invenId){
				isInTeam = true;
			}
		}

		foreach (int i in PlayerData._current.teamPvP){
			if(i == PlayerData.GetCurrent ().characterInventory[index].invenId){
				isInTeam = true;
			}
		}

		if (isInTeam) {
			obj.transform.GetChild (7).gameObject.SetActive (true);
		} else {
			obj.transform.GetChild (7).gameObject.SetActive (false);
		}

		if (PlayerData.GetCurrent ().characterInventory [index].isLeader) {
			obj.transform.GetChild (8).gameObject.SetActive (true);
		} else {
			obj.transform.GetChild (8).gameObject.SetActive (false);
		}

		AddHeroListListener (obj.GetComponent<Button> (), index);

	}

	
}
