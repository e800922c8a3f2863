/*
 * Runs a Unity screen where the player picks one owned character to spend on transcending the hero
 * shown in the hero detail view, then confirms and plays the result effect. OnEnable resets the
 * sort and selection state and calls RefreshHero, which asks PlayerData for a fresh hero list;
 * GetHeroListSuccess then rebuilds the card list through PopulateCharacterList. Candidates must
 * share the current hero's charCode without its last three characters and must not be in a team or
 * be a leader. Clicking a card stores its inventory id in tumbal, and OpenConfirmation runs half a
 * second later to show before/after stats and a price from an XML table cached in the static
 * transPrice. Transcend sends the request, and its success runs BeginTranscend, ShowBlast and
 * ShowPadestal in turn through timed Invoke calls, until CloseTranscendEffect restores the scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine.UI;
using System.Text;

public class HeroTranscendControl : MonoBehaviour {
	/// <summary>
	/// Set to this instance in OnEnable, so other code reaches whichever instance was enabled last.
	/// </summary>
	public static HeroTranscendControl _current;

	public GameObject pnlCharacterList, currCharacter, pnlTumbal;

	// Our hero list
	public List<int> currHeroes;

	//Upgrade components
	private int tumbalCount;
	/// <summary>
	/// Inventory id of the chosen character, where 0 means nothing is chosen; RefreshTumbals
	/// enables btnPowerUp only when it is above 0, and OnEnable, TranscendSuccess and
	/// CloseTranscendEffect reset it.
	/// </summary>
	public int tumbal = 0;
	public int [] valueHeros;
	private int [] hargaSlot;

	public Text txtPrice;		// Cost for powerUp
	int price;

	public Button btnPowerUp;	// Actual button for powerup

	public Text txtSlot;		// Fodder Character Count
	public Text txtSort;		// Sort Type

	int sortType;				// Sort code
	bool isDescending;			// Sorting order flag
	public GameObject btnDescending;

	[Header("Confirmation")]
	public GameObject pnlConfirmation;
	public GameObject pnlTumbalConf;
	public GameObject pnlConfirmationDetail;

	public Text txtStr;
	public Text txtDef;
	public Text txtHp;
	public Text txtSpd;
	public Text txtStrUp;
	public Text txtDefUp;
	public Text txtHpUp;
	public Text txtSpdUp;
	public GameObject charTrans;
	public GameObject charTumbal;
	public GameObject resultStar;
	public Text txtCost;

	[Header("Effect")]
	public GameObject pnlEffect;

	public GameObject heroStage;
	public GameObject pnlInfo;

	[Header("Tutorial")]
	public GameObject[] heroCardTutorials;

	[Header ("tambahan")]
	public List<GameObject> HeroDetailPanel;
	public GameObject transcendHeader;
	public GameObject TranscendWindowPanel;
	public GameObject tumbalStage;
	public GameObject tumbalChar;
	/// <summary>
	/// Static, so all instances share it; GetPrice fills it from the bundle on first use through
	/// RefreshPriceList.
	/// </summary>
	public static  TranscendPrice transPrice;
	/// <summary>
	/// OpenConfirmation sets this to false on entry, so its model-spawning block runs on every
	/// call.
	/// </summary>
	private bool isCharLoaded;

	private bool isFull;
	private int now;											// Current exp
	private int then;
	private int baseHeroValue;

	private int childNeeded;

	private int maxExp;		// max exp

	/// <summary>
	/// Holds indices into characterInventory, not inventory ids; PopulateCharacterList builds it
	/// and RefreshCard reads it by data index.
	/// </summary>
	public List<int> availableForTumbal;
	private int currentCardIndex;

	public RectTransform scroll;

	private float lastScroll;				// Scroll position
	private bool isDown;					// Scrolling Direction
	private int lastIndex;					// Last character index
	/// <summary>
	/// Scroll row index computed in OnScrollMove; RefreshPool turns it into the first data index
	/// shown by the pooled cards.
	/// </summary>
	private int index;

	private int cardIndex;					// Card index list
	private Transform cards;				// Reference to card list

	void Start ()
	{
	}
	void Update(){
		// OnScrollMove reads scroll, so it must be set before the first scroll event; it is
		// reassigned here every frame.
		scroll = pnlCharacterList.GetComponent<RectTransform>();
	}

	void OnEnable()
	{
		// Each time the screen opens, sorting starts at code 0 (label "RANK"), descending.
		sortType = 0;
		isDescending = true;

		_current = this;
		if (MenuControl._current.currTutorialSeq == 3 && PlayerData._current.currTutorialIdx == 1) {

			MenuControl._current.ShowTutorial (3);
		}

		valueHeros = new int[]{ 100, 140, 200, 500, 140, 200, 500, 660, 500, 700, 1225, 2000 }; // this reflects the exp that a certain character when used as fodder
		hargaSlot = new int[]{ 1500, 1750, 2250, 2500, 3000, 3500, 4000, 4500, 5000, 6000, 7500, 8500 };
		tumbal = 0;
		foreach(GameObject go in HeroDetailPanel) {
			go.SetActive (false);
		}
		TranscendWindowPanel.SetActive (true);
		transcendHeader.SetActive (true);
		// Turns the stage 150 degrees about Y; OpenConfirmation spawns models with zero local
		// rotation under it, so they face this angle.
		tumbalStage.transform.localEulerAngles = Vector3.up * 150f;

		pnlConfirmation.SetActive (false);
		TranscendWindowPanel.SetActive (true);
		RefreshHero ();
		// With isEmpty true the candidate filter is skipped, so tumbalCount stays 0 and the panel
		// height is 35 until GetHeroListSuccess rebuilds with filtering.
		PopulateCharacterList (true);

	}

	void OnDisable(){
		// Shows the HeroDetailPanel entries again after OnEnable hid them.
		foreach(GameObject go in HeroDetailPanel) {
			go.SetActive (true);
			gameObject.SetActive (false);
		}
		TranscendWindowPanel.SetActive (false);
	}

	/// <summary>
	/// Resolves the hero's list index from HeroDetailControl.currentHeroInvenIdx and reads its plus
	/// exp and value, then registers itself as the error callback so a retry repeats the whole
	/// refresh. The success callback of the hero list request runs PopulateCharacterList.
	/// </summary>
	public void RefreshHero()
	{
		int index = PlayerData.GetCurrent().GetCharIdxByInvenId(HeroDetailControl.currentHeroInvenIdx);
		CharacterData charData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().characterInventory[index].charCode);
		now = PlayerData.GetCurrent().characterInventory[index].plusexp;						// Get Current experience
		baseHeroValue = GetHeroValue(charData.rarity, charData.star);							// Get Current Exp Gain
		maxExp = ExpTable.GetPlusExp(charData.rarity, charData.star);							// Get Max Expprogressbar
 
		MenuControl._current.SetErrorCallback (RefreshHero);									// Error handling
		PlayerData.GetCurrent ().GetHeroList (GetHeroListSuccess, MenuControl._current.ShowError);	// Get fresh herolist
	}

	/// <summary>
	/// Takes the result string of a request callback, ignores it and reruns RefreshHero.
	/// </summary>
	void RefreshAll(string result)
	{
		RefreshHero ();
	}

	void GetHeroListSuccess (string result)
	{
		// Dismisses the loading indicator, then rebuilds the list with the candidate filter
		// (isEmpty false).
		MenuControl._current.DismissLoading ();
		PopulateCharacterList (false);
	}

	/// <summary>
	/// Updates the header card for the hero being transcended: stars, name with plus level, level,
	/// and whether the power-up button can be pressed.
	/// </summary>
	void RefreshTumbals()
	{
		for (int j = 0; j < currHeroes.Count; j++) {
			bool isSelected = tumbal == currHeroes [j];
		}
		CharacterData charData = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).charCode);
		int costumeId = PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).costumeid;
		
		// Child 2 holds three star slots. Slots at or above charData.star are hidden. Slots below
		// transcendstat get sprite 1 and the rest get sprite 0; for example star 3 with
		// transcendstat 1 gives sprite 1, 0, 0.
		for (int i = 0; i < 3; i++) {
			if (i < charData.star) {
				if (PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).transcendstat > i) {
					currCharacter.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
				} else {
					currCharacter.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
				}
				currCharacter.transform.GetChild (2).GetChild (i).gameObject.SetActive (true);
			} else {
				currCharacter.transform.GetChild (2).GetChild (i).gameObject.SetActive (false);
			}
		}
		// Integer division by one fifth of the max plus exp; with a max of 1000 the step is 200,
		// so plusexp 450 shows " +2" and plusexp below 200 adds nothing to the name.
		int plusLevel = PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).plusexp / (ExpTable.GetPlusExp (charData.rarity, charData.star) / 5);
		currCharacter.transform.GetChild (0).GetComponent<Text> ().text = charData.nama + ((plusLevel > 0) ? " +" + plusLevel : string.Empty);
		int lvl = 0;
		float frac = 0f;
		int aa = HeroDetailControl.currentHeroInvenIdx;
		PlayerData.GetCurrent ().GetCharLevel (aa, out lvl, out frac);
		currCharacter.transform.GetChild (1).GetComponent<Text> ().text = "lv "+lvl;
		if (tumbal > 0) {
			btnPowerUp.interactable = true;
			charData = MenuControl._current.charTemplate.GetCharByCode (PlayerData.GetCurrent ().GetCharByInvenId (tumbal).charCode);
			costumeId = PlayerData.GetCurrent ().GetCharByInvenId (tumbal).costumeid;
		} else {
			btnPowerUp.interactable = false;
		}
	}

	/// <summary>
	/// Linear search for the row that matches both rarity and transcend level; with no match it
	/// returns 0, and OpenConfirmation then shows a price of 0.
	/// </summary>
	public int GetPrice(CharacterData.Rarity rarity,int transcend){
		if(transPrice == null){
			RefreshPriceList();
		}
		foreach(TranscendPriceDetail tpd in transPrice.priceDetail){
			if(tpd.rarity == rarity && tpd.transcend == transcend){
				return tpd.price;
			}
		}
		return 0;
	}

	/// <summary>
	/// Reads the "transcendcost" asset from the "xml" bundle as a string, re-encodes it as UTF-8
	/// into a memory stream and deserializes it with XmlSerializer into the shared transPrice.
	/// </summary>
	public static void  RefreshPriceList()
	{
		XmlSerializer mySerializer = new XmlSerializer(typeof(TranscendPrice));
		string str = BundlesReferences.LoadAssetOnBundle("xml", "transcendcost").ToString();
		byte[] byteArray = Encoding.UTF8.GetBytes(str);
		MemoryStream stream = new MemoryStream(byteArray);
		transPrice = mySerializer.Deserialize(stream) as TranscendPrice;
		stream.Close();
	}

	/// <summary>
	/// Makes sure the list panel has child 0 (the template, never shown as a card) plus childNeeded
	/// clones. childNeeded is capped at 20 or the inventory size, so an inventory of 7 needs 8
	/// children.
	/// </summary>
	public void PopulatePool(){
		childNeeded = 20;

		if (childNeeded > PlayerData.GetCurrent ().characterInventory.Count)
			childNeeded = PlayerData.GetCurrent ().characterInventory.Count;
		
		// Add more child objects to instance, if end user has an increasing list
		if (pnlCharacterList.transform.childCount >= childNeeded+1) {
			return;
		}
		GameObject dummySrc = pnlCharacterList.transform.GetChild (0).gameObject;
		for (int i = pnlCharacterList.transform.childCount; i < childNeeded+1; i++) {
			GameObject newCard = GameObject.Instantiate (dummySrc) as GameObject;
			newCard.transform.SetParent (dummySrc.transform.parent);
		}
	}
	/// <summary>
	/// Virtualized list: each pooled card (children 1 to childNeeded) is mapped to a data index
	/// from the scroll row, four cards per row, and cards whose index falls outside the data are
	/// hidden. The offset subtracted from the row always moves by a multiple of 4, so i % 4 matches
	/// the item's column.
	/// </summary>
	private void RefreshPool()
	{
		//distance from item to item is 350

		for (int i = 0; i < childNeeded; i++) {
			GameObject newCard = pnlCharacterList.transform.GetChild (1 + i).gameObject;
			newCard.SetActive (true);
			//calling RefreshCard
			currentCardIndex = index * 4 + i;
			if (index > 1) {
				currentCardIndex = (index - 1) * 4 + i;
			}
			if (index >= Mathf.Ceil (tumbalCount / 4f) - 3 && Mathf.Ceil (tumbalCount / 4f) - 3 > 0) {
				currentCardIndex = (index - 2) * 4 + i;
			}
			if (currentCardIndex < tumbalCount && currentCardIndex > -1) { 
				RefreshCard (newCard, currentCardIndex);
				// Column spacing is 245 and row spacing is 350 from a top margin of 35; item 9 on
				// card i=1 lands at x 245, y -35 - 2*350 = -735.
				newCard.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 ((i % 4) * 245, -35 - ((currentCardIndex) / 4) * 350, 0);
			} else
				newCard.SetActive (false);
		}
	}


	/// <summary>
	/// Runs in two passes. The first pass builds availableForTumbal and tumbalCount, then drives
	/// the pooled cards and their pop-in animation. The second pass re-sorts and lays out one card
	/// per candidate directly from the inventory, collects their inventory ids in currHeroes and
	/// binds their click handlers. It ends by sizing the panel and setting the labels.
	/// </summary>
	void PopulateCharacterList(bool isEmpty=false)
	{
		RefreshTumbals ();

		// Execute a default sorting
		PlayerData._current.SortHeroes (sortType, isDescending);

		tumbalCount = 0;
		availableForTumbal = new List<int>();
		if(!isEmpty)
		{
			// The candidate filter skips the hero itself, any member of a team, the leader, and
			// any character whose charCode without its last three characters differs from the
			// hero's.
			for (int i = 0; i < PlayerData.GetCurrent ().characterInventory.Count; i++) {
				if (PlayerData.GetCurrent ().characterInventory [i].invenId == HeroDetailControl.currentHeroInvenIdx)
					continue;
				if (PlayerData.GetCurrent ().characterInventory [i].IsInTeam () || PlayerData.GetCurrent ().characterInventory [i].isLeader)
					continue;
				if(PlayerData.GetCurrent().characterInventory[i].charCode.Substring (0,PlayerData.GetCurrent().characterInventory[i].charCode.Length - 3) !=
					PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).charCode.Substring (0, PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).charCode.Length - 3))
						continue;

				tumbalCount++;
				availableForTumbal.Add (i);
			}
		}

		// Hides every card except the template at child 0 before the pool is refilled.
		for (int i = pnlCharacterList.transform.childCount - 1; i > 0; i--) {
			pnlCharacterList.transform.GetChild (i).gameObject.SetActive (false);
		}
		RefreshPool ();
		for (int i = 0; i < childNeeded; i++) {
			GameObject newCard =  pnlCharacterList.transform.GetChild(i+1).gameObject;
			currentCardIndex = index * 4 + i;
			if (index > 1) {
				currentCardIndex = (index - 1) * 4 + i;
			}
			if (index >= Mathf.Ceil (tumbalCount / 4f) - 3 && Mathf.Ceil (tumbalCount / 4f) - 3 > 0) {
				currentCardIndex = (index - 2) * 4 + i;
			}
			if (currentCardIndex < tumbalCount && currentCardIndex > -1) {
				// The spawn delay grows by column: column 0 waits 0.1 s and column 3 waits 0.25 s.
				newCard.GetComponent<PoppingAnimationControl> ().ShowSpawn (.1f + (i % 4) * .05f);
			} else
				newCard.SetActive (false);
		}

		PlayerData._current.SortHeroes (sortType, isDescending);
		for (int i = pnlCharacterList.transform.childCount - 1; i > 0; i--) {
			pnlCharacterList.transform.GetChild (i).gameObject.SetActive (false);
		}
		int currCnt = 0;
		GameObject charListDummySrc = pnlCharacterList.transform.GetChild (0).gameObject;
		currHeroes = new List<int>();
		for (int i = 0; i < PlayerData.GetCurrent ().characterInventory.Count; i++) {
			// Uses the same rule as the first filter, in a different order: code prefix and not
			// the hero itself, then not in a team and not the leader.
			if (PlayerData.GetCurrent ().characterInventory [i].charCode.Substring (0, PlayerData.GetCurrent ().characterInventory [i].charCode.Length - 3) ==
				PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).charCode.Substring (0, PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).charCode.Length - 3)
				&& PlayerData.GetCurrent ().characterInventory [i].invenId != HeroDetailControl.currentHeroInvenIdx) {
				if(!PlayerData.GetCurrent().characterInventory[i].IsInTeam() && !PlayerData.GetCurrent().characterInventory[i].isLeader)
					currHeroes.Add(PlayerData.GetCurrent().characterInventory[i].invenId);
				else
					continue;
			} else
				continue;
			GameObject newCard;
			// Reuses child currCnt+1 when it exists and otherwise clones the template, so the
			// panel can grow past the pool size.
			if (pnlCharacterList.transform.childCount > currCnt + 1) {
				newCard = pnlCharacterList.transform.GetChild (currCnt + 1).gameObject;
				newCard.SetActive (true);
			} else {
				newCard = GameObject.Instantiate (charListDummySrc) as GameObject;
				newCard.transform.SetParent (charListDummySrc.transform.parent);
			}
			newCard.transform.localScale = Vector3.one;
			newCard.transform.localEulerAngles = Vector3.zero;
			newCard.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 ((currCnt % 4) * 245, -35 - ((currCnt) / 4) * 350, 0);
			// Looked up by inventory index i, the same way RefreshCard uses its availableForTumbal
			// entries.
			CharacterData charData = MenuControl._current.charTemplate.GetCharById (i);
			for (int j = 0; j < 3; j++) {
				Debug.Log ("this one "+newCard.name);
				if (j < charData.star) {
					if (PlayerData.GetCurrent ().characterInventory [i].transcendstat > j) {
						newCard.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
					} else {
										
						newCard.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
					}
					newCard.transform.GetChild (2).GetChild (j).gameObject.SetActive (true);
				} else {
					newCard.transform.GetChild (2).GetChild (j).gameObject.SetActive (false);
				}
			}
			// Card layout the prefab must match: child 0 holds the rarity background and icon,
			// then 1 type icon, 2 stars, 3 name, 4 title, 5 level, 6 plus level, 7 team marker, 8
			// leader marker.
			newCard.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)charData.rarity];
			if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
				newCard.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
			} else {
				// The "00" key is the fallback icon when the template's icon is not loaded; this
				// pass never uses costume icons.
				newCard.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
			}
			newCard.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)charData.tipe];

			newCard.transform.GetChild (3).GetComponent<Text> ().text = charData.nama;
			newCard.transform.GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString (charData.title);

			int plusLevel = PlayerData.GetCurrent ().characterInventory [i].plusexp / (ExpTable.GetPlusExp (charData.rarity, charData.star) / 5);
			
			int lvl = 0;
			float frac = 0f;
			PlayerData.GetCurrent ().GetCharLevel (PlayerData.GetCurrent ().characterInventory [i].invenId, out lvl, out frac);
			newCard.transform.GetChild(5).GetComponent<Text>().text = "lv "+lvl;
			newCard.transform.GetChild (6).GetComponent<Text> ().text = (plusLevel>0)?"+"+plusLevel:string.Empty;
			bool isInTeam = false;
			// Checks all five team arrays (A, B, C, DG, PvP) for this inventory id to decide
			// whether the team marker at child 7 is shown.
			for (int k = 0; k < PlayerData._current.teamA.Length; k++) {
				if (PlayerData._current.teamA [k] == PlayerData.GetCurrent ().characterInventory [i].invenId) {
					isInTeam = true;
				}
			}
			for (int k = 0; k < PlayerData._current.teamB.Length; k++) {
				if (PlayerData._current.teamB [k] == PlayerData.GetCurrent ().characterInventory [i].invenId) {
					isInTeam = true;
				}
			}
			for (int k = 0; k < PlayerData._current.teamC.Length; k++) {
				if (PlayerData._current.teamC [k] == PlayerData.GetCurrent ().characterInventory [i].invenId) {
					isInTeam = true;
				}
			}
			for (int k = 0; k < PlayerData._current.teamDG.Length; k++) {
				if (PlayerData._current.teamDG [k] == PlayerData.GetCurrent ().characterInventory [i].invenId) {
					isInTeam = true;
				}
			}
			for (int k = 0; k < PlayerData._current.teamPvP.Length; k++) {
				if (PlayerData._current.teamPvP [k] == PlayerData.GetCurrent ().characterInventory [i].invenId) {
					isInTeam = true;
				}
			}
			if(isInTeam)
			{
				newCard.transform.GetChild (7).gameObject.SetActive(true);
			}
			else {
				newCard.transform.GetChild (7).gameObject.SetActive(false);
			}
			if(PlayerData.GetCurrent().characterInventory[i].isLeader){
				newCard.transform.GetChild (8).gameObject.SetActive(true);
			} else {
				newCard.transform.GetChild (8).gameObject.SetActive(false);
			}
			SetTumbalListener (newCard.GetComponent<Button> (), PlayerData.GetCurrent().characterInventory[i].invenId);
			currCnt++;
		}

		pnlCharacterList.GetComponent<RectTransform>().sizeDelta = new Vector2(950,((currCnt/4)+1) * 350);
		txtSlot.text = "" + PlayerData.GetCurrent().characterInventory.Count+"/"+PlayerData.GetCurrent().charSlot;
		// This assignment overrides the height set two lines above: with 9 candidates, ceil(9/4) =
		// 3 rows gives 3*350 + 35 = 1085.
		pnlCharacterList.GetComponent<RectTransform> ().sizeDelta = new Vector2 (950, Mathf.Ceil (tumbalCount / 4f) * 350 + 35);
		// Also overrides the earlier slot text, so the count shown is the number of candidates out
		// of charSlot.
		txtSlot.text = "" + tumbalCount + "/" + PlayerData.GetCurrent ().charSlot;
		if (sortType == 0)
			txtSort.text = "RANK";
		if (sortType == 1)
			txtSort.text = "LEVEL";
		if (sortType == 2)
			txtSort.text = "RARITY";
		if (sortType == 3)
			txtSort.text = "TYPE";

		// Flips the sort-direction button vertically, using a Y scale of -1 while descending.
		btnDescending.transform.localScale = new Vector3(1f, isDescending ? -1 : 1, 1f);
	}

	void SetTumbalListener (Button btn, int idx)
	{
		// Cards are reused across rebuilds, so old listeners are removed first; otherwise one
		// click would fire SetTumbal for every id the card has held.
		btn.onClick.RemoveAllListeners();
		btn.onClick.AddListener(delegate {
			SetTumbal(idx);
		});
	}
	/// <summary>
	/// Rebuilds the list so the header and button reflect the choice, then opens the confirmation
	/// after 0.5 s. Invoke looks the method up by its name string, so renaming OpenConfirmation
	/// breaks this call.
	/// </summary>
	public void SetTumbal(int idx)
	{
		Debug.Log(idx);
		tumbal = idx;
		PopulateCharacterList();
		Invoke("OpenConfirmation", .5f);
	}


	int GetHeroValue(CharacterData.Rarity rarity, int star)
	{
		int heroValue=0;
		// Rarity enum value plus 4 for each star above one; rarity value 2 at 3 stars gives 2 + 8
		// = 10.
		heroValue = (int)rarity + (star-1) * 4;

		return heroValue;
	}

	public void Transcend(){
		// Registers itself as the error callback so a retry resends the same hero and tumbal pair.
		MenuControl._current.SetErrorCallback(Transcend);
		PlayerData.GetCurrent().TranscendHero(HeroDetailControl.currentHeroInvenIdx, tumbal, TranscendSuccess, MenuControl._current.ShowError);
	}

	void TranscendSuccess(string res)
	{
		Debug.Log(res);
		// Clears the selection before the effect sequence starts.
		tumbal = 0;
		MenuControl._current.DismissLoading();
		BeginTranscend ();
	}

	public void Sort(int type)
	{
		sortType = type;
		PopulateCharacterList ();
	}

	public void ToggleDescending()
	{
		isDescending = !isDescending;
		PopulateCharacterList ();
	}

	/// <summary>
	/// Fills the confirmation panel with the transcended hero and the chosen character, spawns the
	/// chosen character's model, shows current stats next to stats with the next transcend bonus,
	/// and sets the cost.
	/// </summary>
	public void OpenConfirmation(){
		isCharLoaded = false;
		CharacterStatus c_stat = PlayerData.GetCurrent().GetCharByInvenId(tumbal);
		int costumeid = c_stat.costumeid;
	
		int lvl = 0;
		int lvl2 = 0;
		float frac = 0f;
		float frac2 = 0f;
		CharacterData trans = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode );
		CharacterData tumba = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(tumbal).charCode );
		int plusLevelMat = PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).plusexp / (ExpTable.GetPlusExp (trans.rarity, trans.star) / 5);
		int plusLevelChar = PlayerData.GetCurrent ().GetCharByInvenId (tumbal).plusexp / (ExpTable.GetPlusExp (tumba.rarity, tumba.star) / 5);
		PlayerData.GetCurrent ().GetCharLevel (HeroDetailControl.currentHeroInvenIdx, out lvl, out frac);
		PlayerData.GetCurrent ().GetCharLevel (tumbal, out lvl2, out frac2);
		pnlConfirmation.SetActive(true);
		pnlConfirmationDetail.SetActive(true);
		TranscendWindowPanel.SetActive (false);
		charTrans.transform.GetChild (0).GetComponent<Text> ().text = trans.nama + ((plusLevelMat > 0) ? " +" + plusLevelMat : string.Empty);
		charTrans.transform.GetChild (1).GetComponent<Text> ().text = "Level "+lvl;
		for (int i = 0; i < 3; i++) {
			if (i < trans.star) {
				if (PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).transcendstat > i) {
					charTrans.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
				} else {
					charTrans.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
				}
				charTrans.transform.GetChild (2).GetChild (i).gameObject.SetActive (true);
			} else {
				charTrans.transform.GetChild (2).GetChild (i).gameObject.SetActive (false);
			}
		}
		if (!isCharLoaded) {
			isCharLoaded = true;
			// Child 1 of tumbalStage holds the model from an earlier confirmation; Destroy only
			// takes effect at the end of the frame.
			if (tumbalStage.transform.childCount == 2) {
				Destroy (tumbalStage.transform.GetChild (1).gameObject);
			}
			// A non-zero costume id appends "_" plus the id, so costume 2 loads prefabName + "_2".
			// The animator name first drops the last three characters of prefabName.
			tumbalChar = Instantiate (BundlesReferences.LoadAssetOnBundle ("prefab", tumba.prefabName + ((costumeid == 0) ? string.Empty : "_" + costumeid)) as GameObject);
			tumbalChar.GetComponent<Animator> ().runtimeAnimatorController = BundlesReferences.LoadAssetOnBundle ("animatoridle", tumba.prefabName.Substring (0, tumba.prefabName.Length - 3) + ((costumeid == 0) ? string.Empty : "_" + costumeid)) as RuntimeAnimatorController;
			tumbalChar.transform.SetParent (tumbalStage.transform);
			tumbalChar.transform.localScale = Vector3.one * tumbalChar.GetComponent<HeroControl> ().realSize;
			tumbalChar.transform.localEulerAngles = Vector3.zero;
			tumbalChar.transform.localPosition = Vector3.zero;
			tumbalChar.GetComponent<Animator> ().enabled = true;

			charTumbal.transform.GetChild (0).GetComponent<Text> ().text = tumba.nama + ((plusLevelChar > 0) ? " +" + plusLevelChar : string.Empty);
			charTumbal.transform.GetChild (1).GetComponent<Text> ().text = "Level "+lvl2;

			for (int i = 0; i < 3; i++) {
				if (i < tumba.star) {
					if (PlayerData.GetCurrent ().GetCharByInvenId (tumbal).transcendstat > i) {
						charTumbal.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
					} else {
						charTumbal.transform.GetChild (2).GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
					}
					charTumbal.transform.GetChild (2).GetChild (i).gameObject.SetActive (true);
				} else {
					charTumbal.transform.GetChild (2).GetChild (i).gameObject.SetActive (false);
				}
			}
		}
		// The stat is (base + growth * (lvl - 1)) * (1 + 0.1 * plus level); base 100, growth 5,
		// level 11 and +2 give 150 * 1.2 = 180. "{0:#,0}" rounds and groups thousands.
		txtStr.text = string.Format("{0:#,0}",((trans.STRB + (trans.STRG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)));
		txtDef.text = string.Format("{0:#,0}",((trans.DEFB + (trans.DEFG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)));
		txtHp.text = string.Format("{0:#,0}",((trans.HPB + (trans.HPG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)));
		// Speed grows with level but has no plus-level multiplier.
		txtSpd.text = string.Format("{0:#,0}",trans.SPDB + (trans.SPDG01 * (lvl - 1)));

		int addHpUp = 0;
		int addDefUp = 0;
		int addSpdUp = 0;
		int addStrUp = 0;
		int nextTranscend = 0;
		// Next level is transcendstat + 1 while below the star count, otherwise 0; a 3-star hero
		// at transcendstat 3 looks up level 0.
		nextTranscend = (PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).transcendstat < trans.star) ? PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).transcendstat + 1 : 0;
		// The bonus is found by the code without its last three characters and is added flat after
		// the plus multiplier.
		TransStat tstat = MenuControl._current.transcendList.GetTranscendByCode (trans.code.Substring (0, trans.code.Length - 3), nextTranscend);
		addStrUp += tstat.str;
		addHpUp += tstat.hp;
		addDefUp += tstat.def;
		addSpdUp += tstat.spd;
		txtStrUp.text = string.Format("{0:#,0}",(((trans.STRB + (trans.STRG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)) + addStrUp));
		txtDefUp.text = string.Format("{0:#,0}",(((trans.DEFB + (trans.DEFG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)) + addDefUp));
		txtHpUp.text = string.Format("{0:#,0}",(((trans.HPB + (trans.HPG01 * (lvl - 1))) * (1f + 0.1f * plusLevelMat)) + addHpUp));
		txtSpdUp.text = string.Format("{0:#,0}",(trans.SPDB + (trans.SPDG01 * (lvl - 1)) + addSpdUp));
		for (int i = 0; i < 3; i++) {
			if (i < trans.star) {
				// The test uses i - 1, so slots 0 through transcendstat get sprite 3; at
				// transcendstat 1, slots 0 and 1 show sprite 3 and slot 2 shows sprite 2, one more
				// filled star than now.
				if (PlayerData.GetCurrent ().GetCharByInvenId (HeroDetailControl.currentHeroInvenIdx).transcendstat > i - 1) {
					resultStar.transform.GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [3];
				} else {
					resultStar.transform.GetChild (i).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [2];
				}
				resultStar.transform.GetChild (i).gameObject.SetActive (true);
			} else {
				resultStar.transform.GetChild (i).gameObject.SetActive (false);
			}
		}
		// Priced for the next transcend level; the text turns red when gold is below the price,
		// and txtCost shows the same value.
		price = GetPrice(trans.rarity, PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).transcendstat+1);
		txtPrice.text = string.Format("{0:#,0}",price);
		if (PlayerData.GetCurrent ().gold >= price)
			txtPrice.color = Color.white;
		else
			txtPrice.color = Color.red;
		
		txtCost.text = System.String.Format("{0:#,0}",price);
	}
	public void BeginTranscend(){
		CharacterData you = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetHeroByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode);
		int lvl = 0;
		float frac = 0f;
		PlayerData.GetCurrent ().GetHeroByInvenId (HeroDetailControl.currentHeroInvenIdx).GetLevel (out lvl, out frac);
		// The level cap shown is 30 plus 2 for each transcend level counting the next one;
		// transcendstat 1 gives "LEVEL MAX 34".
		pnlInfo.transform.GetChild (1).GetComponent<Text> ().text = "LEVEL MAX " + (30 + ((PlayerData.GetCurrent ().GetHeroByInvenId (HeroDetailControl.currentHeroInvenIdx).transcendstat + 1) * 2));

		pnlConfirmationDetail.SetActive(false);
		Invoke ("ShowBlast", .5f);
	}
	/// <summary>
	/// Undoes the effect scene: closes the confirmation, returns the hero model through
	/// HeroDetailControl, hides the effect, turns the main camera back on, refreshes player data
	/// and clears the selection.
	/// </summary>
	public void CloseTranscendEffect ()
	{
		CloseConfirmation ();
		HeroDetailControl._current.SetCharacterBack ();
		pnlEffect.SetActive (false);
		MenuControl._current.mainCamera.SetActive (true);
		MenuControl._current.RefreshPlayerData ();
		tumbal = 0;
	}
	/// <summary>
	/// Does the same close and, when isGotoDetails is true, also navigates back from the hero
	/// detail view.
	/// </summary>
	public void CloseTranscendEffect (bool isGotoDetails)
	{
		CloseTranscendEffect ();
		if (isGotoDetails) {
			HeroDetailControl._current.OnBackPressed (false);
		}
	}
	/// <summary>
	/// Starts the effect in mode 2, then moves the hero onto the pedestal 0.2 s later.
	/// </summary>
	public void ShowBlast(){
		pnlEffect.GetComponent<PowerRankUpEffectControl> ().mode = 2;
		pnlEffect.SetActive (true);
		Invoke ("ShowPadestal", .2f);
	}
	/// <summary>
	/// Turns off the main camera, which stays off until CloseTranscendEffect, and moves
	/// HeroDetailControl's model under heroStage scaled by realSize and turned 180 degrees. The
	/// whole hierarchy is put on layer 11 so each child renders with the model.
	/// </summary>
	public void ShowPadestal(){
		MenuControl._current.mainCamera.SetActive (false);
		GameObject heroObj = HeroDetailControl._current.character;
		heroObj.transform.SetParent (heroStage.transform);
		heroObj.transform.localScale = Vector3.one * heroObj.GetComponent<HeroControl> ().realSize;
		heroObj.transform.localPosition = Vector3.zero;
		heroObj.transform.localEulerAngles = new Vector3 (0, 180f, 0);
		SetLayerRecursively (heroObj, 11);
		heroStage.SetActive (true);
	}
	public void CloseConfirmation(){
		pnlConfirmation.SetActive (false);
	}

	/// <summary>
	/// Depth-first walk that sets the layer on the object and then on each descendant.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int newLayer){
		if (null == obj) {
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform) {
			if (null == child) {
				continue;
			}
			SetLayerRecursively (child.gameObject, newLayer);
		}
	}

	public void OnScrollMove(Vector2 pos)
	{
		lastScroll = scroll.anchoredPosition.y;
		// Rows are 350 apart, offset by 22.5; a scroll Y of 900 gives floor(877.5 / 350) = 2, and
		// negative results are clamped to 0.
		index = Mathf.FloorToInt((lastScroll - 22.5f) / 350f);
		if (index < 0)
			index = 0;
		// tumbalCount / 4 is integer division here, so Ceil receives a whole number; 40 candidates
		// allow refreshes for rows 0 through 7, and 10 candidates give 2 - 2 = 0, so the pool is
		// never refreshed.
		if (index >= 0 && index < Mathf.Ceil (tumbalCount / 4) - 2)
			RefreshPool ();
		lastIndex = index;
	}

	/// <summary>
	/// Fills a pooled card for availableForTumbal[index], using the same child layout as
	/// PopulateCharacterList, and binds its click to that character's inventory id.
	/// </summary>
	private void RefreshCard(GameObject obj,int index)
	{
		CharacterData charData = MenuControl._current.charTemplate.GetCharById(availableForTumbal[index]);
		int costumeId = PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].costumeid;
		for (int j = 0; j < 3; j++) {
			if (j < charData.star) {
				if (PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].transcendstat > j) {
					obj.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [1];
				} else {
					obj.transform.GetChild (2).GetChild (j).GetComponent<Image> ().sprite = MenuControl._current.heroStarTranscend [0];
				}
				obj.transform.GetChild (2).GetChild (j).gameObject.SetActive (true);
			} else {
				obj.transform.GetChild (2).GetChild (j).gameObject.SetActive (false);
			}
		}
		obj.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.rarityBGs [(int)charData.rarity];
		if (MenuControl._current.charIcon.ContainsKey (charData.icon)) {
			// A costume icon keyed as icon + "_" + costumeId is used only when the costume is
			// non-zero and the key is loaded; otherwise the base icon is used.
			if (costumeId != 0 && MenuControl._current.charIcon.ContainsKey (charData.icon + "_" + costumeId)) {
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon + "_" + costumeId];
			} else
				obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon [charData.icon];
		} else {
			obj.transform.GetChild (0).GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.charIcon ["00"];
		}
		obj.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)charData.tipe];

		obj.transform.GetChild (3).GetComponent<Text> ().text = charData.nama;
		obj.transform.GetChild (4).GetComponent<Text> ().text = WordingControl.GetLocalizedString (charData.title);

		int plusLevel = PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].plusexp / (ExpTable.GetPlusExp (charData.rarity, charData.star) / 5);

		int lvl = 0;
		float frac = 0f;
		PlayerData.GetCurrent ().GetCharLevel (PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId, out lvl, out frac);
		obj.transform.GetChild(5).GetComponent<Text>().text = "lv "+lvl;
		obj.transform.GetChild (6).GetComponent<Text> ().text = (plusLevel>0)?"+"+plusLevel:string.Empty;
		bool isInTeam = false;
		for (int k = 0; k < PlayerData._current.teamA.Length; k++) {
			if (PlayerData._current.teamA [k] == PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId) {
				isInTeam = true;
			}
		}
		for (int k = 0; k < PlayerData._current.teamB.Length; k++) {
			if (PlayerData._current.teamB [k] == PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId) {
				isInTeam = true;
			}
		}
		for (int k = 0; k < PlayerData._current.teamC.Length; k++) {
			if (PlayerData._current.teamC [k] == PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId) {
				isInTeam = true;
			}
		}
		for (int k = 0; k < PlayerData._current.teamDG.Length; k++) {
			if (PlayerData._current.teamDG [k] == PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId) {
				isInTeam = true;
			}
		}
		for (int k = 0; k < PlayerData._current.teamPvP.Length; k++) {
			if (PlayerData._current.teamPvP [k] == PlayerData.GetCurrent ().characterInventory [availableForTumbal[index]].invenId) {
				isInTeam = true;
			}
		}
		if(isInTeam)
		{
			obj.transform.GetChild (7).gameObject.SetActive(true);
		}
		else {
			obj.transform.GetChild (7).gameObject.SetActive(false);
		}
		if(PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].isLeader){
			obj.transform.GetChild (8).gameObject.SetActive(true);
		} else {
			obj.transform.GetChild (8).gameObject.SetActive(false);
		}
		SetTumbalListener (obj.GetComponent<Button> (), PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId);
	}
}
