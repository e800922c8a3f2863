/*
 * Runs a hero shop screen: enabling it fetches the hero offers from the server, and the parsed
 * list is rendered into cloned cards inside pnlCharacterList. Buy and paid-refresh requests go
 * through MenuControl.SendAPI, and on success each one calls GetShopList again, so the cards are
 * always redrawn from fresh server data. The refresh timer comes from the server, counts down
 * locally every frame, and drives both the countdown text and the progress bar. The selected card
 * index and its currency group are stored in fields between the click handler and the request, so
 * a retried request reuses them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text;
using System.Xml.Serialization;

public class HeroShopControl : MonoBehaviour
{
    /// <summary>
    /// Set in both Awake and Start; GetCurrent falls back to constructing an instance when it is
    /// still null.
    /// </summary>
    public static HeroShopControl _current;
    public Color[] bgItemRarity;
    public GameObject pnlFooter;
    public GameObject pnlCharacterList;
    public Text txtRefresh, txtRefreshCost;
    public GameObject pnlRefreshConfirm;

    public GameObject pnlHeroList;

    public GameObject[] tutorialCards;
    public HorizontalBarControl resetTimerbar;
    public Image garansiBar;
    public Text txtProgressRefresh;
    /// <summary>
    /// Seconds left until the next shop refresh. GetShopSuccess overwrites it from the server, and
    /// Update subtracts frame time from it.
    /// </summary>
    public float refreshTime;
    /// <summary>
    /// Server-reported refresh count, shown as text and as a fill of refreshCount/30 on garansiBar.
    /// </summary>
    private int refreshCount;
    /// <summary>
    /// One offer as returned by the server: the server slot number, the hero code that is looked up
    /// in charTemplate, the sold flag, and three prices, of which RefreshShopItem shows only
    /// friendPrice or kokoPrice.
    /// </summary>
    public class ShopHero
    {
        public int slot;
        public string code;
        public bool isBought;
        public int gunduPrice, kokoPrice, friendPrice;

        public ShopHero(int slot, string code, bool isBought, int gundu, int koko, int friend)
        {
            this.slot = slot;
            this.code = code;
            this.isBought = isBought;

            gunduPrice = gundu;
            kokoPrice = koko;
            friendPrice = friend;
        }
    }
    /// <summary>
    /// When true, closing the shop reactivates the stage select panel and turns off the main camera
    /// before the cockpit is reopened.
    /// </summary>
    public bool isFromPlanetChoose;
    public List<ShopHero> shopList;

    /// <summary>
    /// Set by BuyHero or BuyHeroTutorial to 2 for slots 1 and 3, and to 1 for any other slot.
    /// BuyHeroSuccess reads it only to pick the not-enough message for error code 131.
    /// </summary>
    int currency;
    /// <summary>
    /// Index into shopList, not the slot number. SendBuyHero reads shopList[buyHeroId].slot, so
    /// BuyHero must have run first.
    /// </summary>
    int buyHeroId;

    void Awake()
    {
        _current = this;
    }

    // Use this for initialization
    void Start()
    {
        _current = this;
    }

    /// <summary>
    /// Returns the scene instance once Awake has run; before that it assigns a new instance.
    /// </summary>
    public static HeroShopControl GetCurrent()
    {
        if (_current == null)
        {
            _current = new HeroShopControl();
        }
        return _current;
    }



    /// <summary>
    /// The lambda runs after the delay, so the shop stays visible for delay seconds. The cockpit is
    /// then reopened with its own extra 0.1 s delay.
    /// </summary>
    public void CloseDelayed(float delay)
    { 
        LeanTween.delayedCall (delay, () =>{
				if(isFromPlanetChoose)
				{
                    MenuControl._current.pnlStageSelect.SetActive(true);
					MenuControl._current.mainCamera.SetActive(false);
				}
				gameObject.SetActive(false);
				MenuControl._current.OpenCockpitNoRefreshDelay(0.1f);
		});
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down every frame, even while the timer text is not being read, so the local
        // countdown keeps moving between server fetches.
        refreshTime -= Time.deltaTime;
        
        // Escape closes only the topmost overlay, checked in this order: help, peek, item detail,
        // error. While pnlShop is active it does nothing. When no overlay is open, it closes the
        // whole screen. Tutorial step 2 ignores Escape entirely.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (PlayerData._current.currTutorialIdx == 2)
            {
                return;
            }
            if (MenuControl._current.pnlShop.activeSelf)
            {
                
            }
            else if (MenuControl._current.pnlHelp.activeSelf)
            {
                MenuControl._current.CloseHelpMenu();
            }
            else if (MenuControl._current.pnlPeek.activeSelf)
            {
                MenuControl._current.ClosePeek();
            }
            else if (MenuControl._current.pnlItemDetail.activeSelf)
            {
                MenuControl._current.pnlItemDetail.SetActive(false);
            }
            else if (MenuControl._current.pnlError.activeSelf)
            {
                MenuControl._current.DismissError();
            }
            else
            {
                CloseDelayed(0.4f);
            }
        }

        // Under one hour the text shows minutes and seconds; for example, 125 s gives "2M :5S".
        // From one hour up it shows hours and minutes; for example, 3725 s gives "1H :2M".
        if (refreshTime < 3600)
        {
            StringBuilder sb=new StringBuilder();
            sb.Append(Mathf.FloorToInt(refreshTime) % 3600 / 60);
            sb.Append("M :");
            sb.Append(Mathf.FloorToInt(refreshTime) % 60);
            sb.Append("S");
            txtRefresh.text = sb.ToString();
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Mathf.FloorToInt(refreshTime) / 3600);
            sb.Append("H :");
            sb.Append(Mathf.FloorToInt(refreshTime) % 3600 / 60);
            sb.Append("M");
            txtRefresh.text = sb.ToString();
        }

        // Shows the share of a 24-hour period that has passed. For example, refreshTime 21600
        // gives (86400 − 21600) / 86400 × 100 = 75.
        resetTimerbar.SetPercentage((24*3600-refreshTime) /(24*3600)*100, 0);
    }

    /// <summary>
    /// Slides each card off to the left, staggered by 0.05 s per card. For example, card 2 (child
    /// 3) moves to x = 2 × 360 − 3000 = −2280 after 0.1 s. Child 0 is the template, so the cards
    /// start at child 1.
    /// </summary>
    public void CloseAnimation()
    {
        for (int a = 0; a < shopList.Count; a++)
        {
                
            LeanTween.moveLocalX(pnlCharacterList.transform.GetChild(0).GetChild(a+1).gameObject, (float)(a * 360) - 3000, .15f).setDelay(.05f*a);
        }
    }
    void OnEnable()
    {
    	// Each time the panel becomes active, it fetches the offers again, so the shop never shows
    	// a list from a previous opening.
    	GetShopList();
    }

    public void GetShopList()
    {
        // Registers this method as MenuControl's error callback before the request is sent, so the
        // error flow refers back to this same fetch.
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(GetShopList));


        WWWForm form = new WWWForm();
        form.AddField("userid", PlayerData.GetCurrent().userid);
        form.AddField("devicetype", PlayerData.GetDevice());
        form.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/getheroshop.php", form, new ServerConnection.PostCompleteDelegate(GetShopSuccess), new ServerConnection.PostErrorDelegate(MenuControl._current.ShowError));

        
    }
    /// <summary>
    /// On success, replaces shopList completely (the cards are reused, not the list), stores the
    /// timer and refresh count, reschedules notification 7 and renders the list. Failures dismiss
    /// the loading view, then report errors in this order: a server status other than 1 first, then
    /// error code 911, then a generic message.
    /// </summary>
    void GetShopSuccess(string result)
    {
        Debug.Log(result);
        SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(result);
        int serverStatus = PlayerData.GetCurrent().ServerStatus(N["appver"].ToString());

        if (N["result"].AsInt == 1 && serverStatus == 1)
        {
            
            // A new list is built on every response, so cards whose index lies beyond the new
            // count keep their old content and are not hidden.
            shopList = new List<ShopHero>();
            foreach (SimpleJSON.JSONNode item in N["data"].AsArray.Childs)
            {
                shopList.Add(new ShopHero(item["slot"].AsInt, item["heroid"].Value, item["bought"].AsInt > 0, item["gunduprice"].AsInt, item["kokoprice"].AsInt, item["fpprice"].AsInt));
            }
            refreshTime = N["lastheroshoprefresh"].AsFloat;
            refreshCount = N["herorefreshcount"].AsInt;
            // Notification id 7 is sent with 20 as its second argument and cancelled at once.
            // After 0.5 s it is sent again with refreshTime, truncated to long, in that argument
            // instead.
            LocalNotification.SendNotification(7, 20, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_07"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
            LocalNotification.CancelNotification(7);
            LeanTween.delayedCall(0.5f, () => {
                LocalNotification.SendNotification(7, (long)refreshTime, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_07"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);
            });
            Debug.Log(refreshTime);
            // The displayed refresh cost is fixed text here, not a value from the response.
            txtRefreshCost.text = "10";
            RefreshList();
        }
        else
        {
            if(serverStatus != 1)
            {
                MenuControl._current.DismissLoading();
                if (serverStatus == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, serverStatus);
                }
                else
                {
                    MenuControl._current.ShowError(null, string.Empty, serverStatus);
                }
                return;
            }
            if (N["errorcode"].AsInt == 911)
            {
                MenuControl._current.DismissLoading();
                MenuControl._current.ShowError(null, string.Empty, N["errorcode"].AsInt);
            }
            else
            {
                MenuControl._current.DismissLoading();
                MenuControl._current.ShowError(null, "Error get shop", 0);
            }
        }
    }

    /// <summary>
    /// Slots 1 and 3 map to currency group 2, and every other slot maps to group 1. For example, a
    /// card whose offer has slot 3 sets currency = 2. The choice uses the offer's slot field, while
    /// the price shown on the card depends on the card's list index.
    /// </summary>
    void BuyHero(int id)
    {
        if (shopList[id].slot == 1 || shopList[id].slot == 3)
        {
            currency = 2;
        }
        else
        {
            currency = 1;
        }
        buyHeroId = id;
       
        SendBuyHero();
    }

    /// <summary>
    /// Same currency choice as BuyHero, but it sends the tutorial purchase request.
    /// </summary>
    void BuyHeroTutorial(int id)
    {
        if (shopList[id].slot == 1 || shopList[id].slot == 3)
        {
            currency = 2;
        }
        else
        {
            currency = 1;
        }
        buyHeroId = id;

        SendBuyHeroTutorial();
    }
    /// <summary>
    /// Shows the loading view and posts the stored offer's slot. Because the error callback is this
    /// method, a repeat call reads buyHeroId again and buys the same slot.
    /// </summary>
    void SendBuyHero()
    {
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(SendBuyHero));
        MenuControl._current.ShowLoading();

        WWWForm form = new WWWForm();
        form.AddField("userid", PlayerData.GetCurrent().userid);
        form.AddField("slot", shopList[buyHeroId].slot);
        form.AddField("devicetype", PlayerData.GetDevice());
        form.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buyheroshop.php", form, new ServerConnection.PostCompleteDelegate(BuyHeroSuccess), new ServerConnection.PostErrorDelegate(MenuControl._current.ShowError));

    }
    /// <summary>
    /// Sends no slot field, so the server decides which offer the tutorial buys.
    /// </summary>
    void SendBuyHeroTutorial()
    {
        Debug.Log("TUTORIAL CALLED!");
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(SendBuyHeroTutorial));
        MenuControl._current.ShowLoading();

        WWWForm form = new WWWForm();
        form.AddField("userid", PlayerData.GetCurrent().userid);
        form.AddField("devicetype", PlayerData.GetDevice());
        form.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buyheroshoptutorial.php", form, new ServerConnection.PostCompleteDelegate(BuyHeroSuccess), new ServerConnection.PostErrorDelegate(MenuControl._current.ShowError));

    }
    /// <summary>
    /// Handles the responses for both normal and tutorial purchases. On success it shows the gacha
    /// result built from the data value, reloads player data, and fetches the shop again so the
    /// bought card is redrawn as sold. Errors are handled in this order: a server status other than
    /// 1 first, then each known error code, each with its own message.
    /// </summary>
    void BuyHeroSuccess(string result)
    {
        Debug.Log(result);
        SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(result);
        int serverStatus = PlayerData.GetCurrent().ServerStatus(N["appver"].ToString());
        if (N["result"].AsInt == 1 && serverStatus == 1)
        {
            MenuControl._current.ShowOpenedGacha(N["data"].Value);
            MenuControl._current.RefreshPlayerData();
            GetShopList();
        }
        else
        {
            
            // Status 131 shows the custom message stored on PlayerData; any other status other
            // than 1 passes an empty message along with the status.
            if (serverStatus != 1)
            {
                if (serverStatus == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, serverStatus);
                }
                else
                {
                    MenuControl._current.ShowError(null, string.Empty, serverStatus);
                }
                return;
            }

            if (N["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, string.Empty, N["errorcode"].AsInt);
            }
            else if (N["errorcode"].AsInt == 111)
            {
                MenuControl._current.ShowError(null, "No player found", 0);
            }
            else if (N["errorcode"].AsInt == 121)
            {
                MenuControl._current.ShowError(null, "No item found", 0);
            }
            else if (N["errorcode"].AsInt == 131)
            {
				// The two branches are separate ifs, but currency only ever holds 1 or 2 after
				// BuyHero, so exactly one of them runs.
				if(currency == 1)
				{
					MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"),9103);
				}
				if(currency ==2)
				{
					MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_02"), 0);
				}
            }
            else if (N["errorcode"].AsInt == 141)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_NOTIF_02"), 0);
            }
            else if (N["errorcode"].AsInt == 151)
            {
                MenuControl._current.ShowError(WordingControl.GetLocalizedString("UI_MAIL_10"),9102);
            }
            else if (N["errorcode"].AsInt == 161)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_NOTIF_01"), 0);
            }
            else
            {
                Debug.Log(result);
                MenuControl._current.ShowError(null, "Unknown error!", 0);
            }
        }
    }

    /// <summary>
    /// Posts paidrefresh = 1 and closes the confirmation popup right after the request is sent,
    /// without waiting for the reply.
    /// </summary>
    public void RefreshShop()
    {
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(RefreshShop));
        MenuControl._current.ShowLoading();

        WWWForm form = new WWWForm();
        form.AddField("userid", PlayerData.GetCurrent().userid);
        form.AddField("paidrefresh", 1);
        form.AddField("devicetype", PlayerData.GetDevice());
        form.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/setheroshop.php", form, new ServerConnection.PostCompleteDelegate(RefreshShopSuccess), new ServerConnection.PostErrorDelegate(MenuControl._current.ShowError));
        pnlRefreshConfirm.GetComponent<PopupControl>().Close();
    }

    void RefreshShopSuccess(string result)
    {
        // Records the analytics event before the response is parsed, so it is logged for failed
        // replies as well.
        AnalyticsHelper.RefreshHeroShop();

        Debug.Log(result);
        SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(result);
        int serverStatus = PlayerData.GetCurrent().ServerStatus(N["appver"].ToString());
        // On success it reloads player data and fetches the shop again, which replaces refreshTime
        // and refreshCount.
        if (N["result"].AsInt == 1 && serverStatus == 1)
        {
            MenuControl._current.RefreshPlayerData();
            GetShopList();
        }
        else
        {
            if (serverStatus != 1)
            {
                if (serverStatus == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, serverStatus);
                }
                else
                {
                    MenuControl._current.ShowError(null, string.Empty, serverStatus);
                }
                return;
            }

            // Only error codes 911 and 111 produce a message here; any other error code ends
            // without feedback.
            if (N["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, string.Empty, N["errorcode"].AsInt);
            }
            else if (N["errorcode"].AsInt == 111)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"), 9103);
            }
        }
    }

    public void SetItemDetailListener(Button btnMagni, string code)
    {
        // Clearing the listeners first keeps repeated calls from stacking several detail handlers
        // on the same button.
        btnMagni.onClick.RemoveAllListeners();
        btnMagni.onClick.AddListener(() => {
            MenuControl._current.ShowItemDetail(code);
        });
    }

    /// <summary>
    /// Child 0 of the content object is the template card, and offer a is drawn into child a + 1. A
    /// clone is added only when childCount &lt; a + 2, so existing cards are reused across
    /// refreshes. The content width is (template width + 50) × count; for example, 4 cards of width
    /// 300 give 1400.
    /// </summary>
    void RefreshList()
    {
        GameObject shopItem = pnlCharacterList.transform.GetChild(0).GetChild(0).gameObject;
        for (int a = 0; a < shopList.Count; a++)
        {
            // The clone is appended last, so it becomes child a + 1 only because earlier indices
            // were already filled in order.
            if (pnlCharacterList.transform.GetChild(0).childCount < a + 2)
            {
                //Clone SHOP ITEM
                GameObject clonedBtn = Instantiate(shopItem);
                clonedBtn.SetActive(true);
                clonedBtn.transform.SetParent(pnlCharacterList.transform.GetChild(0));
                clonedBtn.transform.localScale = Vector3.one;
                clonedBtn.transform.localEulerAngles = Vector3.zero;
            }
            RefreshShopItem(pnlCharacterList.transform.GetChild(0).GetChild(a + 1).gameObject, a);
        }
        pnlCharacterList.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((shopItem.GetComponent<RectTransform>().rect.width + 50) * shopList.Count, shopItem.GetComponent<RectTransform>().rect.height);
       
        txtProgressRefresh.text = ""+refreshCount;
        // Fill is refreshCount / 30; for example, a count of 15 gives 0.5.
        garansiBar.fillAmount = refreshCount*1.0f / 30.0f;
    }

    /// <summary>
    /// Fills one card from shopList[idx]. The tutorial case, at tutorial sequence 1, step 2 and
    /// index 0, instead writes into every tutorialCards entry and returns before positioning the
    /// card or dismissing the loading view.
    /// </summary>
    void RefreshShopItem(GameObject obj, int idx)
    {
        if (MenuControl._current.currTutorialSeq == 1 && PlayerData._current.currTutorialIdx == 2 && idx == 0)
        {
            foreach (GameObject item in tutorialCards)
            {
                item.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[0];
                item.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = "Kwoky";
                SetBuyHeroTutorial(item.transform.GetChild(1).GetComponent<Button>(), idx);
                if (shopList[idx].isBought)
                {
                    item.transform.GetComponent<Animator>().SetBool("isSold", true);

                }
                SetBuyHeroTutorial(item.transform.GetChild(0).GetChild(1).GetComponent<Button>(), idx);

                if (idx == 0 || idx == 2)
                {
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(true);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[idx].friendPrice);
                }
                else
                {
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(true);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);
                    item.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[idx].kokoPrice);
                }
            }
            return;
        }

        // Positions by index with the same 50-unit gap that RefreshList uses for the content
        // width; for example, idx 2 with width 300 sits at x = 700.
        obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(idx * (obj.GetComponent<RectTransform>().rect.width + 50), 0, 0);
        CharacterData charData = MenuControl._current.charTemplate.GetCharByCode(shopList[idx].code);
        obj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)charData.rarity];
        // Falls back to the "00" icon when the hero's icon key is not in charIcon.
        if (MenuControl._current.charIcon.ContainsKey(charData.icon))
        {
            obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.charIcon[charData.icon];
        }
        else
        {
            obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
        }
        obj.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = charData.nama;
        AddHeroDetailListener(obj.transform.GetChild(0).GetChild(2).GetComponent<Button>(), shopList[idx].code);
        SetBuyHero(obj.transform.GetChild(1).GetComponent<Button>(), idx);
        // The Animator's isSold flag is set both ways, because reused cards can carry the state
        // from an earlier list. Sold cards lose their purchase listener on the inner button, but
        // the outer button at child 1 was already wired by SetBuyHero.
        if (shopList[idx].isBought)
        {
            obj.transform.GetComponent<Animator>().SetBool("isSold", true);
            obj.transform.GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        }
        else
        {
            obj.transform.GetComponent<Animator>().SetBool("isSold", false);
            SetBuyHero(obj.transform.GetChild(0).GetChild(1).GetComponent<Button>(), idx);
        }

        // Cards at index 0 and 2 show the friend price with the third currency icon; the rest show
        // the koko price with the second icon. The price is formatted with thousands separators;
        // for example, 1500 becomes "1,500".
        if (idx == 0 || idx == 2)
        {
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(true);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[idx].friendPrice);
        }
        else
        {
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(true);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);
            obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[idx].kokoPrice);
        }
        // Runs once for every non-tutorial card, so the loading view is dismissed as soon as the
        // first card is drawn.
        MenuControl._current.DismissLoading();
    }

    /// <summary>
    /// The idx parameter is captured by each lambda, so every button keeps its own card index;
    /// clearing the listeners first keeps refreshes from adding duplicate purchase handlers.
    /// </summary>
    void SetBuyHero(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate {
            BuyHero(idx);
        });
    }
    void SetBuyHeroTutorial(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate {
            BuyHeroTutorial(idx);
        });
    }

    /// <summary>
    /// Opens the codex detail for the hero code that was captured when the card was drawn.
    /// </summary>
    void AddHeroDetailListener(Button btn, string code)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate () {
            MenuControl._current.OpenCodexHeroDetail(code);
        });
    }
}
