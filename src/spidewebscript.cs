/*
 * Serializable snapshot classes copy the state of individual game components to and from plain
 * fields, and two MonoBehaviours handle shrink-and-destroy effects and screenshots. Most snapshot
 * classes follow one pattern: Save reads a live component, Load writes the fields back and often
 * calls a refresh or state method on it, and Copy or a copy constructor duplicates another
 * snapshot, allocating new arrays where arrays are held. The attachable and physics-lock snapshots
 * store links to other items by their save id. On Load they look those ids up in
 * savedatascript.s.items and spawn or load the missing items through itemPlaceRemoveScript.s or
 * savedatascript.s.LoadStuff before linking. The screenshot script takes one capture with the
 * post-processing component enabled and one with it disabled, stepping a frame counter across
 * consecutive Update calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Snapshot of a car's driver controls. lampak is carried only by Copy; Save and Load leave it
/// untouched.
/// </summary>
[System.Serializable]public class save_carscript
{
    public float steer;
    public float distance;
    public bool ignition;
    public int lampak;
    public float handbrake;
    public bool BhandBrake;
    public int gear;
    public bool blood;
    public save_carscript()
    {
    }
    public save_carscript(save_carscript _from)
    {
        Copy(_from);
    }
    public save_carscript(carscript _script)
    {
        Save(_script);
    }
    /// <summary>
    /// blood is written only when the car has a blood component, so on a reused snapshot it
    /// otherwise keeps its earlier value.
    /// </summary>
    public void Save(carscript _script)
    {
        steer = _script.steer;
        handbrake = _script.handbrake;
        BhandBrake = _script.BhandBrake;
        distance = _script.distance;
        ignition = _script.ignition;
        gear = _script.gear;
        if (_script.blood != null)
        {
            blood = _script.blood.ON;
        }
    }
    public void Load(carscript _script)
    {
        _script.steer = steer;
        _script.BhandBrake = BhandBrake;
        // prevHandBrake gets the same saved value as handbrake, so the previous and current
        // handbrake values are equal right after loading.
        _script.prevHandBrake = _script.handbrake = handbrake;
        _script.distance = distance;
        _script.ignition = ignition;
        _script.gear = gear;
        // The blood flag only ever adds dirt through GotDirty; a saved false leaves the car's
        // current state as it is. A true flag needs _script.blood to be present.
        if (blood)
        {
            _script.blood.GotDirty();
        }
    }
    public void Copy(save_carscript _from)
    {
        steer = _from.steer;
        handbrake = _from.handbrake;
        BhandBrake = _from.BhandBrake;
        distance = _from.distance;
        ignition = _from.ignition;
        lampak = _from.lampak;
        gear = _from.gear;
        blood = _from.blood;
    }
}
/// <summary>
/// Snapshot of an engine's rpm and temperature, written back as raw values with no refresh call.
/// </summary>
[System.Serializable]public class save_engine
{
    public float rpm;
    public float temp;
    public save_engine()
    {
    }
    public save_engine(save_engine _from)
    {
        Copy(_from);
    }
    public save_engine(enginescript _script)
    {
        Save(_script);
    }
    public void Save(enginescript _script)
    {
        rpm = _script.rpm;
        temp = _script.temp;
    }
    public void Load(enginescript _script)
    {
        _script.rpm = rpm;
        _script.temp = temp;
    }
    public void Copy(save_engine _from)
    {
        rpm = _from.rpm;
        temp = _from.temp;
    }
}
/// <summary>
/// Snapshot of an attachment link: whether the item was attached, the save id of what it hangs on,
/// and the attach position.
/// </summary>
[System.Serializable]public class save_attachable
{
    public bool attached;
    public uint attachedID;
    public bool hasColliderOrTarget;
    public bool colliderOrTarget;
    public int colliderOrTargetID;
    public Vector3d pos;
    public save_attachable()
    {
    }
    public save_attachable(save_attachable _from)
    {
        Copy(_from);
    }
    public save_attachable(attachablescript _script)
    {
        Save(_script);
    }
    /// <summary>
    /// Fields are filled only while attached; a detached item keeps the defaults of a fresh
    /// instance.
    /// </summary>
    public void Save(attachablescript _script)
    {
        // An item that is in the middle of reattaching (reatach) is still stored as attached.
        attached = _script.attached || _script.reatach;
        if (attached)
        {
            hasColliderOrTarget = _script.hasColliderOrTarget;
            colliderOrTarget = _script.colliderOrTarget;
            // With a target, attachedID is the target's save id and pos is the local attach point.
            // Without one, attachedID is uint.MaxValue and pos is the item's world position
            // converted through GlobalFromUnityPos.
            if (_script.targetTosave != null)
            {
                attachedID = _script.targetTosave.idInSave;
                pos = new Vector3d(_script.pointLocalPos);
            }
            else
            {
                attachedID = uint.MaxValue;
                pos = mainscript.GlobalFromUnityPos(_script.transform.position);
            }
            colliderOrTargetID = _script.colliderOrTargetId;
        }
    }
    /// <summary>
    /// Ensures an attachablescript exists, building one from the pickupable if needed. It then
    /// takes one of two paths: the attachgrip path or the plain attachable path. Each path spawns
    /// or loads the parent item by attachedID before wiring the link, so the parent exists when the
    /// child points at it.
    /// </summary>
    public void Load(tosaveitemscript _tosave)
    {
        uint _ID = attachedID;

        if (_tosave.attachable == null)// attachable scriptet kell
        {
            if (_tosave.P == null)
            {
                _tosave.P = _tosave.GetComponent<pickupable>();
            }
            if (_tosave.P != null)  // pickupablebol kell
            {
                // A newly made attachable attaches at a collider point, keeps its rotation locked,
                // and is parented on attach. It is also registered back on the pickupable and the
                // save item.
                _tosave.attachable = _tosave.gameObject.AddComponent<attachablescript>();
                _tosave.P.attach = _tosave.attachable;
                _tosave.attachable.tosave = _tosave;
                _tosave.attachable.useColliderAttachPoint = true;
                _tosave.attachable.lockRotation = true;
                _tosave.attachable.parentAtAttach = true;

                _tosave.attachable.C = new List<Collider>();
                // The collider list mirrors P.cols one to one. An entry is null where that object
                // has no Collider.
                for (int i = 0; i < _tosave.P.cols.Length; i++)
                {
                    _tosave.attachable.C.Add(_tosave.P.cols[i].GetComponent<Collider>());
                }
            }
        }

        if (_tosave.attachgrip != null)// speciális eset a gripp
        {
            // The parent is not live yet. If the save data knows it, PlaceOne spawns it now so the
            // link below can find it in items.
            if (!savedatascript.s.items.ContainsKey(_ID))
            {
                if (savedatascript.s.data.items.ContainsKey(_ID))
                {
                    itemPlaceRemoveScript.s.PlaceOne(_ID);
                    Debug.Log("Spawned parent from attachgrip: " + savedatascript.s.items[_ID].gameObject.name, savedatascript.s.items[_ID].gameObject);
                }
            }

            else
            {
                Debug.Log("attachgrip parent exists: " + savedatascript.s.items[_ID].gameObject.name, savedatascript.s.items[_ID].gameObject);
                // The parent is live but not yet loaded, so its saved state is applied first
                // through LoadStuff.
                if (!savedatascript.s.items[_ID].loaded)
                {
                    if (savedatascript.s.data.items.ContainsKey(_ID))
                    {
                        savedatascript.s.LoadStuff(savedatascript.s.data.items[_ID], _ID);
                    }
                }
            }
            // The grip is linked only when the parent now exists. Otherwise the id is logged and
            // the grip stays unlinked.
            if (savedatascript.s.items.ContainsKey(_ID))
            {
                Debug.Log("attachable loaded");
                _tosave.attachgrip.targetTosave = savedatascript.s.items[_ID];
                _tosave.attachgrip.hasColliderOrTarget = hasColliderOrTarget;
                _tosave.attachgrip.colliderOrTarget = colliderOrTarget;
                _tosave.attachgrip.colliderOrTargetId = colliderOrTargetID;
                _tosave.attachgrip.targetAttachPos = (Vector3)pos;
            }

            else
            {
                Debug.Log("CLOG !toSaveStuff.ContainsKey(" + _ID.ToString() + "), attachgrip!=null");
            }
        }

        else if (_tosave.attachable != null && attached)// tényleges loadolna az attachable
        {
            _ID = attachedID;

            // ha nincs meg a parent, spawnoltatjuk vele
            if (!savedatascript.s.items.ContainsKey(attachedID))
            {
                if (savedatascript.s.data.items.ContainsKey(_ID))
                {
                    itemPlaceRemoveScript.s.PlaceOne(_ID);
                }
            }
            //parent wasLoaded==false stackoverflow fix
            else if (!savedatascript.s.items[_ID].loaded)
            {
                if (savedatascript.s.items[_ID].fixStackoverflow)
                {
                    Debug.Log("returen");
                    return;
                }
                savedatascript.s.items[_ID].fixStackoverflow = true;
                if (savedatascript.s.data.items.ContainsKey(_ID))
                {
                    savedatascript.s.LoadStuff(savedatascript.s.data.items[_ID], _ID);
                }               
            }

            // beallitjuk a hol nk van es hogy volt e betabezva
            if (savedatascript.s.items.ContainsKey(_ID))
            {
                _tosave.attachable.targetTosave = savedatascript.s.items[_ID];
            }

            _tosave.attachable.hasColliderOrTarget = hasColliderOrTarget;
            _tosave.attachable.colliderOrTarget = colliderOrTarget;
            _tosave.attachable.colliderOrTargetId = colliderOrTargetID;

            // This is always true here, because this branch is entered only when attached is set.
            _tosave.attachable.wasAttachedInSave = attached;
            _tosave.attachable.Load(pos);
        }       
    }
    public void Copy(save_attachable _from)
    {
        attached = _from.attached;
        attachedID = _from.attachedID;
        hasColliderOrTarget = _from.hasColliderOrTarget;
        colliderOrTarget = _from.colliderOrTarget;
        colliderOrTargetID = _from.colliderOrTargetID;
        pos = _from.pos;
    }
}
/// <summary>
/// Snapshot of a creature's size, shoot health, senses and alive flag.
/// </summary>
[System.Serializable]public class save_nyulscript
{
    public bool alive;
    public float size;
    public float hp;
    public bool hasEars;
    public bool hasEyes;
    public save_nyulscript()
    {
    }
    public save_nyulscript(save_nyulscript _from)
    {
        Copy(_from);
    }
    public save_nyulscript(nyulscript _script)
    {
        Save(_script);
    }
    public void Save(nyulscript _script)
    {
        size = _script.size;
        hp = _script.breakable.shootHealth;
        alive = _script.senses.alive;
        hasEars = _script.senses.hasEars;
        hasEyes = _script.senses.hasEyes;
    }
    /// <summary>
    /// started is cleared before size and health are reapplied. Ears, eyes and life can only be
    /// taken away here (LooseEars, LooseEyes, StartDie), never given back, so a saved true leaves
    /// the creature as it already is.
    /// </summary>
    public void Load(nyulscript _script)
    {
        _script.started = false;
        _script.SetBasedOnSize(size);
        _script.SetHealth(hp);
        if (!hasEars)
        {
            _script.senses.LooseEars();
        }
        if (!hasEyes)
        {
            _script.senses.LooseEyes();
        }
        if (!alive)
        {
            _script.AI.StartDie();
        }
    }
    public void Copy(save_nyulscript _from)
    {
        alive = _from.alive;
        size = _from.size;
        hp = _from.hp;
        hasEars = _from.hasEars;
        hasEyes = _from.hasEyes;
    }
}
/// <summary>
/// Snapshot of a ragdoll's child poses as position and rotation pairs.
/// </summary>
[System.Serializable]public class save_ragdollpos
{
    public posRotd[] childs;
    public save_ragdollpos()
    {
    }
    public save_ragdollpos(save_ragdollpos _from)
    {
        Copy(_from);
    }
    public save_ragdollpos(ragdollchildpos _script)
    {
        Save(_script);
    }
    public void Save(ragdollchildpos _script)
    {
        // SaveData is called first so that poss and rots hold current values before they are read.
        // rots is indexed by the length of poss, so it must be at least as long.
        _script.SaveData();
        int count = _script.poss.Length;
        childs = new posRotd[count];
        for (int i = 0; i < count; i++)
        {
            childs[i] = new posRotd(_script.poss[i], _script.rots[i]);
        }
    }
    public void Load(ragdollchildpos _script)
    {
        // After LoadData takes the saved poses, UpdPos applies them.
        _script.LoadData(childs);
        _script.UpdPos();
    }
    /// <summary>
    /// A null or empty source leaves childs unchanged. Otherwise every element is copied into a new
    /// posRotd.
    /// </summary>
    public void Copy(save_ragdollpos _from)
    {
        if(_from.childs!=null && _from.childs.Length > 0)
        {
            childs = new posRotd[_from.childs.Length];
            for (int i = 0; i < childs.Length; i++)
            {
                childs[i] = new posRotd(_from.childs[i]);
            }
        }
    }
}
/// <summary>
/// Snapshot of each bus door's opened and signed flags, stored in two arrays that run parallel to
/// the doors array.
/// </summary>
[System.Serializable]public class save_busdoors
{
    public bool[] Bopened;
    public bool[] Bsigned;
    public save_busdoors()
    {
    }
    public save_busdoors(save_busdoors _from)
    {
        Copy(_from);
    }
    public save_busdoors(busdoorscripts _script)
    {
        Save(_script);
    }
    public void Save(busdoorscripts _script)
    {
        Bopened = new bool[_script.doors.Length];
        Bsigned = new bool[_script.doors.Length];
        for (int i = 0; i < Bopened.Length; i++)
        {
            Bopened[i] = _script.doors[i].Bopened;
            Bsigned[i] = _script.doors[i].Bsigned;
        }
    }
    public void Load(busdoorscripts _script)
    {
        // The loop stops at the shorter of the live doors and the saved array, so a changed door
        // count loads what fits. Bsigned is indexed alongside Bopened because Save sizes both to
        // the doors array.
        for (int i = 0; i < _script.doors.Length && i < Bopened.Length; i++)
        {
            _script.doors[i].Bopened = Bopened[i];
            _script.doors[i].Bsigned = Bsigned[i];
            // Both change flags are raised and every door is refreshed on its own, once per loaded
            // door.
            _script.changed = true;
            _script.changed2 = true;
            _script.Refresh(_script.doors[i]);
        }
    }
    /// <summary>
    /// Each array is copied only when the source has elements; otherwise it keeps its current
    /// value.
    /// </summary>
    public void Copy(save_busdoors _from)
    {
        if(_from.Bopened!=null && _from.Bopened.Length>0)
        {
            Bopened = new bool[_from.Bopened.Length];
            for (int i = 0; i < Bopened.Length; i++)
                Bopened[i] = _from.Bopened[i];
        }
        if (_from.Bsigned != null && _from.Bsigned.Length > 0)
        {
            Bsigned = new bool[_from.Bsigned.Length];
            for (int i = 0; i < Bsigned.Length; i++)
                Bsigned[i] = _from.Bsigned[i];
        }
    }
}
/// <summary>
/// RGBA floats of a Color, because the struct itself is not stored. Load builds a new Color from
/// them.
/// </summary>
[System.Serializable]public class save_color
{
    public float r;
    public float g;
    public float b;
    public float a;
    public save_color()
    {
    }
    public save_color(Color _color)
    {
        Save(_color);
    }
    public save_color(save_color _from)
    {
        Copy(_from);
    }
    public void Save(Color _color)
    {
        r = _color.r;
        g = _color.g;
        b = _color.b;
        a = _color.a;
    }
    public void Copy(save_color _from)
    {
        r = _from.r;
        g = _from.g;
        b = _from.b;
        a = _from.a;
    }
    public Color Load()
    {
        return new Color(r, g, b, a);
    }
}
[System.Serializable]public class save_slideOnCollider
{
    public bool disabled;
    public save_slideOnCollider()
    {
    }
    public save_slideOnCollider(save_slideOnCollider _from)
    {
        Copy(_from);
    }
    public save_slideOnCollider(objSlideOnColliderScript _script)
    {
        Save(_script);
    }
    public void Save(objSlideOnColliderScript _script)
    {
        disabled = _script.disabled;
    }
    /// <summary>
    /// Load can only disable the slide behaviour. A saved false never re-enables a script that is
    /// already disabled.
    /// </summary>
    public void Load(objSlideOnColliderScript _script)
    {
        if (disabled)
        {
            _script.Disable();
        }
    }
    public void Copy(save_slideOnCollider _from)
    {
        disabled = _from.disabled;
    }
}
[System.Serializable]public class save_rendszam
{
    public string S;
    public save_rendszam()
    {
    }
    public save_rendszam(save_rendszam _from)
    {
        Copy(_from);
    }
    public save_rendszam(rendszamscript _script)
    {
        Save(_script);
    }
    public void Save(rendszamscript _script)
    {
        S = _script.S;
    }
    /// <summary>
    /// The saved string is handed to Same instead of being assigned to S directly.
    /// </summary>
    public void Load(rendszamscript _script)
    {
        _script.Same(S);
    }
    public void Copy(save_rendszam _from)
    {
        S = _from.S;
    }
}
[System.Serializable]public class save_randomType
{
    public int tipus;
    public save_randomType()
    {
    }
    public save_randomType(save_randomType _from)
    {
        Copy(_from);
    }
    public save_randomType(randomTypeSelector _script)
    {
        Save(_script);
    }
    public void Save(randomTypeSelector _script)
    {
        tipus = _script.rtipus;
    }
    /// <summary>
    /// started is cleared during Refresh and set again afterwards, so the refresh runs with the
    /// component marked as not yet started.
    /// </summary>
    public void Load(randomTypeSelector _script)
    {
        _script.rtipus = tipus;
        _script.started = false;
        _script.Refresh();
        _script.started = true;
    }
    public void Copy(save_randomType _from)
    {
        tipus = _from.tipus;
    }
}
[System.Serializable]public class save_door_rot
{
    public float state;
    public save_door_rot()
    {
    }
    public save_door_rot(save_door_rot _from)
    {
        Copy(_from);
    }
    public save_door_rot(door_rot _script)
    {
        Save(_script);
    }
    public void Save(door_rot _script)
    {
        state = _script.state;
    }
    public void Load(door_rot _script)
    {
        // input and state both get the saved value, so the current state and the one being driven
        // toward match after loading.
        _script.state = (_script.input = state);
        _script.Refresh();
    }

    public void Copy(save_door_rot _from)
    {
        state = _from.state;
    }
}
[System.Serializable]public class save_ginlamp
{
    public float value;
    public save_ginlamp()
    {
    }
    public save_ginlamp(save_ginlamp _from)
    {
        Copy(_from);
    }
    public save_ginlamp(ginlampscript _script)
    {
        Save(_script);
    }
    public void Save(ginlampscript _script)
    {
        value = _script.value;
    }
    public void Load(ginlampscript _script)
    {
        _script.value = value;
    }

    public void Copy(save_ginlamp _from)
    {
        value = _from.value;
    }
}
[System.Serializable]public class save_wear
{
    public int player;
    public save_wear()
    {
    }
    public save_wear(save_wear _from)
    {
        Copy(_from);
    }
    public save_wear(wearable _script)
    {
        Save(_script);
    }
    public void Save(wearable _script)
    {
        player = _script.player;
    }
    public void Load(wearable _script)
    {
        _script.player = player;
    }

    public void Copy(save_wear _from)
    {
        player = _from.player;
    }
}
[System.Serializable]public class save_food
{
    public bool ateOnce;
    public int index;
    public float hp;
    public save_food()
    {
    }
    public save_food(save_food _from)
    {
        Copy(_from);
    }
    public save_food(ediblescript _script)
    {
        Save(_script);
    }
    public void Save(ediblescript _script)
    {
        ateOnce = _script.ateOnce;
        hp = _script.hp;
        index = _script.index;
    }
    /// <summary>
    /// hp, index and ateOnce are restored before UpdParts(false) runs, so the parts update sees the
    /// loaded values. ember.Up runs only for an item eaten at least once that has an ember.
    /// </summary>
    public void Load(ediblescript _script)
    {
        _script.ateOnce = ateOnce;
        _script.hp = hp;
        _script.index = index;
        _script.UpdParts(false);
        if (_script.ateOnce && _script.ember!=null)
        {
            _script.ember.Up();
        }
    }
    public void Copy(save_food _from)
    {
        ateOnce = _from.ateOnce;
        index = _from.index;
        hp = _from.hp;
    }
}
/// <summary>
/// Snapshot of a moving sandstorm. Load applies size, life, direction and speed and marks the storm
/// started; the transform and prefabid fields are not used by Load.
/// </summary>
[System.Serializable]public class save_sandstorm
{
    public posRotd transform;
    public int prefabid;
    public float life;
    public float size;
    public float speed;
    public float xdir;
    public float ydir;
    public save_sandstorm()
    {
    }
    public save_sandstorm(save_sandstorm _from)
    {
        Copy(_from);
    }
    public save_sandstorm(sandstormscript _script)
    {
        Save(_script);
    }
    public void Save(sandstormscript _script)
    {
        // The world position and Euler angles are stored in a posRotd.
        transform = new posRotd(_script.transform.position, _script.transform.eulerAngles);
        prefabid = _script.prefabid;
        life = _script.life;
        size = _script.size;
        xdir = _script.xdir;
        ydir = _script.ydir;
        speed = _script.speed;
    }
    public void Load(sandstormscript _script)
    {
        _script.started = true;
        _script.size = size;
        _script.life = life;
        _script.xdir = xdir;
        _script.ydir = ydir;
        _script.speed = speed;
    }
    public void Copy(save_sandstorm _from)
    {
        transform = new posRotd(_from.transform);
        prefabid = _from.prefabid;
        life = _from.life;
        size = _from.size;
        speed = _from.speed;
        xdir = _from.xdir;
        ydir = _from.ydir;
    }
}
[System.Serializable]public class save_outfit
{
    public int selectedCharacter;
    public save_outfitsegment[] segments;
    public save_outfit()
    {
    }
    public save_outfit(save_outfit _from)
    {
        Copy(_from);
    }
    public save_outfit(tankcapscript _script)
    {
        Save(_script);
    }
    public void Save(tankcapscript _script)
    {
    }
    public void Load(tankcapscript _script)
    {
    }
    public void Copy(save_outfit _from)
    {
    }
}
[System.Serializable]public class save_outfitsegment
{
    public bool enabled;
    public float r;
    public float g;
    public float b;
    public save_outfitsegment()
    {
    }
    public save_outfitsegment(save_outfitsegment _from)
    {
        Copy(_from);
    }
    public save_outfitsegment(tankcapscript _script)
    {
        Save(_script);
    }
    public void Save(tankcapscript _script)
    {
    }
    public void Load(tankcapscript _script)
    {
    }
    public void Copy(save_outfitsegment _from)
    {
    }
}
/// <summary>
/// Per-entry scale vectors of a randomScaleScript.cscale array.
/// </summary>
[System.Serializable]public class save_randomScale
{
    public vector3[] v;
    public save_randomScale()
    {
    }
    public save_randomScale(save_randomScale _from)
    {
        Copy(_from);
    }
    public save_randomScale(randomScaleScript.cscale[] _class)
    {
        Save(_class);
    }
    /// <summary>
    /// A null or empty input leaves v unchanged.
    /// </summary>
    public void Save(randomScaleScript.cscale[] _class)
    {
        if(_class!=null && _class.Length > 0)
        {
            v = new vector3[_class.Length];
            for (int i = 0; i < _class.Length; i++)
            {
                v[i] = new vector3(_class[i].scale);
            }
        }
    }
    public void Load(randomScaleScript.cscale[] _class)
    {
        // Only as many entries as both arrays share are restored, so differing lengths do not go
        // out of range.
        for (int i = 0; i < _class.Length && i < v.Length; i++)
        {
            _class[i].scale = v[i].Load();
        }
    }
    public void Copy(save_randomScale _from)
    {
        if (_from.v!=null && _from.v.Length > 0)
        {
            v = new vector3[_from.v.Length];
            for (int i = 0; i < _from.v.Length; i++)
            {
                v[i] = new vector3(_from.v[i]);
            }
        }
    }
}
/// <summary>
/// Stores the selected painting index, or -1 when none is selected.
/// </summary>
[System.Serializable]public class save_painting
{
    public int index;
    public save_painting(paintingScript _script)
    {
        if (_script.selected)
        {
            index = _script.index;
            return;
        }
        index = -1;
    }
    public save_painting(save_painting _from)
    {
        index = _from.index;
    }
    /// <summary>
    /// Restores the index and marks the painting selected before Refresh, whatever index was
    /// stored.
    /// </summary>
    public void SetTosave(ref paintingScript _script)
    {
        _script.index = index;
        _script.selected = true;
        _script.Refresh();
    }
}
/// <summary>
/// Snapshot of an AI creature's three health pools, sleep and first flags, and death.
/// </summary>
[System.Serializable]public class save_newai
{
    public bool died;
    public bool sleeping;
    public bool first;
    public float health;
    public float shootHealth;
    public float explosionHealth;
    public save_newai(newAiScript _script)
    {
        died = _script.died;
        health = _script.breakable.health;
        shootHealth = _script.breakable.shootHealth;
        explosionHealth = _script.breakable.explosionHealth;
        sleeping = _script.sleeping;
        first = _script.first;
    }
    public void SetTosave(ref newAiScript _script)
    {
        _script.breakable.health = health;
        _script.breakable.shootHealth = shootHealth;
        _script.breakable.explosionHealth = explosionHealth;
        _script.sleeping = sleeping;
        _script.first = first;
        // Death is replayed through Die(false) only after the health values are restored. A
        // creature saved alive is not revived here.
        if (died)
        {
            _script.Die(false);
        }
    }
}
/// <summary>
/// Snapshot of a point of interest: its position id plus the usables, part slots and tanks found
/// there.
/// </summary>
[System.Serializable]public class save_poi
{
    public Vector3d posID;
    public save_usablescript[] usables;
    public save_partslotscript[] partslots;
    public save_tankscript[] tanks;
    public save_poi()
    {
    }
    public save_poi(save_poi _from)
    {
        Copy(_from);
    }
    public save_poi(poiGenScript.poiClass _poi)
    {
        Save(_poi);
    }
    public save_poi(poiScript _poi)
    {
        Save(_poi);
    }
    /// <summary>
    /// A poiClass with a live object is saved from that object. Otherwise its stored save snapshot
    /// is copied.
    /// </summary>
    public void Save(poiGenScript.poiClass _poi)
    {
        if (_poi.pobj != null)
        {
            Save(_poi.pobj);
            return;
        }
        Copy(_poi.save);
    }
    public void Save(poiScript _poi)
    {
        posID = _poi.posID;
        if (_poi.usables != null && _poi.usables.Count > 0)
        {
            usables = new save_usablescript[_poi.usables.Count];
            for (int i = 0; i < _poi.usables.Count; i++)
            {
                usables[i] = new save_usablescript(_poi.usables[i]);
            }
        }
        if (_poi.partslots != null && _poi.partslots.Count > 0)
        {
            partslots = new save_partslotscript[_poi.partslots.Count];
            for (int j = 0; j < _poi.partslots.Count; j++)
            {
                partslots[j] = new save_partslotscript(_poi.partslots[j]);
            }
        }
        if (_poi.tanks != null && _poi.tanks.Count > 0)
        {
            tanks = new save_tankscript[_poi.tanks.Count];
            for (int k = 0; k < _poi.tanks.Count; k++)
            {
                tanks[k] = new save_tankscript(_poi.tanks[k]);
            }
        }
    }
    /// <summary>
    /// For an unspawned poi, loading only stores a copy of this snapshot on it, for later use.
    /// </summary>
    public void Load(poiGenScript.poiClass _poi)
    {
        _poi.save = new save_poi(this);
    }
    /// <summary>
    /// Each list is restored only as far as both the live list and the saved array reach, matched
    /// by index.
    /// </summary>
    public void Load(poiScript _poi)
    {
        if (_poi.usables != null && usables != null)
        {
            for (int i = 0; i < _poi.usables.Count && i < usables.Length; i++)
            {
                usables[i].Load(_poi.usables[i]);
            }
        }
        if (_poi.partslots != null && partslots != null)
        {
            for (int j = 0; j < _poi.partslots.Count && j < partslots.Length; j++)
            {
                partslots[j].Load(_poi.partslots[j]);
            }
        }
        if (_poi.tanks != null && tanks != null)
        {
            for (int k = 0; k < _poi.tanks.Count && k < tanks.Length; k++)
            {
                tanks[k].Load(_poi.tanks[k]);
            }
        }
    }
    /// <summary>
    /// Unlike the other Copy methods, an empty or null source array sets the field to null instead
    /// of leaving it as it was. A null source changes nothing.
    /// </summary>
    public void Copy(save_poi _from)
    {
        if (_from == null)
        {
            return;
        }
        posID = _from.posID;
        if (_from.usables != null && _from.usables.Length != 0)
        {
            usables = new save_usablescript[_from.usables.Length];
            for (int i = 0; i < usables.Length; i++)
            {
                usables[i] = new save_usablescript(_from.usables[i]);
            }
        }
        else
        {
            usables = null;
        }
        if (_from.partslots != null && _from.partslots.Length > 0)
        {
            partslots = new save_partslotscript[_from.partslots.Length];
            for (int j = 0; j < partslots.Length; j++)
            {
                partslots[j] = new save_partslotscript(_from.partslots[j]);
            }
        }
        else
        {
            partslots = null;
        }
        if (_from.tanks != null && _from.tanks.Length != 0)
        {
            tanks = new save_tankscript[_from.tanks.Length];
            for (int k = 0; k < tanks.Length; k++)
            {
                tanks[k] = new save_tankscript(_from.tanks[k]);
            }
        }
        else
        {
            tanks = null;
        }
    }
}
/// <summary>
/// Items stored on a mount, as save ids with positions and rotations relative to the mount's
/// transform.
/// </summary>
[System.Serializable]public class save_physicslock
{
    public uint[] IDs;
    public vector3[] poss;
    public vector3[] rots;
    public save_physicslock()
    {
    }
    public save_physicslock(mountStuff _script)
    {
        Save(_script);
    }
    public void Save(mountStuff _script)
    {
        // The live stored list is pruned in place of null entries and entries without a save item.
        // Stepping i back after RemoveAt re-checks the element that shifted into slot i.
        for (int i = 0; i < _script.stored.Count; i++)
        {
            if (_script.stored[i] == null)
            {
                _script.stored.RemoveAt(i);
                i--;
            }
            else if (_script.stored[i].tosave == null)
            {
                Debug.Log("0 CLOG ERROR stored save tosave==null: " + _script.stored[i].gameObject.name);
                _script.stored.RemoveAt(i);
                i--;
            }
        }
        IDs = new uint[_script.stored.Count];
        poss = new vector3[_script.stored.Count];
        rots = new vector3[_script.stored.Count];
        for (int j = 0; j < _script.stored.Count; j++)
        {
            if (_script.stored[j].tosave == null)
            {
                Debug.Log("1 CLOG ERROR stored save tosave==null: " + _script.stored[j].gameObject.name);
                continue;
            }
            IDs[j] = _script.stored[j].tosave.idInSave;
            // The position is taken in the mount's local space, so it survives the mount moving.
            poss[j] = new vector3(_script.transform.InverseTransformPoint(_script.stored[j].transform.position));
            // Inverse(mount) * item gives the rotation relative to the mount. Example: a mount at
            // 90° yaw holding an item at 120° yaw stores 30°.
            rots[j] = new vector3((Quaternion.Inverse(_script.transform.rotation) * _script.stored[j].transform.rotation).eulerAngles);
        }
    }
    /// <summary>
    /// Missing items are spawned from save data, placed at the mount's transformed point and
    /// rotation, and stored again with physics left on.
    /// </summary>
    public void Load(mountStuff _script)
    {
        if (IDs == null)
        {
            return;
        }
        for (int i = 0; i < IDs.Length; i++)
        {
            if (!savedatascript.s.items.ContainsKey(IDs[i]) && savedatascript.s.data.items.ContainsKey(IDs[i]))
            {
                itemPlaceRemoveScript.s.PlaceOne(IDs[i]);
            }
            if (savedatascript.s.items.ContainsKey(IDs[i]))
            {
                savedatascript.s.items[IDs[i]].P.transform.SetPositionAndRotation(_script.transform.TransformPoint(poss[i].Load()), _script.transform.rotation * Quaternion.Euler(rots[i].Load()));
                _script.Store(savedatascript.s.items[IDs[i]].P, _disablePhys: false);
            }
        }
    }
}
/// <summary>
/// Waits a random delay, shrinks the object to near zero over a random duration, then destroys it.
/// </summary>
public class scaleDestroyScript : MonoBehaviour
{
    private float delayLength = 1f;
    private float scaleLength = 3f;
    private float random = 0.5f;
    private float startTime;
    private tosaveitemscript tosave;
    private float scale;
    public bool destroyModel;

    private void Start()
    {
        scale = 1f;
        startTime = Time.time;
        // Both lengths are scaled by a factor from 0.5 to 1.5. Example: the delay falls between
        // 0.5 and 1.5 s and the shrink time between 1.5 and 4.5 s.
        delayLength *= Random.Range(1f - random, 1f + random);
        scaleLength *= Random.Range(1f - random, 1f + random);
    }

    private void Update()
    {
        if (Time.time > startTime + delayLength + scaleLength)
        {
            Object.Destroy(gameObject);
        }
        if (Time.time > startTime + delayLength)
        {
            // Scale is kept at or above 0.001 rather than reaching zero; it shrinks from 1 over scaleLength.
            if (scale < 0.001f)
            {
                scale = 0.001f;
            }
            base.transform.localScale = Vector3.one * scale;
            // Each frame the scale moves toward 0 by deltaTime/scaleLength, so starting from 1 it
            // reaches zero after about scaleLength seconds, when the object is destroyed.
            scale = Mathf.MoveTowards(scale, 0f, Time.deltaTime / scaleLength);
        }
    }

    /// <summary>
    /// Destroying sharedMesh removes the mesh for every renderer that uses it. destroyModel
    /// therefore suits meshes that belong to this object alone.
    /// </summary>
    private void OnDestroy()
    {
        if (destroyModel)
        {
            MeshFilter meshFilter = GetComponentInChildren<MeshFilter>();
            if (meshFilter != null && meshFilter.sharedMesh != null)
            {
                Object.Destroy(meshFilter.sharedMesh);
            }
        }
    }
}

/// <summary>
/// Takes a paired screenshot on a key press: one image with the post-processing component enabled
/// (saved with a _depth suffix) and one with it disabled, in consecutive frames.
/// </summary>
public class screenshotscript : MonoBehaviour
{
    private string screenshotfoldername = "Screenshots";
    public postprocessingscript psnext;
    public postprocessingscript ps;
    public int grab;
    public string sname;
    public string sdate;
    private string path;
    private bool forcedepth;

    /// <summary>
    /// Creates the screenshot folder under pathscript.path(). If creation throws, files go directly
    /// into that base path instead.
    /// </summary>
    private void Start()
    {
        path = pathscript.path() + "/" + screenshotfoldername + "/";
        if (!System.IO.Directory.Exists(path))
        {
            Debug.Log("CLOG Screenshot Folder Doesn't Exists, Trying To Create");
            try
            {
                System.IO.Directory.CreateDirectory(path);
                Debug.Log("CLOG Screenshot Folder Created");
            }
            catch
            {
                path = pathscript.path() + "/";
                Debug.Log("CLOG Failed to Create Screenshot Folder");
            }
        }
        else
        {
            Debug.Log("CLOG Screenshot Folder Exists");
        }
        Debug.Log("CLOG Screenshot Path: " + path);
        sname = path + "/TLDscrnsht_";
    }

    private void Update()
    {
        // A pending psnext is swapped in, and a new capture can start, only while grab is 0, so
        // the component does not change during a capture.
        if (grab == 0)
        {
            if (psnext != null)
            {
                ps = psnext;
                psnext = null;
            }
            if (inputscript.i.GetKeyDown(inputscript.IN.screenshot3D))
            {
                // grab counts down one step per frame from 4. Step 4 enables ps, 3 captures the
                // depth image, 2 disables ps, and 1 captures the plain image. Each switch of ps
                // gets its own frame, so it takes effect before the following capture.
                grab = 4;
                sdate = System.DateTime.Now.ToString("yyyy-MM-dd_HHmm_ss");
            }
        }
        if (ps != null)
        {
            if (grab == 4)
            {
                ps.enabled = true;
                grab--;
            }
            else if (grab == 3)
            {
                ScreenCapture.CaptureScreenshot(string.Concat(sname, sdate, "_depth.png"));
                grab--;
            }
            else if (grab == 2)
            {
                ps.enabled = false;
                grab--;
            }
            else if (grab == 1)
            {
                ScreenCapture.CaptureScreenshot(string.Concat(sname, sdate, ".png"));
                grab--;
            }
            // With forcedepth on, ps is enabled again in the same frame that step 2 turns it off.
            if (forcedepth)
            {
                ps.enabled = true;
            }
        }
    }

    public void TurnForce()
    {
        TurnForce(!forcedepth);
    }
    /// <summary>
    /// Turning the force off disables ps right away only if it was on. Turning it on takes effect
    /// on the next Update.
    /// </summary>
    public void TurnForce(bool _on)
    {
        if (!_on && forcedepth)
        {
            ps.enabled = false;
        }
        forcedepth = _on;
    }
}
