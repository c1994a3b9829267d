/*
 * Serializable snapshot of the player. Save copies state from the fpscontroller and mainscript.s,
 * and Load writes it back onto a player. The seat is restored separately by LoadSit, which looks
 * it up either in a POI generator chunk of the current map or among the saved items by id. LoadSit
 * checks each link and leaves the player standing if any link is missing. The parameterless
 * constructor leaves every field at its default.
 */
using System;
using UnityEngine;

[Serializable]
public class save_player
{
    public vector3 pos;
    public float FxRot;
    public float FyRot;
    public float rotY;
    public float duck;
    /// <summary>
    /// Stored relative to sleepEndTime so the value survives a reset game clock. Saved at Time.time
    /// 500 with sleepEndTime 380, it holds 120; loaded at Time.time 10, sleepEndTime becomes −110.
    /// </summary>
    public float sleep;
    public float hearing;
    public float earRinging;
    public float earRingingTarget;
    public float earRingDir;
    public int selectedInventory;
    public bool heldItem;
    public bool heldItemRightHand;
    /// <summary>
    /// idInSave of the held object. heldItemRightHand is true for inHandP and false for pickedUp.
    /// </summary>
    public UInt32 heldItemID;
    /// <summary>
    /// Parallel to bladderFluidTypes: entry i is the amount of the fluid whose type is at index i.
    /// </summary>
    public float[] bladderFluidAmounts;
    public int[] bladderFluidTypes;
    public float hp;
    public float food;
    public float water;
    public float shit;
    public float toDrink;
    public float toEat;
    public float toHp;
    public float toShit;
    public bool sit = false;
    public UInt32 sitMainObj;
    public bool sitPoi = false;
    public int sitPoiGenID;
    public Vector3d sitPoiID;
    public int sitSeatIndex;

    public save_player()
    {

    }

    public save_player(fpscontroller _player)
    {
        Save(_player);
    }

    public void Save(fpscontroller _player)
    {
        pos = new vector3(_player.transform.position);
        FxRot = _player.FxRot;
        FyRot = _player.FyRot;
        // Only the body's yaw is kept here; FxRot and FyRot are copied separately.
        rotY = _player.BodyRot.localEulerAngles.y;
        duck = _player.duckValue;
        sleep = Time.time - mainscript.s.sleepEndTime;

        selectedInventory = _player.selectedInv;
        // inHandP is checked first, so pickedUp is saved only when the hand is empty.
        if (_player.inHandP != null)
        {
            if (_player.inHandP.GetComponent<tosaveitemscript>() != null)
            {
                heldItem = true;
                heldItemID = _player.inHandP.GetComponent<tosaveitemscript>().idInSave;
                heldItemRightHand = true;
            }
        }
        else if (_player.pickedUp != null)
        {
            if (_player.pickedUp.GetComponent<tosaveitemscript>() != null)
            {
                heldItem = true;
                heldItemID = _player.pickedUp.GetComponent<tosaveitemscript>().idInSave;
                heldItemRightHand = false;
            }
        }
        else
        {
            heldItem = false;
        }

        // Both arrays are sized to the current fluid count and filled by the loop below.
        bladderFluidAmounts = new float[_player.bladder.F.fluids.Count];
        bladderFluidTypes = new int[bladderFluidAmounts.Length];


        hp = _player.survival.hp;
        food = _player.survival.food;
        water = _player.survival.water;
        shit = _player.survival.shit;
        toDrink = _player.survival.toDrink;
        toEat = _player.survival.toEat;
        toHp = _player.survival.toHp;
        toShit = _player.survival.toShit;

        hearing = _player.hearing;
        earRinging = _player.earRinging;
        earRingingTarget = _player.earRingingTarget;
        earRingDir = _player.earRingDir;

        for (int i = 0; i < bladderFluidAmounts.Length; i++)
        {
            bladderFluidAmounts[i] = _player.bladder.F.fluids[i].amount;
            // The enum is stored as an int, so fluid enum values must stay stable between saving
            // and loading.
            bladderFluidTypes[i] = (int)_player.bladder.F.fluids[i].type;
        }


        // The seat identifiers below are recorded only when the seat has setid.
        sit = _player.Bsitting && _player.seat != null;
        if(sit && _player.seat.setid)
        {
            // A POI seat is identified by generator index plus POI id; otherwise it is identified
            // by the tosaveid of the owning object.
            if(_player.seat.setidpoi)
            {
                sitPoiGenID = _player.seat.poigenid;
                sitPoiID = _player.seat.poiid;
                sitPoi = true;
            }
            else
            {
                sitMainObj = _player.seat.tosaveid;
                sitPoi = false;
            }
            sitSeatIndex = _player.seat.seatID;
        }
    }


    public void Load(fpscontroller _player)
    {
        // Held item and seat are not restored here; the seat is handled by LoadSit.
        _player.Teleport(pos.Load());
        _player.duckValue = duck;
        mainscript.s.sleepEndTime = Time.time - sleep;

        _player.BodyRot.localRotation = Quaternion.Euler(0, rotY, 0);
        _player.FxRot = FxRot;
        _player.FyRot = FyRot;

        _player.InvSwitchTo(selectedInventory);

        // The live fluid list is emptied and rebuilt from the two arrays, then refreshed with
        // Upd(false).
        _player.bladder.F.fluids.Clear();
        for (int i = 0; i < bladderFluidAmounts.Length; i++)
        {
            _player.bladder.F.fluids.Add(new mainscript.fluid((mainscript.fluidenum)bladderFluidTypes[i], bladderFluidAmounts[i]));
        }

        _player.bladder.Upd(false);

        _player.survival.hp = hp;
        // A stored hp of 0 or below is replaced with maxHp, so a load never starts the player
        // dead.
        if (_player.survival.hp <= 0)
        {
            _player.survival.hp = _player.survival.maxHp;
        }
        _player.survival.food = food;
        _player.survival.water = water;
        _player.survival.shit = shit;
        // Runs after hp, food, water and shit are set, and before the pending to* values are
        // restored.
        _player.survival.UpdBlood();
        _player.survival.toDrink = toDrink;
        _player.survival.toEat = toEat;
        _player.survival.toHp = toHp;
        _player.survival.toShit = toShit;

        _player.hearing = hearing;
        _player.earRinging = earRinging;
        _player.earRingingTarget = earRingingTarget;
        _player.earRingDir = earRingDir;
    }



    /// <summary>
    /// Needs the current main map and savedatascript.s.items to be populated already, because it
    /// only looks seats up and never creates them.
    /// </summary>
    public void LoadSit(fpscontroller _player)
    {
        if (sit)
        {
            if (sitPoi)
            {
                // Guards the generator index against the map's poiGens list before indexing it.
                if (menuhandler.s.currentMainMap != null && menuhandler.s.currentMainMap.poiGens != null &&
                    sitPoiGenID >= 0 && sitPoiGenID < menuhandler.s.currentMainMap.poiGens.Count)
                {
                    // The chunk key is derived from the POI id and the generator's chunk size,
                    // then used to find the POI and its seat list.
                    Vector3d _chunk = mainscript.GetChunkPos(sitPoiID, menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunkSize);
                    if (menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks.ContainsKey(_chunk))
                    {
                        if (menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois.ContainsKey(sitPoiID) &&
                            menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois[sitPoiID].pobj != null
                            && menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois[sitPoiID].pobj.seats != null &&
                            sitSeatIndex >= 0 && sitSeatIndex < menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois[sitPoiID].pobj.seats.Count &&
                            menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois[sitPoiID].pobj.seats[sitSeatIndex] != null)
                        {
                            _player.GetIn(menuhandler.s.currentMainMap.poiGens[sitPoiGenID].chunks[_chunk].pois[sitPoiID].pobj.seats[sitSeatIndex]);
                        }
                    }

                }
            }
            else
            {
                if (savedatascript.s.items.ContainsKey(sitMainObj))
                {
                    // The seat index is checked against the array length, and the seat slot
                    // against null, before entering.
                    if (savedatascript.s.items[sitMainObj].seats != null && sitSeatIndex >= 0 && sitSeatIndex < savedatascript.s.items[sitMainObj].seats.Length
                        && savedatascript.s.items[sitMainObj].seats[sitSeatIndex] != null)
                    {
                        _player.GetIn(savedatascript.s.items[sitMainObj].seats[sitSeatIndex]);
                    }
                }
            }
        }
    }
}
