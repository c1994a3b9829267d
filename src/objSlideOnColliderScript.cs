/*
 * Drives a hand tool that slides along surfaces: while the caller keeps calling Use, a ray from
 * ghead finds a collider and the model is eased onto it, and Update turns the movement relative to
 * that collider into sound volume and particle emission. Use and Equipped only set flags that
 * Update clears at its end, so they must be called every frame to stay in effect. When not in use
 * the model is reparented and eased back to the equip or default point.
 */
using UnityEngine;

public class objSlideOnColliderScript : MonoBehaviour
{
    public Transform modelEquipPos;
    public Transform modelDefPos;
    public Transform model;
    public Transform defParent;
    public bool dontSetModelEnable;
    public LayerMask LM;
    public float posLerp;
    public float rotLerp;
    /// <summary>
    /// Reach of the ray in Use.
    /// </summary>
    public float distance;
    public float modelDistfromCollider;
    /// <summary>
    /// When set, particle2 carries the effect and particle1 joins only with bothWork.
    /// </summary>
    public bool doingWork;
    public bool disabled;
    public bool scrubbing;
    /// <summary>
    /// Stays true for 0.1 seconds after the last Use, so it outlasts the per-frame scrubbing flag.
    /// </summary>
    public bool scrubbing2;
    public bool equipped;
    public bool touching;
    Vector3 pos;
    Quaternion rot;
    RaycastHit hit;
    public Transform touchingT;
    public Transform lastGhead;
    public Transform lastHead;
    Vector3 relPos;
    Vector3 lastPos;
    Transform lastTouchingT;
    float scrubbingTime;

    public bool hasSound;
    public AudioSource SSource;
    public float maxVolume;
    public float volumeLerp;
    public float speed;
    public float minSpeed;
    public float maxSpeed;
    /// <summary>
    /// Movement speed mapped to 0..1 between minSpeed and maxSpeed; scales volume and emission.
    /// </summary>
    public float force;
    public bool bothWork;
    public bool soundWhenDisabled;

    public bool hasParticle1;
    public ParticleSystem particle;
    public bool hasParticle2;
    public ParticleSystem particle2;
    ParticleSystem.EmissionModule em;
    ParticleSystem.EmissionModule em2;
    ParticleSystem.MainModule main;
    ParticleSystem.MainModule main2;
    public float maxRate;
    public float maxRate2;

    public drotkefescript drotkefe;

    public void Equipped()
    {
        if (!enabled)
            return;

        equipped = true;
    }
    /// <summary>
    /// While in use the model is parented to gyro. Its target is the hit point pushed out along the
    /// normal, facing into the surface, with an up hint made of the head's flat forward plus
    /// ghead's forward projected onto the plane of the head's forward. With no hit it hovers 0.75
    /// ahead of and 0.25 below ghead.
    /// </summary>
    public void Use(Transform ghead, Transform head, Transform gyro)
    {
        if (!enabled)
            return;

        scrubbing = true;
        scrubbing2 = true;
        scrubbingTime = Time.time;
        lastGhead = ghead;
        lastHead = head;

        if(Physics.Raycast(ghead.position, ghead.forward, out hit, distance, LM))
        {
            if (model != null)
            {
                model.parent = gyro;
                pos = hit.point + hit.normal * modelDistfromCollider;
                rot = Quaternion.LookRotation(-hit.normal, Vector3.ProjectOnPlane(head.forward, Vector3.up) + Vector3.ProjectOnPlane(ghead.forward, head.forward));
            }

            touchingT = hit.collider.transform;
            touching = true;
        }
        else
        {
            if (model != null)
            {
                pos = ghead.position + ghead.forward * 0.75f + -ghead.up*0.25f;
                rot = modelEquipPos.rotation;
            }
        }

        if (model != null)
        {
            // Easing by rate times deltaTime: e.g. posLerp 10 at 60 fps closes about 17% of the
            // gap each frame; a factor of 1 or more snaps.
            model.position = Vector3.Lerp(model.position, pos, posLerp * Time.deltaTime);
            model.rotation = Quaternion.Slerp(model.rotation, rot, rotLerp * Time.deltaTime);
        }
    }
    private void Update()
    {
        if (scrubbing)
        {
            if (touching && touchingT != null)
            {
                // Speed is per-frame movement relative to the touched object, so it follows moving
                // surfaces and depends on frame rate; the first frame on a surface gives 0.
                relPos = model == null ? transform.position - touchingT.position : model.position - touchingT.position;
                if (touchingT != lastTouchingT)
                {
                    lastPos = relPos;
                }
                speed = (relPos - lastPos).magnitude;
                lastPos = relPos;

                // E.g. minSpeed 0.01, maxSpeed 0.05 and speed 0.03 give force 0.5; speeds outside
                // the range clamp to 0 or 1.
                force = Mathf.InverseLerp(minSpeed, maxSpeed, speed);

                if (hasSound)
                {
                    if (soundWhenDisabled || !disabled)
                    {
                        if (!SSource.isPlaying)
                        {
                            SSource.Play();
                        }

                        SSource.volume = Mathf.Lerp(SSource.volume, force * maxVolume, Time.deltaTime * volumeLerp);
                    }
                    else
                    {
                        SSource.Stop();
                    }
                }

                // Disabled turns particles off, while sound continues only with soundWhenDisabled.
                if (disabled)
                {
                    if (hasParticle1)
                    {
                        em.enabled = false;
                    }
                    if (hasParticle2)
                    {
                        em2.enabled = false;
                    }
                }
                else
                {
                    if (doingWork)
                    {
                        if (hasParticle2)
                        {
                            em2.enabled = true;
                            em2.rateOverTime = maxRate2 * force;
                        }
                        if (bothWork)
                        {
                            if (hasParticle1)
                            {
                                em.enabled = true;
                                em.rateOverTime = maxRate * force;
                            }
                        }
                        else
                        {
                            if (hasParticle1)
                            {
                                em.enabled = false;
                            }
                        }
                    }
                    else
                    {
                        // Not doing work: particle1 follows force, and particle2 is silenced by
                        // rate but left enabled.
                        if (hasParticle1)
                        {
                            em.enabled = true;
                            em.rateOverTime = maxRate * force;
                        }
                        if (hasParticle2)
                        {
                            em2.rateOverTime = 0;
                        }
                    }
                }
            }
            else
            {
                // In use but touching nothing: rates drop to 0 and the volume fades, while the
                // sound source keeps playing.
                speed = 0;
                force = 0;
                if (hasParticle1)
                {
                    em.rateOverTime = 0;
                }
                if (hasParticle2)
                {
                    em2.rateOverTime = 0;
                }

                if (hasSound)
                {
                    SSource.volume = Mathf.Lerp(SSource.volume, 0, Time.deltaTime * volumeLerp);
                }
            }
        }
        else
        {
            // Not in use at all: emission is switched off and the sound stopped.
            if (hasParticle1)
            {
                em.enabled = false;
            }
            if (hasParticle2)
            {
                em2.enabled = false;
            }

            if (hasSound)
            {
                SSource.Stop();
            }

            if(model != null)
            {
                // Falls back to this transform when no default parent is set.
                if (defParent == null)
                {
                    defParent = transform;
                }
                model.parent = defParent;
                if (equipped)
                {
                    rot = modelEquipPos.rotation;
                }
                else
                {
                    rot = modelDefPos.rotation;
                }
                // Held: back to the equip point; otherwise to the default (rest) point.
                model.position = Vector3.Lerp(model.position, (equipped ? modelEquipPos : modelDefPos).position, posLerp * Time.deltaTime);
                model.rotation = Quaternion.Slerp(model.rotation, rot, rotLerp * Time.deltaTime);
            }
        }

        scrubbing2 = Time.time - scrubbingTime < 0.1f;

        // Per-frame flags reset here; lastTouchingT keeps this frame's surface so the next frame
        // can tell a new surface from the same one.
        scrubbing = false;
        equipped = false;
        touching = false;
        lastTouchingT = touchingT;
        touchingT = null;
    }

    /// <summary>
    /// The cached emission and main modules act on their particle systems, so later changes to em
    /// and em2 take effect directly.
    /// </summary>
    private void Start()
    {
        if (hasParticle1)
        {
            em = particle.emission;
            main = particle.main;
            main.customSimulationSpace = mainscript.s.TCustomSpaceMain;
        }
        if (hasParticle2)
        {
            em2 = particle2.emission;
            main2 = particle2.main;
            main2.customSimulationSpace = mainscript.s.TCustomSpaceMain;
        }
    }

    /// <summary>
    /// Also forwards the disable to drotkefe when it is set.
    /// </summary>
    public void Disable()
    {
        if (drotkefe != null)
        {
            drotkefe.Disable();
        }
        disabled = true;
    }

    private void OnDisable()
    {
        // The model can be parented to gyro outside this hierarchy, so it is hidden and shown
        // explicitly along with this component.
        if (!dontSetModelEnable && model != null) model.gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        if (!dontSetModelEnable && model != null) model.gameObject.SetActive(true);
    }
}
