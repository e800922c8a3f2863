/*
 * Shows the player's unequipped items as a grid of cloned cells under pnlInventory, filtered by
 * tab, and lets the player open an item's detail panel and sell it. ChangeTab rebuilds the
 * filtered id list with GetCurrentInventory, then RefreshInventory destroys the old cells, keeps
 * child 0 as a template and clones up to 63 new cells. While scrolling, OnScrollMove and
 * RefreshPool reuse those cells, binding each to a different inventory index and moving it.
 * Selling runs ShowSellConfirm, SellItem, then SellSuccess, which hides the detail panel and
 * reloads player data. GetInventorySuccess redraws the current tab and dismisses the loading
 * overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InventoryControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the instance being awakened.
    /// </summary>
    public static InventoryControl _current = null;
    /// <summary>
    /// -1 shows every type; any other value must equal the item type, except 4, which also takes
    /// every type above 4.
    /// </summary>
    public int currTab = -1;
    public Text txtSlot;

    [Header("Detail Equipment")]
    public GameObject pnlDetailEq;
    public Image imgIconEq, imgIconType;
    public Sprite[] imgIconTypes;
    public GameObject pnlItemEffect;
    public Text txtItemEffectName, txtItemEffectDesc;
    public Color[] rarityColor;
    public Sprite[] attributeIcon;

    [Header("Confirm")]
    public GameObject pnlConfirm;
    public Text txtItemConfirm, txtPriceConfirm;

    [Header("Element")]
    public Camera mainCamera;
    public GameObject pnlInventory, dragObject, txtNoItem;
    public Button btnTabAll;
    public Button[] btnTabs;
    /// <summary>
    /// Inventory ids of the unequipped items that pass the tab filter; cell data for grid position
    /// k comes from currInventory[k].
    /// </summary>
    List<int> currInventory;
    /// <summary>
    /// Number of cloned cells, capped at 7 * 9 = 63.
    /// </summary>
    int childNeeded;
    /// <summary>
    /// Count of all unequipped items whatever the tab, shown against the slot capacity.
    /// </summary>
    int itemNum;
    /// <summary>
    /// Columns per row.
    /// </summary>
    int len = 9;
    public RectTransform scroll;
    private float lastScroll;
    bool isDown;
    int lastIndex;
    int index, currItemIndex;
    /// <summary>
    /// Inventory id of the item whose detail was last opened; the sell flow acts on it.
    /// </summary>
    int currId = -1;

	void Start ()
    {
       scroll = pnlInventory.GetComponent<RectTransform>();
	}

    private void Update()
    {
        // Closes one layer per press: help, then confirm, then detail, else back to the cockpit;
        // ignored while the shop is open.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (MenuControl._current.pnlShop.activeSelf)
                return;
            if (MenuControl._current.pnlHelp.activeSelf)
                MenuControl._current.CloseHelpMenu();
            else if (pnlConfirm.activeSelf)
                pnlConfirm.SetActive(false);
            else if (pnlDetailEq.activeSelf)
                pnlDetailEq.gameObject.SetActive(false);
            else
                MenuControl._current.OpenCockpit(true);
        }
    }

    public void Awake()
    {
        _current = this;
    }

    private void OnEnable()
    {
        pnlDetailEq.SetActive(false);
        MenuControl._current.RefreshPlayerData();
    }

    void GetInventorySuccess(string result)
    {
        ChangeTab(currTab);
        MenuControl._current.DismissLoading();
    }

    public void RefreshInventory()
    {
        // The selected tab's button is disabled; btnTabAll stands for tab -1.
        if (currTab < 0)
        {
            btnTabAll.interactable = false;

            for (int j = 0; j < btnTabs.Length; j++)
            {
                btnTabs[j].interactable = true;
            }
        }
        else
        {
            btnTabAll.interactable = true;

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

        for (int i = pnlInventory.transform.childCount - 1; i > 0; i--)
        {
            Destroy(pnlInventory.transform.GetChild(i).gameObject); // destroy everything but the template
        }

        GameObject go = pnlInventory.transform.GetChild(0).gameObject;
        // Destroy only takes effect at the end of the frame, so the doomed cells are detached now
        // and the template is reparented, leaving childCount at 1 for the count below.
        pnlInventory.transform.DetachChildren();
        go.transform.SetParent(pnlInventory.transform);

        txtNoItem.SetActive(currInventory.Count <= 0);

        // For example, 100 items give 63 cells and 20 items give 20.
        childNeeded = 7 * 9;
        if (childNeeded > currInventory.Count)
            childNeeded = currInventory.Count;

        // only create cells when more are needed
        if (pnlInventory.transform.childCount < childNeeded + 1)
        {
            // create child items
            for (int i = pnlInventory.transform.childCount - 1; i < childNeeded; i++)
            {
                GameObject newObj = (GameObject)Instantiate(go);
                newObj.transform.SetParent(go.transform.parent);
                RefreshItem(newObj, i);
            }
        }

        // Height uses integer math: 40 items give 190 * 40 / 8 = 950.
        pnlInventory.GetComponent<RectTransform>().sizeDelta = new Vector2(1700, 190 * currInventory.Count / 8);

        // The #,0 format turns 1234 into "1,234".
        txtSlot.text = string.Format("{0:#,0}/{1:#,0}", itemNum, PlayerData.GetCurrent().InventorySlot);
    }

    public List<int> GetCurrentInventory()
    {
        List<int> items = new List<int>();

        itemNum = 0;
        for (int i = 0; i < PlayerData.GetCurrent().inventory.Count; i++)
        {
            int itemType = (int)MenuControl._current.itemTemplate.GetItemByCode(PlayerData.GetCurrent().inventory[i].itemCode).type;
            // Items with heroequipping above 0 are never listed.
            if (currTab == -1 || itemType == currTab || (currTab == 4 && itemType >= 4))
            {
                if (PlayerData.GetCurrent().inventory[i].heroequipping <= 0)
                    items.Add(PlayerData.GetCurrent().inventory[i].inventid);
            }

            if (PlayerData.GetCurrent().inventory[i].heroequipping <= 0)
                itemNum++;
        }

        return items;
    }
    
    public void OnScrollMove(Vector2 pos)
    {
        lastScroll = scroll.anchoredPosition.y;

        float height = 170; // size of item
        float offset = 22.5f; // first offset
        // Example: a y of 400 gives floor(377.5 / 170) = row 2.
        index = Mathf.FloorToInt((lastScroll - offset) / height);

        if (index < 0)
            index = 0;

        // The count is divided as integers before the cast, so 50 items give 5 rows and pooling
        // runs only for index 0 to 2.
        if (currInventory != null && index >= 0 && index < Mathf.Ceil((float)(currInventory.Count / len)) - 2)
            RefreshPool();
        lastIndex = index;
    }

    private void RefreshPool(bool isEmpty = false)
    {
        for (int i = 0; i < childNeeded; i++)
        {
            float width = 190;
            float height = 195;

            GameObject obj = pnlInventory.transform.GetChild(i + 1).gameObject;
            obj.SetActive(true);

            // With index 0 cell i shows item i, with 1 or 2 item 9 + i, and beyond that the window
            // starts one row above the visible one.
            currItemIndex = (index * len) + i;

            if (index > 1)
            {
                currItemIndex = ((index - 1) * len) + i;
            }

            // Near the end the window starts two rows back: with 100 items there are 12 rows, so
            // index 9 maps cell i to 63 + i, and cells past item 99 are hidden below.
            if (index >= Mathf.Ceil((float)currInventory.Count / (float)len) - 3 && Mathf.Ceil((float)currInventory.Count / (float)len) - 3 > 0)
            {
                currItemIndex = ((index - 2) * len) + i;
            }

            if (currItemIndex < currInventory.Count && currItemIndex > -1)
            {
                RefreshItem(obj, currItemIndex);
                // This replaces the layout set in RefreshItem, using a row height of 195 instead
                // of 190.
                obj.GetComponent<RectTransform>().anchoredPosition3D =
                    new Vector3(15 + ((i % len) * width), -15 - ((currItemIndex / len) * height), 0);
            }
            else
            {
                obj.SetActive(false);
            }
        }
    }

    void RefreshItem(GameObject obj, int i)
    {
        obj.SetActive(true);
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;

        obj.GetComponent<RectTransform>().anchoredPosition3D =
            new Vector3((i % len) * 190, (i / len) * (-190) - 30, 0);

        #region item detailing
        PlayerData.ItemInventory item = PlayerData.GetCurrent().GetItemByInvenId(currInventory[i]);
        Item itemTemplate = MenuControl._current.itemTemplate.GetItemByCode(item.itemCode);

        // Icons with no loaded sprite fall back to the "00" key.
        if (MenuControl._current.itemIcons.ContainsKey(MenuControl._current.itemTemplate.GetItemByCode(item.itemCode).icon))
            obj.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[MenuControl._current.itemTemplate.GetItemByCode(item.itemCode).icon];
        else
            obj.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons["00"];
        // The quantity label stays blank for a quantity of 0 or 1.
        obj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = item.qty <= 1 ? string.Empty : string.Empty + item.qty;
        obj.transform.GetChild(1).gameObject.SetActive(item.isNew);
        // Pooled cells are rebound many times, so old listeners are cleared first; otherwise one
        // click would open every item the cell had shown.
        SetShowDetailListener(obj.GetComponent<Button>(), currInventory[i]);
        #endregion
    }

    public void ChangeTab(int tab)
    {
        MenuControl._current.PlayAudioClick(0);
        currTab = tab;
        currInventory = GetCurrentInventory();
        RefreshInventory();
    }

    public void SellItem()
    {
        MenuControl._current.SetErrorCallback(SellItem);
        pnlConfirm.SetActive(false);
        // The callback SellItem reads currId on each call, so a repeated call sells the item last
        // opened in detail.
        PlayerData.GetCurrent().SellItem(currId, SellSuccess, MenuControl._current.ShowError);
    }

    void SellSuccess(string res)
    {
        pnlDetailEq.SetActive(false);
        MenuControl._current.ShowLoading();
        MenuControl._current.RefreshPlayerData();
    }

    public void ShowSellConfirm()
    {
        MenuControl._current.PlayAudioClick(0);

        PlayerData.ItemInventory item = PlayerData.GetCurrent().GetItemByInvenId(currId);
        Item itemTemplate = MenuControl._current.itemTemplate.GetItemByCode(item.itemCode);

        pnlConfirm.SetActive(true);
        txtItemConfirm.text = "1 " + itemTemplate.nama;
        // The price is a quarter of the value rounded up: a value of 10 gives 2.5, shown as "3 ".
        txtPriceConfirm.text = string.Format("{0:#,0}", Mathf.Ceil(itemTemplate.value / 4f)) + " ";
    }

    public void DismissSellConfirm()
    {
        MenuControl._current.PlayAudioClick(0);
    }

    void SetShowDetailListener(Button b, int idx)
    {
        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(() => ShowDetail(idx));
    }

    #region Detail
    public void ShowDetail(int idx)
    {
        Debug.Log("masuk", null);
        // Set before opening so ShowSellConfirm and SellItem act on this item.
        currId = idx;
        pnlDetailEq.GetComponent<ItemDetailControl>().OpenDetail(idx);
    }
    #endregion
}
