/*
 * Applies a server reply that grants extra post-battle loot, then animates each of the three team
 * slots' experience bars. Bars fill across any levels gained and show level-up or max-level
 * banners. After that, a bonus counts up and the player level-up popup opens. Fields such as
 * extraheroexp, extragundu and sectDelay carry values from the immediate setup pass into the
 * LeanTween callbacks that run later. The victory-panel methods fill in the three star conditions,
 * tint unearned stars and reveal the description list.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public partial class GameControl : MonoBehaviour
{
    private void RecordExtraLoot(string result)
    {
        var data = JSON.Parse(result);
        // Everything below runs only when the reply's result is 1; any other value leaves the loot
        // fields and the UI untouched.
        if (data["result"].AsInt == 1)
        {
            extrakoko = data["koko"].AsInt;
            extragundu = data["gundu"].AsInt;
            extraheroexp = data["heroexp"].AsInt;

            // The team array holds three inventory ids, one per slot, and a negative id marks an
            // empty slot.
            int[] team = PlayerData.GetCurrent().GetTeam(); 
           
            CharacterData thischar;
            for (int i = 0; i < 3; i++)
            {
                GameObject slot = null,
                    extras = null;
                slot = pnlTeamMembers[i];
                extras = pnlTeamExtras[i];
                if (team[i] >= 0)
                {
                    // The character definition is looked up by the charCode of the inventory
                    // entry; its star and rarity select the experience tables used below.
                    thischar = _current.charList.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode);

                    int chargem = PlayerData.GetCurrent().GetCharByInvenId(team[i]).plusexp / (ExpTable.GetPlusExp(thischar.rarity, thischar.star) / 5);
                    int lvl = 0;
                    float thisexp = 0f, maxexp = 0f, currexp = 0f;

                    // Get in total, character lvl
                    PlayerData.GetCurrent().GetCharLevel(team[i], out lvl, out thisexp);

                    // Get character lvl before adding exp
                    ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode, (PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp - extraheroexp), out lvl, out maxexp, out currexp);
                    // maxexp becomes the width of the current level band, table[lvl] minus
                    // table[lvl-1]. For example, entries of 100 and 250 give 150, and currexp 60
                    // then fills 60/150 = 0.4 of the bar.
                    maxexp = ExpTable.GetTable(thischar.star)[lvl] - ExpTable.GetTable(thischar.star)[lvl - 1];
                    // The level label starts at the level before the bonus; the delayed pass
                    // raises it one level at a time.
                    slot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + lvl;
                    extras.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = expGain.ToString();   // gain exp
                    extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = currexp / maxexp; //lv before exp update
                    extras.transform.GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = "+ " + extraheroexp;   // bonusheroexp
                    // A member whose inventory index is in deadHeroes gets a darkened slot and a
                    // hidden exp panel. The hidden panel is the only marker later steps check for
                    // death.
                    for (int j = 0; j < deadHeroes.Count; j++)
                    {
                        if (deadHeroes[j].charInvenidx == team[i])
                        {
                            extras.transform.GetChild(1).GetComponent<Image>().color = new Color(0, 0, 0, 0.5f); 
                            extras.transform.GetChild(1).GetChild(1).gameObject.SetActive(true); //ini kalau die
                            extras.transform.GetChild(0).gameObject.SetActive(false); ;
                        }
                    }
                    // Bonus exp is added only while the exp panel is still visible, so dead
                    // members get none. The delayed pass tests the same activeSelf flag to skip
                    // their animation.
                    if (extras.transform.GetChild(0).gameObject.activeSelf)
                        PlayerData.GetCurrent().AddCharacterExp(PlayerData.GetCurrent().GetTeam()[i], extraheroexp);

                } else
                {
                    slot.GetComponent<Image>().sprite = _current.heroCardBack;
                    slot.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                    extras.transform.GetChild(0).gameObject.SetActive(false); ;
                }
            }

            // The zero-delay call with an empty action only defers the animation block until after
            // this first loop has finished. By then AddCharacterExp has already raised exp for the
            // living members.
            sectDelay = 0f;
            LeanTween.delayedCall(sectDelay, () => { }).setOnComplete(delegate ()
            {
                // This holds the longest wait any member's bar animation needs. It becomes the
                // delay before the bonus count-up and the player popup.
                float teamaddeddelay = 0f;
                for (int i = 0; i < 3; i++)
                {
                    GameObject slot = null,
                        extras = null;
                    slot = pnlTeamMembers[i];
                    extras = pnlTeamExtras[i];
                    if (team[i] >= 0)
                    {
                        thischar = _current.charList.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode);

                        int chargem = PlayerData.GetCurrent().GetCharByInvenId(team[i]).plusexp / (ExpTable.GetPlusExp(thischar.rarity, thischar.star) / 5);
                        int lvl = 0;
                        float thisexp = 0f, maxexp = 0f, currexp = 0f;

                        // Get in total, character lvl
                        PlayerData.GetCurrent().GetCharLevel(team[i], out lvl, out thisexp);

                        // Get character lvl before adding exp
                        ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode, (PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp - extraheroexp), out lvl, out maxexp, out currexp);
                        maxexp = ExpTable.GetTable(thischar.star)[lvl] - ExpTable.GetTable(thischar.star)[lvl - 1];                        
                        if (extras.transform.GetChild(0).gameObject.activeSelf)
                        {
                            int levelup = 0, currlv = 0;
                            float toexp = 0f, lvlmax = 0f, lvlcurr = 0f, overlvlcurr = 0f, overlvlfrom = 0f, overlvlto = 0f, overlvldelay = 0f, overlvlduration = 0;
							// This branch is taken when progress plus the bonus reaches a full
							// bar. For example, currexp 120 of maxexp 150 plus 60 bonus gives 1.2,
							// which counts as a level-up.
							if ((currexp + extraheroexp) / maxexp >= 1f)
							{
								// This reads the level for the full post-award exp. After the
								// subtraction on the following lines, levelup holds the number of
								// levels gained and toexp the fraction reached inside the final
								// level.
								ExpTable.GetCharLevel(PlayerData.GetCurrent().GetCharByInvenId(team[i]).charCode, PlayerData.GetCurrent().GetCharByInvenId(team[i]).exp, out levelup, out lvlmax, out lvlcurr);
								lvlmax = ExpTable.GetTable(thischar.star)[levelup] - ExpTable.GetTable(thischar.star)[levelup - 1];
								currlv = lvl;
								levelup -= lvl;
								toexp = lvlcurr / lvlmax; //last level to calculate
							} else
								toexp = (currexp + extraheroexp) / maxexp;

                            if (levelup > 0)
                            {
                                // There are levelup+1 bar segments. Segment 0 fills from the
                                // current fraction to 1, middle segments fill from 0 to 1, and the
                                // last one fills from 0 to toexp.
                                for (int j = 0; j <= levelup; j++)
                                {
                                    overlvlto = 1;
                                    if (j > 0)
                                    {
                                        overlvlfrom = 0;
                                        if (j == levelup)
                                            overlvlto = toexp;                                        
                                        overlvlduration = 1.25f;
                                        if (j == levelup)
                                            overlvlduration = 1.25f - (lvlcurr / lvlmax);
                                        // Each later segment starts after the first segment's
                                        // length plus 1.5 s per earlier full segment. With a
                                        // starting fraction of 0.4, segment 1 starts at 0.85 s and
                                        // segment 2 at 2.35 s.
                                        overlvldelay = 1.25f - (currexp / maxexp) + (j - 1) * 1.5f;
                                        // add to team delay
                                        if (teamaddeddelay < overlvldelay) 
                                            teamaddeddelay = overlvldelay;
                                    }
                                    else // first exp
                                    {
                                        // The first segment's duration shrinks as the bar starts
                                        // fuller, so an empty bar takes 1.25 s to fill and a 0.4
                                        // bar takes 0.85 s.
                                        overlvlduration = 1.25f - currexp / maxexp;
                                        overlvldelay = 0;
                                        overlvlfrom = currexp / maxexp;
                                    }

                                    Debug.Log("from " + overlvlfrom + " to " + overlvlto);
                                    LeanTween.value(gameObject, overlvlfrom, overlvlto, overlvlduration).setDelay(overlvldelay).setOnUpdate((float val) =>
                                    {
                                        extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = val;
                                    }).setOnComplete(delegate ()
                                    {
                                        // currlv is captured and shared by every segment closure
                                        // for this member. Each finished segment that still has
                                        // levels to show plays the slot animation, then bumps the
                                        // displayed level after the animation's length.
                                        if (currlv < lvl + levelup)
                                        {
                                            slot.GetComponent<ImageAnimation>().StartAnimation(false);
                                            LeanTween.delayedCall(slot.GetComponent<ImageAnimation>().animationTime, delegate ()
                                            {
                                                currlv++;
                                                slot.transform.GetChild(0).GetChild(5).GetComponent<Text>().text = "lv " + currlv;
                                                slot.transform.GetChild(0).GetChild(5).GetComponent<ImageAnimation>().StartAnimation(false);
                                            });
                                            
                                            // This overlay is switched off again when the banner
                                            // text finishes fading out.
                                            extras.transform.GetChild(2).gameObject.SetActive(true);

                                            LeanTween.delayedCall(slot.transform.GetChild(0).GetChild(5).GetComponent<ImageAnimation>().animationTime, delegate ()
                                            {
                                                // At level 30 or above, the bar fades out and is
                                                // hidden, and the text reads MAX LEVEL. Otherwise a
                                                // LEVEL UP text is shown. Either text fades to 0
                                                // over 0.25 s, is hidden, and is reset to full alpha
                                                // so it can be shown again on the next level.
                                                if (levelup > 0 && currlv >= 30)
                                                {
                                                    LeanTween.alphaCanvas(extras.transform.GetChild(0).GetChild(0).GetComponent<CanvasGroup>(), 0f, 0.25f);
                                                    extras.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                                                    extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                                                    extras.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "MAX LEVEL";
                                                    extras.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
                                                    LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 0, 0.25f).setOnComplete(delegate ()
                                                    {
                                                        extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                                                        LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 1, 0);
                                                        extras.transform.GetChild(2).gameObject.SetActive(false);
                                                    });
                                                }
                                                else
                                                {
                                                    extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                                                    extras.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "LEVEL UP";
                                                    LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 0, 0.25f).setOnComplete(delegate ()
                                                    {
                                                        extras.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                                                        LeanTween.alphaText(extras.transform.GetChild(1).GetChild(0).GetComponent<RectTransform>(), 1, 0);
                                                        extras.transform.GetChild(2).gameObject.SetActive(false);
                                                    });
                                                }
                                            });
                                        }
                                    });
                                }
                            }
                            else
                            {
                                // With no level gained, the bar tweens directly to toexp over
                                // toexp*2 seconds, e.g. 1.4 s for 0.7. The section delay is set to
                                // that length.
                                teamaddeddelay = toexp * 2;
                                LeanTween.value(gameObject, (currexp / maxexp), toexp, toexp * 2).setOnUpdate((float val) =>
                                {
                                    extras.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = val;
                                });
                            }
                        }
                        
                    }
                }

                // The gundu count-up and the player popup wait until the bars' timing above has
                // elapsed.
                sectDelay = teamaddeddelay;
                LeanTween.delayedCall(sectDelay, () => { }).setOnComplete(delegate ()
                {
                    if (extragundu > 0)
                    {
                        txtGunduBonus.gameObject.SetActive(true);
                        // The displayed bonus counts from 0 to extragundu over one second,
                        // truncated to whole numbers.
                        LeanTween.value(0, extragundu, 1).setOnUpdate((float val) =>
                        {
                            txtGunduBonus.GetComponent<Text>().text = "+ " + (int)val;
                        });
                    }
                    // The popup is requested whether or not any gundu bonus was shown;
                    // OpenPlayerLvUp decides itself whether to appear.
                    OpenPlayerLvUp();
                });
            });
        }
    }

    public void OpenPlayerLvUp()
    {
        // Nothing happens unless isPlayerLvUp is set; hadiah and hadiahFinal are rebuilt on each
        // call.
        if (isPlayerLvUp)
        {
            hadiah = new List<string>();
            hadiahFinal = string.Empty;

            if (heroslot > 0)
                hadiah.Add("Hero Slot +" + heroslot);
            if (itemslot > 0)
                hadiah.Add("Item Slot +" + itemslot);
            if (!string.IsNullOrEmpty(lvUnlocks))
                hadiah.Add(lvUnlocks);
            if (staminabonus > 0)
                hadiah.Add("Max Stamina +" + staminabonus);

            // Entries are joined with newlines and no trailing one, e.g. "Hero Slot +1" and "Max
            // Stamina +5" become "Hero Slot +1\nMax Stamina +5".
            for (int i = 0; i < hadiah.Count; i++)
                hadiahFinal += hadiah[i] + (i < hadiah.Count - 1 ? "\n" : string.Empty);

            // The popup is filled and shown 0.2 s later, on child 12 of pnlOverview.
            LeanTween.delayedCall(0.2f, () => { }).setOnComplete(delegate ()
            {
                pnlOverview.transform.GetChild(12).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = PlayerData.GetCurrent().username + " LEVEL " + currentPlayerLv;
                // With no reward lines, the reward box (child 4) is hidden and the kokobonus box
                // (child 5) is centred. With any rewards, the two boxes sit side by side at x -225
                // and 225.
                if (hadiah.Count < 1)
                {
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(4).gameObject.SetActive(false);
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(5).localPosition = new Vector2(0, -80);
                }
                else
                {
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(4).gameObject.SetActive(true);
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(4).localPosition = new Vector2(-225, -80);
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(5).localPosition = new Vector2(225, -80);
                }

                // The reward text block moves by 20 units per line beyond two: 2 lines place it at
                // y -100, 3 at -80 and 4 at -60.
                if (hadiah.Count > 1)
                    pnlOverview.transform.GetChild(12).GetChild(0).GetChild(4).GetChild(0).localPosition = new Vector3(0, (20 * (hadiah.Count - 2)) - 100, 0);
                
                pnlOverview.transform.GetChild(12).GetChild(0).GetChild(4).GetChild(0).GetChild(0).GetComponent<Text>().text = hadiahFinal;
                pnlOverview.transform.GetChild(12).GetChild(0).GetChild(5).GetChild(0).GetChild(0).GetComponent<Text>().text = "x " + kokobonus;
                pnlOverview.transform.GetChild(12).gameObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// The stage's starcond string holds three semicolon-separated 1-based condition ids, and each
    /// id picks starSprites[id-1] and starDescs[id-1]. For "2;1;3", star 0 uses sprite 1 and
    /// description 1.
    /// </summary>
    public void ShowVictory()
    {
        pnlVictory.SetActive(true);
        //Sprite
        pnlVictory.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = starSprites[(int.Parse(usedStageList.stageListActual[currLvl].starcond.Split(';')[0])) - 1];
        pnlVictory.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Image>().sprite = starSprites[(int.Parse(usedStageList.stageListActual[currLvl].starcond.Split(';')[1])) - 1];
        pnlVictory.transform.GetChild(0).GetChild(0).GetChild(2).GetComponent<Image>().sprite = starSprites[(int.Parse(usedStageList.stageListActual[currLvl].starcond.Split(';')[2])) - 1];

        //Desc
        star = 0;
        // star is recounted from the stars flags. Rows for earned stars stay fully opaque and the
        // others are faded to alpha 0.1.
        for (int i = 0; i < 3; i++)
        {
            int starcond = int.Parse(usedStageList.stageListActual[currLvl].starcond.Split(';')[i]);
            pnlVictory.transform.GetChild(2).GetChild(i).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString(starDescs[starcond - 1]);
            if (stars[i])
            {
                star++;
                pnlVictory.transform.GetChild(2).GetChild(i).GetComponent<CanvasGroup>().alpha = 1f;
            }
            else
                pnlVictory.transform.GetChild(2).GetChild(i).GetComponent<CanvasGroup>().alpha = 0.1f;
        }

    }

    /// <summary>
    /// Unearned stars are tinted grey, lose their bounce, and get an empty childToActivate list, so
    /// their animation switches nothing on. Earned stars are reset to white.
    /// </summary>
    public void ShowStar()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!stars[i])
            {
                pnlVictory.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<Image>().color = new Color(0.4f, 0.4f, 0.4f);
                pnlVictory.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<ImageAnimation>().sizechangeBounce = false;
                pnlVictory.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<ImageAnimation>().childToActivate = new GameObject[0];
            }
            else
                pnlVictory.transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1);
        }
        // The three star objects are enabled on the nearest VictoryUIControl found from pnlVictory
        // upward, which includes pnlVictory itself.
        pnlVictory.GetComponentInParent<VictoryUIControl>().stars[0].SetActive(true);
        pnlVictory.GetComponentInParent<VictoryUIControl>().stars[1].SetActive(true);
        pnlVictory.GetComponentInParent<VictoryUIControl>().stars[2].SetActive(true);
    }

    /// <summary>
    /// Reveals the condition rows whose text and opacity ShowVictory already set.
    /// </summary>
    public void ShowDesc()
    {
        pnlVictory.transform.GetChild(2).gameObject.SetActive(true);
    }
}
