/*
 * Sits on each spawned poi prefab and ties its children to the generator. FStart gives each
 * usable, slot, tank and seat an id from the generator index, posID and list position, so saves
 * and network messages can find them; clients also ask the host for the poi's data. SpawnStuff
 * spawns items and fixed contents only on the host or in single player, with flags in poiClass to
 * stop repeats, and ConnectRope polls the road generator until ropes attach.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class poiScript : MonoBehaviour {
    public int poigenid;
    public Vector3d posID;
    public GameObject fixedSpawn;
    public bool started;
    public roadGenScript roadgen;
    public List<usablescript> usables;
    public List<partslotscript> partslots;
    public List<tankscript> tanks;
    public List<seatscript> seats;
    public List<ropeScript> ropes;
    public bool connectedRope;

    /// <summary>
    /// Runs once; ids depend on list order, so reordering these lists changes the ids that saved
    /// data refers to.
    /// </summary>
    public void FStart(int _poigenid, Vector3d _posID) {
        if (started) {
            return;
        }
        started = true;
        poigenid = _poigenid;
        posID = _posID;
        if (usables != null) {
            for (int i = 0; i < usables.Count; i++) {
                usables[i].SetID(poigenid, posID, i);
            }
        }
        if (partslots != null) {
            for (int i = 0; i < partslots.Count; i++) {
                partslots[i].SetID(poigenid, posID, i);
            }
        }
        if (tanks != null) {
            for (int i = 0; i < tanks.Count; i++) {
                tanks[i].SetID(poigenid, posID, i);
            }
        }
        if (seats != null) {
            for (int i = 0; i < seats.Count; i++) {
                seats[i].SetID(poigenid, posID, i, transform);
            }
        }
        if (!syncScript.IsHostOrSingle()) {
            syncScript.s.SendAskPoiData(poigenid, posID);
        }
    }

    /// <summary>
    /// Clients only mark both flags, since the contents come from the host; each flag is set before
    /// its spawn so it runs once.
    /// </summary>
    public void SpawnStuff(poiGenScript.poiClass _poiClass) {
        if (!syncScript.IsHostOrSingle()) {
            _poiClass.spawnedItems = true;
            _poiClass.spawnedFixed = true;
            return;
        }
        if (!_poiClass.spawnedItems) {
            _poiClass.spawnedItems = true;
            ItemSpawn();
        }
        if (!_poiClass.spawnedFixed) {
            _poiClass.spawnedFixed = true;
            FixedSpawn();
        }
    }

    /// <summary>
    /// Without roadgen or ropes, nothing is connected and the poi counts as connected at once.
    /// </summary>
    public void ConnectRope() {
        if (roadgen != null && ropes != null && ropes.Count != 0) {
            StartCoroutine(DoConnectRope());
        } else {
            connectedRope = true;
        }
    }

    /// <summary>
    /// Checks, then retries every half second up to 50 times, about 25 seconds, and sets
    /// connectedRope even if ropes stay loose, so Upd stops asking.
    /// </summary>
    private IEnumerator DoConnectRope() {
        WaitForSeconds wf = new WaitForSeconds(0.5f);
        int tries = 0;
        while (!ConnectedRopes() && tries < 50) {
            yield return wf;
            tries++;
            for (int i = 0; i < ropes.Count; i++) {
                ropes[i].Connect(roadgen.ClosestRope(ropes[i].transform.position, 200f));
            }
        }
        connectedRope = true;
    }

    /// <summary>
    /// True when every rope has a connection, and also for an empty list.
    /// </summary>
    public bool ConnectedRopes() {
        for (int i = 0; i < ropes.Count; i++) {
            if (ropes[i].connected == null) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Skipped before FStart, since the children have no ids yet.
    /// </summary>
    public void SyncAll() {
        if (!started) {
            return;
        }
        if (usables != null) {
            for (int i = 0; i < usables.Count; i++) {
                usables[i].SyncMulti(true);
            }
        }
        if (partslots != null) {
            for (int i = 0; i < partslots.Count; i++) {
                if (partslots[i].part != null) {
                    partslots[i].part.tosaveitem.ForceCraftUpd();
                }
            }
        }
        if (tanks != null) {
            for (int i = 0; i < tanks.Count; i++) {
                tanks[i].SyncMulti();
            }
        }
    }

    /// <summary>
    /// The fixed prefab is a child at the poi's own pose; part slots are then told to spawn their
    /// proper part.
    /// </summary>
    public void FixedSpawn() {
        if (fixedSpawn != null) {
            GameObject g = Instantiate(fixedSpawn, transform.position, transform.rotation, transform);
            if (g != null) {
                fixedSpawnScript fs = g.GetComponentInChildren<fixedSpawnScript>();
                if (fs != null) {
                    fs.FStart();
                }
            }
        }
        for (int i = 0; i < partslots.Count; i++) {
            partslots[i].enableSpawnProperPart = true;
            partslots[i].FStart();
        }
    }

    /// <summary>
    /// Includes inactive spawners.
    /// </summary>
    public void ItemSpawn() {
        foreach (var _nr in GetComponentsInChildren<newRandomStuffSpawnScript>(true)) {
            _nr.Spawn();
        }
    }
}
