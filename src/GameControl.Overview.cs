/*
 * Builds and animates the post-battle overview screen in a chain of LeanTween stages: player level
 * bar and hero cards, hero exp bars, a gold counter, up to three loot cards, then the closing
 * panel animations. Each stage is a delayedCall whose OnComplete starts the next, and the shared
 * sectDelay field sets how long each stage waits for the one before to finish. The goTo argument
 * chooses the first stage that actually runs; earlier stages are passed through with zero delay.
 * The method also applies the battle's exp to surviving heroes and picks which exit and next-stage
 * buttons are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class GameControl : MonoBehaviour {

    /// <summary>
    /// goTo 0 runs every stage; 1, 2 or 3 pass through the hero-exp, gold or loot stages without
    /// doing their work and with zero delay. Hero cards and the player bar are filled only when
    /// goTo is 0, so a later entry assumes they are already on screen.
    /// </summary>
    public void ShowOverview(int goTo = 0) {
        overviewStart = Time.time;
        // The tutorial popup at index 5 appears only on the first tutorial level while the
        // tutorial is on, whatever goTo is.
        if (isTutorial && currLvl == 0 && isTutorialOn) {
            pnlTutorial.SetActive(true);
            tutorials[5].SetActive(true);
        }

        if (goTo == 0) {
            currentOverview = 0;
            sectDelay = 0;
            isOVerview = true;
            // The analytics level label is the level number with a "T" prefix for tutorial runs,
            // so tutorial level 3 reports "T3" and normal level 3 reports "3".
            AnalyticsHelper.LevelComplete((isTutorial ? "T" : string.Empty) + currLvl, star);

            // With no user id the overview is dropped and the game returns to the menu. Because of
            // the early return, no panel is switched and no exp is granted, though overviewStart
            // and the analytics event are already recorded.
            if (PlayerData.GetCurrent().userid == null || PlayerData.GetCurrent().userid.Length == 0) {
                GoToMenu();
                return;
            }

            pnlVictory.SetActive(false);
            pnlGameUI.SetActive(false);
            pnlOverview.SetActive(true);
            // currLvl is zero-based, so the title reads one higher: currLvl 0 shows "STAGE 1".
            pnlOverviewStageName.transform.GetChild(1).GetComponent<Text>().text = "STAGE " + (currLvl + 1);

            // sectDelay goes from 0 to 1, so the hero-exp stage starts one second after this
            // setup.
            sectDelay++;

            int lv = 0;
            float exp = 0;
            int lvAwal = 0;
            float expAwal = 0;
            // The first call gives the level and bar fraction from stored exp. The second adds
            // playerExp, this battle's gain, into lvAwal/expAwal. For example, 950 stored plus 100
            // gained could give lv 4 and lvAwal 5.
            ExpTable.GetPlayerLevel((int)PlayerData.GetCurrent().playerExp, ref lv, ref exp);
            ExpTable.GetPlayerLevel((int)PlayerData.GetCurrent().playerExp + playerExp, ref lvAwal, ref expAwal);

            currentPlayerLv = lv;

            // On a level-up the bar starts empty and the label shows the new level, so it fills
            // from 0 to the new fraction and never rolls back from the old one.
            if (lvAwal > lv) {
                exp = 0;
                currentPlayerLv = lvAwal;
            }

            // SetPct sets the starting fill at once, then AnimateTo runs it to the post-battle
            // fraction over one second.
            pnlOverview.transform.GetChild(2).GetChild(2).GetComponent<ExpBarControl>().SetPct(exp);
            pnlOverview.transform.GetChild(2).GetChild(2).GetComponent<ExpBarControl>().AnimateTo(expAwal, 1f);
            pnlOverview.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = PlayerData.GetCurrent().username;

            ExpTable.GetPlayerLevel((int)PlayerData.GetCurrent().playerExp, ref lv, ref exp);
            pnlOverview.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "LV:" + currentPlayerLv;

            // The "no item" text is hidden as soon as any loot exists. The loot stage checks this
            // again for entries made with goTo of 1 or 2.
            if (loot.Count > 0)
                txtNoItem.SetActive(false);

            // The gold counter starts at "0" because the gold stage counts up from 0. With goTo of
            // 2 or more it stays at 0.
            txtGundu.text = "0";
            txtGunduBonus.gameObject.SetActive(false);
        }


        // teamaddeddelay collects how long the hero-exp animations need. The hero-exp stage copies
        // it into sectDelay so the gold stage waits for the bars.
        float teamaddeddelay = 0f;
        // team holds inventory ids for three slots. A negative id marks an empty slot.
        int[] team = PlayerData.GetCurrent().GetTeam();
        #region pengisian hero stat
        for (int i = 0; i < 3; i++) {
            if (goTo == 0) {
                GameObject slot = null;
                GameObject extras = null;
                slot = pnlTeamMembers[i];
                extras = pnlTeamExtras[i];
                // A filled slot shows the front card and full hero details. An empty slot shows
                // the card back and hides its exp bar.
                if (team[i] >= 0) {
                    slot.GetComponent<Image>().sprite = _current.heroCardFront;
                    slot.transform.GetChild(0).gameObject.SetActive(true);

                    // The inventory entry gives charCode and costume, and the static CharacterData
                    // for that code gives star count, rarity, type, name and icon.
                    CharacterData ct = _current.charList.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode);

                    int currCosIdx = PlayerData.GetCurrent().GetCharByInvenId(team[i]).costumeid;

                    // Of the three star images, only the first ct.star are shown. Stars whose
                    // index is below transcendstat use the transcend sprite, so star 3 with
                    // transcendstat 1 shows one transcend star and two normal ones.
                    for (int j = 0; j < 3; j++) {
                        if (j < ct.star) {
                            if (PlayerData.GetCurrent().GetCharByInvenId(team[i]).transcendstat > j)
                                slot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = _current.heroStarTranscend[1];
                            else
                                slot.transform.GetChild(0).GetChild(1).GetChild(j).GetComponent<Image>().sprite = _current.heroStarTranscend[0];
                            slot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(true);
                        } else {
                            slot.transform.GetChild(0).GetChild(1).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                    // Icon lookup tries the costume icon (icon + "_" + costume id, or the base
                    // icon when the costume is 0), then the base icon, then the "00" default when
                    // the base icon is unknown.
                    if (_current.charIcons.ContainsKey(ct.icon)) {
                        if (charIcons.ContainsKey(ct.icon + (currCosIdx == 0 ? string.Empty : "_" + currCosIdx)))
                            slot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = _current.charIcons[ct.icon + (currCosIdx == 0 ? string.Empty : "_" + currCosIdx)];
                        else
                            slot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = _current.charIcons[ct.icon];
                    } else {
                        slot.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = _current.charIcons["00"];
                    }
                    // rarity and tipe are cast straight to indexes, so bgCharRarity and
                    // CharTypeIcons must be ordered like their enums.
                    slot.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = _current.bgCharRarity[(int)ct.rarity];
                    slot.transform.GetChild(0).GetChild(2).GetComponent<Image>().sprite = _current.CharTypeIcons[(int)ct.tipe];
                    slot.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = ct.nama;
                    slot.transform.GetChild(0).GetChild(4).GetComponent<Text>().text = WordingControl.GetLocalizedString(ct.title);
                    // The leader badge follows the inventory entry's isLeader flag.
                    slot.transform.GetChild(0).GetChild(7).gameObject.SetActive(PlayerData.GetCurrent().GetCharByInvenId(team[i]).isLeader);

                    // plusExp is plusexp counted in fifths of the GetPlusExp value, using integer
                    // division. If GetPlusExp returns 100, the step is 20, and a plusexp of 45
                    // shows as "+2". A value of 0 leaves the label empty.
                    int plusExp = PlayerData.GetCurrent().GetCharByInvenId(team[i]).plusexp / (ExpTable.GetPlusExp(ct.rarity, ct.star) / 5);
                    int lvlChar = 0;
                    float exData = 0;
                    float req = 0;
                    float has = 0;

                    PlayerData.GetCurrent().GetCharLevel(team[i], out lvlChar, out exData);
                    // The level is taken from exp, which does not yet include this battle's gain,
                    // so the card shows the level before this battle. expGet is only refreshed to
                    // expGain in the animation callback.
                    ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode,
                        PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp, out lvlChar, out req, out has);

                    // req becomes the exp width of the current level: the table value at lvlChar
                    // minus the one before. With table[1]=100 and table[2]=300, level 2 has req
                    // 200. lvlChar must be at least 1 for the index to be valid.
                    req = ExpTable.GetTable(ct.star)[lvlChar] - ExpTable.GetTable(ct.star)[lvlChar - 1];

                    slot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvlChar;
                    slot.transform.GetChild(0).GetChild(6).GetComponent<Text>().text = plusExp > 0 ? "+" + plusExp : string.Empty;
                    // The gain label shows expGain even for a hero who died. The dead check below
                    // hides that whole exp block.
                    extras.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = expGain.ToString();
                    // The bar fraction is has / req. With has 50 and req 200 the bar is a quarter
                    // full.
                    extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = has / req;
                    Debug.Log("isinya begini " + ((has - expGain) / req) + " curr " + has + " expgain " + expGain + " req " + req);
                    #region show dead
                    // A hero in deadHeroes gets a darkened overlay, has its death marker shown,
                    // and has its exp block hidden. That hidden block is what later decides
                    // whether exp is granted and animated.
                    for (int j = 0; j < deadHeroes.Count; j++) {
                        if (deadHeroes[j].charInvenidx == team[i]) {
                            extras.transform.GetChild(1).GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
                            extras.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
                            extras.transform.GetChild(0).gameObject.SetActive(false);
                        }
                    }
                    #endregion
                    // Exp is granted only while the exp block is still active, which means only to
                    // heroes not found in deadHeroes. The dead check must therefore run first.
                    if (extras.transform.GetChild(0).gameObject.activeSelf)
                        PlayerData.GetCurrent().AddCharacterExp(PlayerData.GetCurrent().GetTeam()[i], expGain);
                } else {
                    // Child 1 of the empty card is switched on, and its exp block is hidden so the
                    // hero-exp stage skips it.
                    slot.GetComponent<Image>().sprite = _current.heroCardBack;
                    slot.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                    extras.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
        // overviewInit is set whatever goTo is, once the cards are filled or passed over.
        overviewInit = true;
        #endregion
        #region pengisian exp hero
        // Stage 1 (hero exp) waits sectDelay when it runs, or 0 when goTo is 1 or more. Each
        // nested stage uses the id of its number through setId.
        LeanTween.delayedCall(goTo < 1 ? sectDelay : 0, delegate () {
        })
            .setId(1, 1)
            .setOnComplete(delegate () {
                if (goTo < 1) {
                    for (int i = 0; i < 3; i++) {
                        GameObject slot = null;
                        GameObject extras = null;
                        slot = pnlTeamMembers[i];
                        extras = pnlTeamExtras[i];
                        if (team[i] >= 0) {
                            // expGet is a shared field reset for each hero to the battle's gain
                            // and set to 0 for a dead hero. Each closure below reads it only while
                            // this loop runs.
                            expGet = expGain;
                            #region set dead
                            for (int j = 0; j < deadHeroes.Count; j++) {
                                if (deadHeroes[j].charInvenidx == team[i]) {
                                    expGet = 0;
                                }
                            }
                            #endregion
                            CharacterData ct = _current.charList.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode);
                            int plusExp = PlayerData.GetCurrent().GetCharByInvenId(team[i]).plusexp / (ExpTable.GetPlusExp(ct.rarity, ct.star) / 5);

                            int lvl = 0;
                            float ex = 0;
                            float req = 0;
                            float has = 0;

                            // The level is read from the stored exp minus expGet. For a dead hero
                            // expGet is 0, so the stored value is used unchanged.
                            PlayerData.GetCurrent().GetCharLevel(team[i], out lvl, out ex);
                            ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode,
                                PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp - expGet, out lvl, out req, out has);

                            // req is again the width of that starting level, so has / req is where
                            // the bar begins.
                            req = ExpTable.GetTable(ct.star)[lvl] - ExpTable.GetTable(ct.star)[lvl - 1];

                            Debug.Log(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode + " level nao " + lvl + " exp nao " + ex + " curr exp " + has + " reqexp " + req);
                            // Only heroes whose exp block is still visible (filled and alive) get
                            // a bar animation.
                            if (extras.transform.GetChild(0).gameObject.activeSelf) {
                                int levelup = 0, currlv = 0;
                                float target = 0;
                                float targetx = 0, in1 = 0, in2 = 0, startVal = 0, endVal = 0, reqNext = 0;

                                // A gain that reaches or passes the end of the level switches to
                                // the level-up path. There, the level, in-level exp (in2) and
                                // level width (reqNext) are read from the full stored exp.
                                if ((has + expGet) / req >= 1) {
                                    ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode,
                                        PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp, out levelup, out reqNext, out in2);
                                    reqNext = ExpTable.GetTable(ct.star)[levelup] - ExpTable.GetTable(ct.star)[levelup - 1];
                                    currlv = lvl;
                                    Debug.Log("level up " + levelup);
                                    Debug.Log("currlv " + currlv);
                                    // After this subtraction, levelup is the number of levels
                                    // gained, so going from 4 to 6 gives 2. target is the fill on
                                    // the final level.
                                    levelup -= lvl;
                                    target = in2 / reqNext;
                                } else {
                                    // Without a level-up, the bar only moves forward within the
                                    // level. has 50, expGet 50 and req 200 give a target of 0.5.
                                    target = (has + expGet) / req;
                                }

                                // levelup stays 0 if the ratio was below 1, or if the full-exp
                                // level equals the starting level. In both cases the single-tween
                                // branch below runs toward target.
                                if (levelup > 0) {
                                    // Each level plays one tween segment. Segment 0 fills the rest
                                    // of the starting level, middle segments fill 0 to 1, and the
                                    // last fills 0 to target. Example with has/req 0.5, one level
                                    // gained and target 0.4: segment 0 runs 0.5→1 over 0.75 s,
                                    // then segment 1 runs 0→0.4 over 0.85 s after a 0.75 s delay.
                                    for (int j = 0; j <= levelup; j++) {
                                        endVal = 1;
                                        if (j > 0) {
                                            startVal = 0;
                                            if (j == levelup) {
                                                endVal = target;
                                            }
                                            // A full segment after the first lasts 1.25 s. The
                                            // last one is shortened by its own end fill, 1.25 −
                                            // in2/reqNext.
                                            in1 = 1.25f;
                                            if (j == levelup)
                                                in1 = 1.25f - (in2 / reqNext);
                                            // Segment j starts once the first segment ends (1.25 −
                                            // has/req) plus 1.5 s for every full segment before
                                            // it.
                                            targetx = 1.25f - (has / req) + ((j - 1) * 1.5f);

                                            // teamaddeddelay keeps the largest segment start delay
                                            // across heroes, and that becomes the wait before the
                                            // gold stage.
                                            if (teamaddeddelay < targetx) {
                                                teamaddeddelay = targetx;
                                            }
                                        } else {
                                            // The first segment has no delay. Its length is scaled
                                            // to the part of the bar still empty, so it fills at
                                            // the same rate as a full 1.25 s segment.
                                            in1 = 1.25f - (has / req);
                                            targetx = 0;
                                            startVal = has / req;
                                        }

                                        Debug.Log("from " + startVal + " to " + endVal);
                                        LeanTween.value(gameObject, startVal, endVal,
                                            in1)
                                            .setDelay(targetx)
                                            .setOnUpdate(delegate (float val) {
                                                // Every segment drives the same bar image, so
                                                // segments show one after another only because of
                                                // their staggered delays.
                                                extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = (float)val;
                                            })
                                            .setOnComplete(delegate () {
                                                // currlv is captured by every segment of this hero,
                                                // so it counts the levels shown so far. Each segment
                                                // that ends below lvl + levelup plays the card
                                                // animation and, after it, adds one to the shown
                                                // level and pulses the level text.
                                                if (currlv < lvl + levelup) {
                                                    slot.GetComponent<ImageAnimation>().StartAnimation(false);
                                                    LeanTween.delayedCall(slot.GetComponent<ImageAnimation>().animationTime, delegate () {
                                                        currlv++;
                                                        slot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + currlv;
                                                        slot.transform.GetChild(0).GetChild(5).GetComponent<ImageAnimation>().StartAnimation(false);
                                                    });
                                                    // Child 2 of the extras is shown during the level-up
                                                    // effect and hidden again when the label fades out.
                                                    extras.transform.GetChild(2).gameObject.SetActive(true);
                                                    LeanTween.delayedCall(slot.transform.GetChild(0).GetChild(5).GetComponent<ImageAnimation>().animationTime, delegate () {
                                                        // Reaching level 30 fades out and hides the exp bar
                                                        // and shows "MAX LEVEL" with child 2 of its label
                                                        // group. Below 30 the label reads "LEVEL UP". Both
                                                        // labels then fade out and have their alpha reset to
                                                        // 1 so they can be shown again.
                                                        if (levelup > 0 && currlv >= 30) {
                                                            LeanTween.alphaCanvas(extras.transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>(), 0, 0.25f);
                                                            extras.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

                                                            extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                                                            extras.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "MAX LEVEL";
                                                            extras.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
                                                            LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 0, 0.25f).setOnComplete(delegate () {
                                                                extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                                                                // The alpha is set back to full at once, after the
                                                                // label is hidden, so the next level-up starts
                                                                // opaque.
                                                                LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 1, 0f);
                                                                extras.transform.GetChild(2).gameObject.SetActive(false);
                                                            });
                                                        } else {
                                                            extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                                                            extras.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "LEVEL UP";
                                                            LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 0, 0.25f).setOnComplete(delegate () {
                                                                extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                                                                LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 1, 0f);
                                                                extras.transform.GetChild(2).gameObject.SetActive(false);
                                                            });
                                                        }
                                                    });
                                                }
                                            });
                                    }
                                } else {
                                    // The single tween lasts twice the target fill: going from 0.2
                                    // to 0.5 takes 1 second. That length is assigned as the wait
                                    // for the next stage.
                                    teamaddeddelay = target * 2;
                                    Debug.Log("currexp " + has + " req " + req + " exp get " + expGet);
                                    LeanTween.value(gameObject, (has) / req, target,
                                        target * 2)
                                        .setOnUpdate(delegate (float val) {
                                            extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = (float)val;
                                        });
                                }
                            }
                        }
                    }
                    // The gold stage waits for the hero bars through sectDelay, the field shared
                    // by all the stages.
                    sectDelay = teamaddeddelay;
                }
                #region pengisian gold
                // Stage 2 (gold) waits sectDelay, or 0 when goTo is 2 or more.
                LeanTween.delayedCall(goTo < 2 ? sectDelay : 0, delegate () {
                })
                    .setId(2, 2)
                    .setOnComplete(delegate () {
                        if (goTo < 2) {
                            // currentOverview records the latest stage reached: 1 for gold, 2 for
                            // loot, 3 for the finished screen.
                            currentOverview = 1;
                            if (gold > 0) {
                                // Gold counts up from 0 over one second, shown as whole numbers,
                                // and the next stage waits that second. With no gold, sectDelay
                                // keeps the value the hero-exp stage set.
                                LeanTween.value(0, gold, 1)
                                    .setOnUpdate(delegate (float val) {
                                        txtGundu.text = ((int)val).ToString();
                                    });
                                sectDelay = 1;
                            }
                        }
                        // Stage 3 (loot) waits sectDelay, or 0 when goTo is 3.
                        LeanTween.delayedCall(goTo < 3 ? sectDelay : 0, delegate () {
                        })
                            .setId(3, 3)
                            .setOnComplete(delegate () {
                                #region masukin item
                                if (goTo < 3) {
                                    currentOverview = 2;
                                    if (loot.Count > 0)
                                        txtNoItem.SetActive(false);
                                    // Only the first three loot entries get cards. Each is cloned
                                    // from a hidden template under pnlLoot (child 0 for heroes,
                                    // child 1 for items) and placed 310 units apart: x = 0, 310,
                                    // 620.
                                    for (int i = 0; i < loot.Count; i++) {
                                        if (i >= 3) {
                                            break;
                                        }
                                        // A code is matched against heroes first, then items. A
                                        // code that matches neither makes no card, but its index
                                        // still takes up a position.
                                        if (charList.GetCharByCode(loot[i].code) != null) {
                                            CharacterData temp = charList.GetCharByCode(loot[i].code);
                                            GameObject charItem = Instantiate(pnlLoot.transform.GetChild(0).gameObject);
                                            charItem.transform.SetParent(pnlLoot.transform);
                                            charItem.SetActive(true);
                                            charItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((310 * i), -50, 0);
                                            charItem.transform.localScale = Vector3.one * 0.7f;
                                            charItem.transform.localEulerAngles = Vector3.zero;

                                            charItem.GetComponent<ImageAnimation>().enabled = true;
                                            // Hero loot icons fall back to "00" when the icon key
                                            // is unknown.
                                            if (charIcons.ContainsKey(temp.icon))
                                                charItem.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons[temp.icon];
                                            else
                                                charItem.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons["00"];
                                            charItem.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = bgCharRarity[(int)temp.rarity];
                                            charItem.transform.GetChild(1).GetComponent<Text>().text = temp.nama;
                                            // Only the first temp.star of the three star images
                                            // are shown on the hero card.
                                            for (int j = 0; j < 3; j++) {
                                                if (j < temp.star) {
                                                    charItem.transform.GetChild(2).GetChild(j).gameObject.SetActive(true);
                                                } else {
                                                    charItem.transform.GetChild(2).GetChild(j).gameObject.SetActive(false);
                                                }
                                            }
                                        } else if (itemTemplate.GetItemByCode(loot[i].code) != null) {
                                            GameObject itemItem = Instantiate(pnlLoot.transform.GetChild(1).gameObject);
                                            itemItem.transform.SetParent(pnlLoot.transform);
                                            itemItem.SetActive(true);
                                            itemItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((310 * i), -50, 0);
                                            itemItem.transform.localScale = Vector3.one * 0.7f;
                                            itemItem.transform.localEulerAngles = Vector3.zero;

                                            itemItem.GetComponent<ImageAnimation>().enabled = true;

                                            Item temp = itemTemplate.GetItemByCode(loot[i].code);

                                            if (itemIcons.ContainsKey(itemTemplate.GetItemByCode(loot[i].code).icon))
                                                itemItem.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = itemIcons[itemTemplate.GetItemByCode(loot[i].code).icon];
                                            else
                                                itemItem.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = itemIcons["00"];
                                            itemItem.transform.GetChild(1).GetComponent<Text>().text = temp.nama;
                                            // Item rarity is cast straight to an index into
                                            // bgItemRarity.
                                            itemItem.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = bgItemRarity[(int)temp.rarity];

                                            // Material, element and skill-up items show their
                                            // localized description in place of stat badges.
                                            if (temp.type == Item.itemType.MAT || temp.type == Item.itemType.ELEMENT || temp.type == Item.itemType.SKILLUP) {
                                                itemItem.transform.GetChild(2).gameObject.SetActive(false);
                                                itemItem.transform.GetChild(3).gameObject.SetActive(true);
                                                itemItem.transform.GetChild(3).GetComponent<Text>().text = WordingControl.GetLocalizedString(temp.desc);
                                            } else if (temp.type == Item.itemType.ACC && temp.buffCode != null && temp.buffCode.Length > 0) {
                                                itemItem.transform.GetChild(2).gameObject.SetActive(false);
                                                itemItem.transform.GetChild(3).gameObject.SetActive(true);
                                                Buff bffTmp = buffList.GetBUffByCode(temp.buffCode);
                                                itemItem.transform.GetChild(3).GetComponent<Text>().text = bffTmp.description
                                                                                                                        .Replace("%CHANCE%", temp.buffChance)
                                                                                                                        .Replace("%POINT%", temp.buffPoint)
                                                                                                                        .Replace("%DUR%", temp.buffDur);
                                            } else {
                                                // Any other item shows one badge per positive stat,
                                                // in the fixed order STR, DEF, HP, SPD, which
                                                // matches attributeIcon indexes 0 to 3. Badges are
                                                // clones of a hidden template and are placed 80
                                                // units apart.
                                                itemItem.transform.GetChild(2).gameObject.SetActive(true);
                                                itemItem.transform.GetChild(3).gameObject.SetActive(false);
                                                GameObject parent = itemItem.transform.GetChild(2).GetChild(0).gameObject;
                                                itemItem.transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
                                                int currStat = 0;

                                                if (temp.STR > 0) {
                                                    GameObject newStatIndi = Instantiate(parent);
                                                    newStatIndi.gameObject.SetActive(true);
                                                    newStatIndi.transform.SetParent(parent.transform.parent);
                                                    newStatIndi.transform.localScale = Vector3.one;
                                                    newStatIndi.transform.localEulerAngles = Vector3.zero;
                                                    newStatIndi.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((currStat * 80), 0, 0);
                                                    newStatIndi.transform.GetChild(1).GetComponent<Text>().text = " +" + temp.STR;
                                                    newStatIndi.transform.GetChild(0).GetComponent<Image>().sprite = attributeIcon[0];
                                                    currStat++;
                                                }
                                                if (temp.DEF > 0) {
                                                    GameObject newStatIndi = Instantiate(parent);
                                                    newStatIndi.gameObject.SetActive(true);
                                                    newStatIndi.transform.SetParent(parent.transform.parent);
                                                    newStatIndi.transform.localScale = Vector3.one;
                                                    newStatIndi.transform.localEulerAngles = Vector3.zero;
                                                    newStatIndi.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((currStat * 80), 0, 0);
                                                    newStatIndi.transform.GetChild(1).GetComponent<Text>().text = " +" + temp.DEF;
                                                    newStatIndi.transform.GetChild(0).GetComponent<Image>().sprite = attributeIcon[1];
                                                    currStat++;
                                                }
                                                if (temp.HP > 0) {
                                                    GameObject newStatIndi = Instantiate(parent);
                                                    newStatIndi.gameObject.SetActive(true);
                                                    newStatIndi.transform.SetParent(parent.transform.parent);
                                                    newStatIndi.transform.localScale = Vector3.one;
                                                    newStatIndi.transform.localEulerAngles = Vector3.zero;
                                                    newStatIndi.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((currStat * 80), 0, 0);
                                                    newStatIndi.transform.GetChild(1).GetComponent<Text>().text = " +" + temp.HP;
                                                    newStatIndi.transform.GetChild(0).GetComponent<Image>().sprite = attributeIcon[2];
                                                    currStat++;
                                                }
                                                if (temp.SPD > 0) {
                                                    GameObject newStatIndi = Instantiate(parent);
                                                    newStatIndi.gameObject.SetActive(true);
                                                    newStatIndi.transform.SetParent(parent.transform.parent);
                                                    newStatIndi.transform.localScale = Vector3.one;
                                                    newStatIndi.transform.localEulerAngles = Vector3.zero;
                                                    newStatIndi.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((currStat * 80), 0, 0);
                                                    newStatIndi.transform.GetChild(1).GetComponent<Text>().text = " +" + temp.SPD;
                                                    newStatIndi.transform.GetChild(0).GetComponent<Image>().sprite = attributeIcon[3];
                                                    currStat++;
                                                }
                                                // The badge row's width is 80 per badge, so STR and
                                                // HP together give a width of 160.
                                                parent.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(80 * (currStat), 195);
                                            }
                                        }
                                    }
                                    // After the loot cards, the closing stage waits 0.2 s.
                                    sectDelay = 0.2f;
                                }
                                #endregion

                                // The closing stage has no goTo check, so it always runs once the
                                // loot stage finishes. When goTo is 3 it waits whatever value
                                // sectDelay currently holds.
                                LeanTween.delayedCall(sectDelay, delegate () {
                                })
                                    .setId(4, 4)
                                    .setOnComplete(delegate () {
                                        currentOverview = 3;
                                        pnlOverview.transform.GetChild(6).GetComponent<ImageAnimation>().StartAnimation(false);
                                        pnlOverview.transform.GetChild(7).GetComponent<ImageAnimation>().StartAnimation(false);
                                        pnlOverview.transform.GetChild(8).GetComponent<ImageAnimation>().StartAnimation(false);
                                        // Tutorial runs hide panel child 10. Other runs show child
                                        // 10, animate it, and show child 11.
                                        if (isTutorial) {
                                            pnlOverview.transform.GetChild(10).gameObject.SetActive(false);
                                        } else {
                                            pnlOverview.transform.GetChild(10).gameObject.SetActive(true);
                                            pnlOverview.transform.GetChild(10).GetComponent<ImageAnimation>().StartAnimation(false);
                                            pnlOverview.transform.GetChild(11).gameObject.SetActive(true);
                                        }
                                    });
                            });
                    });
                #endregion
            });
        #endregion

        #region tombol overview
        // In the tutorial from stage 2 on, exit, menu and retry are hidden while currTutorialIdx
        // is below 5.
        if (isTutorial && (currLvl + 1) >= 2 && PlayerData.GetCurrent().currTutorialIdx < 5) {
            btnOverviewExit.SetActive(false);
            btnOverviewMenu.SetActive(false);
            btnOverviewRetry.SetActive(false);
        } else {
            btnOverviewExit.SetActive(true);
            btnOverviewMenu.SetActive(true);
            btnOverviewRetry.SetActive(true);
        }
        // Next stage is hidden in the tutorial from stage 8 on and on stage 1, in dungeons, and on
        // the twentieth stage of each block of twenty once currPlanet − 1 has reached the planet
        // limit. For example, currLvl 39 gives 39 % 20 + 1 = 20.
        if ((isTutorial && (currLvl + 1) >= 8) ||
            (isTutorial && (currLvl + 1) == 1) ||
            isDungeon ||
            ((currPlanet - 1 >= PlanetChooseControl._current.planetLimit) && ((currLvl % 20) + 1) == 20)) {
            Debug.Log((currLvl + 1) + " stage sekarang");
            btnOverviewNextStage.SetActive(false);
            // Whenever next stage is hidden, exit and menu are shown again, which overrides the
            // tutorial hiding above.
            btnOverviewExit.SetActive(true);
            btnOverviewMenu.SetActive(true);
        } else {
            btnOverviewNextStage.SetActive(true);
        }
        #endregion
    }
}
