/*
 * Runs the screen that raises one hero's plus exp by consuming up to five other heroes, whose
 * inventory ids are held in tumbals. OnEnable resets sorting and selection, loads the value and
 * price tables, and reads the hero's current plusexp through RefreshHero. It then calls
 * PopulateCharacterList, which runs RefreshTumbals to redraw the chosen slots, the before and
 * after power bars and the price, and then rebuilds a pooled, scrolled list of eligible heroes.
 * Clicking a card or slot calls SetTumbal, which toggles the choice and redraws everything.
 * OpenConfirmation checks materials and gold, PowerUp sends the request, and PowerupSuccess runs
 * BeginPowerUp, ShowBlast and ShowPadestal on timers until ClosePowerUpEffect restores the scene;
 * the fields now, then, maxExp and index carry state between these steps.
 */
using UnityEngine;
using System ;
using System.Collections.Generic;
using UnityEngine.UI;
public class HeroPowerUpControl : MonoBehaviour {
    /// <summary>
    /// Assigned in OnEnable, so it points at whichever instance was enabled last.
    /// </summary>
    public static HeroPowerUpControl _current;
    public GameObject pnlCharacterList;
    public GameObject currCharacter;
    /// <summary>
    /// RefreshTumbals indexes entries 0 to 4 on every call, so at least five slot objects must be
    /// assigned.
    /// </summary>
    public GameObject[] tumbalObjs;
    private int tumbalCount;
    /// <summary>
    /// Entry i is matched against tumbals to toggle the selected marker on list child i+1, because
    /// child 0 of the list is the template card.
    /// </summary>
    public List<int> currHeroes;
    /// <summary>
    /// Inventory ids chosen for consumption, in click order, capped at five by SetTumbal; the order
    /// decides the slot each one fills and its argument position in PowerUpHero.
    /// </summary>
    public List<int> tumbals;
    /// <summary>
    /// Price per consumed hero, indexed by GetHeroValue of the hero being upgraded, not of the
    /// heroes consumed.
    /// </summary>
    private int[] hargaSlot;
    /// <summary>
    /// Exp each consumed hero adds, indexed by GetHeroValue of that hero; both tables have twelve
    /// entries, so that index must fall in 0..11.
    /// </summary>
    public int[] valueHeros;
    /// <summary>
    /// Computed in RefreshTumbals and checked again against gold in OpenConfirmation.
    /// </summary>
    private int price;
    private int baseHeroValue;

    public Text txtPrice;

    public Text txtCurrPowerUp;	//level + sisa ++
    public Text txtCurrPct;		//percentage ++
    public Image imgCurrBar;	//full until ++
    public Text txtThenPowerUp;	//level + level
    public Text txtThenPct;
    public Image imgThenBar;

    public Button btnPowerUp;

    public Text txtSlot;
    public Text txtSort;

    /// <summary>
    /// Plus exp cap of the upgraded hero; one power step is maxExp / 5, so five steps fill it. A
    /// maxExp below 5 makes the step zero and the integer divisions by it throw.
    /// </summary>
    private int maxExp;

    /// <summary>
    /// 0 to 3, shown as RANK, LEVEL, RARITY and TYPE by PopulateCharacterList and passed to
    /// PlayerData.SortHeroes.
    /// </summary>
    private int sortType = 0;
    private bool isDescending = true;

    public GameObject btnDescending;

    [Header("Confirmation")]
    public GameObject pnlConfirmation;
    public GameObject pnlConfirmHeroList;
    public GameObject pnlConfirmDetail;
    public Text txtCost;

    [Header("Effect")]
    public GameObject pnlEffect;
    public GameObject heroStage;
    public GameObject pnlStatus;
    public GameObject pnlInfo;

    [Header("Tutorial")]
    public GameObject[] heroCardTutorials;

    /// <summary>
    /// Cards play their spawn animation while this is true; SetTumbal clears it, so later redraws
    /// only restore full alpha.
    /// </summary>
    private bool isFirst = true;
    public bool isBackAvalaible = true;

    // Use this for initialization
    void Start () {
        // OnScrollMove reads this RectTransform's anchored y to work out which row is at the top.
        scroll = pnlCharacterList.GetComponent<RectTransform>();
    }

    void Update()
    {

    }

    void OnEnable ()
    {
        // State is reset on every enable, so reopening the screen starts with an empty selection
        // and the default descending rank sort.
        isFirst = true;
        sortType = 0;
        isDescending = true;
        _current = this;

        // Tutorial sequence 3 at step 1 opens tutorial 3 here and disables back navigation.
        if (MenuControl._current.currTutorialSeq == 3 && PlayerData._current.currTutorialIdx == 1)
        {
            isBackAvalaible = false;
            MenuControl._current.ShowTutorial(3);
        }

        // Both tables are rebuilt on each enable and are indexed by GetHeroValue; for example
        // rarity 2 with 2 stars gives index 6, worth 500 exp as material and 3,500 gold per slot
        // as a target.
        valueHeros = new int[] { 100,140,200,500,140,200,500,660,500,700,1225,2000};
        hargaSlot = new int[]{1500,1750,2250,2500,3000,3500,4000,4500,5000,6000,7500,8000};
        tumbals = new List<int>();
        RefreshHero();
        PopulateCharacterList();
    }


    /// <summary>
    /// Plus exp the upgraded hero has now, read from the inventory in RefreshHero.
    /// </summary>
    private int now;
    /// <summary>
    /// Projected plus exp once all chosen heroes are consumed; RefreshTumbals compares the old
    /// value with the new one before overwriting it, and BeginPowerUp reads it as the level after
    /// upgrading.
    /// </summary>
    private int then;
    /// <summary>
    /// Number of pooled card objects, at most 20 and never more than the inventory size; set by
    /// PopulatePool and read by RefreshPool and PopulateCharacterList.
    /// </summary>
    private int childNeeded;

    private bool isFull = false;
    /// <summary>
    /// Loads now, baseHeroValue and maxExp for the hero chosen in HeroDetailControl; it must run
    /// before RefreshTumbals, which divides by maxExp / 5.
    /// </summary>
    public void RefreshHero()
    {
        int currIdx = PlayerData.GetCurrent().GetCharIdxByInvenId(HeroDetailControl.currentHeroInvenIdx);
        var cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().characterInventory[currIdx].charCode);
        now = PlayerData.GetCurrent().characterInventory[currIdx].plusexp; //+power saat ini
        baseHeroValue = GetHeroValue(cData.rarity, cData.star);
        maxExp = ExpTable.GetPlusExp(cData.rarity, cData.star);

        // The flag is set by ClosePowerUpEffectTutorial, so the first refresh after that tutorial
        // close puts the tutorial step back to 1 and clears the flag.
        if (isBackFromTutorialPowerUp)
        {
            PlayerData._current.currTutorialIdx = 1;
            isBackFromTutorialPowerUp = false;
        }
       
    }

    private void SendGetHeroList()
    {
        // Registering itself as the error callback lets the error dialog retry the same request.
        MenuControl._current.SetErrorCallback(SendGetHeroList);
        PlayerData.GetCurrent().GetHeroList(GetHeroListSuccess, MenuControl._current.ShowError);
    }

    /// <summary>
    /// The result string is ignored; only the hero's exp data is reloaded.
    /// </summary>
    private void RefreshAll(string result)
    {
        RefreshHero();
    }

    private void GetHeroListSuccess(string result)
    {
        // The loading overlay is dismissed before the list is rebuilt from the fresh hero data.
        MenuControl._current.DismissLoading();
        PopulateCharacterList();
    }

    /// <summary>
    /// Redraws the five slots, sums the projected exp, updates both power bars, marks chosen list
    /// cards, sets the price and redraws the card of the hero being upgraded.
    /// </summary>
    private void RefreshTumbals()
    {
        isFull = false;
        
        // The running total starts from the hero's existing exp, so the after bar shows exp
        // already held plus each chosen hero's value.
        int expTotal = now;
        int cost = 0;

        CharacterData cData;
        for (int i = 0; i < 5; i++)
        {
            if (i < tumbals.Count)
            {
                tumbalObjs[i].gameObject.SetActive(true);
                GameObject tumbal = tumbalObjs[i].gameObject;
                tumbal.SetActive(true);
                
                //set data tumbal
                cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).charCode);

                // A non-zero costume id selects an icon keyed as icon + "_" + id when that key
                // exists; otherwise the base icon is used, and "00" when the base icon is missing
                // too.
                cost = PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).costumeid;
                
                // Shows one star per star rank, up to three, and uses the second sprite for stars
                // below the hero's transcendstat.
                for (int j = 0; j < 3; j++)
                {
                    if (j < cData.star)
                    {
                        if (PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).transcendstat > j)
                        {
                            tumbal.transform.GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
                        }
                        else
                        {
                            tumbal.transform.GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
                        }
                        tumbal.transform.GetChild(1).GetChild(j).gameObject.SetActive(true);
                    }
                    else
                        tumbal.transform.GetChild(1).GetChild(j).gameObject.SetActive(false);
                }
                tumbal.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)cData.rarity];
                if (MenuControl._current.charIcon.ContainsKey(cData.icon))
                {
                    if (cost != 0 && MenuControl._current.charIcon.ContainsKey(cData.icon+"_"+cost))
                    {
                        tumbal.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon + "_" + cost];
                    }
                    else
                    {
                        tumbal.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon];
                    }
                }
                else
                    tumbal.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];

                tumbal.transform.GetChild(2).GetComponent<Text>().text = cData.nama;

                // A hero with this code always adds a flat 500 exp and shows "100%" instead of a
                // value from valueHeros.
                if (cData.code=="P5_01_01")
                {
                    expTotal += 500;
                    tumbal.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "100%";
                }
                else
                {
                    expTotal += valueHeros[GetHeroValue(cData.rarity, cData.star)];
                    // The label is the hero's value as a share of one power step: with maxExp 1000
                    // the step is 200, so a value of 140 shows (140 / 200) * 100 = 70%.
                    tumbal.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "" + (int)(valueHeros[GetHeroValue(cData.rarity, cData.star)] / ((float)maxExp / 5) * 100) + "%";
                }
                
                // Clicking a filled slot calls SetTumbal with the same id, which removes it from
                // the selection.
                SetTumbalListener(tumbal.GetComponent<Button>(), tumbals[i]);
            }
            else
                tumbalObjs[i].gameObject.SetActive(false);
        }

        // then still holds the total from the previous call, so isPlus and isMin tell whether the
        // projected step went up or down since the last redraw.
        bool isPlus = false;
        if (expTotal / (maxExp / 5) > then / (maxExp / 5))
        {
            isPlus = true;
        }
        
        bool isMin = false;
        if(expTotal / (maxExp / 5) < then / (maxExp / 5))
        {
            isMin = true;
        }

        // From here on, then is the new projected total and the basis of the after bar, the full
        // check and BeginPowerUp.
        then = expTotal;

        // Splits exp into whole steps and the remainder: with step 200 and now 450 this gives +2
        // and 50 left, shown as 25%.
        int currLastIdx = now / (maxExp / 5);
        int currSisa = now % (maxExp / 5);

        int thenLastIdx = then / (maxExp / 5);
        int thenSisa = then % (maxExp / 5);

        // The projected total is capped at maxExp, so later step counts never exceed five.
        if (then > maxExp)
        {
            then = maxExp;
        }
        // Five or more whole steps are shown as a full +5 bar rather than an empty bar at the next
        // step.
        if(thenLastIdx >= 5)
        {
            thenLastIdx = 5; //FULL
            thenSisa = maxExp / 5; //FULL
        }

        Debug.Log(thenSisa);

        txtCurrPowerUp.text = "+" + currLastIdx + " POWER";
        imgCurrBar.GetComponent<HorizontalBarControl>().SetPercentage(((float)currSisa / ((float)maxExp / 5)) * 100f, 1f, false);
        txtCurrPct.text = "" + Mathf.CeilToInt((currSisa * 100f) / (maxExp / 5)) + "%";

        // When the projected step rises the after bar is first set to 0, and when it falls it is
        // set to 100, so the following SetPercentage starts from the matching edge.
        if (isPlus)
        {
            imgThenBar.GetComponent<HorizontalBarControl>().SetPct(0);
        }
        else if (isMin)
        {
            imgThenBar.GetComponent<HorizontalBarControl>().SetPct(100);
        }

        // A total that lands exactly on a higher step boundary shows that step at 100%: with step
        // 200, now 150 and then 400 the label is +2 POWER with a full bar instead of 0%.
        if(thenSisa == 0 && thenLastIdx > 0 && thenLastIdx > currLastIdx)
        {
            thenSisa = maxExp / 5;
        }
        txtThenPowerUp.text = "+" + thenLastIdx + " POWER";
        imgThenBar.GetComponent<HorizontalBarControl>().SetPercentage(((float)thenSisa / ((float)maxExp / 5)) * 100f, 1f, thenLastIdx == 5);
        txtThenPct.text = "" + Mathf.CeilToInt((thenSisa * 100f) / (maxExp / 5)) +"%";

        // The nested check marks list card i+1 with its selected overlay, child 10, whenever its
        // id appears anywhere in tumbals.
        for(int i=0; i<currHeroes.Count; i++)
        {
            bool isActive = false;
            foreach(int pract in tumbals)
            {
                if(pract == currHeroes[i])
                {
                    isActive = true;
                }
            }
            if(isActive)
            {
                pnlCharacterList.transform.GetChild(i+1).GetChild(10).gameObject.SetActive(true);
            }
            else
            {
                pnlCharacterList.transform.GetChild(i + 1).GetChild(10).gameObject.SetActive(false);
            }
        }

        // The price scales with the number of chosen heroes, not their value: with baseHeroValue 6
        // and three chosen heroes it is 3 * 3500 = 10500, formatted with a group separator.
        price = tumbals.Count * hargaSlot[baseHeroValue];
        
        txtPrice.text = string.Format("{0:#,0}", price);
        // Red text only signals a shortfall; the gold check that blocks the action is in
        // OpenConfirmation.
        if (PlayerData.GetCurrent().gold >= price)
        {
            txtPrice.color = Color.white;
        }
        else
            txtPrice.color = Color.red;

        txtCost.text = string.Format("{0:#,0}", price);

        // Set when either the current or the projected exp reaches five whole steps.
        if ((now / (maxExp / 5)) == 5 || (then / (maxExp / 5)) == 5)
        {
            isFull = true;
        }



        //current char
        cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode);
        // The upgraded hero's card is rebuilt with the same star, costume icon and fallback rules
        // as the slots, plus its type icon, level and plus level.
        int cost1 = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).costumeid;

        for (int j = 0; j < 3; j++)
        {
            if (j < cData.star)
            {
                if (PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).transcendstat > j)
                {
                    currCharacter.transform.GetChild(2).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
                }
                else
                {
                    currCharacter.transform.GetChild(2).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
                }
                currCharacter.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
            }
            else
                currCharacter.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
        }
        currCharacter.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)cData.rarity];
        if (MenuControl._current.charIcon.ContainsKey(cData.icon))
        {
            if (cost1 != 0 && MenuControl._current.charIcon.ContainsKey(cData.icon + "_" + cost1))
            {
                currCharacter.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon + "_" + cost1];
            }
            else
            {
                currCharacter.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon];
            }
        }
        else
            currCharacter.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];

        currCharacter.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)cData.tipe];
        currCharacter.transform.GetChild(3).GetComponent<Text>().text = cData.nama;
        currCharacter.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(cData.title);

        //current hero level and power up
        int plusexp = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).plusexp;
        // Plus level is the number of whole steps of plusexp: with a cap of 1000, plusexp 450
        // gives 450 / 200 = 2, shown as "+2", while 0 shows nothing.
        int plusLevel = PlayerData.GetCurrent().GetCharByInvenId(HeroDetailControl.currentHeroInvenIdx).plusexp / (ExpTable.GetPlusExp(cData.rarity, cData.star) / 5);
        int normalLevel = 0;
        float normalExp = 0f;
        int idx = HeroDetailControl.currentHeroInvenIdx;
        PlayerData.GetCurrent().GetCharLevel(idx, out normalLevel, out normalExp);
        currCharacter.transform.GetChild(5).GetComponent<Text>().text = "lv " + normalLevel;
        currCharacter.transform.GetChild(6).GetComponent<Text>().text = plusLevel > 0 ? "+" + plusLevel : "";

        // The team badge, child 7, is shown when the hero's id appears in any of the five team
        // lists.
        bool isInTeam=false;
        foreach(int ch in PlayerData._current.teamA)
        {
            if (ch == idx)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamB)
        {
            if (ch == idx)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamC)
        {
            if (ch == idx)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamDG)
        {
            if (ch == idx)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamPvP)
        {
            if (ch == idx)
                isInTeam = true;
        }

        if (isInTeam)
        {
            currCharacter.transform.GetChild(7).gameObject.SetActive(true);
        }else
            currCharacter.transform.GetChild(7).gameObject.SetActive(false);

        if(PlayerData.GetCurrent().GetCharByInvenId(idx).isLeader)
        {
            currCharacter.transform.GetChild(8).gameObject.SetActive(true);
        }
        else
        {
            currCharacter.transform.GetChild(8).gameObject.SetActive(false);
        }

        // Tutorial sequence 4 at step 1 is opened after every redraw while that step is active.
        if (MenuControl._current.currTutorialSeq == 4 && PlayerData.GetCurrent().currTutorialIdx == 1)
            {
                isBackAvalaible = false;
                MenuControl._current.ShowTutorial(4);
            }
    }

    /// <summary>
    /// Makes the list hold childNeeded cards plus the template at child 0 by cloning the template;
    /// with 35 heroes it keeps 21 children, with 6 heroes 7.
    /// </summary>
    public void PopulatePool()
    {
        childNeeded = 20;
        if (childNeeded > PlayerData.GetCurrent().characterInventory.Count)
            childNeeded = PlayerData.GetCurrent().characterInventory.Count;

        // A list that is already large enough is left as it is, so calling this again creates
        // nothing.
        if (pnlCharacterList.transform.childCount >= childNeeded + 1)
        {
            return;
        }
        GameObject item = pnlCharacterList.transform.GetChild(0).gameObject;
        for (int i = pnlCharacterList.transform.childCount; i < childNeeded+1; i++)
        {
            GameObject temp = Instantiate(item);
            temp.transform.SetParent(item.transform.parent);
        }
    }

    float lastScroll;
    bool isDown;
    int lastIndex;
    int index;
    int cardIndex;
    Transform cards;
    /// <summary>
    /// Rebuilds the eligible hero list after a sort or selection change: redraws slots, sorts the
    /// inventory, collects eligible positions, then lays out the pooled cards for the current
    /// scroll row.
    /// </summary>
    private void PopulateCharacterList()
    {
        RefreshTumbals();
        // Sorting reorders characterInventory itself, so availableForTumbal must be rebuilt after
        // it, as the positions it stores are indexes into that list.
        PlayerData._current.SortHeroes(sortType, isDescending);
        tumbalCount = 0;
        availableForTumbal = new List<int>();

        // The upgraded hero, heroes in any team and the leader are skipped, so none of them can be
        // chosen as material.
        for (int i = 0; i < PlayerData.GetCurrent().characterInventory.Count; i++)
        {
            //remove diri
            if (PlayerData.GetCurrent().characterInventory[i].invenId == HeroDetailControl.currentHeroInvenIdx)
                continue;
            //remove team
            if (PlayerData.GetCurrent().characterInventory[i].IsInTeam() || PlayerData.GetCurrent().characterInventory[i].isLeader)
                continue;

            tumbalCount++;
            availableForTumbal.Add(i);
        }

        // Every card except the template at child 0 is hidden before RefreshPool turns the ones it
        // needs back on.
        for (int i = pnlCharacterList.transform.childCount - 1; i > 0; i--)
        {
            pnlCharacterList.transform.GetChild(i).gameObject.SetActive(false);
        }
        RefreshPool();
        for (int i = 0; i < childNeeded; i++)
        {
            GameObject cardObj = pnlCharacterList.transform.GetChild(i + 1).gameObject;

            // Same row-to-card mapping as RefreshPool, repeated here to decide which cards animate
            // and which stay hidden.
            currentCardIndex = (index * 4) + i;
            if (index > 1)
            {
                currentCardIndex = ((index-1) * 4) + i;
            }
            if (index >= Mathf.Ceil(tumbalCount / 4f)-3 && Mathf.Ceil(tumbalCount / 4f) - 3 > 0)
            {
                currentCardIndex = ((index-2) * 4) + i;
            }

            if (currentCardIndex < tumbalCount && currentCardIndex > -1)
            {
                // Spawn delays step by column: 0.1 s for the first column up to 0.25 s for the
                // fourth.
                if (isFirst)
                    cardObj.GetComponent<PoppingAnimationControl>().ShowSpawn(0.1f + ((i % 4) * 0.05f));
                else
                    cardObj.GetComponent<CanvasGroup>().alpha = 1;
            }
            else
                cardObj.SetActive(false);
        }

        // The content height fits every row of four cards: 9 eligible heroes make 3 rows, giving 3
        // * 350 + 35 = 1085.
        pnlCharacterList.GetComponent<RectTransform>().sizeDelta = new Vector2(950, (Mathf.Ceil(tumbalCount / 4f) * 350) + 35);

        Debug.Log(tumbalCount);
        txtSlot.text = "" + tumbalCount + "/" + PlayerData.GetCurrent().charSlot;
        if (sortType == 0)
        {
            txtSort.text = "RANK";
        }
        if (sortType == 1)
        {
            txtSort.text = "LEVEL";
        }
        if (sortType == 2)
        {
            txtSort.text = "RARITY";
        }
        if (sortType == 3)
        {
            txtSort.text = "TYPE";
        }

        // A y scale of -1 flips the button graphic to show descending order.
        btnDescending.transform.localScale = new Vector3(1, isDescending ? -1 : 1, 1);

        SetTutorialCard();
    }

    /// <summary>
    /// Fills the tutorial cards from the inventory entry whose id is 2, skipping the work when
    /// there is one hero or fewer and stopping when that entry or its character data is missing.
    /// </summary>
    public void SetTutorialCard()
    {
        if (PlayerData.GetCurrent().characterInventory.Count > 1)
        {
            foreach (GameObject cardObj in heroCardTutorials)
            {
                int currIdx = PlayerData._current.GetCharIdxByInvenId(2);
                Debug.Log(currIdx);
                if (currIdx < 0)
                    return;
                CharacterData cData = MenuControl._current.charTemplate.GetCharById(currIdx);
                Debug.Log(cData);
                if (cData == null)
                    return;
                for (int j = 0; j < 3; j++)
                {
                    if (j < cData.star)
                        cardObj.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
                    else
                        cardObj.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
                }
                cardObj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)cData.rarity];
                if (MenuControl._current.charIcon.ContainsKey(cData.icon))
                    cardObj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon];
                else
                    cardObj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
                cardObj.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)cData.tipe];
                cardObj.transform.GetChild(3).GetComponent<Text>().text = cData.nama;
                cardObj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(cData.title);
                // Tutorial cards always show level 1 with no plus level and with the team and
                // leader badges hidden.
                cardObj.transform.GetChild(5).GetComponent<Text>().text = "lv " + 1;
                cardObj.transform.GetChild(6).GetComponent<Text>().text = "";
                cardObj.transform.GetChild(7).gameObject.SetActive(false);
                cardObj.transform.GetChild(8).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pooled buttons are reused for different heroes, so old listeners are cleared before adding
    /// one; otherwise a click would toggle several heroes.
    /// </summary>
    void SetTumbalListener(Button btn, int idx)
    {
        btn.onClick.RemoveAllListeners();
        // The lambda captures this call's idx, so each button keeps its own id.
        btn.onClick.AddListener(() => { SetTumbal(idx); });
    }

    /// <summary>
    /// Toggles one inventory id in or out of the selection and redraws the whole screen.
    /// </summary>
    public void SetTumbal(int idx)
    {
        isFirst = false;
        CharacterData cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(idx).charCode);
        if (MenuControl._current.currTutorialSeq == 3 && PlayerData._current.currTutorialIdx == 1)
        {
            isBackAvalaible = false;
            MenuControl._current.ShowTutorial(4);
        }

        if (tumbals.Contains(idx))
        {
            tumbals.Remove(idx);
        }
        else
        {
            // Adding is refused once five heroes are chosen or the projected total already reaches
            // the cap; removing is always allowed.
            if (tumbals.Count >= 5 || then >= maxExp)
                return;
            if (tumbals.Count < 5)
            {
                tumbals.Add(idx);
            }
        }
            
        PopulateCharacterList();
    }

    /// <summary>
    /// idx is a position in tumbals, not an inventory id, and out-of-range positions are not
    /// checked here.
    /// </summary>
    public void RemoveTumbal(int idx)
    {
        if (tumbals.Count <= 0)
            return;

        tumbals.RemoveAt(idx);
        PopulateCharacterList();
    }

    /// <summary>
    /// Maps rarity and star rank to one table index: rarity 2 with 3 stars gives 2 + (3 - 1) * 4 =
    /// 10.
    /// </summary>
    private int GetHeroValue(CharacterData.Rarity rarity, int star)
    {
        int result = 0;
        result = (int)rarity + ((star - 1) * 4);
        return result;
    }

    /// <summary>
    /// Stores the sort type and rebuilds, which re-sorts the inventory.
    /// </summary>
    public void Sort(int type)
    {
        sortType = type;
        PopulateCharacterList();
    }

    /// <summary>
    /// Flips sort direction; PopulateCharacterList re-sorts and flips the button graphic.
    /// </summary>
    public void ToggleDescending()
    {
        isDescending = !isDescending;
        PopulateCharacterList();
    }
    int now2;
    /// <summary>
    /// Sends the upgrade request for the current hero with the chosen heroes, registering itself as
    /// the retry callback on error.
    /// </summary>
    public void PowerUp()
    {
        MenuControl._current.SetErrorCallback(PowerUp);
        // now is copied before the request so BeginPowerUp can show stats from before the upgrade.
        now2 = now;
        // Missing slots are sent as -1: with two heroes chosen the call gets their ids followed by
        // three -1 values.
        int t1 = tumbals.Count >= 1 ? tumbals[0] : -1;
        int t2 = tumbals.Count >= 2 ? tumbals[1] : -1;
        int t3 = tumbals.Count >= 3 ? tumbals[2] : -1;
        int t4 = tumbals.Count >= 4 ? tumbals[3] : -1;
        int t5 = tumbals.Count >= 5 ? tumbals[4] : -1;

        PlayerData.GetCurrent().PowerUpHero(HeroDetailControl.currentHeroInvenIdx, t1, t2, t3, t4, t5, PowerupSuccess, MenuControl._current.ShowError);
    }
    
    void PowerupSuccess(string res)
    {
        // The selection is cleared first, since the chosen heroes were consumed by the request.
        tumbals.Clear();
        MenuControl._current.DismissLoading();
        if (MenuControl._current.currTutorialSeq == 5 && PlayerData._current.currTutorialIdx == 1)
        {
            isBackAvalaible = false;
            // Invoke finds the method by its name string, so renaming ShowTutorialPostPU breaks
            // this call without a compile error.
            Invoke("ShowTutorialPostPU", 2f);
        }
        BeginPowerUp();
    }

    public void ShowTutorialPostPU()
    {
        MenuControl._current.ShowTutorial(6);
    }

    /// <summary>
    /// Validates the selection and gold, then fills the confirmation panel with one card per chosen
    /// hero.
    /// </summary>
    public void OpenConfirmation()
    {
        Debug.Log("konfirm");
        // An empty selection shows a localized error and opens nothing.
        if (tumbals.Count < 1)
        {
            MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_PU_NOMAT"));
            return;
        }

        // Gold below the price computed by the last RefreshTumbals shows an error with code 9101.
        if (PlayerData.GetCurrent().gold < price)
        {
            MenuControl._current.ShowError(null, WordingControl.GetLocalizedString("NOTIF_NOTENOUGH_01"), 9101);
            return;
        }
        // Scale is reset to one because BeginPowerUp tweens these cards to zero; reused cards
        // would otherwise stay invisible.
        for (int i = pnlConfirmHeroList.transform.childCount - 1; i > 0; i--)
        {
            pnlConfirmHeroList.transform.GetChild(i).gameObject.SetActive(false);
            pnlConfirmHeroList.transform.GetChild(i).localScale = Vector3.one;
        }
        GameObject item = pnlConfirmHeroList.transform.GetChild(0).gameObject;
        for (int i = 0; i < tumbals.Count; i++)
        {
            GameObject temp;
            // Cards already present are reused; only missing ones are cloned from the template at
            // child 0.
            if (pnlConfirmHeroList.transform.childCount > i + 1)
            {
                temp = pnlConfirmHeroList.transform.GetChild(i + 1).gameObject;
                temp.SetActive(true);
            }
            else
            {
                temp = Instantiate(item);
                temp.transform.SetParent(item.transform.parent);
                temp.transform.localScale = Vector3.one;
                temp.transform.localEulerAngles = Vector3.zero;
                // New cards are placed 250 apart from x = 112, so the third card sits at 112 + 2 *
                // 250 = 612.
                temp.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(112 + (i * 250), -213, 0);
            }
            temp.SetActive(true);

            CharacterData cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).charCode);

            temp.GetComponent<Image>().sprite = MenuControl._current.heroCardFront;
                temp.transform.GetChild(0).gameObject.SetActive(true);

            cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).charCode);
            int cost = PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).costumeid;
            for (int j = 0; j < 3; j++)
            {
                if (j < cData.star)
                {
                    if (PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).transcendstat > j)
                    {
                        temp.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
                    }
                    else
                    {
                        temp.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
                    }
                    temp.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
                }
                else
                    temp.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
            }
            if (MenuControl._current.charIcon.ContainsKey(cData.icon))
            {
                if (cost != 0 && MenuControl._current.charIcon.ContainsKey(cData.icon + "_" + cost))
                {
                    temp.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon + "_" + cost];
                }
                else
                {
                    temp.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon];
                }
            }
            else
                temp.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];
            temp.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)cData.rarity];
            temp.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)cData.tipe];
            temp.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = cData.nama;
            temp.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(cData.title);

            //current hero level and power up
            int plusLevel = PlayerData.GetCurrent().GetCharByInvenId(tumbals[i]).plusexp / (ExpTable.GetPlusExp(cData.rarity, cData.star) / 5);
            int normalLevel = 0;
            float normalExp = 0f;
            PlayerData.GetCurrent().GetCharLevel(tumbals[i], out normalLevel, out normalExp);
            temp.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + normalLevel;
            temp.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plusLevel > 0 ? "+" + plusLevel : "";
            temp.transform.GetChild(0).GetChild(7).gameObject.SetActive(false);
        }
        // The list is sized to 250 per card, matching that spacing.
        pnlConfirmHeroList.GetComponent<RectTransform>().sizeDelta = new Vector2(250 * tumbals.Count, 432);
        pnlConfirmation.SetActive(true);
        pnlConfirmDetail.SetActive(true);

        // During tutorial sequence 5 the extra button in the confirmation panel is shown and back
        // navigation disabled; otherwise that button is hidden.
        if (MenuControl._current.currTutorialSeq == 5 && PlayerData._current.currTutorialIdx == 1)
        {
            isBackAvalaible = false;
            pnlConfirmation.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            pnlConfirmation.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.SetActive(false);//hide check btn  
        }

    }

    /// <summary>
    /// Set by ClosePowerUpEffectTutorial and consumed by the next RefreshHero.
    /// </summary>
    private bool isBackFromTutorialPowerUp = false;

    /// <summary>
    /// Fills the result panels with stats before and after the upgrade, animates them in, shrinks
    /// the confirmation cards and starts the effect sequence.
    /// </summary>
    public void BeginPowerUp()
    {
        CharacterData cData = MenuControl._current.charTemplate.GetCharByCode(PlayerData.GetCurrent().GetHeroByInvenId(HeroDetailControl.currentHeroInvenIdx).charCode);

        int lvl;
        float exp;
        PlayerData.GetCurrent().GetHeroByInvenId(HeroDetailControl.currentHeroInvenIdx).GetLevel(out lvl, out exp);

        // Before uses the exp saved by PowerUp and after uses the projected then, so the panel
        // shows the planned change, not data reloaded from the server.
        int levelBeforePlus = (now2 / (maxExp / 5));
        int levelAfterPlus = (then / (maxExp / 5));
        // Each stat is (base + growth * (level - 1)) * (1 + 0.1 * plus level), truncated: base
        // 100, growth 10 and level 5 give 140, which becomes 154 at +1 and 182 at +3.
        int ttkA = (int)((cData.STRB + (cData.STRG01 * (lvl-1))) * (1 + (levelBeforePlus * .10f)));
        int ttdA = (int)((cData.DEFB + (cData.DEFG01 * (lvl-1))) * (1 + (levelBeforePlus * .10f)));
        int ttmA = (int)((cData.HPB + (cData.HPG01 * (lvl-1))) * (1 + (levelBeforePlus * .10f)));
        // Speed ignores plus level, so its before and after values are equal.
        int ttsA = (int)(cData.SPDB + (cData.SPDG01 * (lvl-1)));

        int ttkB = (int)((cData.STRB + (cData.STRG01 * (lvl - 1))) * (1 + (levelAfterPlus * .10f)));
        int ttdB = (int)((cData.DEFB + (cData.DEFG01 * (lvl - 1))) * (1 + (levelAfterPlus * .10f)));
        int ttmB = (int)((cData.HPB + (cData.HPG01 * (lvl - 1))) * (1 + (levelAfterPlus * .10f)));
        int ttsB = (int)(cData.SPDB + (cData.SPDG01 * (lvl - 1)));

        pnlStatus.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = "" + ttkA;
        pnlStatus.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = "" + ttkB;
        pnlStatus.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "" + ttdA;
        pnlStatus.transform.GetChild(1).GetChild(4).GetComponent<Text>().text = "" + ttdB;
        pnlStatus.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = "" + ttmA;
        pnlStatus.transform.GetChild(2).GetChild(4).GetComponent<Text>().text = "" + ttmB;
        pnlStatus.transform.GetChild(3).GetChild(2).GetComponent<Text>().text = "" + ttsA;
        pnlStatus.transform.GetChild(3).GetChild(4).GetComponent<Text>().text = "" + ttsB;

        // The four stat rows start at 80% scale and pop in one after another, 0.5 s apart.
        pnlStatus.transform.GetChild(0).localScale = new Vector3(0.8f, 0.8f, 1f);
        pnlStatus.transform.GetChild(0).GetComponent<PoppingAnimationControl>().ShowSpawn(0.5f);
        pnlStatus.transform.GetChild(1).localScale = new Vector3(0.8f, 0.8f, 1f);
        pnlStatus.transform.GetChild(1).GetComponent<PoppingAnimationControl>().ShowSpawn(1f);
        pnlStatus.transform.GetChild(2).localScale = new Vector3(0.8f, 0.8f, 1f);
        pnlStatus.transform.GetChild(2).GetComponent<PoppingAnimationControl>().ShowSpawn(1.5f);
        pnlStatus.transform.GetChild(3).localScale = new Vector3(0.8f, 0.8f, 1f);
        pnlStatus.transform.GetChild(3).GetComponent<PoppingAnimationControl>().ShowSpawn(2f);

        pnlInfo.transform.GetChild(0).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)cData.tipe];        
        pnlInfo.transform.GetChild(1).GetComponent<Text>().text = "Lv. " + (lvl);
        pnlInfo.transform.GetChild(2).GetComponent<Text>().text = cData.nama + " " + (levelAfterPlus > 0 ? ("+" + levelAfterPlus) : "");
        pnlInfo.transform.GetChild(3).GetComponent<Text>().text = WordingControl.GetLocalizedString(cData.title);

        //STAR!!!
        for (int j = 0; j < 5; j++)
        {
            // Shows one star per star rank on a five-star row.
            pnlInfo.transform.GetChild(4).GetChild(j).gameObject.SetActive(j < cData.star);
        }        

        pnlConfirmDetail.SetActive(false);
        for (int i = 1; i < pnlConfirmHeroList.transform.childCount; i++)
        {
            // Each confirmation card except the template shrinks to zero over one second with an
            // ease-in-back curve.
            LeanTween.scale(pnlConfirmHeroList.transform.GetChild(i).gameObject, Vector3.zero, 1f).setEase(LeanTweenType.easeInBack);
        }
        // ShowBlast starts halfway through the card shrink.
        Invoke("ShowBlast", .5f);
    }

    /// <summary>
    /// The string parameter is ignored; setting the flag makes the next RefreshHero restore
    /// tutorial step 1, then the screen returns to hero details.
    /// </summary>
    public void ClosePowerUpEffectTutorial(string isGotoDetails)
    {
        isBackFromTutorialPowerUp = true;
        ClosePowerUpEffect(true);
    }

    /// <summary>
    /// Closes the effect and, when asked, also leaves the hero detail screen.
    /// </summary>
    public void ClosePowerUpEffect(bool isGotoDetails)
    {      
        ClosePowerUpEffect();
        if (isGotoDetails)
        {         
            HeroDetailControl._current.OnBackPressed(false);
        }            
    }

    public void ClosePowerUpEffect()
    {
        // During tutorial sequence 5 at step 1 CloseConfirmation returns early, so the
        // confirmation panel stays open while the rest is torn down.
        CloseConfirmation();
        HeroDetailControl._current.SetCharacterBack();
        pnlEffect.SetActive(false);
        MenuControl._current.mainCamera.SetActive(true);

        MenuControl._current.RefreshPlayerData();
        // The selection is cleared again so a reopened screen starts empty.
        tumbals.Clear();
        HeroDetailControl._current.ClosePowerUpPanel();
    }

    public void ShowBlast()
    {
        // Mode 0 is set on the effect control before the panel is activated.
        pnlEffect.GetComponent<PowerRankUpEffectControl>().mode = 0;
        pnlEffect.SetActive(true);
        // The hero model is moved onto the stage 0.2 s after the effect panel appears.
        Invoke("ShowPadestal", .2f);
    }

    public void ShowPadestal()
    {
        // The menu camera is turned off while the hero stands on the stage; ClosePowerUpEffect
        // turns it back on.
        MenuControl._current.mainCamera.SetActive(false);

        GameObject character = HeroDetailControl._current.character;

        // The detail screen's hero model is reparented rather than copied, so SetCharacterBack in
        // ClosePowerUpEffect is needed to return it.
        character.transform.SetParent(heroStage.transform);
        character.transform.localScale = Vector3.one * character.GetComponent<HeroControl>().realSize;
        character.transform.localPosition = Vector3.zero;
        // Rotated 180 degrees around Y and set to layer 11 together with all its descendants.
        character.transform.localEulerAngles = new Vector3(0, 180, 0);
        SetLayerRecursively(character, 11);
        heroStage.SetActive(true);
    }

    public void CloseConfirmation()
    {
        Debug.Log("close "+MenuControl._current.currTutorialSeq+" "+PlayerData._current.currTutorialIdx);
        // Tutorial sequence 5 at step 1 keeps the panel open.
        if (MenuControl._current.currTutorialSeq == 5 && PlayerData._current.currTutorialIdx == 1)
        {
            return;
        }
        pnlConfirmation.SetActive(false);
    }

    /// <summary>
    /// Sets the layer on obj and walks every descendant depth first; a null object or child is
    /// skipped.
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

    public RectTransform scroll;
    /// <summary>
    /// Works out the top visible row from the scroll position and repositions the pool while that
    /// row is away from the end.
    /// </summary>
    public void OnScrollMove(Vector2 pos)
    {
        lastScroll = scroll.anchoredPosition.y;
        // Rows are 350 high with a 22.5 offset: a scroll y of 800 gives floor(777.5 / 350) = 2.
        index = (Mathf.FloorToInt((lastScroll - 22.5f) / 350));
        if (index < 0)
            index = 0;

        // tumbalCount / 4 here is integer division, so Ceil does not round it up; the pool moves
        // only while index is below that row count minus two.
        if (index >= 0 && index < Mathf.Ceil(tumbalCount / 4) - 2)
        {
            RefreshPool();
        }
        lastIndex = index;
    }

    private int currentCardIndex;
    /// <summary>
    /// Assigns each pooled card an eligible hero by row and places it; cards outside
    /// 0..tumbalCount-1 are hidden.
    /// </summary>
    void RefreshPool()
    {
        for (int i=0; i<childNeeded; i++)
        {
            GameObject cardObj = pnlCharacterList.transform.GetChild(i + 1).gameObject;
            cardObj.SetActive(true);
            // The pool starts one row above the top visible row once index passes 1, and two rows
            // above near the end, so the 20 cards cover the visible rows: with 30 heroes (8 rows)
            // and index 5, the start is (5 - 2) * 4 = 12.
            currentCardIndex = (index * 4) + i;
            if (index > 1)
            {
                currentCardIndex = ((index-1) * 4) + i;
            }
            // Near the end the two-row shift can make indexes negative for small lists; those
            // cards fail the range check below and stay hidden.
            if (index >= Mathf.Ceil(tumbalCount / 4f)-3 && Mathf.Ceil(tumbalCount / 4f) - 3 > 0)
            {
                currentCardIndex = ((index-2) * 4) + i;
            }

            if (currentCardIndex < tumbalCount && currentCardIndex > -1)
            {
                RefreshCard(cardObj, currentCardIndex);
                // Since every shift is a multiple of four, i % 4 equals the card index modulo 4,
                // so x gives the column and y the row: card 13 is placed at y = -35 - 3 * 350 =
                // -1085.
                cardObj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((i % 4) * 245, -35 - ((currentCardIndex) / 4) * 350, 0);
            }
            else
                cardObj.SetActive(false);
        }
    }
    /// <summary>
    /// Positions in characterInventory of heroes that may be chosen, in sorted order; rebuilt by
    /// PopulateCharacterList and read by RefreshCard.
    /// </summary>
    public List<int> availableForTumbal;
    /// <summary>
    /// index here is a position in availableForTumbal; it hides the scroll index field inside this
    /// method.
    /// </summary>
    void RefreshCard(GameObject obj, int index)
    {
        
        
        // Character data is looked up by inventory position here, while the other cards look it up
        // by charCode.
        CharacterData cData = MenuControl._current.charTemplate.GetCharById(availableForTumbal[index]);

        int costume = PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].costumeid;
        for (int j = 0; j < 3; j++)
        {
            if (j < cData.star)
            {
                if (PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].transcendstat > j)
                {
                    obj.transform.GetChild(2).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[1];
                }
                else
                {
                    obj.transform.GetChild(2).GetChild(j).GetComponent<Image>().sprite = MenuControl._current.heroStarTranscend[0];
                }
                obj.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
            }
            else
                obj.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
        }
        obj.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.rarityBGs[(int)cData.rarity];

        if (MenuControl._current.charIcon.ContainsKey(cData.icon))
        {
            if (costume != 0 && MenuControl._current.charIcon.ContainsKey(cData.icon+"_"+costume))
            {
                obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon + "_" + costume];
            }
            else
            {
                obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon[cData.icon];
            }
        }
        else
            obj.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = MenuControl._current.charIcon["00"];

        obj.transform.GetChild(1).GetComponent<Image>().sprite = MenuControl._current.typeIcons[(int)cData.tipe];
        obj.transform.GetChild(3).GetComponent<Text>().text = cData.nama;
        obj.transform.GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(cData.title);

        // Plus level uses the same whole-step division as the upgraded hero's card.
        int plusLevel = PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].plusexp / (ExpTable.GetPlusExp(cData.rarity, cData.star) / 5);
        int normalLevel = 0;
        float normalExp = 0f;
        PlayerData.GetCurrent().GetCharLevel(PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId, out normalLevel, out normalExp);
        obj.transform.GetChild(5).GetComponent<Text>().text = "lv " + normalLevel;
        obj.transform.GetChild(6).GetComponent<Text>().text = plusLevel > 0 ? "+" + plusLevel : "";

        bool isInTeam = false;
        foreach (int ch in PlayerData._current.teamA)
        {
            if (ch == PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamB)
        {
            if (ch == PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamC)
        {
            if (ch == PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamDG)
        {
            if (ch == PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId)
                isInTeam = true;
        }
        foreach (int ch in PlayerData._current.teamPvP)
        {
            if (ch == PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId)
                isInTeam = true;
        }

        if (isInTeam)
        {
            obj.transform.GetChild(7).gameObject.SetActive(true);
        }
        else
            obj.transform.GetChild(7).gameObject.SetActive(false);

        if (PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].isLeader)
        {
            obj.transform.GetChild(8).gameObject.SetActive(true);
        }
        else
        {
            obj.transform.GetChild(8).gameObject.SetActive(false);
        }

        // The selected overlay follows tumbals, so cards scrolled back into view show whether
        // their hero is chosen.
        obj.transform.GetChild(10).gameObject.SetActive(tumbals.Contains(PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId));
        // The listener passes the hero's inventory id, not its list position, to SetTumbal.
        SetTumbalListener(obj.GetComponent<Button>(), PlayerData.GetCurrent().characterInventory[availableForTumbal[index]].invenId);
    }
}
