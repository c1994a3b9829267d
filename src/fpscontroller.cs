/*
 * The local player controller. Awake runs FStart, which fills each missing reference by finding or
 * adding components. Update turns and walks the body from the mouse and axes, eases ear ringing
 * into hearing, and hands input to the held item through Hands and Use. An item can be held before
 * the head (pickedUp), in the right hand (inHandP), stored in an inventory slot or worn. Pickup,
 * Drop, InvSwitchTo, RightHandGrip and Wear each move an item between these places and keep its
 * own flags (pickedUp, inIninventory, inRightHand, weared) in step. LateUpdate keeps held items at
 * their hand or head pose, and FixedUpdate senses the ground.
 */
using System;
using UnityEngine;

/// <summary>The local player: look, walk, inventory, held and worn items, seats, bladder and vitals.</summary>
public class fpscontroller : MonoBehaviour
{
    /// <summary>Ground sensor: sensed while something that is not the player is just below the feet.</summary>
    [Serializable]
    public class groundsensor
    {
        public bool sensed;
        /// <summary>
        /// Reach below the feet beyond the ray's 0.1 start offset: FixedUpdate casts 0.1 + 0.3 =
        /// 0.4 down from 0.1 above the position.
        /// </summary>
        public float distance = 0.3f;
    }

    public inputscript input;
    public Transform BodyRot, Th, RightHand;
    public Camera Cam;
    /// <summary>
    /// FxRot is the head pitch, clamped to ±89 in Update. duckValue slows walking: at 1 the speed
    /// is halved. earRinging moves toward earRingingTarget at |earRingDir| per second, and hearing
    /// is 1 minus it, clamped to 0..1.
    /// </summary>
    public float FxRot, FyRot, duckValue, hearing = 1f, earRinging, earRingingTarget, earRingDir;
    public float lookSpeed = 2f, walkSpeed = 4f;
    public int selectedInv;
    public pickupable[] inventory;
    /// <summary>
    /// Sets the inventory length only when FStart finds no inventory or an empty one.
    /// </summary>
    public int invSize = 10;
    public Component inHandP;
    public pickupable pickedUp;
    /// <summary>Where the held item sits, local to the head.</summary>
    public Vector3 holdOffset = new Vector3(0f, -0.2f, 0.6f);
    /// <summary>How far from the head the use action reaches.</summary>
    public float reach = 2f;
    /// <summary>The swing state a held melee weapon reads.</summary>
    public weaponhandlingscript handling;
    public tankscript bladder;
    public survivalscript survival;
    public bool Bsitting;
    public seatscript seat;
    public groundsensor grounded = new groundsensor();
    /// <summary>
    /// Frame on which UpdPPos last placed the held item. LateUpdate skips its default placement on
    /// that frame so the explicit pose is not overwritten.
    /// </summary>
    int placedFrame = -1;

    /// <summary>Set up after spawn: finds or adds the body parts, camera, bladder and vitals.</summary>
    public void FStart()
    {
        // Fallbacks chain, so the order matters: BodyRot becomes this transform, Th becomes the
        // camera or else the body, and RightHand becomes Th.
        if (BodyRot == null)
        {
            BodyRot = transform;
        }

        if (Cam == null)
        {
            Cam = GetComponentInChildren<Camera>(true);
        }

        if (Th == null)
        {
            Th = Cam != null ? Cam.transform : BodyRot;
        }

        if (RightHand == null)
        {
            RightHand = Th;
        }

        if (inventory == null || inventory.Length == 0)
        {
            inventory = new pickupable[invSize];
        }

        if (grounded == null)
        {
            grounded = new groundsensor();
        }

        if (bladder == null)
        {
            bladder = GetComponentInChildren<tankscript>();
        }

        // The bladder is found in the children or else added; its FStart runs in either case.
        if (bladder == null)
        {
            bladder = gameObject.AddComponent<tankscript>();
        }

        bladder.FStart();
        if (survival == null)
        {
            survival = GetComponent<survivalscript>();
        }

        if (survival == null)
        {
            survival = gameObject.AddComponent<survivalscript>();
        }

        if (handling == null)
        {
            handling = gameObject.AddComponent<weaponhandlingscript>();
        }
    }

    void Awake()
    {
        // FStart can run again later, as InvSwitchTo does with an empty inventory. Each reference
        // step fills only a missing one, but bladder.FStart runs again every time.
        FStart();
    }

    void Update()
    {
        // While sitting, the body neither turns nor walks, but the pitch below still follows the
        // mouse.
        if (!Bsitting)
        {
            BodyRot.Rotate(0f, Input.GetAxis("Mouse X") * lookSpeed, 0f);
            Vector3 move = BodyRot.forward * Input.GetAxis("Vertical") + BodyRot.right * Input.GetAxis("Horizontal");
            // Moves the transform directly. Example: walkSpeed 4 with duckValue 1 gives 4 × 0.5 =
            // 2 units per second.
            transform.position += move * walkSpeed * (1f - duckValue * 0.5f) * Time.deltaTime;
        }
        FxRot = Mathf.Clamp(FxRot - Input.GetAxis("Mouse Y") * lookSpeed, -89f, 89f);
        // The angles are applied only when Th is a separate head transform. When it fell back to
        // the body, FxRot is still tracked but not shown.
        if (Th != BodyRot && Th != transform)
        {
            Th.localEulerAngles = new Vector3(FxRot, FyRot, 0f);
        }

        // Example: ringing 0.5, target 0 and earRingDir 0.25 fall to 0 in 2 seconds, while hearing
        // rises from 0.5 to 1.
        earRinging = Mathf.MoveTowards(earRinging, earRingingTarget, Mathf.Abs(earRingDir) * Time.deltaTime);
        hearing = Mathf.Clamp01(1f - earRinging);
        Hands();
    }

    /// <summary>The held item takes the player's input; use takes, mounts or opens what the head aims at; drop lets go.</summary>
    void Hands()
    {
        // Fire is read once and given to every tool kind found on the held item, since one item
        // may carry several.
        bool fire = input.GetKey(inputscript.IN.fire);
        if (pickedUp != null)
        {
            tapeMeasureScript tape = pickedUp.GetComponentInChildren<tapeMeasureScript>();
            if (tape != null)
            {
                tape.lmb = fire;
                tape.reload = input.GetKey(inputscript.IN.reload);
            }
            meleeweaponscript weapon = pickedUp.GetComponentInChildren<meleeweaponscript>();
            if (weapon != null)
            {
                weapon.handling = handling;
                // Releasing fire puts the weapon back to idle on the same frame.
                handling.isAttacking = fire;
                weapon.currentAttackType = fire ? meleeweaponscript.attackType.front : meleeweaponscript.attackType.idle;
            }
            drotkefescript tool = pickedUp.GetComponentInChildren<drotkefescript>();
            if (tool != null)
            {
                // Equipped is called every frame the tool is held; Use is called only while fire
                // is down.
                tool.Equipped(Th, Th, RightHand);
                if (fire)
                {
                    tool.Use(Th, Th, RightHand);
                }
            }
            tavcsoscript scope = pickedUp.GetComponentInChildren<tavcsoscript>();
            if (scope != null && Input.GetAxis("Mouse ScrollWheel") != 0f)
            {
                scope.Focusing(Input.GetAxis("Mouse ScrollWheel"));
                scope.V = 1;
            }
            if (input.GetKeyDown(inputscript.IN.drop))
            {
                Drop();
            }
        }
        // Use runs whether or not an item is held.
        if (input.GetKeyDown(inputscript.IN.use))
        {
            Use();
        }
    }

    /// <summary>On the nearest collider the head aims at within reach (not the player's own): mounts the held part in a slot that takes it (a refused part stays in the hand), takes the part mounted in a slot, else flips a door, else takes a pickupable.</summary>
    void Use()
    {
        Collider c = null;
        float dist = reach;
        // RaycastAll returns hits in no set order, so the loop keeps the nearest one. It ignores
        // triggers and any collider under this player.
        foreach (RaycastHit h in Physics.RaycastAll(Th.position, Th.forward, reach, ~0, QueryTriggerInteraction.Ignore))
        {
            if (h.distance <= dist && h.collider.GetComponentInParent<fpscontroller>() != this)
            {
                c = h.collider;
                dist = h.distance;
            }
        }
        if (c == null)
        {
            return;
        }
        partslotscript slot = c.GetComponentInParent<partslotscript>();
        door_rot rot = c.GetComponentInParent<door_rot>();
        door_move move = c.GetComponentInParent<door_move>();
        // Precedence is: mount the held part, then take a mounted part, then flip a door_rot, then
        // a door_move, then pick up. A held part aimed at a slot that refuses it does nothing
        // else.
        if (pickedUp != null && pickedUp.part != null && slot != null)
        {
            if (slot.CanCraft(pickedUp.part))
            {
                partscript part = pickedUp.part;
                // Drop comes first so the part leaves the head and pickedUp is cleared before the
                // slot takes it.
                Drop();
                slot.Craft(part, true);
            }
        }
        else if (slot != null && slot.part != null)
        {
            Pickup(slot.part.p);
        }
        else if (rot != null)
        {
            // Zero or negative input becomes 1 and positive becomes -1, so each use reverses the
            // door.
            rot.input = rot.input > 0f ? -1f : 1f;
        }
        else if (move != null)
        {
            move.input = move.input > 0f ? -1f : 1f;
        }
        else
        {
            // Pickup returns on null, so aiming at a collider with no pickupable does nothing.
            Pickup(c.GetComponentInParent<pickupable>());
        }
    }

    /// <summary>Lets go of the held item; a melee weapon no longer reads the player's swing.</summary>
    void Drop()
    {
        // Needs a held item; every caller checks pickedUp first.
        meleeweaponscript weapon = pickedUp.GetComponentInChildren<meleeweaponscript>();
        if (weapon != null)
        {
            weapon.handling = null;
        }
        pickedUp.pickedUp = false;
        pickedUp.transform.SetParent(null, true);
        pickedUp = null;
    }

    void FixedUpdate()
    {
        grounded.sensed = false;
        // Starting the ray 0.1 above the feet catches ground already touching them. The first hit
        // outside this player's root ends the search.
        foreach (RaycastHit h in Physics.RaycastAll(transform.position + Vector3.up * 0.1f, Vector3.down, 0.1f + grounded.distance))
        {
            if (h.collider.transform.root != transform.root)
            {
                grounded.sensed = true;
                break;
            }
        }
    }

    void LateUpdate()
    {
        if (pickedUp != null && placedFrame != Time.frameCount)
        {
            pickedUp.transform.SetPositionAndRotation(Th.TransformPoint(holdOffset), Th.rotation);
        }
        if (inHandP != null)
        {
            inHandP.transform.SetPositionAndRotation(RightHand.position, RightHand.rotation);
        }
    }

    /// <summary>Moves the held item (this frame) to pos, rot.</summary>
    public void UpdPPos(Vector3 _pos, Quaternion _rot)
    {
        if (pickedUp == null)
        {
            return;
        }

        pickedUp.transform.SetPositionAndRotation(_pos, _rot);
        placedFrame = Time.frameCount;
    }

    /// <summary>
    /// Reactivates the item, since stored items may be inactive, and reparents it keeping its world
    /// pose. It clears the stored flag and every slot that still lists the item, so a taken item
    /// never stays in the inventory.
    /// </summary>
    void Hold(pickupable _p, Transform _parent)
    {
        _p.gameObject.SetActive(true);
        _p.transform.SetParent(_parent, true);
        _p.inIninventory = 0;
        for (int i = 0; i < inventory.Length; i++)
        {
            if (inventory[i] == _p)
            {
                inventory[i] = null;
            }
        }
    }

    /// <summary>Selects an inventory slot: the held item goes into the old slot, the new slot's item comes into the hand.</summary>
    public void InvSwitchTo(int _slot, bool _instant = false)
    {
        if (inventory == null || inventory.Length == 0)
        {
            FStart();
        }

        // Example: slot 12 with 10 slots becomes 9. _instant forces the same slot to be picked up
        // again.
        _slot = Mathf.Clamp(_slot, 0, inventory.Length - 1);
        if (_slot == selectedInv && !_instant)
        {
            return;
        }

        if (pickedUp != null)
        {
            pickupable p = pickedUp;
            pickedUp = null;
            p.pickedUp = false;
            // The held item is stored only if the old slot is empty; otherwise it is released into
            // the world where it is. A stored item sits at the body's origin and is disabled
            // unless dontDisableWhenStored is set.
            if (inventory[selectedInv] == null)
            {
                inventory[selectedInv] = p;
                p.inIninventory = selectedInv + 1;
                p.transform.SetParent(BodyRot, true);
                p.transform.localPosition = Vector3.zero;
                if (p.dontDisableWhenStored == null)
                {
                    p.gameObject.SetActive(false);
                }
            }
            else
            {
                p.transform.SetParent(null, true);
            }
        }
        selectedInv = _slot;
        if (inventory[_slot] != null)
        {
            Pickup(inventory[_slot]);
        }
    }

    /// <summary>Takes p into the hand (off its mount), dropping what was held.</summary>
    public void Pickup(pickupable _p)
    {
        if (_p == null)
        {
            return;
        }

        // A mounted part must be released by its slot; if UnCraft refuses, nothing changes.
        if (_p.crafted && _p.part != null && _p.part.slot != null && !_p.part.slot.UnCraft(false))
        {
            return;
        }

        if (pickedUp != null && pickedUp != _p)
        {
            Drop();
        }
        if (inHandP == _p)
        {
            inHandP = null;
            _p.inRightHand = false;
        }
        _p.weared = false;
        Hold(_p, Th);
        _p.pickedUp = true;
        pickedUp = _p;
        // Places the item at once and marks the frame, so LateUpdate does not place it again this
        // frame.
        UpdPPos(Th.TransformPoint(holdOffset), Th.rotation);
    }

    /// <summary>Moves the held item into the right hand.</summary>
    public void RightHandGrip()
    {
        if (pickedUp == null)
        {
            return;
        }

        pickupable p = pickedUp;
        pickedUp = null;
        p.pickedUp = false;
        p.inRightHand = true;
        p.transform.SetParent(RightHand, true);
        inHandP = p;
    }

    /// <summary>Puts p on the body.</summary>
    public void Wear(pickupable _p)
    {
        if (_p == null)
        {
            return;
        }

        if (pickedUp == _p)
        {
            pickedUp = null;
            _p.pickedUp = false;
        }
        if (inHandP == _p)
        {
            inHandP = null;
            _p.inRightHand = false;
        }
        Hold(_p, BodyRot);
        _p.transform.localPosition = Vector3.zero;
        _p.weared = true;
        // The wear.player value is set to 1 only when it is not already positive.
        if (_p.tosave != null && _p.tosave.wear != null && _p.tosave.wear.player <= 0)
        {
            _p.tosave.wear.player = 1;
        }
    }

    /// <summary>Sits down on s and rides along with it.</summary>
    public void GetIn(seatscript _s)
    {
        if (_s == null)
        {
            return;
        }

        seat = _s;
        Bsitting = true;
        // Parenting without keeping the world pose, then zeroing the local pose, puts the player
        // exactly at the seat's origin.
        transform.SetParent(_s.transform, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    void GetOut()
    {
        if (!Bsitting)
        {
            return;
        }

        transform.SetParent(null, true);
        Bsitting = false;
        seat = null;
    }

    public void Teleport(Vector3 _pos)
    {
        GetOut();
        transform.position = _pos;
    }

    /// <summary>Teleports and turns the body to the yaw of euler.</summary>
    public void Teleport(Vector3 _pos, Vector3 _euler)
    {
        Teleport(_pos);
        // Only the yaw is taken; the head pitch in FxRot is left as it was.
        BodyRot.eulerAngles = new Vector3(0f, _euler.y, 0f);
    }
}
