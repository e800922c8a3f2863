/*
 * Moves a projectile from a source toward a target or a fixed point and then explodes it, applying
 * damage in Explode. Shoot records the attacker's parent, starts the travel tween for the chosen
 * ProjectileType and stores the damage values. Explode then either hits the single target or rolls
 * a hit against every opponent in GameControl's list. Explode also schedules Reset one second
 * later to hide the explosion effect and move the object back.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileControl : MonoBehaviour
{
    /// <summary>
    /// shoot flies straight, throwable adds an arc, and enemyEmit appears at the destination and
    /// waits.
    /// </summary>
    public enum ProjectileType
    {
        shoot,
        throwable,
        enemyEmit
    }

    public bool hasSubEmit;

    public ProjectileType projectileType;

    private GameObject master;
    private Transform parent;
    public ParticleSystem vfxProj;
    public ParticleSystem vfxExplode;
    public GameObject proj;
    public float speed;
    private float damage;
    private float launchTime;
    private float STR;
    private bool isLast;

    [Header("kl pake tipe throwable")]
    public float height;
    [Header("kl pake tipe enemyEmit")]
    public float waitingTime;

    private GameObject target;
    private float missChance;
    public bool isMiss;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Shoot(GameObject source, GameObject target, float damage, int STR, bool isLast, float missChance = 10f)
    {
        this.missChance = missChance;

        // The parent is captured only on the first Shoot, because the projectile is detached right
        // after. Later shots reuse it to find the attacker's HeroControl.
        if (parent == null)
        {
            parent = this.transform.parent;
        }
        master = this.gameObject;

        this.transform.SetParent(null); // detach dari body
        this.transform.position = source.transform.position;

        if (vfxProj != null)
        {
            vfxProj.Play();
        }
        if (proj != null)
        {
            proj.SetActive(true);
        }

        // With a target, the aim point is one unit above it. Without one, it is 5 units left of
        // the source for a prota shooter or 5 right otherwise, at y 0 and z 0.
        var b = target != null ? target.transform.position + (Vector3.up) : new Vector3(source.transform.position.x + ((parent.GetComponent<HeroControl>().isProta) ? -5 : 5), 0, 0);

        // Travel time is distance over speed, but the tweens use half of it. For example, distance
        // 10 and speed 5 give time 2, so the move takes 1 second.
        var time = Vector3.Distance(b, this.transform.position) / speed;

        if (projectileType == ProjectileType.shoot)
        {
            LeanTween.move(this.gameObject, b, time / 2).setOnComplete(Explode);
        }

        if (projectileType == ProjectileType.throwable)
        {
            Debug.Log("ISTHROW");
            LeanTween.move(this.gameObject, b, time / 2).setOnComplete(Explode);
            // The arc rises to height over a quarter of time and ping-pongs back once, so up and
            // down together span the same half-time move.
            LeanTween.moveY(this.gameObject, height, (time / 2) / 2).setLoopPingPong(1).setEase(LeanTweenType.easeOutCirc);
        }

        if (projectileType == ProjectileType.enemyEmit)
        {
            Debug.Log("ISEMIT");
            if (hasSubEmit == true)
            {
                parent.GetComponent<HeroControl>().vfx[0].SetActive(true);
            }

            // A zero-length move places the projectile at the aim point at once; Explode then
            // follows after waitingTime seconds.
            LeanTween.move(this.gameObject, b, 0).setOnComplete(() =>
            {
                LeanTween.delayedCall(waitingTime, () =>
                {
                    Explode();
                });
            });
        }


        // These values are stored after the tweens start; Explode reads them when the tween
        // finishes.
        this.damage = damage;
        this.target = target;
        this.STR = STR;
        this.isLast = isLast;
        Debug.Log("shoot! " + parent.name);
    }

    public void Explode()
    {
        Debug.Log("Explode");
        if (vfxProj != null)
        {
            vfxProj.Stop();
            vfxProj.Clear();
        }
        if (proj != null)
        {
            proj.SetActive(false);
        }

        if (vfxExplode != null)
        {
            vfxExplode.gameObject.SetActive(true);
            vfxExplode.Play();
        }

        // Reset runs one second later, giving the explosion effect time to play before it is
        // hidden.
        this.Invoke("Reset", 1); // reset partikel

        if (target != null) // support target defined
        {
            var missCh = missChance;

            var blindBuff = target.GetComponent<HeroControl>().GetBuff("BLIND", Skill.CondType.CHANCE);
            var evasionBuff = target.GetComponent<HeroControl>().GetBuff("EVASION", Skill.CondType.NONE);
            if (evasionBuff != null)
            {
                missCh += evasionBuff.point;
            }

            // With a single target, hit or miss depends only on the public isMiss field, set from
            // outside before Explode runs.
            if (isMiss == true)
            {
                target.GetComponent<HeroControl>().FlinchMiss();
            }
            else
            {
                var dmgBlind = parent.GetComponent<HeroControl>().GetBuff("DAMAGEBLINDED", Skill.CondType.CHANCE);
                if (dmgBlind != null && blindBuff != null)
                {
                    // DAMAGEBLINDED on the attacker raises damage against a BLIND target. For
                    // example, point 50 turns 100 damage into 100 * 150 / 100 = 150.
                    damage = damage * ((100f + dmgBlind.point) / 100f);
                    Debug.Log("target is blind! " + damage);
                }
                target.GetComponent<HeroControl>().incomingDamage = damage;
                target.GetComponent<HeroControl>().enemySTR = (int)STR;
                target.GetComponent<HeroControl>().attacker = parent.GetComponent<HeroControl>();
                target.GetComponent<HeroControl>().Flinched(isLast);
            }
        }
        else
        {
            // With no target, the projectile hits the whole opposing side: a prota shooter hits
            // GameControl's enemies, and any other shooter hits its heroes.
            List<HeroControl> opponents = new List<HeroControl>();
            if (parent.GetComponent<HeroControl>().isProta == true)
            {
                opponents = GameControl._current.enemies;
            }
            else
            {
                opponents = GameControl._current.heroes;
            }

            foreach (var opp in opponents)
            {
                var missCh = missChance;
                var evasionBuff = opp.GetComponent<HeroControl>().GetBuff("EVASION", Skill.CondType.NONE);
                if (evasionBuff != null)
                {
                    missCh += evasionBuff.point;
                }
                // Random.Range with ints returns 0 to 99, so missCh is a percent. For example,
                // missChance 10 plus evasion 15 gives a 25 in 100 miss chance per opponent.
                if (Random.Range(0, 100) < missCh)
                {
                    opp.GetComponent<HeroControl>().FlinchMiss();
                }
                else
                {
                    Debug.Log("is hit " + opp.name);
                    opp.incomingDamage = damage;
                    opp.attacker = parent.GetComponent<HeroControl>();
                    opp.enemySTR = (int)STR;
                    opp.Flinched(isLast);
                }
            }
        }
    }

    public void Reset()
    {
        // reset posisi partikel
        if (vfxExplode != null)
        {
            vfxExplode.Stop();
            vfxExplode.gameObject.SetActive(false);
        }

        this.transform.SetParent(master.transform);
        this.transform.localPosition = Vector3.zero;
    }
}
