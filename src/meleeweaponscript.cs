/*
 * Drives a held melee weapon each frame. It eases the item's hand targets toward the pose for the
 * current attack type and, while the handling component reports an attack, applies a hit to each
 * collider inside the Trigger box. A hit can damage a connected multiplayer player, push a
 * Rigidbody, spawn particles chosen by layer or tag, dig buried items, or break, explode or spoil
 * what was struck. One impact sound is queued per attack and played after a short delay, once the
 * previous clip has finished. lastT, T's position from the previous frame, gives the swing
 * movement used for the push.
 */
using UnityEngine;

public class meleeweaponscript : MonoBehaviour
{
    /// <summary>
    /// The numeric values index the RHs and LHs pose arrays.
    /// </summary>
    public enum attackType
    {
        idle = 0,
        front = 1,
        left = 2,
        right = 3,
        up = 4,
        stab = 5
    }

    public pickupable p;
    public Transform[] LHs, RHs;
    public RuntimeAnimatorController AnimationController;
    public attackType currentAttackType;

    public float attackVolume;
    public AudioClip[] attackClips;

    public weaponhandlingscript handling;
    public LayerMask mask;
    /// <summary>
    /// Static, so it scales player damage for every weapon at once.
    /// </summary>
    public static float playerDamageMultiplier = 0.25f;

    void Update()
    {
        // If there is no pose for the current type, that hand is left where it is; position eases
        // at a rate of 16 and rotation at 8, times the frame time.
        if ((int)currentAttackType < RHs.Length)
        {
            p.RightHandPos.position = Vector3.Lerp(p.RightHandPos.position, RHs[(int)currentAttackType].position, Time.deltaTime * 16f);
            p.RightHandPos.rotation = Quaternion.Lerp(p.RightHandPos.rotation, RHs[(int)currentAttackType].rotation, Time.deltaTime * 8f);
        }
        if ((int)currentAttackType < LHs.Length)
        {
            p.LeftHandPos.position = Vector3.Lerp(p.LeftHandPos.position, LHs[(int)currentAttackType].position, Time.deltaTime * 16f);
            p.LeftHandPos.rotation = Quaternion.Lerp(p.LeftHandPos.rotation, LHs[(int)currentAttackType].rotation, Time.deltaTime * 8f);
        }
        if (handling != null)
        {
            if (handling.isAttacking)
            {
                // OverlapBox takes half extents, so the box spans twice Trigger's local scale;
                // trigger colliders are included, and colliders under the weapon's own root are
                // skipped below.
                Collider[] cs = Physics.OverlapBox(Trigger.position, Trigger.localScale, Trigger.rotation, mask, QueryTriggerInteraction.Collide);
                foreach (Collider c in cs)
                {
                    if (c.transform.root != transform.root)
                    {
                        // Player damage is spread over contact time: damage 40 at 60 frames per
                        // second gives 40 * 1/60 * 0.25, about 0.17 per frame or 10 per second.
                        if (syncScript.IsConnected())
                        {
                            mpplayerscript plr = c.GetComponentInParent<mpplayerscript>();
                            if (plr != null)
                            {
                                if (c.gameObject.layer == 9)
                                {
                                    syncScript.s.SendDmgPlayer(plr, damage * Time.deltaTime * playerDamageMultiplier);
                                }
                            }
                        }
                        // Colliders on layer 9 get no push, particles, sound or item effects.
                        if (c.gameObject.layer != 9)
                        {
                            Vector3 hitPoint = c.ClosestPointOnBounds(T.position);
                            r = c.GetComponentInParent<Rigidbody>();
                            tosaveitemscript item = c.GetComponentInParent<tosaveitemscript>();
                            // The push adds the swing direction scaled by force to the raw
                            // movement of T, halves the sum and scales it by frame time. With
                            // force 100 and T moving 0.1 along x at 60 frames per second, that is
                            // (100 + 0.1) * 0.5 / 60, about 0.83. If T did not move, both terms
                            // are zero and there is no push.
                            currentForce = ((((T.position - lastT).normalized) * force + (T.position - lastT)) * 0.5f) * Time.deltaTime;
                            FcurrentForce = currentForce.magnitude;
                            if (r != null)
                            {
                                // Recently unburied items are not pushed. When the Rigidbody
                                // carries a different saved item than the one found on the
                                // collider, that item becomes the target and no force is applied
                                // this frame.
                                if ((item != null && !item.IsRecentlyUnburied()) || item == null)
                                {
                                    tosaveitemscript rbItem = r.GetComponent<tosaveitemscript>();
                                    if (rbItem != null && rbItem != item)
                                    {
                                        item = rbItem;
                                    }
                                    else
                                    {
                                        r.AddForce(currentForce);
                                    }
                                }
                            }
                            // The particle count scales with allparticle and the push size,
                            // randomised between 0.9 and 1.1 times that and truncated; each
                            // surface then applies its own factor. For example, allparticle 10 and
                            // a push of 0.83 give about 8 before that factor.
                            sparknum = (int)Random.Range((allparticle * FcurrentForce), (allparticle * FcurrentForce) * Random.Range(0.9f, 1.1f));
                            // Layer 17 gets sand effects and layer 23 only the glass sound; other
                            // colliders are sorted by tag, with sparks and the metal sound as the
                            // fallback.
                            if (c.gameObject.layer == 17)
                            {
                                mainscript.s.Particle(mainscript.particle.sand, hitPoint, T.position - hitPoint, (int)(sparknum * sand));
                                hitType = mainscript.soundHitType.sand;
                            }
                            else if (c.gameObject.layer == 23)
                            {
                                hitType = mainscript.soundHitType.glass;
                            }
                            else if (c.gameObject.CompareTag("Flesh"))
                            {
                                mainscript.s.Particle(mainscript.particle.blood, hitPoint, T.position - hitPoint, (int)(sparknum * blood));
                                hitType = mainscript.soundHitType.blood;
                            }
                            else if (c.gameObject.CompareTag("Plant"))
                            {
                                mainscript.s.Particle(mainscript.particle.plant, hitPoint, T.position - hitPoint, (int)(sparknum * plant));
                                hitType = mainscript.soundHitType.plant;
                            }
                            else if (c.gameObject.CompareTag("Wood"))
                            {
                                mainscript.s.Particle(mainscript.particle.wood, hitPoint, T.position - hitPoint, (int)(sparknum * wood));
                                hitType = mainscript.soundHitType.wood;
                            }
                            else
                            {
                                mainscript.s.Particle(mainscript.particle.spark, hitPoint, T.position - hitPoint, (int)(sparknum * spark));
                                hitType = mainscript.soundHitType.metal;
                            }
                            // A nonzero shovelSpeed works buried or recently unburied items
                            // through UpdBuried instead of damaging them.
                            if (shovelSpeed != 0f && item != null && (item.buried || item.IsRecentlyUnburied()))
                            {
                                item.UpdBuried(shovelSpeed);
                            }
                            else if (item != null)
                            {
                                breakablescript breakable = item.GetComponent<breakablescript>();
                                if (breakable != null)
                                {
                                    // decreaseAfterAttack chooses between damage scaled by frame
                                    // time and the full damage on every frame of contact.
                                    breakable.TryBreak(breakable.decreaseAfterAttack ? damage * Time.deltaTime : damage);
                                }
                                tankscript tank = item.GetComponent<tankscript>();
                                if (tank != null)
                                {
                                    tank.TryExplode(damageTank, false);
                                }
                                explosivescript exp = item.GetComponent<explosivescript>();
                                if (exp != null)
                                {
                                    exp.TryExplode(damageTank);
                                }
                                if (hurtFood)
                                {
                                    ediblescript edible = item.GetComponent<ediblescript>();
                                    if (edible != null)
                                    {
                                        edible.Shot(true);
                                    }
                                }
                            }
                            else
                            {
                                // Without a saved item, the same effects are looked up on the
                                // collider's parents.
                                breakablescript breakable = c.GetComponentInParent<breakablescript>();
                                if (breakable != null)
                                {
                                    breakable.TryBreak(breakable.decreaseAfterAttack ? damage * Time.deltaTime : damage);
                                }
                                tankscript tank = c.GetComponentInParent<tankscript>();
                                if (tank != null)
                                {
                                    tank.TryExplode(damageTank, false);
                                }
                                explosivescript exp = c.GetComponentInParent<explosivescript>();
                                if (exp != null)
                                {
                                    exp.TryExplode(damageTank);
                                }
                                if (hurtFood)
                                {
                                    ediblescript edible = c.GetComponentInParent<ediblescript>();
                                    if (edible != null)
                                    {
                                        edible.Shot(true);
                                    }
                                }
                            }

                            // Each hit before the sound plays overwrites soundPos and hitType, so
                            // the last one sets where the sound plays and which clip set it uses.
                            if (!sounded)
                            {
                                hasToSound = true;
                                soundPos = hitPoint;
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside an attack the sound gate reopens, and attackedTime keeps following the
                // clock, so it ends up near the moment the attack began.
                sounded = false;
                attackedTime = Time.time;
            }
        }
        else
        {
            currentAttackType = attackType.idle;
        }
        // Stored every frame, attacking or not, so the first attacking frame already has a
        // previous position.
        lastT = T.position;
        // The clip waits until 0.125 seconds after the attack started and until the previous
        // clip's length has passed; hitType picks both the clip set and the volume.
        if (hasToSound)
        {
            if (!sounded)
            {
                if (Time.time > nextSoundTime)
                {
                    if (Time.time - attackedTime > 0.125f)
                    {
                        sounded = true;
                        int n = Random.Range(0, mainscript.s.meleeHitSounds[(int)hitType].a.Length);
                        nextSoundTime = Time.time + mainscript.s.meleeHitSounds[(int)hitType].a[n].length;
                        mainscript.PlayClipAtPoint(mainscript.s.meleeHitSounds[(int)hitType].a[n], soundPos, mainscript.hitVolume[(int)hitType], mainscript.AudioPriorities[7]);
                        hasToSound = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// force, damage and damageTank set how hard hits are; allparticle and the per-surface factors
    /// spark, sand, blood, plant and wood scale particle counts.
    /// </summary>
    public float FcurrentForce, shovelSpeed, speed, force, damage, damageTank, allparticle, spark, sand, blood, plant, wood;
    public bool hurtFood;
    public Vector3 currentForce;
    /// <summary>
    /// Trigger's transform defines the hit box; T is the point whose motion sets the push and from
    /// which particles are aimed.
    /// </summary>
    public Transform Trigger, T;
    public Vector3 lastT;
    private Rigidbody r;
    public int sparknum;
    /// <summary>
    /// hasToSound marks a pending impact sound; sounded blocks further sounds until the attack
    /// ends.
    /// </summary>
    public bool hasToSound, sounded;
    private float nextSoundTime, attackedTime;
    private Vector3 soundPos;
    private mainscript.soundHitType hitType;
}
