/*
 * Builds and runs a panel for ranking up the hero selected in HeroDetailControl. Each time the
 * panel is enabled, it shows the hero's current card, the card of the next tier, the gold and
 * element-item costs, and the new skill. It enables the rank-up button only if both costs are
 * affordable. RankUp sends the request through PlayerData, and on success BeginRankUp fills the
 * result panels. Timed Invoke calls then run ShowBlast and ShowPadestal, which move the hero model
 * onto a stage. CloseRankUpEffect undoes that staging and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroRankUpControl : MonoBehaviour {
    public GameObject currentHero;
    public GameObject nextHero;
	public GameObject elementDetail;
	public GameObject pnlSkill;

	public Text txtGundu;
	public Button btnRankUp;

	/// <summary>
	/// Element-item counts needed, indexed by the value from GetHeroValue, in step with gundus.
	/// </summary>
	private int[] elements;
	/// <summary>
	/// Gold costs, indexed the same way as elements, so both arrays must keep the same length and
	/// order.
	/// </summary>
	private int[] gundus;
	private string[] elementCodes;

	private int element;
	private int gundu;
	private int currHeroValue;
    private string elementUsed;

	[Header("Effect")]
	public GameObject pnlEffect;
    public GameObject heroStage;
	public GameObject pnlInfo;
	public GameObject pnlSkillInfo;

    // Use this for initialization
    void Start () {
    }
    void Update () {
		// Escape first closes the rank-up effect if it is showing; only otherwise does it close
		// the whole panel.
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(pnlEffect.activeSelf){
				CloseRankUpEffect();
			}
			else{
                MenuControl._current.PlayAudioClick();
                this.gameObject.SetActive(false);
			}
		}
	}

	void OnEnable(){
        // Both tables are rebuilt on every enable, and each has eight entries for indices 0 to 7.
        elements = new int[] { 6, 8, 15, 17, 9, 15, 20, 22 };
        gundus = new int[] { 10000, 20000, 30000, 30000, 20000, 40000, 60000, 60000 };

        CharacterData newData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode);
        int costumeid = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).costumeid;
        // The element item code comes from the hero type, so a type cast to 2 gives "EL_03".
        elementUsed = "EL_0" + ((int)newData.tipe + 1);
        // For example, a two-star hero whose rarity casts to 1 gives 5, which selects 15 elements
        // and 40000 gold.
        currHeroValue = GetHeroValue(newData.rarity, newData.star);

        GameObject newHero = currentHero.gameObject;
        newHero.SetActive(true);

        // Only three star slots exist on this card; a slot is active when its index is below the
        // star count.
        for (int i = 0; i < 3; i++) {
            if (i < newData.star) {
                newHero.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
            }
            else {
                newHero.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
            }
        }

        newHero.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)newData.rarity];
        // Icon lookup first tries "icon_costumeid" when a costume is set, then the base icon, and
        // falls back to the "00" sprite.
        if (MenuControl._current.charIcon.ContainsKey(newData.icon)) {
            if (costumeid != 0 && MenuControl._current.charIcon.ContainsKey(newData.icon +"_"+ costumeid)) {
                newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[newData.icon + "_" + costumeid];
            }
            else {
                newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[newData.icon];
            }
        }
        else {
            newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
        }
        newHero.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)newData.tipe];
        newHero.transform.GetChild(3).GetComponent<Text>().text = newData.nama;
        newHero.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(newData.title);
        // The level texts are fixed strings and are not read from the hero's data.
        newHero.transform.GetChild(5).GetComponent<Text>().text = "lv 30";
        newHero.transform.GetChild(6).GetComponent<Text>().text = "+5";

        string nextCode = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode;
        // The next tier code is made by parsing the last character as a digit and adding one, so a
        // code ending in "2" becomes one ending in "3". int.Parse throws if that character is not
        // a digit.
        int newTierRarity = int.Parse(nextCode.Substring(nextCode.Length - 1)) + 1;
        nextCode = nextCode.Substring(0, (nextCode.Length - 1)) + newTierRarity;
        Debug.Log(nextCode);
        newData = MenuControl._current.charTemplate.GetCharByCode(nextCode);

        newHero = nextHero.gameObject;
        newHero.SetActive(true);
        for (int i = 0; i < 3; i++){
			if(i < newData.star){
				newHero.transform.GetChild(2).GetChild(i).gameObject.SetActive(true);
			}
			else{
				newHero.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
			}
		}

        newHero.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)newData.rarity];
        if (MenuControl._current.charIcon.ContainsKey(newData.icon)) {
            if (costumeid != 0 && MenuControl._current.charIcon.ContainsKey(newData.icon + "_" + costumeid)) {
                newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[newData.icon + "_" + costumeid];
            }
            else {
                newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[newData.icon];
            }
        }
        else {
            newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
        }
        newHero.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)newData.tipe];
        newHero.transform.GetChild(3).GetComponent<Text>().text = newData.nama;
        newHero.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(newData.title);
        newHero.transform.GetChild(5).GetComponent<Text>().text = "lv 1";
        newHero.transform.GetChild(6).GetComponent<Text>().text = string.Empty;

        newHero = elementDetail;
        Item itemUsed = MenuControl._current.itemTemplate.GetItemByCode(elementUsed);
        newHero.transform.GetChild(0).gameObject.SetActive(true);
        if (MenuControl._current.itemIcons.ContainsKey(itemUsed.icon)) {
            newHero.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[itemUsed.icon];
        }
        else {
            newHero.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons["00"];
        }
        // The type icon here comes from newData, which by now holds the next-tier hero's data.
        newHero.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)newData.tipe];

		bool canRankUp = true;
		// Gold is shown as the bare cost: white when the player can afford it, red when they
		// cannot.
		txtGundu.text = string.Empty + gundus[currHeroValue];
		if(PlayerData.GetCurrent().gold >= gundus[currHeroValue]){
			txtGundu.color = Color.white;
		}
		else{
			txtGundu.color = Color.red;
            canRankUp = false;
		}
        int haveElement = PlayerData.GetCurrent().GetItemCount(elementUsed);
        // When the player has enough elements, only the requirement is shown; when they do not,
        // the text reads "have/needed" in red. Either shortfall leaves canRankUp false.
        if(haveElement >= elements[currHeroValue]){
			newHero.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty + elements[currHeroValue];
			newHero.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().color = Color.white;
		}
		else{
            canRankUp = false;
			newHero.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty + haveElement +"/"+ elements[currHeroValue];
			newHero.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().color = Color.red;
		}
        btnRankUp.interactable = canRankUp;

		string skillCode = string.Empty;
		// A two-star next tier previews skill2; any other star count previews the passive skill.
		if(newData.star == 2){
			skillCode = newData.skill2;
		}
		else{
			skillCode = newData.skillPasif;
		}
		if(MenuControl._current.skillIcon.ContainsKey(MenuControl._current.skillList.GetSkillDetail(skillCode).icon)){
			pnlSkill.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon[MenuControl._current.skillList.GetSkillDetail(skillCode).icon];
		}
		else{
			pnlSkill.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon["00"];
		}
		pnlSkill.transform.GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString (MenuControl._current.skillList.GetSkillDetail(skillCode).name);

	}

	public static int GetHeroValue(CharacterData.Rarity rarity, int star){
		int value = 0;
		// Each star step spans four rarity values, so the result is (star - 1) * 4 + rarity. Star
		// 1 gives 0 to 3 and star 2 gives 4 to 7 for rarity casts of 0 to 3.
		value = ((star - 1) * 4) + (int)rarity;
		return value;
	}

	public void RankUp(){
        // RankUp registers itself as MenuControl's error callback before making the request.
        MenuControl._current.SetErrorCallback(RankUp);
		PlayerData.GetCurrent().RankUpHero(HeroDetailControl.currentHeroInvenIdx, RankUpSuccess, MenuControl._current.ShowError);
	}
	void RankUpSuccess(string result){
		BeginRankUp();
	}

	public void BeginRankUp(){
		// This recomputes the next tier code the same way as OnEnable, from the charCode stored in
		// PlayerData when the method runs.
		string currCode = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode;
		int newTierRarity = int.Parse(currCode.Substring(currCode.Length - 1)) + 1;
		currCode = currCode.Substring(0, (currCode.Length - 1)) + newTierRarity;
		CharacterData newData = MenuControl._current.charTemplate.GetCharByCode(currCode);

		// The skill is chosen by the same star rule as the skill preview in OnEnable.
		Skill skill = MenuControl._current.skillList.GetSkillDetail( (newData.star == 2 ? newData.skill2 : newData.skillPasif) );
		if(MenuControl._current.skillIcon.ContainsKey (skill.icon)){
			pnlSkillInfo.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon [skill.icon];
		}
		else{
			pnlSkillInfo.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.skillIcon ["00"];
		}
		pnlSkillInfo.transform.GetChild (1).GetComponent<Text> ().text = WordingControl.GetLocalizedString (skill.name);
		if(MenuControl._current != null){
			pnlSkillInfo.transform.GetChild (2).GetComponent<Image> ().sprite = MenuControl._current.skillTypes [(int)skill.type];
		}
		else{
            pnlSkillInfo.transform.GetChild (2).GetComponent<Image> ().sprite = GameControl._current.skillTypes [(int)skill.type];
		}
		// "[E] " is replaced before "[E]" so that a marker followed by a space turns into a line
		// break without leaving a leading space.
		pnlSkillInfo.transform.GetChild (3).GetComponent<Text> ().text = WordingControl.GetLocalizedString (skill.desc).Replace ("[E] ", "\n").Replace ("[E]", "\n");

		pnlInfo.transform.GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.typeIcons [(int)newData.tipe];
        pnlInfo.transform.GetChild(1).GetComponent<Text>().text = "Lv. " + 1;
		pnlInfo.transform.GetChild (2).GetComponent<Text> ().text = newData.nama;
		pnlInfo.transform.GetChild (3).GetComponent<Text> ().text = WordingControl.GetLocalizedString (newData.title);
		// This panel has five star slots, unlike the three on the preview cards.
		for(int i = 0; i < 5; i++){
			pnlInfo.transform.GetChild (4).GetChild (i).gameObject.SetActive (i < newData.star);
		}
        
        // Invoke looks methods up by name, so renaming ShowBlast or ShowPadestal would break this
        // chain without any compile error.
        Invoke ("ShowBlast", 0.5f);
	}
	public void CloseRankUpEffect(){
		// The hero model is handed back to HeroDetailControl before the effect panel and stage are
		// hidden and the main camera is restored.
		HeroDetailControl._current.SetCharacterBack();

		pnlEffect.SetActive (false);
        MenuControl._current.mainCamera.SetActive(true);
        

        MenuControl._current.RefreshPlayerData();
		this.gameObject.SetActive(false);
	}

	public void ShowBlast(){
		// Mode 1 is set on the effect component before the panel is activated.
		pnlEffect.GetComponent<PowerRankUpEffectControl> ().mode = 1;
		pnlEffect.SetActive (true);
		Invoke ("ShowPadestal", 0.2f);
	}
	/// <summary>
	/// This runs 0.2 seconds after the blast. It turns off the main camera and moves the detail
	/// screen's hero model under heroStage. There the model is scaled by its realSize, centred,
	/// turned 180 degrees and put on layer 11.
	/// </summary>
	public void ShowPadestal(){
        MenuControl._current.mainCamera.SetActive(false);

		GameObject hero = HeroDetailControl._current.character;
		hero.transform.SetParent (heroStage.transform);
		hero.transform.localScale = Vector3.one * hero.GetComponent<HeroControl> ().realSize;
		hero.transform.localPosition = Vector3.zero;
		hero.transform.localEulerAngles = new Vector3(0, 180, 0);
		SetLayerRecursively (hero, 11);
		heroStage.SetActive (true);
	}

	/// <summary>
	/// This sets the layer depth-first on the object and on each of its descendants. A null object
	/// ends the call, and null children are skipped.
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

}
