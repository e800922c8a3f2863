/*
 * Runs the in-game shop screen. On enable it fetches the random item shop from the server, chains
 * a second request for the premium shop, sorts the premium entries into koko, gundu and energy
 * lists by code substring, and RefreshList then rebuilds the panel of the current tab from those
 * lists. Each purchase posts userid, devicetype and secret to a server endpoint; its success
 * handler shows a popup, refreshes player data and requests the shop list again. Real-money
 * products are registered with Unity IAP from the same premium shop response, and ProcessPurchase
 * sends each receipt to the server for checking. Update counts down the refresh timer and three ad
 * cooldowns and routes Escape to whichever popup is open. Shared fields such as currTab, currency,
 * code and the selected indexes are written by a Buy* entry method and read by its Send* method,
 * so the Buy* method must run first.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

/// <summary>
/// Implements IStoreListener, so Unity Purchasing calls OnInitialized, OnInitializeFailed,
/// ProcessPurchase and OnPurchaseFailed on the instance that InitializingPurchasing passes to
/// UnityPurchasing.Initialize.
/// </summary>
public class ShopControl : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// One-shot hook for the back button. CloseShopFromBackBtn invokes it after hiding the shop and
    /// then sets it back to null, so a caller has to register it again each time it opens the shop.
    /// </summary>
    public delegate void ShopCloseCallback();
    /// <summary>
    /// Static, so the hook survives this component being disabled and enabled again; whoever opens
    /// the shop sets it.
    /// </summary>
    public static ShopCloseCallback shopCloseCallback;
    
    /// <summary>
    /// The current instance
    /// </summary>
    public static ShopControl _current;
    [SerializeField]
    string gameID = "YOUR_GAME_ID";

    /// <summary>
    /// Static store handles, filled in OnInitialized. IsInitialized requires both of them, and the
    /// price helpers check m_StoreController before any lookup.
    /// </summary>
    static IStoreController m_StoreController;
    static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// When true and no close callback is set, the back button only hides this object and then
    /// clears the flag, instead of returning to the cockpit.
    /// </summary>
    public bool closeOnlyGameObject;

    //tab 0 = hero
    //tab 1 = koko spin
    //tab 2 = koko pack
    //tab 3 = gundu pack
    //tab 4 = stamina
    //tab 5 = item random
    //tab 6 = limited package
    //tab 7 = increase slot
    public static int currTab;
    /// <summary>
    /// Indexed by tab number, the same value that is stored in currTab. RefreshList reads indexes
    /// 1, 2 and 8 directly, so the array needs at least nine entries.
    /// </summary>
    public Button[] tabs;

    //panel in shop control
    public GameObject pnlListingHeroes;
    /// <summary>
    /// Each branch of RefreshList activates exactly one of these listing panels and deactivates the
    /// rest, so a panel added here must also be switched off in every other branch.
    /// </summary>
    public GameObject pnlListingRandom;
    public GameObject pnlListingPremium;
    public GameObject pnlListingSlot;
    public GameObject pnlListingPackages;
    public GameObject pnlListingGacha;
    public GameObject pnlTabResource;
    public GameObject banner;
    /// <summary>
    /// Serialized sub-tab buttons. ChangeSubTab below iterates the tabs array.
    /// </summary>
    public Button[] subTabs;

    /// <summary>
    /// Background tint for random-shop cards, indexed by (int)item.rarity. It needs one entry per
    /// rarity value.
    /// </summary>
    public Color[] bgItemRarity;
    public GameObject pnlFooter;
    public GameObject pnlFooterHeroes;
    /// <summary>
    /// Countdown to the next shop refresh. Update rewrites it every frame, together with the copy
    /// shown in the tutorial.
    /// </summary>
    public Text txtRefresh;
    /// <summary>
    /// Holds the paid refresh cost computed in GetShopSuccess.
    /// </summary>
    public Text txtRefreshCost;
    public Text txtRefreshTutor;
    public Text txtRCostTutor;

    /// <summary>
    /// Overlay that shows the ad cooldown. Update shows it while the cooldown for the current tab
    /// is positive.
    /// </summary>
    public GameObject pnlCooldownAds;
    public Text txtCooldownAds;

    //refresh
    public GameObject pnlRefreshConfirm;

    [Header("Slot")]
    public Text txtCurrHero;
    public Text txtAfterHero;
    public Text txtCurrInven;
    public Text txtAfterInven;
    public Sprite sprHeroSlot;
    public Sprite sprItemSlot;
    /// <summary>
    /// Seconds left before the next koko ad reward. It is loaded from lastkokowatch and reduced by
    /// the frame time in Update, so it keeps falling below zero after it expires.
    /// </summary>
    public float lastKoko;
    /// <summary>
    /// Seconds left before the next gundu ad reward, loaded from lastgunduwatch and counted down in
    /// Update.
    /// </summary>
    public float lastGundu;
    /// <summary>
    /// Seconds left before the next stamina ad reward, loaded from laststaminawatch and counted
    /// down in Update.
    /// </summary>
    public float lastStamina;
    /// <summary>
    /// Seconds until the random shop refreshes for free, loaded from lastshoprefreshsec. Update
    /// counts it down and formats it.
    /// </summary>
    public float refreshTime;
    /// <summary>
    /// Number of paid refreshes so far. It sets the cost shown in txtRefreshCost as (refreshCount +
    /// 1) * 25.
    /// </summary>
    int refreshCount;

    public bool isFromPlanetChoose = false;

    /// <summary>
    /// shop data
    /// </summary>
    public List<ShopItem> shopList;
    /// <summary>
    /// Premium lists, rebuilt as new empty lists in each GetPremiumShopSuccess before they are
    /// filled again.
    /// </summary>
    public List<ShopItem> kokoShopList;
    public List<ShopItem> gunduShopList;
    public List<ShopItem> energyShopList;
    /// <summary>
    /// Static list of entries that have no Google Play id and whose code contains "pack", filled
    /// while IAP initializes. GetPrice with isRealMoney false and SearchKokoPack read it.
    /// </summary>
    public static List<ShopItem> kokoPackageList;

    
    /// <summary>
    /// Rarity badge sprites, indexed by (int)item.rarity in the random shop.
    /// </summary>
    public Sprite[] spriteRarity;
    /// <summary>
    /// Last card that the RefreshList loops touched. After each loop, its rect size is used to set
    /// the width of the scroll content.
    /// </summary>
    GameObject obj;

    /// <summary>
    /// Awake sets _current before InitializePurchasing, because the store callbacks go to the
    /// instance that GetCurrent returns.
    /// </summary>
    private void Awake()
    {
        _current = this;
        InitializePurchasing();
    }

    void Start()
    {
        // _current is assigned again here, and the two listing panels start hidden until
        // RefreshList shows one of them.
        _current = this;
        pnlListingPremium.SetActive(false);
        pnlListingRandom.SetActive(false);
    }

    /// <summary>
    /// Decides what the back button closes, in this order: a registered callback first, then the
    /// closeOnlyGameObject case, otherwise it returns to the cockpit after 0.4 s.
    /// </summary>
    public void CloseShopFromBackBtn()
    {
        if(shopCloseCallback != null)
        {
            // The shop is hidden before the callback runs, and the callback is cleared afterwards,
            // so it fires once per registration.
            gameObject.SetActive(false);
            shopCloseCallback();
            shopCloseCallback = null;
        }
        else if (closeOnlyGameObject)
        {
            gameObject.SetActive(false);
            closeOnlyGameObject = false;
        }
        else
            MenuControl._current.OpenCockpitRefreshDelay(0.4f);
    }

    /// <summary>
    /// Returns the instance stored in _current. InitializingPurchasing uses it as the store
    /// listener.
    /// </summary>
    public static ShopControl GetCurrent()
    {
        if (_current == null)
        {
            _current = new ShopControl();
        }
        return _current;
    }

    // Update is called once per frame
    void Update()
    {

        // The refresh timer is reduced on every frame, even while the shop is closed to input, and
        // it can go negative.
        refreshTime -= Time.deltaTime;

        // Each Escape press closes only the topmost known popup, in a fixed priority order, and
        // falls back to closing the shop itself.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // While the tutorial index is 2, Escape is ignored entirely.
            if (PlayerData._current.currTutorialIdx == 2)
            {
                return;
            }

            if (MenuControl._current.pnlHelp.activeSelf)
            {
                MenuControl._current.CloseHelpMenu();
            }
            else if (MenuControl._current.pnlPeek.activeSelf)
            {
                MenuControl._current.ClosePeek();
            }
            else if (MenuControl._current.CheckActivePackWindow())
            {
                // Handles the first active pack window only. If an error popup is showing over it,
                // that press dismisses the error and leaves the pack window open.
                for (int i = 0; i < MenuControl._current.pnlPack.Length; i++)
                {
                    if (MenuControl._current.pnlPack[i].activeSelf)
                    {
                        if (MenuControl._current.pnlError.activeSelf)
                        {
                            MenuControl._current.DismissError();
                        }
                        else
                        {
                            MenuControl._current.pnlPack[i].SetActive(false);
                        }
                        break;
                    }
                }
            }
            else if (MenuControl._current.pnlError.activeSelf)
            {
                MenuControl._current.DismissError();
            }
            else if (MenuControl._current.pnlGotItem.activeSelf)
            {
                MenuControl._current.pnlGotItem.SetActive(false);
            }
            else if (MenuControl._current.pnlItemDetail.activeSelf)
            {
                MenuControl._current.pnlItemDetail.SetActive(false);
            }
            else if (pnlRefreshConfirm.activeSelf)
            {
                pnlRefreshConfirm.GetComponent<PopupControl>().Close();
            }
            else
            {
                CloseShopFromBackBtn();
            }
        }

        // All three ad cooldowns tick every frame, whichever tab is showing.
        lastKoko -= Time.deltaTime;
        lastGundu -= Time.deltaTime;
        lastStamina -= Time.deltaTime;

        StringBuilder strName;

        // Under an hour the text reads minutes and seconds, otherwise hours and minutes. For
        // example, 125.9 floors to 125 and reads "2M :5S", while 3725.4 floors to 3725 and reads
        // "1H :2M".
        if (refreshTime < 3600)
        {
            strName = new StringBuilder();
            strName.Append((Mathf.FloorToInt(refreshTime) % 3600) / 60);
            strName.Append("M :");
            strName.Append(Mathf.FloorToInt(refreshTime) % 60);
            strName.Append("S");
            txtRefresh.text = strName.ToString();
            txtRefreshTutor.text = strName.ToString();
        }
        else
        {
            strName = new StringBuilder();
            strName.Append(Mathf.FloorToInt(refreshTime) / 3600);
            strName.Append("H :");
            strName.Append((Mathf.FloorToInt(refreshTime) % 3600) / 60);
            strName.Append("M");
            txtRefresh.text = strName.ToString();
            txtRefreshTutor.text = strName.ToString();
        }

        // Tabs 1 and 2 share the koko ad cooldown, tab 3 uses the gundu one and tab 4 the stamina
        // one. Other tabs leave the ad card alone.
        if (currTab == 1 || currTab == 2)
        {
            // Child 0 of the premium content is the ad card. Its button is enabled and its icon
            // shown at full colour once the cooldown reaches zero; otherwise both are greyed to
            // 0.3 and the cooldown text appears.
            if (lastKoko <= 0)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = true;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
                pnlCooldownAds.SetActive(false);
            }
            else
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                pnlCooldownAds.SetActive(true);

                // Same split at one hour as the refresh timer. For example, a lastKoko of 5400
                // reads "1H : 30M".
                if (lastKoko < 3600)
                {
                    strName = new StringBuilder();
                    strName.Append((Mathf.FloorToInt(lastKoko) % 3600) / 60);
                    strName.Append("M :");
                    strName.Append(Mathf.FloorToInt(lastKoko) % 60);
                    strName.Append("S");
                    txtCooldownAds.text = strName.ToString();
                }
                else
                {
                    strName = new StringBuilder();
                    strName.Append(Mathf.FloorToInt(lastKoko) / 3600);
                    strName.Append("H : ");
                    strName.Append((Mathf.FloorToInt(lastKoko) % 3600) / 60);
                    strName.Append("M");
                    txtCooldownAds.text = strName.ToString();
                }
            }
        }
        else if (currTab == 3)
        {
            // Same handling as the koko branch, but it reads lastGundu.
            if (lastGundu <= 0)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = true;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
                pnlCooldownAds.SetActive(false);
            }
            else
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                pnlCooldownAds.SetActive(true);

                // Formats lastGundu; under an hour the result reads like "12M :5S".
                if (lastGundu < 3600)
                {
                    strName = new StringBuilder();
                    strName.Append((Mathf.FloorToInt(lastGundu) % 3600) / 60);
                    strName.Append("M :");
                    strName.Append(Mathf.FloorToInt(lastGundu) % 60);
                    strName.Append("S");
                    txtCooldownAds.text = strName.ToString();
                }
                else
                {
                    strName = new StringBuilder();
                    strName.Append(Mathf.FloorToInt(lastGundu) / 3600);
                    strName.Append("H : ");
                    strName.Append((Mathf.FloorToInt(lastGundu) % 3600) / 60);
                    strName.Append("M");
                    txtCooldownAds.text = strName.ToString();
                }
            }
        }
        else if (currTab == 4)
        {
            // Same handling as the koko branch, but it reads lastStamina.
            if (lastStamina <= 0)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = true;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1);
                pnlCooldownAds.SetActive(false);
            }
            else
            {
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Button>().interactable = false;
                pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                pnlCooldownAds.SetActive(true);

                // Formats lastStamina with the same split at one hour.
                if (lastStamina < 3600)
                {
                    strName = new StringBuilder();
                    strName.Append((Mathf.FloorToInt(lastStamina) % 3600) / 60);
                    strName.Append("M :");
                    strName.Append(Mathf.FloorToInt(lastStamina) % 60);
                    strName.Append("S");
                    txtCooldownAds.text = strName.ToString();
                }
                else
                {
                    strName = new StringBuilder();
                    strName.Append(Mathf.FloorToInt(lastStamina) / 3600);
                    strName.Append("H : ");
                    strName.Append((Mathf.FloorToInt(lastStamina) % 3600) / 60);
                    strName.Append("M");
                    txtCooldownAds.text = strName.ToString();
                }
            }
        }
    }

    /// <summary>
    /// currTab is static, so the shop reopens on the last tab. The tab is drawn here without a list
    /// rebuild because the lists are only ready once the shop request chain, started just before,
    /// calls RefreshList.
    /// </summary>
    private void OnEnable()
    {
        pnlListingPremium.SetActive(false);
        pnlListingRandom.SetActive(false);

        GetShopList();

        ChangeTab(currTab, false);
    }

    /// <summary>
    /// Hides both listing panels so they do not flash stale content the next time the shop opens.
    /// </summary>
    private void OnDisable()
    {
        pnlListingPremium.SetActive(false);
        pnlListingRandom.SetActive(false);
    }

    /// <summary>
    /// Entry point for the tab buttons. It always rebuilds the listing for the chosen tab.
    /// </summary>
    public void ChangeTab(int tab)
    {
        ChangeTab(tab, true);
    }

    /// <summary>
    /// The chosen tab becomes non-interactable and shows its child 0, the selected look; every
    /// other tab shows child 1. The footer is shown only for tab 5, the random shop.
    /// </summary>
    private void ChangeTab(int tab, bool refresh)
    {
        currTab = tab;

        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].interactable = (i != tab);
            if (i == tab)
            {
                tabs[i].transform.GetChild(0).gameObject.SetActive(true);
                tabs[i].transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                tabs[i].transform.GetChild(0).gameObject.SetActive(false);
                tabs[i].transform.GetChild(1).gameObject.SetActive(true);
            }
        }

        pnlFooter.SetActive(tab == 5);

        if (refresh)
        {
            RefreshList();
        }
    }

    /// <summary>
    /// Public entry point; it rebuilds the listing after switching.
    /// </summary>
    public void ChangeSubTab(int tab)
    {
        ChangeSubTab(tab, true);
    }

    /// <summary>
    /// Works like ChangeTab, but marks the choice by tinting each button image (0, 0.82, 1) for the
    /// chosen one and white for the rest, and by tweening its child 1 text colour over 0.25 s. Here
    /// the footer follows tab 4.
    /// </summary>
    private void ChangeSubTab(int tab, bool refresh)
    {
        currTab = tab;

        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].interactable = (i != tab);
            
            if (i == tab)
            {
                tabs[i].GetComponent<Image>().color = new Color(0, 0.8235294f, 1);
                LeanTween.colorText(tabs[i].transform.GetChild(1).GetComponent<RectTransform>(), Color.white, 0.25f);
            }
            else
            {
                tabs[i].GetComponent<Image>().color = new Color(1, 1, 1);
                LeanTween.textColor(tabs[i].transform.GetChild(1).GetComponent<RectTransform>(), new Color(0.19607843f, 0.19607843f, 0.19607843f), 0.25f);
            }
        }

        pnlFooter.SetActive(tab == 4);

        if (refresh)
        {
            RefreshList();
        }
    }

    /// <summary>
    /// The first request of the load chain: getshop, then getpremiumshop, then RefreshList.
    /// Registering itself as the error callback lets the error popup retry the same request.
    /// </summary>
    public void GetShopList()
    {
        MenuControl._current.SetErrorCallback(GetShopList);

        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/getshop.php", postform, GetShopSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// Accepts the response only when result is 1 and ServerStatus, computed from appver, is 1.
    /// Status 131 shows the player's customMessage, any other status is passed to ShowError as a
    /// code, and error 911 is passed through as well.
    /// </summary>
    void GetShopSuccess(string result)
    {
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            // A fresh list replaces the old one. Each row gets a quantity of 1 and a discount of
            // 0, and isBought is true when the server's bought count is above 0.
            shopList = new List<ShopItem>();

            JSONNode shopNode = _node["data"].AsArray;

            foreach (JSONNode node in shopNode.Childs)
            {
                shopList.Add(new ShopControl.ShopItem(node["slot"].AsInt, node["itemid"].Value, 1, node["bought"].AsInt > 0, node["gunduprice"].AsInt, node["kokoprice"].AsInt, node["pvpptprice"].AsInt, node["friendptprice"].AsInt, 0));
            }

            // The server sends the remaining seconds, which Update then counts down locally.
            refreshTime = _node["lastshoprefreshsec"].AsFloat;
            refreshCount = _node["shoprefreshcount"].AsInt;

            Debug.Log(refreshTime + " oioi ");  

            // Sending and then cancelling id 9 leaves no reminder with that id pending. Half a
            // second later the reminder is scheduled again to fire after refreshTime, truncated to
            // whole seconds.
            LocalNotification.SendNotification(9, 20, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_09"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            LocalNotification.CancelNotification(9);
            LeanTween.delayedCall(0.5f, () =>
            {
                LocalNotification.SendNotification(9, (long)refreshTime, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_09"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            });
            Debug.Log(refreshTime);

            // The cost grows by 25 with each paid refresh. For example, a refreshCount of 2 gives
            // "75".
            txtRefreshCost.text = "" + (refreshCount + 1) * 25;

            // Chained only on success, so after a failed shop load RefreshList is never reached
            // and the loading overlay stays up until the error popup handles it.
            GetPremiumShopList();
        }
        else if (status != 1)
        {
            if (status == 131)
            {
                MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
            }
            else
            {
                MenuControl._current.ShowError(null, "", status);
            }
        }
        else
        {
            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else
            {
                MenuControl._current.ShowError(null, "Error get shop", 0);
            }
        }
    }

    /// <summary>
    /// Shows the loading overlay, which RefreshList dismisses 0.1 s after it finishes drawing. The
    /// request sends platform 0.
    /// </summary>
    public void GetPremiumShopList()
    {
        MenuControl._current.SetErrorCallback(GetPremiumShopList);
        MenuControl._current.ShowLoading();

        WWWForm postform = new WWWForm();
        postform.AddField("platform", 0);
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/getpremiumshop.php", postform, GetPremiumShopSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// On result 1, this rebuilds the three premium lists, stores the ad cooldowns, reschedules
    /// reminders and redraws the current tab. Otherwise it shows an error and draws nothing.
    /// </summary>
    void GetPremiumShopSuccess(string result)
    {
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        if (_node["result"].AsInt == 1)
        {
            kokoShopList = new List<ShopItem>();
            gunduShopList = new List<ShopItem>();
            energyShopList = new List<ShopItem>();

            JSONNode shopNode = _node["data"].AsArray;

            int i = 0;
            foreach (JSONNode node in shopNode.Childs)
            {
                // Entries are sorted by substring of their code. A code containing several
                // keywords lands in each matching list, and a code containing none is not listed.
                if (node["code"].Value.Contains("koko"))
                {
                    // The Google Play id travels along as googlecode. Koko entries are later
                    // bought with real money through BuyConsumable(itemId).
                    kokoShopList.Add(new ShopItem(0, node["code"].Value, node["amount"].AsInt, false, node["gunduprice"].AsInt, node["kokoprice"].AsInt, node["pvpptprice"].AsInt, node["friendptprice"].AsInt, node["discount"].AsInt, node["realmoneyandroid"].Value));
                }

                if (node["code"].Value.Contains("gundu"))
                {
                    gunduShopList.Add(new ShopItem(0, node["code"].Value, node["amount"].AsInt, false, node["gunduprice"].AsInt, node["kokoprice"].AsInt, node["pvpptprice"].AsInt, node["friendptprice"].AsInt, node["discount"].AsInt, node["realmoneyandroid"].Value));
                }

                if (node["code"].Value.Contains("energy"))
                {
                    energyShopList.Add(new ShopItem(0, node["code"].Value, node["amount"].AsInt, false, node["gunduprice"].AsInt, node["kokoprice"].AsInt, node["pvpptprice"].AsInt, node["friendptprice"].AsInt, node["discount"].AsInt, node["realmoneyandroid"].Value));
                }

                i++;
            }

            // Seconds remaining on each ad cooldown. Update and ShowAd compare these against zero.
            lastKoko = _node["lastkokowatch"].AsFloat;
            lastGundu = _node["lastgunduwatch"].AsFloat;
            lastStamina = _node["laststaminawatch"].AsFloat;

            // Same clear-then-reschedule pattern as reminder 9, using id 4 for the koko ad. A new
            // reminder is scheduled only while the cooldown is still positive.
            LocalNotification.SendNotification(4, 20, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_04"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            LocalNotification.CancelNotification(4);
            if (lastKoko > 0)
            {
                LeanTween.delayedCall(0.5f, () =>
                {
                    LocalNotification.SendNotification(4, (long)lastKoko, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_04"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
                });
            }

            // Same pattern for the gundu ad cooldown, using id 5.
            LocalNotification.SendNotification(5, 20, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_05"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            LocalNotification.CancelNotification(5);
            if (lastGundu > 0)
            {
                LeanTween.delayedCall(0.5f, () =>
                {
                    LocalNotification.SendNotification(5, (long)lastGundu, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_05"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
                });
            }

            // Same pattern for the stamina ad cooldown, using id 6.
            LocalNotification.SendNotification(6, 20, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_06"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
            LocalNotification.CancelNotification(6);
            if (lastStamina > 0)
            {
                LeanTween.delayedCall(0.5f, () =>
                {
                    LocalNotification.SendNotification(6, (long)lastStamina, "Boboiboy Galactic Heroes", WordingControl.GetLocalizedString("PUSHNOTIF_06"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
                });
            }

            // Both lists are loaded at this point, so the current tab can be drawn.
            RefreshList();
        }
        else
        {
            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else
            {
                MenuControl._current.ShowError(null, "Error get shop", 0);
            }
        }
    }

    /// <summary>
    /// Rebuilds the panel for currTab from the loaded lists. Tab 0 delegates to HeroShopControl,
    /// tabs 1 to 4 fill the premium carousel, tab 5 fills the random shop, and tabs 6 to 8 only
    /// switch panels. Each branch ends by dismissing the loading overlay.
    /// </summary>
    public void RefreshList()
    {
        int level = 1;
        float percentLevel = 1;
        // Fills level and percentLevel by reference from the player's total experience. Only the
        // level is used, to unlock tab 8 at level 15.
        ExpTable.GetPlayerLevel((int)PlayerData.GetCurrent().playerExp, ref level, ref percentLevel);
        if (level >= 15)
        {
            Debug.Log("tab enable");
            tabs[8].gameObject.SetActive(true);
        }
        else
        {
            Debug.Log("tab disabk");
            tabs[8].gameObject.SetActive(false);
        }

        // The resource tabs 1 to 4 share the look of tab 1, which is forced to its selected state
        // with the banner hidden. On tab 1, tab 2 is also shown as selected.
        if (currTab == 1 || currTab == 2 || currTab == 3 || currTab == 4)
        {
            if (currTab == 1)
            {
                tabs[2].gameObject.GetComponent<Button>().interactable = false;
                tabs[2].transform.GetChild(0).gameObject.SetActive(true);
                tabs[2].transform.GetChild(1).gameObject.SetActive(false);
            }

            banner.SetActive(false);

            tabs[1].gameObject.GetComponent<Button>().interactable = false;
            tabs[1].transform.GetChild(0).gameObject.SetActive(true);
            tabs[1].transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            banner.SetActive(true);

            tabs[1].gameObject.GetComponent<Button>().interactable = true;
            tabs[1].transform.GetChild(0).gameObject.SetActive(false);
            tabs[1].transform.GetChild(1).gameObject.SetActive(true);
        }

        // Tab 0 is a separate if rather than part of the else-if chain. No later branch matches 0,
        // and the hero shop's own panel manages its listing.
        if (currTab == 0)
        {
            HeroShopControl._current.GetShopList();

            pnlListingHeroes.SetActive(true);
            pnlFooterHeroes.SetActive(true);
            pnlFooter.SetActive(false);

            pnlListingPremium.SetActive(false);
            pnlListingRandom.SetActive(false);
            pnlListingSlot.SetActive(false);
            pnlTabResource.SetActive(false);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);
        }
        // Koko tab. Child 0 of the content is the ad card and doubles as the template for every
        // product card, which sits at child i + 1.
        if (currTab == 1 || currTab == 2)
        {
            // Hides every child first, so cards left over from a longer list stay hidden when the
            // new list is shorter.
            for (int i = 0; i < pnlListingPremium.transform.GetChild(0).childCount; i++)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            GameObject sample = pnlListingPremium.transform.GetChild(0).GetChild(0).gameObject;
            for (int i = 0; i < kokoShopList.Count; i++)
            {
                // A card is cloned only when there are too few children, so existing ones are
                // reused. For example, i = 0 needs at least 2 children.
                if (pnlListingPremium.transform.GetChild(0).childCount < (i + 2))
                {
                    obj = Instantiate(sample) as GameObject;
                    obj.transform.SetParent(pnlListingPremium.transform.GetChild(0));
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.transform.GetChild(0).GetComponent<Button>().interactable = true;
                    // Position (i + 1) * (width + 50) keeps slot 0 free for the ad card. With a
                    // width of 200, card i = 2 sits at x = 750.
                    obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((((i + 1) * ((obj.GetComponent<RectTransform>().rect.width) + 50))), 0, 0);
                }

                obj = pnlListingPremium.transform.GetChild(0).GetChild(i + 1).gameObject;
                obj.SetActive(true);

                // Of the three icons beside the quantity, this tab shows index 1. The gundu branch
                // shows index 0 and the energy branch index 2.
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(true);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(1).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x" + kokoShopList[i].qty;
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
                obj.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
                // The icon is looked up directly by item code in itemIcons.
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[kokoShopList[i].itemId];
                obj.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_03");


                Debug.Log(kokoShopList[i].itemId);

                // Discounted items show the sale price together with a computed original price,
                // plus a discount badge under child 3 of the card.
                if (kokoShopList[i].discount > 0)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(2).gameObject.SetActive(true);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).gameObject.SetActive(true);

                    obj.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);

                    // GetPrice returns the store's localized string, or "Unavailable" when the
                    // store is not ready or does not know the id.
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).GetComponent<Text>().text = GetPrice(kokoShopList[i].itemId);

                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).GetChild(0).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).GetChild(1).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).GetChild(2).gameObject.SetActive(false);

                    obj.transform.GetChild(0).GetChild(3).GetChild(1).GetComponent<Text>().text = "" + kokoShopList[i].discount;
                    // The original price is rebuilt as price * 100 / (100 - discount), unrounded
                    // and prefixed with the ISO currency code. For example, a discount of 20 on
                    // 4.99 gives 1.25 * 4.99 = 6.2375.
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(2).GetComponent<Text>().text = GetPriceCurrency(kokoShopList[i].itemId) + (100f / (100 - kokoShopList[i].discount)) * GetPriceNumber(kokoShopList[i].itemId);

                }
                else
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).gameObject.SetActive(true);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(2).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).gameObject.SetActive(false);

                    obj.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);

                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = GetPrice(kokoShopList[i].itemId);

                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(0).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(1).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(2).gameObject.SetActive(false);
                }


                obj.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_07");

                // Child 5 is shown only while the player's kokoBought count is zero.
                if (PlayerData.GetCurrent().kokoBought > 0)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(5).gameObject.SetActive(false);
                }
                else
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(5).gameObject.SetActive(true);
                }

                // Child 2 is the buy button. It is wired to BuyConsumable with this item's code.
                obj.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);

                SetBuyCocoa(obj.transform.GetChild(0).GetChild(2).GetComponent<Button>(), kokoShopList[i].itemId);
            }

            pnlFooter.SetActive(false);

            // The content width fits the ad card plus every product card. For example, 3 items
            // with a card width of 200 give 250 * 4 = 1000.
            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(((obj.GetComponent<RectTransform>().rect.width) + 50) * (kokoShopList.Count + 1), obj.GetComponent<RectTransform>().rect.height);

            // Sets up the ad card for koko: its icon, a fixed " x5" label and the koko marker
            // icon.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons["premiumkoko0"];
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x5";
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(true);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);

            // Switching the card off and on again runs its disable and enable handling, after
            // Deactivate(true) on its ShopItemControl.
            sample.GetComponent<ShopItemControl>().Deactivate(true);
            sample.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_03");
            sample.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
            sample.SetActive(false);
            sample.SetActive(true);

            // Clearing the listeners before adding one keeps repeated refreshes from stacking
            // several ShowAd calls on the ad button.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                ShowAd();
            });

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(true);
            pnlListingSlot.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(true);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);

            // Scrolls the carousel back to its start.
            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            // Invoked by name with a 0.1 s delay on MenuControl, which closes the overlay that
            // GetPremiumShopList opened.
            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 3)
        {
            // Gundu tab. It uses the same carousel layout as the koko tab, with gunduShopList and
            // koko prices.
            for (int i = 0; i < pnlListingPremium.transform.GetChild(0).childCount; i++)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            GameObject sample = pnlListingPremium.transform.GetChild(0).GetChild(0).gameObject;
            for (int i = 0; i < gunduShopList.Count; i++)
            {
                // A card is cloned only when the existing children run out, then placed after the
                // ad card in slot 0.
                if (pnlListingPremium.transform.GetChild(0).childCount < (i + 2))
                {
                    obj = Instantiate(sample) as GameObject;
                    obj.transform.GetChild(0).GetComponent<Button>().interactable = true;
                    obj.transform.SetParent(pnlListingPremium.transform.GetChild(0));
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((((i + 1) * ((obj.GetComponent<RectTransform>().rect.width) + 50))), 0, 0);
                }

                obj = pnlListingPremium.transform.GetChild(0).GetChild(i + 1).gameObject;
                obj.SetActive(true);

                // The quantity shows the icon at index 0, and the price line shows the koko icon
                // at index 1.
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(true);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).gameObject.SetActive(true);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(1).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(0).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(1).gameObject.SetActive(true);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(2).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x" + gunduShopList[i].qty;
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
                obj.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[gunduShopList[i].itemId];
                // Gundu is priced in koko, so the text shows kokoPrice.
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = gunduShopList[i].kokoPrice.ToString();
                obj.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_04");

                // Hides the elements used only by koko items: child 5, the sale and original price
                // texts, and the discount badge.
                obj.transform.GetChild(0).GetChild(0).GetChild(5).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(2).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);

                // Passes the list position. BuyGundu reads gunduShopList at that index when the
                // button is clicked.
                SetBuyGunduItem(obj.transform.GetChild(0).GetChild(2).GetComponent<Button>(), i);

                obj.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_07");
            }

            // Sizes the content for the ad card plus every gundu card.
            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(((obj.GetComponent<RectTransform>().rect.width) + 50) * (gunduShopList.Count + 1), obj.GetComponent<RectTransform>().rect.height);

            pnlFooter.SetActive(false);

            // Sets up the ad card for gundu: its icon, a fixed " x500" label and the index 0
            // marker.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons["premiumgundu0"];
            sample.GetComponent<ShopItemControl>().Deactivate(true);
            sample.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_04");
            sample.SetActive(false);
            sample.SetActive(true);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x500";
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(true);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(false);

            // Same listener reset as on the koko tab, so the ad button never stacks several ShowAd
            // calls.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                ShowAd();
            });

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(true);
            pnlListingSlot.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(true);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);

            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 4)
        {
            // Energy tab. It uses the same carousel layout with energyShopList, priced in either
            // koko or friend points.
            for (int i = 0; i < pnlListingPremium.transform.GetChild(0).childCount; i++)
            {
                pnlListingPremium.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            GameObject sample = pnlListingPremium.transform.GetChild(0).GetChild(0).gameObject;
            for (int i = 0; i < energyShopList.Count; i++)
            {
                // Reuses existing cards and clones the template only when more slots are needed.
                if (pnlListingPremium.transform.GetChild(0).childCount < (i + 2))
                {
                    obj = Instantiate(sample) as GameObject;
                    obj.transform.SetParent(pnlListingPremium.transform.GetChild(0));
                    obj.transform.GetChild(0).GetComponent<Button>().interactable = true;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((((i + 1) * ((obj.GetComponent<RectTransform>().rect.width) + 50))), 0, 0);
                }

                obj = pnlListingPremium.transform.GetChild(0).GetChild(i + 1).gameObject;
                obj.SetActive(true);

                // The quantity shows the icon at index 2, and all price icons start hidden until
                // the price branch below picks one.
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(true);

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).gameObject.SetActive(true);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(1).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(0).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(2).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x" + energyShopList[i].qty;
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
                obj.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(5).gameObject.SetActive(false);

                // The character at index 13 of the code is parsed as a digit, so the code must
                // have at least 14 characters and a digit there. Digits from 4 up select the icon
                // of the code with that digit minus 3.
                if (int.Parse(energyShopList[i].itemId[13].ToString()) < 4)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[energyShopList[i].itemId];
                }
                else
                {
                    string itemcode = energyShopList[i].itemId;
                    // For example, when the 14th character is '5', each '5' in the code is
                    // replaced by '2' before the icon lookup.
                    itemcode = itemcode.Replace((energyShopList[i].itemId[13]).ToString(), (int.Parse(energyShopList[i].itemId[13].ToString()) - 3).ToString());
                    obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons[itemcode];
                }

                // Koko is checked first, so an item with both prices shows koko. Child 4/0/1 is
                // the koko icon and 4/0/2 the friend icon. With neither price, the text keeps its
                // previous value.
                if (energyShopList[i].kokoPrice > 0)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(1).gameObject.SetActive(true);
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = energyShopList[i].kokoPrice.ToString();
                }
                else if (energyShopList[i].friendPrice > 0)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = energyShopList[i].friendPrice.ToString();
                    obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetChild(2).gameObject.SetActive(true);
                }

                obj.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_05");
                obj.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(2).gameObject.SetActive(true);

                // Passes the list position, which BuyEnergy uses to choose the currency and the
                // request code.
                SetBuyEnergyItem(obj.transform.GetChild(0).GetChild(2).GetComponent<Button>(), i);

                obj.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_07");

                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(2).gameObject.SetActive(false);
                obj.transform.GetChild(0).GetChild(0).GetChild(4).GetChild(3).gameObject.SetActive(false);

                obj.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
            }
            // Sizes the content for the ad card plus every energy card.
            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(((obj.GetComponent<RectTransform>().rect.width) + 50) * (energyShopList.Count + 1), obj.GetComponent<RectTransform>().rect.height);

            pnlFooter.SetActive(false);

            // Sets up the ad card for stamina: its icon, a fixed " x4" label and the index 2
            // marker.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.itemIcons["premiumenergy0"];
            sample.GetComponent<ShopItemControl>().Deactivate(true);
            sample.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_SHOP_05");
            sample.SetActive(false);
            sample.SetActive(true);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = " x4";
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(2).gameObject.SetActive(true);

            // Same listener reset as the other resource tabs.
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
            pnlListingPremium.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
            {
                ShowAd();
            });

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(true);
            pnlListingSlot.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(true);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);

            pnlListingPremium.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 5)
        {
            // Random item tab. Cards start at x = 0 because this panel has no ad card, but child 0
            // is still the template, so card i is at child i + 1.
            GameObject sample = pnlListingRandom.transform.GetChild(0).GetChild(0).gameObject;
            for (int i = 0; i < shopList.Count; i++)
            {
                if (pnlListingRandom.transform.GetChild(0).childCount < (i + 2))
                {
                    obj = Instantiate(sample) as GameObject;
                    obj.transform.SetParent(pnlListingRandom.transform.GetChild(0));
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localEulerAngles = Vector3.zero;
                    // Position i * (width + 50). With a width of 200, card i = 3 sits at x = 750.
                    obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((i * ((obj.GetComponent<RectTransform>().rect.width) + 50)), 0, 0);
                }

                obj = pnlListingRandom.transform.GetChild(0).GetChild(i + 1).gameObject;
                obj.SetActive(true);

                // Resolves the item's name, rarity and icon key from the template table using the
                // shop code.
                Item item = MenuControl._current.itemTemplate.GetItemByCode(shopList[i].itemId);

                // The magnifier button opens the item detail for this code.
                SetItemDetailListener(obj.transform.GetChild(0).GetChild(0).GetChild(4).GetComponent<Button>(), shopList[i].itemId);

                // The rarity sets both the card's background tint and, further down, the badge
                // sprite.
                obj.transform.GetChild(0).GetComponent<Image>().color = bgItemRarity[(int)item.rarity];
                obj.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = item.nama;
                // Falls back to the "00" icon when there is no sprite for the item's icon key.
                if (MenuControl._current.itemIcons.ContainsKey(item.icon))
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.itemIcons[item.icon];
                }
                else
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.itemIcons["00"];
                }

                // A bought item keeps its slot, but its icon is dimmed to 0.3.
                if (shopList[i].isBought)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                }
                else
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().color = Color.white;
                }
                obj.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Image>().sprite = spriteRarity[(int)item.rarity];

                // A sold item shows the sold marker instead of the price, disables the card, and
                // drops the buy listener so it cannot be bought twice.
                if (shopList[i].isBought)
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(1).gameObject.SetActive(true);
                    obj.transform.GetChild(0).GetComponent<Button>().interactable = false;
                    obj.transform.GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                }
                else
                {
                    obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).gameObject.SetActive(true);
                    obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(1).gameObject.SetActive(false);
                    obj.transform.GetChild(0).GetComponent<Button>().interactable = true;

                    // Gundu is applied first and koko second, so an item with both prices shows
                    // the koko price and icon.
                    if (shopList[i].gunduPrice > 0)
                    {
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[i].gunduPrice);
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(true);
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(false);
                    }
                    if (shopList[i].kokoPrice > 0)
                    {
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}", shopList[i].kokoPrice);
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(0).gameObject.SetActive(false);
                        obj.transform.GetChild(0).GetChild(0).GetChild(3).GetChild(0).GetChild(1).gameObject.SetActive(true);
                    }

                    // Passes the row index, which SendBuyRandomItem reads back to post slot and
                    // item id.
                    SetBuyRandomItem(obj.transform.GetChild(0).GetChild(1).GetComponent<Button>(), i);
                }
            }

            // Width is count * (cardWidth + 50), with no extra slot; the height keeps the
            // container's own.
            pnlListingRandom.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(((obj.GetComponent<RectTransform>().rect.width) + 50) * (shopList.Count), pnlListingRandom.transform.GetChild(0).GetComponent<RectTransform>().rect.height);

            // Only this tab shows the footer, which holds the refresh timer and the refresh cost.
            pnlFooter.SetActive(true);
            pnlListingRandom.SetActive(true);
            pnlListingPremium.SetActive(false);
            pnlListingSlot.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(false);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);

            pnlListingRandom.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 6)
        {
            // The packages tab only switches panels; its content is managed by that panel.
            pnlListingPackages.SetActive(true);

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(false);
            pnlListingSlot.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(false);
            pnlFooter.SetActive(false);
            pnlListingGacha.SetActive(false);

            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 7)
        {

            // Previews the slot counts before and after one purchase, which adds 5 (BuySlotSuccess).
            txtCurrHero.text = "" + PlayerData._current.charSlot;
            txtAfterHero.text = "" + (PlayerData._current.charSlot + 5);

            txtCurrInven.text = "" + PlayerData._current.InventorySlot;
            txtAfterInven.text = "" + (PlayerData._current.InventorySlot + 5);

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(false);
            pnlListingSlot.SetActive(true);
            pnlFooter.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(false);
            pnlListingPackages.SetActive(false);
            pnlListingGacha.SetActive(false);

            pnlListingSlot.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
        else if (currTab == 8)
        {
            // The tab unlocked at level 15 only switches panels.
            pnlListingGacha.SetActive(true);

            pnlListingRandom.SetActive(false);
            pnlListingPremium.SetActive(false);
            pnlListingSlot.SetActive(false);
            pnlFooter.SetActive(false);
            pnlListingHeroes.SetActive(false);
            pnlFooterHeroes.SetActive(false);
            pnlTabResource.SetActive(false);
            pnlListingPackages.SetActive(false);

            MenuControl._current.Invoke("DismissLoading", 0.1f);
        }
    }

    /// <summary>
    /// Clears any earlier listener on a reused card, then binds the button to buy this product code
    /// with real money.
    /// </summary>
    void SetBuyCocoa(Button btn, string code)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            BuyConsumable(code);
        });
    }

    /// <summary>
    /// The index arrives as a method parameter, so each listener captures its own copy. Capturing
    /// the loop variable inside the RefreshList loop would share one variable across all
    /// iterations.
    /// </summary>
    void SetBuyRandomItem(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            BuyRandomItem(idx);
        });
    }

    /// <summary>
    /// Binds the card to its own index in gunduShopList, read when the button is clicked.
    /// </summary>
    void SetBuyGunduItem(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            BuyGundu(idx);
        });
    }

    /// <summary>
    /// Binds the card to its own index in energyShopList, read when the button is clicked.
    /// </summary>
    void SetBuyEnergyItem(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            BuyEnergy(idx);
        });
    }

    #region iap

    /// <summary>
    /// Only logs the reason. Prices then show "Unavailable" and BuyProductID refuses to buy.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(error);
    }

    /// <summary>
    /// Returns Complete as soon as the server check has been sent, so the store considers the
    /// transaction finished before the server answers.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Kept in a field so a retry of SendCheckReceipt, through the error callback, sends the
        // same receipt again.
        purchaseEvent = e;
        SendCheckReceipt();
        return PurchaseProcessingResult.Complete;
    }

    PurchaseEventArgs purchaseEvent;

    /// <summary>
    /// Posts the product id, the store receipt and platform 0 to checkreceipt. CompletePurchase
    /// grants the result.
    /// </summary>
    void SendCheckReceipt()
    {
        MenuControl._current.SetErrorCallback(SendCheckReceipt);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("code", purchaseEvent.purchasedProduct.definition.id);
        postform.AddField("receipt", purchaseEvent.purchasedProduct.receipt);
        Debug.Log(purchaseEvent.purchasedProduct.receipt);
        postform.AddField("platform", 0);
        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/checkreceipt.php", postform, CompletePurchase, MenuControl._current.ShowError);
    }

    /// <summary>
    /// Result 1 confirms the purchase, fetches the pack log for pack codes, reloads player data and
    /// records analytics. Error 911 is passed through, and any other failure shows the transaction
    /// failure text.
    /// </summary>
    void CompletePurchase(string result)
    {
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        if (_node["result"].AsInt == 1)
        {
            MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("POPUP_TRANS_2"));
            if (_node["data"]["code"].Value.Contains("pack"))
            {
                MenuControl._current.GetPackLog();
            }
            MenuControl._current.RefreshPlayerData();

            if (purchaseEvent != null)
            {
                // consumableId comes from the last BuyConsumable call. Ids containing "pack" are
                // recorded as a package, anything else as a coco purchase, with the store's
                // currency code and price.
                if (consumableId != null && consumableId.Contains("pack"))
                {
                    Debug.Log(consumableId);
                    AnalyticsHelper.BuyPackage(purchaseEvent.purchasedProduct.metadata.isoCurrencyCode, "" + purchaseEvent.purchasedProduct.metadata.localizedPrice, consumableId);
                }
                else
                {
                    AnalyticsHelper.BuyCoco(purchaseEvent.purchasedProduct.metadata.isoCurrencyCode, "" + purchaseEvent.purchasedProduct.metadata.localizedPrice, consumableId);
                }
                Debug.Log("consum: " + consumableId);
            }
        }
        else if (_node["errorcode"].AsInt == 911)
        {
            MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
        }
        else
        {
            MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("POPUP_TRANS_1"));
        }
    }

    /// <summary>
    /// Every failure reason shows the same cancellation message.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("USER_CANCEL_01"));
    }

    /// <summary>
    /// Stores the controller and extensions. After this, IsInitialized is true and the price
    /// helpers use store metadata.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Static, and skipped once the store is ready. It fetches the premium shop list to learn
    /// product ids, and the error handler calls this method again, retrying at once.
    /// </summary>
    public static void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/getpremiumshop.php", postform, InitializingPurchasing, (error, errorcode) =>
        {
            InitializePurchasing();
        });

    }

    /// <summary>
    /// Builds the IAP product catalogue. Each entry with a Google Play id becomes a consumable
    /// product, and entries without one whose code contains "pack" go to kokoPackageList.
    /// </summary>
    public static void InitializingPurchasing(string result)
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        Debug.Log(result);
        // The package list is reset before parsing, so it is empty after an error response.
        kokoPackageList = new List<ShopItem>();

        JSONNode _node = JSON.Parse(result);

        if (_node["result"].AsInt == 1)
        {
            JSONNode shopNode = _node["data"].AsArray;

            int i = 0;
            foreach (JSONNode node in shopNode.Childs)
            {
                if (node["realmoneyandroid"].Value != null && node["realmoneyandroid"].Value != "")
                {
                    // The product is registered under the server's code, and the Google Play id is
                    // mapped as its store-specific id.
                    builder.AddProduct(node["code"].Value, ProductType.Consumable, new IDs
                    {
                        {node["realmoneyandroid"].Value, "GooglePlay"},
                    });
                }
                else if (node["code"].Value.Contains("pack"))
                {
                    kokoPackageList.Add(new ShopItem(0, node["code"].Value, node["amount"].AsInt, false, node["gunduprice"].AsInt, node["kokoprice"].AsInt, node["pvpptprice"].AsInt, node["friendptprice"].AsInt, node["discount"].AsInt, node["realmoneyandroid"].Value));
                }

                i++;
            }
        }
        else if (_node["errorcode"].AsInt == 911)
        {
            MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
        }
        else
        {
            MenuControl._current.ShowError(null, "Error get shop", 0);
        }

        Debug.Log("initing shop" + builder.products.Count);

        // Runs even after an error response, with whatever products were added. GetCurrent
        // supplies the listener that receives the result.
        UnityPurchasing.Initialize(GetCurrent(), builder);
    }

    /// <summary>
    /// True only after OnInitialized has stored both handles.
    /// </summary>
    private static bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Static id of the last real-money purchase attempt, read by CompletePurchase to label
    /// analytics.
    /// </summary>
    static string consumableId;
    /// <summary>
    /// Codes containing "pack" or "ramadan" first go through the server purchase-limit check, which
    /// continues in LogGet. Other codes go straight to the store.
    /// </summary>
    public void BuyConsumable(string id)
    {
        consumableId = "";
        code = id;
        consumableId = id;

        if (id.Contains("pack") || id.Contains("ramadan"))
        {
            Debug.Log("consume1: " + consumableId);
            packageid = id;
            TryGetBuyLog();
            return;
        }
        else
        {
            BuyProductID(id);
        }
    }

    string packageid = "";
    string code = "";

    /// <summary>
    /// Retry target for the limit check. It always re-sends consumableId.
    /// </summary>
    void TryGetBuyLog()
    {
        MenuControl._current.SetErrorCallback(TryGetBuyLog);
        GetBuyLog(consumableId, LogGet, MenuControl._current.ShowError);
    }

    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Returns the ISO currency code, or "" when the store is not ready or the id is unknown.
    /// </summary>
    public string GetPriceCurrency(string id)
    {
        if ((m_StoreController != null) && m_StoreController.products.WithID(id) != null)
        {
            return m_StoreController.products.WithID(id).metadata.isoCurrencyCode;
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Returns the numeric localized price, or -1 when the store is not ready or the id is unknown.
    /// </summary>
    public float GetPriceNumber(string id)
    {
        if ((m_StoreController != null) && m_StoreController.products.WithID(id) != null)
        {
            return (float)m_StoreController.products.WithID(id).metadata.localizedPrice;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Real-money ids return the store's formatted price. Otherwise the price comes from the koko
    /// price of the matching pack in kokoPackageList, or "Not Found" when no pack matches.
    /// </summary>
    public string GetPrice(string id, bool isRealMoney = true)
    {
        if (isRealMoney)
        {
            if ((m_StoreController != null) && m_StoreController.products.WithID(id) != null)
            {
                return m_StoreController.products.WithID(id).metadata.localizedPriceString;
            }
            else
            {
                return "Unavailable";
            }
        }
        else
        {
            for (int i = 0; i < kokoPackageList.Count; i++)
            {
                if (kokoPackageList[i].itemId.Equals(id))
                {
                    return kokoPackageList[i].kokoPrice.ToString();
                }
            }

            return "Not Found";
        }
    }
    #endregion

    /// <summary>
    /// One shop entry, shared by the random, premium and package lists. The price fields hold one
    /// value per currency, and a price of 0 means that currency is not offered.
    /// </summary>
    public class ShopItem
    {
        public int slot;
        public string itemId;
        public int qty;
        public bool isBought;
        public int gunduPrice;
        public int kokoPrice;
        public int pvpPrice;
        public int friendPrice;
        public string googlecode;

        public int discount;

        /// <summary>
        /// googlecode defaults to "" for entries from the random shop, which carry no store id.
        /// </summary>
        public ShopItem(int slot, string itemId, int qty, bool isBought, int gundu, int koko, int pvp, int friend, int discount, string googlecode = "")
        {
            this.slot = slot;
            this.itemId = itemId;
            this.qty = qty;
            this.isBought = isBought;

            this.gunduPrice = gundu;
            this.kokoPrice = koko;
            this.pvpPrice = pvp;
            this.friendPrice = friend;

            this.googlecode = googlecode;

            this.discount = discount;
        }
    }

    /// <summary>
    /// Picks the out-of-funds message when a purchase fails: 0 gives NOTIF_NOTENOUGH_01 (9101), 1
    /// gives _03 (9103), 2 gives _02, and anything else gives UI_SHOP_08.
    /// </summary>
    private int currency = 0;
    int randomItemId = 0;

    /// <summary>
    /// Stores the chosen row and sets currency to 0 before sending, so the error text and the retry
    /// both refer to this row.
    /// </summary>
    void BuyRandomItem(int id)
    {
        randomItemId = id;
        currency = 0;
        SendBuyRandomItem();
    }

    /// <summary>
    /// Sets code before sending, so the success handler knows which item to show in the got-item
    /// popup.
    /// </summary>
    void SendBuyRandomItem()
    {
        MenuControl._current.SetErrorCallback(SendBuyRandomItem);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        code = shopList[randomItemId].itemId;
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("slot", shopList[randomItemId].slot);
        postform.AddField("itemid", shopList[randomItemId].itemId);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buyshop.php", postform, BuyRandomItemSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// On success it records analytics, reloads player data, shows the item with a quantity of 1,
    /// and reloads the shop so the row shows as bought. Failures are mapped from status first, then
    /// from errorcode.
    /// </summary>
    void BuyRandomItemSuccess(string result)
    {
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            AnalyticsHelper.buyItem(code);
            MenuControl._current.RefreshPlayerData();
            Debug.Log(code);

            MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp(code, 1, false);
            MenuControl._current.OpenGetItem();

            GetShopList();
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else if (_node["errorcode"].AsInt == 111)
            {
                MenuControl._current.ShowError(null, "No player found", 0);
            }
            else if (_node["errorcode"].AsInt == 121)
            {
                MenuControl._current.ShowError(null, "No item found", 0);
            }
            else if (_node["errorcode"].AsInt == 131)
            {
                // currency is 0 here unless another purchase has run since BuyRandomItem.
                if (currency == 0)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), 9101);
                }
                else if (currency == 1)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"), 9103);
                }
                else if (currency == 2)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_02"));
                }
                else
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"));
                }
            }
            else if (_node["errorcode"].AsInt == 141)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_12"), 9102);
            }
            else if (_node["errorcode"].AsInt == 151)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_MAIL_12"), 9102);
            }
            else
            {
                Debug.Log(result);
                MenuControl._current.ShowError(null, "Unknown error!");
            }
        }
    }

    /// <summary>
    /// Linear search by item code. It returns null when the code is not in kokoPackageList.
    /// </summary>
    ShopItem SearchKokoPack(string id)
    {
        for (int i = 0; i < kokoPackageList.Count; i++)
        {
            if (kokoPackageList[i].itemId == id)
            {
                return kokoPackageList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Stays set from BuyKokoPack until the end of BuyPremiumItemSuccess, which uses it to tell a
    /// pack purchase apart from gundu or energy.
    /// </summary>
    string kokoPackItemId = "";

    /// <summary>
    /// Entry point for packs bought with koko. It posts the pack code to buypremiumshop.
    /// </summary>
    public void BuyKokoPack(string id)
    {
        kokoPackItemId = id;
        SendBuyKokoPack();
    }

    /// <summary>
    /// Sets currency to 1 here rather than in BuyKokoPack, so a retry also keeps the koko message.
    /// </summary>
    void SendBuyKokoPack()
    {
        currency = 1;
        MenuControl._current.SetErrorCallback(SendBuyKokoPack);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("code", SearchKokoPack(kokoPackItemId).itemId);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buypremiumshop.php", postform, BuyPremiumItemSuccess, MenuControl._current.ShowError);
    }

    int gunduItemId = -1;

    /// <summary>
    /// Stores the index and currency 1 (koko) before SendBuyGundu reads them.
    /// </summary>
    void BuyGundu(int id)
    {
        gunduItemId = id;
        currency = 1;
        SendBuyGundu();
    }

    /// <summary>
    /// Refreshes code on every send, retries included, for the analytics event on success.
    /// </summary>
    void SendBuyGundu()
    {
        code = gunduShopList[gunduItemId].itemId;
        MenuControl._current.SetErrorCallback(SendBuyGundu);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        Debug.Log(gunduShopList[gunduItemId].itemId);
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("code", gunduShopList[gunduItemId].itemId);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buypremiumshop.php", postform, BuyPremiumItemSuccess, MenuControl._current.ShowError);
    }

    int energyItemId = -1;

    /// <summary>
    /// Picks the currency from the price. Friend points are checked last, so they win when both
    /// prices are set, and an item with neither keeps the previous currency.
    /// </summary>
    void BuyEnergy(int id)
    {
        if (energyShopList[id].kokoPrice > 0)
        {
            currency = 1;
        }
        if (energyShopList[id].friendPrice > 0)
        {
            currency = 2;
        }
        energyItemId = id;
        SendBuyEnergy();
    }

    /// <summary>
    /// Sends the selected energy code to buypremiumshop. The response is handled by
    /// BuyPremiumItemSuccess.
    /// </summary>
    void SendBuyEnergy()
    {
        code = energyShopList[energyItemId].itemId;
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("code", energyShopList[energyItemId].itemId);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buypremiumshop.php", postform, BuyPremiumItemSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// Shared success handler for koko packs, gundu and energy. A pack purchase is recognized
    /// through kokoPackItemId; otherwise currTab 3 or 4 decides which popup and analytics event to
    /// use.
    /// </summary>
    void BuyPremiumItemSuccess(string result)
    {
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            MenuControl._current.RefreshPlayerData();
            // Requires kokoPackItemId to still be in kokoPackageList, since SearchKokoPack returns
            // null otherwise.
            if (kokoPackItemId != "" && SearchKokoPack(kokoPackItemId).itemId.Contains("pack"))
            {
                AnalyticsHelper.BuyKokoPack(SearchKokoPack(kokoPackItemId).itemId);
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("POPUP_TRANS_2"));
            }
            else
            {
                if (currTab == 3)
                {
                    AnalyticsHelper.buyMarble(code);
                    MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("MARBLE", gunduShopList[gunduItemId].qty, false);
                }
                if (currTab == 4)
                {
                    AnalyticsHelper.buyEnergy(code);
                    MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("STAMINA", energyShopList[energyItemId].qty, false);
                }
                MenuControl._current.OpenGetItem();
                // Reloading the shop also reloads the premium lists and redraws the tab.
                GetShopList();
            }
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else if (_node["errorcode"].AsInt == 121)
            {
                // Error 121 from buypremiumshop selects one of the NOTIF_NOTENOUGH messages
                // according to currency.
                if (currency == 0)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), 9101);
                }
                else if (currency == 1)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"), 9103);
                }
                else if (currency == 2)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_02"));
                }
                else
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"));
                }
            }
            else
            {
                Debug.Log(result);
                MenuControl._current.ShowError(null, "Unknown error!");
            }
        }

        // Cleared after a success or a server error code, so the next gundu or energy purchase is
        // not taken for a pack. The status-mismatch branch returns before reaching this line.
        kokoPackItemId = "";
    }

    /// <summary>
    /// Requests a paid refresh (paidrefresh = 1). The confirm popup closes right after sending,
    /// without waiting for the answer.
    /// </summary>
    public void RefreshShop()
    {
        MenuControl._current.SetErrorCallback(RefreshShop);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("paidrefresh", 1);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/setshop.php", postform, RefreshShopSuccess, MenuControl._current.ShowError);

        pnlRefreshConfirm.GetComponent<PopupControl>().Close();
    }

    /// <summary>
    /// Analytics is recorded before the response is parsed. On success the new list is fetched, and
    /// error 111 shows the not-enough message with code 9103.
    /// </summary>
    void RefreshShopSuccess(string result)
    {
        AnalyticsHelper.RefreshItemShop();
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            MenuControl._current.RefreshPlayerData();

            //refresh the shop list
            GetShopList();

        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else if (_node["errorcode"].AsInt == 111)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"), 9103);
            }
        }
    }

    /// <summary>
    /// Continues only when the cooldown for the current tab has gone below zero. Tabs other than 1
    /// to 4 skip the check. It then closes the ad card's animator and plays a rewarded video that
    /// calls AdsShown.
    /// </summary>
    public void ShowAd()
    {

        if (currTab == 1 || currTab == 2)
        {
            if (lastKoko >= 0)
            {
                return;
            }
        }
        if (currTab == 3)
        {
            if (lastGundu >= 0)
            {
                return;
            }
        }
        if (currTab == 4)
        {
            if (lastStamina >= 0)
            {
                return;
            }
        }
        pnlListingPremium.transform.GetChild(0).GetChild(0).GetComponent<Animator>().SetBool("isOpen", false);
        // Passes the callback through _current, so the reward is reported by the instance stored
        // in _current.
        AdManager._current.ShowRewardedVideo(_current.AdsShown);
    }

    /// <summary>
    /// Maps the tab to the server ad type: tabs 1 and 2 give 2 (koko), tab 3 gives 1 (gundu), and
    /// any other tab gives 3 (stamina).
    /// </summary>
    public void AdsShown()
    {
        Debug.Log("udah nonton");

        if (currTab == 1 || currTab == 2)
        {
            ReportWatchAd(2);
        }
        else if (currTab == 3)
        {
            ReportWatchAd(1);
        }
        else
        {
            ReportWatchAd(3);
        }
    }

    /// <summary>
    /// Stores the ad type so SendWatchedAd and its retries post the same value.
    /// </summary>
    void ReportWatchAd(int tipe)
    {
        adType = tipe;
        SendWatchedAd();
    }

    int adType = 0;

    /// <summary>
    /// Reports the watched ad to watchedad.php. The reply carries the amount granted.
    /// </summary>
    void SendWatchedAd()
    {

        MenuControl._current.SetErrorCallback(SendWatchedAd);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", SaveData.GetCurrent().userid);
        postform.AddField("adtype", adType);
        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/watchedad.php", postform, ReportWatchAdSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// On success it shows the reward popup for the ad type. Afterwards player data and the shop
    /// are reloaded, which brings back the new cooldowns; a status mismatch returns before that
    /// reload.
    /// </summary>
    void ReportWatchAdSuccess(string asd)
    {
        Debug.Log(asd);
        MenuControl._current.DismissLoading();
        JSONNode _node = JSON.Parse(asd);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            MenuControl._current.OpenGetItem();
            if (adType == 1)
            {
                AnalyticsHelper.AdsMarble();
                // The amount is the text before the first ':' once ';' characters are removed. For
                // example, "30:1;" becomes "30:1", then "30". A non-numeric amount makes int.Parse
                // throw.
                MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("MARBLE", int.Parse(_node["data"].Value.Replace(";", "").Split(':')[0]), false);
            }
            if (adType == 2)
            {
                AnalyticsHelper.AdsCocoa();
                MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("KOKO", int.Parse(_node["data"].Value.Replace(";", "").Split(':')[0]), false);
            }
            if (adType == 3)
            {
                AnalyticsHelper.AdsEnergy();
                MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("STAMINA", int.Parse(_node["data"].Value.Replace(";", "").Split(':')[0]), false);
            }

            // Shows the cooldown overlay straight away, before the reloaded shop data arrives.
            pnlCooldownAds.SetActive(true);
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else
            {
                MenuControl._current.DismissLoading();
            }
        }

        MenuControl._current.RefreshPlayerData();
        GetShopList();
    }

    /// <summary>
    /// Static lookup of the purchase log for a code, sent as both code and keyword. It shows the
    /// loading overlay, and the caller's handlers take over from there.
    /// </summary>
    public static void GetBuyLog(string code, ServerConnection.PostCompleteDelegate onComplete = null, ServerConnection.PostErrorDelegate onError = null)
    {
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("code", code);
        postform.AddField("keyword", code);
        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/checklog.php", postform, onComplete, onError);
    }

    /// <summary>
    /// Compares the server's bought count with maxbuy. For example, bought 0 and maxbuy 1 continues
    /// to the store purchase, while bought 1 and maxbuy 1 shows the limit message.
    /// </summary>
    private void LogGet(string result)
    {
        Debug.Log(result);
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            if (_node["data"]["bought"].AsInt < _node["data"]["maxbuy"].AsInt)
            {
                // Buys the code returned by the server, not the id that was sent.
                BuyProductID(_node["data"]["code"].Value);
            }
            else
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_NOTIF_01"));
            }
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else
            {
                // Any other error code also shows the limit message.
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_NOTIF_01"));
            }
        }
    }

    /// <summary>
    /// Clears the old listener and binds the magnifier button to open the detail view for this
    /// code.
    /// </summary>
    public void SetItemDetailListener(Button btnMagni, string code)
    {
        btnMagni.onClick.RemoveAllListeners();
        btnMagni.onClick.AddListener(() =>
        {
            MenuControl._current.ShowItemDetail(code);
        });
    }

    /// <summary>
    /// Slot type 0 buys hero slots; any other value buys inventory slots.
    /// </summary>
    int slotType = 0;

    /// <summary>
    /// Sets currency 1 (koko) for the error message, and stores the type that SendBuySlot posts and
    /// BuySlotSuccess reads.
    /// </summary>
    public void BuySlot(int tipe)
    {
        currency = 1;
        slotType = tipe;
        SendBuySlot();
    }

    void SendBuySlot()
    {
        MenuControl._current.SetErrorCallback(SendBuySlot);
        MenuControl._current.ShowLoading();
        WWWForm postform = new WWWForm();
        postform.AddField("userid", PlayerData.GetCurrent().userid);
        postform.AddField("slottype", slotType);

        postform.AddField("devicetype", PlayerData.GetDevice());
        postform.AddField("secret", PlayerData.GetCurrent().secret);

        MenuControl._current.SendAPI(ServerConnection.hosturl + "/player/shop/buyslot.php", postform, BuySlotSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// On success the popup opens, data and shop reload, and the local slot count grows by 5,
    /// matching the preview on tab 7. Errors 121 and 131 both give the currency-based not-enough
    /// message, and 141 gives UI_SHOP_NOTIF_02.
    /// </summary>
    void BuySlotSuccess(string result)
    {
        JSONNode _node = JSON.Parse(result);

        int status = PlayerData.GetCurrent().ServerStatus(_node["appver"].ToString());

        if (_node["result"].AsInt == 1 && status == 1)
        {
            MenuControl._current.OpenGetItem();
            MenuControl._current.RefreshPlayerData();
            GetShopList();
            if (slotType == 0)
            {
                // The local count is raised by 5 directly, in addition to the data refresh
                // requested above.
                PlayerData._current.charSlot += 5;
                AnalyticsHelper.buyHeroSlot();
                ItemGetPopupController getShow = MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>();
                getShow.ItemGetPopUp("HEROSLOT", 5, false);
                getShow.Open();
            }
            else
            {
                PlayerData._current.InventorySlot += 5;
                AnalyticsHelper.buyItemSlot();
                ItemGetPopupController getShow = MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>();
                getShow.ItemGetPopUp("ITEMSLOT",5, false);
                getShow.Open();
            }
        }
        else
        {
            if (status != 1)
            {
                if (status == 131)
                {
                    MenuControl._current.ShowError(null, PlayerData.GetCurrent().customMessage, status);
                }
                else
                {
                    MenuControl._current.ShowError(null, "", status);
                }
                return;
            }

            if (_node["errorcode"].AsInt == 111)
            {
                MenuControl._current.ShowError(null, "No player found", 0);
            }
            else if (_node["errorcode"].AsInt == 121)
            {
                if (currency == 0)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), 9101);
                }
                else if (currency == 1)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"), 9103);
                }
                else if (currency == 2)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_02"));
                }
                else
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"));
                }
            }
            else if (_node["errorcode"].AsInt == 131)
            {
                if (currency == 0)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), 9101);
                }
                else if (currency == 1)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_03"), 9103);
                }
                else if (currency == 2)
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_02"));
                }
                else
                {
                    MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"));
                }
            }
            else if (_node["errorcode"].AsInt == 141)
            {
                MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_NOTIF_02"));
            }
            else if (_node["errorcode"].AsInt == 911)
            {
                MenuControl._current.ShowError(null, "", _node["errorcode"].AsInt);
            }
            else
            {
                Debug.Log(result);
                MenuControl._current.ShowError(null, "Unknown error!");
            }
        }
    }
}
