/*
 * Loads the PvP shop list from the server whenever the object is enabled, shows one card per entry
 * and sends purchases. GetShopList posts the user id, GetShopSuccess turns the reply into
 * shopList, and RefreshList rebuilds the cards by cloning the listing panel's first child. A buy
 * button stores its slot in randomItemId before SendBuyRandomItem posts it, so
 * BuyRandomItemSuccess can read that slot when the reply arrives; a successful buy shows a popup
 * and reloads the list. Loading screens, errors, icons and gacha details all come from
 * MenuControl._current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class PvpShopControl : MonoBehaviour 
{
	/// <summary>
	/// Assigned in both Awake and Start; GetCurrent searches the scene only while this is still
	/// null.
	/// </summary>
	public static PvpShopControl _current;
	public static int currTab;
    public GameObject pnlListing;
	public Color[] bgItemRarity;
    public PvpShopItemDetail[] shopItemDB;
    /// <summary>
    /// Replaced on every successful fetch, in server order; a row's index is the slot number sent
    /// when buying it.
    /// </summary>
    public List<ShopItem> shopList;
	public Sprite[] spriteRarity;
    /// <summary>
    /// Holds the slot of the last pressed buy button from the request until its reply, where it
    /// indexes shopList again.
    /// </summary>
    int randomItemId;

    [System.Serializable]
    public class PvpShopItemDetail{
        public string code;
        public int tipe;
        public string icon;
        public string name;
    }

    /// <summary>
    /// Here tipe is filled from the reply's "amount" field and is later used as an index into the
    /// gacha details.
    /// </summary>
    public class ShopItem{
        public string code;
        public int tipe;
        public int pvpprice;

        public ShopItem(string code, int tipe, int pvp){
            this.code = code;
            this.tipe = tipe;
            this.pvpprice = pvp;
        }
    }

	void Awake () {
		_current = this;
    }
	void Start () {
		_current = this;
	}

	public static PvpShopControl GetCurrent()
	{
		// When no instance has registered yet, one is looked up among the scene objects.
		if(_current == null)
			_current = FindObjectOfType<PvpShopControl> ();

		return _current; 
	}
	
	// Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
        }	
	}
		
	void OnEnable(){
		AnalyticsHelper.MenuAccess("PVPShop");
        GetShopList();
	}
	void OnDisable()
	{
      
	}

    /// <summary>
    /// Defaults to rebuilding the list.
    /// </summary>
    public void ChangeTab(int tab)
    {
        ChangeTab(tab, true);
    }

    public void ChangeTab(int tab, bool refresh)
    {
        currTab = tab;
		if(refresh)
		{
			RefreshList();
		}
    }

	public void GetShopList()
	{
        // A failed request retries by fetching the list again.
        MenuControl._current.SetErrorCallback(GetShopList);
        MenuControl._current.ShowLoading();
		WWWForm form = new WWWForm();
		form.AddField("userid", PlayerData.GetCurrent().userid);
        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/getpvpshop.php", form, GetShopSuccess, MenuControl._current.ShowError);
	}

    private void GetShopSuccess(string result){
        Debug.Log(result);
        JSONNode status = JSON.Parse(result);
        if(status["result"].AsInt == 1){
            this.shopList = new List<ShopItem>();
            int i = 0;
            foreach(var info in status["data"].AsArray.Childs){
                this.shopList.Add(new ShopItem(info["code"].Value, info["amount"].AsInt, info["price"].AsInt));
                i++;
            }

            RefreshList();
        }
        else{
            if(status["errorcode"].AsInt == 911){
                MenuControl._current.ShowError(null, string.Empty, status["errorcode"].AsInt);
            }
            else{
                MenuControl._current.ShowError(null, "Error get shop", 0);
            }
        }
    }

  	public void RefreshList(){
        // Counting down to 1 keeps child 0, which serves as the template for every card.
        for (int i = pnlListing.transform.childCount-1; i >0 ; i--) {
            GameObject.Destroy(pnlListing.transform.GetChild (i).gameObject);
        }

        GameObject itemPrefab = pnlListing.transform.GetChild (0).gameObject;

		for (int j = 0; j < shopList.Count; j++) {
            GameObject item = GameObject.Instantiate (itemPrefab);
			item.SetActive(true);
	        item.transform.SetParent (pnlListing.transform);
	        item.transform.localScale = new Vector3 (1, 1, 1);
	        item.transform.localEulerAngles = new Vector3 (0, 0, 0);
            // Cards sit 400 units apart: slot 0 at x 0, slot 2 at x 800.
            item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(j * 400, 0, 0);
            
            // A code containing "IGACHA" with tipe 0 is redirected to details entry 3; any other
            // row uses its tipe directly, so tipe must be a valid details index.
            int idx = shopList[j].tipe;
            if(shopList[j].code.Contains("IGACHA") && idx == 0)
                idx = 3;
            GachaDetail info = MenuControl._current.gachaList.details.details[idx];            

		    // Codes containing "GACHA" use the gacha name and icon; all others use the selector
		    // name and icon and, further down, the selector peek.
		    item.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString(shopList[j].code.Contains("GACHA") ? info.name : info.nameslc);

            if(MenuControl._current.itemIcons.ContainsKey(shopList[j].code.Contains("GACHA") ? info.iconGacha : info.iconSelector))
	            item.transform.GetChild (0).GetChild(0).GetChild(1).GetComponent<Image>().sprite =
                    MenuControl._current.itemIcons[shopList[j].code.Contains("GACHA") ? info.iconGacha : info.iconSelector];            
            else
            {
                // A missing icon key is logged and the card falls back to the "00" icon, which
                // must exist in itemIcons.
                Debug.Log(shopList[j].code.Contains("GACHA") ? info.iconGacha : info.iconSelector);
                item.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite =
                    MenuControl._current.itemIcons["00"];
            }

            // Prints the price with group separators, for example 12500 as "12,500"; a price of 0
            // prints "0".
            item.transform.GetChild (0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}",  shopList[j].pvpprice);
            
            item.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);

            bool isSelector = !shopList[j].code.Contains("GACHA");
			// The peek button gets the redirected details index, while the buy button gets the
			// row's slot j.
			SetPeekListener(item.transform.GetChild(0).GetChild(1).GetComponent<Button>(), idx, isSelector);
            SetBuyRandomItem(item.transform.GetChild(1).GetComponent<Button>(), j);
        }
        // Sizes the panel to fit every card: 3 rows give a width of 1200 and a height of 780.
        pnlListing.GetComponent<RectTransform>().sizeDelta = new Vector2(400 * shopList.Count, 780);
        // The loading screen closes 0.2 seconds after the cards are built.
        LeanTween.delayedCall(0.2f, delegate ()
        {
            MenuControl._current.DismissLoading();
        });
	}

    private void SetBuyRandomItem(Button btn, int idx){
        // Passing the slot in as a parameter gives each lambda its own copy, whereas capturing the
        // for loop's j directly would give every button the loop's final value.
        btn.onClick.AddListener(() => 
			{
				BuyRandomItem(idx);
			});
    }

    private void BuyRandomItem(int id){
        randomItemId = id;
        SendBuyRandomItem();
    }

    private void SendBuyRandomItem(){
        // A failed purchase reloads the shop list rather than repeating the purchase.
        MenuControl._current.SetErrorCallback(GetShopList);
        MenuControl._current.ShowLoading();
        WWWForm form = new WWWForm();
        form.AddField("userid", SaveData.GetCurrent().userid);
        form.AddField("slot", randomItemId);
        form.AddField("devicetype", PlayerData.GetDevice());
        form.AddField("secret", PlayerData.GetCurrent().secret);
        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buypvpshop.php", form, BuyRandomItemSuccess, MenuControl._current.ShowError);
    }

    private void BuyRandomItemSuccess(string result){
        JSONNode status = JSON.Parse(result);
        // The reply counts as a success only when result is 1 and ServerStatus returns 1 for
        // appver; any other appver is reported as an error, with the custom message for 131.
        int appver = PlayerData.GetCurrent().ServerStatus(status["appver"].ToString());
        if (status["result"].AsInt == 1 && appver == 1) {
            MenuControl._current.RefreshPlayerData();
            // data is "code;amount": an item drawn at once, or a hero gacha or selector sent to the mail.
            string[] got = status["data"].Value.Split(';');
            bool mail = got[0] == "HGACHA" || got[0] == "SELECTOR";
            // Without a ";" the amount is 1; "HGACHA;2" gives mail true and amount 2.
            int amount = got.Length > 1 ? int.Parse(got[1]) : 1;
            ItemGetPopupController popup = MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>();
            popup.ItemGetPopUp(got[0], amount, mail);
            // The popup names no gacha or selector: it opens at once and shows the bought row's name, as the row does.
            if (mail) {
                // Looks up the details by the bought row's stored tipe, so shopList must still be
                // the list whose slot was sent.
                GachaDetail info = MenuControl._current.gachaList.details.details[shopList[randomItemId].tipe];
                popup.Open();
                popup.itemName.text = WordingControl.GetLocalizedString(got[0] == "HGACHA" ? info.name : info.nameslc);
                popup.PopUpMessage.text = amount + " " + popup.itemName.text + " " + WordingControl.GetLocalizedString("POPUP_ACQ_08");
            } else {
                MenuControl._current.OpenGetItem();
            }
            // The list is fetched again so the shop shows the server's state after the purchase.
            GetShopList();
        }
        else{
            if (appver != 1) {
                if(appver == 131)
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, appver);
                else
                    MenuControl._current.ShowError(null, string.Empty, appver);
            }
            else{
                // Codes 121 and 131 show the same message, and 141 passes 9102 as the error code
                // instead of 0.
                if(status["errorcode"].AsInt == 911){
                    MenuControl._current.ShowError(null, string.Empty, status["errorcode"].AsInt);
                }
                else if(status["errorcode"].AsInt == 111){
                    MenuControl._current.ShowError(null, "No player found", 0);
                }
                else if(status["errorcode"].AsInt == 121){
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_06"), 0);
                }
                else if(status["errorcode"].AsInt == 131){
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_06"), 0);
                }
                else if(status["errorcode"].AsInt == 141){
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_12"), 9102);
                }
                else if(status["errorcode"].AsInt == 151){
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_09"), 0);
                }
                else{
                    Debug.Log(result);
                    MenuControl._current.ShowError(null, "Unknown error!", 0);
                }
            }
        }
    }

    /// <summary>
    /// Selector rows open the selector preview and gacha rows open the gacha preview, both with the
    /// details index id.
    /// </summary>
    public void SetPeekListener(Button btn, int id, bool isSelector)
    {
		if(isSelector)
		{
	        btn.onClick.AddListener(() => 
			{
				MenuControl._current.OpenPeekSelector(id, true);
                Debug.Log(id);
			});
		}
		else
		{
			btn.onClick.AddListener(() => 
			{
				MenuControl._current.OpenPeekGacha(id, true);
                Debug.Log(id);
			});
		}
    }
}
