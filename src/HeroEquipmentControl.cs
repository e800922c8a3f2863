/*
 * Drives a hero's equipment screen. It lists the inventory items not equipped on any hero,
 * filtered by the selected tab, paints the hero's five equip slots, and sends equip, unequip and
 * sell requests through PlayerData. ChangeTab sets currTab and calls RefreshInventory, which
 * rebuilds the card grid from a template child and reads the hero chosen by
 * HeroDetailControl.currentHeroInvenIdx. Clicking a card stores its inventory id in currId, and
 * the equip, unequip and sell actions all act on currId, so a detail must be opened first. Each
 * server request registers itself as MenuControl's error callback before sending, so an error can
 * retry the same call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class HeroEquipmentControl : MonoBehaviour {
	/// <summary>
	/// Points at the most recently enabled instance; it is set in OnEnable.
	/// </summary>
	public static HeroEquipmentControl _current;

    [Header("Resource")]
	public GameObject pnlHeroDetail;
    public GameObject pnlItemDetail;
    public Sprite frameNormal;
    public Sprite frameHilite;

	[Header("Equipped")]
	public GameObject[] eqObjects;

    [Header("Tabbing")]
    public GameObject[] tabs;

	[Header("Confirm")]
    public GameObject pnlConfirm;

	[Header("ConfirmSell")]
    public GameObject pnlConfirmSell;
	public Text txtItemConfirmSell;
	public Text txtPriceConfirmSell;

	[Header("Tutorial")]
	public GameObject tutorialItemCard;

    [Header("Element")]
    public Camera mainCamera;
    public GameObject pnlInventory;
    public GameObject pnlEquipped;
	public GameObject txtNoItem;

	public Button[] btnTabs;
    public Button btnTabAll;
    /// <summary>
    /// Read only by SetHilite to pick which slot frame to highlight.
    /// </summary>
    private int currTipe;
    /// <summary>
    /// Inventory ids of the cards in the grid, in display order; rebuilt by RefreshInventory and
    /// read by SetTutorialItemCard.
    /// </summary>
    private List<int> currInventory;
	/// <summary>
	/// Set by Equip(slot, isTutorial) and consumed once by OnEquipSuccess to open the next tutorial
	/// step.
	/// </summary>
	private bool isTutorial;

    /// <summary>
    /// Tab filter: -1 shows item types 0 to 2, any other value shows only that type. OnEnable
    /// resets it to 0.
    /// </summary>
    private int currTab = -1;
    /// <summary>
    /// Inventory id of the item whose detail was last opened. OnEquipSuccess resets it to -1.
    /// </summary>
    private int currId = -1;
    /// <summary>
    /// Kept in a field so that a retried SendEquip sends the same slot.
    /// </summary>
    private int selectedSlot;

    public bool isBackAvalaible = true;

    /// <summary>
    /// True while an accessory is waiting for the player to pick slot 3 or 4. It shows the slot
    /// markers in RefreshInventory.
    /// </summary>
    private bool isSelectSlot = false;

    private bool isPointerDown = false;
    private float startDown;


    void Start() {
    }

    void Update() {
    }

    public void Awake()
    {

    }

    public void OnEnable()
    {
        _current = this;
        isSelectSlot = false;
        pnlConfirm.SetActive(false);
        // ChangeTab rebuilds the grid and slots, and also plays the click sound.
        ChangeTab(0);
    }

	/// <summary>
	/// With isOn, child currTipe is highlighted, and child 4 is highlighted as well when currTipe
	/// is 3. For example, currTipe 3 lights children 3 and 4 and resets every other child to
	/// frameNormal.
	/// </summary>
	void SetHilite(bool isOn) {
		if (isOn) {
			for (int i = 0; i < pnlEquipped.transform.childCount; i++) {
                if (i == this.currTipe)
                {
                    pnlEquipped.transform.GetChild(i).GetComponent<Image>().sprite = frameHilite;
                }
                else if (i == 4 && this.currTipe == 3)
                {
                    pnlEquipped.transform.GetChild(i).GetComponent<Image>().sprite = frameHilite;
                }
                else
                {
                    pnlEquipped.transform.GetChild(i).GetComponent<Image>().sprite = frameNormal;
                }
            }
		} else {
			for (int i = 0; i < pnlEquipped.transform.childCount; i++) {
                pnlEquipped.transform.GetChild(i).GetComponent<Image>().sprite = frameNormal;
            }
		}
	}

    public void RefreshInventory()
    {
        // Makes only the active tab's button non-interactable. With currTab -1, the buttons keep
        // their previous state.
        if (currTab >= 0)
        {
            for (int j = 0; j < btnTabs.Length; j++)
            {
                if (j == currTab)
                {
                    btnTabs[j].interactable = false;
                }
                else
                {
                    btnTabs[j].interactable = true;
                }
            }
        }

        currInventory = new List<int>();

        for (int i = 0; i < PlayerData.GetCurrent().inventory.Count; i++)
        {
            PlayerData.ItemInventory itmInv = PlayerData.GetCurrent().inventory[i];
            Item itm = MenuControl._current.itemTemplate.GetItemByCode(itmInv.itemCode);
            int type = (int)itm.type;

            // Example: with currTab 3, only type-3 items pass. Items with heroequipping above 0
            // are skipped, so equipped items never appear in the list.
            if ((currTab == -1 && type >=0 && type < 3) || type == currTab)
            {
                if (itmInv.heroequipping <= 0)
                {
                    currInventory.Add(PlayerData.GetCurrent().inventory[i].inventid);
                }
            }
        }

        // Walks backward and stops at index 1, so child 0, the template for cloning, is never
        // destroyed.
        for (int i = pnlInventory.transform.childCount - 1; i > 0; i--)
        {
            Destroy(pnlInventory.transform.GetChild(i).gameObject);
        }
        GameObject itemInvTemplate = pnlInventory.transform.GetChild(0).gameObject;

        if (currInventory.Count > 0)
        {
            txtNoItem.SetActive(false);
        }
        else
        {
            txtNoItem.SetActive(true);
        }

        for (int i = 0; i < currInventory.Count; i++)
        {
            GameObject itemTemp = Instantiate(itemInvTemplate);
            itemTemp.SetActive(true);
            itemTemp.transform.SetParent(itemInvTemplate.transform.parent);
            itemTemp.transform.localScale = Vector3.one;
            itemTemp.transform.localEulerAngles = Vector3.zero;

            // Five columns, 180 apart, with rows 190 apart starting 30 down. Example: i = 7 gives
            // column 2 and row 1, so the position is (360, -220).
            itemTemp.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(i % 5 * 180, i / 5 * -190 - 30, 0);

            PlayerData.ItemInventory itmInv = PlayerData.GetCurrent().GetItemByInvenId(currInventory[i]);

            Item itm = MenuControl._current.itemTemplate.GetItemByCode(itmInv.itemCode);

            if (MenuControl._current.itemIcons.ContainsKey(MenuControl._current.itemTemplate.GetItemByCode(itmInv.itemCode).icon))
            {
                itemTemp.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemIcons[MenuControl._current.itemTemplate.GetItemByCode(itmInv.itemCode).icon];
            }
            else
            {
                // Icons missing from itemIcons fall back to the "00" entry.
                itemTemp.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemIcons["00"];
            }

            // Child 1 is shown only for items flagged isNew.
            itemTemp.transform.GetChild(1).gameObject.SetActive(itmInv.isNew);

            // The inventory id, not the grid position, is captured, so each card opens its own
            // item.
            SetShowDetailListener(itemTemp.GetComponent<Button>(), currInventory[i]);
        }

        // Integer arithmetic: 7 cards give 200 * 7 / 5 = 280 in height.
        pnlInventory.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 200 * currInventory.Count / 5);

        // Position in characterInventory of the hero shown in the hero detail screen. The equip
        // array read below holds inventory ids, with negative values for empty slots.
        int heroIdx = PlayerData.GetCurrent().GetCharIdxByInvenId(HeroDetailControl.currentHeroInvenIdx);

        for (int i = 0; i < 5; i++)
        {
            // Only slots 3 and 4 carry the slot-choice marker used while isSelectSlot is true.
            if (i == 3 || i == 4)
            {
                if (isSelectSlot)
                {
                    eqObjects[i].transform.GetChild(1).gameObject.SetActive(true);
                }
                else
                {
                    eqObjects[i].transform.GetChild(1).gameObject.SetActive(false);
                }
            }

            // Slots beyond the hero's equip array are drawn empty, the same as a negative id.
            if (i < PlayerData.GetCurrent().characterInventory[heroIdx].equip.Length)
            {
                if (PlayerData.GetCurrent().characterInventory[heroIdx].equip[i] >= 0)
                {
                    string itemCode = PlayerData.GetCurrent().GetItemByInvenId(PlayerData.GetCurrent().characterInventory[heroIdx].equip[i]).itemCode;
                    Debug.Log(PlayerData.GetCurrent().characterInventory[heroIdx].equip[i]);
                    // The slot background comes from the item's rarity. Empty slots use
                    // itemRarityBGs[3] instead.
                    eqObjects[i].GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemRarityBGs[(int)MenuControl._current.itemTemplate.GetItemByCode(itemCode).rarity];

                    // Under child 0, child 0 is the empty placeholder and child 1 is the item
                    // icon. Exactly one of them is shown.
                    eqObjects[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                    eqObjects[i].transform.GetChild(0).GetChild(1).gameObject.SetActive(true);

                    if (PlayerData.GetCurrent().characterInventory[heroIdx].equip[i] >= 0
                        && PlayerData.GetCurrent().GetItemByInvenId(PlayerData.GetCurrent().characterInventory[heroIdx].equip[i]) != null)
                    {
                        if (MenuControl._current.itemIcons.ContainsKey(MenuControl._current.itemTemplate.GetItemByCode(itemCode).icon))
                        {
                            eqObjects[i].transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemIcons[MenuControl._current.itemTemplate.GetItemByCode(itemCode).icon];
                        }
                        else
                        {
                            eqObjects[i].transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemIcons["00"];
                        }
                    }
                    else
                    {
                        eqObjects[i].transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemIcons["00"];
                    }
                }
                else
                {
                    eqObjects[i].GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemRarityBGs[3];

                    eqObjects[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                    eqObjects[i].transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                }
            }
            else
            {
                eqObjects[i].GetComponent<UnityEngine.UI.Image>().sprite = MenuControl._current.itemRarityBGs[3];

                eqObjects[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                eqObjects[i].transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
            }
        }

		SetTutorialItemCard ();
    }

	/// <summary>
	/// Copies the icon of the first card in the grid onto the tutorial card. With an empty grid it
	/// returns and leaves the tutorial card as it was.
	/// </summary>
	public void SetTutorialItemCard() {
		if (currInventory.Count == 0) {
			return;
		}

		PlayerData.ItemInventory itmInv = PlayerData.GetCurrent ().GetItemByInvenId (
			                                 currInventory [0]);
		
		Item itm = MenuControl._current.itemTemplate.GetItemByCode (itmInv.itemCode);
		
		if (MenuControl._current.itemIcons.ContainsKey (MenuControl._current.itemTemplate.GetItemByCode (itmInv.itemCode).icon)) {
			tutorialItemCard.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().sprite = 
				MenuControl._current.itemIcons [MenuControl._current.itemTemplate.GetItemByCode (itmInv.itemCode).icon];
		} else {
			tutorialItemCard.transform.GetChild (0).GetComponent<UnityEngine.UI.Image> ().sprite = MenuControl._current.itemIcons ["00"];
		}
	}

    /// <summary>
    /// Besides rebuilding the grid, this plays the click sound and notifies PlayerData through
    /// ViewItemList.
    /// </summary>
    public void ChangeTab(int tab)
    {
        currTab = tab;

        RefreshInventory();

        MenuControl._current.PlayAudioClick(0);

        PlayerData._current.ViewItemList();
    }

    public void SellItem()
    {
        // Closes both the sell prompt and the item detail before the request goes out. The sell
        // acts on currId.
        pnlConfirmSell.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

        pnlItemDetail.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

        MenuControl._current.SetErrorCallback(SellItem);
        PlayerData.GetCurrent().SellItem(currId, SellSuccess, MenuControl._current.ShowError);
    }

	private void SellSuccess(string res) {
		// After a sale, the inventory is fetched again, and GetInventorySuccess rebuilds the
		// screen.
		RefreshInventoryData();
	}

    private void RefreshInventoryData()
    {
        MenuControl._current.SetErrorCallback(RefreshInventoryData);
        PlayerData._current.GetInventory(GetInventorySuccess, MenuControl._current.ShowError);
    }

    public void ShowSellConfirm()
    {
        MenuControl._current.PlayAudioClick(0);

        PlayerData.ItemInventory itmInv = PlayerData.GetCurrent().GetItemByInvenId(currId);

        Item itm = MenuControl._current.itemTemplate.GetItemByCode(itmInv.itemCode);

        pnlConfirmSell.SetActive(true);
        txtItemConfirmSell.text = "1 " + itm.nama;
        // The sale price is value / 4 rounded up: value 10 gives 2.5, which shows as 3. The format
        // "#,0" groups thousands.
        txtPriceConfirmSell.text = string.Format("{0:#,0}", 1 * Mathf.Ceil(itm.value / 4f)) + " ";
    }

    public void DismissSellConfirm()
    {
        MenuControl._current.PlayAudioClick(0);
        pnlConfirmSell.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
    }

    /// <summary>
    /// Plain equip from UI, not part of the tutorial.
    /// </summary>
    public void Equip(int slot)
    {
		Equip (slot, false);
	} 

	/// <summary>
	/// Equips currId into the given slot. The slot is stored first so that SendEquip and its
	/// retries use it.
	/// </summary>
	public void Equip(int slot, bool isTutorial)
	{
		this.isTutorial = isTutorial;
        isSelectSlot = false;
        selectedSlot = slot;

        pnlItemDetail.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

        SendEquip();
    }

    private void SendEquip()
    {
        MenuControl._current.SetErrorCallback(SendEquip);
        PlayerData.GetCurrent().EquipItemOnHero(HeroDetailControl.currentHeroInvenIdx, currId, selectedSlot, OnEquipSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// Non-accessory items go straight to the slot numbered like their type. Accessories instead
    /// enter slot-selection mode and redraw the slots with markers, leaving the slot choice to a
    /// later Equip(int) call.
    /// </summary>
    public void Equip()
    {
        Item itm = MenuControl._current.itemTemplate.GetItemByCode(PlayerData.GetCurrent().GetItemByInvenId(currId).itemCode);
        if (itm.type != Item.itemType.ACC)
        {
            isSelectSlot = false;

            // Example: an item of type 1 is sent to slot 1.
            Equip((int)itm.type);
        }
        else
        {
            isSelectSlot = true;

            RefreshInventory();
        }

        pnlItemDetail.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
    }

    /// <summary>
    /// Unequips the item in currId. The hero is not passed, only the inventory id.
    /// </summary>
    public void UnEquip()
    {
        Item itm = MenuControl._current.itemTemplate.GetItemByCode(PlayerData.GetCurrent().GetItemByInvenId(currId).itemCode);

        pnlItemDetail.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

        SendUnequip();

        pnlItemDetail.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
    }

    private void SendUnequip()
    {
        MenuControl._current.SetErrorCallback(SendUnequip);
        PlayerData.GetCurrent().UnEquipItem(currId, OnEquipSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// Used for both equip and unequip. Clearing currId means a new detail must be opened before
    /// the next action.
    /// </summary>
    private void OnEquipSuccess(string result)
    {
        currId = -1;
        MenuControl._current.RefreshPlayerData();

		// The tutorial step is shown once, and only after an equip started in tutorial mode.
		if (isTutorial) {
			isTutorial = false;
			MenuControl._current.tutorials [37].SetActive (true);
		}
    }

    private void GetInventorySuccess(string result)
    {
        // Hides the loading indicator, refreshes player data, then redraws the grid and slots.
        MenuControl._current.DismissLoading();

        MenuControl._current.RefreshPlayerData();
        RefreshInventory();

        ChangeTab(currTab);
    }

    public void OnPointerDown(BaseEventData bed)
    {
    }

    public void OnPointerUp()
    {
        SetHilite(false);
    }

    /// <summary>
    /// Hides this screen and redraws the hero detail panel so that it shows the new equipment.
    /// </summary>
    public void GoToHeroDetail()
    {
        gameObject.SetActive(false);
        pnlHeroDetail.GetComponent<HeroDetailControl>().RefreshDetail();

        MenuControl._current.PlayAudioClick(0);
    }

    public void OnBackPressed()
    {
        HeroDetailControl._current.OnBackPressed(0.4f);
    }

    void SetShowDetailListener(Button b, int idx)
    {
        b.onClick.AddListener(() =>
        {
            ShowDetail(idx);
        });
    }

    /// <summary>
    /// idx is an inventory id, as captured by SetShowDetailListener, not a grid position. Opening a
    /// detail also ends any pending accessory slot choice.
    /// </summary>
    public void ShowDetail(int idx)
    {
        isSelectSlot = false;
        currId = idx;
        pnlItemDetail.GetComponent<ItemDetailControl>().OpenDetail(idx);
    }

    public void ShowEquippedDetail(int idx)
    {
        isSelectSlot = false;
        // Turns the slot index into the inventory id equipped there. Only an id above 0 opens the
        // detail; any other value leaves currId and the panel unchanged.
        idx = PlayerData._current.GetHeroByInvenId(HeroDetailControl.currentHeroInvenIdx).equip[idx];
        if (idx > 0)
        {
            currId = idx;
            pnlItemDetail.GetComponent<ItemDetailControl>().OpenDetail(currId);
        }
    }
}
