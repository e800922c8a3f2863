/*
 * Checks the battle rules of story stage 1 by driving a real GameRun instead of building units by
 * hand. Most tests use Fighting to start the story, skip the opening dialogue, wait until the
 * battle has started with nobody attacking, and hold every ATB bar at -100 so no turn starts
 * unasked. Tests then set unit and battle fields directly, reach private members through the
 * reflection helpers, and advance virtual time by single frames or by seconds before asserting.
 * Each test disposes its own GameRun, and the last test reads the exp tables without one.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
	/// <summary>The rules a battle rests on, on the units of story stage 1 as the game sets them up.</summary>
	public class BattleRulesTests
	{
		/// <summary>
		/// Any takes public and private instance members, so Get, Set and Run can reach private
		/// fields and methods by name; an unknown name makes GetField or GetMethod return null,
		/// which throws on use, and an exception inside Run's method comes out wrapped in a
		/// TargetInvocationException.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }
		static void Set(object o, string field, object value) { o.GetType().GetField(field, Any).SetValue(o, value); }
		static void Run(object o, string method, params object[] args) { o.GetType().GetMethod(method, Any).Invoke(o, args); }

		/// <summary>Stage 1 with its opening dialogue skipped, fighting, no one attacking, every bar far from full.</summary>
		static GameControl Fighting(GameRun game)
		{
			StartStory(game, 1);
			GameControl battle = GameControl._current;
			game.Tap("btnSkip");
			// Returning between turns lets each test set up its own attack without one already
			// running.
			RunUntil(() => battle.isStarted && !battle.isAnybodyAttacking());
			Hold(battle);
			return battle;
		}

		/// <summary>
		/// A bar charges towards full from -100, so no side starts an attack during a short run;
		/// tests that run whole seconds call this again.
		/// </summary>
		static void Hold(GameControl battle)
		{
			for (int i = 0; i < battle.heroATBs.Count; i++) battle.heroATBs[i] = -100;
			for (int i = 0; i < battle.enemyATBs.Count; i++) battle.enemyATBs[i] = -100;
		}

		[Fact]
		public void BarsChargeByAttackSpeedAndTheSidesTakeTurns()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl hero = battle.heroes[0], enemy = battle.enemies[0];
				// Per frame a bar gains deltaTime × aspd / 100 × speedMultiplier; with aspd 50, a
				// multiplier of 1 and a 0.02 s frame, 0.5 becomes 0.51.
				battle.heroATBs[0] = 0.5f;
				EngineHost.Frame();
				Assert.Equal(0.5f + Time.deltaTime * hero.aspd / 100f * battle.speedMultiplier, battle.heroATBs[0], 5);
				Assert.Equal(50f, hero.aspdBase, 3);

				// Both full: the side that did not act last goes first; a full bar restarts from 0.
				battle.heroATBs[0] = 1.5f;
				battle.enemyATBs[0] = 1.5f;
				// Heroes acted last, so with both bars full the enemy goes first and its bar
				// restarts.
				battle.isLastHero = true;
				EngineHost.Frame();
				Assert.Same(enemy, battle.attacker);
				Assert.Equal(0f, battle.enemyATBs[0], 2);
				RunUntil(() => !battle.isAnybodyAttacking());
				// Only the enemy bar is refilled while the hero bar still holds 1.5; the enemy
				// acted last, so the hero goes now.
				battle.enemyATBs[0] = 1.5f;
				EngineHost.Frame();
				Assert.Same(hero, battle.attacker);
			}
		}

		[Fact]
		public void DamageFollowsTheDefenceCurvePierceBlockTheMinimumCriticalTiersAndMiss()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl hero = battle.heroes[0], enemy = battle.enemies[0];
				hero.attackDistribution = new float[] { 1f };
				// Against DEF 100 the curve is x·x/(x+100): 100 incoming gives 10000/200 = 50, and
				// a piercing hit skips it and lands the full 100.
				enemy.DEF = 100;
				// Resets HP and the hit state, runs Flinched and returns the HP lost.
				float Hit(float incoming, bool pierce = false)
				{
					enemy.HPRem = 10000;
					enemy.hitIdx = 0;
					enemy.incomingDamage = incoming;
					enemy.attacker = hero;
					enemy.attackerPierce = pierce;
					enemy.Flinched(false);
					return 10000 - enemy.HPRem;
				}
				Assert.Equal(50f, Hit(100));
				Assert.Equal(100f, Hit(100, true));
				// BLOCK brings the 50 down to 35, and a 1-point hit, whose curve value is 1/101,
				// still deals the minimum 1.
				enemy.AddBuff("BLOCK", 20, 10, false, false, 100, Skill.CondType.ATTACKED, 0, 5);
				Assert.Equal(35f, Hit(100));
				Assert.Equal(1f, Hit(1));

				// A normal attack rolls the crit tier once: the strongest sure tier wins.
				int p = hero.GetAttackPower();
				float Swing()
				{
					enemy.HPRem = 10000;
					Set(hero, "target", enemy.gameObject);
					Set(hero, "damageIdx", 0);
					Run(hero, "HitEnemy");
					EngineHost.Frame();
					return 10000 - enemy.HPRem;
				}
				// Removes BLOCK so only the crit tiers change a swing.
				enemy.buffOn.Clear();
				hero.AddBuff("CRITICAL", 150, 10, false, false, 100);
				Assert.Equal((int)(p * p / (float)(p + 100) * 1.5f), Swing());
				hero.AddBuff("CRITICAL", 200, 10, false, false, 100);
				Assert.Equal((int)(p * p / (float)(p + 100) * 2f), Swing());
				Assert.Equal(2, battle.criticalCount);
				// EVASION at 100 makes the swing miss, so nothing is dealt.
				enemy.AddBuff("EVASION", 100, 10, false);
				Assert.Equal(0f, Swing());
			}
		}

		[Fact]
		public void BuffsStackOrKeepTheMaximumImmunityBlocksPermanentOnesStayAndPoisonTicks()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl hero = battle.heroes[0];
				// ATTPLUS adds up to 30, HASTE keeps the larger 30, and a second TAUNT leaves the
				// first one's 5; reading twice shows GetBuff changes nothing.
				hero.AddBuff("ATTPLUS", 10, 10, false);
				hero.AddBuff("ATTPLUS", 20, 10, false);
				hero.AddBuff("HASTE", 10, 10, false);
				hero.AddBuff("HASTE", 30, 10, false);
				hero.AddBuff("TAUNT", 5, 10, false);
				hero.AddBuff("TAUNT", 9, 10, false);
				for (int i = 0; i < 2; i++)
				{
					Assert.Equal(30f, hero.GetBuff("ATTPLUS").point);
					Assert.Equal(30f, hero.GetBuff("HASTE").point);
					Assert.Equal(5f, hero.GetBuff("TAUNT").point);
				}
				// The 30-point ATTPLUS raises STR by 30 %.
				Assert.Equal(Mathf.RoundToInt(hero.STR * 1.3f), hero.GetFinalSTR());

				hero.AddBuff("IMMUNE", 0, 10, false);
				// STUN, given with true as the fourth argument, is refused while IMMUNE is on.
				hero.AddBuff("STUN", 0, 10, true);
				Assert.Null(hero.GetBuff("STUN"));

				hero.buffOn.Clear();
				hero.AddBuff("DEFPLUS", 10, HeroControl.BuffStatus.durPerma, false);
				// Poison takes its last argument, 30, per tick, and BURN at 50 takes half the
				// attack power; with attack power 80, HP goes 400 → 370 − 40 = 330 after one
				// second.
				hero.AddBuff("POISON", 0, 3, true, false, 0, Skill.CondType.NONE, 0, 30);
				hero.AddBuff("ATTPLUS", 10, 10, false);
				hero.AddBuff("BURN", 50, 3, true);
				hero.HPRem = 400;
				int burn = (int)(0.5f * hero.GetAttackPower());
				EngineHost.RunSeconds(1.05f);
				Hold(battle);
				Assert.Equal(370f - burn, hero.HPRem);
				// By then the 3 s POISON has run out while the permanent DEFPLUS remains.
				EngineHost.RunSeconds(2f);
				Assert.Null(hero.GetBuff("POISON"));
				Assert.NotNull(hero.GetBuff("DEFPLUS"));
			}
		}

		[Fact]
		public void ACounterHitsBackItsAttackerAndPoisonArmourPoisonsItWithoutHealing()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl first = battle.heroes[0], second = battle.heroes[1], enemy = battle.enemies[0];
				// The taunt would draw a normal target to first, so the later target check only
				// passes through the counter.
				first.AddBuff("TAUNT", 0, 30, false);
				enemy.AddBuff("COUNTER", 0, 30, false, false, 100, Skill.CondType.ATTACKED);
				enemy.AddBuff("POISONARM", 10, 30, false);
				// Full cooldowns keep the enemy's Attack a normal attack.
				foreach (HeroControl.SpecialSkill special in enemy.specials) special.cooldownRemaining = 100;
				second.HPRem = second.HP - 50;
				enemy.HPRem = 10000;
				enemy.hitIdx = 0;
				enemy.incomingDamage = 100;
				enemy.attacker = second;
				// Left from a hit that missed.
				enemy.attackerLS = 50;
				// The attacker's HP stays at HP − 50: the leftover attackerLS heals nothing here,
				// yet POISONARM poisons it.
				enemy.Flinched(true);
				Assert.Equal(second.HP - 50, second.HPRem);
				Assert.NotNull(second.GetBuff("POISON"));
				enemy.Attack();
				Assert.Same(second.gameObject, Get(enemy, "target"));
			}
		}

		[Fact]
		public void AutoCastsALowestHpHealOnlyWhileSomeoneIsWounded()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl healer = battle.heroes[battle.heroes.Count - 1];
				healer.star = 2;
				healer.specials[1].cooldownRemaining = 100;
				HeroControl.SpecialSkill heal = healer.specials[0];
				heal.target = Skill.Target.TEAMLOWESTHP;
				heal.cooldown = 8;
				heal.cooldownRemaining = 0;
				battle.isAuto = true;
				// Every hero is at full HP, so no lowest-HP heal is cast and the cooldown stays 0;
				// one lost point is enough to cast it and start the 8 s cooldown.
				healer.Attack();
				Assert.Equal(0f, heal.cooldownRemaining);
				battle.heroes[0].HPRem -= 1;
				healer.Attack();
				Assert.Equal(8f, heal.cooldownRemaining);
			}
		}

		[Fact]
		public void SpecialsKillTheirTargetPurgeEveryTimedBuffAndResolveAContinuousAttackOnItsLastHit()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl hero = battle.heroes[0], enemy = battle.enemies[0];
				HeroControl.SpecialSkill special = new HeroControl.SpecialSkill { hitCount = 1 };
				// The private currSpecial carries one sub skill, sure to apply through a 100
				// CHANCE condition; Use swaps that sub skill and calls the private apply method,
				// the enemy one taking an extra 0.
				Set(hero, "currSpecial", special);
				void Use(string method, HeroControl target, string code, float point = 0, float dur = 0)
				{
					special.subSkills = new System.Collections.Generic.List<HeroControl.SpecialSkill.SubSkill> {
						new HeroControl.SpecialSkill.SubSkill { code = code, point = point, dur = dur, condition = 100, condType = Skill.CondType.CHANCE } };
					Run(hero, method, method == "ApplySpecialToEnemy" ? new object[] { target, 0 } : new object[] { target });
				}
				enemy.AddBuff("ATTPLUS", 10, 10, false);
				enemy.AddBuff("HASTE", 10, 10, false);
				Use("ApplySpecialToEnemy", enemy, "PURGE");
				Assert.Null(enemy.GetBuff("ATTPLUS"));
				Assert.Null(enemy.GetBuff("HASTE"));
				hero.AddBuff("SLOW", 10, 10, true);
				hero.AddBuff("BLIND", 10, 10, true);
				Use("ApplySpecialToTeam", hero, "NEGATIVEPURGE");
				Assert.Null(hero.GetBuff("SLOW"));
				Assert.Null(hero.GetBuff("BLIND"));

				// INSTADEATH kills the target, not the caster.
				Use("ApplySpecialToEnemy", enemy, "INSTADEATH");
				Assert.True(enemy.isDead);
				Assert.False(hero.isDead);

				// Three hits; only the last one resolves the fall.
				enemy.isDead = false;
				enemy.HPRem = 1;
				Set(hero, "isSpecialAttack", true);
				// With 1 HP left the enemy falls only when the last of the three hits resolves,
				// within the one second run.
				Use("ApplySpecialToEnemy", enemy, "CONTATT", 300, 3);
				EngineHost.RunSeconds(1f);
				Assert.True(enemy.isDead);
			}
		}

		[Fact]
		public void QteResultsSetTheSpecialsDamageMultiplier()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl hero = battle.heroes[0];
				QTAControl qta = QTAControl._current;
				Transform ring = qta.qtaCircle.transform.GetChild(1);
				// Each ring scale gives a result whose multiplier the hero takes: 6.5 gives 1.2, 7
				// gives 1.1, 8 gives 0.8; only the first counts as perfect.
				foreach (var (scale, precision, multiplier) in new[] { (6.5f, 1, 1.2f), (7f, 2, 1.1f), (8f, 3, 0.8f) })
				{
					qta.ShowQTA(QTAControl.QTAType.circle, p => Run(hero, "SetDamageOnQta", p));
					ring.localScale = Vector3.one * scale;
					qta.OnQTAClicked();
					Assert.Equal(multiplier, (float)Get(hero, "damageMultiplier"));
				}
				Assert.Equal(1, battle.perfectQTACount);

				int result = -1;
				qta.ShowQTA(QTAControl.QTAType.series, p => result = p);
				// Pressing 1 to 4 in order succeeds; starting with 2 fails, and dismissing an open
				// series reports 0.
				for (int n = 1; n <= 4; n++) qta.OnQTASeries(n);
				Assert.Equal(1, result);
				qta.ShowQTA(QTAControl.QTAType.series, p => result = p);
				qta.OnQTASeries(2);
				Assert.Equal(0, result);
				result = -1;
				qta.ShowQTA(QTAControl.QTAType.series, p => result = p);
				qta.DismissQTA();
				Assert.Equal(0, result);
				qta.ShowQTA(QTAControl.QTAType.bar, p => result = p);
				// Eight presses on the bar, then a dismiss, give 1.
				for (int n = 0; n < 8; n++) qta.OnQTAClicked();
				qta.DismissQTA();
				Assert.Equal(1, result);
				qta.ShowQTA(QTAControl.QTAType.roullette, p => result = p);
				// With the marker moved to x 300 the press gives 2.
				qta.qtaRoullette.transform.GetChild(0).GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 0);
				qta.OnQTAClicked();
				Assert.Equal(2, result);
			}
		}

		[Fact]
		public void StarsFollowTheStagesConditions()
		{
			using (GameRun game = new GameRun())
			{
				GameServer.Account account = StartStory(game, 1);
				GameControl battle = GameControl._current;
				// With these three conditions and this time, hero count and crit count, the first
				// star is missed and the other two are earned.
				battle.usedStageList.stageListActual[0].starcond = "3;6;13";
				battle.timeElapsed = 181;
				battle.heroCount = battle.heroes.Count + 1;
				battle.criticalCount = 2;
				battle.GameWin2();
				Host.Boot.Idle();
				Assert.Equal(new[] { 0, 1, 1 }, new[] { account.stars[0].s1, account.stars[0].s2, account.stars[0].s3 });
			}
		}

		[Fact]
		public void TargetsGoToATauntAndAvoidAHiddenHero()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl first = battle.heroes[0], second = battle.heroes[1];
				second.AddBuff("HIDE", 0, 30, false);
				// The frame lets the HIDE buff set isHide; thirty draws guard against a random
				// pick.
				EngineHost.Frame();
				Hold(battle);
				Assert.True(second.isHide);
				Assert.All(Enumerable.Range(0, 30), i => Assert.Same(first, battle.GetTarget(false)));
				second.buffOn.Clear();
				first.AddBuff("HIDE", 0, 30, false);
				EngineHost.Frame();
				Hold(battle);
				Assert.All(Enumerable.Range(0, 30), i => Assert.Same(second, battle.GetTarget(false)));
				first.buffOn.Clear();
				first.AddBuff("TAUNT", 0, 30, false);
				EngineHost.Frame();
				// A taunting hero is chosen every time.
				Assert.All(Enumerable.Range(0, 30), i => Assert.Same(first, battle.GetTarget(false)));
			}
		}

		[Fact]
		public void ClearingAWaveWalksToTheNextAndFightsOnAfterTheWalk()
		{
			using (GameRun game = new GameRun())
			{
				GameControl battle = Fighting(game);
				HeroControl last = battle.enemies[0];
				last.HPRem = 0;
				// After the last enemy of the wave falls, the battle moves to wave 1, takes its
				// enemies and gives them two bars, but does not fight during the walk.
				battle.CheckIfSomeoneDead(true);
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(1, battle.currStage);
				Assert.Same(battle.stages[1].enemies, battle.enemies);
				Assert.Equal(2, battle.enemyATBs.Count);
				Assert.False(battle.isStarted);
				// The stages are 20 apart: a 2 s walk, then 1 s more.
				EngineHost.RunSeconds(2.8f);
				Assert.False(battle.isStarted);
				EngineHost.RunSeconds(0.4f);
				Assert.True(battle.isStarted);
			}
		}

		[Fact]
		public void ExpTablesGiveTheLevelBelowEachThreshold()
		{
			ExpTable.GetCharLevel("H00_01", 29, out int lvl, out float width, out float into);
			// Level 2 runs from 10 to 29 exp: 20 wide, and 29 is 19 into it; exactly 30 is already
			// level 3.
			Assert.Equal((2, 20f, 19f), (lvl, width, into));
			ExpTable.GetCharLevel("H00_01", 30, out lvl, out width);
			Assert.Equal(3, lvl);
			// Huge exp stops at each hero's cap: 30 for H00_01, 40 for H00_03.
			ExpTable.GetCharLevel("H00_01", 100000, out lvl, out width);
			Assert.Equal(30, lvl);
			ExpTable.GetCharLevel("H00_03", 200000, out lvl, out width);
			Assert.Equal(40, lvl);
			int level = 0;
			float pct = 0;
			// 200 player exp is level 3, 30 of its 115 points in.
			ExpTable.GetPlayerLevel(200, ref level, ref pct);
			Assert.Equal(3, level);
			Assert.Equal(30f / 115f, pct, 4);
		}
	}
}
