/*
 * Fills an item detail panel with one item's template data, opened either for an inventory entry
 * (by inventory id) or for a bare item code. Each call activates the panel, looks the Item up
 * through MenuControl._current and sets the type, icon, rarity label, rarity background and name.
 * It then shows either a localized description or a fresh stack of stat bars cloned from the
 * status panel's first child. When bgTutorialItem is assigned, the same content is written again
 * into the second set of "T" widgets. The inventory overload also stores invenid, shows the sell
 * button and toggles the equip/unequip groups, while the code overload hides the sell button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

public class ItemDetailControl : MonoBehaviour {
	
	/// <summary>
	/// Inventory id of the entry last shown by the int overload of OpenDetail; the string overload
	/// leaves it unchanged.
	/// </summary>
	public int invenid;
	public Image imgType, imgIcon, imgRarity;
	public Text txtName, txtDesc;
	/// <summary>
	/// Child 0 must be the bar template that gets cloned for each positive stat; every child after
	/// index 0 is destroyed on each open.
	/// </summary>
	public GameObject pnlStatus;

	/// <summary>
	/// Optional: when null, both overloads return right after the main panel, so the T widgets
	/// below are never touched and can stay unassigned.
	/// </summary>
	public GameObject bgTutorialItem;
	public Image imgTypeT, imgIconT, imgRarityT;
	public Text txtNameT, txtDescT;
	public GameObject pnlStatusT;

	/// <summary>
	/// The int overload shows this only when assigned, but the string overload calls SetActive on
	/// it without a check, so it must be assigned for that overload.
	/// </summary>
	public GameObject btnSell;
	/// <summary>
	/// Both groups are toggled as opposites by the int overload, and only when bgTutorialItem is
	/// set, because that toggling comes after the early return; either one may be null.
	/// </summary>
	public GameObject btnGroupEquip;
	public GameObject btnGroupUnEquip;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnEnable() {
	}

	/// <summary>
	/// Shows an owned inventory entry: the player's entry supplies the item code and equip state,
	/// and the template supplies all display data.
	/// </summary>
	public void OpenDetail(int invenid) {
		this.invenid = invenid;
		gameObject.SetActive (true);
		string itemcd = PlayerData.GetCurrent ().GetItemByInvenId(invenid).itemCode;
		Item item = MenuControl._current.itemTemplate.GetItemByCode (itemcd);
		// Maps the enum value to the sprite index and the branch selector: value + 1, with 5
		// wrapped to 0. So enum 0 becomes 1, enum 3 becomes 4 (the buff branch) and enum 4 becomes
		// 0 (the text-only branch).
		int itemtype = (int)(item.type)+1;
		if (itemtype == 5) {
			itemtype = 0;
		}
		imgType.sprite = MenuControl._current.itemTypes[itemtype];
		// Icons missing from the table fall back to the "00" entry, so that key must exist.
		if (MenuControl._current.itemIcons.ContainsKey (item.icon)) {
			imgIcon.sprite = MenuControl._current.itemIcons [item.icon];
		} else {
			imgIcon.sprite = MenuControl._current.itemIcons ["00"];
		}
		imgRarity.sprite = MenuControl._current.itemRarityLabels [(int)item.rarity];
		// The first child of this object must carry the Image used as the large rarity background.
		transform.GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.itemRarityBGLarges[(int)item.rarity];
		txtName.text = item.nama;
		// Counting down to 1 keeps the template at index 0. Destroy takes effect at the end of the
		// frame, so the new clones are appended after the old ones until then.
		for (int i = pnlStatus.transform.childCount - 1; i > 0; --i) {
			Destroy(pnlStatus.transform.GetChild (i).gameObject);
		}
		// Types 0, 5 and 6 show only the localized description and hide the stat panel.
		if (itemtype == 0 || itemtype == 5 || itemtype == 6) {
			pnlStatus.SetActive (false);
			txtDesc.gameObject.SetActive (true);
			txtDesc.text = WordingControl.GetLocalizedString(item.desc);
		} else if (itemtype == 4 && item.buffCode != string.Empty) {
			// For buff items, the main panel puts the item's buffDur, buffChance and buffPoint
			// into the %DUR%, %CHANCE% and %POINT% placeholders of the localized item description.
			Buff buff = MenuControl._current.buffList.GetBUffByCode (item.buffCode);
			pnlStatus.SetActive (false);
			txtDesc.gameObject.SetActive (true);
			txtDesc.text = WordingControl.GetLocalizedString(item.desc).Replace("%DUR%",item.buffDur).Replace("%CHANCE%",item.buffChance).Replace("%POINT%",item.buffPoint);
		} else {
			// All other types list stats: the description is cleared and hidden, and one bar is
			// built per positive stat.
			pnlStatus.SetActive (true);
			txtDesc.text = string.Empty;
			txtDesc.gameObject.SetActive (false);
			GameObject barStatus = pnlStatus.transform.GetChild (0).gameObject;
			// Each bar sits 80 units below the previous one, and the panel height becomes 80 ×
			// barCount. Example: STR 0, DEF 5, HP 10, SPD 0 gives a DEF bar at y 0 and an HP bar
			// at y −80, with height 160.
			int barCount = 0;
			// The order is fixed as STR, DEF, HP, SPD, using attributeIcons indices 0 to 3, and
			// only values above zero get a bar.
			if (item.STR > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				// SetParent keeps the world scale by default, so the local scale is reset to one
				// to match the panel.
				newitem.transform.localScale = Vector3.one;
				// Set after parenting so the anchored offset is measured inside pnlStatus.
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				// The bar's first child holds the value text, e.g. " +5", and its second child
				// holds the attribute icon.
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.STR;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [0];
				++barCount;
			}
			if (item.DEF > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.DEF;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [1];
				++barCount;
			}
			if (item.HP > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.HP;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [2];
				++barCount;
			}
			if (item.SPD > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.SPD;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [3];
				++barCount;
			}
			((RectTransform)pnlStatus.GetComponent<RectTransform> ()).sizeDelta = new Vector2 (100, 80*barCount);
		}
		// Selling applies only to owned entries, so the inventory overload shows the button when
		// it is assigned.
		if (btnSell != null)
			btnSell.gameObject.SetActive (true);
		// Without the tutorial copy, the method stops here and leaves the equip button groups as
		// they were.
		if (bgTutorialItem == null)
			return;
		// The tutorial copy repeats the main panel using the same itemtype and item, with its own
		// widgets.
		imgTypeT.sprite = MenuControl._current.itemTypes[itemtype];
		if (MenuControl._current.itemIcons.ContainsKey (item.icon)) {
			imgIconT.sprite = MenuControl._current.itemIcons [item.icon];
		} else {
			imgIconT.sprite = MenuControl._current.itemIcons ["00"];
		}
		imgRarityT.sprite = MenuControl._current.itemRarityLabels [(int)item.rarity];
		// Here the rarity background goes on bgTutorialItem's own Image rather than on a child.
		bgTutorialItem.GetComponent<Image> ().sprite =  MenuControl._current.itemRarityBGLarges[(int)item.rarity];
		txtNameT.text = item.nama;
		for (int i = pnlStatusT.transform.childCount - 1; i > 0; --i) {
			Destroy(pnlStatusT.transform.GetChild (i).gameObject);
		}
		if (itemtype == 0 || itemtype == 5 || itemtype == 6) {
			pnlStatusT.SetActive (false);
			txtDescT.gameObject.SetActive (true);
			txtDescT.text = WordingControl.GetLocalizedString(item.desc);
		} else if (itemtype == 4 && item.buffCode != string.Empty) {
			// Unlike the main panel above, this copy fills placeholders in the buff list's
			// description when the buff is found, and otherwise falls back to the plain localized
			// item description.
			Buff buff = MenuControl._current.buffList.GetBUffByCode (item.buffCode);
			pnlStatusT.SetActive (false);
			txtDescT.gameObject.SetActive (true);
			if (buff != null)
				txtDescT.text = buff.description.Replace("%DUR%",item.buffDur).Replace("%CHANCE%",item.buffChance).Replace("%POINT%",item.buffPoint);
			else
				txtDescT.text = WordingControl.GetLocalizedString(item.desc);
		} else {
			pnlStatusT.SetActive (true);
			txtDescT.text = string.Empty;
			txtDescT.gameObject.SetActive (false);
			// Same clone-and-stack layout as the main panel, using pnlStatusT's child 0 as the
			// template.
			GameObject barStatus = pnlStatusT.transform.GetChild (0).gameObject;
			int barCount = 0;
			if (item.STR > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.STR;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [0];
				++barCount;
			}
			if (item.DEF > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.DEF;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [1];
				++barCount;
			}
			if (item.HP > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.HP;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [2];
				++barCount;
			}
			if (item.SPD > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, -80*barCount, 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.SPD;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [3];
				++barCount;
			}
			((RectTransform)pnlStatusT.GetComponent<RectTransform> ()).sizeDelta = new Vector2 (100, 80*barCount);
		}
		// The inventory entry is fetched again. A heroequipping of 0 shows the equip group; any
		// other value shows the unequip group.
		if (PlayerData.GetCurrent ().GetItemByInvenId (invenid).heroequipping == 0) {
            if (btnGroupEquip != null) {
				btnGroupEquip.SetActive (true);
			}
			if (btnGroupUnEquip != null) {
                btnGroupUnEquip.SetActive (false);
            }
        } else {
			if (btnGroupEquip != null) {
				btnGroupEquip.SetActive (false);
			}
			if (btnGroupUnEquip != null) {
				btnGroupUnEquip.SetActive (true);
			}
        }
	}
	/// <summary>
	/// Shows a catalog item by template code with no inventory entry, so invenid and the equip
	/// groups are left untouched.
	/// </summary>
	public void OpenDetail(string code) {
		gameObject.SetActive (true);
		Item item = MenuControl._current.itemTemplate.GetItemByCode (code);
		// Same remap as the other overload: enum value + 1, with 5 wrapped to 0.
		int itemtype = (int)(item.type)+1;
		if (itemtype == 5) {
			itemtype = 0;
		}
		imgType.sprite = MenuControl._current.itemTypes[itemtype];
		if (MenuControl._current.itemIcons.ContainsKey (item.icon)) {
			imgIcon.sprite = MenuControl._current.itemIcons [item.icon];
		} else {
			imgIcon.sprite = MenuControl._current.itemIcons ["00"];
		}
		imgRarity.sprite = MenuControl._current.itemRarityLabels [(int)item.rarity];
		transform.GetChild (0).GetComponent<Image> ().sprite = MenuControl._current.itemRarityBGLarges[(int)item.rarity];
		txtName.text = item.nama;
		for (int i = pnlStatus.transform.childCount - 1; i > 0; --i) {
			Destroy(pnlStatus.transform.GetChild (i).gameObject);
		}
		if (itemtype == 0 || itemtype == 5 || itemtype == 6) {
			pnlStatus.SetActive (false);
			txtDesc.gameObject.SetActive (true);
			txtDesc.text = WordingControl.GetLocalizedString(item.desc);
		} else if (itemtype == 4 && item.buffCode != string.Empty) {
			// In this overload the main panel uses the buff list's description when the buff is
			// found, and otherwise the localized item description.
			Buff buff = MenuControl._current.buffList.GetBUffByCode (item.buffCode);
			pnlStatus.SetActive (false);
			txtDesc.gameObject.SetActive (true);
			if (buff != null)
				txtDesc.text = buff.description.Replace("%DUR%",item.buffDur).Replace("%CHANCE%",item.buffChance).Replace("%POINT%",item.buffPoint);
			else
				txtDesc.text = WordingControl.GetLocalizedString(item.desc);
		} else {
			pnlStatus.SetActive (true);
			txtDesc.text = string.Empty;
			txtDesc.gameObject.SetActive (false);
			GameObject barStatus = pnlStatus.transform.GetChild (0).gameObject;
			int barCount = 0;
			if (item.STR > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				// (barCount × −80) yields the same offsets as the other overload: 0, −80, −160 and
				// −240.
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.STR;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [0];
				++barCount;
			}
			if (item.DEF > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.DEF;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [1];
				++barCount;
			}
			if (item.HP > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.HP;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [2];
				++barCount;
			}
			if (item.SPD > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatus.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.SPD;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [3];
				++barCount;
			}
			((RectTransform)pnlStatus.GetComponent<RectTransform> ()).sizeDelta = new Vector2 (100, 80*barCount);
		}
		// Items shown by code cannot be sold from here, so the button is hidden.
		btnSell.SetActive (false);
		if (bgTutorialItem == null)
			return;
		imgTypeT.sprite = MenuControl._current.itemTypes[itemtype];
		if (MenuControl._current.itemIcons.ContainsKey (item.icon)) {
			imgIconT.sprite = MenuControl._current.itemIcons [item.icon];
		} else {
			imgIconT.sprite = MenuControl._current.itemIcons ["00"];
		}
		imgRarityT.sprite = MenuControl._current.itemRarityLabels [(int)item.rarity];
		bgTutorialItem.GetComponent<Image> ().sprite =  MenuControl._current.itemRarityBGLarges[(int)item.rarity];
		txtNameT.text = item.nama;
		for (int i = pnlStatusT.transform.childCount - 1; i > 0; --i) {
			Destroy(pnlStatusT.transform.GetChild (i).gameObject);
		}
		// In this tutorial copy only type 0 takes the text branch, so types 5 and 6 go to the
		// stat-bar branch for this panel.
		if (itemtype == 0) {
			pnlStatusT.SetActive (false);
			txtDescT.gameObject.SetActive (true);
			txtDescT.text = WordingControl.GetLocalizedString(item.desc);
		} else if (itemtype == 4 && item.buffCode != string.Empty) {
			Buff buff = MenuControl._current.buffList.GetBUffByCode (item.buffCode);
			pnlStatusT.SetActive (false);
			txtDescT.gameObject.SetActive (true);
			if (buff != null)
				txtDescT.text = buff.description.Replace("%DUR%",item.buffDur).Replace("%CHANCE%",item.buffChance).Replace("%POINT%",item.buffPoint);
			else
				txtDescT.text = WordingControl.GetLocalizedString(item.desc);
		} else {
			pnlStatusT.SetActive (true);
			txtDescT.text = string.Empty;
			txtDescT.gameObject.SetActive (false);
			// The template is again child 0 of the tutorial status panel; its clones are stacked
			// 80 units apart, and the panel is resized to fit.
			GameObject barStatus = pnlStatusT.transform.GetChild (0).gameObject;
			int barCount = 0;
			if (item.STR > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.STR;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [0];
				++barCount;
			}
			if (item.DEF > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.DEF;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [1];
				++barCount;
			}
			if (item.HP > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.HP;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [2];
				++barCount;
			}
			if (item.SPD > 0) {
				GameObject newitem = Instantiate (barStatus);
				newitem.gameObject.SetActive (true);
				newitem.transform.SetParent (pnlStatusT.transform);
				newitem.transform.localScale = Vector3.one;
				newitem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (0, (float)(barCount*-80), 0);
				newitem.transform.GetChild (0).GetComponent<Text> ().text = " +"+item.SPD;
				newitem.transform.GetChild (1).GetComponent<Image> ().sprite = MenuControl._current.attributeIcons [3];
				++barCount;
			}
			((RectTransform)pnlStatusT.GetComponent<RectTransform> ()).sizeDelta = new Vector2 (100, 80*barCount);
		}
	}
}
