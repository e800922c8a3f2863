/*
 * Shows one hero code's costumes. On Awake it loads costume icon and background sprites into name
 * lookups. Each time the object is enabled it reads the costume record and the player's heroes for
 * the static code. It then draws the selected hero card, the 3D model and the stat bonuses, and
 * fills two pooled scrolling lists of costume cards and hero cards. Taps on pooled cards change
 * selectedCharIdx and selectedCostumeIdx and call RefreshDetail. EquipCostume posts the choice to
 * the server and refreshes everything on success. The list builders return early until
 * PopulatePool, through PopulatePool2, sets initdone, unless they are called with isEmpty true.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class CostumeDetailControl : MonoBehaviour {
	/// <summary>
	/// Static hero code for the screen, set from outside before enabling. RefreshInfo uses it to
	/// find the costume and the matching heroes, and EquipCostume sends it as heroid.
	/// </summary>
	public static string code;

	[Header("UI")]
	public GameObject pnlBonusStatus;
	public GameObject pnlCostumeList;
	public GameObject pnlAvailableHeroList;
	public GameObject pnlHeroSelection;
	public GameObject characterCard;
	public GameObject cardBack;
	public GameObject btnEquip;
	public GameObject btnBack;

	[Header("3D")]
	public GameObject charStage;
	public GameObject character;
	public Sprite[] cardBackSmall;

	/// <summary>
	/// Name-keyed lookups filled in Awake; RefreshCard indexes them by cd.titleicon and cd.bg, and
	/// the Dictionary indexer throws KeyNotFoundException for a name the bundle lacked.
	/// </summary>
	public Dictionary<string , Sprite> costumeIcon;
	public Dictionary<string , Sprite> costumeBG;
	/// <summary>
	/// Player heroes for the code, sorted by RefreshInfo; selectedCharIdx and the hero list's card
	/// indexes are positions in this sorted list.
	/// </summary>
	private List<CharacterStatus> availableChar;

	private Costume costume;

	private bool isCharLoaded;

	private int selectedCharIdx = 0;
	/// <summary>
	/// A costume id rather than a list position: 0 means the default look, and any other id is
	/// appended as "_id" to icon, prefab and animator names.
	/// </summary>
	private int selectedCostumeIdx;
	private bool isEquipable;
	/// <summary>
	/// Holds the last localized ownership label written by RefreshCard; RefreshDetail declares a
	/// local bool of the same name that hides this field.
	/// </summary>
	private string isowned;
	/// <summary>
	/// Set only at the end of PopulatePool2 and never cleared here; it gates PopulateCostumeList,
	/// RefreshPool, PopulateAvailableCharList and RefreshAvailableCharPool.
	/// </summary>
	private bool initdone = false;

	/// <summary>
	/// Dictionary.Add throws ArgumentException if two sprites in a bundle share a name, so names
	/// must be unique per bundle.
	/// </summary>
	private void Awake()
	{
		//costumeIcon
		Sprite[] icons = BundlesReferences.LoadAllAssetOnBundle<Sprite>("costumeicon");
		costumeIcon = new Dictionary<string , Sprite>();
		foreach(Sprite s in icons)
		{
			costumeIcon.Add(s.name, s);
		}

		icons =  BundlesReferences.LoadAllAssetOnBundle<Sprite>("costumebg");
		costumeBG = new Dictionary<string , Sprite>();
		foreach(Sprite s in icons)
		{
			costumeBG.Add(s.name, s);
		}
	}

	void Start()
	{
		// Cached for OnScrollMove and OnScrollMove2, which read each list's anchored x to work out
		// the first visible card.
		scroll = pnlCostumeList.GetComponent<RectTransform>();
		scroll2 = pnlAvailableHeroList.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Narrows the main camera to a 20 field of view while open; OnDisable puts back 60.
	/// RefreshInfo must run first because the preview costume comes from the first sorted hero's
	/// equipped costumeid, or 0 when no hero exists.
	/// </summary>
	void OnEnable()
	{
		MenuControl._current.mainCamera.GetComponent<Camera>().fieldOfView = 20f;

		isCharLoaded = false;
		// Resets the stage to 150 degrees around Y on every open, so a model left rotated from a
		// previous visit starts at the same angle.
		charStage.transform.localEulerAngles = Vector3.up * 150f;

		RefreshInfo();
		selectedCharIdx = 0;
		selectedCostumeIdx = availableChar.Count > 0 ? availableChar[0].costumeid : 0;

		RefreshDetail();
		PopulateCostumeList(false);
	}

	void Update()
	{
		// Escape is ignored while the shop panel is open. Otherwise it fires the hero overlay's
		// close button if that overlay is showing, or the back button if not, so the same onClick
		// handlers run as for a tap.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(!MenuControl._current.pnlShop.activeSelf)
			{
				if(pnlHeroSelection.activeSelf)
				{
					pnlHeroSelection.transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.Invoke();
				}
				else
				{
					btnBack.transform.GetComponent<Button>().onClick.Invoke();
				}
			}
		}
	}


	void OnDisable()
	{
		// MenuControl._current can be null when this object is disabled, so the camera reset is
		// skipped then.
		if(MenuControl._current != null)
			MenuControl._current.mainCamera.GetComponent<Camera>().fieldOfView = 60f;
	}

	public void RefreshInfo()
	{
		costume = MenuControl._current.costumeList.GetCostumeByCode(code);
		availableChar = PlayerData.GetCurrent().GetAllCharContainsCode(code);

		// Sorting happens before any index is taken, so every stored hero index refers to this
		// order.
		availableChar.Sort((x, y) => x.CompareTo(y, 0,true));
	}

	public void RefreshDetail()
	{
		bool isowned = PlayerData.GetCurrent().CheckCostumeIsOwned(code, selectedCostumeIdx);

		bool hasavailablechar = availableChar.Count > 0;

		CharacterData c;

		if(hasavailablechar)
		{
			characterCard.SetActive(true);
			cardBack.SetActive(false);


			c =MenuControl._current.charTemplate.GetCharByCode(availableChar[selectedCharIdx].charCode);


			// Three star slots: slot i shows when i is below c.star, and uses the transcend sprite
			// when transcendstat exceeds i. Example: star 3 with transcendstat 1 gives slot 0
			// transcended and slots 1 and 2 normal.
			for(int i = 0; i < 3; i++)
			{
				if(i < c.star)
				{
					if(availableChar[selectedCharIdx].transcendstat > i)
					{
						characterCard.transform.GetChild(2).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
					}
					else
					{
						characterCard.transform.GetChild(2).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
					}
					characterCard.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
				}
				else
				{
					characterCard.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
				}
			}
			
			characterCard.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)c.rarity];
			if(MenuControl._current.charIcon.ContainsKey(c.icon))
			{
				// Uses the costume icon "icon_id" only for a non-zero costume whose key exists,
				// otherwise the base icon; "00" is used when even the base icon is missing.
				// Example: icon "h7" with costume 2 looks up "h7_2".
				if(selectedCostumeIdx != 0 && MenuControl._current.charIcon.ContainsKey(c.icon + "_" + selectedCostumeIdx))
				{
					characterCard.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon + (selectedCostumeIdx == 0 ? string.Empty : "_" + selectedCostumeIdx)];
				}
				else
				{
					characterCard.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon];
				}
			}
			else
			{
				characterCard.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
			}
			characterCard.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)c.tipe];

			characterCard.transform.GetChild(3).GetComponent<Text>().text = c.nama;
			characterCard.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(c.title);

			// Integer division by a fifth of GetPlusExp. Example: GetPlusExp gives 100, so the
			// divisor is 20, and plusexp 45 yields 2, shown as "+2"; a result of 0 leaves the text
			// blank.
			int plusexper = availableChar[selectedCharIdx].plusexp / (ExpTable.GetPlusExp(c.rarity, c.star) / 5);

			//===Level===
			int level = 0;
			float persenlevel = 0f;
			PlayerData.GetCurrent().GetCharLevel(availableChar[selectedCharIdx].invenId, out level, out persenlevel);


			characterCard.transform.GetChild(5).GetComponent<Text>().text = "lv " + level;
			characterCard.transform.GetChild(6).GetComponent<Text>().text = plusexper > 0 ? "+" + plusexper : string.Empty;
		}
		else
		{
			// With no owned hero, the "_01" template still supplies the card-back rarity and the
			// prefab name for the preview model.
			c =MenuControl._current.charTemplate.GetCharByCode(code + "_01");

			characterCard.SetActive(false);
			cardBack.SetActive(true);
			cardBack.GetComponent<Image>().sprite = cardBackSmall[(int)c.rarity];
		}

		// Equipping needs both an owned costume and a hero; the button also stays hidden when the
		// selected hero already wears this costume.
		isEquipable = isowned && hasavailablechar;

		if(isEquipable && availableChar[selectedCharIdx].costumeid != selectedCostumeIdx)
		{
			btnEquip.SetActive(true);
		}
		else
		{
			btnEquip.SetActive(false);
		}

		// The model is rebuilt when the current object's name differs from prefabName plus the
		// "_id" suffix (none for id 0).
		if(character.name != c.prefabName + (selectedCostumeIdx == 0 ? string.Empty : "_" + selectedCostumeIdx))
		{
			isCharLoaded = true;

			// Destroy is deferred until the end of the frame, so childCount does not shrink during
			// this loop and every old child is removed.
			for(int i =0 ; i < charStage.transform.childCount; i ++)
			{
				Destroy(charStage.transform.GetChild(i).gameObject);
			}

			character = Instantiate(BundlesReferences.LoadAssetOnBundle("prefab", c.prefabName + (selectedCostumeIdx == 0 ? string.Empty : "_" + selectedCostumeIdx)) as GameObject) as GameObject;
			// The animator name drops the last three characters of prefabName. Example: prefab
			// "abc_01" with costume 2 loads controller "abc_2".
			character.GetComponent<Animator>().runtimeAnimatorController = BundlesReferences.LoadAssetOnBundle("animatoridle", c.prefabName.Substring(0, c.prefabName.Length - 3) + (selectedCostumeIdx == 0 ? string.Empty : "_" + selectedCostumeIdx)) as RuntimeAnimatorController;
			character.transform.SetParent(charStage.transform);

			// After parenting, the local transform is reset so the model sits at the stage origin
			// and takes the stage's rotation.
			character.transform.localScale = Vector3.one;
			character.transform.localEulerAngles = Vector3.zero;
			character.transform.localPosition = Vector3.zero;

			character.GetComponent<Animator>().enabled = true;

			SetLayerRecursively(character, 11);
		}

		// Bonus rows are children 2 to 5 of the panel, filled with att, def, hp and spd in that
		// order; the default costume shows +0 in all four.
		if(selectedCostumeIdx == 0)
		{
			pnlBonusStatus.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "+0";
			pnlBonusStatus.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = "+0";
			pnlBonusStatus.transform.GetChild(4).GetChild(1).GetComponent<Text>().text = "+0";
			pnlBonusStatus.transform.GetChild(5).GetChild(1).GetComponent<Text>().text = "+0";
		}
		else
		{
			CostumeDetail cd;
			if(hasavailablechar)
			{
				// With a hero, the detail is looked up by its charCode minus the last three
				// characters; without one, by the static code.
				cd = MenuControl._current.costumeList.GetCostumeDetail(availableChar[selectedCharIdx].charCode.Substring(0, availableChar[selectedCharIdx].charCode.Length - 3), selectedCostumeIdx);
			}
			else
			{
				cd = MenuControl._current.costumeList.GetCostumeDetail(code, selectedCostumeIdx);
			}
			
			Debug.Log(cd.att);
			pnlBonusStatus.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "+" + cd.att.ToString();
			pnlBonusStatus.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = "+" + cd.def.ToString();
			pnlBonusStatus.transform.GetChild(4).GetChild(1).GetComponent<Text>().text = "+" + cd.hp.ToString();
			pnlBonusStatus.transform.GetChild(5).GetChild(1).GetComponent<Text>().text = "+" + cd.spd.ToString();
		}
	}

	/// <summary>
	/// Depth-first: it sets the layer on obj, then recurses into each child transform.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	/// <summary>
	/// Shows the loading overlay; after delay seconds it hides this panel and reopens the costume
	/// panel.
	/// </summary>
	public void CloseCostumeDetail(float delay)
	{
		MenuControl._current.ShowLoading();
		LeanTween.delayedCall(delay, ()=>{
			gameObject.SetActive(false);
			MenuControl._current.pnlCostum.SetActive(true);

		});
	}

	public void CloseCostumeDetailToHome(float delay)
	{
		MenuControl._current.ShowLoading();
		LeanTween.delayedCall(delay, ()=>{
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Fills one pooled costume card for a costume id. The code parameter hides the static field,
	/// and the icon comes from the code + "_01" template.
	/// </summary>
	void RefreshCard(GameObject obj, string code, int costumeid)
	{
		//get costume detail
		var cd = MenuControl._current.costumeList.GetCostumeDetail(code, costumeid);

		string heroCode = code + "_01";

		//get basic character image
		var c =MenuControl._current.charTemplate.GetCharByCode(heroCode);
		//Test Debug
		Debug.Log(obj.name);
		Debug.Log(c.icon + "_" + costumeid);
		if(MenuControl._current.charIcon.ContainsKey(c.icon))
		{
			if(costumeid != 0 && MenuControl._current.charIcon.ContainsKey(c.icon + "_" + costumeid))
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon + "_" + costumeid];
			}
			else
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon];
			}
		}
		else
		{
			obj.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
		}

		// Clears the equipped marker first because pooled cards are reused; only the first branch
		// below can turn it back on.
		obj.transform.GetChild(1).GetChild(0).GetChild(2).gameObject.SetActive(false);

		//get info
		var isowned = PlayerData.GetCurrent().CheckCostumeIsOwned(code, costumeid);

		// Label cases. With a hero present, and either an owned costume with a detail or no detail
		// at all, the card checks the equipped marker and uses UI_COST_05. An owned costume with a
		// detail but no hero also gets UI_COST_05. No hero and no detail gives UI_COST_TITLE_01.
		// Anything else, such as an unowned costume with a detail and a hero present, gives
		// UI_COST_06.
		if((isowned && availableChar.Count > 0 && cd != null) || (availableChar.Count > 0 && cd == null))
		{
			if(PlayerData.GetCurrent().CheckCostumeIsEquipped(code, costumeid))
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(2).gameObject.SetActive(true);
			}
			this.isowned = WordingControl.GetLocalizedString("UI_COST_05");
		}
		else if(isowned && availableChar.Count <= 0 && cd != null)
		{
			this.isowned = WordingControl.GetLocalizedString("UI_COST_05");
		}
		else if(availableChar.Count <= 0 && cd == null)
		{
			this.isowned = WordingControl.GetLocalizedString("UI_COST_TITLE_01");
		}
		else
		{
			this.isowned = WordingControl.GetLocalizedString("UI_COST_06");
		}
		obj.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = this.isowned;
		// Resets the background, title and colour to a dark placeholder so a reused card keeps
		// nothing from the costume it showed before; cd then overrides these when it has values.
		obj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = null;
		obj.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
		obj.transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
		obj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(22f / 255f, 22f / 255f, 24f / 255f);
		obj.transform.GetChild(1).GetChild(3).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_COST_TITLE_01");
		if(cd != null)
		{
			if(cd.bg != null && cd.bg != string.Empty)
			{
				obj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = costumeBG[cd.bg];
				obj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
			}
			if(cd.titleicon != null && cd.titleicon != string.Empty)
			{
				obj.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
				obj.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
				obj.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString(cd.title);
				obj.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = costumeIcon[cd.titleicon];
			}
		}

		Debug.Log("pas refres" + selectedCostumeIdx + costumeid);
		// Child 0 is the selection frame, shown when this card's costume id equals the preview
		// costume.
		if(selectedCostumeIdx == costumeid)
		{
			obj.transform.GetChild(0).gameObject.SetActive(true);
		}
		else
		{
			obj.transform.GetChild(0).gameObject.SetActive(false);
		}

		// Rewired on each refresh because a pooled card can show a different costume after
		// scrolling.
		AddCostumePreviewListener(obj.GetComponent<Button>(), costumeid);
	}

	void AddCostumePreviewListener(Button b, int idx)
	{
		// RemoveAllListeners drops only listeners added in code, not persistent ones set in the
		// Inspector.
		b.onClick.RemoveAllListeners();

		b.onClick.AddListener(delegate {
			selectedCostumeIdx = idx;
			RefreshDetail();
			ChangeSelectedMark(idx);
		});
	}

	/// <summary>
	/// Child 0 of the list is the template, so child i is treated as position i - 1 and the mark
	/// shows on child obj + 1. Example: obj 2 marks child 3.
	/// </summary>
	void ChangeSelectedMark(int obj)
	{
		Debug.Log("chaneg mag" + obj);
		for(int i = 1; i < pnlCostumeList.transform.childCount; i ++)
		{
			if( i == obj + 1)
			{
				pnlCostumeList.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
			}
			else
			{
				pnlCostumeList.transform.GetChild(i).GetChild(0).gameObject.SetActive(false);
			}
		}
	}

	#region CostumePortraitList
	
	/// <summary>
	/// childNeeded is the number of pooled costume cards besides the template; childNeeded2 is the
	/// same for hero cards.
	/// </summary>
	int childNeeded;
	int childNeeded2;

	int currentCardIndex;
	private RectTransform scroll;
	private float lastScroll;
	private bool isDown = false;
	private int lastIndex;
	private int index;
	private int cardIndex = 0;
	private Transform cards;

    /// <summary>
    /// Makes sure the costume list has childNeeded + 1 (5) children, template included, cloning at
    /// scale 1.2 as needed. It then always goes on to PopulatePool2, which sets initdone.
    /// </summary>
    public void PopulatePool()
	{
		childNeeded = 2 + 2;

		if(pnlCostumeList.transform.childCount >= childNeeded + 1)
		{
			PopulatePool2();
			return;
		}

		GameObject prefab = pnlCostumeList.transform.GetChild(0).gameObject;
		// Starting from the current child count means repeated calls only add the missing clones.
		for(int i = pnlCostumeList.transform.childCount; i < childNeeded + 1; i ++)
		{
			GameObject g = Instantiate(prefab);
            g.transform.SetParent(prefab.transform.parent);
			g.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		}
		PopulatePool2();
	}

	public void OpenHeroSelect()
	{
		pnlHeroSelection.SetActive(true);
		PopulateAvailableCharList(false);
	}

	/// <summary>
	/// Hides children from the last one down to child 1, leaving the template, then shows child 1
	/// (the default costume card). Its popping delay uses currentCardIndex from the previous pass.
	/// </summary>
	void PopulateCostumeList(bool isEmpty = false)
	{
		if(!initdone && !isEmpty)
        {
            return;
        }

		// reset to index 1
		for(int i = 0; i < pnlCostumeList.transform.childCount-1; i ++)
		{
			pnlCostumeList.transform.GetChild(pnlCostumeList.transform.childCount - 1 - i).gameObject.SetActive(false);
		}

		pnlCostumeList.transform.GetChild(1).gameObject.SetActive(true);
		pnlCostumeList.transform.GetChild(1).GetComponent<PoppingAnimationControl>().ShowSpawn(0.1f + (currentCardIndex % 4) * 0.15f);
		RefreshPool(isEmpty);

		// Children 2 to childNeeded show detail entries in a window set by the scroll index.
		// Example: index 0 gives entries 0,1,2; index 1 or 2 gives 1,2,3; index 4 gives 2,3,4.
		// Entries outside costumedetail are hidden.
		for(int i = 1; i < childNeeded; i ++)
		{
			GameObject c = pnlCostumeList.transform.GetChild(i+1).gameObject;

			currentCardIndex = index - 2 + i;
			if(index < 2)
				currentCardIndex = index - 1 + i;
			if(index < 0)
				currentCardIndex = i;

			if(index > 2)
				currentCardIndex = index - 3 + i;


			if(currentCardIndex < costume.costumedetail.Length && currentCardIndex > -1)
			{
				c.SetActive(true);
				c.GetComponent<PoppingAnimationControl>().ShowSpawn(0.1f + (currentCardIndex) * 0.15f);
			}
			else
			{
				c.SetActive(false);
			}
		}

		// Width is (entries + 1) × 220 + 35; with 3 entries that is 915.
		pnlCostumeList.GetComponent<RectTransform>().sizeDelta = new Vector2((costume.costumedetail.Length+1) * (200 + 20) + 35, 420);

		MenuControl._current.DismissLoading();
	}

	void RefreshPool(bool isEmpty = false)
	{
		if(!initdone && !isEmpty)
		{
			return;
		}

		// Child 1 always shows costume 0 at x 180, ahead of the detail entries.
		RefreshCard(pnlCostumeList.transform.GetChild(1).gameObject, costume.codehero, 0);
		pnlCostumeList.transform.GetChild(1).gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(180, 0, 0);

		for(int i = 1; i < childNeeded; i ++)
		{
			GameObject c = pnlCostumeList.transform.GetChild(i+1).gameObject;

			c.SetActive(true);

			currentCardIndex = index - 2 + i;
			if(index < 2)
				currentCardIndex = index - 1 + i;
			if(index < 0)
				currentCardIndex = i;

			if(index > 2)
				currentCardIndex = index - 3 + i;
			
			if(currentCardIndex < costume.costumedetail.Length && currentCardIndex > -1)
			{
				RefreshCard(c, costume.codehero, costume.costumedetail[currentCardIndex].id);
				// Entry k sits at x = 180 + (k + 1) × 320; entry 0 lands at 500.
				c.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(180 + (currentCardIndex + 1) * (320), 0, 0);
			}
			else
			{
				c.SetActive(false);
			}
		}
	}

	/// <summary>
	/// index = floor((x - 22.5) / -220), clamped at 0. Example: x = -500 gives 2.375, so 2. The
	/// pool is refreshed only while index is below entries - 2.
	/// </summary>
	public void OnScrollMove(Vector2 pos)
	{
		lastScroll = scroll.anchoredPosition.x;
		index =  Mathf.FloorToInt((lastScroll - 22.5f) / (-220));

		if(index < 0)
			index = 0;

		if(index >= 0 && index < costume.costumedetail.Length - 2)
		{
			RefreshPool();
		}

		lastIndex = index;
	}

	#endregion

	#region AVAILABLE CHARACTER

	private int currentCardIndex2;
	private RectTransform scroll2;
	private float lastScroll2 = 0f;
	private bool isDown2 = false;
	private int lastIndex2;
	private int index2;
	private int cardIndex2 = 0;
	private Transform cards2;

	/// <summary>
	/// Same layout as the detail card, but for availableChar[index] and the costume it has
	/// equipped; child 11 marks the selected hero.
	/// </summary>
	void RefreshAvailableCharacterCard(GameObject obj, int index)
	{
		var c = MenuControl._current.charTemplate.GetCharByCode(availableChar[index].charCode);

		for(int i = 0; i < 3; i++)
		{
			if(i < c.star)
			{
				if(availableChar[index].transcendstat > i)
				{
					obj.transform.GetChild(2).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
				}
				else
				{
					obj.transform.GetChild(2).GetChild(i).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
				}
				obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				obj.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
			}
		}
		
		obj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)c.rarity];
		if(MenuControl._current.charIcon.ContainsKey(c.icon))
		{
			if(availableChar[index].costumeid != 0 && MenuControl._current.charIcon.ContainsKey(c.icon + "_" + availableChar[index].costumeid))
			{
				obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon + (availableChar[index].costumeid == 0 ? string.Empty : "_" + availableChar[index].costumeid)];
			}
			else
			{
				obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon];
			}
		}
		else
		{
			obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
		}
		obj.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)c.tipe];

		obj.transform.GetChild(3).GetComponent<Text>().text = c.nama;
		obj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(c.title);
		
		int plusexper = availableChar[index].plusexp / (ExpTable.GetPlusExp(c.rarity, c.star) / 5);

		//===Level===
		int level = 0;
		float persenlevel = 0f;
		PlayerData.GetCurrent().GetCharLevel(availableChar[index].invenId, out level, out persenlevel);
		
		
		obj.transform.GetChild(5).GetComponent<Text>().text = "lv "+level;
		obj.transform.GetChild(6).GetComponent<Text>().text = plusexper > 0 ? "+" + plusexper : string.Empty;

		if(selectedCharIdx == index)
		{
			obj.transform.GetChild(11).gameObject.SetActive(true);
		}
		else
		{
			obj.transform.GetChild(11).gameObject.SetActive(false);
		}

		AddSelectCharacterListener(obj.GetComponent<Button>(), index);
	}

	void AddSelectCharacterListener(Button b, int index)
	{
		b.onClick.RemoveAllListeners();

		// Choosing a different hero makes its equipped costume the preview; the overlay closes
		// even when the same hero is tapped again.
		b.onClick.AddListener(delegate {

			if(selectedCharIdx != index)
			{
				selectedCharIdx = index;
				selectedCostumeIdx = availableChar[selectedCharIdx].costumeid;
				Debug.Log("kostumm" + selectedCostumeIdx);
				RefreshDetail();
				ChangeSelectedMark(selectedCostumeIdx);
			}
			pnlAvailableHeroList.transform.parent.GetComponent<ImageCloseAnimation>().CloseAnimation();
		});
	}

	/// <summary>
	/// Returns early, leaving initdone as it is, when the hero list already has childNeeded + 1 (5)
	/// or more children. Otherwise it clones the template up to childNeeded2 + 1 (8) children and
	/// sets initdone.
	/// </summary>
	public void PopulatePool2()
	{
		childNeeded2 = 5 + 2;
		
		if(pnlAvailableHeroList.transform.childCount >= childNeeded + 1)
		{
			return;
		}
		
		GameObject prefab = pnlAvailableHeroList.transform.GetChild(0).gameObject;
		for(int i = pnlAvailableHeroList.transform.childCount; i < childNeeded2 + 1; i ++)
		{
			GameObject g = Instantiate(prefab);
			g.transform.SetParent(prefab.transform.parent);
			g.transform.localScale = new Vector3(1, 1, 1);
		}

		initdone = true;
	}

	void PopulateAvailableCharList(bool isEmpty = false)
	{
		if(!initdone && !isEmpty)
        {
            return;
        }
		
		// reset to index 1
		for(int i = 0; i < pnlAvailableHeroList.transform.childCount-1; i ++)
		{
			pnlAvailableHeroList.transform.GetChild(pnlAvailableHeroList.transform.childCount - 1 - i).gameObject.SetActive(false);
		}
		RefreshAvailableCharPool(isEmpty);
		
		// Unlike the costume list, this window starts at index2 itself, so child i + 1 shows hero
		// index2 + i for i from 0 to 6.
		for(int i = 0; i < childNeeded2; i ++)
		{
			GameObject c = pnlAvailableHeroList.transform.GetChild(i+1).gameObject;
			
			// The hero list uses its own scroll index, index2, to pick its window.
			currentCardIndex2 = index2 + i;
			if(index2 < 0)
				currentCardIndex2 = i;
			
			if(currentCardIndex2 < availableChar.Count && currentCardIndex2 > -1)
			{
				c.SetActive(true);
			}
			else
			{
				c.SetActive(false);
			}
		}
		
		// Width is count × 245 + 30; 4 heroes give 1010.
		pnlAvailableHeroList.GetComponent<RectTransform>().sizeDelta = new Vector2(availableChar.Count * (240+5) + 30, 420);
	}
	
	void RefreshAvailableCharPool(bool isEmpty = false)
	{
		if(!initdone && !isEmpty)
		{
			return;
		}
		
		for(int i = 0; i < childNeeded2; i ++)
		{
			GameObject c = pnlAvailableHeroList.transform.GetChild(i+1).gameObject;
			
			c.SetActive(true);
			
			currentCardIndex2 = index2 + i;
			if(index2 < 0)
				currentCardIndex2 = i;
			
			if(currentCardIndex2 < availableChar.Count && currentCardIndex2 > -1)
			{
				RefreshAvailableCharacterCard(c, currentCardIndex2);
				// Hero k is placed at x = 30 + k × 240.
				c.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(30 + currentCardIndex2 * (240), 0, 0);
			}
			else
			{
				c.SetActive(false);
			}
		}
	}
	
	public void OnScrollMove2(Vector2 pos)
	{
		lastScroll2 = scroll2.anchoredPosition.x;
		// index2 = floor((x - 30) / -245), clamped at 0. Example: x = -520 gives 2.24, so 2.
		// Refreshes only while index2 is below count - 2.
		index2 =  Mathf.FloorToInt((lastScroll2 - 30f) / (-245));
		
		if(index2 < 0)
			index2 = 0;
		
		if(index2 >= 0 && index2 < availableChar.Count - 2)
		{
			RefreshAvailableCharPool();
		}
		
		lastIndex2 = index2;
	}

	#endregion

	public void EquipCostume()
	{
		MenuControl._current.ShowLoading();

		// Registers itself as the error callback so a retry resends the same equip request.
		MenuControl._current.SetErrorCallback(EquipCostume);

		WWWForm form = new WWWForm();
		form.AddField ("userid", PlayerData.GetCurrent().userid);
		form.AddField("devicetype", PlayerData.GetDevice());
		form.AddField ("secret", PlayerData.GetCurrent().secret);
		
		form.AddField ("heroid", code);
		form.AddField ("heroinventoryid", availableChar[selectedCharIdx].invenId);
		form.AddField ("costumeid", selectedCostumeIdx);

		// EquipCostumeDone handles the response text; ShowError handles failure of the request.
		MenuControl._current.SendAPI (ServerConnection.hosturl + "/player/hero/costume/equipcostume.php", form, EquipCostumeDone, MenuControl._current.ShowError);
	}
	
	void EquipCostumeDone(string result)
	{
		Debug.Log (result);
		var N = JSON.Parse (result);
		// Success needs both result 1 and a ServerStatus of 1 for appver. Local player data is
		// updated first, then the hero list, the detail and the costume list are rebuilt from it.
		int appcheck = PlayerData.GetCurrent ().ServerStatus (N ["appver"].ToString ());
		if (N["result"].AsInt == 1 && appcheck == 1) {
			MenuControl._current.DismissLoading ();

			PlayerData.GetCurrent().CostumeEquip(availableChar[selectedCharIdx].invenId , selectedCostumeIdx, code);

            RefreshInfo();
            RefreshDetail();
            PopulateCostumeList(false);
		} else {
			if (appcheck != 1) {
				// Status 131 shows the player's customMessage; any other non-1 status shows no
				// message. Both return before errorcode is read.
				if (appcheck == 131)
					MenuControl._current.ShowError (null, PlayerData.GetCurrent ().customMessage, appcheck);
				else
					MenuControl._current.ShowError (null, string.Empty, appcheck);
				return;
			}
			// Error code 911 goes to ShowError with no message; any other failure shows the raw
			// response with code 0.
			if (N ["errorcode"].AsInt == 911) {//Token Expired					
				MenuControl._current.ShowError (null, string.Empty, N ["errorcode"].AsInt);
			} else {
				MenuControl._current.ShowError (null, "Error setting leader: " + result, 0);
			}
		}
	}
}
