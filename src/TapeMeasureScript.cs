/*
 * Simulates a retractable tape measure whose blade extends or reels in from the lmb and reload
 * flags, hooks onto the first collider hit ahead of its tip, and lays out segment and unit-label
 * objects from back to end. Upd runs each frame, moving the free blade, tracking a hooked one,
 * dealing snap-shut damage and setting the blade sound. FUpd runs in the physics step and pulls
 * the holder's or the hooked rigidbody so the hook stays within length. Target is a transform
 * parented to the hooked collider, and target keeps its global position so CheckTarget can rebuild
 * it. Callers set lmb and reload before Update, because Upd clears them at its end after copying
 * them for FUpd.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class tapeMeasureScript : MonoBehaviour
{
    public Transform objTransform;
    /// <summary>
    /// Sound lists picked at random: close when the blade shuts slowly, hurt when it shuts fast
    /// enough to injure, grab on hooking, release on unhooking.
    /// </summary>
    public List<soundMainScript.audioClipClass> close, hurt, grab, release;

    public pickupable p;
    /// <summary>
    /// Handed to p.dontDisableWhenStored only while the tape is hooked; otherwise that field is set
    /// to null.
    /// </summary>
    public Transform keepActice;

    /// <summary>
    /// start is where the blade leaves the case, back is where segment layout begins, end is the
    /// blade tip, and move is turned to face Target while hooked.
    /// </summary>
    public Transform move, start, back, end;
    public LayerMask lm;
    /// <summary>
    /// length is the longest blade extension in world units; minMass/maxMass map a hooked body's
    /// mass onto the minForce/maxForce range; a blade snapped free stays locked until it is shorter
    /// than lekokadResetDist.
    /// </summary>
    public float length,
                 maxMass,
                 maxForce,
                 minMass,
                 minForce,
                 upForceModifier,
                 releaseDist,
                 lekokadspeed,
                 lekokadResetDist,
                 releaseSpeed,
                 damageSpeed,
                 damageModifier;
    /// <summary>
    /// Both start at -1 in FStart so that the first Upd differs from any chooser value and builds
    /// the matching units and labels.
    /// </summary>
    public int selectedLength, selectedSegment;
    public List<float> randomLengths;
    public List<TextMeshPro> textMaxLength;
    public randomTypeSelector randomStripe, randomLength;
    /// <summary>
    /// lekokadva is set by a snapping release and stops the blade from extending; canscrub and
    /// reload are input-driven flags.
    /// </summary>
    public bool lekokadva, canscrub, reload;

    public List<Transform> segments;
    /// <summary>
    /// currentSpeed is signed in units per second: positive extends the blade, negative reels it
    /// in.
    /// </summary>
    public float startSpeed, acceleration, reelInAcceleration, deceleration, currentSpeed, currentLength, currentLerp;
    public int segmentCount;
    public objSlideOnColliderScript slideOnCollider;
    public List<GameObject> segmentPrefab;

    public GameObject unitTextPrefab;
    public List<TextMeshPro> units;
    public randomTypeSelector randomUnit, randomSound;
    int unitCount;
    float unitLength;

    public bool lmb, stick;
    /// <summary>
    /// Global-space hook point while stuck, or the aim point 10000 units ahead of start while free.
    /// </summary>
    public Vector3d target;

    RaycastHit[] hits;
    public Transform Target;

    public bool started;

    void Start()
    {
        FStart();
    }

    public void FStart()
    {
        // Start and outside callers may both call FStart; this guard makes the setup run once.
        if (started)
        {
            return;
        }

        started=true;
        selectedLength=-1;
        selectedSegment=-1;
        // -1 also makes the first Upd assign tapeMoveSource a clip, whether or not randomSound
        // exists.
        selectedSound=-1;
        selectedRandomUnit=0;
        InitSegments();
        UpdMaxLengthText();

    }
    /// <summary>
    /// The segment prefab index comes from randomStripe, or 0 without one; an empty list is filled
    /// with segmentCount clones, while a list filled beforehand is kept and only sets segmentCount.
    /// </summary>
    public void InitSegments()
    {
        if (randomStripe!=null)
        {
            selectedSegment=randomStripe.rtipus;
        }
        else
        {
            selectedSegment=0;
        }

        if (segments==null)
        {
            segments=new List<Transform>();

        }
        if (segments.Count==0)
        {
            for (int i = 0; i<segmentPrefab.Count; i++)
            {
                // Every prefab is briefly activated so the clones come out active, then all are
                // hidden again below.
                segmentPrefab[i].SetActive(true);
            }
            for (int i = 0; i<segmentCount; i++)
            {
                // Clones share the prefab's position, rotation and parent; Upd places them each
                // frame.
                segments.Add(Instantiate(segmentPrefab[selectedSegment], segmentPrefab[selectedSegment].transform.position, segmentPrefab[selectedSegment].transform.rotation, segmentPrefab[selectedSegment].transform.parent).transform);
            }

            for (int i = 0; i<segmentPrefab.Count; i++)
            {
                segmentPrefab[i].SetActive(false);
            }
        }
        else
        {
            segmentCount=segments.Count;
        }
    }
    /// <summary>
    /// Leaves an empty list so that the next InitSegments builds a fresh set.
    /// </summary>
    public void DeleteSegments()
    {
        if (segments!=null)
        {
            for (int i = 0; i<segments.Count; i++)
            {
                if (segments[i]!=null)
                {
                    Destroy(segments[i].gameObject);

                }
            }
            segments.Clear();
        }
    }
    public void TapR()
    {
        // Each tap adds 0.8, capped at 1, so 0.5 becomes 1; Upd drains rvalue by 1 per second.
        rvalue=Mathf.Clamp((rvalue+0.8f), 0, 1);

    }
    private void FixedUpdate()
    {
        FUpd();
    }
    private void Update()
    {
        Upd();
    }
    public Vector3 AddUpModifier(Vector3 _dir, float _upModifier)
    {
        // Blends the direction toward move.up: 0 keeps _dir unchanged, 1 points straight up.
        return Vector3.Slerp(_dir, move.up, _upModifier);
    }

    /// <summary>
    /// Pulls the hooked body toward start and, in some cases, the holder toward Target, both as
    /// accelerations. With minMass 1, maxMass 101 and a hooked mass of 51, massLerp is 0.5 and both
    /// get the midpoint force; heavier targets get more force and the holder less.
    /// </summary>
    public void Reel(float _upModifier)
    {
        // A scrubbing tape unhooks without the snap lock.
        if (slideOnCollider.scrubbing2)
        {
            Release(false);
            return;
        }

        if (trb!=null)
        {
            massLerp=Mathf.InverseLerp(minMass, maxMass, trb.mass);
            trb.AddForceAtPosition(AddUpModifier((start.position-Target.position).normalized, _upModifier)*Mathf.Lerp(minForce, maxForce, massLerp), Target.position, ForceMode.Acceleration);
        }
        else
        {
            // Without a hooked rigidbody, massLerp 1 gives the holder minForce.
            massLerp=1;
        }

        player=GetComponentInParent<fpscontroller>();
        if (rb!=null && !slideOnCollider.scrubbing2)
        {
            // While a grounded player holds the tape on a rigidbody target, only the target is
            // pulled.
            if (trb==null || player==null || !player.grounded.sensed)
            {
                rb.AddForceAtPosition(AddUpModifier((Target.position-start.position).normalized, _upModifier)*Mathf.Lerp(maxForce, minForce, massLerp), objTransform.position, ForceMode.Acceleration);
            }
        }
    }

    public bool targetPickedup, lastTargetPickedup;
    fpscontroller player;
    bool flmb, freload;
    public float lastLength, currentCalculatedSpeed, rbspeed;

    float cdist, cdistLerp;
    tosaveitemscript targetTosave;
    public bool canshoot;
    public float currentVolume, currentPicth, targetVolume, targetPicth, smoothedCalculatedSpeed;
    public survivalscript surv;
    /// <summary>
    /// Each physics step looks up the hooked rigidbody and the holder's rigidbody again, so
    /// reparenting takes effect at once. Past length, a holder tied to a static point is held on
    /// the sphere of radius length around Target, while a rigidbody hook gets 2.5% slack before it
    /// snaps.
    /// </summary>
    public void FUpd()
    {
        CheckTarget();
        if (stick)
        {
            trb=Target.GetComponentInParent<Rigidbody>();
            if (objTransform.parent!=null)
            {
                rb=objTransform.parent.GetComponentInParent<Rigidbody>();
            }
            else
            {
                rb=GetComponentInParent<Rigidbody>();
            }

            if ((Target.position-start.position).magnitude>length)
            {
                if (trb==null && rb!=null)
                {
                    if (!slideOnCollider.scrubbing2)
                    {
                        Reel(0);
                        // Moves the holder so objTransform sits exactly length from Target on the
                        // line toward start; with length 5 and a gap of 6, that is a shift of 1
                        // toward Target.
                        rb.MovePosition(rb.position+((Target.position+(start.position-Target.position).normalized*length)-objTransform.position));
                        // A negative dot product means the holder moves away from Target;
                        // projecting removes only that outward part and keeps sideways motion.
                        if (Vector3.Dot(rb.velocity, (Target.position-start.position).normalized)<0)
                        {
                            rb.velocity=Vector3.ProjectOnPlane(rb.velocity, Target.position-start.position);
                        }
                    }
                    else
                    {
                        Release(true);

                    }

                }
                if (trb!=null && rb!=null)
                {
                    // With length 10, the hook snaps once the gap passes 10.25.
                    if ((Target.position-start.position).magnitude>length*1.025f)
                    {
                        Release(true);
                    }
                    else if (slideOnCollider.scrubbing2)
                    {
                        Release(true);

                    }
                    else
                    {
                        Reel(0);
                    }

                }
            }
            // freload is the reload input copied in Upd; reeling in also biases the pull upward.
            if (freload)
            {
                Reel(upForceModifier);
            }

        }
        // Clearing the copies means only the first physics step after each Update acts on that
        // frame's input.
        freload=false;
        flmb=false;

    }
    /// <summary>
    /// Does nothing unless hooked. It keeps Target's world position while unparenting it and turns
    /// the last length change into a running speed, so the blade keeps moving after the release.
    /// The length is then cut by 0.1, never below 0.
    /// </summary>
    public void Release(bool lekokad)
    {
        if (!stick)
        {
            return;
        }

        stick=false;
        canshoot=false;
        // A snapped tape cannot fire again until it is reeled in under lekokadResetDist.
        if (lekokad)
        {
            lekokadva=true;
        }
        Target.SetParent(null, true);
        UpdCurrentLength();
        UpdCalculatedSpeed();
        // The per-frame length change as a per-second speed.
        currentSpeed=currentCalculatedSpeed/Time.deltaTime;
        currentLength-=0.1f;

        if (currentLength<0)
        {
            currentLength=0;
        }

        if (release!=null && release.Count>0)
        {
            // The sound plays halfway between the case and the blade tip.
            release[Random.Range(0, release.Count)].Play((objTransform.position+end.position)*0.5f);
        }

    }

    /// <summary>
    /// Target becomes null when its object is destroyed, for example along with the hooked object.
    /// A new world object is then placed at the saved global point, and a hooked tape is released
    /// as a snap.
    /// </summary>
    public void CheckTarget()
    {
        if (Target==null)
        {
            Target=new GameObject().transform;
            Target.name="TapeTarget";
            Target.position=mainscript.UnityPosFromGlobal(target);
            Release(true);

        }

    }

    /// <summary>
    /// The change since the end of the previous Upd, in length units per frame; every call in a
    /// frame compares against the same lastLength.
    /// </summary>
    public void UpdCalculatedSpeed()
    {
        currentCalculatedSpeed=currentLength-lastLength;

    }
    public void UpdCurrentLength()
    {
        currentLength=(Target.position-start.position).magnitude;

    }
    int selectedRandomUnit;
    public int selectedSound;

    /// <summary>
    /// Does nothing while hooked. The cast runs from end along the blade, flipped for negative
    /// speed, over the distance travelled this frame (|speed| × deltaTime); with speed 5 and
    /// deltaTime 0.02, that is 0.1.
    /// </summary>
    public void Scan(float _currentSpeed)
    {
        if (stick)
        {
            return;
        }

        //Scan, detect what prop should be stick to
        hits=Physics.RaycastAll(end.position, (Target.position-end.position).normalized*Mathf.Sign(_currentSpeed), Mathf.Abs(_currentSpeed)*Time.deltaTime, lm.value, QueryTriggerInteraction.Ignore);
        // RaycastAll returns hits in no set order, so they are sorted to hook the nearest one.
        hits=hits.OrderBy(x => x.distance).ToArray();
        for (int l = 0; l<hits.Length; l++)
        {
            // Colliders sharing the tape's root, such as the holder, are skipped, as are hits
            // farther than length from start.
            if (hits[l].collider.transform.root!=objTransform.root)
            {
                if ((hits[l].point-start.position).magnitude<=length)
                {
                    canscrub=false;
                    stick=true;

                    if (grab!=null && grab.Count>0)
                    {
                        grab[Random.Range(0, grab.Count)].Play((objTransform.position+end.position)*0.5f);
                    }

                    Target.SetParent(hits[l].collider.transform);
                    // Target sits 0.0025 out along the surface normal from the hit point.
                    Target.position=hits[l].point+hits[l].normal*0.0025f;
                    UpdCurrentLength();
                    break;

                }
            }
        }

    }

    public float rvalue;
    public Rigidbody rb;
    public Rigidbody trb;
    public float massLerp;

    /// <summary>
    /// Unit 0 shows the length rounded in meters; any other unit converts it to feet, so length 5
    /// shows 16 (5 × 3.28084 = 16.4).
    /// </summary>
    public void UpdMaxLengthText()
    {
        if (textMaxLength!=null)
        {
            for (int i = 0; i<textMaxLength.Count; i++)
            {
                if (selectedRandomUnit==0)
                {
                    textMaxLength[i].text=Mathf.Round(length).ToString()+" "+ls.l.g(ls.w.mmeter);
                }
                else
                {
                    textMaxLength[i].text=Mathf.Round(length*3.28084f).ToString()+" "+ls.l.g(ls.w.unitfeet);

                }
            }
        }

    }
    public void DeleteUnits()
    {
        if (units!=null)
        {
            for (int i = 0; i<units.Count; i++)
            {
                if (units[i]!=null)
                {
                    // The parent is destroyed because InitUnits clones the whole prefab and keeps
                    // only its child text.
                    Destroy(units[i].transform.parent.gameObject);

                }
            }
            units.Clear();
        }
    }
    /// <summary>
    /// Ticks are 0.05 apart for unit 0 and 0.0635 (2.5 inches) otherwise, so a length of 3 gives 60
    /// or 47 labels. Labels are appended, so callers run DeleteUnits first.
    /// </summary>
    public void InitUnits()
    {
        unitTextPrefab.SetActive(true);

        if (selectedRandomUnit==0)
        {

            unitLength=0.05f;
        }
        else
        {
            unitLength=0.0635f;

        }
        unitCount=Mathf.FloorToInt(length/unitLength);
        for (int i = 0; i<unitCount; i++)
        {
            units.Add(Instantiate(unitTextPrefab, unitTextPrefab.transform.position, unitTextPrefab.transform.rotation, unitTextPrefab.transform.parent).GetComponentInChildren<TextMeshPro>());
            units[i].text=GetDistString((i+1)*unitLength, true);
        }
        unitTextPrefab.SetActive(false);
    }
    /// <summary>
    /// Label i sits (i+1)·unitLength from end toward start; with currentLength 0.5 and spacing
    /// 0.05, label 9 lands exactly on start. All labels hide at zero length, which also avoids
    /// dividing by zero.
    /// </summary>
    public void UpdUnits()
    {
        if (units!=null)
        {
            if (currentLength>0)
            {
                if (segments!=null && segments.Count>0)
                {
                    for (int i = 0; i<units.Count; i++)
                    {
                        cdist=(i+1)*unitLength;
                        cdistLerp=cdist/currentLength;
                        // A label is kept visible until its distance passes currentLength by more
                        // than its fontSize value.
                        if (cdist>currentLength+units[i].fontSize)
                        {
                            units[i].transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            units[i].transform.parent.gameObject.SetActive(true);
                            units[i].transform.parent.position=Vector3.LerpUnclamped(end.position, start.position, cdistLerp);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i<units.Count; i++)
                    {
                        cdist=(i+1)*unitLength;
                        cdistLerp=cdist/currentLength;
                        if (cdist>currentLength+units[i].fontSize)
                        {
                            units[i].transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            units[i].transform.parent.gameObject.SetActive(true);
                            units[i].transform.parent.position=Vector3.LerpUnclamped(end.position, start.position, cdistLerp);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i<units.Count; i++)
                {
                    units[i].transform.parent.gameObject.SetActive(false);

                }
            }

        }
    }
    /// <summary>
    /// The steps run in order: rebuild on chooser changes, copy input, track a hooked blade or move
    /// a free one, handle the blade shutting, lay out the segments, clear input, then set the sound
    /// and labels.
    /// </summary>
    public void Upd()
    {
        p.dontDisableWhenStored=stick?keepActice:null;
        if (randomStripe!=null)
        {
            if (randomStripe.rtipus!=selectedSegment)
            {
                DeleteSegments();
                InitSegments();
            }
        }
        if (randomLength!=null)
        {
            if (randomLength.rtipus!=selectedLength)
            {
                selectedLength=randomLength.rtipus;
                length=randomLengths[selectedLength];
                DeleteUnits();
                InitUnits();
                UpdMaxLengthText();
            }
        }
        else
        {
            selectedLength=0;
        }

        if (randomSound!=null)
        {
            if (randomSound.rtipus!=selectedSound)
            {
                selectedSound=randomSound.rtipus;
                if (tapeMoveSource!=null)
                {
                    // tapeMoveClips needs an entry for every chooser value.
                    tapeMoveSource.clip=tapeMoveClips[selectedSound];
                }
            }
        }
        else
        {
            if (selectedSound!=0)
            {
                selectedSound=0;
                if (tapeMoveSource!=null)
                {
                    tapeMoveSource.clip=tapeMoveClips[selectedSound];
                }
            }
        }

        if (randomUnit!=null)
        {
            if (selectedRandomUnit!=randomUnit.rtipus)
            {
                selectedRandomUnit=randomUnit.rtipus;
                DeleteUnits();
                InitUnits();
                UpdMaxLengthText();
            }
        }
        UpdCalculatedSpeed();

        flmb=lmb;
        freload=reload;
        // Shooting is re-armed only after the button is released, so holding the button through a
        // release does not fire again.
        if (!lmb)
        {
            canscrub=true;
            canshoot=true;
        }


        CheckTarget();
        if (stick)
        {
            // Saved so that CheckTarget can rebuild the hook point if Target is lost.
            target=mainscript.GlobalFromUnityPos(Target.position);
            if (!lmb && !reload)
            {
                currentSpeed=Mathf.MoveTowards(currentSpeed, 0, deceleration*Time.deltaTime);
            }
            if (rb!=null)
            {
                if (slideOnCollider.scrubbing2 && slideOnCollider.lastHead!=null)
                {
                    // While scrubbing, the direction to lastHead is used as the up vector for the
                    // look rotation.
                    move.LookAt(Target, slideOnCollider.lastHead.position-move.position);
                }
                else
                {
                    move.LookAt(Target);
                }
            }
            UpdCurrentLength();
            UpdCalculatedSpeed();

            targetTosave=Target.GetComponentInParent<tosaveitemscript>();
            // The target counts as picked up when its pickup is held, in the right hand, in
            // inventory or worn, or when any of the mp flags is set.
            targetPickedup=targetTosave!=null?((targetTosave.P!=null && (targetTosave.P.pickedUp || targetTosave.P.inRightHand || targetTosave.P.inIninventory>0 || targetTosave.P.isweared())) || targetTosave.mppickedup || targetTosave.mpstored || targetTosave.mpweared || targetTosave.mpequipped):false;
            // Releases on the frame the target first becomes picked up, or when a rigidbody target
            // nearer than releaseDist comes in faster than releaseSpeed while the blade shortens.
            if (targetPickedup && !lastTargetPickedup || (trb!=null && currentCalculatedSpeed<0 && currentLength<releaseDist && trb.velocity.magnitude>releaseSpeed))
            {
                Release(false);

            }

        }

        if (!stick)
        {
            if (reload)
            {
                // From standstill the speed jumps to -startSpeed, then grows by reelInAcceleration
                // per second; with startSpeed 2, acceleration 4 and deltaTime 0.02, it goes -2,
                // then -2.08.
                if (currentSpeed==0)
                {
                    currentSpeed-=startSpeed;
                }
                else
                {
                    currentSpeed-=reelInAcceleration*Time.deltaTime;
                }

            }
            else
            {
                // Extending needs the shoot flag, the button and no snap lock; without input, the
                // speed decays toward zero.
                if (canshoot && lmb && !lekokadva)
                {
                    if (currentSpeed==0)
                    {
                        currentSpeed+=startSpeed;
                    }
                    else
                    {
                        currentSpeed+=acceleration*Time.deltaTime;
                    }

                }
                else
                {
                    currentSpeed=Mathf.MoveTowards(currentSpeed, 0, deceleration*Time.deltaTime);

                }

            }
            // With length 5, length 4.98, speed 3 and deltaTime 0.02, the new length of 5.04 is
            // clamped to 5; the check further down then zeroes the speed.
            currentLength=Mathf.Clamp(currentLength+currentSpeed*Time.deltaTime, 0, length);
            if (currentLength<lekokadResetDist)
            {
                lekokadva=false;
            }
            UpdCalculatedSpeed();
            move.localRotation=Quaternion.Euler(0, 0, 0);
            // A free Target returns to the aim point stored at the end of the previous Upd.
            Target.position=mainscript.UnityPosFromGlobal(target);

            if (rb!=null)
            {
                // The holder's velocity projected onto the blade direction.
                rbspeed=Vector3.Dot(rb.velocity.normalized, (end.position-start.position).normalized)*rb.velocity.magnitude;

            }
            else
            {
                rbspeed=0;

            }
            if (currentSpeed!=0)
            {
                Scan(currentSpeed);
            }
            else
            {
                // A still blade on a moving holder is scanned with the combined and body-only
                // speeds; the second Scan does nothing if the first one hooked.
                if (rbspeed!=0)
                {
                    Scan((currentSpeed+rbspeed));
                    Scan((rbspeed));
                }
            }

        }
        rvalue=Mathf.Clamp(rvalue-Time.deltaTime, 0, 1);
        // Runs on the frame the blade reaches zero; currentSpeed is still the closing speed here,
        // because zeroing comes after. Above damageSpeed the holder takes |speed| ×
        // damageModifier.
        if (currentLength==0 && lastLength!=0)
        {
            surv=GetComponentInParent<survivalscript>();
            if (surv!=null)
            {
                if (Mathf.Abs(currentSpeed)>damageSpeed)
                {
                    surv.Damage(Mathf.Abs(currentSpeed)*damageModifier, true);

                    if (hurt!=null && hurt.Count>0)
                    {
                        hurt[Random.Range(0, hurt.Count)].Play(objTransform.position);
                    }
                }
                else
                {
                    if (close!=null && close.Count>0)
                    {
                        close[Random.Range(0, close.Count)].Play(objTransform.position);
                    }
                }

            }
            else if (close!=null && close.Count>0)
            {
                close[Random.Range(0, close.Count)].Play(objTransform.position);
            }
        }
        // Stops the speed at either end of travel.
        if ((currentLength>=length && currentSpeed>0) || (currentLength<=0 && currentSpeed<0))
        {
            currentSpeed=0;
        }

        // The tip sits currentLength from start toward Target.
        end.position=start.position+(Target.position-start.position).normalized*currentLength;
        for (int i = 0; i<segments.Count; i++)
        {
            // Segment i sits at fraction i/n from back to end, each faces the next, and each is
            // stretched in z to 1/n of the back-to-end distance; with 10 segments over 2 units, z
            // is 0.2.
            segments[i].position=Vector3.Lerp(back.position, end.position, Mathf.InverseLerp(0, segments.Count, i));
        }
        for (int i = 0; i<segments.Count-1; i++)
        {
            segments[i].LookAt(segments[i+1], move.up);
        }
        // Needs at least one segment.
        segments[segments.Count-1].LookAt(end.position, move.up);

        for (int i = 0; i<segments.Count; i++)
        {
            segments[i].localScale=new Vector3(1, 1, (end.position-back.position).magnitude/segments.Count);
        }

        lmb=false;
        reload=false;
        // Default aim 10000 units ahead, used as the free target next frame; while stuck target
        // keeps the hook point, where CheckTarget rebuilds Target.
        if (!stick) target=mainscript.GlobalFromUnityPos(start.position+start.forward*10000f);

        if (tapeMoveSource!=null)
        {
            // Works on the per-frame length change, moving halfway toward the new value each
            // frame; volume and pitch map its size onto their ranges.
            smoothedCalculatedSpeed=Mathf.Lerp(smoothedCalculatedSpeed, currentCalculatedSpeed, 0.5f);
            targetVolume=Mathf.Lerp(tapeMoveMinVolume, tapeMoveMaxVolume, Mathf.InverseLerp(tapeMoveMinSpeedVolume, tapeMoveMaxSpeedVolume, Mathf.Abs(smoothedCalculatedSpeed)));
            targetPicth=Mathf.Lerp(tapeMoveMinPitch, tapeMoveMaxPitch, Mathf.InverseLerp(tapeMoveMinSpeedPitch, tapeMoveMaxSpeedPitch, Mathf.Abs(smoothedCalculatedSpeed)));
            if (targetPicth>currentPicth)
            {
                // Pitch and volume rise at 15 per second and fall at 1 per second.
                currentPicth=Mathf.Lerp(currentPicth, targetPicth, 15*Time.deltaTime);
            }
            else
            {
                currentPicth=Mathf.Lerp(currentPicth, targetPicth, 1*Time.deltaTime);

            }
            if (targetVolume>currentVolume)
            {
                currentVolume=Mathf.Lerp(currentVolume, targetVolume, 15*Time.deltaTime);
            }
            else
            {
                currentVolume=Mathf.Lerp(currentVolume, targetVolume, 1*Time.deltaTime);

            }
            if (Mathf.Abs(currentCalculatedSpeed)<tapeMoveMinSpeedVolume)
            {
                // Sound is cut outright when the blade moves slower than tapeMoveMinSpeedVolume.
                currentVolume=0;
            }
            tapeMoveSource.volume=currentVolume;
            tapeMoveSource.pitch=currentPicth;
            if (currentVolume>0)
            {
                if (!tapeMoveSource.isPlaying)
                {
                    tapeMoveSource.Play();
                    // Playback starts at a random point in the clip.
                    tapeMoveSource.time=Random.Range(0, tapeMoveSource.clip.length);
                }
            }
            else
            {
                if (tapeMoveSource.isPlaying)
                {
                    tapeMoveSource.Stop();
                }
            }

        }
        UpdUnits();
        lastLength=currentLength;
        lastTargetPickedup=targetPickedup;
    }
    public List<AudioClip> tapeMoveClips;
    public AudioSource tapeMoveSource;
    public float tapeMoveMinPitch, tapeMoveMaxPitch, tapeMoveMinVolume, tapeMoveMaxVolume, tapeMoveMinSpeedVolume, tapeMoveMaxSpeedVolume, tapeMoveMinSpeedPitch, tapeMoveMaxSpeedPitch;
    public string GetDistString()
    {
        // The current length as display text with the unit word.
        return GetDistString(currentLength, false);
    }
    public string GetDistString(float _length, bool _toTape)
    {

        if (selectedRandomUnit==0)
        {
            if (_toTape)
            {
                // Metric text shows centimeters in three digits: 0.5 gives "050", or "- 050 -" on
                // the tape.
                return string.Format("- {0:000} -", _length*100);
            }
            else
            {
                return string.Format("{0:000} "+ls.l.g(ls.w.unitcmcentimeter)+"", _length*100);

            }
        }
        else
        {
            // A length of 1 is 39.37 inches, which gives 3 feet and 3.37 inches, shown as 3'3.4".
            double totalInches = _length * 39.3701;
            int feet = (int)(totalInches / 12);
            double inches = totalInches % 12;
            if (_toTape)
            {
                return string.Format($"- {feet}'{inches:0.#}\" -");
            }
            else
            {
                return string.Format($"{feet}'{inches:0.#}\"");

            }
        }

    }
}
