/*
 * Serializable records for a placed prefab and the state of its components. save_prefab holds a
 * prefab id, a double-precision position with a rotation, and one optional record per component
 * kind, which stays null when not filled. Most component records follow one pattern: a constructor
 * taking the live script calls Save, Load writes the values back onto a script, and Copy or a copy
 * constructor duplicates a record. The vector3 and posRotd structs carry positions and rotations
 * as plain serializable fields.
 */
using System;
using UnityEngine;


[Serializable]
public class save_prefab
{
    public int prefabID;
    /// <summary>
    /// Position is kept as a Vector3d; rotation is kept as float Euler angles.
    /// </summary>
    public posRotd transform;

    public int inIninventory;
    public bool buried;

    public save_partcondition[] partconditions;
    public save_ammo ammo;
    public save_weapon weapon;
    public save_tankscript[] tanks;
    public save_partslotscript[] partslotscripts;
    public save_usablescript[] usable;
    public save_radioscript radio;
    public save_meterscript meter;
    public save_carscript car;
    public save_engine engine;
    public save_attachable attachable;
    public save_nyulscript nyul;
    public save_ragdollpos ragdollpos;
    public save_busdoors busdoorscript;
    public save_color[] colors;
    public save_slideOnCollider slideOnCollider;
    public save_rendszam rendszam;
    public save_randomType[] randoms;
    public save_door_rot[] door_rots;
    public save_ginlamp ginlamp;
    public save_wear wear;
    public save_food food;
    public save_outfit outfit;
    public save_randomScale[] randomScales = null;
    public save_newai newai;
    public save_painting painting = null;
    public save_physicslock[] physLocks = null;

    /// <summary>
    /// Sets only the id and transform; the caller fills the component records.
    /// </summary>
    public save_prefab(int _prefabID, Vector3d _pos, Vector3 _rot)
    {
        this.prefabID = _prefabID;
        this.transform = new posRotd(_pos, _rot);
    }


}

/// <summary>
/// Plain-field copy of a Vector3. As a struct, Save changes only the instance it is called on, so
/// calling it on a copy has no lasting effect.
/// </summary>
[Serializable]
public struct vector3
{
    public float x;
    public float y;
    public float z;

    public vector3(vector3 _vector)
    {
        this.x = _vector.x;
        this.y = _vector.y;
        this.z = _vector.z;
    }
    public vector3(Vector3 _vector)
    {
        this.x = _vector.x;
        this.y = _vector.y;
        this.z = _vector.z;
    }

    public void Save(Vector3 _vector)
    {
        this.x = _vector.x;
        this.y = _vector.y;
        this.z = _vector.z;
    }

    /// <summary>
    /// Builds a new Vector3 from the stored fields.
    /// </summary>
    public Vector3 Load()
    {
        return new Vector3(this.x, this.y, this.z);
    }
}

/// <summary>
/// Pairs a double-precision position with float Euler angles; the constructor overloads accept
/// either precision.
/// </summary>
[Serializable]
public struct posRotd
{
    public Vector3d pos;
    public vector3 rot;

    public posRotd(posRotd _from)
    {
        pos = _from.pos;
        rot = _from.rot;
    }

    public posRotd(Vector3d _pos, Vector3 _rot)
    {
        pos = _pos;
        rot = new vector3(_rot);
    }
    public posRotd(Vector3 _pos, Vector3 _rot)
    {
        // Widening float to double is exact, so no precision is lost here.
        pos = new Vector3d(_pos.x, _pos.y, _pos.z);
        rot = new vector3(_rot);
    }
    public posRotd(Vector3d _pos, vector3 _rot)
    {
        pos = _pos;
        rot = _rot;
    }
}

[Serializable]
public class save_partcondition
{
    public int state;
    public int state2;
    public int state3;
    public save_color color;
    public int slectedRandomTipus;

    public save_partcondition()
    {

    }

    public save_partcondition(partconditionscript _script)
    {
        Save(_script);
    }

    /// <summary>
    /// The colour is wrapped in a save_color record so it can be serialized.
    /// </summary>
    public void Save(partconditionscript _script)
    {
        state = _script.state;
        state2 = _script.state2;
        state3 = _script.state3;
        slectedRandomTipus = _script.slectedRandomTipus;
        color = new save_color(_script.color);
    }

    public void Load(partconditionscript _script)
    {
        // Saved values are written first, then the flags below are set on the script.
        _script.state = state;
        _script.state2 = state2;
        _script.state3 = state3;
        _script.slectedRandomTipus = slectedRandomTipus;
        _script.color = color.Load();
        _script.randomStart = false; // Hogy ne future a saved dolgokat
        _script.isChildnewColor = false;
        _script.chanceToRandom = -1;
        _script.loaded = true;


    }
}

[Serializable]
public class save_ammo
{
    public int type;
    public int count;
    public bool floatOrInt;
    public float fammo;

    public save_ammo()
    {

    }

    public save_ammo(ammoscript _ammo)
    {
        Save(_ammo);
    }

    public void Save(ammoscript _ammo)
    {
        // Both the int and float counts are stored regardless of floatOrInt.
        count = _ammo.GetIntAmmo();
        floatOrInt = _ammo.floatOrInt;
        fammo = _ammo.GetFloatAmmo();
        // The enum is kept as an int, so ammoType values must stay stable for old saves to load.
        type = (int)_ammo.tipus;
    }

    public void Load(ammoscript _ammo)
    {
        _ammo.SetIntAmmo(count);
        _ammo.floatOrInt = floatOrInt;
        _ammo.SetFloatAmmo(fammo);
        _ammo.tipus = (mainscript.ammoType)type;
    }
}

[Serializable]
public class save_weapon
{
    public save_bbgun bbgun;
    public save_revolver revolver;

    public float FRValue;
    public bool hasMag;

    public save_weapon()
    {

    }

    public save_weapon(weaponscript _script)
    {
        Save(_script);
    }

    public void Save(weaponscript _script)
    {
        // A sub-record is created only when the weapon has that component, so the other sub-record
        // stays null.
        if (_script.bbgun != null)
        {
            bbgun = new save_bbgun(_script.bbgun);
        }

        if (_script.revolver != null)
        {
            revolver = new save_revolver(_script.revolver);
        }

        FRValue = _script.FRValue;
        hasMag = _script.hasMag;
    }


    public void Load(weaponscript _script)
    {
        // Applied only when both the saved record and the live component exist; otherwise it is
        // skipped.
        if (bbgun != null)
        {
            if (_script.bbgun != null)
            {
                bbgun.Load(_script.bbgun);
            }
        }

        if(revolver != null)
        {
            if (_script.revolver != null)
            {
                revolver.Load(_script.revolver);
            }
        }

        _script.FRValue = FRValue;
        _script.hasMag = hasMag;
        // These calls run after FRValue and hasMag are restored, so they see the loaded values.
        _script.Csoletores(_script.FRValue, _script.FRValue);
        _script.Refresh(false);

    }
}

[Serializable]
public class save_bbgun
{
    public int power;

    public save_bbgun()
    {

    }

    public save_bbgun(bbgunscript _script)
    {
        Save(_script);
    }

    public void Save(bbgunscript _script)
    {
        this.power = _script.power;
    }

    public void Load(bbgunscript _script)
    {
        _script.power = this.power;
    }

}

[Serializable]
public class save_revolver
{
    public bool[] bullets;

    public int CylinderRotation;

    public save_revolver()
    {

    }

    public save_revolver(revolverScript _script)
    {
        Save(_script);
    }

    public void Save(revolverScript _script)
    {
        // Copies element by element, so the record does not share the script's array.
        bullets = new bool[_script.bullets.Length];
        for (int i = 0; i < _script.bullets.Length; i++)
        {
            bullets[i] = _script.bullets[i];
        }

        CylinderRotation = _script.CylinderRotated;
    }


    public void Load(revolverScript _script)
    {
        // Replaces the script's array with a new one sized from the save, so the saved chamber
        // count wins.
        _script.bullets = new bool[bullets.Length];

        for (int i = 0; i < bullets.Length; i++)
        {
            _script.bullets[i] = bullets[i];
        }

        // Rotation and the LoadedFromSave notification happen only after every chamber is filled.
        _script.RotateTo(CylinderRotation);

        _script.LoadedFromSave();
    }

}

[Serializable]
public class save_tankscript
{
    /// <summary>
    /// Parallel to type: amount[i] is how much of fluid type[i] the tank holds.
    /// </summary>
    public float[] amount;
    public int[] type;

    public save_tankscript()
    {

    }

    public save_tankscript(tankscript _script)
    {
        Save(_script);
    }

    public save_tankscript(save_tankscript _from)
    {
        Copy(_from);
    }

    public void Save(tankscript _script)
    {
        int length = _script.F.fluids.Count;
        this.amount = new float[length];
        this.type = new int[length];
        for (int i = 0; i < length; i++)
        {
            type[i] = (int)_script.F.fluids[i].type;
            this.amount[i] = _script.F.fluids[i].amount;
        }

    }

    public void Copy(save_tankscript _from)
    {
        // The length comes from amount, so type must be at least as long.
        int length = _from.amount.Length;
        this.amount = new float[length];
        this.type = new int[length];
        for (int i = 0; i < length; i++)
        {
            type[i] =_from.type[i];
            this.amount[i] = _from.amount[i];
        }

    }

    public void Load(tankscript _script)
    {
        // FStart runs before the fluid list is cleared and refilled from the save.
        _script.FStart();

        _script.F.fluids.Clear();

        for (int i = 0; i < this.amount.Length; i++)
        {
            _script.F.fluids.Add(new mainscript.fluid((mainscript.fluidenum)type[i], this.amount[i]));
        }
        // Upd(false) is called once, after every fluid is added.
        _script.Upd(false);
    }
}


[Serializable]
public class save_partslotscript
{
    public bool hasPart;
    public UInt32 partID;


    public save_partslotscript()
    {

    }

    public save_partslotscript(save_partslotscript _from)
    {
        Copy(_from);
    }

    public save_partslotscript(partslotscript _script)
    {
        Save(_script);
    }

    public void Save(partslotscript _script)
    {
        // When no part is fitted, partID keeps its previous value; Load ignores it because hasPart
        // is false.
        hasPart = _script.part != null;
        if(hasPart)
        {
            partID = _script.part.tosaveitem.idInSave;
        }
    }

    public void Load(partslotscript _script)
    {
        if(hasPart)
        {
            // A part that is in the save data but not yet in the scene is placed first, so the
            // lookup below can find it.
            if(!savedatascript.s.items.ContainsKey(partID))
            {
                if(savedatascript.s.data.items.ContainsKey(partID))
                {
                    itemPlaceRemoveScript.s.PlaceOne(partID);
                }
            }

            if (savedatascript.s.items.ContainsKey(partID))
            {
                if(savedatascript.s.items[partID].part == null)
                {
                    // An item without a part component is logged and the slot is left empty.
                    Debug.Log("toSaveStuff[" + partID + "].part=null, name: " + savedatascript.s.items[partID].gameObject.name, _script.gameObject);
                    return;
                }
                // The second argument is always true when restoring from a save.
                _script.Craft(savedatascript.s.items[partID].part, true);
            }
        }
    }

    public void Copy(save_partslotscript _from)
    {
        this.hasPart = _from.hasPart;
        this.partID = _from.partID;
    }
}

[Serializable]
public class save_usablescript
{
    public float xRot;
    public float yRot;
    public float slideValue;
    public int currentTurnState;
    public float tunedFloat;

    /// <summary>
    /// There is no parameterless constructor; records are built from a live script or from another
    /// record.
    /// </summary>
    public save_usablescript(usablescript _u)
    {
        this.Save(_u);
    }

    public save_usablescript(save_usablescript _u)
    {
        this.Save(_u);
    }

    /// <summary>
    /// Every Save overload returns this, so a call can be chained or assigned directly.
    /// </summary>
    public save_usablescript Save(usablescript _u)
    {
        return Save(_u.xRot, _u.yRot, _u.slideValue, _u.currentTurnState, _u.tunedFloat);
    }
    public save_usablescript Save(save_usablescript _u)
    {
        return Save(_u.xRot, _u.yRot, _u.slideValue, _u.currentTurnState, _u.tunedFloat);
    }

    public save_usablescript Save(float _xrot, float _yrot, float _slideValue,int _currentTurnState, float _tunedFloat)
    {
        xRot = _xrot;
        yRot = _yrot;
        slideValue = _slideValue;
        currentTurnState = _currentTurnState;
        this.currentTurnState = _currentTurnState;
        this.tunedFloat = _tunedFloat;

        return this;
    }

    public void Load(usablescript _u)
    {
        // Both the temporary and stored tuning values are set before Refresh applies the remaining
        // state.
        _u.tempTunedFloat = this.tunedFloat;
        _u.tunedFloat = this.tunedFloat;
        _u.Refresh(this.slideValue, this.xRot, this.yRot, this.currentTurnState);

    }

}

[Serializable]
public class save_radioscript
{
    public bool ON;
    public float volume;
    public bool amfm;

    public save_radioscript()
    {

    }

    public save_radioscript(save_radioscript _from)
    {
        Copy(_from);
    }

    public save_radioscript(radioscript _script)
    {
        Save(_script);
    }

    public void Save(radioscript _script)
    {
        ON = _script.ON;
        // The script's v field is stored under the name volume.
        this.volume = _script.v;
        this.amfm = _script.amfm;
    }

    public void Load(radioscript _script)
    {
        _script.ON = ON;
        _script.v = volume;
        _script.amfm = amfm;
    }

    public void Copy(save_radioscript _from)
    {
        this.ON = _from.ON;
        this.volume = _from.volume;
        this.amfm = _from.amfm;
    }


}

[Serializable]
public class save_meterscript
{
    public save_meter[] mutatok;
    public save_meter[] szamlapok;

    [Serializable]
    public class save_meter
    {
        /// <summary>
        /// Matching key. Load pairs saved and live entries by equal tipus rather than by position,
        /// so reordering is harmless and live entries with no match keep their values.
        /// </summary>
        public string tipus;
        public float value;

        public save_meter()
        {

        }

        public save_meter(save_meter _from)
        {
            Copy(_from);
        }

        public save_meter( meterscript.meterstuff _from)
        {
            Save(_from);
        }

        public save_meter(meterscript.szamlap _from)
        {
            Save(_from);
        }

        /// <summary>
        /// Save copies both tipus and value, while Load writes back only value.
        /// </summary>
        public void Save(meterscript.meterstuff _from)
        {
            value = _from.value;
            tipus = _from.tipus;
        }

        public void Save(meterscript.szamlap _from)
        {
            value = _from.value;
            tipus = _from.tipus;
        }

        public void Load(meterscript.meterstuff _to)
        {
            _to.value = value;
        }

        public void Load(meterscript.szamlap _to)
        {
            _to.value = value;
        }

        public void Copy(save_meter _from)
        {
            this.tipus = _from.tipus;
            this.value = _from.value;
        }
    }

    public save_meterscript()
    {

    }

    public save_meterscript(save_meterscript _from)
    {
        Copy(_from);
    }

    public save_meterscript(meterscript _script)
    {
        Save(_script);
    }

    public void Save(meterscript _script)
    {
        // A null or empty list leaves the array null rather than empty.
        if (_script.mutatok != null && _script.mutatok.Count > 0)
        {
            mutatok = new save_meter[_script.mutatok.Count];
            for (int i = 0; i < _script.mutatok.Count; i++)
            {
                mutatok[i] = new save_meter(_script.mutatok[i]);
            }
        }

        if (_script.szamlapok != null && _script.szamlapok.Count > 0)
        {
            szamlapok = new save_meter[_script.szamlapok.Count];
            for (int i = 0; i < _script.szamlapok.Count; i++)
            {
                szamlapok[i] = new save_meter(_script.szamlapok[i]);
            }
        }
    }

    public void Load(meterscript _script)
    {
        if (_script.mutatok != null && _script.mutatok.Count > 0)
        {
            for (int i = 0; i < _script.mutatok.Count; i++)
            {
                // Each live entry is compared with every saved one; if several saved entries share
                // a tipus, the last one applied wins.
                for (int j = 0; j < mutatok.Length; j++)
                {
                    if (mutatok[j].tipus == _script.mutatok[i].tipus)
                    {
                        mutatok[j].Load(_script.mutatok[i]);
                    }
                }
            }
        }

        if (_script.szamlapok != null && _script.szamlapok.Count > 0)
        {
            for (int i = 0; i < _script.szamlapok.Count; i++)
            {
                for (int j = 0; j < szamlapok.Length; j++)
                {
                    if (szamlapok[j].tipus == _script.szamlapok[i].tipus)
                    {
                        szamlapok[j].Load(_script.szamlapok[i]);
                    }
                }
            }
        }
    }


    public void Copy(save_meterscript _from)
    {
        // Builds new save_meter objects, so the copy shares no entries with the source.
        if (_from.mutatok != null && _from.mutatok.Length > 0)
        {
            mutatok = new save_meter[_from.mutatok.Length];
            for (int i = 0; i < mutatok.Length; i++)
            {
                mutatok[i] = new save_meter(_from.mutatok[i]);
            }
        }

        if (_from.szamlapok != null && _from.szamlapok.Length > 0)
        {
            szamlapok = new save_meter[_from.szamlapok.Length];
            for (int i = 0; i < szamlapok.Length; i++)
            {
                szamlapok[i] = new save_meter(_from.szamlapok[i]);
            }
        }
    }
}
