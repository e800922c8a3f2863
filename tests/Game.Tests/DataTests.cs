/*
 * Loads the game's lists after a returning launch and checks each cross-reference: every hero's
 * skills and first transcend tier, every enemy and loot code of the story, tutorial and dungeon
 * stages, the four element items, each item's buff, and each costume detail. It then checks the
 * stage backgrounds by code.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DataTests
	{
		[Fact]
		public void EveryListFindsTheEntriesTheJobsLookUp()
		{
			using (GameRun game = new GameRun())
			{
				game.LaunchReturning();
				MenuControl m = MenuControl._current;
				Assert.NotNull(m.charTemplate.GetCharByCode("H00_01"));
				foreach (CharacterData c in m.charTemplate.characters.Characters)
				{
					foreach (string skill in new[] { c.skill1, c.skill2, c.skillPasif, c.skillLeader }.Where(s => !string.IsNullOrEmpty(s)))
						Assert.True(m.skillList.GetSkillDetail(skill) != null, c.code + " skill " + skill);
					// The transcend code is the hero code without its last three characters, so
					// "H00_01" looks up "H00" at tier 1.
					Assert.True(m.transcendList.GetTranscendByCode(c.code.Substring(0, c.code.Length - 3), 1).hp > 0, c.code + " transcend");
				}
				foreach (StageList list in new[] { m.stageList, m.tutorialList, m.dungeonList })
				{
					Assert.NotEmpty(list.stageListActual);
					foreach (StageContent stage in list.stageListActual)
					{
						foreach (StageContent.Enemy e in stage.stage1.Concat(stage.stage2).Concat(stage.stage3))
							Assert.True(m.charTemplate.GetCharByCode(e.code) != null, "enemy " + e.code);
						foreach (StageContent.Loot l in stage.loot)
							Assert.True(m.itemTemplate.GetItemByCode(l.code) != null || m.charTemplate.GetCharByCode(l.code) != null, "loot " + l.code);
					}
				}
				foreach (string element in new[] { "EL_01", "EL_02", "EL_03", "EL_04" })
					Assert.NotNull(m.itemTemplate.GetItemByCode(element));
				foreach (Item item in m.itemTemplate.items.items.Where(i => !string.IsNullOrEmpty(i.buffCode)))
					Assert.True(m.buffList.GetBUffByCode(item.buffCode) != null, item.code + " buff " + item.buffCode);
				foreach (Costume costume in m.costumeList.costumes.costumes)
					foreach (CostumeDetail detail in costume.costumedetail)
						Assert.NotNull(m.costumeList.GetCostumeDetail(costume.codehero, detail.id));

				StageBGList backgrounds = new GameObject("bg").AddComponent<StageBGList>();
				// A freshly added StageBGList is filled by RefreshList before any lookup.
				backgrounds.RefreshList();
				foreach (string code in new[] { "P1", "DG", "PVP" })
					Assert.Equal(code, backgrounds.GetStageByCode(code).code);
			}
		}
	}
}
