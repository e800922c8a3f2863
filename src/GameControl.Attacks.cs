/*
 * Runs the attack side of turn-based combat in GameControl: ending an attack, picking who gets
 * hit, and queuing special moves. EndAttack runs when a hero's attack ends. It either chains a
 * double attack or a counter through another HeroControl.Attack call, or clears isAttacking, and
 * it may then pause for a tutorial step. GetTarget picks a target from the opposing list, applying
 * TAUNT and HIDE buffs and any enemy chosen through SetTarget. The QueueSpecial overloads flag a
 * hero in heroes to use a special, either from a code string or from buttons wired by
 * SetQueueSpecialListner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public partial class GameControl : MonoBehaviour {
    public void EndAttack(HeroControl hero) {
        // Only the hero whose attack is in progress can end it; calls for any other hero do
        // nothing.
        if (hero != attacker)
            return;

        if (canAttackAgain) {
            HeroControl target = null;
            // The last flagged hero found wins, and heroes is scanned after enemies, so a flagged
            // entry in heroes overrides one in enemies.
            foreach(HeroControl val in enemies) {
                if (val.canAttackAgain)
                    target = val;
            }
            foreach (HeroControl val in heroes) {
                if (val.canAttackAgain)
                    target = val;
            }

            if (target != null) {
                List<HeroControl> targets = new List<HeroControl>();
                attacker.ShowBuffEfect("DOUBLE ATTACK", 0, true);
                // A target with isProta checks the enemies list, otherwise heroes; the extra
                // attack runs only if that list is non-empty.
                if (target.isProta)
                    targets = _current.enemies;
                else
                    targets = _current.heroes;

                // For either side this reduces to a non-empty list and hitCountDbAtt below 1.
                // Starting from 0, the count rises to 1 and target.Attack runs; the next EndAttack
                // sees 1 and takes the else branch.
                if (attacker.isProta && targets.Count > 0 && attacker.hitCountDbAtt < 1 ||
                    !attacker.isProta && targets.Count > 0 && attacker.hitCountDbAtt < 1) {

                    attacker.hitCountDbAtt++;
                    target.Attack();
                }
                else {
                    canAttackAgain = false;
                    isAttacking = false;

                    attacker.canAttackAgain = false;
                    // Leaving the count at 1 rather than 0 stops this attacker from chaining again
                    // until the count is reset.
                    attacker.hitCountDbAtt = 1;
                }
            }
            else {
                attacker.canAttackAgain = false;
                canAttackAgain = false;
                isAttacking = false;
            }
        }
        else {
            isAttacking = false;
        }


        // While any hero still has isCounter, that hero announces a counter and attacks, and
        // isCounter stays set; it is cleared only when the search finds no one.
        if (isCounter) {
            HeroControl target = null;
            foreach (HeroControl val in enemies) {
                if (val.isCounter)
                    target = val;
            }
            foreach (HeroControl val in heroes) {
                if (val.isCounter)
                    target = val;
            }

            if (target != null) {
                target.ShowBuffEfect("COUNTER", 0, true);
                target.Attack();
            }
            else {
                isCounter = false;
                isAttacking = false;
            }
        }
        else {
            isAttacking = false;
        }


        // The tutorial pauses only on level 0, at sequence steps 2 and 6, and only when the first
        // entry in heroes finished the attack.
        if (isTutorial && currLvl == 0) {
            if (currTutorialSeq == 2 && heroes.IndexOf(hero) == 0 && isTutorialOn) {
                pnlTutorial.SetActive(true);
                tutorials[2].SetActive(true);
                isTutorialPause = true;
            }
            if (currTutorialSeq == 6 && heroes.IndexOf(hero) == 0 && isTutorialOn) {
                pnlTutorial.SetActive(true);
                tutorials[4].SetActive(true);
                isTutorialPause = true;
            }
        }

    }

    /// <summary>
    /// A null argument is ignored, so the previous selection stays in place.
    /// </summary>
    public void SetTarget(GameObject enemy) {
        if (enemy != null) {
            Debug.Log("SET ENEMY");
            enemyTarget = enemy;
        }
    }

    public void StartGame() {
        isStarted = true;
    }

    /// <summary>
    /// When ishero is true, the result comes from enemies; otherwise it comes from heroes. An empty
    /// list yields null. isForcedRandom bypasses the SetTarget choice.
    /// </summary>
    public HeroControl GetTarget(bool ishero, bool isForcedRandom = false) {
        HeroControl target = null;
        if (!ishero) {
            bool hasTaunt = false;
            // Any TAUNT hero becomes the target, with the last one found winning. A HIDE hero is
            // forced as the target only when it is the only hero.
            for (int i = 0; i < heroes.Count; i++) {
                HeroControl.BuffStatus bs = heroes[i].GetBuff("TAUNT");
                HeroControl.BuffStatus bsh = heroes[i].GetBuff("HIDE");
                if (bs != null) {
                    target = heroes[i];
                    hasTaunt = true;
                }

                if (bsh != null) {
                    if (heroes.Count > 1)
                        continue;
                    else {
                        target = heroes[i];
                        hasTaunt = true;
                    }
                }
            }

            if (!hasTaunt) {
                // Each pass overwrites target, so only the last index decides the result. The loop
                // keeps redrawing until rand differs from the hidden hero's index, which needs at
                // least two heroes, and skips hidden heroes while any visible hero remains.
                int idxCountNotHide = 0;
                foreach (HeroControl val in heroes) {
                    if (!val.isHide)
                        idxCountNotHide++;
                }
                for (int i = 0; i < heroes.Count; i++) {
                    if (heroes[i].isHide && heroes.Count > 1) {
                        int rand;
                        do {
                            rand = Random.Range(0, heroes.Count);
                        } while (i == rand || (heroes[rand].isHide && idxCountNotHide > 0));

                        target = heroes[rand];
                    }
                    else {
                        // If every hero is hidden, idxCountNotHide is 0 and the first draw is
                        // kept.
                        do {
                            target = heroes[Random.Range(0, heroes.Count)];
                        } while (target.isHide && idxCountNotHide > 0);
                    }
                }
            }
        }
        else {
            bool hasTaunt = false;
            for (int i = 0; i < enemies.Count; i++) {
                HeroControl.BuffStatus bs = enemies[i].GetBuff("TAUNT");
                HeroControl.BuffStatus bsh = enemies[i].GetBuff("HIDE");
                // HIDE is read here but has no effect; only TAUNT forces the target on the enemy
                // side.
                if (bs != null) {
                    target = enemies[i];
                    hasTaunt = true;
                }
            }

            if (!hasTaunt) {
                // The enemy chosen through SetTarget is used only while it is active, alive, still
                // in enemies and not hidden.
                if (!isForcedRandom && enemyTarget != null && enemyTarget.activeInHierarchy && !enemyTarget.GetComponent<HeroControl>().isDead && enemies.Contains(enemyTarget.GetComponent<HeroControl>()) && !enemyTarget.GetComponent<HeroControl>().isHide) {
                    Debug.Log("harusnya tagetnya si target");
                    target = enemyTarget.GetComponent<HeroControl>();
                }
                else {

                    int idxCountHide = 0;
                    int idxCountNotHide = 0;
                    foreach (HeroControl val in enemies) {
                        if (val.isHide)
                            idxCountHide++;
                        else
                            idxCountNotHide++;
                    }

                    // Later indices overwrite earlier ones. For [A visible, B hidden], i=0 sets A
                    // and i=1 skips B, so A is returned. With no hidden enemies, or with all of
                    // them hidden, the last random draw wins.
                    for (int i = 0; i < enemies.Count; i++) {

                        if (enemies[i].isHide && idxCountNotHide < 1) {
                            target = enemies[Random.Range(0, enemies.Count)];
                        }
                        else if (enemies[i].isHide && idxCountNotHide >= 1) {
                            continue;
                        }
                        else if (!enemies[i].isHide && idxCountHide < 1) {
                            target = enemies[Random.Range(0, enemies.Count)];
                        }
                        else {
                            target = enemies[i];
                        }

                    }
                }
            }
        }

        Debug.Log("now return");
        return target;
    }

    public void SetQueueSpecialListner(Button btn, int heroIdx, int specialIdx) {
        // Clearing listeners first keeps repeated calls from stacking several QueueSpecial
        // handlers on one button.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(delegate {
            QueueSpecial(heroIdx, specialIdx);
        });
    }

    public void QueueSpecial(string kode) {
        // The code expects "inventoryIndex;specialIndex". int.Parse throws on a non-numeric field.
        // Unlike the other overload, this one skips the isAuto and cooldown checks.
        string[] values = kode.Split(';');
        foreach (HeroControl hero in heroes) {
            if (hero.charInvenidx == int.Parse(values[0])) {
                hero.isSpecial = true;
                hero.specialType = int.Parse(values[1]);
            }
        }
    }

    public void QueueSpecial(int heroIdx, int specialIdx) {
        // In auto mode, manual queuing is ignored.
        if (isAuto) return;

        foreach (HeroControl hero in heroes) {
            if (hero.charInvenidx == heroIdx) {
                // Choosing the queued special again unqueues it. A different special replaces it
                // only when its cooldownRemaining is 0 or less.
                if (hero.isSpecial && specialIdx == hero.specialType) {
                    hero.isSpecial = false;
                }
                else {
                    if (hero.specials[specialIdx].cooldownRemaining <= 0) {
                        hero.isSpecial = true;
                        hero.specialType = specialIdx;
                    }
                }
            }
        }
    }
}
