/*
 * Drives the daily special-dungeon screen: it fetches dungeon state from PlayerData, then fills
 * the team slots, the weekly schedule, the prize, the enemy preview and a countdown. OnEnable
 * calls RefreshDetail, whose success callback GetDungeonSuccess redraws everything and starts
 * RefreshTimer once per second. When the local countdown reaches zero, the timer calls
 * RefreshDetail again. StartGame decides between a free run, a paid extra entry or an error, and
 * StartGameExtra sets the static GameControl flags before asking the server to start. The server's
 * success callback then loads the battle through the loading scene.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DungeonUIControl : MonoBehaviour 
{
    /// <summary>
    /// Set to this instance on every OnEnable so that other code can reach the active screen.
    /// </summary>
    public static DungeonUIControl _current;

    public Text txtPower;

    public GameObject slot1;
    public GameObject slot2;
    public GameObject slot3;

    public GameObject pnlJadwal;
    public GameObject pnlEnemy;

    public Text txtPrize;
    public Image imgBanner;
    public Sprite[] banners;
    public string[] prizes;
    public Image imgTimer;
    public Text txtTimer;
    public Text txtEntrance;

    private int currDay;
    /// <summary>
    /// Team index whose members fill the three slots and which is saved as SaveData.currTeam when a
    /// run starts; OnEnable resets it to 3.
    /// </summary>
    private int currTeam = 3;

    public GameObject pnlHeroList;
    
    public GameObject pnlExtraEntrance;
    public Text txtExtraCoco;

    public GameObject pnlNeedMoreCoco;
    public Text txtExtraCoco2;

    public Button btnEnterExtra;

    /// <summary>
    /// True once RefreshTeam finds at least one filled slot; StartGame refuses to start while it is
    /// false.
    /// </summary>
    private bool isTeamOk = false;

    private void Start()
    {

    }

    private void Update()
    {
        // Escape closes the topmost overlay first and only goes back to stage select when none is
        // open. An open shop or hero list swallows the key, so those panels handle their own
        // closing.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (MenuControl._current.pnlShop.activeSelf)
                return;

            if (pnlHeroList.activeSelf)
                return;

            if (MenuControl._current.pnlError.activeSelf)
            {
                MenuControl._current.DismissError();
                return;
            }
            else if (pnlNeedMoreCoco.activeSelf)
            {                
                pnlNeedMoreCoco.SetActive(false);
                return;
            }            
            else if (pnlExtraEntrance.activeSelf)
            {
                // Plays the panel's close animation instead of hiding it at once.
                pnlExtraEntrance.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();
                return;
            }
            else if (MenuControl._current.pnlHelp.activeSelf)
            {
                MenuControl._current.CloseHelpMenu();
                return;
            }

            MenuControl._current.OpenStageSelect();
        }
    }

    private void OnEnable()
    {
        _current = this;
        currTeam = 3;
        RefreshDetail();
    }

    private void OnDisable()
    {
        pnlHeroList.SetActive(false);
    }

    public void RefreshDetail()
    {
        // Registering itself as the error callback makes a retry from the error dialog repeat the
        // same fetch.
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(RefreshDetail));
        PlayerData.GetCurrent().GetDungeon(GetDungeonSuccess, MenuControl._current.ShowError);
    }

    private void GetDungeonSuccess(string result)
    {
        MenuControl._current.DismissLoading();
        RefreshTeam();
        RefreshDungeonDetail();
        // Cancelling first keeps repeated refreshes from stacking several one-second timers that
        // would each decrement the countdown.
        CancelInvoke();
        InvokeRepeating("RefreshTimer", 0, 1);
    }

    public void RefreshTeam()
    {
        isTeamOk = false;
        // Fills slots 0 to 2 from slot1 to slot3. Each card's first child holds, in order: the
        // icon frame (child 0 rarity background, child 1 portrait), the star row, the type icon,
        // the name, the title, the level, the plus text and the leader marker.
        for (int i = 0; i < 3; i++)
        {
            GameObject GO = null;
            if (i == 0)
                GO = slot1;
            if (i == 1)
                GO = slot2;
            if (i == 2)
                GO = slot3;

            // A negative member id marks an empty slot, which gets the empty card sprite and has
            // its content hidden.
            if (PlayerData.GetCurrent().GetTeamMemberId(currTeam, i) >= 0)
            {
                isTeamOk = true;
                GO.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
                GO.transform.GetChild(0).gameObject.SetActive(true);

                CharacterData GD = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).charCode);

                int costume = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).costumeid;

                for (int s = 0; s < 3; s++)
                {
                    // Shows at most three stars, and the first transcendstat of them use the
                    // transcend sprite. For example, star 3 with transcendstat 1 gives one
                    // transcend star and two normal stars.
                    if (s < GD.star)
                    {
                        if (PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).transcendstat > s)
                            GO.transform.GetChild(0).GetChild(1).GetChild(s).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
                        else
                            GO.transform.GetChild(0).GetChild(1).GetChild(s).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
                        
                        GO.transform.GetChild(0).GetChild(1).GetChild(s).gameObject.SetActive(true);

                    }
                    else
                    {
                        GO.transform.GetChild(0).GetChild(1).GetChild(s).gameObject.SetActive(false);
                    }
                }

                // Portrait lookup order is the costume icon "icon_costume", then the base icon,
                // then "00" when the base icon itself is missing. A costume icon is never tried if
                // the base icon is absent.
                if (MenuControl._current.charIcon.ContainsKey(GD.icon))
                {
                    if (costume != 0)
                    {
                        if (MenuControl._current.charIcon.ContainsKey(GD.icon + "_" + costume))
                        {
                            GO.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[GD.icon + "_" + costume];
                        }
                        else
                        {
                            GO.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[GD.icon];
                        }
                    }
                    else
                    {
                        GO.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[GD.icon];
                    }
                }
                else
                {
                    GO.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
                }

                GO.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)GD.rarity];
                GO.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)GD.tipe];
                GO.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = GD.nama;
                GO.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(GD.title);

                // The plus level is plusexp counted in fifths of the rarity and star total. For
                // example, if GetPlusExp gives 500, each 100 plusexp adds one, so 250 shows "+2".
                int plus = PlayerData.GetCurrent().GetCharByInvenId(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i)).plusexp / (ExpTable.GetPlusExp(GD.rarity, GD.star) / 5);

                int lvl = 0;
                float exp = 0;
                PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().GetTeamMemberId(currTeam, i), out lvl, out exp);

                GO.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvl;

                GO.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plus > 0 ? "+" + plus : string.Empty;

                GO.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetTeamMember(currTeam, i).isLeader);
            }
            else
            {
                GO.GetComponent<Image>().sprite = MenuControl._current.heroCardEmpty;
                GO.transform.GetChild(0).gameObject.SetActive(false);
            }

            // Every slot replays its animation, whether filled or empty.
            GO.GetComponent<ImageAnimation>().StartAnimation(false);
        }
    }

    public void RefreshDungeonDetail()
    {
        // dungeonDay counts from 1 and 0 wraps to the last day. So day 3 maps to index 2 and day 0
        // maps to index 6, which indexes banners, prizes, the schedule rows and the stage list.
        currDay = (PlayerData.GetCurrent().dungeonDay - 1);
        if (currDay == -1)
            currDay = 6;

        imgBanner.sprite = banners[currDay];

        // The current day is shown at full opacity with its overlay hidden, and the other six are
        // dimmed to 0.2 alpha with the overlay shown.
        for (int i = 0; i < 7; i++)
        {
            if (i == currDay)
            {
                pnlJadwal.transform.GetChild(i).GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 1);
                pnlJadwal.transform.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                pnlJadwal.transform.GetChild(i).GetChild(0).GetComponent<Text>().color = new Color(1, 1, 1, 0.2f);
                pnlJadwal.transform.GetChild(i).GetChild(2).gameObject.SetActive(true);
            }
        }

        txtPrize.text = prizes[currDay];

        // Shows one free entrance only while no entry has been used today.
        if (PlayerData.GetCurrent().dungeonEntry == 0)
            txtEntrance.text = "1";
        else
            txtEntrance.text = "0";
        
        StageContent s = MenuControl._current.dungeonList.stageListActual[currDay];
        List<string> characters = new List<string>();
        // Collects distinct enemy codes from stage1 in first-seen order, so a repeated enemy is
        // previewed once.
        for (int i = 0; i < s.stage1.Count; i++)
        {
            if (!characters.Contains(s.stage1[i].code))
                characters.Add(s.stage1[i].code);
        }

        // Only five preview slots exist, so enemies beyond the fifth distinct code are not shown
        // and unused slots are hidden.
        for (int i = 0; i < 5; i++)
        {
            Debug.Log(MenuControl._current.charTemplate.characters.Characters.Count);
            if (i < characters.Count)
            {
                CharacterData c = MenuControl._current.charTemplate.GetCharByCode(characters[i]);
                pnlEnemy.transform.GetChild(i).gameObject.SetActive(true);
                if (MenuControl._current.charIcon.ContainsKey(c.icon))
                {
                    pnlEnemy.transform.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[c.icon];
                }
                else
                {
                    pnlEnemy.transform.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
                }

                for (int k = 0; k < 3; k++)
                {
                    if (k < c.star)
                    {
                        pnlEnemy.transform.GetChild(i).GetChild(1).GetChild(k).gameObject.SetActive(true);
                    }
                    else
                    {
                        pnlEnemy.transform.GetChild(i).GetChild(1).GetChild(k).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                pnlEnemy.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void RefreshTimer()
    {
        // The fill is the remaining part of a 86400-second day. For example, 43200 seconds gives
        // half a bar and the text "12:00:00".
        imgTimer.fillAmount = (PlayerData.GetCurrent().dungeonRemaing / 86400f);
        StringBuilder time = new StringBuilder(WordingControl.GetLocalizedString("UI_SPDUNGEON_02")).Append(" ");

        int hour = PlayerData.GetCurrent().dungeonRemaing / 3600;
        int min = (PlayerData.GetCurrent().dungeonRemaing % 3600) / 60;
        int sec = PlayerData.GetCurrent().dungeonRemaing % 60;

        // The "0,0" format pads each part to two digits and adds group separators past three. So 5
        // becomes "05" and 1234 becomes "1,234".
        time.AppendFormat("{0:0,0}", hour);
        time.Append(":");
        time.AppendFormat("{0:0,0}", min);
        time.Append(":");
        time.AppendFormat("{0:0,0}", sec);

        txtTimer.text = time.ToString();
        // The count only ticks down locally between server fetches. Reaching zero triggers a fresh
        // fetch, which rolls over to the next day's data.
        PlayerData.GetCurrent().dungeonRemaing -= 1;

        if (PlayerData.GetCurrent().dungeonRemaing <= 0)
            RefreshDetail();
    }

    /// <summary>
    /// Power is strength plus defence plus a tenth of HP, each grown linearly with level, plus the
    /// level of every skill the character has, rounded up. For example, str 10, def 5 and hp 105
    /// give 25.5, which becomes 26 before skills.
    /// </summary>
    public int GetCharPower(int idx, int level)
    {
        float charpower = 0;
        CharacterData GD = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().characterInventory[idx].charCode);
        float str = GD.STRB + (GD.STRG01 * level);
        float hp = GD.HPB + (GD.HPG01 * level);
        float def = GD.DEFB + (GD.DEFG01 * level);
        float spd = GD.SPDB + (GD.SPDG01 * level);

        charpower += str;
        charpower += def;
        charpower += hp / 10f;

        if (GD.skill1 != string.Empty)
            charpower += PlayerData.GetCurrent().characterInventory[idx].skillLevel[0];
        if (GD.skill2 != string.Empty)
            charpower += PlayerData.GetCurrent().characterInventory[idx].skillLevel[1];
        if (GD.skillPasif != string.Empty)
            charpower += PlayerData.GetCurrent().characterInventory[idx].skillLevel[2];
        if (GD.skillLeader != string.Empty)
            charpower += PlayerData.GetCurrent().characterInventory[idx].skillLevel[3];

        return Mathf.CeilToInt(charpower);
    }

    public void StartGame()
    {
        if (!isTeamOk)
        {
            MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("SUBUI_COMPOSECONFIRM_01"), 0);
            return;
        }        

        // After the first entry each further entry costs 25 diamonds per entry already used. With
        // dungeonEntry 2 and 60 diamonds the purchase panel opens, while with 40 diamonds the
        // shortage error appears.
        if (PlayerData.GetCurrent().dungeonEntry > 0)
        {
            if (PlayerData.GetCurrent().diamond >= (PlayerData.GetCurrent().dungeonEntry * 25))
            {
                ShowExtraEntrance();
                return;
            }
            else
            {
                ShowNeedCoco();
                return;
            }
        }

        StartGameExtra();
    }

    public void StartGameExtra()
    {
        // A retry from a failed start call goes straight back here, skipping the entry-cost
        // checks.
        MenuControl._current.SetErrorCallback(new MenuControl.ButtonDelegate(StartGameExtra));
        MenuControl._current.PlayAudioClick(0);
        // Battle setup is passed through static GameControl fields, with the dungeon level being
        // the day index plus one, so these must be set before the scene loads.
        GameControl.lvlIdx = currDay + 1;
        GameControl.isTutorial = false;
        GameControl.isPvp = false;
        GameControl.isDungeon = true;
        GameControl.planetIdx = 0;
        SaveData.GetCurrent().currTeam = currTeam;
        PlayerData.GetCurrent().StartDungeon(StartGame, OnError);
    }

    void OnError(string result, int code = 0)
    {
        // Hides the purchase panel so the error dialog is not left on top of it.
        pnlExtraEntrance.SetActive(false);
        MenuControl._current.ShowError(result, code);
    }

    /// <summary>
    /// Success callback of StartDungeon. The loading scene reads LoadingScreen.levelName to know
    /// which scene to open next.
    /// </summary>
    void StartGame(string result)
    {
        Debug.Log(result);
        LoadingScreen.levelName = "battle";
        SceneManager.LoadSceneAsync("loading");
    }

    public void OpenHeroList()
    {
        MenuControl._current.PlayAudioClick(1);
        pnlHeroList.SetActive(true);
    }

    public void CloseHeroList()
    {
        MenuControl._current.PlayAudioClick(1);
        pnlHeroList.SetActive(false);
    }

    public void ShowExtraEntrance()
    {
        pnlExtraEntrance.SetActive(true);
        // The shown price is 25 per entry already used, what the check above and the server take.
        txtExtraCoco.text = string.Empty + PlayerData.GetCurrent().dungeonEntry * 25;
    }

    public void ShowNeedCoco()
    {
        // Uses the shared error dialog with code 9103 rather than pnlNeedMoreCoco.
        MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("UI_SHOP_08"), 9103);
    }
}
