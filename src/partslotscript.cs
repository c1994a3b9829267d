/*
 * A slot that mounts a part under its own transform and takes it off again. Craft reparents the
 * part, stores and removes its Rigidbody, marks it crafted, refreshes the owning save item's mass
 * and wheel-lock size, can disable colliders, and then eases the part into place through
 * SmoothCraft, or snaps it if the slot is inactive. UnCraft undoes each of those steps and can
 * ease the freed part towards a drop pose given by GetUnCraftPos. On Start, SpawnPart runs one
 * frame later and may create a part; FStart2 then adopts a child part and crafts it. CanCraft
 * decides whether a given part may be mounted here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class partslotscript : MonoBehaviour
{
    /// <summary>
    /// Each frame the part moves a fraction deltaTime*speed of the remaining way, so it only
    /// approaches the target. The exact Equals checks seldom succeed, and the loop usually ends at
    /// craftSmoothMaxTime or when the part leaves this slot.
    /// </summary>
    public IEnumerator SmoothCraft()
    {
        float startTime = Time.time;
        while (part != null && part.slot == this && (!part.T.localPosition.Equals(Vector3.zero) || !part.T.localEulerAngles.Equals(part.localRotationAfterMount)) && Time.time - startTime < mainscript.s.craftSmoothMaxTime)
        {
            part.T.localPosition = Vector3.Lerp(part.T.localPosition, Vector3.zero, Time.deltaTime * mainscript.s.craftSmoothPosSpeed);
            part.T.localRotation = Quaternion.Lerp(part.T.localRotation, Quaternion.Euler(part.localRotationAfterMount), Time.deltaTime * mainscript.s.craftSmoothRotSpeed);
            yield return null;
        }
        // Runs however the loop ended, so a part still held here always finishes at the exact
        // mount pose.
        SnapPart();
    }

    /// <summary>
    /// Puts the part at the slot origin with its mount rotation. Does nothing when the slot is
    /// empty.
    /// </summary>
    public void SnapPart()
    {
        if (part != null)
        {
            part.T.localPosition = Vector3.zero;
            part.T.localEulerAngles = part.localRotationAfterMount;
        }
    }

    /// <summary>
    /// Adopts a start part and mounts it. If T is unset it becomes this transform. A part already
    /// set wins over any child part.
    /// </summary>
    public void FStart2()
    {
        if (T == null)
        {
            T = transform;
        }

        if (part == null)
        {
            // GetComponentInChildren also searches this object itself. The result is kept in
            // tempStartPart.
            tempStartPart = T.GetComponentInChildren<partscript>();
            if (tempStartPart != null)
            {
                part = tempStartPart;
            }
        }

        if (part != null)
        {
            // Sync is requested only when the part is not already registered to this slot.
            Craft(part, part.slot != this);
            part.FStart();
        }
        else
        {
            if (InstalledG != null)
            {
                // With inverse false the indicator is hidden while the slot is empty and shown by
                // Craft; inverse swaps this.
                InstalledG.SetActive(inverse);
            }
        }
    }

    private void Start()
    {
        FStart();
    }

    public void FStart()
    {
        StartCoroutine(DoSpawnStart());
    }

    /// <summary>
    /// Waits one frame before spawning, so objects created in the same frame have run their own
    /// Start first.
    /// </summary>
    private IEnumerator DoSpawnStart()
    {
        yield return null;
        SpawnPart();
    }

    /// <summary>
    /// Records a generator id and point key. Both setidpoi and setid are set; the overload below
    /// sets only setid.
    /// </summary>
    public void SetID(int _poigenid, Vector3d _poiid, int _index)
    {
        poigenid = _poigenid;
        poiid = _poiid;
        id = _index;
        setidpoi = true;
        setid = true;
    }

    public void SetID(uint _tosaveid, int _index)
    {
        tosaveid = _tosaveid;
        id = _index;
        setid = true;
    }

    /// <summary>
    /// Order matters: the Rigidbody is stored before parenting, and the part is registered with the
    /// slot before the Crafted callbacks and the mass update read that state.
    /// </summary>
    public void Craft(partscript p, bool _sync)
    {
        if (InstalledG != null)
        {
            InstalledG.SetActive(!inverse);
        }
        if (p.p.RB == null)
        {
            p.p.RB = p.p.GetComponent<Rigidbody>();
        }
        if (p.p.RB != null)
        {
            // The Rigidbody settings are kept in RBStore so that UnCraft can rebuild an equal body
            // with AddRB after removing it here.
            p.p.RBs = new mainscript.RBStore(p.p.RB);
            mainscript.RemoveRB(p.p.RB);
        }
        // When the part has a separate root T, that root hangs under the slot and the part's own
        // transform under the root. Otherwise the part's transform becomes T and hangs directly
        // under the slot.
        if (p.T != null)
        {
            p.T.parent = T;
            p.transform.parent = p.T;
        }
        else
        {
            p.T = p.transform;
            p.transform.parent = T;
        }
        p.p.crafted = true;
        p.slot = this;
        part = p;
        p.Crafted(true);
        p.p.Crafted(_sync);
        // The save item and its mass component are looked up once and cached for later calls.
        if (tosaveitem == null)
        {
            tosaveitem = GetComponentInParent<tosaveitemscript>();
        }
        if (mass == null)
        {
            if (tosaveitem != null)
            {
                mass = tosaveitem.GetComponent<massScript>();
            }
        }
        if (mass != null)
        {
            mass.Upd();
        }
        if (tosaveitem != null)
        {
            if (tosaveitem.car != null)
            {
                tosaveitem.car.UpdWheelLockSize();
            }
        }
        // Colliders are turned off if this slot asks for it, or if the slot holding the part of
        // this slot's pickupable asks for it. Only parts one level down, in the part's sub-slots,
        // are covered.
        bool parentSlotDisablesColliders = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    parentSlotDisablesColliders = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        if (disableCollidersOnCraft || parentSlotDisablesColliders)
        {
            foreach (layerScript col in p.p.cols)
            {
                col.GetComponent<Collider>().enabled = false;
            }
            foreach (partslotscript subSlot in p.p.slots)
            {
                if (subSlot != null)
                {
                    if (subSlot.part != null)
                    {
                        foreach (layerScript subCol in subSlot.part.p.cols)
                        {
                            subCol.GetComponent<Collider>().enabled = false;
                        }
                    }
                }
            }
        }
        if (usables != null)
        {
            for (int i = 0; i < usables.Count; i++)
            {
                if (usables[i].turnable)
                {
                    usables[i].UpdTurnState(false);
                }
            }
        }
        // Coroutines cannot start on an inactive object, so in that case the part is snapped at
        // once. Any earlier craft coroutine is stopped so two are never easing the same slot.
        if (gameObject.activeInHierarchy)
        {
            if (lastCraft != null)
            {
                StopCoroutine(lastCraft);
            }
            lastCraft = SmoothCraft();
            StartCoroutine(lastCraft);
            return;
        }
        SnapPart();
    }

    /// <summary>
    /// An ordinary removal, with _fallOff false.
    /// </summary>
    public bool UnCraft(bool _sync)
    {
        return UnCraft(false, _sync);
    }

    /// <summary>
    /// Returns false only when a normal removal is blocked because the part's cover holds a part. A
    /// fall-off skips that check and marks the part not to remount until it is picked up.
    /// </summary>
    public bool UnCraft(bool _fallOff, bool _sync)
    {
        if (!_fallOff)
        {
            if (part.cover_CantCraftIfCovered != null)
            {
                if (part.cover_CantCraftIfCovered.part != null)
                {
                    return false;
                }
            }
        }
        else
        {
            if (part != null)
            {
                part.p.SetDontMountTillPickup();
            }
        }
        if (part != null)
        {
            part.Crafted(false);
        }
        if (InstalledG != null)
        {
            InstalledG.SetActive(inverse);
        }
        bool parentSlotDisablesColliders = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    parentSlotDisablesColliders = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        // Mirrors the collider rule in Craft so that whatever was turned off there is turned back
        // on.
        if (disableCollidersOnCraft || parentSlotDisablesColliders)
        {
            foreach (layerScript col in part.p.cols)
            {
                col.GetComponent<Collider>().enabled = true;
            }
            foreach (partslotscript subSlot in part.p.slots)
            {
                if (subSlot != null)
                {
                    if (subSlot.part != null)
                    {
                        foreach (layerScript subCol in subSlot.part.p.cols)
                        {
                            subCol.GetComponent<Collider>().enabled = true;
                        }
                    }
                }
            }
        }
        // Detaches the part to the scene root and rebuilds its Rigidbody from the store saved by
        // Craft.
        part.transform.parent = null;
        part.p.RB = part.p.RBs.AddRB(part.p.gameObject);
        part.p.crafted = false;
        part.p.resetLayer();
        part.slot = null;
        // The part is moved only when syncing and the slot defines a drop pose (DT, fixDt or
        // fixDtR). The move is animated only when the slot is active and the part is not falling
        // off.
        if (_sync)
        {
            if (DT != null || fixDt || fixDtR)
            {
                if (gameObject.activeInHierarchy && !_fallOff)
                {
                    if (lastUncraft != null)
                    {
                        StopCoroutine(lastUncraft);
                    }
                    lastUncraft = SmoothUnCraft(part);
                    StartCoroutine(lastUncraft);
                }
                else
                {
                    SnapPartOff(part);
                }
            }
        }
        // Runs before the field is cleared, while part still refers to the removed part.
        part.p.Crafted(_sync);
        part = null;
        if (tosaveitem == null)
        {
            tosaveitem = GetComponentInParent<tosaveitemscript>();
        }
        if (tosaveitem != null)
        {
            if (mass == null)
            {
                mass = tosaveitem.GetComponent<massScript>();
            }
        }
        if (mass != null)
        {
            mass.Upd();
        }
        if (tosaveitem != null)
        {
            if (tosaveitem.car != null)
            {
                tosaveitem.car.UpdWheelLockSize();
            }
        }
        return true;
    }

    /// <summary>
    /// Measures how the part's rotation changes across one frame end and keeps that change on top
    /// of each target rotation. Stops on timeout, on remounting, when the slot moves more than 0.05
    /// units, or when the player holding the part turns more than 5 degrees.
    /// </summary>
    public IEnumerator SmoothUnCraft(partscript _part)
    {
        float startTime = Time.time;
        Vector3 slotpos = T.position;
        Vector3 playerForward = Vector3.zero;
        if (mainscript.s.player != null)
        {
            playerForward = mainscript.s.player.Th.forward;
        }
        Quaternion rotOffset = _part.T.rotation;
        yield return new WaitForEndOfFrame();
        rotOffset = Quaternion.Inverse(rotOffset) * _part.T.rotation;
        while (_part != null && _part.slot == null && Time.time - startTime < mainscript.s.unCraftSmoothMaxTime)
        {
            Vector3 pos;
            Quaternion rot;
            GetUnCraftPos(_part, out pos, out rot);
            rot *= rotOffset;
            _part.T.position = Vector3.Lerp(_part.T.position, pos, Time.deltaTime * mainscript.s.craftSmoothPosSpeed);
            _part.T.rotation = Quaternion.Lerp(_part.T.rotation, rot, Time.deltaTime * mainscript.s.craftSmoothRotSpeed);
            if (mainscript.s.player != null && mainscript.s.player.pickedUp == _part.p)
            {
                // Keeps the player's held-item pose in step with the eased part.
                mainscript.s.player.UpdPPos(pos, _part.T.rotation);
            }
            if ((T.position - slotpos).magnitude > 0.05 || (mainscript.s.player != null && mainscript.s.player.pickedUp == _part.p && Vector3.Angle(mainscript.s.player.Th.forward, playerForward) > 5f))
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Rules apply in order and later ones override: the DT pose plus mount rotation, then a
    /// position offset from the slot, then absolute euler angles. A separate root T is finally
    /// reparented under the part transform, reversing the nesting made by Craft.
    /// </summary>
    public void SnapPartOff(partscript _part)
    {
        if (_part != null)
        {
            if (DT != null)
            {
                _part.T.position = DT.position;
                _part.T.rotation = DT.rotation;
                _part.T.Rotate(_part.localRotationAfterMount);
            }
            if (fixDt)
            {
                _part.T.position = T.position + VfixDt;
            }
            if (fixDtR)
            {
                _part.T.eulerAngles = VfixDtR;
            }
            if (_part.T != _part.transform)
            {
                _part.T.parent = _part.transform;
            }
        }
    }

    /// <summary>
    /// Same precedence as SnapPartOff, returned as values. Without DT the part's current pose is
    /// kept. Example: DT null, fixDt set, VfixDt (0,1,0), slot at (2,0,0) gives pos (2,1,0) and the
    /// current rotation.
    /// </summary>
    public void GetUnCraftPos(partscript _part, out Vector3 _pos, out Quaternion _rot)
    {
        if (DT != null)
        {
            _pos = DT.position;
            _rot = DT.rotation * Quaternion.Euler(_part.localRotationAfterMount);
        }
        else
        {
            _pos = _part.T.position;
            _rot = _part.T.rotation;
        }
        if (fixDt)
        {
            _pos = T.position + VfixDt;
        }
        if (fixDtR)
        {
            _rot = Quaternion.Euler(VfixDtR);
        }
    }

    /// <summary>
    /// An occupied slot never fits. An empty maintipus on either side matches everything; otherwise
    /// one shared entry is enough. At least one shared tipus is then required, and the part's
    /// cover, if any, must hold no part.
    /// </summary>
    public bool CanCraft(partscript _part)
    {
        if (part != null)
        {
            return false;
        }
        bool mainTypeFits = false;
        if (maintipus.Length < 1 || _part.maintipus.Length < 1)
        {
            mainTypeFits = true;
        }
        else
        {
            foreach (string slotMainType in maintipus)
            {
                foreach (string partMainType in _part.maintipus)
                {
                    if (slotMainType == partMainType)
                    {
                        mainTypeFits = true;
                    }
                }
            }
        }
        if (mainTypeFits)
        {
            foreach (string slotType in tipus)
            {
                foreach (string partType in _part.tipus)
                {
                    if (slotType == partType)
                    {
                        // Example: slot tipus {"a","b"}, part tipus {"b"}, no cover, so the result
                        // is true.
                        if (_part.cover_CantCraftIfCovered == null)
                        {
                            return true;
                        }
                        if (_part.cover_CantCraftIfCovered.part == null)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// A random selector runs first and may fill the slot. If the slot is still empty and spawning
    /// is enabled, a fresh copy of properPart is made. FStart2 then mounts whatever part exists.
    /// </summary>
    public void SpawnPart()
    {
        if (randomTypeToStart != null)
        {
            randomTypeToStart.FStart();
            if (part != null)
            {
                part.tosaveitem.FStart();
            }
        }

        if (enableSpawnProperPart)
        {
            if (part == null)
            {
                if (properPart != null)
                {
                    // The prefab is fetched from the item database by the save id read from
                    // properPart, rather than by cloning properPart itself.
                    var spawned = UnityEngine.Object.Instantiate<GameObject>(itemdatabase.s.Item(properPart.GetComponent<tosaveitemscript>().id));
                    part = spawned.GetComponent<partscript>();
                    tosaveitemscript spawnedTosave = part.GetComponent<tosaveitemscript>();
                    if (spawnedTosave != null)
                    {
                        spawnedTosave.FStart();
                    }
                }
            }
        }
        FStart2();
    }

    public List<usablescript> usables;

    /// <summary>
    /// When set, the drop position is the slot position plus VfixDt, taken in world space.
    /// </summary>
    public bool fixDt;

    public Vector3 VfixDt;

    /// <summary>
    /// When set, the drop rotation is VfixDtR as absolute world euler angles.
    /// </summary>
    public bool fixDtR;

    public Vector3 VfixDtR;

    public int id;

    public tosaveitemscript tosaveitem;

    public pickupable pick;

    public bool cantCraft;

    public bool cantUnCraft;

    public GameObject InstalledG;

    public bool inverse;

    public partscript part;

    /// <summary>
    /// Parent for mounted parts. FStart2 defaults it to this transform.
    /// </summary>
    public Transform T;

    /// <summary>
    /// Optional transform whose pose, combined with the part's mount rotation, gives the drop pose.
    /// </summary>
    public Transform DT;

    public List<mainscript.partstuff> S;

    public bool disableCollidersOnCraft;

    public string[] maintipus;

    public string[] tipus;

    public bool debug;

    public partscript tempStartPart;

    public int poigenid;

    public Vector3d poiid;

    public bool setid;

    public bool setidpoi;

    public uint tosaveid;

    private massScript mass;

    /// <summary>
    /// Handles to the running coroutines, so that a new one can stop the previous one.
    /// </summary>
    private IEnumerator lastUncraft;

    private IEnumerator lastCraft;
    public randomTypeSelector randomTypeToStart;
    public bool enableSpawnProperPart;
    public GameObject properPart;
    public List<randomPart> randomParts;

    [Serializable]
    public class randomPart
    {
        public GameObject prefab;
        public float chance;
    }
}
