/*
 * Runs one combatant in a turn-based battle: its stats, its list of timed buffs, its normal and
 * special attacks, and the damage it takes. An attack starts in Attack or Attack2, Dash tweens to
 * the target and calls DoAttack, HitEnemy or StartShoot deal each normal hit and
 * RunDoSpecialAttack each special hit, and DashBack ends in EndAttack, which hands the turn back
 * to GameControl. A hit is passed by writing incomingDamage, attacker and the pierce and lifesteal
 * fields on the target, then calling its Flinched. Update rebuilds derived stats every frame and
 * ticks cooldowns, buffs and damage over time only while GameControl reports no attack running.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HeroControl:MonoBehaviour
{
	/// <summary>
	/// isProta picks the unit's side. It chooses which of GameControl's heroes or enemies lists
	/// count as allies and opponents, which HP bar style is created, and the sign of the dash
	/// offset, so heroes stop on one side of their target and enemies on the other.
	/// </summary>
	[Header("position")]
	public bool isProta;
	public GameObject body;
	/// <summary>
	/// Base scale factor: Enlarge multiplies whatever size it gets by this value, so an ENLARGE
	/// point of 1.5 on a unit with realSize 2 scales it to 3.
	/// </summary>
	public float realSize = 1;

	public int charInvenidx;

	/// <summary>
	/// attackType and bodyType only pick the hit sound in AttackSoundCheck; attTarget decides
	/// whether HitEnemy strikes the current target or every opponent.
	/// </summary>
	public AttackType attackType;
	public BodyType bodyType;
	public NormalAttackTarget attTarget;
	/// <summary>
	/// voiceSource is overwritten in Start by this object's AudioSource; voices are indexed by
	/// PlayVoice and PlayWinVoice, which both skip an index past the end of the array.
	/// </summary>
	[Header("Attribute")]
	public AudioSource voiceSource;
	public AudioClip[] voices;
	/// <summary>
	/// ShowBuffEfect fetches buffHolder's children by fixed index, each index tied to one effect,
	/// so reordering its children changes which particle and sound play for a buff.
	/// </summary>
	public GameObject buffHolder;

	public Sprite atbIconSprite;
	/// <summary>
	/// Current maximum HP, rebuilt every Update from HPDef and any HPPLUS buff; HPDef is the
	/// unbuffed maximum that SetStatus computes.
	/// </summary>
	public int HP;
	public int HPDef;
	public int STR;
	public int DEF;
	public int SPD;
	/// <summary>
	/// Fraction of a normal attack's damage dealt by each hit. Its length is the hit count: with
	/// three entries the hits use indices 0, 1 and 2, and the hit at index 2 is passed to Flinched
	/// as the last one.
	/// </summary>
	public float[] attackDistribution;
	public int level;
	public int tipe;
	public float dashSpeed = 0.2f;
	/// <summary>
	/// aspd is recomputed each Update from aspdBase, which SetStatus derives from SPD. dashSpeed
	/// and dashBackSpeed are tween durations in seconds, and a dashBackSpeed of zero or less falls
	/// back to dashSpeed.
	/// </summary>
	public float aspd;
	public float aspdBase;
	public float dashBackSpeed;
	/// <summary>
	/// size and range feed the stopping distance in Dash; size also sets how far forward
	/// PrepareEffects places the hit effect.
	/// </summary>
	public float size;
	public float range;
	/// <summary>
	/// Normal-attack projectiles and their launch points, both indexed by the hit counter in
	/// StartShoot, so each needs one slot per attackDistribution entry; a null projectile slot
	/// skips that shot.
	/// </summary>
	public List<GameObject> projectiles;
	public GameObject[] projSource;
	public List<GameObject> vfx;
	/// <summary>
	/// Attack only looks at indices 0 and 1: index 1 is tried first when star is above 1, and index
	/// 0 otherwise or as the fallback.
	/// </summary>
	public SpecialSkill[] specials;
	public int costumeid;
	public int transcendId;
	public GameObject vfxAura;
	/// <summary>
	/// hideObj is shown only while the animator's base layer is in the hide or Special02 state.
	/// </summary>
	public GameObject hideObj;

	/// <summary>
	/// Current HP as a float. Damage subtracts truncated integers, heals add unrounded amounts, and
	/// it may sit below zero until a death check runs.
	/// </summary>
	public float HPRem;
	/// <summary>
	/// Active buffs and debuffs. The same code may appear several times; GetBuff merges the copies
	/// on each lookup, and AddBuff only combines entries for the POISON rule it describes.
	/// </summary>
	public List<BuffStatus> buffOn;

	/// <summary>
	/// Hit handoff from the attacker, which writes these on the target just before calling the
	/// target's Flinched. Flinched sets attackerPierce and attackerLS back after use, while
	/// incomingDamage stays until the next hit overwrites it.
	/// </summary>
	public float incomingDamage;
	public HeroControl attacker;
	public float attackerLS;
	public bool attackerPierce;

	public int enemySTR;

	HPBarControl hpBar;

	/// <summary>
	/// Counts every Flinched that reaches a living unit; misses go through FlinchMiss and are not
	/// counted.
	/// </summary>
	public int flinchCount;

	public int hitCountDbAtt = 1;

	/// <summary>
	/// Set on a unit whose COUNTER buff fires. While it is set, Attack keeps the target chosen in
	/// Flinched instead of asking GameControl for one, and the final hit of that attack clears it
	/// here and on GameControl.
	/// </summary>
	public bool isCounter;

	/// <summary>
	/// isSpecial and specialType are the pending special request. Attack may set them itself or use
	/// the values set before the call, and it clears isSpecial once the attack has started.
	/// </summary>
	[Header("Action")]
	public bool isSpecial;
	public int specialType;
	public GameObject atbIcon;

	/// <summary>
	/// Position in the attacker's attackDistribution for the next hit this unit takes; Flinched
	/// advances it on each non-final hit and resets it to 0 on the final one.
	/// </summary>
	public int hitIdx = 0;

	/// <summary>
	/// Extra seconds between damage-over-time ticks. A tick fires when the floored dotTimer exceeds
	/// dotLast plus this value, so with poisonDotLast 1 the first poison tick lands at 2 seconds
	/// and the next at 4, a 2-second period; burn also ticks every 2, bleed every 3 and regen every
	/// 4.
	/// </summary>
	public float poisonDotLast = 1;
	public float bleedDotLast = 2f;
	public float burnDotlast = 1;
	public float regenDotLast = 3;

	GameObject hitEffect;
	GameObject targetSlot;
	public bool isWinVoice;
	/// <summary>
	/// Set on an attacker whose DOUBLEATT buff fires on a final hit; cleared when its next attack
	/// lands its last hit.
	/// </summary>
	public bool canAttackAgain;

	/// <summary>
	/// Copied from the character data in SetStatus; a value above 1 lets Attack choose the second
	/// special.
	/// </summary>
	public int star;

	/// <summary>
	/// Damage multiplier rolled on the first hit of each attack (1, 1.2, 1.5 or 2) and read by the
	/// target's Flinched through the attacker reference, so later hits of the same attack reuse it.
	/// </summary>
	float crit = 1;

	/// <summary>
	/// One active skill. hitCount splits DAMAGE across hits, subSkills hold the effects by code,
	/// Effects, projectiles and projSources are indexed per hit, and cooldownRemaining counts down
	/// in Update after being set to cooldown when the skill is cast.
	/// </summary>
	[Serializable]
	public class SpecialSkill
	{
		/// <summary>
		/// point is usually a percentage and dur a duration in seconds, but codes reuse them:
		/// CONTATT and RANDOMATT read dur as a hit count, and the REVIVE codes pass point to
		/// GameControl.ReviveHero. condition and condType feed CheckSubSkillSuccess.
		/// </summary>
		[Serializable]
		public class SubSkill{
			public string code;
			public float point;
			public float dur;
			public float condition;
			public Skill.CondType condType;
		}

		public string name;
		public Skill.Target target;
		public int hitCount;
		public bool isShoot;
		public List<SubSkill> subSkills;
		public GameObject[] Effects;
		public GameObject[] projectiles;
		public GameObject[] projSources;
		public GameObject btnSkill;
		public QTAControl.QTAType qtaType;
		public float yAdjust;

		public float cooldown;
		public float cooldownRemaining;
	}

	public class PassiveSkill
	{
		public Skill.Target target;
		public List<SpecialSkill.SubSkill> subSkills;
	}

	/// <summary>
	/// A buff entry. point is a percentage and exacPoint a flat amount that, when above zero, takes
	/// priority in the damage-over-time, lifesteal and REVENGE readers. cond holds a chance or an
	/// HP threshold depending on condType. secondDur is either the duration of the debuff a
	/// triggered buff applies, or, for isInstance buffs, the number of final hits the buff
	/// survives.
	/// </summary>
	[Serializable]
	public class BuffStatus{
		/// <summary>
		/// Sentinel duration: Update never counts it down or expires it, and PURGE and
		/// NEGATIVEPURGE skip entries whose dur equals it.
		/// </summary>
		public const float durPerma = -99;
		public string buffCode;
		public float dur;
		public float durRemaining;
		public float secondDur;
		public float exacPoint;
		public float point;
		public float cond;
		public Skill.CondType condType;
		public bool isNegative;
		public bool isInstance;
		public float dotLast;
		public float dotTimer;
		/// <summary>
		/// Defaults condType to CHANCE, but AddBuff passes its own default of NONE, so buffs added
		/// through AddBuff without a condition are always active in GetBuff. dotTimer and dotLast
		/// start at 0, so damage-over-time ticks are timed from when the entry was added.
		/// </summary>
		public BuffStatus(string code, float point, float dur, bool isNegative, bool isInstance = false,
			float cond = 0, Skill.CondType condType = Skill.CondType.CHANCE, float secondDur = 0, float exacPoint = 0){
			this.buffCode = code;
			this.dur = this.durRemaining = dur;
			this.isNegative = isNegative;
			this.point = point;
			this.isInstance = isInstance;
			this.cond = cond;
			this.condType = condType;
			this.dotTimer = 0;
			this.dotLast = 0;
			this.secondDur = secondDur;
			this.exacPoint = exacPoint;
		}
	}

	public enum AttackType{
		Fist,Sword,ranged,blunt, RobotFist, EL_water
	}

	public enum BodyType{
		Metallic,Organic,Crystal
	}

	public enum NormalAttackTarget{
		Single,
		Area
	}

	Animator animator;

	/// <summary>
	/// Tap detection: a press whose ray hits this object's collider starts a timer, and a release
	/// within one second while the ray hits any collider calls SetTarget.
	/// </summary>
	bool isMouseDownOnMe;
	float mouseDownInit;

	public bool isHide;
	public bool isStun;

	/// <summary>
	/// Position DashBack returns to; taken in Start and again when the walk started by GoToStage
	/// arrives.
	/// </summary>
	Vector3 initPos= Vector3.zero;

	/// <summary>
	/// Caches the animator and the start position; HPRem is filled from HP as it stands when Start
	/// runs.
	/// </summary>
	void Start ()
	{
		animator = GetComponent<Animator> ();
		initPos = this.transform.position;
		HPRem = HP;
		voiceSource = GetComponent<AudioSource> ();
		isWinVoice = false;
	}

	/// <summary>
	/// Latched from isSpecial at the end of Attack. Targets read it in Flinched: a special hit
	/// skips the attackDistribution factor and cannot trigger a COUNTER. EndAttack and GoToStage
	/// clear it.
	/// </summary>
	bool isSpecialAttack;
	GameObject target;

	/// <summary>
	/// The special being performed, or null during a normal attack; RunDoSpecialAttack,
	/// ShootSpecial and RandomAtt read it, so they rely on Attack having chosen a special.
	/// </summary>
	SpecialSkill currSpecial;

	/// <summary>
	/// True from Attack or Attack2 until EndAttack; while set, Update keeps the unit facing its
	/// target and leaves isCharging alone.
	/// </summary>
	public bool isAttacking;

	/// <summary>
	/// Runs every frame regardless of whose turn it is: derived stats, input, animator flags and UI
	/// update always, while cooldowns and buff timers only advance outside attacks.
	/// </summary>
	void Update ()
	{
		// Max HP is rebuilt from HPDef each frame: HPDef 1000 with a 20-point HPPLUS gives
		// (int)(1000 × 120 / 100) = 1200. HPRem is not raised with it, so the bar shows the gain
		// as missing HP.
		var h = GetBuff ("HPPLUS");
		if (h != null) {
			HP = (int)(HPDef * (100 + h.point) / 100);
		} else {
			HP = HPDef;
		}

		// HASTE wins over SLOW; SLOW counts only when no HASTE is found. With aspdBase 50 and an
		// 80-point HASTE, aspd = 50 + 50 × 80 / 100 = 90.
		h = GetBuff ("HASTE");
		var s = GetBuff ("SLOW");
		float multiplier = 0;
		if(h!=null){
			multiplier+=h.point;
		} else if(s!=null){
			multiplier-=s.point;
		}
		aspd = aspdBase +aspdBase*multiplier/100;

		// A press only counts when the ray hits this object, and the release must follow within
		// one second to call SetTarget.
		if (Input.GetMouseButtonDown (0)) {
			isMouseDownOnMe = false;
			Ray myRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (myRay, out hit)) {
				if (hit.collider.gameObject == this.gameObject) {
					isMouseDownOnMe = true;
					mouseDownInit = Time.time;
				}
			}
		}
		if (Input.GetMouseButtonUp (0) && isMouseDownOnMe && Time.time - mouseDownInit < 1.0f) {
			Ray myRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (myRay, out hit)) {
				SetTarget ();
			}

		}

		// isCharging is left alone during an attack because Attack and Attack2 set it themselves;
		// otherwise it shows a pending special unless the unit is walking to a stage.
		if (animator != null) {
			if (!isAttacking) {
				animator.SetBool ("isCharging", isSpecial && !isGotoStage);
			}

			// Not every animator controller defines these parameters, so they are set only when
			// HasParameter finds them.
			if (HasParameter ("isHide")) {
				animator.SetBool ("isHide", isHide);
			}

			if (HasParameter ("isStun")) {
				animator.SetBool ("isStun", isStun);
			}
		}

		// The HP bar is created on the first Update through GameUIControl and attached to this
		// object with full scale and this unit's side.
		if (hpBar == null) {
			GameObject go = GameUIControl._current.CreateHPBar (isProta);
			hpBar = go.GetComponent<HPBarControl> ();
			hpBar.Prepare (this.gameObject, 1f, isProta);
		}

		if (isAttacking) {
			if (target != null) {
				this.transform.LookAt (target.transform);
			}
		}


		if (hpBar != null) {
			hpBar.hpPct = HPRem / (float)HP;
		}

		if (HPRem <= 0 && hpBar != null) {
			hpBar.gameObject.SetActive (false);
		} else {
			hpBar.gameObject.SetActive (true);
		}

		// Special cooldowns tick only while no unit is attacking, scaled by the battle speed
		// multiplier, and stop at 0. The skill button's fill images show remaining over total, so
		// 3 seconds left of a 10-second cooldown fills 0.3.
		for (int i = 0; i < specials.Length; i++) {
			if(!GameControl._current.isAttacking){
				specials [i].cooldownRemaining -= Time.deltaTime*GameControl._current.speedMultiplier;
				if (specials[i].cooldownRemaining <= 0) {
					specials[i].cooldownRemaining = 0;
				}
			}

			if (specials[i].btnSkill != null) {
				if (isSpecial && specialType == i) {
					specials [i].btnSkill.GetComponent<Animator> ().SetBool ("isWaiting", true);
				} else {
					specials [i].btnSkill.GetComponent<Animator> ().SetBool ("isWaiting", false);
				}
				specials[i].btnSkill.GetComponent<Animator>().SetBool("isCD", specials[i].cooldownRemaining > 0);
				specials[i].btnSkill.transform.GetChild(0).GetComponent<Image>().fillAmount = specials[i].cooldownRemaining / specials[i].cooldown;
				specials[i].btnSkill.transform.GetChild(2).GetChild(1).GetComponent<Image>().fillAmount = specials[i].cooldownRemaining / specials[i].cooldown;
			}
		}

		// Buff timers and damage over time freeze during any attack and while walking to a stage.
		// isStun and isHide are cleared first and rebuilt from the live buffs below, so they drop
		// as soon as the last STUN or HIDE expires.
		if(!GameControl._current.isAttacking &&!isGotoStage){

			isStun = false;
			isHide = false;
			//halt timer if not attacking
			for (int i = buffOn.Count - 1; i >= 0; i--) {
				// The list is walked from the end so that RemoveAt does not shift entries not yet
				// visited.
				var b = buffOn [i];
				// Permanent entries never expire here. isInstance entries keep their duration too;
				// they are used up by final hits in Flinched instead.
				if (b.durRemaining != BuffStatus.durPerma) {
					if (!b.isInstance) {
						b.durRemaining -= Time.deltaTime*GameControl._current.speedMultiplier;
					}

					if (b.durRemaining < 0) {
						if (b.buffCode == "ENLARGE" ){
							Enlarge(realSize);
						}
						buffOn.RemoveAt (i);
					} else {
						// A live HIDE also disables the box collider, so a tap's raycast cannot
						// hit the unit while it is hidden.
						if (b.buffCode == "HIDE") {
							isHide = true;
							GetComponent<BoxCollider> ().enabled = false;
						} else if (b.buffCode == "STUN") {
							isStun = true;
						}
					}

					if (!isHide) {
						GetComponent<BoxCollider> ().enabled = true;
					}
				}

				// dotTimer runs for every entry, permanent ones included, but only the codes
				// checked below act on it.
				b.dotTimer += Time.deltaTime*GameControl._current.speedMultiplier;

				// Damage over time applies to POISON, BURN and BLEED, and to DAMAGE entries with
				// permanent duration, and only when the entry's condition type is NONE.
				if (b.buffCode == "POISON" || b.buffCode == "BURN" || b.buffCode == "BLEED" || (b.buffCode == "DAMAGE" && b.dur == BuffStatus.durPerma)) {
					if (b.condType == Skill.CondType.NONE) {
						if (!isDead) {
							if (GameControl._current.isStarted) {
								if (Mathf.Floor (b.dotTimer) > b.dotLast+(b.buffCode=="POISON"?poisonDotLast:(b.buffCode=="BLEED"?bleedDotLast:b.buffCode=="BURN"? burnDotlast:0))) {
									// The amount comes from GetBuff's merged view of the code, so
									// with two poisons present the larger one is dealt under the
									// MAX rule, on each tick of each entry.
									if (b.buffCode == "POISON") {
										s = GetBuff ("POISON");
									} else if (b.buffCode == "BLEED") {
										s = GetBuff ("BLEED");
									} else if (b.buffCode == "BURN") {
										s = GetBuff ("BURN");
									}
									b.dotLast = Mathf.Floor (b.dotTimer);
									// A flat exacPoint is dealt as is; otherwise point is a
									// percentage of this unit's own attack power, so point 20 with
									// an attack power of 150 removes 30 HP.
									if (s != null && s.exacPoint > 0) {
										GameUIControl._current.ShowDamage ((int)s.exacPoint, gameObject, isProta, 0);
										ShowBuffEfect (s.buffCode, 0, false);
										HPRem -= (int)s.exacPoint;
									} else if (s != null && s.point > 0) {
										
										GameUIControl._current.ShowDamage ((int)s.point, gameObject, isProta, 0);
										ShowBuffEfect (s.buffCode, 0, false);
										HPRem -= (int)(s.point / 100 * GetAttackPower());
									}

									// The death check runs after each tick, and CheckIfSomeoneDead
									// is then called with the opposite side's flag.
									if (HPRem <= 0) {
										isDead = true;
										OnDead ();
									}
									GameControl._current.CheckIfSomeoneDead(!isProta);
								}
							}
						}
					} 
				}

				// REGEN heals point percent of max HP per tick, so point 5 on 1200 HP adds 60; it
				// only ticks while HPRem is below HP and the unit is alive.
				if (b.buffCode == "REGEN") {
					if (HPRem < HP) {
						if (GameControl._current.isStarted && !isDead) {
							if (Mathf.Floor (b.dotTimer) > b.dotLast+(b.buffCode=="REGEN"?regenDotLast:0)) {
								s = GetBuff ("REGEN");
								if (s != null) {
									b.dotLast = Mathf.Floor (b.dotTimer);
									GameUIControl._current.ShowHeal ((int)(s.point / 100f * (float)HP), gameObject, 0f);
									HPRem += (int)(s.point / 100f * (float)HP);
								}
							}
						}
					}
				}
			}
		}

		// Assumes an animator whenever hideObj is assigned, since the state check reads it
		// directly.
		if (hideObj != null) {
			if (animator.GetCurrentAnimatorStateInfo (0).IsName ("hide") || animator.GetCurrentAnimatorStateInfo (0).IsName ("Special02")) {
				hideObj.SetActive (true);
			} else {
				hideObj.SetActive (false);
			}
		}
	
	}



	float damageMultiplier = 1;

	/// <summary>
	/// Forced normal attack used by the CALL sub-skill: it resets the per-attack state and fires
	/// Dash with whatever target is already set, without any special selection.
	/// </summary>
	public void Attack2(bool isForceAttack){

		damageMultiplier = 1;
		damageIdx = 0;
		currSpecial = null;

		isAttacking = true;
		dashForward = false;
		dashBack = false;

		animator.SetBool ("isCharging", false);
		animator.SetTrigger ("Dash");
		
	}

	/// <summary>
	/// Starts this unit's turn. It first decides, for automatically controlled units, whether to
	/// use a special, then either starts that special or falls back to a normal dash at a target.
	/// </summary>
	public void Attack(){
		// Automatic choice runs for heroes in auto mode and for enemies outside the tutorial,
		// except on a counter that is also a double attack; other calls keep the isSpecial and
		// specialType set before the call.
		if ((isProta && GameControl._current.isAuto)||
		   (!isProta && !GameControl.isTutorial && !(isCounter && canAttackAgain))) {
			isSpecial = false;
			// Units above one star try the second special first and the first only if the second
			// was not chosen; a TEAMLOWESTHP special is chosen only if someone on the own side is
			// wounded.
			if (star > 1) {
				if (specials [1].cooldownRemaining <= 0) {
					if (specials [1].target == Skill.Target.TEAMLOWESTHP) {
						if (isProta) {
							// For lowest-HP heals, any wounded team member makes it cast.
							foreach (HeroControl hc in GameControl._current.heroes) {
								if (hc.HPRem < hc.HP) {
									isSpecial = true;
									specialType = 1;
									break;
								} else {
									isSpecial = false;
								}
							}
						} else {
							foreach (HeroControl hc in GameControl._current.enemies) {
								if (hc.HPRem < hc.HP) {
									isSpecial = true;
									specialType = 1;
									break;
								} else {
									isSpecial = false;
								}
							}
						}
					} else if(specials [1].subSkills [0].code=="REVIVE") {
						if (isProta) {
							if (GameControl._current.deadHeroes.Count > 0) {
								isSpecial = true;
								specialType = 1;
							}
						} else {
							if (GameControl._current.deadEnemies.Count > 0) {
								isSpecial = true;
								specialType = 1;
							}
						}
					}else {
						isSpecial = true;
					}

					specialType = 1;
				}
				if(!isSpecial){
					if (specials [0].cooldownRemaining <= 0) {
						if(specials [0].target == Skill.Target.TEAMLOWESTHP) {
							if (isProta) {
								foreach (HeroControl hc in GameControl._current.heroes) {
									if (hc.HPRem < hc.HP) {
										isSpecial = true;
										specialType = 0;
										break;
									} else {
										isSpecial = false;
									}
								}
							} else {
								foreach (HeroControl hc in GameControl._current.enemies) {
									if (hc.HPRem < hc.HP) {
										isSpecial = true;
										specialType = 0;
										break;
									} else {
										isSpecial = false;
									}
								}
							}
						}
						else {
							isSpecial = true;
							specialType = 0;
						}
					}
				}
			} else if(specials[0].cooldownRemaining<=0){
				if (specials [0].target == Skill.Target.TEAMLOWESTHP) {
					if (isProta) {
						foreach (HeroControl hc in GameControl._current.heroes) {
							if (hc.HPRem < hc.HP) {
								Debug.Log ("isHeroMiibot");
								isSpecial = true;
								specialType = 0;
								break;
							} else {
								isSpecial = false;
							}
						}
					} else {
						foreach (HeroControl hc in GameControl._current.enemies) {
							if (hc.HPRem < hc.HP) {
								Debug.Log ("isVillainMiibot");
								isSpecial = true;
								specialType = 0;
								break;
							} else {
								isSpecial = false;
							}
						}
					}
				} else {
					isSpecial = true;
				}

				specialType = 0;
			}
		}
		// Per-attack state is reset here on both the special and the normal path.
		damageMultiplier = 1;
		damageIdx = 0;
		currSpecial = null;

		isAttacking = true;
		dashForward = false;
		dashBack = false;

		// DISABLE blocks every special. The cooldown is checked again because a special requested
		// before the call skipped the automatic checks above.
		var buffdisable = GetBuff ("DISABLE");
		var hasPerformed = false;
		if (isSpecial && specials[specialType].cooldownRemaining <= 0 && buffdisable == null) {
			// An attack that is both a counter and a double attack always stays normal.
			if (!(isCounter && canAttackAgain)) {
				if (isProta) {
					// Hero specials add to skillCount, and in manual mode NormalizeTime is called
					// before the special starts.
					GameControl._current.skillCount++;
					if (!GameControl._current.isAuto) {
						GameControl._current.NormalizeTime ();
						Debug.Log ("current time : " + Time.timeScale);
					}
				}
				GameUIControl._current.ShowUISpecial (false);
				currSpecial = specials [specialType];
				// Target by skill type: AREA faces the opponents' area object, SINGLE asks
				// GameControl for a target, TEAM uses the own area object, and any other type,
				// such as SELF or TEAMLOWESTHP, targets this unit until RunDoSpecialAttack picks
				// one.
				if (currSpecial.target == Skill.Target.AREA) {
					target = isProta ? GameControl._current.GetCurrentStage ().enemyArea : GameControl._current.GetCurrentStage ().heroArea;
					if (target != null) {
						this.transform.LookAt (target.transform);
					}
				} else if (currSpecial.target == Skill.Target.SINGLE) {
					target = GameControl._current.GetTarget (isProta, false).gameObject;
					if (target != null) {
						this.transform.LookAt (target.transform);
					}
				} else if (currSpecial.target == Skill.Target.TEAM) {
					target = isProta ? GameControl._current.GetCurrentStage ().heroArea : GameControl._current.GetCurrentStage ().enemyArea;
				} else {
					target = gameObject;
				}

				animator.SetBool ("isCharging", true);
				animator.SetTrigger ("Special");
				animator.SetInteger ("SpecialType", specialType);
				hasPerformed = true;
				// The cooldown starts when the special is launched, not when it ends.
				currSpecial.cooldownRemaining = currSpecial.cooldown;

			}
		}
		// Normal attack path, also taken when a requested special could not start.
		if (!hasPerformed) {
			Debug.Log ("dari sini " + isSpecial);
			isSpecial = false;
			// During a counter, the target set in Flinched is kept.
			if (!isCounter) {
				target = GameControl._current.GetTarget (isProta, false).gameObject;
			}
			animator.SetBool ("isCharging", false);
			animator.SetTrigger ("Dash");
		}
		// isSpecialAttack keeps the choice for the rest of the attack, where targets read it;
		// isSpecial is cleared so the charging pose ends once the attack is over.
		isSpecialAttack = isSpecial;
		isSpecial = false;

	}
	bool dashForward;
	bool dashBack;

	public bool isDead;

	/// <summary>
	/// Moves next to the target and calls DoAttack on arrival. The dashForward flag makes repeat
	/// calls within one attack do nothing until Attack or Attack2 resets it.
	/// </summary>
	void Dash(){
		if (dashForward) {
			return;
		}
		dashForward  = true;
		// Stopping distance along x is range plus both sizes minus 0.3, so range 1 with sizes 0.5
		// and 0.5 gives 1.7. Targets without a HeroControl use 1.
		float addition = 1;
		if (target.GetComponent<HeroControl> () != null) {
			addition = -0.3f + range + size + target.GetComponent<HeroControl> ().size;
		}
		LeanTween.move (gameObject, target.transform.position + new Vector3 ((isProta ? addition : -addition), 0, 0), dashSpeed)
			.setOnComplete (DoAttack);
	}

	/// <summary>
	/// EndAttack is reset so a trigger left from an earlier attack cannot end this one. Hit sounds
	/// are chosen only for normal attacks.
	/// </summary>
	void DoAttack(){
		if (!isSpecial) {
			AttackSoundCheck ();
		}
		animator.ResetTrigger ("EndAttack");
		animator.SetTrigger ("Attack");
	}

	/// <summary>
	/// Hits dealt so far in the current attack, reset in Attack and Attack2. Hit 0 is where miss
	/// and crit are rolled, and the index also selects per-hit projectiles and sources.
	/// </summary>
	int damageIdx = 0;

	bool isMiss = false;
	/// <summary>
	/// Base miss chance in percent, added to the target's EVASION and this unit's BLIND before each
	/// roll.
	/// </summary>
	float missPct = 0;

	/// <summary>
	/// attTarget decides between one target and every opponent; both paths advance damageIdx once
	/// per call.
	/// </summary>
	void HitEnemy(){
		if (attTarget == NormalAttackTarget.Single) {
			RunHitEnemy ();
		} else {
			RunHitAllEnemy ();
		}
	}

	/// <summary>
	/// Number of ATTPLUSSTACK stacks earned by finished attacks, capped at 5; RunHitEnemy raises
	/// damage by the buff's point once per stack.
	/// </summary>
	int stackedattack = 0;

	void RunHitEnemy(){
		// Miss and crit are rolled once, on the first hit, and reused by the remaining hits of the
		// attack; the target's hit counter is reset here as well.
		if (damageIdx == 0) {
			target.GetComponent<HeroControl> ().hitIdx = 0;
			//hit rate
			var accuracy = missPct;
			// Miss chance is missPct plus the target's EVASION exacPoint and point plus this
			// unit's BLIND point. With 5, 20 and 10 it is 35, and Random.Range(0, 100) misses on
			// 35 of its 100 integer results.
			var eva = target.GetComponent<HeroControl>().GetBuff("EVASION");
			if(eva!=null){
				if(eva.exacPoint>0){
					accuracy+=eva.exacPoint;
				}
				accuracy+=eva.point;
			}

			var blind = GetBuff("BLIND");
			if(blind!=null){
				accuracy+= blind.point;
			}

			isMiss = UnityEngine.Random.Range (0, 100) < (accuracy);

			//critical
			crit = 1;
			float critRate = 0;
			float critRate2 = 0;
			float critRate3 = 0;

			bool isCrit = false;

			// CRITICAL buffs form three tiers by point: 200, 150 and 120 give multipliers 2, 1.5
			// and 1.2, and each tier's chance is the sum of its entries' cond. Tiers are rolled
			// from the highest down and the first success wins; entries with any other point are
			// ignored.
			foreach (var b in buffOn) {
				if (b.buffCode == "CRITICAL" && b.point == 200) {
					critRate += b.cond;
				}
				if (b.buffCode == "CRITICAL" && b.point == 150) {
					critRate2 += b.cond;
				}
				if (b.buffCode == "CRITICAL" && b.point == 120) {
					critRate3 += b.cond;
				}
			}

			if (UnityEngine.Random.Range (0, 100) < critRate) {
				crit = 2;
				isCrit = true;
			}


			if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate2) {
				crit = 1.5f;
				isCrit = true;
			}

			if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate3) {
				crit = 1.2f;
				isCrit = true;
			}
		}

		if (isMiss) {
			target.GetComponent<HeroControl> ().FlinchMiss ();
		} else {
			// Damage before defense is final STR times the QTA multiplier, raised by point percent
			// per ATTPLUSSTACK stack: with 10 points and 3 stacks, 200 becomes 200 × 130 / 100 =
			// 260. DAMAGEBLINDED then adds its own percentage.
			float p = GetAttackPower () * damageMultiplier;
			var b = GetBuff ("ATTPLUSSTACK");
			if (b != null) {
				p = p * (100 + (float)b.point*(float)stackedattack) / 100;
			}

			b = GetBuff ("DAMAGEBLINDED", Skill.CondType.CHANCE);
			if (b != null) {
				p = p * (100 + b.point) / 100;
			}

			// These fields are written before Flinched, which reads them on the target.
			target.GetComponent<HeroControl> ().incomingDamage = p;
			target.GetComponent<HeroControl> ().enemySTR = Mathf.CeilToInt(GetFinalSTR () * GetConst (0, tipe));
			target.GetComponent<HeroControl> ().attacker = this;

			b = GetBuff ("PIERCE", Skill.CondType.ATTACK);
			if (b != null) {
				target.GetComponent<HeroControl>().attackerPierce = true;
			}else{
				target.GetComponent<HeroControl>().attackerPierce = false;
			}

			// attackerLS is only written when a LIFESTEAL buff is found; Flinched sets it back to
			// 0 after using it.
			b = GetBuff ("LIFESTEAL");
			if (b != null) {
				if (b.exacPoint > 0) {
					target.GetComponent<HeroControl> ().attackerLS = b.exacPoint;
				} else {
					target.GetComponent<HeroControl> ().attackerLS = b.point;
				}
			}

			// The hit is final when damageIdx is the last attackDistribution index.
			target.GetComponent<HeroControl> ().Flinched (damageIdx == attackDistribution.Length - 1, 0);
			CameraRotateControl._current.ShakeCameraSmall ();
		}

		// The final hit ends a counter or double attack, on both this unit and GameControl.
		if (damageIdx == attackDistribution.Length - 1) {
			if(isCounter) {
				isCounter = false;
				GameControl._current.isCounter = false;
			}

			if(canAttackAgain) {
				canAttackAgain = false;
				GameControl._current.canAttackAgain = false;
			}
		}
		damageIdx++;
	}

	/// <summary>
	/// Area version of RunHitEnemy: each opponent in turn becomes target and receives the same hit
	/// logic, so after the loop target refers to the last opponent in the list. damageIdx advances
	/// once per call, not once per opponent.
	/// </summary>
	void RunHitAllEnemy(){
		foreach (HeroControl e in isProta ? GameControl._current.enemies : GameControl._current.heroes) {
			target = e.gameObject;
			if (damageIdx == 0) {
				target.GetComponent<HeroControl> ().hitIdx = 0;
				//hit rate
				var accuracy = missPct;
				var eva = target.GetComponent<HeroControl>().GetBuff("EVASION");
				if(eva!=null){
					if(eva.exacPoint>0){
						accuracy+=eva.exacPoint;
					}
					accuracy+=eva.point;
				}

				var blind = GetBuff("BLIND");
				if(blind!=null){
					accuracy+= blind.point;
				}

				isMiss = UnityEngine.Random.Range (0, 100) < (accuracy);

				//critical
				crit = 1;
				float critRate = 0;
				float critRate2 = 0;
				float critRate3 = 0;

				bool isCrit = false;
				
				foreach (var b in buffOn) {
					if (b.buffCode == "CRITICAL" && b.point == 200) {
						critRate += b.cond;
					}
					if (b.buffCode == "CRITICAL" && b.point == 150) {
						critRate2 += b.cond;
					}
					if (b.buffCode == "CRITICAL" && b.point == 120) {
						critRate3 += b.cond;
					}
				}
				
				if (UnityEngine.Random.Range (0, 100) < critRate) {
					crit = 2;
					isCrit = true;
				}
				
				
				if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate2) {
					crit = 1.5f;
					isCrit = true;
				}
				
				if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate3) {
					crit = 1.2f;
					isCrit = true;
				}
			}
			
			if (isMiss) {
				target.GetComponent<HeroControl> ().FlinchMiss ();
			} else {
				float p = GetAttackPower () * damageMultiplier;
				var b = GetBuff ("ATTPLUSSTACK");
				if (b != null) {
					p = p * (100 + (float)b.point*(float)stackedattack) / 100;
				}

				b = GetBuff ("DAMAGEBLINDED", Skill.CondType.CHANCE);
				if (b != null) {
					p = p * (100 + b.point) / 100;
				}
				
				target.GetComponent<HeroControl> ().incomingDamage = p;
				target.GetComponent<HeroControl> ().enemySTR = Mathf.CeilToInt(GetFinalSTR () * GetConst (0, tipe));
				target.GetComponent<HeroControl> ().attacker = this;

				b = GetBuff ("PIERCE", Skill.CondType.ATTACK);
				if (b != null) {
					target.GetComponent<HeroControl>().attackerPierce = true;
				}else{
					target.GetComponent<HeroControl>().attackerPierce = false;
				}
				
				b = GetBuff ("LIFESTEAL");
				if (b != null) {
					if (b.exacPoint > 0) {
						target.GetComponent<HeroControl> ().attackerLS = b.exacPoint;
					} else {
						target.GetComponent<HeroControl> ().attackerLS = b.point;
					}
				}
				target.GetComponent<HeroControl> ().Flinched (damageIdx == attackDistribution.Length - 1, 0);
				CameraRotateControl._current.ShakeCameraSmall ();
			}
			if (damageIdx == attackDistribution.Length - 1) {
				if (isCounter) {
					isCounter = false;
					GameControl._current.isCounter = false;
				}
				if (canAttackAgain) {
					canAttackAgain = false;
					GameControl._current.canAttackAgain = false;
				}
			}

		}
		damageIdx++;
	}
	
	/// <summary>
	/// Delayed form used by CONTATT to space its hits; even with delay 0 the call is scheduled
	/// through LeanTween rather than made directly.
	/// </summary>
	public void Flinched(bool isLast, float delay){
		LeanTween.delayedCall (delay, () => {
			Flinched(isLast);
		});
	}
  
	/// <summary>
	/// Applies one incoming hit using the fields the attacker wrote, shows popups staggered by half
	/// a second each, and on the final hit of an attack runs every on-hit and when-hit effect
	/// followed by the death check.
	/// </summary>
	public void Flinched(bool isLast){

		if (isDead) {
			return;
		}
		// The hit particle is stopped first so each hit restarts it from the beginning.
		if (hitEffect.GetComponent<ParticleSystem> ().isPlaying) {
			hitEffect.GetComponent<ParticleSystem> ().Stop ();
		}
		flinchCount++;
		hitEffect.GetComponent<ParticleSystem> ().Play ();
		hitEffect.GetComponent<AudioSource> ().Play ();

		// Defense is DEF raised by DEFPLUS minus MINDEF in percent, then by ARMPLUS minus MINARM
		// in percent of that. DEF 100 with DEFPLUS 30 and MINDEF 10 gives 120, and an ARMPLUS of
		// 50 then gives 180.
		float d = DEF;

		var def = GetBuff ("DEFPLUS");
		var minDef = GetBuff ("MINDEF");

		d = DEF + Mathf.RoundToInt (DEF * ((def != null ? def.point : 0) - (minDef != null ? minDef.point : 0)) / 100);

		float finDef = 0;
		float finDef2 = 0;
		finDef = finDef2 =  Mathf.RoundToInt (d);

		var arm = GetBuff ("ARMPLUS");
		var minArm = GetBuff ("MINARM");

		finDef = finDef2 + Mathf.RoundToInt (finDef2 * ((arm != null ? arm.point : 0) - (minArm != null ? minArm.point : 0)) / 100);

		// PIERCE zeroes defense for this one hit; the flag is cleared right away so it does not
		// carry to the next.
		if (attackerPierce) {
			finDef = 0;
		}
		attackerPierce = false;
		// Damage is dmg² / (dmg + def), so defense never removes all of it: 200 against 180
		// defense gives 40000 / 380 ≈ 105, and 0 defense leaves the full 200.
		var incDam = incomingDamage*incomingDamage/(incomingDamage+finDef);
		// Special damage arrives already split per hit, so only normal hits are scaled by the
		// attacker's attackDistribution entry for this hit.
		if (attacker.isSpecialAttack) {

		} else {
			incDam*=attacker.attackDistribution[hitIdx];
		}

		var isCrit = attacker.crit > 1;

		incDam *= attacker.crit;

		// damageTotal sums damage dealt to enemies, taken before BLOCK and before the 1-point
		// floor.
		if (!isProta) {
			GameControl._current.damageTotal += Mathf.RoundToInt (incDam);
		}

		// i counts popups shown so far; each popup is delayed by i × 0.5 seconds so they do not
		// overlap.
		var i = 0;

		// BLOCK removes a percentage first and then a flat amount: 100 damage with 25 percent and
		// 10 flat leaves 65. The check below keeps every hit at 1 damage or more.
		var block = GetBuff ("BLOCK", Skill.CondType.ATTACKED);
		float pct = 0;
		float exact = 0;
		if (block != null) {
			pct = block.point;
			exact = block.exacPoint;
		}

		if (pct > 0 || exact > 0) {
			incDam = (((100 - pct) / 100) * incDam) - exact;
			
			ShowBuffEfect ("BLOCK", i,true);
			i++;
		}

		if (incDam < 1) {
			incDam = 1;
		}

		// HP loses the truncated damage while the popup shows the rounded value.
		HPRem -= (int)incDam;
		GameUIControl._current.ShowDamage (Mathf.RoundToInt(incDam), gameObject, isProta, i * 0.5f);
		i++;

		if (isCrit) {
			if (!isProta) {
				GameControl._current.criticalCount++;
			}
			GameUIControl._current.ShowStatus (gameObject, "CRITICIAL!", i * 0.5f);
			i++;
		}

		// Lifesteal heals the attacker by a flat exacPoint or by attackerLS percent of the damage
		// just dealt, so 10 percent of 105 heals 10.5.
		if (attackerLS > 0) {
			var ls = attacker.GetBuff ("LIFESTEAL");
			if (ls != null) {
				if (ls.exacPoint > 0) {
					
					attacker.HPRem += ls.exacPoint;
					GameUIControl._current.ShowHeal (Mathf.RoundToInt (ls.exacPoint), attacker.gameObject, i * 0.5f);
					attackerLS = 0;
				} else {
					
					attacker.HPRem += incDam * attackerLS / 100;
					GameUIControl._current.ShowHeal (Mathf.RoundToInt (incDam * attackerLS / 100), attacker.gameObject, i * 0.5f);
					attackerLS = 0;
				}
			} else {
				attackerLS = 0;
			}
			i++;


		}

		// Everything below runs once per attack, on its final hit: stacks and debuffs from the
		// attacker's ATTACK buffs, then this unit's ATTACKED reactions, then instance-buff charges
		// and the death check.
		if (isLast) {
			hitIdx = 0;
			// The stack copy is added with condition NONE, so RunHitEnemy's unconditioned lookup
			// finds it while this ATTACK lookup only matches the source buff. The counter stops at
			// 5, and the ATT UP effect is skipped once the counter would pass 5.
			var b = attacker.GetBuff ("ATTPLUSSTACK", Skill.CondType.ATTACK);
			if (b != null) {
				attacker.AddBuff ("ATTPLUSSTACK", b.point, BuffStatus.durPerma, false);
				attacker.stackedattack += 1;
				if (attacker.stackedattack > 5) {
					attacker.stackedattack = 5;
				}else{
					attacker.ShowBuffEfect("ATTPLUS", 0, true);
				}
			}
			// BLEED applied by the attacker deals point percent of this hit's damage per tick, for
			// secondDur seconds: 50 points on a 100-damage hit ticks for 50.
			b = attacker.GetBuff ("BLEED", Skill.CondType.ATTACK);
			if (b != null) {
				AddBuff ("BLEED", (b.point/100)*incDam, b.secondDur, true, false);
				ShowBuffEfect ("BLEED", i, true);
				i+=1;
			}

			b = attacker.GetBuff ("BASH", Skill.CondType.ATTACK);
			if (b != null) {
				AddBuff ("STUN", b.point, b.secondDur, true, false);
				ShowBuffEfect ("STUN", i,true);
				i+=1;
			}

			b =attacker.GetBuff("DISABLE", Skill.CondType.ATTACK);
			if(b!=null){
				AddBuff ("DISABLE", b.point, b.secondDur, true, false);
				ShowBuffEfect ("DISABLE", i, true);
				i+=1;
			}

			// COUNTER only fires against normal attacks, and it points this unit's next attack at
			// the attacker.
			b = GetBuff ("COUNTER", Skill.CondType.ATTACKED);
			if (b != null && !attacker.isSpecialAttack) {
				isCounter = true;
				GameControl._current.isCounter = true;
				target = attacker.gameObject;
			}

			// DOUBLEATT lets the attacker swing again. The next target is chosen here; Attack
			// skips target selection only while isCounter is set.
			b = attacker.GetBuff ("DOUBLEATT");
			if (b != null) {
				attacker.canAttackAgain = true;
				GameControl._current.canAttackAgain = true;
				target = GameControl._current.GetTarget (isProta, false).gameObject;
			}

			// REVENGE reflects a flat exacPoint or point percent of the damage just taken straight
			// to the attacker through RevengeFlinched, skipping defense.
			b = GetBuff ("REVENGE", Skill.CondType.NONE);
			if (b != null) {
				if(b.exacPoint>0){
					attacker.GetComponent<HeroControl> ().incomingDamage = b.exacPoint;
				} else{
					attacker.GetComponent<HeroControl> ().incomingDamage = (incDam)
						* (b.point/100);
				}
				
				attacker.GetComponent<HeroControl>().RevengeFlinched();
			}

			b = GetBuff ("POISONARM");
			if (b != null) {
				attacker.HPRem += incDam * attackerLS / 100;
				GameUIControl._current.ShowHeal (Mathf.RoundToInt (incDam * attackerLS / 100), attacker.gameObject, 0);
				// POISONARM poisons the attacker for point percent of this unit's attack power per
				// tick, lasting point seconds.
				attacker.AddBuff ("POISON", (b.point*GetAttackPower()/100), (b.point), true);
				attacker.ShowBuffEfect ("POISON", i,true);
				i+=1;
			}

			// ATTACKED-conditioned buffs react to being hit: STUN, BLEED, SLOW and POISON land on
			// the attacker, and DEFPLUS on this unit, each for the buff's secondDur.
			b=GetBuff("STUN", Skill.CondType.ATTACKED);
			if(b!=null){
				attacker.GetComponent<HeroControl> ().AddBuff ("STUN", b.point, b.secondDur, true, false);
				attacker.ShowBuffEfect ("STUN", i, true);
				i+=1;
			}

			b=GetBuff("BLEED", Skill.CondType.ATTACKED);
			if(b!=null){
				attacker.GetComponent<HeroControl> ().AddBuff ("BLEED", b.point, b.secondDur, true, false);
				attacker.ShowBuffEfect ("BLEED", i, true);
				i+=1;
			}

			b=GetBuff("SLOW", Skill.CondType.ATTACKED);
			if(b!=null){
				attacker.GetComponent<HeroControl> ().AddBuff ("SLOW", b.point, b.secondDur, true, false);
				attacker.ShowBuffEfect ("SLOW", i, true);
				i+=1;
			}

			b = GetBuff("DEFPLUS", Skill.CondType.ATTACKED);
			if (b!=null) {
				AddBuff ("DEFPLUS", b.point, b.secondDur, false, false);
				ShowBuffEfect  ("DEFPLUS",i, true);
				i += 1;
			}

			b=GetBuff("POISON", Skill.CondType.ATTACKED);
			if(b!=null){
				attacker.AddBuff ("POISON", b.point, b.secondDur, true, false);
				attacker.ShowBuffEfect ("POISON", i, true);
				i+=1;
			}

			// A flat poison is passed through exacPoint with point 0, so the damage-over-time
			// reader deals exacPoint per tick.
			b=attacker.GetBuff("POISON", Skill.CondType.ATTACK);
			if(b!=null){
				if (b.exacPoint > 0) {
					AddBuff ("POISON",0, b.secondDur, true, false, 0,Skill.CondType.NONE,0, b.exacPoint);
				} else {
					AddBuff ("POISON", b.point, b.secondDur, true, false);
				}
				ShowBuffEfect ("POISON", i, true);
				i+=1;
			}

			b=attacker.GetBuff("BLIND", Skill.CondType.ATTACK);
			if(b!=null){
				if (b.exacPoint > 0) {
					AddBuff ("BLIND", b.exacPoint, b.secondDur, true, false,0,Skill.CondType.NONE,0);
				} else {
					AddBuff ("BLIND", b.point, b.secondDur, true, false);
				}
				ShowBuffEfect ("BLIND", i, true);
				i+=1;
			}

			// Each final hit uses one charge of every isInstance buff, stored in secondDur, and at
			// 0 or below the entry is removed. A team BLOCK with dur 3 lasts three attacks, while
			// REVENGE is added with secondDur 0 and goes after one. The popup counter i is reused
			// as the index since no popup follows.
			for (i = buffOn.Count - 1; i >= 0; i--) {
				var bb = buffOn [i];
				if(bb.isInstance){
					bb.secondDur-=1;
					if(bb.secondDur<=0){
						buffOn.RemoveAt(i);
					}
				}
			}

			// Death is only checked on the final hit, so HPRem can sit below zero between the hits
			// of one attack.
			if (HPRem <= 0) {
				isDead = true;
				OnDead ();
			}

		}else {
			hitIdx++;
		}

		// The Flinched trigger fires on every hit, final or not.
		animator.SetTrigger ("Flinched");
	}

	/// <summary>
	/// Reflected damage from REVENGE: incomingDamage is taken as is, with no defense, block or
	/// minimum, and the death check and CheckIfSomeoneDead follow immediately.
	/// </summary>
	public void RevengeFlinched(){
		var incDam = incomingDamage;
		GameUIControl._current.ShowDamage ((int)incDam, gameObject, isProta, 0);
		HPRem -= (int)incDam;

		if (HPRem <= 0) {
			isDead = true;
			OnDead ();
		}
		GameControl._current.CheckIfSomeoneDead(!isProta);
	}

	/// <summary>
	/// The Dead-state guard keeps the death reaction from repeating. Opponents holding an ENEMYDEAD
	/// HEAL recover point percent of their own max HP, capped at max, so 10 points on 1000 HP gives
	/// 100.
	/// </summary>
	public void OnDead(){
		if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("Dead")) {
			GetComponent<Animator> ().SetTrigger ("Flinched");
			GetComponent<Animator> ().SetBool ("isDead", true);

			foreach (HeroControl h in isProta ? GameControl._current.enemies : GameControl._current.heroes) {
				var heal = h.GetBuff("HEAL", Skill.CondType.ENEMYDEAD);
				if(heal!=null){
					var hPower = (h.HP*heal.point)/100;
					h.HPRem += hPower;
					h.HPRem =h.HPRem<h.HP?h.HPRem:h.HP;
					GameUIControl._current.ShowHeal((int)hPower, h.gameObject, 0);
					h.ShowBuffEfect("HEAL",0, true);
				}
			}
		}

		// GetBuff's DEAD query accepts any REVIVE entry whatever its own condition, so any REVIVE
		// buff brings the unit back through GameControl.ReviveHero with that entry's point.
		var revive = GetBuff ("REVIVE", Skill.CondType.DEAD);
		if (revive != null) {
			isDead = false;
			GameControl._current.ReviveHero (GetComponent<HeroControl> (), revive.point);
			GetComponent<Animator> ().Play ("Idle", 0);
			GetComponent<Animator> ().SetBool ("isDead", false);
			for(int i =0; i < buffOn.Count; i++){
				if(buffOn[i].buffCode == "REVIVE" && buffOn[i].condType == Skill.CondType.DEAD) {
					buffOn.RemoveAt(i);
				}
			}
		}
	}

	public void FlinchMiss(){
		GameUIControl._current.ShowMiss (gameObject);
	}

	/// <summary>
	/// Returns to initPos and calls EndAttack on arrival; the dashBack flag makes repeat calls
	/// within one attack do nothing.
	/// </summary>
	void DashBack(){
		if (dashBack) {
			return;
		}
		dashBack = true;
		LeanTween.move (gameObject, initPos, (dashBackSpeed>0?dashBackSpeed:dashSpeed))
			.setOnComplete (EndAttack);
	}

	/// <summary>
	/// Ends the attack: time is resumed, flags cleared and animator triggers swapped, death is
	/// checked for this unit's side, and GameControl.EndAttack is called last, after isAttacking is
	/// already false.
	/// </summary>
	void EndAttack(){
		hitIdx = 0;
		if (!GameUIControl._current.pnlHp.activeSelf) {
			GameUIControl._current.pnlHp.SetActive (true);

		}
		GameControl._current.ResumeTime ();
        
		GameUIControl._current.ShowUISpecial (true);
		isSpecialAttack = false;
		isAttacking = false;
		animator.SetTrigger ("EndAttack");
		animator.ResetTrigger ("Attack");
		GameControl._current.CheckIfSomeoneDead(isProta);
		CameraRotateControl._current.ResetCamera (0.2f);

		GameControl._current.EndAttack(this);
	}

	public void Shoot(){
		StartShoot ();
	}

	/// <summary>
	/// Projectile version of a normal hit. It rolls miss and crit on the first hit the same way as
	/// RunHitEnemy and hands the damage data for this hit index to the projectile, then copies
	/// isMiss onto it.
	/// </summary>
	public void StartShoot(){
		float acc = 0;
		if (damageIdx == 0) {
			acc = missPct;
			var eva = target.GetComponent<HeroControl>().GetBuff("EVASION");
			if(eva!=null){
				if(eva.exacPoint>0){
					acc+=eva.exacPoint;
				}
				acc+=eva.point;
			}

			var blind = GetBuff("BLIND");
			if(blind!=null){
				acc+= blind.point;
			}
			
			
			isMiss = UnityEngine.Random.Range (0, 100) < (acc);
			//critical
			crit = 1;
			float critRate = 0;
			float critRate2 = 0;
			float critRate3 = 0;
			
			bool isCrit = false;
			
			foreach (var b in buffOn) {
				if (b.buffCode == "CRITICAL" && b.point == 200) {
					critRate += b.cond;
				}
				if (b.buffCode == "CRITICAL" && b.point == 150) {
					critRate2 += b.cond;
				}
				if (b.buffCode == "CRITICAL" && b.point == 120) {
					critRate3 += b.cond;
				}
			}
			
			if (UnityEngine.Random.Range (0, 100) < critRate) {
				crit = 2;
				isCrit = true;
			}
			
			
			if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate2) {
				crit = 1.5f;
				isCrit = true;
			}
			
			if (!isCrit && UnityEngine.Random.Range (0, 100) < critRate3) {
				crit = 1.2f;
				isCrit = true;
			}


		}

		var b2 = GetBuff ("LIFESTEAL");
		if (b2 != null) {
			if (b2.exacPoint > 0) {
				target.GetComponent<HeroControl> ().attackerLS = b2.exacPoint;
			} else {
				target.GetComponent<HeroControl> ().attackerLS = b2.point;
			}
		}

		if (projectiles [damageIdx] != null) {
			// RotateTowards with a zero angle returns the current forward unchanged, so the
			// projectile is aimed along this unit's facing.
			Vector3 direction = Vector3.RotateTowards
				(this.transform.forward, target.transform.position, 0, 0);

			projectiles [damageIdx].transform.rotation = Quaternion.LookRotation (direction);

			projectiles [damageIdx].GetComponent<ProjectileControl> ().Shoot (
				projSource[damageIdx],
				target,
				GetAttackPower (),
				Mathf.RoundToInt(GetFinalSTR () * GetConst (0, tipe)),
				damageIdx == attackDistribution.Length - 1, acc);
			projectiles [damageIdx].GetComponent<ProjectileControl> ().isMiss = isMiss;
		}
		damageIdx++;
	}


	/// <summary>
	/// Fires the projectile for the current special hit. AREA specials pass a null target, the
	/// damage is already per hit, and the strength value uses base STR rather than GetFinalSTR.
	/// </summary>
	public void ShootSpecial(float damage, bool isLast, bool isMiss = false){
		var e= missPct;
		if (currSpecial.projectiles [damageIdx] != null) {
			Debug.Log ("DAMAGEIDX = " + damageIdx);
			currSpecial.projectiles [damageIdx].GetComponent<ProjectileControl> ().Shoot (
				currSpecial.projSources[damageIdx],
				currSpecial.target == Skill.Target.AREA?null:target,
				damage,
				Mathf.RoundToInt(STR * GetConst (0, tipe)),
				damageIdx == currSpecial.hitCount - 1, e);
		}
		damageIdx++;
	}

	/// <summary>
	/// Only enemy units can be tapped as a target; GameControl receives the tapped object.
	/// </summary>
	public void SetTarget(){
		if (!isProta) {
			
			GameControl._current.SetTarget(this.gameObject);
		}
	}

	void DoSpecialAttack(int idx){
			RunDoSpecialAttack (idx);
	}

	/// <summary>
	/// Applies special hit idx: AREA and SINGLE send damage and debuffs to opponents, while SELF,
	/// TEAM and TEAMLOWESTHP run the support effects in ApplySpecialToTeam.
	/// </summary>
	public void RunDoSpecialAttack(int idx){
		if (currSpecial.target == Skill.Target.AREA) {
			foreach (HeroControl hc in isProta ? GameControl._current.enemies : GameControl._current.heroes) {
				ApplySpecialToEnemy (hc, idx);
			}
		} else if (currSpecial.target == Skill.Target.SINGLE) {
			ApplySpecialToEnemy (target.GetComponent<HeroControl> (), idx);
		} else if(currSpecial.target == Skill.Target.SELF){
			ApplySpecialToTeam(this);
		}else if(currSpecial.target == Skill.Target.TEAM){
			foreach (HeroControl hc in isProta ? GameControl._current.heroes : GameControl._current.enemies) {
				ApplySpecialToTeam (hc);
			}
		}else if(currSpecial.target == Skill.Target.TEAMLOWESTHP){
			// Lowest remaining HP wins and ties keep the earlier unit because the comparison is
			// strict; the chosen unit also becomes target.
			var lowesthp = float.MaxValue;
			if(isProta){
				
				foreach (HeroControl hc in GameControl._current.heroes) {
					if(lowesthp>hc.HPRem){
						lowesthp = hc.HPRem;
						target = hc.gameObject;
					}
				}
			}else{
				foreach (HeroControl hc in GameControl._current.enemies) {
					if(lowesthp>hc.HPRem){
						lowesthp = hc.HPRem;
						target = hc.gameObject;
					}
				}
			}

			if(target!=null) {
				this.transform.LookAt (target.transform);
				ApplySpecialToTeam (target.GetComponent<HeroControl>());
			}
		}

		// Runs only when idx equals hitCount, one past the last damaging index hitCount − 1, and
		// only for TEAMLOWESTHP specials. Each living ally whose HEAL passes its chance heals the
		// side's lowest-HP unit by the healer's attack power times point percent, capped at max:
		// 200 × 15 / 100 = 30.
		if (idx == currSpecial.hitCount) {

			foreach (HeroControl hc in isProta ? GameControl._current.heroes : GameControl._current.enemies) {
				if (!hc.isDead) {
					var heal = hc.GetBuff ("HEAL", Skill.CondType.CHANCE);
					if (heal != null && currSpecial.target == Skill.Target.TEAMLOWESTHP) {

						var lowesthp = float.MaxValue;
						GameObject target2 = null;

						if(isProta){
							foreach (HeroControl hc2 in GameControl._current.heroes) {
								if(lowesthp>hc2.HPRem){
									lowesthp = hc2.HPRem;
									target2 = hc2.gameObject;
								}
							}
						}else{
							foreach (HeroControl hc2 in GameControl._current.enemies) {
								if(lowesthp>hc2.HPRem){
									lowesthp = hc2.HPRem;
									target2 = hc2.gameObject;
								}
							}
						}
							if (target2 != null) {
								target2.GetComponent<HeroControl> ().HPRem += (hc.GetAttackPower () * heal.point / 100);
								target2.GetComponent<HeroControl> ().HPRem = target2.GetComponent<HeroControl> ().HPRem < target2.GetComponent<HeroControl> ().HP ? target2.GetComponent<HeroControl> ().HPRem : target2.GetComponent<HeroControl> ().HP;
								GameUIControl._current.ShowHeal (Mathf.RoundToInt (hc.GetAttackPower () * heal.point / 100), target2, 0);
								target2.GetComponent<HeroControl> ().ShowBuffEfect ("HEAL", 0, true);
							}
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies one special hit to one opponent. The sub-skills are walked twice: first for
	/// INSTADEATH, PIERCE and LIFESTEAL, so PIERCE is already set when the damage pass calls
	/// Flinched, then for damage, multi-hit, CALL and, on the final hit, debuffs.
	/// </summary>
	void ApplySpecialToEnemy(HeroControl target, int idx){
		for(int i =0; i < currSpecial.subSkills.Count; i++){
			// INSTADEATH is rolled on the target's conditions.
			if(currSpecial.subSkills[i].code == "INSTADEATH" && target.CheckSubSkillSuccess(currSpecial.subSkills[i])){
				target.PutToDead ();
			}

			if(currSpecial.subSkills[i].code =="PIERCE"){
				target.attackerPierce = true;
			}

			if(currSpecial.subSkills[i].code =="LIFESTEAL" && target.CheckSubSkillSuccess(currSpecial.subSkills[i])){
				target.AddBuff("LIFESTEAL", currSpecial.subSkills[i].point, currSpecial.subSkills[i].dur, false);
			}
		}

		foreach (HeroControl.SpecialSkill.SubSkill ss in currSpecial.subSkills) {
			if(ss.code =="DAMAGE"){
				// Per-hit damage is (point + bonus) percent of attack power divided by hitCount,
				// times the QTA multiplier: 300 points over 3 hits with 200 attack power and a 1.2
				// multiplier gives 240 per hit.
				bool isMiss = false;
				float acc = missPct;
				float bonus = 0;

				var blind = GetBuff("BLIND");
				if(blind!=null){
					acc+=blind.point;
				}
				var eva =target.GetBuff("EVASION");
				if(eva!=null){
					if(eva.exacPoint>0) {
						acc += eva.exacPoint;
					}
					{
						acc+=eva.point;
					}
				}
				//HP damage below %
				if(ss.condType == Skill.CondType.LESSHP && (target.HPRem/target.HP)*100 < ss.condition) {
							bonus+=ss.point;
				}

				// Specials roll miss on every hit, unlike normal attacks, which roll once.
				isMiss = UnityEngine.Random.Range (0, 100) < (acc);

				// Shooting specials hand the damage to a projectile; others hit at once through
				// Flinched, final when idx is hitCount − 1.
				if (currSpecial.isShoot) {
					ShootSpecial (((((ss.point+bonus)/100)/currSpecial.hitCount)*GetAttackPower()*damageMultiplier), idx == currSpecial.hitCount - 1, isMiss);
				} else {
					if(isMiss){
						target.FlinchMiss();
					} else {
						target.incomingDamage = (((ss.point+bonus)/100) / currSpecial.hitCount) * GetAttackPower () *damageMultiplier;
						target.enemySTR = Mathf.RoundToInt(GetFinalSTR () * GetConst (0, tipe));
						target.GetComponent<HeroControl> ().attacker = this;

						var ls = GetBuff ("LIFESTEAL");
						if (ls != null) {
							if (ls.exacPoint > 0) {
								target.GetComponent<HeroControl> ().attackerLS = ls.exacPoint;
							} else {
								target.GetComponent<HeroControl> ().attackerLS = ls.point;
							}
						}

						target.GetComponent<HeroControl> ().Flinched (idx == currSpecial.hitCount - 1, 0);

					}
				}
			}

			// CONTATT deals dur hits within this one call, each point / dur percent of attack
			// power, with the Flinched calls spaced 0.2 seconds apart and the last one marked
			// final.
			if(ss.code =="CONTATT"){
				for (int i = 0; i < ss.dur; i++) {
					Debug.Log ("serangan ke " + i + " dari" + ss.dur);
					if (currSpecial.isShoot) {
						Debug.Log ("this is cont att shoot type");
						ShootSpecial ((((ss.point)/100)/ss.dur)*GetAttackPower()*damageMultiplier, i == ss.dur-1,false);
					} else {
						
						var acc = missPct;
						var blind = GetBuff("BLIND");
						if(blind!=null){
							acc+=blind.point;
						}
												
						var eva =target.GetComponent<HeroControl>().GetBuff("EVASION");
						if(eva!=null){
							if(eva.exacPoint>0) {
								acc += eva.exacPoint;
							}
							{
								acc+=eva.point;
							}
						}
						
						isMiss = UnityEngine.Random.Range (0, 100) < (acc);
					 	
						if(!isMiss){
							target.GetComponent<HeroControl>().incomingDamage = ((ss.point)/100)/ss.dur*GetAttackPower()*damageMultiplier;
							target.GetComponent<HeroControl>().enemySTR = Mathf.RoundToInt(STR*GetConst(0,tipe));
							target.GetComponent<HeroControl>().attacker = this;
							
							var ls = GetBuff("LIFESTEAL");
							if (ls != null) {
								if (ls.exacPoint > 0) {
									target.GetComponent<HeroControl>().attackerLS = ls.exacPoint;
								} else {
									target.GetComponent<HeroControl>().attackerLS = ls.point;
								}
							}
							
							target.GetComponent<HeroControl>().Flinched(i == ss.dur-1, 0.2f*i);
							Debug.Log("HASIL IDX "+(i == ss.dur-1));
						}else{
							target.GetComponent<HeroControl>().FlinchMiss();
						}
					}
					LeanTween.delayedCall (0.1f, () => {
					});
				}

			}

			// CALL makes every other unit on the own side, when there is more than one, perform a
			// forced normal attack; heroes are pointed at this unit's target first.
			if(ss.code =="CALL"){
				if (isProta) {
					if (GameControl._current.heroes.Count > 1) {
						foreach (HeroControl h in GameControl._current.heroes) {
							if (h != this) {
								h.target = this.target;
								h.Attack2 (true);
							}
						}
					}
				} else {
					if (GameControl._current.enemies.Count > 1) {
						foreach (HeroControl h in GameControl._current.enemies) {
							if (h != this) {
								h.Attack2 (true);
							}
						}
					}
				}
			}

			// The codes below apply only on the special's final hit. Most roll
			// CheckSubSkillSuccess on the target, so LESSHP and MOREHP refer to the target's HP;
			// REDTIME, TAUNT, REGEN and the second DEFPLUS branch roll on this unit.
			if (currSpecial.hitCount - 1 == idx) {
				
				if (ss.code == "POISON" && target.CheckSubSkillSuccess(ss)) {
					// POISON, BLEED and BURN store point percent of this unit's attack power as
					// the per-tick amount, so 20 points at 150 attack power ticks for 30.
					target.AddBuff ("POISON", (ss.point/100)*GetAttackPower(), ss.dur, true);
					target.ShowBuffEfect("POISON", 0, true);
				}
				
				if (ss.code == "BLEED" && target.CheckSubSkillSuccess(ss)) {
					target.AddBuff("BLEED", (ss.point/100)*GetAttackPower(), ss.dur, false);
					target.ShowBuffEfect("BLEED", 0, true);
				}

				if(ss.code == "BURN" && target.CheckSubSkillSuccess(ss)){
					target.AddBuff("BURN", (ss.point/100)*GetAttackPower(), ss.dur, false);
					target.ShowBuffEfect("BURN", 0, true);
				}

				if (ss.code == "STUN" && target.CheckSubSkillSuccess(ss)) {
					target.AddBuff("STUN", ss.point, ss.dur, true);
					target.ShowBuffEfect("STUN", 0, true);
				}

				if (ss.code == "BLIND" && target.CheckSubSkillSuccess(ss)) {
					target.AddBuff("BLIND", ss.point, ss.dur, true);
					target.ShowBuffEfect("BLIND", 0, true);
				}

				if(ss.code == "REDTIME" && CheckSubSkillSuccess(ss)){
					GameControl._current.ReduceAtb(target.GetComponent<HeroControl>(), ss.point);
				}

				if(ss.code == "STUNNOARMOR" && target.CheckSubSkillSuccess(ss)){
					target.AddBuff("STUN", 0, ss.dur, true);
					target.AddBuff("NOARMOR", 0, ss.dur, true);
					target.ShowBuffEfect("STUN", 0, true);
				}

				if (ss.code == "SLOW" && target.CheckSubSkillSuccess(ss)) {
					target.AddBuff("SLOW", ss.point, ss.dur, true);
					target.ShowBuffEfect("SLOW", 0, true);
				}

				if(ss.code == "MINATT" && target.CheckSubSkillSuccess(ss)){
					target.AddBuff("MINATT", ss.point, ss.dur, true);
					target.ShowBuffEfect("MINATT", 0, true);
				}

				if(ss.code == "MINDEF" && target.CheckSubSkillSuccess(ss)){
					target.AddBuff("MINDEF", ss.point, ss.dur, true);
					target.ShowBuffEfect("MINDEF", 0, true);
				}

				// TAUNT and REGEN are put on this unit, not on the target.
				if (ss.code == "TAUNT" && CheckSubSkillSuccess(ss)) {
					AddBuff("TAUNT", 0, ss.dur, false);
					target.ShowBuffEfect("TAUNT", 0, true);
                }

				if (ss.code == "REGEN" && CheckSubSkillSuccess(ss)) {
					AddBuff("REGEN", ss.point, ss.dur, false);
				}

				// DEFPLUSSELF buffs the whole own side without a roll.
				if (ss.code == "DEFPLUSSELF") {
					foreach (HeroControl hc in isProta ? GameControl._current.heroes : GameControl._current.enemies) {
						hc.AddBuff("DEFPLUS", ss.point, ss.dur, false);
						hc.ShowBuffEfect("DEFPLUS", 0, true);
					}
				}

				if (ss.code == "DEFPLUS") {
					if(currSpecial.subSkills[1].condType == Skill.CondType.CHANCE){
						foreach (HeroControl hc in isProta ? GameControl._current.heroes : GameControl._current.enemies) {
							hc.AddBuff("DEFPLUS", ss.point, ss.dur, false);
							hc.ShowBuffEfect("DEFPLUS", 0, true);
						}
					}else if(CheckSubSkillSuccess(ss)){
						target.AddBuff("DEFPLUS", ss.point, ss.dur, false);
					}
				}

				// PURGE strips every positive, non-permanent buff from all opponents; the index
				// steps back after each removal so the next entry is not skipped.
				if (ss.code == "PURGE") {

					
					foreach (HeroControl hc in isProta ? GameControl._current.enemies : GameControl._current.heroes) {
						for (int i = 0; i < hc.buffOn.Count; i++) {
							if (!hc.buffOn [i].isNegative && hc.buffOn [i].dur!=BuffStatus.durPerma) {
								hc.buffOn.RemoveAt (i--);	
							}
						}
					}
				}

				if(ss.code =="DISABLE" && target.CheckSubSkillSuccess(ss)){
					target.AddBuff("DISABLE", ss.point, ss.dur, false);
					ShowBuffEfect("DISABLE", 0, true);
				}
			}



			// HEAL sits outside the final-hit block, so it runs on every hit and, for AREA
			// specials, once per opponent. Each ally recovers point percent of its own max HP,
			// capped at max; when this object's name contains H07 the amount is point percent of
			// this unit's attack power instead.
			if (ss.code == "HEAL") {
				
				if (isProta) {
					foreach (HeroControl hc in GameControl._current.heroes) {
						float hel = 0;
						if (this.name.Contains ("H07")) {
							hel = GetAttackPower () * ss.point / 100;
						} else {
							hel = hc.HP * ss.point / 100;
						}
						hc.HPRem += hel;
						hc.HPRem = hc.HPRem < hc.HP ? hc.HPRem : hc.HP;
						GameUIControl._current.ShowHeal ((int)hel, hc.gameObject, 0);
						hc.ShowBuffEfect ("HEAL", 0, true);
					}

				} else {
					foreach (HeroControl hc in GameControl._current.enemies) {
						float hel = 0;
						if (this.name.Contains ("H07")) {
							hel = GetAttackPower () * ss.point / 100;
						} else {
							hel = hc.HP * ss.point / 100;
						}
						hc.HPRem += hel;
						hc.HPRem = hc.HPRem < hc.HP ? hc.HPRem : hc.HP;
						GameUIControl._current.ShowHeal ((int)hel, hc.gameObject, 0);
						hc.ShowBuffEfect ("HEAL", 0, true);
					}
				}
			}


		}
	}

	/// <summary>
	/// Applies support sub-skills for one ally, target. With a TEAM special it runs once per ally,
	/// so codes that act on the whole side, such as BLOCK, NEGATIVEPURGE, REVIVE and RANDOMATT,
	/// repeat for each ally. Most codes roll on that ally; DEFPLUSSELF rolls on the caster.
	/// </summary>
	void ApplySpecialToTeam(HeroControl target){
		foreach (HeroControl.SpecialSkill.SubSkill ss in currSpecial.subSkills) {

			if(ss.code == "RANDOMATT"){
				StartCoroutine(RandomAtt(ss.dur, ss.point));
			}

			// REVIVE brings back a random dead unit of the own side, passing point to
			// GameControl.ReviveHero; REVIVEHASTE and REVIVEATTPLUS also give it an 80-point HASTE
			// or a 10-point ATTPLUS for dur seconds.
			if (ss.code == "REVIVE") {
				if (isProta) {
					if (GameControl._current.deadHeroes.Count > 0) {
						GameControl._current.ReviveHero (GameControl._current.deadHeroes [UnityEngine.Random.Range (0, GameControl._current.deadHeroes.Count)], ss.point);
					} else {

					}
				} else {
					if (GameControl._current.deadEnemies.Count > 0) {
						GameControl._current.ReviveHero (GameControl._current.deadEnemies [UnityEngine.Random.Range (0, GameControl._current.deadEnemies.Count)], ss.point);
					}
				}
			}

			if (ss.code == "REVIVEHASTE") {
				if (isProta) {
					if (GameControl._current.deadHeroes.Count > 0) {
						var revivedAlly = GameControl._current.deadHeroes [UnityEngine.Random.Range (0, GameControl._current.deadHeroes.Count)];
						GameControl._current.ReviveHero (revivedAlly, ss.point);
						revivedAlly.AddBuff("HASTE", 80,ss.dur, true);
						revivedAlly.ShowBuffEfect ("REVIVEHASTE", 0, true);
					} else {

					}
				} else {
					if (GameControl._current.deadEnemies.Count > 0) {
						var revivedAlly =GameControl._current.deadEnemies [UnityEngine.Random.Range (0, GameControl._current.deadEnemies.Count)];
						GameControl._current.ReviveHero (revivedAlly, ss.point);
						revivedAlly.AddBuff("HASTE", 80,ss.dur, true);
					}
				}
			}

			if (ss.code == "REVIVEATTPLUS") {
				if (isProta) {
					if (GameControl._current.deadHeroes.Count > 0) {
						var revivedAlly = GameControl._current.deadHeroes [UnityEngine.Random.Range (0, GameControl._current.deadHeroes.Count)];
						GameControl._current.ReviveHero (revivedAlly, ss.point);
						revivedAlly.AddBuff("ATTPLUS", 10,ss.dur, true);
					} else {
						
					}
				} else {
					if (GameControl._current.deadEnemies.Count > 0) {
						var revivedAlly = GameControl._current.deadEnemies [UnityEngine.Random.Range (0, GameControl._current.deadEnemies.Count)];
						GameControl._current.ReviveHero (revivedAlly, ss.point);
						revivedAlly.AddBuff("ATTPLUS", 10,ss.dur, true);
					}
				}
			}

			if(ss.code=="ATTPLUS" && target.CheckSubSkillSuccess(ss)){
				target.ShowBuffEfect("ATTPLUS",0, true);
				target.AddBuff("ATTPLUS", ss.point, ss.dur, false);
			}

			if(ss.code=="POISONARM" && target.CheckSubSkillSuccess(ss)){
				target.ShowBuffEfect("POISONARM",0, true);
				target.AddBuff("POISONARM", ss.point, ss.dur, true);
			}

			if(ss.code=="BURN" && target.CheckSubSkillSuccess(ss)){
				target.ShowBuffEfect("BURN",0, true);
				target.AddBuff("BURN", ss.point, ss.dur, true);
			}

			if (ss.code == "HASTE" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("HASTE", ss.point, ss.dur, false);
				target.ShowBuffEfect("HASTE", 0, true);
			}

			if (ss.code == "DEFPLUS" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("DEFPLUS", ss.point, ss.dur, false);
				target.ShowBuffEfect("DEFPLUS", 0, true);
			}

			if (ss.code == "DEFPLUSSELF" && CheckSubSkillSuccess(ss)) {
				AddBuff("DEFPLUS", ss.point, ss.dur, false);
				ShowBuffEfect("DEFPLUS", 0, true);
			}

			if (ss.code == "COVER" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("COVER", ss.point, ss.dur, false);
				target.ShowBuffEfect("COVER", 0, true);
			}

			// REVENGE is added as an instance buff with no charges, so Flinched removes it after
			// the first final hit it reacts to.
			if(ss.code =="REVENGE" && target.CheckSubSkillSuccess(ss)){
				target.AddBuff("REVENGE", ss.point, ss.dur,false,true);
			}

			if(ss.code =="COUNTER" && target.CheckSubSkillSuccess(ss)){
				target.AddBuff("COUNTER", ss.point, ss.dur,true, false, ss.condition);
			}

			if (ss.code == "HIDE" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("HIDE", ss.point, ss.dur, false);
				target.ShowBuffEfect ("HIDE", 0, true);
				
			}

			if (ss.code == "IMMUNE" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("IMMUNE", ss.point, ss.dur, false);
				target.ShowBuffEfect("IMMUNE", 0, true);
			}

			// EVASION stores condition as cond but is added with condition type NONE, so it is
			// always active and its point adds to attackers' miss chance.
			if (ss.code == "EVASION" && target.CheckSubSkillSuccess(ss) ) {
				target.AddBuff ("EVASION", ss.point, ss.dur,false,false, ss.condition);
				target.ShowBuffEfect("EVASION", 0, true);
			}

			// HEAL restores point percent of the target's max HP, capped at max; the popup is
			// shown on the caster.
			if (ss.code == "HEAL") {
				float h = target.HP * ss.point / 100;
					target.HPRem += h;
					target.HPRem = target.HPRem < target.HP ? target.HPRem : target.HP;
					GameUIControl._current.ShowHeal ((int)h, gameObject, 0);
					target.ShowBuffEfect ("HEAL", 0, true);
			}

			// CRITICAL keeps condition as cond, which the hit code sums as the crit chance for the
			// tier named by point: 200, 150 or 120.
			if (ss.code == "CRITICAL") {
				
				target.AddBuff ("CRITICAL", ss.point, ss.dur,false, false, ss.condition, ss.condType);
			}

			// BLOCK goes on the whole side as a permanent instance buff with ss.dur charges, so
			// dur 3 blocks through three attacks.
			if(ss.code == "BLOCK" && currSpecial.target==Skill.Target.TEAM){
				foreach(HeroControl hc in isProta? GameControl._current.heroes : GameControl._current.enemies){
					hc.AddBuff ("BLOCK", ss.point, BuffStatus.durPerma, false, true, ss.condition, ss.condType, ss.dur);
					ShowBuffEfect("BLOCK",0, false);
				}
			}

			if (ss.code == "REGEN" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("REGEN", ss.point, ss.dur, false);
			}

			if (ss.code == "SLOW" && target.CheckSubSkillSuccess(ss)) {
				target.AddBuff("SLOW", ss.point, ss.dur, true);
			}

			// NEGATIVEPURGE removes timed negative buffs from the own side, stepping the index
			// back after each removal.
			if (ss.code == "NEGATIVEPURGE") {
				foreach (HeroControl hc in isProta ? GameControl._current.heroes : GameControl._current.enemies) {
					for (int i = 0; i < hc.buffOn.Count; i++) {
						if (hc.buffOn [i].isNegative  && hc.buffOn [i].dur!=BuffStatus.durPerma) {
							hc.buffOn.RemoveAt (i--);
						}
					}
				}
			}


			if (ss.code == "ENLARGE") {

				if (target.CheckSubSkillSuccess (ss)) {
					target.AddBuff ("ENLARGE", ss.point, ss.dur, false);
				}
				target.Enlarge (ss.point);
			}
		}
	}



	/// <summary>
	/// Rolls a sub-skill on this unit: CHANCE succeeds when Random.Range(0, 100) is below
	/// condition, LESSHP and MOREHP compare the HP fraction with condition / 100, and any other
	/// type fails. At 250 of 1000 HP, LESSHP with condition 30 succeeds because 0.25 &lt; 0.3.
	/// </summary>
	bool CheckSubSkillSuccess(HeroControl.SpecialSkill.SubSkill ss){
		bool isSuccess = false;
		if (ss.condType == Skill.CondType.CHANCE && UnityEngine.Random.Range (0, 100) < ss.condition) {
			isSuccess = true;
		}
		if (ss.condType == Skill.CondType.LESSHP && HPRem / HP < ss.condition / 100) {
			isSuccess = true;
		}
		if(ss.condType == Skill.CondType.MOREHP && HPRem/HP > ss.condition/100){
			isSuccess = true;
		}
		return isSuccess;
	}
	
	/// <summary>
	/// Turns on the effect object at the given index of the current special, and does nothing
	/// during a normal attack.
	/// </summary>
	void ShowSpecialSkillEffect(int kode){
		if(currSpecial!=null)
			currSpecial.Effects [kode].SetActive (true);
	}

	/// <summary>
	/// QTA prompts appear only for heroes in manual mode; the result comes back through
	/// SetDamageOnQta.
	/// </summary>
	void ShowQta(){
		if (!isProta || GameControl._current.isAuto) {
			return;
		}
		if(currSpecial!=null)
			QTAControl._current.ShowQTA (currSpecial.qtaType, SetDamageOnQta);
	}

	/// <summary>
	/// Precision 1 gives 1.2× damage and counts as perfect, 2 gives 1.1×, and any other value 0.8×.
	/// Attack and Attack2 reset the multiplier to 1 for each attack.
	/// </summary>
	void SetDamageOnQta(int precision){
		if (GameControl._current.isAuto) {
			return;
		}
		if (precision == 1) {
			damageMultiplier = 1.2f;
		} else if (precision == 2) {
			damageMultiplier = 1.1f;
		} else {
			damageMultiplier = 0.8f;
		}
		if (precision == 1 && isProta) {
			GameControl._current.perfectQTACount ++;
		}
	}

	void DismissQta(){
		if (!isProta || GameControl._current.isAuto) {
			return;
		}
		QTAControl._current.DismissQTA ();
	}

	/// <summary>
	/// The effect's sound, if any, takes the saved sound-effect volume before the object is shown.
	/// </summary>
	public void ShowVfx(int id){
		if (vfx [id].GetComponent<AudioSource> () != null) {
			vfx [id].GetComponent<AudioSource> ().volume = SaveData.GetCurrent ().sfxVol;
		}
		vfx [id].SetActive (true);
	}

	public void HideVfx(int id){
		vfx [id].SetActive (false);
	}
	
	/// <summary>
	/// Needed before this unit is hit, since Flinched and ShowBuffEfect use hitEffect; the copy
	/// sits 1 unit up and size × 0.25 forward.
	/// </summary>
	public void PrepareEffects(GameObject pHitEffect){
		hitEffect = Instantiate (pHitEffect);
		hitEffect.transform.SetParent (this.transform);
		hitEffect.transform.localPosition = new Vector3 (0, 1f, size * 0.25f);
	}

	/// <summary>
	/// Deals num hits 0.4 seconds apart, each on a unit GetTarget returns with its second argument
	/// true, for point / hitCount percent of attack power. Effects are used from index 1, so the
	/// special needs num + 1 effect objects; the hit where i + 1 equals num is final.
	/// </summary>
	IEnumerator RandomAtt(float num, float point){
		for (int i = 0; i < num; i++) {
			Debug.Log ("RANDOM ATTACK HIT KE " + i + " dari " + num);
			var target = GameControl._current.GetTarget (isProta, true);
			target.incomingDamage = point / 100 / (currSpecial.hitCount) * GetAttackPower () * damageMultiplier;
			target.enemySTR = Mathf.RoundToInt(GetFinalSTR() * GetConst (0, tipe));
			target.GetComponent<HeroControl> ().attacker = this;
			target.GetComponent<HeroControl>().Flinched(i+1 == num, 0);
			currSpecial.Effects [i+1].transform.position = target.transform.position+Vector3.up*0.5f;
			currSpecial.Effects [i+1].SetActive (true);
			yield return new WaitForSeconds (0.4f);
		}
	}

	public void CameraZoomNPanPlayer(){
	}

	public void CameraZoomNPanPlayerVertical(){
	}

	/// <summary>
	/// The camera helpers from here on forward to CameraRotateControl with this unit's transform
	/// and side, or with the given durations.
	/// </summary>
	public void CameraRotatePlayer(){
		CameraRotateControl._current.RotateToFrontSlow (transform, isProta);
	}

	public void CameraFollowPlayerBack(){
		CameraRotateControl._current.RotateToBack (transform, isProta);
	}

	public void CameraFollowPlayerFront(){
		CameraRotateControl._current.RotateToFront (transform, isProta);
	}

	public void CameraFollowPlayerUp(){
		CameraRotateControl._current.RotateToUp (transform, isProta);
	}

	public void FocusOnEnemy(float dur){
		CameraRotateControl._current.SetFocus (target.transform, dur, 0.5f);
	}

	public void FocusOnSelf(float dur){
		CameraRotateControl._current.SetFocus (body.transform,currSpecial!=null?currSpecial.yAdjust:0, dur);
	}

	public void ZoomIn(float dur){
		CameraRotateControl._current.Zoom (10, dur);
	}

	public void ZoomOut(float dur){
		CameraRotateControl._current.Zoom (-5, dur);
	}

	public void ResetCamera(){
		CameraRotateControl._current.ResetCamera (0.2f);
	}

	public void ShakeCamera(){
		CameraRotateControl._current.ShakeCamera ();
	}

	/// <summary>
	/// Slows only this unit's animator, to 0.2 speed, and only for a manual hero outside PvP;
	/// NormalMo restores speed 1 unless in auto mode.
	/// </summary>
	public void SlowMo(){
		if (GameControl._current.isAuto || !isProta || GameControl._current.IsPvpStatus()) {
			return;
		}
		animator.speed = 0.2f;
	}

	public void NormalMo(){
		if (GameControl._current.isAuto) {
			return;
		}
		animator.speed = 1;
	}

	/// <summary>
	/// The aura starts only if not already playing, with the saved sound-effect volume.
	/// </summary>
	public void ShowVfxAura(){
		if (vfxAura != null) {
			if (!vfxAura.GetComponent<ParticleSystem> ().isPlaying) {
				if (vfxAura.GetComponent<AudioSource> () != null) {
					vfxAura.GetComponent<AudioSource> ().volume = SaveData.GetCurrent ().sfxVol;
				}
				vfxAura.GetComponent<ParticleSystem> ().Play ();
			}
		}
	}

	public void HideVfxAura(){
		if (vfxAura != null) {
			if (vfxAura.GetComponent<ParticleSystem> ().isPlaying) {
				vfxAura.GetComponent<ParticleSystem> ().Stop ();
			}
		}
	}

	Vector3 oldPos;

	bool isGotoStage;

	/// <summary>
	/// Reparents to the next stage while keeping world position, then tweens the local position
	/// back to its old value, so the unit walks into the same slot relative to the new stage.
	/// isGotoStage pauses buff timers and the charging pose until ArriveAtStage.
	/// </summary>
	public void GoToStage(GameObject stage, float time){
		oldPos = transform.localPosition;
		transform.SetParent (stage.transform);

		isSpecialAttack = false;
		
		LeanTween.moveLocal(gameObject, oldPos, time).setOnComplete(ArriveAtStage);
		animator.SetBool ("isRunning",true);
		transform.eulerAngles = new Vector3 (0,270,0);

		isGotoStage = true;
	}

	/// <summary>
	/// Both branches clear the run flag and take the new initPos; when the defeat panel is showing,
	/// the battle speed multiplier is also set to 0, which stops every timer scaled by it.
	/// </summary>
	void ArriveAtStage(){
		//ini logika kalo hero mati pas transisi wave
		if (!GameControl._current.pnlDefeat.activeSelf){
			animator.SetBool ("isRunning", false);
			initPos = transform.position;
			isGotoStage = false;
		} else {
			animator.SetBool ("isRunning", false);
			initPos = transform.position;
			isGotoStage = false;
			GameControl._current.speedMultiplier = 0;
		}
	}


	/// <summary>
	/// Builds stats from character data as (base + growth × (level − 1)) × (1 + 0.1 × plus), so
	/// STRB 100, growth 5, level 11 and plus 2 give 150 × 1.2 = 180. SPD gets no plus bonus.
	/// Costume, transcend and equipment bonuses are then added flat.
	/// </summary>
	public void SetStatus(GameControl.CharacterBattle cb){
		CharacterData cd = GameControl._current.charList.GetCharByCode (cb.code);
		level = cb.lvl;
		STR = Mathf.RoundToInt((cd.STRB + cd.STRG01 * (level - 1))*(1+((0.1f)*cb.plus)));
		HPDef = Mathf.RoundToInt((cd.HPB + cd.HPG01 * (level - 1))*(1+((0.1f)*cb.plus)));
		DEF = Mathf.RoundToInt((cd.DEFB + cd.DEFG01 * (level - 1))*(1+((0.1f)*cb.plus)));
		SPD = Mathf.RoundToInt(cd.SPDB + cd.SPDG01 * (level - 1));

		if (costumeid != 0) {
			// Costume and transcend tables are keyed by the character code without its last three
			// characters.
			CostumeDetail cosd = GameControl._current.costumeList.GetCostumeDetail (cb.code.Substring (0, cb.code.Length - 3), costumeid);
			STR += cosd.att;
			HPDef += cosd.hp;
			DEF += cosd.def;
			SPD += cosd.spd;
		}

		if (transcendId != 0) {
			TransStat ts = MenuControl._current.transcendList.GetTranscendByCode(cb.code.Substring (0, cb.code.Length - 3), transcendId);
			STR += ts.str;
			HPDef += ts.hp;
			DEF += ts.def;
			SPD += ts.spd;
		}

		foreach (var itm in cb.eqs) {
			Item item = GameControl._current.itemTemplate.GetItemByCode (itm);
			STR += (int)item.STR;
			HPDef += (int)item.HP;
			DEF += (int)item.DEF;
			SPD += (int)item.SPD;
		}

		// Max and current HP start full after all bonuses.
		HPRem = HP = HPDef;


		star = cd.star;
		charCode = cb.code;
		// Attack speed is SPD as a percentage of 280: SPD 140 gives aspdBase 50.
		aspdBase = (float)SPD / (float)280 * 100;
	}
	
	public int GetAttackPower(){
		int att = 0;
		att += GetFinalSTR ();
		return att;
	}

	/// <summary>
	/// Returns 1 for every input, so the strength values passed with hits equal the strength they
	/// multiply.
	/// </summary>
	public static float GetConst(int form, int tipe){
		return 1; //asume p 1
	}

	static Action um;

	public string charCode;

	/// <summary>
	/// Adds a buff entry after resistance checks: IMMUNE blocks every negative buff, and RESPOISON,
	/// RESSTUN and RESSLOW block their own code. The checks go through GetBuff, so a
	/// CHANCE-conditioned resistance is rolled on each call.
	/// </summary>
	public void AddBuff(string code, float point, float dur , bool isNegative, bool isInstance = false, float cond = 0, Skill.CondType condType = Skill.CondType.NONE, float secondDur = 0, float exaPoint = 0){
		if (isNegative) {
			if (GetBuff ("IMMUNE") != null) {
				return;
			}
		}

		if (code == "POISON") {
			if (GetBuff ("RESPOISON") != null) {
				return;
			}
		}

		if (code == "STUN") {
			if (GetBuff ("RESSTUN") != null) {
				return;
			}
		}
		
		if (code == "SLOW") {
			if (GetBuff ("RESSLOW") != null) {
				return;
			}
		}

		// While a POISON with condition NONE is present, a new POISON with a lower point than it
		// is not added. Otherwise that poison's point is raised and it switches to CHANCE.
		foreach (var b in buffOn) {
			if(code=="POISON" && b.buffCode=="POISON" && b.condType == Skill.CondType.NONE ) {
				var dmg = point;
				var lvl = dur;
				if (b.point > dmg) {
					return;
				} else {
					b.point = dmg;
					b.condType = Skill.CondType.CHANCE;
				}
			}
		}

		buffOn.Add (new BuffStatus (code, point, dur, isNegative, isInstance, cond, condType, secondDur, exaPoint));
    }

	public void PutToDead(){
		isDead = true;
	}

	public void Revive(float pct){
		GameControl._current.ReviveHero (this, pct);
	}

	/// <summary>
	/// Merge rule for GetBuff: STACK codes add their amounts, MAX codes keep the largest, and every
	/// other code keeps the first passing entry.
	/// </summary>
	string GetBuffType(string kode){
		if(kode == "ATTPLUS" ||
		   kode == "BASH" ||
		   kode == "BLIND" ||
		   kode == "CRITICAL" ||
		   kode == "DAMAGE" ||
		   kode == "DAMAGEBLINDED" ||
		   kode == "DEFPLUS" ||
		   kode == "MINATT" ||
		   kode == "MINDEF"){
			return "STACK";
		}
		if(kode == "BLEED" ||
		   kode == "BLOCK"||
		   kode == "EVASION"||
		   kode == "HASTE"||
		   kode == "POISON"||
		   kode == "SLOW"||
		   kode=="COUNTER" || 
		   kode =="REGEN" ||
		   kode =="BURN"){
			return "MAX";
		}
		return "NORMAL";
	}

	/// <summary>
	/// This returns the first buff that passes its condition. Later passing copies are folded into
	/// a copy of it, so the stored buffs keep their own values. CHANCE and similar conditions are
	/// re-rolled on every call.
	/// </summary>
	public BuffStatus GetBuff(string code, Skill.CondType cond = Skill.CondType.NONE){
		BuffStatus bs = null;

		foreach (var b in buffOn) {
			bool isUsed = false;
			// For ordinary queries each entry passes on its own condition: NONE always, CHANCE and
			// USESKILL on a roll against cond, and LESSHP when the HP percent is under cond, so at
			// 250 of 1000 HP a LESSHP entry with cond 30 passes.
			if (cond == Skill.CondType.NONE || cond == Skill.CondType.CHANCE || cond == Skill.CondType.LESSHP) {
				if (b.condType == Skill.CondType.LESSHP && HPRem / HP *100< b.cond) {
					isUsed = true;
				}
				if (b.condType == Skill.CondType.CHANCE  && UnityEngine.Random.Range (0, 100) < b.cond) {
					isUsed = true;
				}
				
				if (b.condType == Skill.CondType.USESKILL && UnityEngine.Random.Range (0, 100) < b.cond) {
					isUsed = true;
				}

				if (b.condType == Skill.CondType.NONE) {
					isUsed = true;
				}
			}
			// ATTACK, ENEMYDEAD and ATTACKED queries only accept entries stored with that same
			// condition, after a roll against cond; such entries never pass an ordinary query.
			if (cond == Skill.CondType.ATTACK && b.condType == Skill.CondType.ATTACK &&
			    UnityEngine.Random.Range (0, 100) < b.cond) {
				isUsed = true;
			}

			if (cond == Skill.CondType.ENEMYDEAD && b.condType == Skill.CondType.ENEMYDEAD &&
			    UnityEngine.Random.Range (0, 100) < b.cond) {
				isUsed = true;
			}

			if (cond == Skill.CondType.ATTACKED && b.condType == Skill.CondType.ATTACKED &&
			    UnityEngine.Random.Range (0, 100) < b.cond) {
				isUsed = true;
			}

			// A DEAD query accepts every entry of the requested code.
			if (cond == Skill.CondType.DEAD) {
				isUsed = true;
			}

			if (code == b.buffCode && isUsed) {
				if (bs == null) {
					bs = b;
				} else {
					if (buffOn.Contains (bs)) {
						bs = new BuffStatus (bs.buffCode, bs.point, bs.dur, bs.isNegative, bs.isInstance, bs.cond, bs.condType, bs.secondDur, bs.exacPoint);
					}
					// ATTPLUS entries of 10 and 15 return 25 under STACK; SLOW entries of 20 and
					// 35 return 35 under MAX. Whether point or exacPoint is merged follows the
					// first passing entry's exacPoint.
					if (GetBuffType (code) == "STACK") {	
						if (bs.exacPoint <= 0) {
							bs.point += b.point;
						} else {
							bs.exacPoint += b.exacPoint;
						}
					}
					if (GetBuffType (code) == "MAX") {	
						if (bs.exacPoint <= 0) {
							if (b.point > bs.point) {
								bs.point = b.point;
							}
						} else {
							if(b.exacPoint > bs.exacPoint){
								bs.exacPoint = b.exacPoint;
							}
						}
					}
				}
			}
		}

		return bs;
	}

	/// <summary>
	/// Final strength is STR scaled by STRPLUS, DAMAGEBLINDED and ATTPLUS minus MINSTR and MINATT,
	/// all in percent: STR 200 with ATTPLUS 25 and MINATT 10 gives 200 × 115 / 100 = 230.
	/// </summary>
	public int GetFinalSTR(){
		int s = 0;
		float bp = 0;
		var sp = GetBuff ("STRPLUS");
		if (sp != null) {
			bp += sp.point;
		}

		sp = GetBuff ("DAMAGEBLINDED");
		if (sp != null) {
			bp += sp.point;
		}

		sp = GetBuff ("ATTPLUS");
		if (sp != null) {
			bp+=sp.point;
		}

		sp = GetBuff ("MINSTR");
		if (sp != null) {
			bp-=sp.point;
		}

		sp = GetBuff ("MINATT");
		if (sp != null) {
			bp -=sp.point;
		}


		s = Mathf.RoundToInt (STR * ((100 + bp) / 100));

		return s;
	}

	/// <summary>
	/// With isText true the buff's particle and sound play where it has one and a status popup is
	/// delayed seq × 0.5 seconds; with false only particles and sounds play, except BLOCK, which
	/// also shows a popup.
	/// </summary>
	public void ShowBuffEfect(string buffCode, int seq=0, bool isText = false){
		if (isText) {
			if(buffCode=="STUN"){
				GameUIControl._current.ShowStatus (gameObject, "STUNNED", seq*0.5f);
			}

			if(buffCode=="ATTPLUS"){
				//particle effect
				buffHolder.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(0).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(0).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "ATT UP", seq*0.5f);
			}

			if(buffCode=="MINATT"){
				//particle effect
				buffHolder.transform.GetChild(6).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(6).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(6).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "ATT DOWN", seq*0.5f);
			}

			if(buffCode=="HEAL"){
				//particle effect
				buffHolder.transform.GetChild(1).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(1).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(1).GetComponent<AudioSource>().Play();
			}

			if(buffCode == "POISON"){
				//particle effect
				buffHolder.transform.GetChild(4).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(4).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(4).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "POISONED", seq*0.5f);
			}

			if(buffCode == "BURN"){
				//particle effect
				buffHolder.transform.GetChild(12).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(12).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(12).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "BURNED", seq*0.5f);
			}

			if(buffCode == "DEFPLUS"){
				//particle effect
				buffHolder.transform.GetChild(5).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(5).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(5).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "DEF UP", seq*0.5f);
			}

			if(buffCode == "MINDEF"){
				//particle effect
				buffHolder.transform.GetChild(6).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(6).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(6).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "DEF DOWN", seq*0.5f);
			}

			if(buffCode == "HASTE"){
				//particle effect
				buffHolder.transform.GetChild(7).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(7).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(7).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "SPD UP", seq*0.5f);
			}
			if(buffCode == "SLOW"){
				//particle effect
				buffHolder.transform.GetChild(8).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(8).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(8).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "SPD DOWN", seq*0.5f);
			}

			// POISONARM and BLEED effects play only when buffHolder has enough children for their
			// index.
			if(buffCode== "POISONARM" && buffHolder.transform.childCount>9){
				//particle effect
				buffHolder.transform.GetChild(9).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(9).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(9).GetComponent<AudioSource>().Play();
			}

			if(buffCode== "EVASION"){
				GameUIControl._current.ShowStatus (gameObject, "EVASION UP", seq*0.5f);
			}

			if(buffCode== "COVER"){
				GameUIControl._current.ShowStatus (gameObject, "COVER", seq*0.5f);
			}

			if(buffCode== "BLIND"){
				//particle effect
				buffHolder.transform.GetChild(3).GetComponent<ParticleSystem>().Play();
				buffHolder.transform.GetChild(3).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(3).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "BLIND", seq*0.5f);
			}

			if(buffCode== "BLEED"){
				if(buffHolder.transform.childCount>10){
					//particle effect
					buffHolder.transform.GetChild(10).GetComponent<ParticleSystem>().Play();
					buffHolder.transform.GetChild(10).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
					buffHolder.transform.GetChild(10).GetComponent<AudioSource>().Play();
				}
				GameUIControl._current.ShowStatus (gameObject, "BLEED", seq*0.5f);
			}

			if(buffCode== "TAUNT"){
				
				//particle effect
				buffHolder.transform.GetChild(11).GetComponent<ParticleSystem>().Play();
			}

			if(buffCode =="BLOCK"){
				GameUIControl._current.ShowStatus (gameObject, "BLOCKED!", seq*0.5f);
			}

			if(buffCode =="COUNTER"){
				GameUIControl._current.ShowStatus (gameObject, "COUNTER!", seq*0.5f);
			}

			if(buffCode == "DISABLE"){
				GameUIControl._current.ShowStatus(gameObject, "DISABLED!", seq * 0.5f);
			}


		} else {
			if(buffCode== "BLEED"){
				if (buffHolder.transform.childCount > 10) {
					//particle effect
					buffHolder.transform.GetChild (10).GetComponent<ParticleSystem> ().Play ();
					buffHolder.transform.GetChild(10).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
					buffHolder.transform.GetChild(10).GetComponent<AudioSource>().Play();
				}
			}
			if(buffCode =="BLOCK"){
				//particle effect
				buffHolder.transform.GetChild (5).GetComponent<ParticleSystem> ().Play ();
				buffHolder.transform.GetChild(5).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(5).GetComponent<AudioSource>().Play();
				GameUIControl._current.ShowStatus (gameObject, "BLOCK", seq*0.5f);
			}

			if(buffCode =="POISON"){
				//particle effect
				buffHolder.transform.GetChild (4).GetComponent<ParticleSystem> ().Play ();
				buffHolder.transform.GetChild(4).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(4).GetComponent<AudioSource>().Play();
			}

			if(buffCode =="BURN"){
				//particle effect
				buffHolder.transform.GetChild (12).GetComponent<ParticleSystem> ().Play ();
				buffHolder.transform.GetChild(12).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(12).GetComponent<AudioSource>().Play();
			}

			if(buffCode =="DAMAGE"){
				hitEffect.GetComponent<ParticleSystem>().Play();
			}

			if(buffCode == "REVIVE" || buffCode == "REVIVEHASTE"){
				//particle effect
				buffHolder.transform.GetChild (2).GetComponent<ParticleSystem> ().Play ();
				buffHolder.transform.GetChild(2).GetComponent<AudioSource>().volume = SaveData.GetCurrent().sfxVol;
				buffHolder.transform.GetChild(2).GetComponent<AudioSource>().Play();
			}
		}

	}

	/// <summary>
	/// Tweens the scale to size × realSize over half a second.
	/// </summary>
	public void Enlarge(float size){
		LeanTween.scale (gameObject, Vector3.one*(size*realSize), 0.5f);
	}

	public void Pan(float dur){
		CameraRotateControl._current.Pan (dur);
	}

	public void QuickZoomOut(float posZ){
		CameraRotateControl._current.ZoomOutFromPan (posZ);
	}

	public void CameraFollowPlayerBbb () {
		CameraRotateControl._current.RotateCameraBbb1 (transform, isProta);
	}

	public void CameraPosBbb() {
		CameraRotateControl._current.CameraPosBbb1 (transform, isProta);
	}

	public void CameraRotationYing1() {
		CameraRotateControl._current.RotateCameraYing1 (transform, isProta);
	}

	public void CameraPosYing1() {
		CameraRotateControl._current.CameraPosYing1 (transform, isProta);
	}

	public void CameraRotationGopal1() {
		CameraRotateControl._current.RotateCameraGopal1 (transform, isProta);
	}

	public void CameraPosGopal1() {
		CameraRotateControl._current.CameraPosGopal1 (transform, isProta);
	}

	public void CameraRotationGopal2() {
		CameraRotateControl._current.RotateCameraGopal2 (transform, isProta);
	}

	public void CameraPosGopal2() {
		CameraRotateControl._current.CameraPosGopal2 (transform, isProta);
	}

	public void CameraRotationGopal2_F() {
		CameraRotateControl._current.RotateCameraGopal2_F (transform, isProta);
	}

	public void CameraPosGopal2_F() {
		CameraRotateControl._current.CameraPosGopal2_F (transform, isProta);
	}

	public void CameraRotationYaya2() {
		CameraRotateControl._current.RotateCameraYaya2 (transform, isProta);
	}

	public void CameraPosYaya2() {
		CameraRotateControl._current.CameraPosYaya2 (transform, isProta);
	}

	public void CameraRotationYaya2_F() {
		CameraRotateControl._current.RotateCameraYaya2_F (transform, isProta);
	}

	public void CameraPosYaya2_F() {
		CameraRotateControl._current.CameraPosYaya2_F (transform, isProta);
	}

	public void CameraRotationMiibot1() {
		CameraRotateControl._current.RotateCameraMiibot1(transform, isProta);
	}

	public void CameraPosMiibot1() {
		CameraRotateControl._current.CameraPosMiibot1 (transform, isProta);
	}

	public void CameraRotationRobobot1() {
		CameraRotateControl._current.RotateCameraRobobot1(transform, isProta);
	}

	public void CameraPosRobobot1() {
		CameraRotateControl._current.CameraPosRobobot1 (transform, isProta);
	}

	public void CameraPosRobobot2() {
		CameraRotateControl._current.CameraPosRobobot2 (transform, isProta);
	}

	public void CameraRotationFlybot2() {
		CameraRotateControl._current.RotateCameraFlybot2(transform, isProta);
	}

	public void CameraPosFlybot2() {
		CameraRotateControl._current.CameraPosFlybot2 (transform, isProta);
	}

	public void CameraRotationFlybot2_F() {
		CameraRotateControl._current.RotateCameraFlybot2_F(transform, isProta);
	}

	public void CameraPosFlybot2_F() {
		CameraRotateControl._current.CameraPosFlybot2_F (transform, isProta);
	}

	public void CameraRotationScylla() {
		CameraRotateControl._current.RotateCameraScylla1 (transform, isProta);
	}

	public void CameraRotationDracolith1() {
		CameraRotateControl._current.RotateCameraDracolith1 (transform, isProta);
	}

	public void CameraPosDracolith1() {
		CameraRotateControl._current.CameraPosDracolith1 (transform, isProta);
	}

	public void CameraRotationBBBcrystal2() {
		CameraRotateControl._current.RotateCameraBBBCrystal2 (transform, isProta);
	}

	public void CameraPosBBBcrystal2() {
		CameraRotateControl._current.CameraPosBBBCrystal2 (transform, isProta);
	}

	public void CameraRotationBBBLightning2() {
		CameraRotateControl._current.RotateCameraBBBLightning2 (transform, isProta);
	}

	public void CameraPosBBBLightning2() {
		CameraRotateControl._current.CameraPosBBBLightning2 (transform, isProta);
	}

	public void CameraRotationBBBEarth2() {
		CameraRotateControl._current.RotateCameraEarth2 (transform, isProta);
	}

	public void CameraPosBBBEarth2() {
		CameraRotateControl._current.CameraPosBBBEarth2 (transform, isProta);
	}

	public void CameraRotationBBBWind2() {
		CameraRotateControl._current.RotateCameraWind2 (transform, isProta);
	}

	public void CameraPosBBBWind2() {
		CameraRotateControl._current.CameraPosBBBWind2 (transform, isProta);
	}
	
	/// <summary>
	/// Stops any voice already playing before the new one.
	/// </summary>
	public void PlayVoice(int idx){
		if (voiceSource != null) {
			voiceSource.Stop();
			voiceSource.volume = SaveData.GetCurrent().sfxVol;
			if(idx < voices.Length)
				voiceSource.PlayOneShot (voices[idx], SaveData._current.sfxVol);
		}
	}

	/// <summary>
	/// Always stops the current voice, but only plays when the unit is alive, isWinVoice is set and
	/// idx is in range.
	/// </summary>
	public void PlayWinVoice(int idx){
			voiceSource.Stop();
			voiceSource.volume = SaveData.GetCurrent().sfxVol;
		if (idx < voices.Length && !isDead&& isWinVoice) {
			voiceSource.PlayOneShot (voices[idx], SaveData._current.sfxVol);

		} else {
			return;
		}
	}

	public void keepOldY(){
		CameraRotateControl._current.KeepOldY ();
	}
	/// <summary>
	/// Chooses the hit sound on the target's hit effect from its body type and this unit's attack
	/// type. RobotFist always picks 0 and EL_water 4; blunt has no case, so the sound last chosen
	/// stays.
	/// </summary>
	public void AttackSoundCheck(){
		if (target == null || target.GetComponent<HeroControl> () == null) {
			return;
		}
		if (target.GetComponent<HeroControl> ().bodyType == BodyType.Metallic) {
			if (attackType == AttackType.Fist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (0);
			}
			if (attackType == AttackType.Sword) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (2);
			}
			if (attackType == AttackType.ranged) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (0);
			}

			if (attackType == AttackType.RobotFist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (0);
			}
			if (attackType == AttackType.EL_water) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (4);
			}
		}
		if (target.GetComponent<HeroControl> ().bodyType == BodyType.Organic) {
			if (attackType == AttackType.Fist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (1);
			}
			if (attackType == AttackType.Sword) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (2);
				Debug.Log ("sword x organic");
			}
			if (attackType == AttackType.ranged) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (1);
				Debug.Log ("ranged x organic");
			}

			if (attackType == AttackType.RobotFist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (0);
				Debug.Log ("robofit x organic");
			}
			if (attackType == AttackType.EL_water) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (4);
			}
		}

		if (target.GetComponent<HeroControl> ().bodyType == BodyType.Crystal) {
			if (attackType == AttackType.Fist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (3);
			}
			if (attackType == AttackType.Sword) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (3);
			}
			if (attackType == AttackType.ranged) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (3);
			}

			if (attackType == AttackType.RobotFist) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (0);
			}
			if (attackType == AttackType.EL_water) {
				target.GetComponent<HeroControl> ().hitEffect.GetComponent<hitFXController> ().changeAudio (4);
			}
		}
	}

	/// <summary>
	/// Linear scan of the animator's parameters, run for two names on every Update.
	/// </summary>
	public bool HasParameter(string paramName){
		foreach (var param in animator.parameters) {
			if (param.name == paramName) {
				return true;
			}
		}

		return false;
	}
}
