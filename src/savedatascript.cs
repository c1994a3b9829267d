/*
 * Keeps a world's save state in two forms and moves items between them: live scene objects in
 * items, and save_prefab snapshots in data.items, both keyed by the same uint save ID.
 * SaveToDictionary turns a live object into a snapshot. SpawnItem, InitAfterSpawn and LoadStuff
 * turn a snapshot back into a filled scene object. itemChunks indexes snapshot IDs by a coarse
 * grid cell of their global position, and positions cross between Unity space and global space
 * through mainscript.s.visszarakva. A save runs SaveToData, which merges live items into
 * data.items, then PostSave, which takes them back out, and FStart must run before any method that
 * touches items, since items starts null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;
using UnityEngine.UI;
using System.Linq;

public class savedatascript : MonoBehaviour {
	public newSaveScreenScript saveScreen;
	public static savedatascript s;
	public saveproperties properties;
	public savedata data;
	/// <summary>
	/// Live items keyed by save ID, null until FStart runs; GetNewKey scans these keys so a new ID
	/// lands above all of them.
	/// </summary>
	public Dictionary<uint, tosaveitemscript> items;
	/// <summary>
	/// Maps the snapped global corner of a cell to the IDs of snapshots inside it; AddToChunk does
	/// no duplicate check, so a list can hold the same ID more than once.
	/// </summary>
	public Dictionary<Vector2d, List<uint>> itemChunks = new Dictionary<Vector2d, List<uint>> ();
	private GameObject tempG;
	/// <summary>
	/// tempPos and tempRot are overwritten by each SpawnItem call and hold the Unity position and
	/// Euler rotation of the last spawn.
	/// </summary>
	public Vector3 tempPos;
	public Vector3 tempRot;
	private sandstormscript tempCurrentStorm;
	/// <summary>
	/// Edge length of a chunk cell in global units; every SnapChunkPos overload reads it, so
	/// changing it after cells were filled leaves existing keys on the old grid.
	/// </summary>
	public static double itemChunkSize=25000;
	void Awake(){
		// Each Awake overwrites the static reference, so the last instance to wake is the one the
		// rest of the game reaches.
		s = this;
	}
	public void FixLoadStuff(){
		// A load can leave data.items null, and GetNewKey, AddToFarStuff and SaveToData
		// dereference it, so an empty map is put in its place.
		if (data.items == null) data.items = new Dictionary<uint, save_prefab> ();
	}
	//RECACHE ITEMS
	public void FStart(){
		// Replaces the map instead of clearing it, which drops every live item registered before.
		items = new Dictionary<uint, tosaveitemscript> ();
	}
	/// <summary>
	/// Registers a live item under a fresh key and writes that key back into idInSave so later
	/// snapshots of the item are stored under it.
	/// </summary>
	public void AddNew(tosaveitemscript _tosave){
		uint key = GetNewKey();
		items.Add (key, _tosave);
		_tosave.idInSave = key;
		AddedNew (key);
	}
    /// <summary>
    /// Returns one more than the highest of data.lastID, every key in items and every key in
    /// data.items, and keeps it as the new lastID. Example: lastID 5, live keys 3 and 7, snapshot
    /// key 12; the scans raise lastID to 7 and then 12, so 13 is returned. With lastID 0 and both
    /// maps empty the result is 2, because 0 is first raised to 1 and then incremented.
    /// </summary>
    public uint GetNewKey()
    {
        if (data.lastID == 0)
        {
            data.lastID = 1;
        }
        foreach (KeyValuePair<uint, tosaveitemscript> kvp in items)
        {
            if (data.lastID<= kvp.Key)
            {
                data.lastID = kvp.Key;
            }
        }
        foreach (KeyValuePair<uint, save_prefab> kvp in data.items)
        {
            if (data.lastID <= kvp.Key)
            {
                data.lastID = kvp.Key;
            }
        }
        data.lastID++;
        return data.lastID;
    }
    /// <summary>
    /// Registers under a key chosen by the caller; if the key is already taken the call returns at
    /// once, so the item stays unregistered and its idInSave is left as it was.
    /// </summary>
    public void AddNew(tosaveitemscript _tosave, uint _key){
		if (items.ContainsKey (_key)) {
			return;
		}
		items.Add (_key, _tosave);
		_tosave.idInSave = _key;
		AddedNew (_key);
	}
	public void AddedNew(uint _key){
	}
	/// <summary>
	/// Snapshots a live item into data.items and indexes it in a chunk. The cell comes from
	/// transform.position, while the stored position comes from useThisForDistance.
	/// </summary>
	public void AddToFarStuff(tosaveitemscript _tosave){
		SaveToDictionary (_tosave, data.items);
		AddToChunk (_tosave.transform.position, _tosave.idInSave);
	}
	/// <summary>
	/// Adds a ready snapshot. Dictionary.Add throws ArgumentException when id is already present,
	/// and the chunk index is then left unchanged; the stored position is global, so no offset is
	/// applied.
	/// </summary>
	public void AddToFarStuff(save_prefab _item, uint id){
		data.items.Add (id, _item);
		AddToChunk (_item.transform.pos, id);
	}
	public void AddToChunk(Vector3 _upos, uint id){
		// Unity x and z become global by subtracting the offset, then go to the double overload.
		AddToChunk (-mainscript.s.visszarakva.x + _upos.x, -mainscript.s.visszarakva.z + _upos.z, id);
	}
	public void AddToChunk(Vector3d _dpos, uint id){
		AddToChunk (_dpos.x, _dpos.z, id);
	}
	/// <summary>
	/// Appends id to the list for its cell, creating the list the first time the cell is used; any
	/// exception is logged and swallowed, so callers carry on.
	/// </summary>
	public void AddToChunk(double x, double z, uint id){
        try
        {
            Vector2d spos = SnapChunkPos(x, z);
            if (!itemChunks.ContainsKey(spos))
            {
                itemChunks.Add(spos, new List<uint>());
            }
            itemChunks[spos].Add(id);
        }
        catch (Exception e)
        {
            Debug.Log("CLOG AddToChunk ERROR: " + e.Message + "\n" + e.StackTrace);
        }
	}
	public void RemoveFromChunk(tosaveitemscript _tosave){
		// The cell is found from the item's current position, so an item that crossed a cell
		// border since it was indexed stays listed in its old cell; List.Remove drops only the
		// first matching entry.
		Vector2d spos = SnapChunkPos (_tosave.transform.position);
		if (itemChunks.ContainsKey (spos) && itemChunks [spos].Contains (_tosave.idInSave)) {
			itemChunks [spos].Remove (_tosave.idInSave);
		}
	}
	public static Vector2d SnapChunkPos(Vector3 _upos){
		return SnapChunkPos (_upos.x, _upos.z);
	}
	/// <summary>
	/// The float overload treats its input as Unity coordinates and converts to global before
	/// snapping; the Vector3 overload above goes through it.
	/// </summary>
	public static Vector2d SnapChunkPos(float x, float z){
		return SnapChunkPos (-mainscript.s.visszarakva.x + x, -mainscript.s.visszarakva.z + z);
	}
	/// <summary>
	/// The Vector3d overload treats its input as already global; the z cell goes into y of the
	/// result.
	/// </summary>
	public static Vector2d SnapChunkPos(Vector3d _dpos){
		Vector2d v = new Vector2d();
		v.x = System.Math.Truncate( _dpos.x / itemChunkSize)* itemChunkSize;
		v.y = System.Math.Truncate( _dpos.z / itemChunkSize) * itemChunkSize;
		return v;
	}
	/// <summary>
	/// Truncate rounds toward zero, which gives the cell corner nearest the origin. Example with
	/// size 25000: x 37000 gives 1.48, then 1, then 25000; x -37000 gives -25000; every x strictly
	/// between -25000 and 25000 gives 0, so cells touching 0 span twice the width of the rest on
	/// that axis.
	/// </summary>
	public static Vector2d SnapChunkPos(double x, double z){
		Vector2d v = new Vector2d();
		v.x = System.Math.Truncate(x / itemChunkSize) * itemChunkSize;
		v.y = System.Math.Truncate(z / itemChunkSize) * itemChunkSize;
		return v;
	}
    /// <summary>
    /// Builds a new snapshot of a live item and stores it under idInSave, replacing any earlier
    /// snapshot with that key. Each optional component is copied only when the live field is
    /// non-null, so absent parts stay null in the snapshot. A null item or a null
    /// useThisForDistance is logged and nothing is stored.
    /// </summary>
    public static void SaveToDictionary(tosaveitemscript _tosave, Dictionary<uint, save_prefab> _dict)
    {
        if (_tosave == null)
        {
            Debug.Log("CLOG ERROR SaveToDictionary _tosave=null");
            return;
        }
        if (_tosave.useThisForDistance==null)
        {
            Debug.Log("CLOG ERROR SaveToDictionary _tosave.useThisForDistance=null");
            return;
        }
        // The position is global (the Unity position of useThisForDistance minus the offset),
        // while the rotation is the Euler angles of the root transform.
        save_prefab stored = new save_prefab(_tosave.id, _tosave.useThisForDistance.position - mainscript.s.visszarakva, _tosave.transform.eulerAngles);
        stored.buried = _tosave.buried;
        if (_tosave.P != null)
        {
            stored.inIninventory = _tosave.P.inIninventory;
        }
        // Empty partconditions, colors and physLocks leave the snapshot field null, whereas tanks,
        // slots, usables, randoms, door_rots and randomScales are copied even when empty.
        if (_tosave.partconditions != null && _tosave.partconditions.Length > 0)
        {
            stored.partconditions = new save_partcondition[_tosave.partconditions.Length];
            for (int i = 0; i < stored.partconditions.Length; i++)
            {
                stored.partconditions[i] = new save_partcondition(_tosave.partconditions[i]);
            }
        }
        if (_tosave.ammo != null)
        {
            stored.ammo = new save_ammo(_tosave.ammo);
        }
        if (_tosave.weapon != null)
        {
            stored.weapon = new save_weapon(_tosave.weapon);
        }
        if (_tosave.tanks != null)
        {
            stored.tanks = new save_tankscript[_tosave.tanks.Length];
            for (int i = 0; i < stored.tanks.Length; i++)
            {
                stored.tanks[i] = new save_tankscript(_tosave.tanks[i]);
            }
        }
        int partslotlength;
        if (_tosave.partslotscripts != null)
        {
            partslotlength = _tosave.partslotscripts.Length;
            stored.partslotscripts = new save_partslotscript[partslotlength];
            for (int i = 0; i < partslotlength; i++)
            {
                stored.partslotscripts[i] = new save_partslotscript(_tosave.partslotscripts[i]);
            }
        }
        if (_tosave.usables != null)
        {
            stored.usable = new save_usablescript[_tosave.usables.Length];
            for (int i = 0; i < stored.usable.Length; i++)
            {
                stored.usable[i] = new save_usablescript(_tosave.usables[i]);
            }
        }
        if (_tosave.radio != null)
        {
            stored.radio = new save_radioscript(_tosave.radio);
        }
        if (_tosave.meter != null)
        {
            stored.meter = new save_meterscript(_tosave.meter);
        }
        if (_tosave.car != null)
        {
            stored.car = new save_carscript(_tosave.car);
        }
        if (_tosave.engine != null)
        {
            stored.engine = new save_engine(_tosave.engine);
        }
        if (_tosave.attachable != null)
        {
            stored.attachable = new save_attachable(_tosave.attachable);
        }
        if (_tosave.nyul != null)
        {
            stored.nyul = new save_nyulscript(_tosave.nyul);
        }
        if (_tosave.ragdollPos != null)
        {
            stored.ragdollpos = new save_ragdollpos(_tosave.ragdollPos);
        }
        if (_tosave.busdoorscript != null)
        {
            stored.busdoorscript = new save_busdoors(_tosave.busdoorscript);
        }
        if (_tosave.colors != null &&_tosave.colors.Length>0)
        {
            stored.colors = new save_color[_tosave.colors.Length];
            for (int i = 0; i < stored.colors.Length; i++)
            {
                // Only each entry's color value is stored; LoadStuff sets set to true again when
                // it restores the color.
                stored.colors[i] = new save_color(_tosave.colors[i].color);
            }
        }
        if (_tosave.slideOnCollider != null)
        {
            stored.slideOnCollider = new save_slideOnCollider(_tosave.slideOnCollider);
        }
        if (_tosave.rendszam != null)
        {
            stored.rendszam = new save_rendszam(_tosave.rendszam);
        }
        if (_tosave.randoms != null)
        {
            stored.randoms = new save_randomType[_tosave.randoms.Length];
            for (int i = 0; i < stored.randoms.Length; i++)
            {
                stored.randoms[i] = new save_randomType(_tosave.randoms[i]);
            }
        }
        if (_tosave.door_rots != null)
        {
            stored.door_rots = new save_door_rot[_tosave.door_rots.Length];
            for (int i = 0; i < stored.door_rots.Length; i++)
            {
                stored.door_rots[i] = new save_door_rot(_tosave.door_rots[i]);
            }
        }
        if (_tosave.ginlamp != null)
        {
            stored.ginlamp = new save_ginlamp(_tosave.ginlamp);
        }
        if (_tosave.wear != null)
        {
            stored.wear = new save_wear(_tosave.wear);
        }
        if (_tosave.food != null)
        {
            stored.food = new save_food(_tosave.food);
        }
        if (_tosave.outfit != null)
        {
            // Only the selected character's segments are stored, as r, g and b without alpha;
            // LoadStuff rebuilds each color with alpha 1.
            stored.outfit = new save_outfit();
            stored.outfit.selectedCharacter = _tosave.outfit.selectedCharacter;
            stored.outfit.segments = new save_outfitsegment[_tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments.Length];
            for (int i = 0; i < stored.outfit.segments.Length; i++)
            {
                stored.outfit.segments[i] = new save_outfitsegment();
                stored.outfit.segments[i].enabled = _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].BEnabled;
                stored.outfit.segments[i].r = _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].Ccolor.r;
                stored.outfit.segments[i].g = _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].Ccolor.g;
                stored.outfit.segments[i].b = _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].Ccolor.b;
            }
        }
        if (_tosave.randomScales != null)
        {
            stored.randomScales = new save_randomScale[_tosave.randomScales.Length];
            for (int i = 0; i < stored.randomScales.Length; i++)
            {
                stored.randomScales[i] = new save_randomScale(_tosave.randomScales[i].scales);
            }
        }
        if (_tosave.painting != null)
        {
            stored.painting = new save_painting(_tosave.painting);
        }
        if (_tosave.npc != null)
        {
            stored.newai = new save_newai(_tosave.npc);
        }
        if (_tosave.physLocks != null &&_tosave.physLocks.Count>0)
        {
            stored.physLocks = new save_physicslock[_tosave.physLocks.Count];
            for (int i = 0; i < _tosave.physLocks.Count; i++)
            {
                stored.physLocks[i] = new save_physicslock(_tosave.physLocks[i]);
            }
        }
        // Overwriting an existing entry means repeated saves of one item keep a single snapshot
        // under its ID.
        if (!_dict.ContainsKey(_tosave.idInSave))
        {
            _dict.Add(_tosave.idInSave, stored);
        }
        else
        {
            _dict[_tosave.idInSave] = stored;
        }
    }
    /// <summary>
    /// Returns a new map whose keys run consecutively from offsett in enumeration order, and
    /// rewrites the IDs stored inside snapshots so links between items of the same map follow their
    /// new keys. Example: keys 5 and 9 with offsett 100 become 100 and 101, and a slot whose partID
    /// was 9 becomes 101. IDs that point outside _save are left as they were.
    /// </summary>
    public static Dictionary<uint, save_prefab> RearrangeID(Dictionary<uint, save_prefab> _save, uint offsett)
    {
        Dictionary<uint, save_prefab> renumbered = new Dictionary<uint, save_prefab>();
        Dictionary<uint, uint> changedFromTo = new Dictionary<uint, uint>();
        uint newID = offsett;
        // The first pass fills the whole old-to-new table before any rewrite, so the second pass
        // can resolve links to entries that come later in the order.
        foreach (KeyValuePair<uint, save_prefab> kvp in _save)
        {
            // Throws OverflowException only in a checked context. Otherwise newID can wrap past
            // uint.MaxValue and give a key that is already used.
            changedFromTo.Add(kvp.Key, newID);
            // The nested slot and lock arrays are the same objects _save holds, so the second
            // pass's rewrites also show through _save's entries.
            renumbered.Add(newID, kvp.Value);
            newID++;
        }
        foreach (KeyValuePair<uint, save_prefab> kvp in renumbered)
        {
            // The attachable link is rewritten only when attached is set and its target is in this
            // map.
            if (kvp.Value.attachable != null && kvp.Value.attachable.attached && changedFromTo.ContainsKey(kvp.Value.attachable.attachedID))
            {
                kvp.Value.attachable.attachedID = changedFromTo[kvp.Value.attachable.attachedID];
            }
            if (kvp.Value.partslotscripts != null)
            {
                foreach (save_partslotscript _slot in kvp.Value.partslotscripts)
                {
                    if (_slot.hasPart && changedFromTo.ContainsKey(_slot.partID))
                    {
                        _slot.partID = changedFromTo[_slot.partID];
                    }
                }
            }
            if (kvp.Value.physLocks != null)
            {
                foreach (save_physicslock _physLock in kvp.Value.physLocks)
                {
                    // Each ID in a lock is remapped on its own; IDs not found in the table stay
                    // unchanged.
                    for (int i = 0; i < _physLock.IDs.Length; i++)
                    {
                        if (changedFromTo.ContainsKey(_physLock.IDs[i]))
                        {
                            _physLock.IDs[i] = changedFromTo[_physLock.IDs[i]];
                        }
                    }
                }
            }
        }
        return renumbered;
    }
    /// <summary>
    /// Converts the stored global position to Unity space and instantiates the prefab found by
    /// prefabID with the saved rotation; the new object is neither registered nor filled here,
    /// which InitAfterSpawn and LoadStuff do.
    /// </summary>
    public GameObject SpawnItem(save_prefab _value){
        tempPos = mainscript.UnityPosFromGlobal(_value.transform.pos);
        tempRot = _value.transform.rot.Load();
        return Instantiate(itemdatabase.s.Item(_value.prefabID), tempPos, Quaternion.Euler(tempRot));
    }
    /// <summary>
    /// Looks for the save component on the spawned root first, then on the object named by a
    /// childunparent component's g, and runs FStart(_key) on whichever it finds. When neither has
    /// one, null is returned and FStart is not called.
    /// </summary>
    public tosaveitemscript InitAfterSpawn(GameObject _GO, uint _key){
        tosaveitemscript ts = _GO.GetComponent<tosaveitemscript>();
        if (ts == null)
        {
            if(_GO.GetComponent<childunparent>()!= null)
            {
                ts = _GO.GetComponent<childunparent>().g.GetComponent<tosaveitemscript>();
                if (ts != null)
                {
                    ts.FStart(_key);
                }
            }
            return ts;
        }
        ts.FStart(_key);
        return ts;
    }
	public void LoadStuff(save_prefab _value, uint _key){
        LoadStuff(_value, _key, false);
	}
    /// <summary>
    /// Applies a snapshot to the live item with this key. The item must already be in items; an
    /// unknown key is logged and skipped. An item already marked loaded is left alone, so repeated
    /// calls change nothing. On a client, unless _clientDontAskOnSpawn is true, it asks the host
    /// for the item's data and returns without loading, leaving loaded false.
    /// </summary>
    public void LoadStuff(save_prefab _value, uint _key, bool _clientDontAskOnSpawn)
    {
        if (!items.ContainsKey(_key)) {
            Debug.Log("nokey: " + _key + " item: " + itemdatabase.s.Item(_value.prefabID));
			return;
		}
		tosaveitemscript _tosave = items [_key];
        if (_tosave.loaded)
        {
            return;
        }
        if (!syncScript.IsHostOrSingle())
        {
            if (!_clientDontAskOnSpawn)
            {
                syncScript.s.SendAskItemData(_key);
                return;
            }
        }
        // Runs before any component state is applied.
        _tosave.PreLoadStuff();

        #region saveLoad
        // Each component gets its own try block, so a failure in one is logged and the rest still
        // load; paired arrays are applied index by index up to the shorter length.
        try
        {
            if (_tosave.partconditions != null && _value.partconditions != null)
            {
                for (int i = 0; i < _tosave.partconditions.Length && i < _value.partconditions.Length; i++)
                {
                    _value.partconditions[i].Load(_tosave.partconditions[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error partconditionscript load: " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.ammo != null && _value.ammo != null)
            {
                _value.ammo.Load(_tosave.ammo);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error ammo load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.weapon != null && _value.weapon != null)
            {
                _value.weapon.Load(_tosave.weapon);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error weapon load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.tanks != null && _value.tanks != null)
            {
                for (int i = 0; i < _tosave.tanks.Length && i < _value.tanks.Length; i++)
                {
                    _value.tanks[i].Load(_tosave.tanks[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error tankscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.partslotscripts != null && _value.partslotscripts != null)
            {
                for (int i = 0; i < _tosave.partslotscripts.Length && i < _value.partslotscripts.Length; i++)
                {
                    _value.partslotscripts[i].Load(_tosave.partslotscripts[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error partslotscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.usables != null && _value.usable != null)
            {
                for (int i = 0; i < _tosave.usables.Length && i < _value.usable.Length; i++)
                {
                    _value.usable[i].Load(_tosave.usables[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error useablescript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.radio != null && _value.radio != null)
            {
                _value.radio.Load(_tosave.radio);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error radioscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.meter != null && _value.meter != null)
            {
                _value.meter.Load(_tosave.meter);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error meterscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.car != null && _value.car != null)
            {
                _value.car.Load(_tosave.car);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error carscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.engine != null && _value.engine != null)
            {
                _value.engine.Load(_tosave.engine);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error enginescript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            // Only the snapshot side is checked here, because Load receives the whole item instead
            // of one component.
            if (_value.attachable != null)
            {
                _value.attachable.Load(_tosave);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error attachablescript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.nyul != null && _value.nyul != null)
            {
                _value.nyul.Load(_tosave.nyul);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error nyulscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.ragdollPos != null && _value.ragdollpos != null)
            {
                _value.ragdollpos.Load(_tosave.ragdollPos);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error ragdollposscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.busdoorscript != null && _value.busdoorscript != null)
            {
                _value.busdoorscript.Load(_tosave.busdoorscript);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error busdoorscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            // _value.colors is read at index i, so a snapshot holding fewer colors than the live
            // item ends in the caught exception after the earlier colors are set; an empty
            // snapshot array sets nothing.
            if (_tosave.colors != null && _value.colors != null)
            {
                for (int i = 0; i < _tosave.colors.Length; i++)
                {
                    for (int j = 0; j < _value.colors.Length; j++)
                    {
                        _tosave.colors[i].color = _value.colors[i].Load();
                        _tosave.colors[i].set = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error colorscript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.slideOnCollider != null && _value.slideOnCollider != null)
            {
                _value.slideOnCollider.Load(_tosave.slideOnCollider);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error slideOnColliderScript load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.rendszam != null && _value.rendszam != null)
            {
                _value.rendszam.Load(_tosave.rendszam);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error rendszam load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.randoms != null && _value.randoms != null)
            {
                for (int i = 0; i < _tosave.randoms.Length && i < _value.randoms.Length; i++)
                {
                    _value.randoms[i].Load(_tosave.randoms[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error randomTypes load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.door_rots != null && _value.door_rots != null)
            {
                for (int i = 0; i < _tosave.door_rots.Length && i < _value.door_rots.Length; i++)
                {
                    _value.door_rots[i].Load(_tosave.door_rots[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error door_rots load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.ginlamp != null && _value.ginlamp != null)
            {
                _value.ginlamp.Load(_tosave.ginlamp);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error ginlamp load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.wear != null && _value.wear != null)
            {
                _value.wear.Load(_tosave.wear);
                // A player value above zero, as restored by the Load just before, makes the player
                // wear this item's P.
                if (_tosave.wear.player > 0)
                {
                    mainscript.s.player.Wear(_tosave.P);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error wear load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.food != null && _value.food != null)
            {
                _value.food.Load(_tosave.food);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error food load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.outfit != null && _value.outfit!=null)
            {
                // The selected character is set before the loop because the loop indexes
                // characters by it; an index outside the live array throws into the catch, and
                // Refresh is then skipped.
                _tosave.outfit.selectedCharacter = _value.outfit.selectedCharacter;
                for (int i = 0; i < _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments.Length && i < _value.outfit.segments.Length; i++)
                {
                    _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].BEnabled = _value.outfit.segments[i].enabled;
                    _tosave.outfit.characters[_tosave.outfit.selectedCharacter].ch.segments[i].Ccolor = new Color(_value.outfit.segments[i].r, _value.outfit.segments[i].g, _value.outfit.segments[i].b, 1);
                }
                _tosave.outfit.Refresh(false);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error (Ragdol) Outfit load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.randomScales != null && _value.randomScales != null)
            {
                for (int i = 0; i < _tosave.randomScales.Length && i < _value.randomScales.Length; i++)
                {
                    _value.randomScales[i].Load(_tosave.randomScales[i].scales);
                    // loaded is set before Refresh so the refresh keeps the restored scales.
                    _tosave.randomScales[i].loaded = true;
                    _tosave.randomScales[i].Refresh();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error randomScales load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.painting != null && _value.painting!=null)
            {
                // The field is passed by ref so SetTosave can replace the live reference itself.
                _value.painting.SetTosave(ref _tosave.painting);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error painting load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.npc != null && _value.newai!=null)
            {
                _value.newai.SetTosave(ref _tosave.npc);
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error newai load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.physLocks != null && _value.physLocks != null)
            {
                for (int i = 0; i < _tosave.physLocks.Count && i < _value.physLocks.Length; i++)
                {
                    _value.physLocks[i].Load(_tosave.physLocks[i]);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Error physLocks load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        try
        {
            if (_tosave.P != null)
            {
                // inIninventory counts from 1 and 0 means not stored: a value of 3 switches to
                // slot 2, picks the item up there, then switches back to the saved selected slot.
                if (_value.inIninventory > 0)
                {
                    Debug.Log("stored: " + _tosave.gameObject.name + " in " + _value.inIninventory.ToString(), _tosave.gameObject);
                    mainscript.s.player.InvSwitchTo(_value.inIninventory - 1, true);
                    mainscript.s.player.Pickup(_tosave.P);
                    mainscript.s.player.InvSwitchTo(data.player.selectedInventory, true);
                }
                // The held item is matched by comparing its key with heldItemID; a null
                // data.player throws into the catch, which skips the rest of this block.
                if (data.player.heldItem && _key == data.player.heldItemID)
                {
                    Debug.Log("hold: " + _tosave.gameObject.name + " in " + data.player.selectedInventory.ToString(), _tosave.gameObject);
                    mainscript.s.player.InvSwitchTo(data.player.selectedInventory, true);
                    mainscript.s.player.Pickup(_tosave.P);
                    if (data.player.heldItemRightHand)
                    {
                        Debug.Log("hold righthand");
                        mainscript.s.player.RightHandGrip();
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Error inventory load " + _tosave.gameObject.name + "\n" + e.Message);
        }
        #endregion

        // buried and loaded are set after every block and outside any try, so loaded becomes true
        // even when some blocks failed, and a later call will not retry them.
        _tosave.buried = _value.buried;

        _tosave.loaded = true;
    }
	/// <summary>
	/// Stamps the current time, seed, running version, cars and map into data.properties, then
	/// copies the result into properties; driven goes the other way, from the live properties into
	/// data.
	/// </summary>
	public void RefreshProperties(){
		data.properties.date = System.DateTime.Now.ToString ("yyyy.MM.dd. HH:mm");
		data.properties.seed = DataFromMenuScript.s.seed;
		data.properties.version = Application.version;
		data.properties.startCar = mainscript.s.StartCar;
		data.properties.currentCar = mainscript.s.currentCar;
		data.properties.driven = properties.driven;
		data.properties.map = menuhandler.s.currentMainMap.mapClass;
		properties.CopyFrom (data.properties);
	}
    /// <summary>
    /// Fills data from the running game: time, offset, player, a snapshot of every live item,
    /// spawned pois, destroyed generated objects and sandstorms. Live snapshots sit in data.items
    /// next to the far ones until PostSave removes them. Each part has its own try block, so a
    /// failure is logged and the other parts are still written.
    /// </summary>
    public void SaveToData(){ 
		data.time = mainscript.s.GetCurrentT ();
		data.visszarakva = mainscript.s.visszarakva;
        try
        {
            data.player = new save_player(mainscript.s.player);
        }
        catch(Exception e)
        {
            Debug.Log("Player Save Error\n"+e.Message+"\n"+e.StackTrace);
        }
        foreach(KeyValuePair<uint, tosaveitemscript> kvp in items)
        {
            // Refresh runs before the snapshot so SaveToDictionary reads the item's refreshed
            // fields; a throw from Refresh is outside the try and ends the whole save loop.
            kvp.Value.Refresh();
            try
            {
                SaveToDictionary(kvp.Value, data.items);
            }
            catch (Exception e)
            {
                Debug.Log("Item Save Error itemType:"+kvp.Value.id+" ; IDInSave: "+kvp.Value.idInSave+"\n" + e.Message + "\n" + e.StackTrace);
            }
        }
        // Counts saved pois only for the log line at the end.
        int poisNum = 0;
        try
        {
            // One dictionary per poi generator, in generator order. From live chunks only pois
            // with spawnedItems are kept, then every entry of poisFromSave is added;
            // Dictionary.Add throws on a key already present, which ends the poi part and leaves
            // later generators' slots null.
            data.pois = new Dictionary<Vector3d, save_poi>[menuhandler.s.currentMainMap.poiGens.Count];
            for (int i = 0; i < menuhandler.s.currentMainMap.poiGens.Count; i++)
            {
                data.pois[i] = new Dictionary<Vector3d, save_poi>();
                foreach (poiGenScript.chunkClass _chunk in menuhandler.s.currentMainMap.poiGens[i].chunks.Values)
                {
                    foreach (KeyValuePair<Vector3d, poiGenScript.poiClass> kvp in _chunk.pois)
                    {
                        if (kvp.Value.spawnedItems)
                        {
                            data.pois[i].Add(kvp.Key, new save_poi(kvp.Value));
                            poisNum++;
                        }
                    }
                }
                foreach (KeyValuePair<Vector3d, save_poi> kvp in menuhandler.s.currentMainMap.poiGens[i].poisFromSave)
                {
                    data.pois[i].Add(kvp.Key, new save_poi(kvp.Value));
                    poisNum++;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Poi Save Error\n" + e.Message + "\n" + e.StackTrace);
        }
        try
        {
            if (menuhandler.s.currentMainMap.objGens != null && menuhandler.s.currentMainMap.objGens.Count>0)
            {
                // Keyed first by generator index, then by each category's rndCategoryOffset,
                // holding a flat array of destroyed positions.
                data.obj_destroyed = new Dictionary<int, Dictionary<int, Vector3d[]>>();
                for (int i = 0; i < menuhandler.s.currentMainMap.objGens.Count; i++)
                {
                    data.obj_destroyed.Add(i, new Dictionary<int, Vector3d[]>());
                    // Each category's array holds exactly its own destroyed entries; x is the write index.
                    int x = 0;
                    for (int categoryIndex = 0; categoryIndex < menuhandler.s.currentMainMap.objGens[i].categories.Count; categoryIndex++)
                    {
                        // Two categories with the same rndCategoryOffset make Add throw. The array
                        // length is the total count of positions across every cell list of the
                        // category, so the flattening below fills it exactly; lists of 2 and 3
                        // positions give 5 slots written at x 0 to 4.
                        data.obj_destroyed[i].Add(menuhandler.s.currentMainMap.objGens[i].categories[categoryIndex].rndCategoryOffset, new Vector3d[menuhandler.s.currentMainMap.objGens[i].categories[categoryIndex].destroyed.Values.Sum(l => l.Count)]);
                        x = 0;
                        foreach (KeyValuePair<Vector3d, List<Vector3d>> kvp in menuhandler.s.currentMainMap.objGens[i].categories[categoryIndex].destroyed)
                        {
                            for (int y = 0; y < kvp.Value.Count; y++)
                            {
                                data.obj_destroyed[i][menuhandler.s.currentMainMap.objGens[i].categories[categoryIndex].rndCategoryOffset][x] = kvp.Value[y];
                                x++;
                            }
                        }
                    }
                }
            }
            else
            {
                // With no generators the field is null rather than an empty map.
                data.obj_destroyed = null;
            }
        }
        catch (Exception e)
        {
            Debug.Log("ObjGen Save Error\n"+e.Message+"\n"+e.StackTrace);
        }
        try
        {
            if (mainscript.s.sandStormSpawn != null)
            {
                // lastTime is stored relative to Time.time, which counts from the start of the
                // running session; SetDataFromSave adds the new Time.time back. Example: lastTime
                // 100 at Time.time 160 saves -60, and a load at Time.time 5 sets lastTime to -55.
                data.sandstormLastTime = mainscript.s.sandStormSpawn.lastTime - Time.time;
                data.sandstormNextTime = mainscript.s.sandStormSpawn.nextTime;
                // Without a sandStormSpawn nothing here runs, so data keeps whatever storm values
                // it already held.
                data.sandstorms = new save_sandstorm[napszakvaltakozas.s.sandStorms.Count];
                for (int i = 0; i < data.sandstorms.Length; i++)
                {
                    data.sandstorms[i] = new save_sandstorm(napszakvaltakozas.s.sandStorms[i]);
                }

            }
        }
        catch (Exception e)
        {
            Debug.Log("Sandstorm Save Error\n" + e.Message + "\n" + e.StackTrace);
        }

        Debug.Log("SAVE, Items:" + data.items.Count + " ; POIs: " + poisNum);
    }
    /// <summary>
    /// Removes from data.items every key that belongs to a live item, undoing the merge done by
    /// SaveToData so data.items again holds only entries whose key is not in items.
    /// </summary>
    public void PostSave()
    {
        foreach (KeyValuePair<uint, tosaveitemscript> kvp in items)
        {
            if (data.items.ContainsKey(kvp.Key))
            {
                data.items.Remove(kvp.Key);
            }
        }
    }
	/// <summary>
	/// Restores only the player's seat, kept apart from SetDataFromSave and skipped when no player
	/// data was loaded.
	/// </summary>
	public void LoadPlayerSit(){
        if (data.player != null)
        {
            data.player.LoadSit(mainscript.s.player);
        }
	}
	/// <summary>
	/// Applies loaded data to the game: properties with the version replaced by the running one,
	/// start time, offset, player, chunk index and sandstorms. itemChunks is not cleared first, so
	/// a second call indexes every ID again.
	/// </summary>
	public void SetDataFromSave(){
        Debug.Log ("LOAD, FarStuff:" + data.items.Count);
        properties.CopyFrom (data.properties);
        properties.version = Application.version;
        napszakvaltakozas.s.SetStartTime (data.time);
		// The offset is restored before the player loads, so the player data is applied with the
		// saved offset in place.
		mainscript.s.visszarakva = data.visszarakva;
		if (data.player!=null) {
			data.player.Load (mainscript.s.player);
		}
		foreach (KeyValuePair<uint, save_prefab> kvp in data.items) {
			// Each far snapshot is indexed by its stored global position.
			AddToChunk (kvp.Value.transform.pos, kvp.Key);
		}
        if (mainscript.s.sandStormSpawn != null)
        {
            // Reverses the relative time written by SaveToData.
            mainscript.s.sandStormSpawn.lastTime = Time.time + data.sandstormLastTime;
            mainscript.s.sandStormSpawn.nextTime = data.sandstormNextTime;

            if (data.sandstorms != null && data.sandstorms.Length>0)
            {
                for (int i = 0; i < data.sandstorms.Length; i++)
                {
                    // Each storm is instantiated from itemdatabase.s.storms by its prefabid with
                    // the stored position and rotation, then its saved state is applied to the new
                    // component.
                    tempCurrentStorm = Instantiate(itemdatabase.s.storms[data.sandstorms[i].prefabid], (Vector3)data.sandstorms[i].transform.pos, Quaternion.Euler(data.sandstorms[i].transform.rot.Load())).GetComponent<sandstormscript>();
                    data.sandstorms[i].Load(tempCurrentStorm);
                }
            }
        }
    }
}
