/*
 * Builds one battle scene. It loads the player's party, an optional friend leader and up to three
 * enemy waves from asset bundles, then places them in fixed formations under the stage objects.
 * The party and the friend go into heroes, and each wave's units go into stages[0..2].enemies. In
 * PvP mode the enemy waves are first replaced by a single-level stage list parsed from
 * enemyPvpFormation. waveCount is raised once for the first wave and once for each later wave that
 * has enemies. Only after every unit exists are hero active, passive and item skills prepared, so
 * those steps see the fully filled lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GUIAnimator;
using System.Xml.Serialization;
using Facebook.Unity;
using System.Linq;

public partial class GameControl : MonoBehaviour {

	/// <summary>
	/// Rebuilds heroes and all three stages' enemy lists from heroData, friendData and
	/// usedStageList[currLvl], or from enemyPvpFormation in PvP. waveCount is only incremented
	/// here, never reset, so it keeps growing across repeated calls.
	/// </summary>
	public void PrepareHero(){
		// A new list replaces the old one. Objects from an earlier call are not destroyed in this
		// method.
		heroes=new List<HeroControl>();
		
		// Formation slot index. It is shared by the party loop and the friend block, so the friend
		// takes the slot right after the last party hero.
		int counter = 0;
		// Ends up equal to heroData.Count. It is only used to centre slot 0 when the party has
		// exactly one member.
		int partyCount=0;
		foreach(CharacterBattle character in heroData){
			partyCount++;
		}
		// Fixed at four slots. heroData entries past index 3 are ignored, and the i <
		// heroData.Count check covers smaller parties.
		for(int i=0;i<4;i++){
			if(i<heroData.Count){
				// The inventory record gives the character code. The same record is looked up
				// again for the costume and transcend values.
				CharacterStatus inven = PlayerData.GetCurrent().GetCharByInvenId(heroData[i].invenid);
				CharacterData character = charList.GetCharByCode(inven.charCode);
				int costumeId =PlayerData.GetCurrent().GetCharByInvenId(heroData[i].invenid).costumeid;
				int transId =PlayerData.GetCurrent().GetCharByInvenId(heroData[i].invenid).transcendstat;
				GameObject buffEff=(GameObject)Instantiate(buffEffect);
				// The prefab name gets "_" plus the costume id only when the id is nonzero. For
				// example, costume 2 loads prefabName + "_2", while costume 0 loads prefabName
				// unchanged.
				GameObject mdl=(GameObject) Instantiate((GameObject)BundlesReferences.LoadAssetOnBundle("prefab",character.prefabName+(costumeId==0?string.Empty:"_"+costumeId)));
				// The controller name drops the last three characters of prefabName before adding
				// the same costume suffix. For example, a 10-character prefabName keeps its first
				// 7 characters. prefabName shorter than 3 characters makes Substring throw.
				mdl.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)BundlesReferences.LoadAssetOnBundle("animatorbattle",character.prefabName.Substring(0,character.prefabName.Length-3) +(costumeId==0?string.Empty:"_"+costumeId));
				mdl.transform.SetParent(stages[0].obj.transform);
				// Scale comes from realSize on the instantiated prefab's HeroControl, so each
				// model sizes itself.
				mdl.transform.localScale = Vector3.one*mdl.GetComponent<HeroControl>().realSize;
				// Heroes are yawed 270 degrees and enemies 90 degrees, so the two sides face in
				// opposite directions.
				mdl.transform.localEulerAngles = Vector3.up*270;
				mdl.GetComponent<Animator>().enabled=true;
				mdl.GetComponent<HeroControl>().enabled=true;
				// The buff effect becomes a child at the model's origin, so it follows the model.
				// It is also stored as buffHolder.
				buffEff.transform.SetParent(mdl.transform);
				buffEff.transform.localPosition = Vector3.zero;
				mdl.GetComponent<HeroControl>().buffHolder = buffEff;
				// Hero formation on positive x. Slot 0 sits at (3,0,0) when alone, otherwise at
				// (3,0,-1.45). Slot 1 sits at (3.5,0,1.45).
				if(counter==0){
					if(partyCount==1){
						mdl.transform.localPosition=new Vector3(3f,0,0);
					}else{
						mdl.transform.localPosition=new Vector3(3f,0,-1.45f);
					}
				}else if(counter==1){
					mdl.transform.localPosition=new Vector3(3.5f,0,1.45f);
				}else{
					// A friend leader counts as present only when the string is both non-null and
					// non-empty. The same test later decides whether the friend is spawned.
					if(FriendUiControl.friendLeader!=null&&FriendUiControl.friendLeader!=string.Empty){
						mdl.transform.localPosition=new Vector3(5f,0,2f);
					}else{
						mdl.transform.localPosition=new Vector3(5.5f,0,0);
					}
				}
				// Stores the inventory id for this unit. The friend unit gets -1 instead.
				mdl.GetComponent<HeroControl>().charInvenidx=inven.invenId;
				heroes.Add(mdl.GetComponent<HeroControl>());
				// The object is activated before costumeid, transcendId and status are assigned.
				// Those two ids are already set when SetStatus runs.
				mdl.gameObject.SetActive(true);
				mdl.GetComponent<HeroControl>().costumeid=costumeId;
				mdl.GetComponent<HeroControl>().transcendId=transId;
				mdl.GetComponent<HeroControl>().SetStatus(heroData[i]);
				// Logs how many icons are loaded and which key is being looked for.
				Debug.Log("isi char icon"+charIcons.Count+" nyari "+character.icon+(costumeId==0?string.Empty:"_"+costumeId));
				// Icon fallback for a unit with icon "05" and costume 3. It tries "05_3", then
				// "05". If "05" itself is absent it uses "00" without trying "05_3". charIcons
				// must contain "00" when that branch is hit, or the indexer throws
				// KeyNotFoundException.
				if(charIcons.ContainsKey(character.icon)){
					if(charIcons.ContainsKey(character.icon+(costumeId==0?string.Empty:"_"+costumeId)))
						mdl.GetComponent<HeroControl>().atbIconSprite = charIcons[character.icon+(costumeId==0?string.Empty:"_"+costumeId)];
					else
						mdl.GetComponent<HeroControl>().atbIconSprite = charIcons[character.icon];
				}else{
					mdl.GetComponent<HeroControl>().atbIconSprite = charIcons["00"];
				}
				// Advances only for heroes actually created, so it equals the party size after the
				// loop.
				counter++;
			}
		}
		// The friend leader is spawned after the party from friendData. It uses the same load,
		// scale, facing and buff setup as a party hero.
		if(FriendUiControl.friendLeader!=null&&FriendUiControl.friendLeader!=string.Empty){
				CharacterData character = charList.GetCharByCode(friendData.code);
				GameObject buffEff=(GameObject)Instantiate(buffEffect);
				GameObject mdl=(GameObject) Instantiate((GameObject)BundlesReferences.LoadAssetOnBundle("prefab",character.prefabName+(friendData.costumeid==0?string.Empty:"_"+friendData.costumeid)));
				// This controller name is only the trimmed prefab name and carries no costume
				// suffix, unlike the model prefab loaded just above.
				mdl.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)BundlesReferences.LoadAssetOnBundle("animatorbattle",character.prefabName.Substring(0,character.prefabName.Length-3));
				mdl.transform.SetParent(stages[0].obj.transform);
				mdl.transform.localScale = Vector3.one*mdl.GetComponent<HeroControl>().realSize;
				mdl.transform.localEulerAngles = Vector3.up*270;
				mdl.GetComponent<Animator>().enabled=true;
				mdl.GetComponent<HeroControl>().enabled=true;
				buffEff.transform.SetParent(mdl.transform);
				buffEff.transform.localPosition = Vector3.zero;
				mdl.GetComponent<HeroControl>().buffHolder = buffEff;
				// counter here is the party size. With 0 heroes the friend sits at (3,0,-1.45),
				// because partyCount is 0. With 1 hero it sits at (3.5,0,1.45), and with 2 heroes
				// at (5,0,2). With 3 or 4 heroes it sits at (5,0,0).
				if(counter==0){
					if(partyCount==1){
						mdl.transform.localPosition=new Vector3(3f,0,0);
					}else{
						mdl.transform.localPosition=new Vector3(3f,0,-1.45f);
					}
				}else if(counter==1){
					mdl.transform.localPosition=new Vector3(3.5f,0,1.45f);
				}else if(counter==2){
					if(FriendUiControl.friendLeader!=null&&FriendUiControl.friendLeader!=string.Empty){
						mdl.transform.localPosition=new Vector3(5f,0,2f);
					}else{
						mdl.transform.localPosition=new Vector3(5.5f,0,0);
					}
				}else{
					mdl.transform.localPosition=new Vector3(5f,0,0);
				}
				// -1 marks a unit with no entry in the player's inventory.
				mdl.GetComponent<HeroControl>().charInvenidx=-1;
				heroes.Add(mdl.GetComponent<HeroControl>());
				mdl.gameObject.SetActive(true);
				// The friend gets no costumeid or transcendId assignment before SetStatus, unlike
				// party heroes.
				mdl.GetComponent<HeroControl>().SetStatus(friendData);
				// Same icon fallback as for party heroes, keyed by the friend's costume id.
				if(charIcons.ContainsKey(character.icon)){
					if(charIcons.ContainsKey(character.icon+(friendData.costumeid==0?string.Empty:"_"+friendData.costumeid)))
						mdl.GetComponent<HeroControl>().atbIconSprite = charIcons[character.icon+(friendData.costumeid==0?string.Empty:"_"+friendData.costumeid)];
					else
						mdl.GetComponent<HeroControl>().atbIconSprite = charIcons[character.icon];
				}else{
					mdl.GetComponent<HeroControl>().atbIconSprite = charIcons["00"];
				}
				
				counter++;
				
		}
		
		// PvP replaces the stage list with a single entry whose waves 2 and 3 are empty, so only
		// one enemy wave spawns. currLvl is forced to 0 to select that entry.
		if(isPvp){
			usedStageList=new StageList();
			StageContent stgNow=new StageContent();
			stgNow.stage1=new List<StageContent.Enemy>();
			stgNow.stage2=new List<StageContent.Enemy>();
			stgNow.stage3=new List<StageContent.Enemy>();
			// Entries are separated by ';' and empty entries are skipped. For example, "a.10;b.12"
			// yields two enemies.
			String[] tempEnemy=enemyPvpFormation.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
			foreach(String cha in tempEnemy){
				// Each entry is split on '.'. Part 0 is the code and part 1 is parsed with
				// int.Parse. An entry without a '.' throws IndexOutOfRangeException, and a
				// non-numeric part 1 throws FormatException.
				StageContent.Enemy newEnm = new StageContent.Enemy(cha.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[0],int.Parse(cha.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries)[1]));
				stgNow.stage1.Add(newEnm);
			}
			usedStageList.stageListActual=new List<StageContent>();
			usedStageList.stageListActual.Add(stgNow);
			currLvl=0;
		}
		
		//prep enemy stage 
		stages[0].enemies=new List<HeroControl>();
		// Reset so each wave lays out its own formation from slot 0.
		counter=0;
		// The first wave always counts as a wave, even when stage1 is empty.
		waveCount++;
		// Total enemies in the wave. The formation uses it to centre a lone enemy and to choose
		// slot 2's position.
		int enemyCnt= usedStageList.stageListActual[currLvl].stage1.Count;
		for(int i=0;i<enemyCnt;i++){
			// Each Enemy supplies code, level and costume id. The costume id picks the prefab and
			// controller variant the same way as for heroes.
			StageContent.Enemy enemy =usedStageList.stageListActual[currLvl].stage1[i];
			CharacterData character = charList.GetCharByCode(enemy.code);
			GameObject buffEff=(GameObject)Instantiate(buffEffect);
			GameObject mdl=(GameObject) Instantiate((GameObject)BundlesReferences.LoadAssetOnBundle("prefab",character.prefabName+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)));
			mdl.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)BundlesReferences.LoadAssetOnBundle("animatorbattle",character.prefabName.Substring(0,character.prefabName.Length-3)+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid));
			mdl.transform.SetParent(stages[0].obj.transform);
			mdl.transform.localScale = Vector3.one*mdl.GetComponent<HeroControl>().realSize;
			// isProta false marks the unit as enemy side.
			mdl.transform.localEulerAngles = Vector3.up*90;
			mdl.GetComponent<HeroControl>().isProta=false;
			mdl.GetComponent<Animator>().enabled=true;
			mdl.GetComponent<HeroControl>().enabled=true;
			buffEff.transform.SetParent(mdl.transform);
			buffEff.transform.localPosition = Vector3.zero;
			mdl.GetComponent<HeroControl>().buffHolder = buffEff;
			// Enemy formation on negative x. Slot 0 sits at (-3,0,0) when alone, otherwise at
			// (-3,0,-1). Slot 1 sits at (-3,0,1).
			if(counter==0){
				if(enemyCnt==1){
					mdl.transform.localPosition=new Vector3(-3f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-3f,0,-1f);
				}
			}else if(counter==1){
				mdl.transform.localPosition=new Vector3(-3f,0,1f);
			}else if(counter==2){
				if(enemyCnt==3||enemyCnt==5){
					mdl.transform.localPosition=new Vector3(-5f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-5f,0,-2f);
				}
			}else if(counter==3){
				mdl.transform.localPosition=new Vector3(-5f,0,2f);
			}else{
				mdl.transform.localPosition=new Vector3(-5f,0,-2);
			}
			// Enemy special skills are copied from the skill list: skill1 into specials[0] and
			// skill2 into specials[1]. Both are skipped in the tutorial or when the code is empty.
			// The prefab's specials must hold at least two entries.
			Skill skillCek=null;
			
			// target, name and cooldown are overwritten. name is passed through localization
			// first.
			if(character.skill1!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( character.skill1,0);
					int counterSub = 0;
					mdl.GetComponent<HeroControl>().specials[0].target=skillCek.target;
					mdl.GetComponent<HeroControl>().specials[0].name=WordingControl.GetLocalizedString(skillCek.name);
					mdl.GetComponent<HeroControl>().specials[0].cooldown=skillCek.cooldown;
					foreach(Skill.SubSkill skillNow in skillCek.subSkill){
						// The prefab's sub-skill list only grows to fit the skill. Entries beyond
						// the skill's sub-skill count keep whatever the prefab held.
						if(counterSub>= mdl.GetComponent<HeroControl>().specials[0].subSkills.Count){
							mdl.GetComponent<HeroControl>().specials[0].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
						}
						mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].code = skillNow.code;
						mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condition = skillNow.condition;
						mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condType = skillNow.condType;
						mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].dur = skillNow.dur;
						mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].point = skillNow.point;
						counterSub++;
					}
			}
			// Same copy for the second skill into specials[1].
			if(character.skill2!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( character.skill2,0);
				int counterSub = 0;
				mdl.GetComponent<HeroControl>().specials[1].target=skillCek.target;
				mdl.GetComponent<HeroControl>().specials[1].name=WordingControl.GetLocalizedString(skillCek.name);
				mdl.GetComponent<HeroControl>().specials[1].cooldown=skillCek.cooldown;
				foreach(Skill.SubSkill skillNow in skillCek.subSkill){
					if(counterSub>= mdl.GetComponent<HeroControl>().specials[1].subSkills.Count){
						mdl.GetComponent<HeroControl>().specials[1].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
					}
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].code = skillNow.code;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condition = skillNow.condition;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condType = skillNow.condType;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].dur = skillNow.dur;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].point = skillNow.point;
					counterSub++;
				}
			}
			// Enemies get a fresh status with the wave's code and level and plus fixed at 0. They
			// do not use inventory data.
			GameControl.CharacterBattle status =new GameControl.CharacterBattle();
			status.code = enemy.code;
			status.lvl = enemy.lvl;
			status.plus=0;
			// The unit is registered in the wave's enemy list before its status is set.
			stages[0].enemies.Add(mdl.GetComponent<HeroControl>());
			mdl.GetComponent<HeroControl>().SetStatus(status);
			
			// Same icon fallback as heroes, using the enemy's costume id.
			if(charIcons.ContainsKey(character.icon)){
				if(charIcons.ContainsKey(character.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)))
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[character.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)];
				else
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[character.icon];
			}else{
				mdl.GetComponent<HeroControl>().atbIconSprite = charIcons["00"];
			}
			
			// Enemies are activated last, after status and icon are set, unlike heroes.
			mdl.SetActive(true);
			
			counter++;
		}
		
		
		//prep enemy stage 2
		stages[1].enemies=new List<HeroControl>();
		// Wave 2 repeats wave 1's setup under stages[1]. waveCount rises only when this wave has
		// enemies.
		counter=0;
		enemyCnt= usedStageList.stageListActual[currLvl].stage2.Count;
		if(enemyCnt>0)
			waveCount++;
		// The loop bound is read straight from stage2, which equals enemyCnt.
		for(int i=0;i<usedStageList.stageListActual[currLvl].stage2.Count;i++){
			StageContent.Enemy enemy =usedStageList.stageListActual[currLvl].stage2[i];
			// Looks up the character data for this wave-2 enemy by its code.
			CharacterData sampleChar = charList.GetCharByCode(enemy.code);
			GameObject buffEff=(GameObject)Instantiate(buffEffect);
			GameObject mdl=(GameObject) Instantiate((GameObject)BundlesReferences.LoadAssetOnBundle("prefab",sampleChar.prefabName+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)));
			// Controller name with the costume suffix, as in wave 1.
			mdl.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)BundlesReferences.LoadAssetOnBundle("animatorbattle",sampleChar.prefabName.Substring(0,sampleChar.prefabName.Length-3)+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid));
			// isProta false marks the unit as enemy side.
			mdl.GetComponent<HeroControl>().isProta=false;
			mdl.transform.SetParent(stages[1].obj.transform);
			mdl.transform.localScale = Vector3.one*mdl.GetComponent<HeroControl>().realSize;
			mdl.transform.localEulerAngles = Vector3.up*90;
			mdl.GetComponent<Animator>().enabled=true;
			mdl.GetComponent<HeroControl>().enabled=true;
			buffEff.transform.SetParent(mdl.transform);
			buffEff.transform.localPosition = Vector3.zero;
			mdl.GetComponent<HeroControl>().buffHolder = buffEff;
			Skill skillCek=null;
			// Special skills are copied as in wave 1, and also skipped in the tutorial or when the
			// code is empty.
			if(sampleChar.skill1!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( sampleChar.skill1,0);
				int counterSub = 0;
				mdl.GetComponent<HeroControl>().specials[0].target=skillCek.target;
				mdl.GetComponent<HeroControl>().specials[0].name=WordingControl.GetLocalizedString(skillCek.name);
				mdl.GetComponent<HeroControl>().specials[0].cooldown=skillCek.cooldown;
				foreach(Skill.SubSkill skillNow in skillCek.subSkill){
					// The sub-skill list only grows, never shrinks.
					if(counterSub>= mdl.GetComponent<HeroControl>().specials[0].subSkills.Count){
						mdl.GetComponent<HeroControl>().specials[0].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
					}
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].code = skillNow.code;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condition = skillNow.condition;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condType = skillNow.condType;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].dur = skillNow.dur;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].point = skillNow.point;
					counterSub++;
				}
			}
			// Second skill into specials[1].
			if(sampleChar.skill2!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( sampleChar.skill2,0);
				int counterSub = 0;
				mdl.GetComponent<HeroControl>().specials[1].target=skillCek.target;
				mdl.GetComponent<HeroControl>().specials[1].name=WordingControl.GetLocalizedString(skillCek.name);
				mdl.GetComponent<HeroControl>().specials[1].cooldown=skillCek.cooldown;
				foreach(Skill.SubSkill skillNow in skillCek.subSkill){
					if(counterSub>= mdl.GetComponent<HeroControl>().specials[1].subSkills.Count){
						mdl.GetComponent<HeroControl>().specials[1].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
					}
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].code = skillNow.code;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condition = skillNow.condition;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condType = skillNow.condType;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].dur = skillNow.dur;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].point = skillNow.point;
					counterSub++;
				}
			}
			// In this wave the unit joins the enemy list before it is positioned.
			stages[1].enemies.Add(mdl.GetComponent<HeroControl>());
			// Same five-slot layout as wave 1, based on this wave's enemyCnt.
			if(counter==0){
				if(enemyCnt==1){
					mdl.transform.localPosition=new Vector3(-3f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-3f,0,-1f);
				}
			}else if(counter==1){
				mdl.transform.localPosition=new Vector3(-3f,0,1f);
			}else if(counter==2){
				if(enemyCnt==3||enemyCnt==5){
					mdl.transform.localPosition=new Vector3(-5f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-5f,0,-2f);
				}
			}else if(counter==3){
				mdl.transform.localPosition=new Vector3(-5f,0,2f);
			}else{
				mdl.transform.localPosition=new Vector3(-5f,0,-2);
			}
			// Fresh status with code and level from the stage entry and plus fixed at 0.
			CharacterBattle status =new CharacterBattle();
            status.code = enemy.code;
            status.lvl = enemy.lvl;
			status.plus=0;
			mdl.GetComponent<HeroControl>().SetStatus(status);
			// Same icon fallback, with "00" as the last resort.
			if(charIcons.ContainsKey(sampleChar.icon)){
				if(charIcons.ContainsKey(sampleChar.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)))
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[sampleChar.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)];
				else
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[sampleChar.icon];
			}else{
				mdl.GetComponent<HeroControl>().atbIconSprite = charIcons["00"];
			}
			// Activated after status and icon are set.
			mdl.SetActive(true);
			
			counter++;
		}
		
		//prep enemy stage 3
		stages[2].enemies=new List<HeroControl>();
		// Wave 3 repeats the setup under stages[2]. waveCount rises only when stage3 has enemies.
		counter=0;
		enemyCnt= usedStageList.stageListActual[currLvl].stage3.Count;
		if(enemyCnt>0)
			waveCount++;
		// The loop bound is read straight from stage3.
		for(int i=0;i<usedStageList.stageListActual[currLvl].stage3.Count;i++){
			StageContent.Enemy enemy =usedStageList.stageListActual[currLvl].stage3[i];
			// Looks up the character data for this wave-3 enemy by its code.
			CharacterData character = charList.GetCharByCode(enemy.code);
			GameObject buffEff=(GameObject)Instantiate(buffEffect);
			GameObject mdl=(GameObject) Instantiate((GameObject)BundlesReferences.LoadAssetOnBundle("prefab",character.prefabName+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)));
			// The controller name here carries no costume suffix, even though the model prefab
			// does.
			mdl.GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)BundlesReferences.LoadAssetOnBundle("animatorbattle",character.prefabName.Substring(0,character.prefabName.Length-3));
			mdl.transform.SetParent(stages[2].obj.transform);
			mdl.transform.localScale = Vector3.one*mdl.GetComponent<HeroControl>().realSize;
			mdl.transform.localEulerAngles = Vector3.up*90;
			// isProta false marks the unit as enemy side.
			mdl.GetComponent<HeroControl>().isProta=false;
			mdl.GetComponent<Animator>().enabled=true;
			mdl.GetComponent<HeroControl>().enabled=true;
			buffEff.transform.SetParent(mdl.transform);
			buffEff.transform.localPosition = Vector3.zero;
			mdl.GetComponent<HeroControl>().buffHolder = buffEff;
			Skill skillCek=null;
			// Special skills are copied as in the earlier waves.
			if(character.skill1!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( character.skill1,0);
				int counterSub = 0;
				mdl.GetComponent<HeroControl>().specials[0].target=skillCek.target;
				mdl.GetComponent<HeroControl>().specials[0].name=WordingControl.GetLocalizedString(skillCek.name);
				mdl.GetComponent<HeroControl>().specials[0].cooldown=skillCek.cooldown;
				foreach(Skill.SubSkill skillNow in skillCek.subSkill){
					// The sub-skill list only grows to fit the skill.
					if(counterSub>= mdl.GetComponent<HeroControl>().specials[0].subSkills.Count){
						mdl.GetComponent<HeroControl>().specials[0].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
					}
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].code = skillNow.code;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condition = skillNow.condition;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].condType = skillNow.condType;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].dur = skillNow.dur;
					mdl.GetComponent<HeroControl>().specials[0].subSkills[counterSub].point = skillNow.point;
					counterSub++;
				}
			}
			// Second skill into specials[1].
			if(character.skill2!=string.Empty&&!isTutorial){
				skillCek=skillList.GetSkillDetail( character.skill2,0);
				int counterSub = 0;
				mdl.GetComponent<HeroControl>().specials[1].target=skillCek.target;
				mdl.GetComponent<HeroControl>().specials[1].name=WordingControl.GetLocalizedString(skillCek.name);
				mdl.GetComponent<HeroControl>().specials[1].cooldown=skillCek.cooldown;
				foreach(Skill.SubSkill skillNow in skillCek.subSkill){
					if(counterSub>= mdl.GetComponent<HeroControl>().specials[1].subSkills.Count){
						mdl.GetComponent<HeroControl>().specials[1].subSkills.Add(new HeroControl.SpecialSkill.SubSkill());
					}
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].code = skillNow.code;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condition = skillNow.condition;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].condType = skillNow.condType;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].dur = skillNow.dur;
					mdl.GetComponent<HeroControl>().specials[1].subSkills[counterSub].point = skillNow.point;
					counterSub++;
				}
			}
			// The unit is added to the wave-3 enemy list before it is positioned.
			stages[2].enemies.Add(mdl.GetComponent<HeroControl>());
			// Same five-slot layout based on stage3's count.
			if(counter==0){
				if(enemyCnt==1){
					mdl.transform.localPosition=new Vector3(-3f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-3f,0,-1f);
				}
			}else if(counter==1){
				mdl.transform.localPosition=new Vector3(-3f,0,1f);
			}else if(counter==2){
				if(enemyCnt==3||enemyCnt==5){
					mdl.transform.localPosition=new Vector3(-5f,0,0);
				}else{
					mdl.transform.localPosition=new Vector3(-5f,0,-2f);
				}
			}else if(counter==3){
				mdl.transform.localPosition=new Vector3(-5f,0,2f);
			}else{
				mdl.transform.localPosition=new Vector3(-5f,0,-2);
			}
			// Fresh status with code and level from the stage entry and plus fixed at 0.
			CharacterBattle status =new CharacterBattle();
            status.code = enemy.code;
            status.lvl = enemy.lvl;
			status.plus=0;
			mdl.GetComponent<HeroControl>().SetStatus(status);
			// Same icon fallback. "00" must exist in charIcons when the base key is missing.
			if(charIcons.ContainsKey(character.icon)){
				if(charIcons.ContainsKey(character.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)))
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[character.icon+(enemy.costumeid==0?string.Empty:"_"+enemy.costumeid)];
				else
					mdl.GetComponent<HeroControl>().atbIconSprite=charIcons[character.icon];
			}else{
				mdl.GetComponent<HeroControl>().atbIconSprite = charIcons["00"];
			}
			// Activated last, after status and icon are set.
			mdl.SetActive(true);
			
			counter++;
		}
		
		// Runs only after heroes and every wave's enemy list are filled. The three preparation
		// steps run in this fixed order: active skills, passive skills, then item skills.
		PrepareHeroSkill();
		PrepareHeroPassiveSkill();
		PrepareHeroItemSkill();
	}
}
