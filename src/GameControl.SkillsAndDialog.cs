/*
 * Sets up a battle's skill cards and buffs, runs the story dialog around the battle, and sends the
 * end of a battle to win or lose handling. PrepareHeroSkill builds one card per live hero and
 * copies skill template data into the hero's special slots. The passive, item and enemy methods
 * push buffs through AddBuff onto heroes and enemies. StartDialog picks the first entry for the
 * start or end phase; NextDialog then advances dialogId and ends the phase when the sequence runs
 * out or an entry belongs to the other phase, with skip flags making it pass entries over.
 * CallGameWin and CallGameLose return early while their flags are set, and GameWin hands off to
 * GameWin2 after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class GameControl : MonoBehaviour
{
    /// <summary>
    /// Builds one skill card per live hero under pnlSkill by cloning the panel's first child, which
    /// stays as the template, and fills the hero's specials[0] and specials[1] from the skill
    /// table. A slot with a non-negative charInvenidx reads its character from the player's
    /// inventory; any other value uses the friend leader and costume held in FriendUiControl. Cards
    /// are placed 400 units apart, and the panel is then sized to fit them.
    /// </summary>
    public void PrepareHeroSkill()
    {
        // In the clone source, child 0 is the first skill button, child 1 the second, and child 2
        // holds the portrait, as the GetChild paths below use them.
        GameObject newSkill = pnlSkill.transform.GetChild(0).gameObject;
        // Counts the cards made so far; it sets each card's x offset and the final panel width.
        int container = 0;

        for (int i = 0; i < heroes.Count; i++)
        {
            // Dead heroes get no card and do not advance container, so the remaining cards close
            // up with no gap.
            if (heroes[i].isDead) continue;
            if (heroes[i].charInvenidx >= 0)
            {

                // Both lookups go through the inventory id: the character template supplies
                // skills, star and icon, while the costume id comes from the owned copy.
                CharacterData charData = charList.GetCharByCode(PlayerData.GetCurrent().GetCharByInvenId(heroes[i].charInvenidx).charCode);
                int costumId = PlayerData.GetCurrent().GetCharByInvenId(heroes[i].charInvenidx).costumeid;
                GameObject newSkillUI = Instantiate(newSkill) as GameObject;
                newSkillUI.transform.SetParent(pnlSkill.transform);
                newSkillUI.transform.localScale = Vector3.one;
                newSkillUI.transform.localEulerAngles = Vector3.zero;
                // Example: the third card made has container 2 and sits at x = 800.
                newSkillUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(container * 400, 0, 0);

                // The first slot is filled only when the character has a first skill and the hero
                // has an entry in specials for it.
                if (charData.skill1 != string.Empty && heroes[i].specials.Length > 0)
                {
                    // When the skill's icon key is not loaded, the icon keyed "00" is used
                    // instead.
                    if (skillIcons.ContainsKey(skillList.GetSkillDetail(charData.skill1).icon))
                    {
                        newSkillUI.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons[skillList.GetSkillDetail(charData.skill1).icon];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons["00"];
                    }
                    SetQueueSpecialListner(newSkillUI.transform.GetChild(0).GetComponent<Button>(), heroes[i].charInvenidx, 0);

                    Skill skill = skillList.GetSkillDetail(charData.skill1);
                    int k = 0;
                    heroes[i].specials[0].target = skill.target;
                    heroes[i].specials[0].name = WordingControl.GetLocalizedString(skill.name);
                    heroes[i].specials[0].cooldown = skill.cooldown;
                    // Copies sub-skills by position into the hero's existing list and adds entries
                    // only when the list is too short. Entries past the skill's sub-skill count
                    // are not removed, so a list that held three and receives two keeps its third
                    // entry from before.
                    foreach(Skill.SubSkill subskill in skill.subSkill)
                    {
                        if (k >= heroes[i].specials[0].subSkills.Count)
                        {
                            heroes[i].specials[0].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
                        }
                        heroes[i].specials[0].subSkills[k].code = subskill.code;
                        heroes[i].specials[0].subSkills[k].condition = subskill.condition;
                        heroes[i].specials[0].subSkills[k].condType = subskill.condType;
                        heroes[i].specials[0].subSkills[k].dur = subskill.dur;
                        heroes[i].specials[0].subSkills[k].point = subskill.point;
                        
                        k++;
                    }

                    heroes[i].specials[0].btnSkill = newSkillUI.transform.GetChild(0).gameObject;
                }
                else
                {
                    // Without a first skill the button stays on the card, but the image at child
                    // 0/0/0 is cleared and blacked out.
                    newSkillUI.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = null;
                    newSkillUI.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.black;
                }

                // The second skill needs a template star of at least 2, a non-empty skill2 and a
                // second specials entry; otherwise the whole second button is hidden. The button
                // is set active here because the clone keeps whatever active state the template's
                // second button has.
                if (charData.star >= 2 && charData.skill2 != string.Empty && heroes[i].specials.Length > 1)
                {
                    newSkillUI.transform.GetChild(1).gameObject.SetActive(true);
                    if (skillIcons.ContainsKey(skillList.GetSkillDetail(charData.skill2).icon))
                    {
                        newSkillUI.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons[skillList.GetSkillDetail(charData.skill2).icon];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons["00"];
                    }
                    SetQueueSpecialListner(newSkillUI.transform.GetChild(1).GetComponent<Button>(), heroes[i].charInvenidx, 1);

                    Skill skill = skillList.GetSkillDetail(charData.skill2);
                    int k = 0;
                    heroes[i].specials[1].target = skill.target;
                    heroes[i].specials[1].name = WordingControl.GetLocalizedString(skill.name);
                    heroes[i].specials[1].cooldown = skill.cooldown;
                    foreach (Skill.SubSkill subskill in skill.subSkill)
                    {
                        if (k >= heroes[i].specials[1].subSkills.Count)
                        {
                            heroes[i].specials[1].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
                        }
                        heroes[i].specials[1].subSkills[k].code = subskill.code;
                        heroes[i].specials[1].subSkills[k].condition = subskill.condition;
                        heroes[i].specials[1].subSkills[k].condType = subskill.condType;
                        heroes[i].specials[1].subSkills[k].dur = subskill.dur;
                        heroes[i].specials[1].subSkills[k].point = subskill.point;

                        k++;
                    }
                    heroes[i].specials[1].btnSkill = newSkillUI.transform.GetChild(1).gameObject;
                }
                else
                {
                    newSkillUI.transform.GetChild(1).gameObject.SetActive(false);
                }

                // Picks a portrait. The costume key is the base icon plus "_" and the costume id,
                // and it is tried only when the base icon exists. Example: icon "A" with costume 3
                // looks for "A_3" and then "A"; costume 0 uses "A" directly; an unknown base icon
                // uses "00".
                if (charIcons.ContainsKey(charData.icon))
                {
                    if (charIcons.ContainsKey(charData.icon + (costumId == 0 ? string.Empty : "_" + costumId)))
                    {
                        newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons[charData.icon + (costumId == 0 ? string.Empty : "_" + costumId)];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons[charData.icon];
                    }
                }
                else
                {
                    newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons["00"];
                }
                // Both branches mark the hero isProta; PrepareHeroPassiveSkill reads this flag to
                // choose which side team and area passives reach.
                heroes[i].isProta = true;

                container++;
            }
            else
            {
                // Negative inventory ids mean the friend's slot, so the character and costume come
                // from FriendUiControl rather than the inventory. The rest mirrors the branch
                // above.
                CharacterData charData = charList.GetCharByCode(FriendUiControl.friendLeader);
                int costumId = FriendUiControl.friendCostumId;
                GameObject newSkillUI = Instantiate(newSkill) as GameObject;
                newSkillUI.transform.SetParent(pnlSkill.transform);
                newSkillUI.transform.localScale = Vector3.one;
                newSkillUI.transform.localEulerAngles = Vector3.zero;
                newSkillUI.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(container * 400, 0, 0);

                if (charData.skill1 != string.Empty && heroes[i].specials.Length > 0)
                {
                    if (skillIcons.ContainsKey(skillList.GetSkillDetail(charData.skill1).icon))
                    {
                        newSkillUI.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons[skillList.GetSkillDetail(charData.skill1).icon];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons["00"];
                    }
                    // The negative charInvenidx is passed through unchanged as the listener's id.
                    SetQueueSpecialListner(newSkillUI.transform.GetChild(0).GetComponent<Button>(), heroes[i].charInvenidx, 0);

                    Skill skill = skillList.GetSkillDetail(charData.skill1);
                    int k = 0;
                    heroes[i].specials[0].target = skill.target;
                    heroes[i].specials[0].name = WordingControl.GetLocalizedString(skill.name);
                    heroes[i].specials[0].cooldown = skill.cooldown;
                    foreach (Skill.SubSkill subskill in skill.subSkill)
                    {
                        if (k >= heroes[i].specials[0].subSkills.Count)
                        {
                            heroes[i].specials[0].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
                        }
                        heroes[i].specials[0].subSkills[k].code = subskill.code;
                        heroes[i].specials[0].subSkills[k].condition = subskill.condition;
                        heroes[i].specials[0].subSkills[k].condType = subskill.condType;
                        heroes[i].specials[0].subSkills[k].dur = subskill.dur;
                        heroes[i].specials[0].subSkills[k].point = subskill.point;

                        k++;
                    }

                    heroes[i].specials[0].btnSkill = newSkillUI.transform.GetChild(0).gameObject;
                }
                else
                {
                    newSkillUI.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = null;
                    newSkillUI.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.black;
                }

                if (charData.star >= 2 && charData.skill2 != string.Empty && heroes[i].specials.Length > 1)
                {
                    newSkillUI.transform.GetChild(1).gameObject.SetActive(true);
                    if (skillIcons.ContainsKey(skillList.GetSkillDetail(charData.skill2).icon))
                    {
                        newSkillUI.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons[skillList.GetSkillDetail(charData.skill2).icon];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = skillIcons["00"];
                    }
                    SetQueueSpecialListner(newSkillUI.transform.GetChild(1).GetComponent<Button>(), heroes[i].charInvenidx, 1);

                    Skill skill = skillList.GetSkillDetail(charData.skill2);
                    int k = 0;
                    heroes[i].specials[1].target = skill.target;
                    heroes[i].specials[1].name = WordingControl.GetLocalizedString(skill.name);
                    heroes[i].specials[1].cooldown = skill.cooldown;
                    foreach (Skill.SubSkill subskill in skill.subSkill)
                    {
                        if (k >= heroes[i].specials[1].subSkills.Count)
                        {
                            heroes[i].specials[1].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
                        }
                        heroes[i].specials[1].subSkills[k].code = subskill.code;
                        heroes[i].specials[1].subSkills[k].condition = subskill.condition;
                        heroes[i].specials[1].subSkills[k].condType = subskill.condType;
                        heroes[i].specials[1].subSkills[k].dur = subskill.dur;
                        heroes[i].specials[1].subSkills[k].point = subskill.point;

                        k++;
                    }
                    heroes[i].specials[1].btnSkill = newSkillUI.transform.GetChild(1).gameObject;
                }
                else
                {
                    newSkillUI.transform.GetChild(1).gameObject.SetActive(false);
                }

                if (charIcons.ContainsKey(charData.icon))
                {
                    if (charIcons.ContainsKey(charData.icon + (costumId == 0 ? string.Empty : "_" + costumId)))
                    {
                        newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons[charData.icon + (costumId == 0 ? string.Empty : "_" + costumId)];
                    }
                    else
                    {
                        newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons[charData.icon];
                    }
                }
                else
                {
                    newSkillUI.transform.GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>().sprite = charIcons["00"];
                }
                heroes[i].isProta = true;

                container++;
            }
        }

        // Width is 400 per card: 3 cards give 400 + 2 * 400 = 1200, and with no cards the formula
        // gives 0.
        pnlSkill.GetComponent<RectTransform>().sizeDelta = new Vector2(400 + (container - 1) * 400, 400);
    }

    /// <summary>
    /// Clears buffOn on every hero, dead ones included.
    /// </summary>
    public void RemoveAllHeroBuff()
    {
        foreach (var hero in heroes)
        {
            hero.buffOn.Clear();
        }
    }

    /// <summary>
    /// Applies the passives of live heroes with star 3 or more, then the player's leader skill.
    /// TEAM passives reach the owner's own side and AREA passives the opposite side, chosen by
    /// isProta: a true value selects heroes for TEAM and enemies for AREA. SELF passives buff only
    /// the owner and are the only kind that pass the sub-skill duration.
    /// </summary>
    public void PrepareHeroPassiveSkill()
    {
        for (int i = 0; i < heroes.Count; i++)
        {
            if (heroes[i].isDead) continue;
            // The template is looked up by the hero's charCode, while the star test uses the
            // hero's own star value.
            CharacterData charData = charList.GetCharByCode(heroes[i].charCode);

            if (heroes[i].star >= 3)
            {
                Skill passiveSkill = _current.skillList.GetSkillDetail(charData.skillPasif);
                // A null skill means this hero adds no passive.
                if (passiveSkill != null)
                {
                    if (passiveSkill.target == Skill.Target.TEAM)
                    {
                        // Every member of the chosen side is buffed, dead ones included, once per
                        // sub-skill.
                        foreach (var hero in heroes[i].GetComponent<HeroControl>().isProta ? _current.heroes : _current.enemies)
                        {
                            foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                            {
                                // The -99 and the two false arguments are the same fixed values
                                // that every buff call in this file passes.
                                hero.AddBuff(
                                    subskill.code,
                                    subskill.point,
                                    -99,
                                    false,
                                    false,
                                    subskill.condition,
                                    subskill.condType);
                            }
                        }
                    }

                    // The three target checks are separate ifs, but target is a single value, so
                    // at most one of them runs.
                    if (passiveSkill.target == Skill.Target.SELF)
                    {
                        foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                        {
                            var hero = heroes[i].GetComponent<HeroControl>();
                            hero.AddBuff(
                                subskill.code,
                                subskill.point,
                                -99,
                                false,
                                false,
                                subskill.condition,
                                subskill.condType,
                                subskill.dur);
                        }
                    }
                    if (passiveSkill.target == Skill.Target.AREA)
                    {
                        foreach (var hero in heroes[i].GetComponent<HeroControl>().isProta ? _current.enemies : _current.heroes)
                        {
                            foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                            {
                                hero.AddBuff(
                                    subskill.code,
                                    subskill.point,
                                    -99,
                                    false,
                                    false,
                                    subskill.condition,
                                    subskill.condType);
                            }
                        }
                    }
                }
            }
        }

        // The leader skill applies only when a leader exists and its rarity is exactly 3, and only
        // a TEAM leader skill is handled. It buffs every entry in heroes regardless of isDead.
        if (PlayerData.GetCurrent().GetLeaderChar() != null && PlayerData.GetCurrent().GetLeaderChar().rarity == 3)
        {
            CharacterData charData = charList.GetCharByCode(PlayerData.GetCurrent().GetLeaderChar().charCode);
            Skill passiveSkill = skillList.GetSkillDetail(charData.skillLeader);
            if (passiveSkill != null && passiveSkill.target == Skill.Target.TEAM)
            {
                foreach (var hero in heroes)
                {
                    foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                    {
                        hero.AddBuff(
                            subskill.code,
                            subskill.point,
                            -99,
                            false,
                            false,
                            subskill.condition,
                            subskill.condType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives each live hero the buffs of its equipped items. Each equip slot holds an inventory id
    /// resolved through PlayerData; unknown ids and items without a template are skipped, and a
    /// template with a buffCode adds one buff.
    /// </summary>
    public void PrepareHeroItemSkill()
    {
        for (int i = 0; i < heroes.Count; i++)
        {
            if (heroes[i].isDead) continue;

            CharacterStatus chara = PlayerData.GetCurrent().GetCharByInvenId(heroes[i].charInvenidx);
            // Friend slots and other ids without an owned character have no equipment to read.
            if (chara == null) continue;

            for (int j = 0; j < chara.equip.Length; j++)
            {
                PlayerData.ItemInventory item = PlayerData._current.GetItemByInvenId(chara.equip[j]);
                if (item == null) continue;

                Item itemTemplateData = itemTemplate.GetItemByCode(item.itemCode);
                if (itemTemplateData == null) continue;

                if (itemTemplateData.buffCode != null)
                {
                    HeroControl hero = heroes[i].GetComponent<HeroControl>();
                    // The buff's chance, duration and point are stored as strings and parsed here.
                    // float.Parse throws on null or on text that is not numeric in the current
                    // culture, which ends the whole method early.
                    hero.AddBuff(
                        itemTemplateData.buffCode,
                        0,
                        -99,
                        false,
                        false,
                        float.Parse(itemTemplateData.buffChance),
                        itemTemplateData.buffCondition,
                        float.Parse(itemTemplateData.buffDur),
                        float.Parse(itemTemplateData.buffPoint));
                }
            }
        }
    }
    /// <summary>
    /// Works like PrepareHeroItemSkill but for enemies, taking equipment from the current stage's
    /// data instead of a character. Enemy i is matched to entry i of stage1 for level currLvl, so
    /// enemies and stage1 must stay in the same order, and stage1 needs at least as many entries as
    /// there are enemies.
    /// </summary>
    public void PrepareEnemyItemSkill()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].isDead) continue;
            StageContent.Enemy enemyData = usedStageList.stageListActual[currLvl].stage1[i];
            for (int j = 0; j < enemyData.equips.Length; j++)
            {
                // Equip ids are strings here, and int.Parse throws on any that is not an integer.
                // The id is then looked up in the player's own item inventory.
                PlayerData.ItemInventory item = PlayerData._current.GetItemByInvenId(int.Parse(enemyData.equips[j]));
                if (item == null) continue;

                Item itemTemplateData = itemTemplate.GetItemByCode(item.itemCode);
                if (itemTemplateData == null) continue;

                if (itemTemplateData.buffCode != null)
                {
                    HeroControl hero = enemies[i].GetComponent<HeroControl>();
                    hero.AddBuff(
                        itemTemplateData.buffCode,
                        0,
                        -99,
                        false,
                        false,
                        float.Parse(itemTemplateData.buffChance),
                        itemTemplateData.buffCondition,
                        float.Parse(itemTemplateData.buffDur),
                        float.Parse(itemTemplateData.buffPoint));
                }
            }
        }
    }

    /// <summary>
    /// Applies the passives of live enemies with star 3 or more. It mirrors the hero passive logic,
    /// except that the sides are fixed instead of read from isProta: TEAM buffs every enemy, AREA
    /// buffs every hero, and SELF buffs the owner with its duration.
    /// </summary>
    public void PrepareEnemySkill()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].isDead) continue;
            if (enemies[i].star < 3) continue;
            CharacterData charData = charList.GetCharByCode(enemies[i].charCode);
            Skill passiveSkill = _current.skillList.GetSkillDetail(charData.skillPasif);
            if (passiveSkill != null)
            {
                if (passiveSkill.target == Skill.Target.TEAM)
                {
                    foreach (var hero in _current.enemies)
                    {
                        foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                        {
                            hero.AddBuff(
                                subskill.code,
                                subskill.point,
                                -99,
                                false,
                                false,
                                subskill.condition,
                                subskill.condType);
                        }
                    }
                }

                if (passiveSkill.target == Skill.Target.SELF)
                {
                    foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                    {
                        var hero = enemies[i].GetComponent<HeroControl>();
                        hero.AddBuff(
                            subskill.code,
                            subskill.point,
                            -99,
                            false,
                            false,
                            subskill.condition,
                            subskill.condType,
                            subskill.dur);
                    }
                }
                if (passiveSkill.target == Skill.Target.AREA)
                {
                    foreach (var hero in _current.heroes)
                    {
                        foreach (Skill.SubSkill subskill in passiveSkill.subSkill)
                        {
                            hero.AddBuff(
                                subskill.code,
                                subskill.point,
                                -99,
                                false,
                                false,
                                subskill.condition,
                                subskill.condType);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the start or end dialog phase. With isStart true it rewinds to entry 0 and clears all
    /// four skip flags. With false it keeps dialogId, so the end phase begins where the start phase
    /// stopped. Entries whose nama is null are passed over first.
    /// </summary>
    public void StartDialog(bool isStart)
    {
        // isDialog is cleared on every call, including right after CallGameWin has set it.
        isDialog = false;
        if (isStart)
        {
            dialogId = 0;
            isSkipComicStart = isSkipComicEnd = isSkipDialogStart = isSkipDialogEnd = false;
        }

        isDialogStart = isStart;
        txtDialogName.text = string.Empty;
        txtDialog.text = string.Empty;
        imgDialogLeft.gameObject.SetActive(false);
        imgDialogRight.gameObject.SetActive(false);
        pnlDialog.SetActive(true);
        DialogData data = null;
        // An empty or exhausted sequence goes to the else branch, which ends the phase at once.
        if (dialogId < dialogs.sequence.Count)
        {
            while (dialogId < dialogs.sequence.Count && dialogs.sequence[dialogId].nama == null)
            {
                dialogId++;
            }

            // Running past the end hands over to NextDialog, which increments dialogId again and
            // closes the phase because it is still past the end.
            if (dialogId >= dialogs.sequence.Count || dialogs.sequence[dialogId].nama == null) { NextDialog(); return; }
            data = dialogs.sequence[dialogId];
            // The first entry found must match the phase. A start phase that meets a non-START
            // entry has no opening dialog and goes straight to the ready screen; an end phase that
            // meets a START entry wins at once.
            if (isStart && data.position != DialogData.DialPos.START)
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);

                GameUIControl._current.ShowReady();
				currBG.GetComponent<AudioSource>().Play();
                return;
            }
            if (!isStart && data.position == DialogData.DialPos.START)
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);

                GameWin();
                return;
            }
        }
        else
        {
            // Only this path sets isGameReady; the ready paths above and in NextDialog leave it
            // untouched.
            currBG.GetComponent<AudioSource>().Play();
            if (isStart)
            {
                isGameReady = true;
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);
				if(!currBG.GetComponent<AudioSource>().isPlaying)
                {
					currBG.GetComponent<AudioSource>().Play();
                }
                GameUIControl._current.ShowReady();
            }
            else
            {
                GameWin();
            }
            return;
        }

        // The speaker's side gets currDialog, and the other portrait becomes lastDialog.
        Image currDialog, lastDialog;

        if (data.location == DialogData.DPPos.L)
        {
            currDialog = imgDialogLeft;
            lastDialog = imgDialogRight;
        }
        else
        {
            currDialog = imgDialogRight;
            lastDialog = imgDialogLeft;
        }
        
        // Text that begins with COM names a prefab in the "comic" asset bundle, which is shown
        // over the dialog while the background music is stopped. Its edges are set 0 and 1 units
        // from its anchors, and z is reset to 0.
        if (data.text.StartsWith("COM"))
        {
            currBG.GetComponent<AudioSource>().Stop();
			GameObject go = Instantiate(BundlesReferences.LoadAssetOnBundle("comic", data.text) as GameObject);
            
            go.transform.SetParent(pnlComic.transform);
            go.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            go.GetComponent<RectTransform>().offsetMax = new Vector2(1, 1);
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);
            pnlComic.SetActive(true);
            go.SetActive(true);
        }
        else if (data.nama == "Narasi" || data.nama == string.Empty)
        {
			if(!currBG.GetComponent<AudioSource>().isPlaying)
            {
                currBG.GetComponent<AudioSource>().Play();
            }
            txtDialogName.transform.parent.gameObject.SetActive(false);
            txtDialogName.text = string.Empty;
            // The text field is a localization key; each [E] marker in the localized text becomes
            // a line break.
            txtDialog.text = WordingControl.GetLocalizedString(data.text).Replace("[E]","\n");
            currDialog.gameObject.SetActive(false);
            lastDialog.gameObject.SetActive(false);



            pnlComic.SetActive(false);
        }
        else
        {
			if(!currBG.GetComponent<AudioSource>().isPlaying)
            {
				currBG.GetComponent<AudioSource>().Play();
            }
            // A named speaker gets a white, visible portrait. The other portrait is only tinted
            // grey, and both portraits were hidden at the top of this method.
            currDialog.gameObject.SetActive(true);
            currDialog.color = Color.white;
            currDialog.sprite = dialogIcons[data.icon];



            txtDialogName.transform.parent.gameObject.SetActive(true);
            txtDialogName.text = data.nama;
            txtDialog.text = WordingControl.GetLocalizedString(data.text).Replace("[E]", "\n");

            lastDialog.color = Color.grey;

            pnlComic.SetActive(false);
        }
    }

    /// <summary>
    /// Advances to the next entry and ends the phase when the sequence runs out or an entry belongs
    /// to the other phase. A skipped entry is passed over by this method calling itself, once per
    /// skipped entry. Unlike StartDialog, it treats a null nama as narration.
    /// </summary>
    public void NextDialog()
    {
        dialogId++;
        if (dialogId >= dialogs.sequence.Count)
        {
            // The start phase ends at the ready screen; the end phase ends with GameWin.
            if (isDialogStart)
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);
                GameUIControl._current.ShowReady();
				if(!currBG.GetComponent<AudioSource>().isPlaying)
                {
                    currBG.GetComponent<AudioSource>().Play();
                }
            }
            else
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);
                GameWin(); 
            }
        }
        else
        {
            DialogData data = dialogs.sequence[dialogId];
            // Crossing into the other phase's entries ends the current phase. In the start phase,
            // the first non-START entry leads to the ready screen and dialogId stays on it; in the
            // end phase, any START entry leads to GameWin.
            if (isDialogStart && data.position != DialogData.DialPos.START)
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);
                GameUIControl._current.ShowReady();
				if(!currBG.GetComponent<AudioSource>().isPlaying)
                {
                    currBG.GetComponent<AudioSource>().Play();
                }
                return;
            }
            if (!isDialogStart && data.position == DialogData.DialPos.START)
            {
                pnlDialog.SetActive(false);
                pnlComic.SetActive(false);
                GameWin();
                return;
            }
            
            Image currDialog, lastDialog;

            if (data.location == DialogData.DPPos.L)
            {
                currDialog = imgDialogLeft;
                lastDialog = imgDialogRight;
            }
            else
            {
                currDialog = imgDialogRight;
                lastDialog = imgDialogLeft;
            }

            if (data.text.StartsWith("COM"))
            {
                // Skip flags are kept per phase, so skipping comics at the start does not skip
                // them at the end.
                if (isDialogStart && isSkipComicStart)
                {
                    NextDialog();
                    return;
                }
                if (!isDialogStart && isSkipComicEnd)
                {
                    NextDialog();
                    return;
                }

                currBG.GetComponent<AudioSource>().Stop();
                GameObject go = Instantiate(BundlesReferences.LoadAssetOnBundle("comic", data.text) as GameObject);
                go.transform.SetParent(pnlComic.transform);
                go.GetComponent<RectTransform>().offsetMin = new Vector2(0,0);
                go.GetComponent<RectTransform>().offsetMax = new Vector2(1, 1);
                go.transform.localScale = Vector3.one;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);
                pnlComic.SetActive(true);
                go.SetActive(true);
            }
            else if(data.nama == "Narasi" || data.nama == string.Empty || data.nama == null)
            {
                if (isDialogStart && isSkipDialogStart)
                {
                    NextDialog();
                    return;
                }
                if (!isDialogStart && isSkipDialogEnd)
                {
                    NextDialog();
                    return;
                }
				if(!currBG.GetComponent<AudioSource>().isPlaying)
                {
                    currBG.GetComponent<AudioSource>().Play();
                }
                txtDialogName.transform.parent.gameObject.SetActive(false);
                txtDialogName.text = string.Empty;
                txtDialog.text = WordingControl.GetLocalizedString(data.text).Replace("[E]", "\n");
                currDialog.gameObject.SetActive(false);
                lastDialog.gameObject.SetActive(false);
				pnlComic.SetActive(false);
            }
            else
            {
                if (isDialogStart && isSkipDialogStart)
                {
                    NextDialog();
                    return;
                }
                if (!isDialogStart && isSkipDialogEnd)
                {
                    NextDialog();
                    return;
                }
				if(!currBG.GetComponent<AudioSource>().isPlaying)
                {
                    currBG.GetComponent<AudioSource>().Play();
                }
                currDialog.gameObject.SetActive(true);
                currDialog.color = Color.white;
                Debug.Log("iconnya "+data.icon);
                currDialog.sprite = dialogIcons[data.icon];



                txtDialogName.transform.parent.gameObject.SetActive(true);
                txtDialogName.text = data.nama;
                txtDialog.text = WordingControl.GetLocalizedString(data.text).Replace("[E]", "\n");

                lastDialog.color = Color.grey;

                pnlComic.SetActive(false);
            }
        }

        
    }

    /// <summary>
    /// Sets the skip flag for the current phase and advances. The flag stays set until
    /// StartDialog(true) clears it, so every later comic in this phase is also passed over; the
    /// end-phase flags are cleared only by a start call.
    /// </summary>
    public void SkipComic()
    {
        if (isDialogStart)
        {
            isSkipComicStart = true;
        }
        else
        {
            isSkipComicEnd = true;
        }
        NextDialog();
    }

    /// <summary>
    /// Same as SkipComic, but for narration and spoken entries; comics are still shown.
    /// </summary>
    public void SkipDialog()
    {
        if (isDialogStart)
        {
            isSkipDialogStart = true;
        }
        else
        {
            isSkipDialogEnd = true;
        }
        NextDialog();
    }

    /// <summary>
    /// Handles defeat while isCallLose is unset. It saves, resets time scale to 1, hides both pause
    /// panels, plays the lose clip without looping and marks the battle as stopped. PvP goes to
    /// PvpLose; an adventure reports the result to PlayerData and opens the defeat panel from a
    /// callback.
    /// </summary>
    public void CallGameLose()
    {
        if (isCallLose) return;

        isCallLose = true;
        SaveLoad.Save();
        Time.timeScale = 1;
        pnlPause.SetActive(false);
        pnlPause2.SetActive(false);
        currBG.GetComponent<AudioSource>().clip = audioLose;
        currBG.GetComponent<AudioSource>().loop = false;
        currBG.GetComponent<AudioSource>().Play();

        isStarted = false;
        if (isPvp)
        {
            PvpLose();
        }
        else
        {
            // A non-empty friend id selects the overload that also sends that id. The level
            // argument is currLvl % 20 + 1: currLvl 23 gives 4, and currLvl 19 gives 20.
            if (FriendUiControl.friendid != null && FriendUiControl.friendid != string.Empty)
            {
                PlayerData.GetCurrent().ClearAdventure(currPlanet, currLvl % 20 + 1, 0, false, false, false, FriendUiControl.friendid,
                    OpenPnlDefeatOnSuccess, OpenPnlDefeat);
            }
            else
            {
                PlayerData.GetCurrent().ClearAdventure(currPlanet, currLvl % 20 + 1, 0, false, false, false, OpenPnlDefeatOnSuccess, OpenPnlDefeat);
            }
            
        }
    }

    /// <summary>
    /// Adapts the one-argument success callback to OpenPnlDefeat, whose error code then defaults to
    /// OK.
    /// </summary>
    void OpenPnlDefeatOnSuccess(string result)
    {
        OpenPnlDefeat(result);
    }

    /// <summary>
    /// A non-OK code shows the error instead of the panel. Otherwise the level is reported with a T
    /// prefix during the tutorial (level 5 becomes "T5", or "5" outside it), and the defeat panel
    /// opens.
    /// </summary>
    void OpenPnlDefeat(string result, int errorcode = (int)ServerConnection.Error.OK)
    {
        if (errorcode != (int)ServerConnection.Error.OK)
        {
            ShowError(null, string.Empty, errorcode);
            return;
        }

        AnalyticsHelper.LevelComplete((isTutorial ? "T" : string.Empty) + currLvl, 0);
        pnlDefeat.SetActive(true);
    }

    /// <summary>
    /// Handles victory while isCallWin is unset. The end dialog runs only when the entry at
    /// dialogId is an END entry and the battle is neither a dungeon nor PvP; otherwise GameWin runs
    /// directly. StartDialog(false) reaches GameWin once its dialog finishes.
    /// </summary>
    public void CallGameWin()
    {

        if (isCallWin) return;

        isCallWin = true;
        isStarted = false;
        isDialog = false;
        // dialogId is left on the entry where the start phase stopped, so this tests the first
        // entry after the opening dialog.
        if (dialogId < dialogs.sequence.Count && dialogs.sequence[dialogId].position == DialogData.DialPos.END)
        {
            isDialog = true;
        }
        if(!isDialog || isDungeon || isPvp)
        {
            GameWin();
        }
        else
        {
            StartDialog(false);
        }
    }

    /// <summary>
    /// Time scale is reset before the isWin guard, so even repeat calls unpause the game. The first
    /// call hides the HUD panels, triggers the Win animation on every hero, moves the camera, plays
    /// the win clip once and schedules GameWin2.
    /// </summary>
    public void GameWin()
    {
        Time.timeScale = 1;
        if (isWin) return;

        GameUIControl._current.pnlHp.SetActive(false);
        GameUIControl._current.pnlSpecial.SetActive(false);
        GameUIControl._current.pnlTop.SetActive(false);
        foreach (var hero in heroes)
        {
            hero.GetComponent<Animator>().SetTrigger("Win");
        }
        CameraRotateControl._current.CameraPosMidBoss();
        SetWinSpeaker();
        
        currBG.GetComponent<AudioSource>().clip = audioWin;
        currBG.GetComponent<AudioSource>().loop = false;
        currBG.GetComponent<AudioSource>().Play();
        isWin = true;
        // Invoke finds GameWin2 by name after 4 seconds of scaled game time, so renaming that
        // method breaks this call without a compile error.
        Invoke("GameWin2", 4);
    }
}
