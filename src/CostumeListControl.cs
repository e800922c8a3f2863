/*
 * Shows the costume catalogue as a four-column grid of cards recycled from a small pool.
 * PopulatePool clones the panel's first child, which stays as the template, into up to eight
 * cards. OnEnable and OnScrollMove map each pooled card to a costume by the current top row, then
 * fill its icon, name and click handler and place it in the grid. Clicking a card stores its code
 * and switches to the detail panel.
 */
using UnityEngine;
using UnityEngine.UI;



public class CostumeListControl : MonoBehaviour {


	[Header("panels")]
	public GameObject pnlCharacterList;
	[Header("panels")]
	public GameObject pnlCostumeDetail;

	[Header("others")]
	public GameObject template;
	public GameObject btnBack;

	/// <summary>
	/// Set only after PopulatePool has cloned cards; until then population is skipped unless an
	/// empty list is requested.
	/// </summary>
	bool initdone = false;
	int childNeeded;
	int currentCardIndex;

	RectTransform scroll;
	float lastScroll;
	bool isDown;
	int lastIndex;
	/// <summary>
	/// Top visible row taken from the scroll offset; RefreshPool and the population pass use it to
	/// choose which costumes the pooled cards show.
	/// </summary>
	int index;
	int cardIndex;
	Transform cards;

	void Start(){
		scroll = pnlCharacterList.GetComponent<RectTransform>();
	}

	void OnEnable(){
		PopulateCharachaterList();

		Debug.Log(PlayerData.GetCurrent().costumeInventory.Count);
	}

	void Update(){
		if (Input.GetKeyUp(KeyCode.Escape)){
			// Escape acts as the back button except while the shop panel is open.
			if (!MenuControl._current.pnlShop.activeSelf){
				btnBack.transform.GetComponent<Button>().onClick.Invoke();
			}
		}
	}

	public void PopulatePool(){
		childNeeded = 8;
		if (childNeeded>MenuControl._current.costumeList.costumes.costumes.Count){
			childNeeded = MenuControl._current.costumeList.costumes.costumes.Count;
		}

		// Child 0 is the template, so the pool is full at childNeeded+1 children; for example, 3
		// costumes need 4 children.
		if(pnlCharacterList.transform.childCount>=childNeeded+1){
			return;
		}

		GameObject cardPoll = pnlCharacterList.transform.GetChild(0).gameObject;

		for (int i = pnlCharacterList.transform.childCount; i < childNeeded+1; i++){
			GameObject cardPool = (GameObject)Instantiate(cardPoll);
			cardPool.transform.SetParent(cardPoll.transform.parent);
			cardPool.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
		}

		initdone = true;
	}

	void PopulateCharachaterList(bool isEmpty = false){
		if (!initdone && !isEmpty){
			return;
		}

		for (int i = pnlCharacterList.transform.childCount-1; i > 0 ; i--){
			pnlCharacterList.transform.GetChild(i).gameObject.SetActive(false);
		}
		RefreshPool (isEmpty);
		for (int i = 0; i < childNeeded; i++){

			GameObject cardPool = pnlCharacterList.transform.GetChild(i+1).gameObject;

			// The pool covers two rows near the top row. With 20 costumes (5 rows) the last-rows
			// threshold is 2, so index 1 shows costumes 4–11 and index 2 falls back to 0–7.
			currentCardIndex = (index*4)+(i);
			if (index>1){
				currentCardIndex = ((index-1)*4)+(i);
			}
			if (index>=Mathf.Ceil(MenuControl._current.costumeList.costumes.costumes.Count/4f)-3 && Mathf.Ceil(MenuControl._current.costumeList.costumes.costumes.Count/4f)-3>0){
				currentCardIndex = ((index-2)*4)+(i);
			}
			if (currentCardIndex<MenuControl._current.costumeList.costumes.costumes.Count && currentCardIndex>-1 && !isEmpty){
				cardPool.SetActive(true);
				// Staggered by column: costume 6 is in column 2 and pops after 0.2 s.
				cardPool.GetComponent<PoppingAnimationControl>().ShowSpawn(0.1f+((currentCardIndex%4)*0.05f));
			}else{
				cardPool.SetActive(false);
			}

		}
		// Content height follows the row count: 10 costumes give 3 rows, so 3*480+35 = 1475.
		pnlCharacterList.GetComponent<RectTransform>().sizeDelta = new Vector2(1150, (Mathf.Ceil(MenuControl._current.costumeList.costumes.costumes.Count/4f)*480)+35);

		LeanTween.delayedCall (0.1f, delegate () {
			MenuControl._current.DismissLoading();
		});
	}



	void RefreshPool(bool isEmpty = false){
		if (!initdone && !isEmpty){
			return;
		}
		for (int i = 0; i < childNeeded; i++){

			GameObject cardPool = pnlCharacterList.transform.GetChild(i+1).gameObject;
			cardPool.SetActive(true);

			currentCardIndex = (index*4)+(i);
			if (index>1){
				currentCardIndex = ((index-1)*4)+(i);
			}
			if (index>=Mathf.Ceil(MenuControl._current.costumeList.costumes.costumes.Count/4f)-3 && Mathf.Ceil(MenuControl._current.costumeList.costumes.costumes.Count/4f)-3>0){
				currentCardIndex = ((index-2)*4)+(i);
			}
			if (currentCardIndex<MenuControl._current.costumeList.costumes.costumes.Count && currentCardIndex>-1 && !isEmpty){
				RefreshCard(cardPool, MenuControl._current.costumeList.costumes.costumes[currentCardIndex].codehero);
				// i%4 gives the costume's column because row offsets are multiples of four;
				// costume 5 in slot 1 lands at x 435, y -720.
				cardPool.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(155+((i%4)*280), -240-((currentCardIndex/4)*480) , 0 );
			}else{
				cardPool.SetActive(false);
			}
		}
	}


	public void OpenCostumeDetail(string code){
		Debug.Log("buka costum detil");
		MenuControl._current.ShowLoading();
		MenuControl._current.PlayAudioClick(0);

		// The code is set before the detail panel is activated and this list is hidden.
		CostumeDetailControl.code = code;
		pnlCostumeDetail.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
	void AddCostumeListListener(Button b, string code){
		// Pooled buttons are rebound on every refresh, so old listeners are cleared first to keep
		// one handler per card.
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener(()=>{
			OpenCostumeDetail(code);
		});	
	}
	void RefreshCard(GameObject obj, string code){
		// Costume data is looked up under the code plus "_01"; icons missing from charIcon fall
		// back to the "00" entry.
		string temp_code = code+"_01";
		Debug.Log(temp_code);
		CharacterData costumData = MenuControl._current.charTemplate.GetCharByCode(temp_code);

		if (MenuControl._current.charIcon.ContainsKey(costumData.icon)){
			obj.transform.GetChild (0).GetChild (0).GetChild(1).GetComponent<Image> ().sprite = MenuControl._current.charIcon[costumData.icon];
		}else{
			obj.transform.GetChild (0).GetChild (0).GetChild(1).GetComponent<Image> ().sprite = MenuControl._current.charIcon["00"];
		}
		obj.transform.GetChild (0).GetChild (1).GetComponent<Text> ().text = costumData.nama;

		AddCostumeListListener(obj.GetComponent<Button>(), code);

	}


	public void OnScrollMove(Vector2 pos){

		lastScroll = scroll.anchoredPosition.y;
		// Row from the scroll offset: y 722.5 gives 700/350 = 2; negative results clamp to 0.
		index = Mathf.FloorToInt((lastScroll-22.5f)/350f);
		if (index<0){
			index = 0;
		}
		// Count/4 is integer division before the cast, so with 20 costumes a refresh happens only
		// for index 0 to 2.
		if (index>=0 && index<Mathf.Ceil((float)(MenuControl._current.costumeList.costumes.costumes.Count/4))-2){
			RefreshPool(false);
		}
		lastIndex = index;

	}


	public void CloseCostumeList(){
		MenuControl._current.OpenCockpitRefreshDelay(0.4f);

	}

}
