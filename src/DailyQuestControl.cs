/*
 * Drives a two-tab panel of daily quests and achievements. Enabling it fetches daily quest data
 * through PlayerData, and the success callback rebuilds the scroll list for the current tab by
 * cloning template cards kept as the list's first two children. Each card's state comes from
 * matching completion records in PlayerData, and cards that are done but unclaimed get a claim
 * button. A claim stores its id in a field, then sends the request with a retry callback
 * registered on MenuControl, and ClaimSuccess reads that field back to decide which reward popups
 * to show. Update redraws the day-change countdown bar and label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestControl : MonoBehaviour
{
    /// <summary>
    /// Set to the most recently enabled instance in OnEnable; it is not cleared when the panel is
    /// disabled.
    /// </summary>
    public static DailyQuestControl _current;

    public GameObject pnlQuestList;
    /// <summary>
    /// Panel for the overall daily completion reward; its progress reads the daily completion
    /// record with id 5 against the requirement of quests[4].
    /// </summary>
    public GameObject pnlCOmppletion;
    public GameObject btnClaimCompletion;
    public GameObject pnlCountDown;

    /// <summary>
    /// Tab buttons indexed like currTab; RefreshList makes the selected one non-interactable and
    /// the others interactable.
    /// </summary>
    public GameObject[] tabs;
    public int[] claimedReward;

    public Sprite imgDone;
    public Sprite imgNormal;

    /// <summary>
    /// 0 shows daily quests; any other value shows achievements.
    /// </summary>
    public int currTab;

    public Sprite cocoN;
    public Sprite gunduN;
    public Sprite heroN;

    public GameObject pnlFooter;

    public GameObject notifAchievement;
    public GameObject notifQuest;

    /// <summary>
    /// Quest id being claimed, as passed by a card's claim button (list position plus one), kept so
    /// ClaimQuest can be retried with the same value and ClaimSuccess can look the rewards up.
    /// </summary>
    int claimedQuest;
    /// <summary>
    /// Achievement id being claimed; -1 means the last claim was a daily quest, which is how
    /// ClaimSuccess picks its branch.
    /// </summary>
    int claimedAchievement = -1;

    void Start()
    {
    }

    void Update()
    {
        // Escape closes the panel only while the shop panel is not showing.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if(!MenuControl._current.pnlShop.activeSelf)
            this.gameObject.SetActive(false);
        }

        // Bar width is the seconds left until day change over the 86400 seconds in a day, times
        // 500; with 43200 seconds left it is 250 wide.
        pnlCountDown.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(500f * PlayerData._current.timeToDayChange / 86400f, 80);
        var str = new System.Text.StringBuilder();
        // Whole seconds are split into hours and leftover minutes, so 5430 seconds reads as 1H
        // 30M.
        var time = Mathf.FloorToInt(PlayerData._current.timeToDayChange);
        str.Append(time / 3600).Append("H ").Append((time % 3600) / 60).Append("M");

        pnlCountDown.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = str.ToString();
    }

    void OnEnable()
    {
        AnalyticsHelper.MenuAccess("Quest");

        // Reset to the first tab each time the panel opens, before the data request returns.
        _current = this;
        currTab = 0;
        GetLists();
    }

    public void GetLists()
    {

        // Registers this method as the retry target so MenuControl's error handling can issue the
        // same request again.
        MenuControl._current.SetErrorCallback(GetLists);
        PlayerData.GetCurrent().GetDailyQuest(SuccessGetData, MenuControl._current.ShowError);
    }

    void SuccessGetData(string result)
    {
        MenuControl._current.DismissLoading();

        // Rebuilds whichever tab is selected at the time the data arrives.
        RefreshList(currTab);
    }

    public void CloseDailyQuest()
    {
        // Hides the panel and brings back the currency bar after a 0.4 second delay.
        LeanTween.delayedCall(0.4f, () =>
        {
            this.gameObject.SetActive(false);
            MenuControl._current.pnlCurrency.SetActive(true);
        });
    }

    void RefreshList(int currTab)
    {
        // Badge objects on both tabs follow PlayerData flags whichever tab is being drawn.
        notifQuest.SetActive(PlayerData._current.isQuestDone);
        notifAchievement.SetActive(PlayerData._current.isAchievementDone);

        this.currTab = currTab;

        // Removes previously generated cards from the end down, keeping children 0 and 1, which
        // are the quest and achievement templates cloned below.
        for (var i = pnlQuestList.transform.childCount - 1; i > 1; i--)
        {
            Destroy(pnlQuestList.transform.GetChild(i).gameObject);
        }

        if (currTab == 0)
        {
            pnlFooter.SetActive(true);
            var item = pnlQuestList.transform.GetChild(0).gameObject;
            var done = 0;
            // Every quest except the last entry in the list gets a card; cards sit 462 units
            // apart, so the third quest (i = 2) is placed at x = 924.
            for (var i = 0; i < MenuControl._current.dailyQuestList.dailyQs.quests.Count - 1; i++)
            {
                var quest = MenuControl._current.dailyQuestList.dailyQs.quests[i];
                var item2 = GameObject.Instantiate(item);
                item2.transform.SetParent(pnlQuestList.transform);
                item2.transform.localScale = Vector3.one;
                item2.transform.localEulerAngles = Vector3.zero;
                item2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1f * i * 462, 0f, 0f);

                // Localization keys use the list position, not the quest id: i = 0 gives
                // QUEST_NAME_01.
                item2.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString(string.Format("QUEST_NAME_{0:00}", i+1));
                // One reward is shown per card: koko wins over gundu, and a quest with neither
                // shows the hero icon with a count of 1.
                if (quest.koko > 0)
                {
                    item2.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = cocoN;
                    item2.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "" + quest.koko;
                }
                else if (quest.gundu > 0)
                {
                    item2.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = gunduN;
                    item2.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "" + quest.gundu;
                }
                else
                {
                    item2.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = heroN;
                    item2.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "1";
                }
                item2.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString(string.Format("QUEST_DESC_{0:00}", i + 1));

                PlayerData.QuestCompletion completion = null;
                // There is no break, so if several records share the id the last one is used.
                foreach (var qc in PlayerData.GetCurrent().dailyCompletion)
                {
                    if (qc.id == quest.id)
                    {
                        completion = qc;
                    }
                }

                // Children 3, 4 and 5 are the progress, claim-button and claimed views, and one of
                // them is turned on per state; no record means no progress yet.
                if (completion == null)
                {
                    item2.transform.GetChild(3).gameObject.SetActive(true);
                    item2.transform.GetChild(4).gameObject.SetActive(false);
                    item2.transform.GetChild(5).gameObject.SetActive(false);

                    item2.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "0/" + quest.requirement;
                    item2.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text = "0/" + quest.requirement;
                    item2.transform.GetChild(3).GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(0, 80);
                }
                else if (completion.isClaimed)
                {
                    done ++;
                    item2.GetComponent<Image>().sprite = imgDone;

                    item2.transform.GetChild(3).gameObject.SetActive(false);
                    item2.transform.GetChild(4).gameObject.SetActive(false);
                    item2.transform.GetChild(5).gameObject.SetActive(true);

                }
                else
                {
                    item2.GetComponent<Image>().sprite = imgNormal;

                    if (completion.isDone)
                    {
                        item2.transform.GetChild(3).gameObject.SetActive(false);
                        item2.transform.GetChild(4).gameObject.SetActive(true);
                        item2.transform.GetChild(5).gameObject.SetActive(false);

                        // The claim id is the list position plus one rather than quest.id;
                        // ClaimSuccess subtracts one to index the quest list again.
                        SetClaimRewardListener(item2.transform.GetChild(4).GetComponent<Button>(), i + 1);
                    }
                    else
                    {
                        item2.transform.GetChild(3).gameObject.SetActive(true);
                        item2.transform.GetChild(4).gameObject.SetActive(false);
                        item2.transform.GetChild(5).gameObject.SetActive(false);
                        item2.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "" + completion.current + "/" + quest.requirement;
                        item2.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text = "" + completion.current + "/" + quest.requirement;
                        // The fill ratio is capped at 1, so 3 of 5 gives a width of 180 and 7 of 5
                        // still gives 300.
                        item2.transform.GetChild(3).GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(((1f * completion.current / quest.requirement) < 1f ? (1f * completion.current / quest.requirement) : 1) * 300, 80);
                    }
                }

                //COMPLETION

                completion = null;
                // This block sits inside the quest loop, so the completion panel is rewritten on
                // each pass and left untouched when the loop makes no passes.
                foreach (var qc in PlayerData.GetCurrent().dailyCompletion)
                {
                    if (qc.id == 5)
                    {
                        completion = qc;
                    }
                }

                if (completion != null)
                {
                    // The completion target is read from quests[4] by fixed position, while the
                    // progress comes from the record with id 5.
                    quest = MenuControl._current.dailyQuestList.dailyQs.quests[4];
                    Debug.Log("" + completion.current + " " + quest.requirement);
                    // Bar width is 500 times progress over requirement, so 2 of 4 gives 250.
                    pnlCOmppletion.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(500f * completion.current / quest.requirement, 80);

                    if (completion.isClaimed)
                    {
                        pnlCOmppletion.transform.GetChild(1).GetComponent<Button>().interactable = false;
                        pnlCOmppletion.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "COLLECTED";
                    }
                    else if (completion.isDone ||
                        completion.current == 4)
                    {
                        // Collect becomes pressable when the record is done or its progress equals
                        // 4, even if isDone is not set.
                        pnlCOmppletion.transform.GetChild(1).GetComponent<Button>().interactable = true;
                        pnlCOmppletion.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "COLLECT";
                    }
                    else
                    {
                        pnlCOmppletion.transform.GetChild(1).GetComponent<Button>().interactable = false;
                        pnlCOmppletion.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "COLLECT";
                    }

                    // The percentage is rounded up, so 1 of 3 shows 34%.
                    pnlCOmppletion.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = "" + Mathf.CeilToInt(completion.current * 100f / quest.requirement) + "%";
                }
                else
                {
                    // Without a record the bar has zero width and the button stays disabled.
                    pnlCOmppletion.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2((0f / quest.requirement), 80);
                    pnlCOmppletion.transform.GetChild(1).GetComponent<Button>().interactable = false;
                    pnlCOmppletion.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "COLLECT";
                    pnlCOmppletion.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = "0%";
                }

                item2.SetActive(true);
            }

            // Content width fits the cards laid out above: 462 for each quest shown, one fewer
            // than the list count.
            pnlQuestList.GetComponent<RectTransform>().sizeDelta = new Vector2(462 * (MenuControl._current.dailyQuestList.dailyQs.quests.Count - 1), 750);
        }
        else
        {
            pnlFooter.SetActive(false);
            // achieveGroup is the group id being drawn, current counts the achievements of that
            // group handled before its card, and skip stops further cards once the group has one.
            var achieveGroup = 0;
            var current = 0;
            var skip = false;
            var item = pnlQuestList.transform.GetChild(1).gameObject;
            for (var i = 0; i < MenuControl._current.achievementList.achievements.achievements.Count; i++)
            {
                var achieve = MenuControl._current.achievementList.achievements.achievements[i];
                PlayerData.AchievementCompletion completion = null;
                foreach (var qc in PlayerData.GetCurrent().achievementCompletion)
                {
                    if (achieve.id == qc.id)
                    {
                        completion = qc;
                    }
                }

                // A new group starts only when groupid rises above the last one seen, so the list
                // has to be ordered by ascending groupid; a lower id is treated as part of the
                // current group.
                if (achieveGroup < achieve.groupid)
                {
                    achieveGroup = achieve.groupid;
                    skip = false;
                    current = 0;
                }
          
                if (skip)
                    continue;

                // Each group shows one card: its first achievement that is missing a record or is
                // unclaimed, or else its last member, so a fully claimed group shows its final
                // tier as collected. The i == Count - 1 test is evaluated before the i + 1 lookup,
                // so the last element never reads past the list.
                if ((completion == null) || !completion.isClaimed || i == MenuControl._current.achievementList.achievements.achievements.Count - 1 || MenuControl._current.achievementList.achievements.achievements[i + 1].groupid != achieve.groupid)
                {
                    var item2 = GameObject.Instantiate(item);
                    item2.transform.SetParent(pnlQuestList.transform);
                    item2.transform.localScale = Vector3.one;
                    item2.transform.localEulerAngles = Vector3.zero;
                    // Cards are placed by group id, not by how many cards were made: group 1 at x
                    // = 0, group 3 at x = 924.
                    item2.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1f * (achieveGroup - 1) * 462, 0f, 0f);

                    // Keys use the achievement's list position plus one, like the quest cards.
                    item2.transform.GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString(string.Format("ACHIEVE_NAME_{0:00}", i + 1));
                    if (MenuControl._current.achievementIcons.ContainsKey(achieve.icon))
                    {
                        item2.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.achievementIcons[achieve.icon];
                    }
                    else
                    {
                        // Icons missing from the lookup fall back to the 00 entry.
                        item2.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.achievementIcons["00"];
                    }
                    item2.transform.GetChild(2).GetComponent<Text>().text = WordingControl.GetLocalizedString(string.Format("ACHIEVE_DESC_{0:00}", i + 1));
                    // The #,0 format adds group separators, so 12500 shows as 12,500 under an
                    // English culture.
                    item2.transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Text>().text =  string.Format("{0:#,0}",achieve.gundu);
                    item2.transform.GetChild(3).GetChild(2).GetChild(0).GetComponent<Text>().text = string.Format("{0:#,0}",achieve.koko);

                    // Up to five tier pips, shown only for groups of more than one member, one per
                    // member, with pips up to and including the current index lit; with numInGroup
                    // 3 and current 1, pips 0 and 1 are lit, pip 2 is grey and pips 3 and 4 are
                    // hidden.
                    for (var j = 0; j < 5; j++)
                    {
                        if (j < achieve.numInGroup && achieve.numInGroup > 1)
                        {
                            item2.transform.GetChild(1).GetChild(1).GetChild(j).gameObject.SetActive(true);

                            if (j <= current)
                            {
                                item2.transform.GetChild(1).GetChild(1).GetChild(j).GetComponent<Image>().color = new Color(48f / 255, 197f / 255, 244f / 255);
                            }
                            else
                            {
                                item2.transform.GetChild(1).GetChild(1).GetChild(j).GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f);
                            }
                        }
                        else
                        {
                            item2.transform.GetChild(1).GetChild(1).GetChild(j).gameObject.SetActive(false);
                        }
                    }

                    // On achievement cards children 4, 5 and 6 are the progress, claim-button and
                    // claimed views.
                    if (completion == null)
                    {
                        item2.transform.GetChild(4).gameObject.SetActive(true);
                        item2.transform.GetChild(5).gameObject.SetActive(false);
                        item2.transform.GetChild(6).gameObject.SetActive(false);

                        item2.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = "0/" + achieve.requirement;
                        item2.transform.GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text = "0/" + achieve.requirement;
                        item2.transform.GetChild(4).GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(0, 80);
                    }
                    else if (completion.isClaimed)
                    {
                        item2.GetComponent<Image>().sprite = imgDone;

                        item2.transform.GetChild(4).gameObject.SetActive(false);
                        item2.transform.GetChild(5).gameObject.SetActive(false);
                        item2.transform.GetChild(6).gameObject.SetActive(true);

                    }
                    else
                    {
                        item2.GetComponent<Image>().sprite = imgNormal;

                        if (completion.isDone)
                        {
                            item2.transform.GetChild(4).gameObject.SetActive(false);
                            item2.transform.GetChild(5).gameObject.SetActive(true);
                            item2.transform.GetChild(6).gameObject.SetActive(false);

                            // Achievements are claimed by their own id, unlike quests.
                            SetClaimRewardListener(item2.transform.GetChild(5).GetComponent<Button>(), achieve.id, true);
                        }
                        else
                        {
                            item2.transform.GetChild(4).gameObject.SetActive(true);
                            item2.transform.GetChild(5).gameObject.SetActive(false);
                            item2.transform.GetChild(6).gameObject.SetActive(false);

                            item2.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = "" + completion.current + "/" + achieve.requirement;
                            item2.transform.GetChild(4).GetChild(1).GetChild(0).GetComponent<Text>().text = "" + completion.current + "/" + achieve.requirement;
                            // Bar width is 300 times progress over requirement, so 40 of 100 gives
                            // 120.
                            item2.transform.GetChild(4).GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(1f * completion.current / achieve.requirement * 300, 80);
                        }
                    }

                    item2.SetActive(true);
                    // Marks the group as having its card, so its later members are skipped until a
                    // higher group id appears.
                    skip = true;
                }

                // Counts each member reached before the card, claimed ones included, which gives
                // the tier index used for the pips.
                current++;
            }

            Debug.Log("idx" + achieveGroup);
            // Width uses the highest group id reached, matching the group-based card positions.
            pnlQuestList.GetComponent<RectTransform>().sizeDelta = new Vector2(462 * achieveGroup, 750);
        }

        for (var i = 0; i < tabs.Length; i++)
        {
            if (i == currTab)
            {
                tabs[i].GetComponent<Button>().interactable = false;
            }
            else
            {
                tabs[i].GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Each listener captures its own id argument, so buttons on different cards claim different
    /// entries.
    /// </summary>
    void SetClaimRewardListener(Button btn, int id, bool isAchievement = false)
    {
        if (!isAchievement)
        {
            btn.onClick.AddListener(() =>
            {
                ClaimReward(id);
            });
        }
        else
        {
            btn.onClick.AddListener(() =>
            {
                ClaimRewardAchievement(id);
            });

        }
    }

    public void ClaimReward(int id)
    {
        // Reset to -1 so ClaimSuccess treats the result as a quest claim.
        claimedAchievement = -1;
        claimedQuest = id;
        ClaimQuest();

    }

    public void ClaimRewardAchievement(int id)
    {
        // claimedQuest keeps its old value; it is read only on the quest branch.
        claimedAchievement = id;
        ClaimAchievement();
    }

    void ClaimAchievement()
    {
        // Registers itself as the retry target; because the id lives in a field, a retry resends
        // the same claim.
        MenuControl._current.SetErrorCallback(ClaimAchievement);
        PlayerData._current.ClaimAchievement(claimedAchievement, ClaimSuccess, MenuControl._current.ShowError);
    }

    void ClaimQuest()
    {
        MenuControl._current.SetErrorCallback(ClaimQuest);
        PlayerData._current.ClaimDailyQuest(claimedQuest, ClaimSuccess, MenuControl._current.ShowError);
    }

    void ClaimSuccess(string result)
    {
        Debug.Log("claimSuccess");
        // Loading is dismissed and player data refreshed before any reward popup is queued.
        MenuControl._current.DismissLoading();
        MenuControl._current.RefreshPlayerData();

        if (claimedAchievement >= 0)
        {
            AchievementData achievement = null;
            // There is no break, so the last matching achievement is used.
            foreach (var a in MenuControl._current.achievementList.achievements.achievements)
            {
                if (a.id == claimedAchievement)
                {
                    achievement = a;
                }
            }

            if(achievement!=null)
                MenuControl._current.ReportAchievement(achievement.gid);

            // One popup per non-zero reward, labelled MARBLE for gundu and KOKO for koko, and
            // OpenGetItem then shows them.
            if (achievement.gundu > 0)
                MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("MARBLE", achievement.gundu, false);

            if (achievement.koko > 0)
                MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("KOKO", achievement.koko, false);

            MenuControl._current.OpenGetItem();
        }
        else if (result.Length > 1)
        {
            // Quest results are handled only when longer than one character: the final character
            // is dropped and the rest is tried as a character code, so a result of abc7 looks up
            // abc.
            var code = result.Substring(0, result.Length - 1);
            var data = MenuControl._current.charTemplate.GetCharByCode(code);

            if (data != null)
            {

                // A code that names a character marks the record with id 5 as claimed locally and
                // shows the gacha reveal instead of item popups.
                foreach (var qc in PlayerData.GetCurrent().dailyCompletion)
                {
                    if (qc.id == 5)
                    {
                        qc.isClaimed = true;
                    }
                }
                MenuControl._current.isQuest = true;
                MenuControl._current.ShowOpenedGacha(code);
            }
            else
            {
                // Otherwise the rewards come from the quest list at claimedQuest - 1, undoing the
                // plus one added when the button was wired; both a koko and a gundu popup can
                // appear.
                if (MenuControl._current.dailyQuestList.dailyQs.quests[claimedQuest - 1].koko > 0)
                    MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("KOKO", MenuControl._current.dailyQuestList.dailyQs.quests[claimedQuest - 1].koko, false);

                if (MenuControl._current.dailyQuestList.dailyQs.quests[claimedQuest - 1].gundu > 0)
                    MenuControl._current.pnlGotItem.GetComponent<ItemGetPopupController>().ItemGetPopUp("MARBLE", MenuControl._current.dailyQuestList.dailyQs.quests[claimedQuest - 1].gundu, false);

                MenuControl._current.OpenGetItem();
            }
        }
    }

    public void ChangeTab(int tab)
    {
        // Rebuilds at once from the data already loaded, without a new request.
        currTab = tab;
        RefreshList(currTab);
    }
}
