/*
 * Generates points of interest on a chunk grid around every tracked generation position, then
 * spawns and despawns their prefabs by horizontal distance. Upd gathers the 3x3 chunks around each
 * position, and GenChunk seeds candidate points into poiToPlace. AddPois registers a candidate
 * through AddPoi once roads are done there; AddPoi files a poiClass under its chunk and snapped
 * posID and applies any saved state. Upd then spawns prefabs within lodDistance and saves and
 * destroys those beyond removeDistance. The static helpers answer terrain queries from the align
 * and quad data each poiClass derives from its prefab. FStart must run before Upd, which reads
 * mapSetting.
 */
using System.Collections.Generic;
using UnityEngine;

public class poiGenScript : MonoBehaviour {
    public List<perBiomeClass> biomes;
    /// <summary>
    /// Slot in the saved pois array, also passed to each spawned poiScript as its generator id.
    /// </summary>
    public int index;
    public mapSettingScript mapSetting;
    public terrainGenSettings terrainGen;
    public roadGenScript roadgen;

    /// <summary>
    /// Side length of a chunk; the code treats chunk keys as chunk centres, spreading points and
    /// drawing edges half a chunk either way.
    /// </summary>
    public float chunkSize;
    public drawDistSetting noDistTerrainDrawSetting;
    public drawDistSetting minDrawSetting, maxDrawSetting;
    /// <summary>
    /// Snap step for posID; two pois whose positions snap to the same cell share one entry, and
    /// only the first is kept.
    /// </summary>
    public float round;
    public float alignMaxRadiusMultiplier;
    /// <summary>
    /// Fraction of the half chunk left empty at the edges when GenChunk lays out its grid.
    /// </summary>
    public float margin;
    /// <summary>
    /// Probability that a grid point becomes a candidate, compared with a seeded NextDouble.
    /// </summary>
    public float chance;
    /// <summary>
    /// Jitter as a fraction of the grid step, applied in both directions on x and z.
    /// </summary>
    public float tollas;
    /// <summary>
    /// Target points per chunk; the grid side is round(sqrt(count)), so 10 gives a 3x3 grid of 9.
    /// </summary>
    public int count;
    public float placeDistance, lodDistance, removeDistance;

    //StartHouse
    public bool placeStartHouse;
    public itemdatabase.b startHouseType;
    public Transform startHousePos;
    public bool startHouseStarted;

    /// <summary>
    /// Saved state keyed by posID; entries are removed once a matching poi is registered, so each
    /// is applied only once.
    /// </summary>
    public Dictionary<Vector3d, save_poi> poisFromSave = new Dictionary<Vector3d, save_poi>();
    public Dictionary<Vector3d, chunkClass> chunks = new Dictionary<Vector3d, chunkClass>();
    public List<Vector3d> ppos = new List<Vector3d>();
    public List<Vector3d> chunksNeeded = new List<Vector3d>();
    /// <summary>
    /// Pulls the outermost grid points just inside the margin band.
    /// </summary>
    private double inset = 0.1;
    public List<Vector3d> poiToPlace = new List<Vector3d>();
    /// <summary>
    /// Chunks already generated that hold no poi yet, so Upd does not generate them again; AddPoi
    /// removes a chunk once a poi lands in it, and a chunk that yields none stays listed.
    /// </summary>
    public List<Vector3d> tempChunk = new List<Vector3d>();
    private Vector3d currentPos, currentChunk;
    private double currentDist;
    private bool remove;
    private float drawLerp;
    private bool stop;

    private save_poi currentPoiSave;

    /// <summary>
    /// Takes the saved dictionary for this index only when every link down to it exists; otherwise
    /// the empty dictionary is kept.
    /// </summary>
    public void FStart(mapSettingScript _mapSetting, int _index) {
        mapSetting = _mapSetting;
        index = _index;
        if (savedatascript.s != null && savedatascript.s.data != null && savedatascript.s.data.pois != null && index < savedatascript.s.data.pois.Length && savedatascript.s.data.pois[index] != null) {
            poisFromSave = savedatascript.s.data.pois[index];
        }
    }

    /// <summary>
    /// Runs once; the flag is set before the placeStartHouse check, so a disabled start house also
    /// counts as started. Without a marker the house goes beside the middle of the nearest main
    /// road, and without a marker or roadgen nothing is placed.
    /// </summary>
    public void StartHouseStart() {
        if (startHouseStarted) {
            return;
        }
        startHouseStarted = true;
        if (!placeStartHouse) {
            return;
        }

        Vector3d _chosenPoint = Vector3d.zero;
        Vector3 _chosenRot = Vector3.zero;
        bool _ok = false;
        if (startHousePos == null) {
            if (roadgen != null) {
                // Roads must exist around the origin before AlignPosToRoad can find one.
                roadgen.Upd(Vector3d.zero);
                startHousePos = new GameObject().transform;
                startHousePos.name = "StartHousePos";
                _ok = AlignPosToRoad(Vector3d.zero, out _chosenPoint, out _chosenRot, true, true);
            }
        } else {
            _chosenPoint = mainscript.GlobalFromUnityPos(startHousePos.position);
            _chosenRot = startHousePos.eulerAngles;
            _ok = true;
        }
        if (_ok) {
            poiClass _poiClass = AddPoi(_chosenPoint, _chosenRot, startHouseType);
            Debug.Log("hasStartHouse: " + _chosenPoint.ToString());
            // The house is spawned at once, and the player moved to its PlayerStart, only for a
            // new game or a client spawning at the start.
            if (DataFromMenuScript.s.newgame || (!syncScript.IsHostOrSingle() && syncScript.GetSpawnType() == SteamP2PMenuHandlerScript.startSpawnType.atStart)) {
                Spawn(_poiClass);
                Transform _start = _poiClass.pobj.transform.Find("PlayerStart");
                if (_start != null && mainscript.s.player != null) {
                    mainscript.s.player.Teleport(_start.position, _start.eulerAngles);
                }
            }
            // Marking items as spawned keeps SpawnStuff from spawning random items later, while
            // spawnedFixed stays unchanged so fixed spawns still run.
            _poiClass.spawnedItems = true;
        }
    }

    public void SyncAll() {
        foreach (var _chunk in chunks) {
            foreach (var _poi in _chunk.Value.pois) {
                if (_poi.Value.pobj != null) {
                    _poi.Value.pobj.SyncAll();
                }
            }
        }
    }

    /// <summary>
    /// When the component is inactive, every spawned poi is saved and destroyed; Unity then treats
    /// the destroyed pobj as null, so Spawn recreates it and reloads the save on a later active
    /// pass.
    /// </summary>
    public void Upd(bool _moreFrame) {
        if (!isActiveAndEnabled) {
            foreach (var _chunk in chunks) {
                foreach (var _poi in _chunk.Value.pois) {
                    if (_poi.Value.pobj != null) {
                        _poi.Value.save = new save_poi(_poi.Value.pobj);
                        Destroy(_poi.Value.pobj.gameObject);
                    }
                }
            }
            return;
        } else {
            // Distances are lerped between the two draw settings by the user's draw distance; with
            // place 500 and 1500 at lerp 0.5, placeDistance is 1000.
            drawLerp = settingsscript.s.S.GetDrawDistanceLerp();
            if (settingsscript.s.S.GetDistantTerrain()) {
                placeDistance = Mathf.Lerp(minDrawSetting.placeDistance, maxDrawSetting.placeDistance, drawLerp);
                lodDistance = Mathf.Lerp(minDrawSetting.lodDistance, maxDrawSetting.lodDistance, drawLerp);
                removeDistance = Mathf.Lerp(minDrawSetting.removeDistance, maxDrawSetting.removeDistance, drawLerp);
            } else {
                placeDistance = noDistTerrainDrawSetting.placeDistance;
                lodDistance = noDistTerrainDrawSetting.lodDistance;
                removeDistance = noDistTerrainDrawSetting.removeDistance;
            }

            // Called every frame, but its own flag limits it to one run.
            StartHouseStart();
            ppos.Clear();
            chunksNeeded.Clear();
            // Collects each tracked position and the 3x3 chunks around it, without duplicates, as
            // the chunks needed this frame.
            foreach (var gs in mapSetting.genArounds) {
                currentPos = mainscript.GlobalFromUnityPos(gs.upos);
                ppos.Add(currentPos);
                for (int y = -1; y <= 1; y++) {
                    for (int x = -1; x <= 1; x++) {
                        currentChunk = mainscript.GetChunkPos(currentPos, x, y, chunkSize);
                        if (!chunksNeeded.Contains(currentChunk)) {
                            chunksNeeded.Add(currentChunk);
                        }
                    }
                }
            }
            // Only chunks neither registered nor pending are generated, so each chunk's candidates
            // are seeded once.
            foreach (var ch in chunksNeeded) {
                if (!chunks.ContainsKey(ch) && !tempChunk.Contains(ch)) {
                    tempChunk.Add(ch);
                    GenChunk(ch);
                }
            }

            AddPois();
            stop = false;
            // Spawn and removal pass; every distance is horizontal because y is zeroed.
            foreach (var _chunk in chunks) {
                foreach (var _poi in _chunk.Value.pois) {
                    if (_poi.Value.pobj == null) {
                        foreach (var pp in ppos) {
                            currentPos = _poi.Value.pos - pp;
                            currentPos.y = 0;
                            currentDist = currentPos.magnitude;
                            if (currentDist < lodDistance) {
                                Spawn(_poi.Value);
                                // With _moreFrame false only the search over positions ends and
                                // the pass goes on; with it true one spawn ends the whole pass for
                                // this call.
                                if (!_moreFrame) {
                                    break;
                                }
                                stop = true;
                                break;
                            }
                        }
                    } else {
                        // A spawned poi is removed only when every tracked position is beyond
                        // removeDistance; any position within itemSpawnDist also triggers item
                        // spawning and rope connection.
                        remove = true;
                        foreach (var pp in ppos) {
                            currentPos = _poi.Value.pos - pp;
                            currentPos.y = 0;
                            currentDist = currentPos.magnitude;
                            if (currentDist < removeDistance) {
                                remove = false;
                                if (currentDist < itemPlaceRemoveScript.s.itemSpawnDist) {
                                    if (!_poi.Value.spawnedItems || !_poi.Value.spawnedFixed) {
                                        _poi.Value.pobj.SpawnStuff(_poi.Value);
                                    }
                                    if (!_poi.Value.pobj.connectedRope) {
                                        _poi.Value.pobj.ConnectRope();
                                    }
                                }
                            }
                        }
                        // The state is saved before the object is destroyed so Spawn can restore
                        // it through save.Load.
                        if (remove && _poi.Value.pobj != null) {
                            _poi.Value.save = new save_poi(_poi.Value.pobj);
                            Destroy(_poi.Value.pobj.gameObject);
                        }
                    }
                    if (stop) {
                        break;
                    }
                }
                if (stop) {
                    break;
                }
            }

            // Debug drawing behind a settings flag: a tall line over each poi, a name label at a
            // height seeded from posID, pos and id so it stays put each frame, and two edges of
            // every chunk.
            if (kaposztaleves.s.settings.bacon) {
                foreach (var _chunk in chunks) {
                    foreach (var _poi in _chunk.Value.pois) {
                        deguScript.Line(_poi.Value.pos + Vector3d.up * 25, _poi.Value.pos + Vector3d.up * 20000, new Color(0.25f, 0.5f, 0.0f), 20);
                        deguScript.Text(_poi.Value.pos + Vector3d.up * new System.Random((_poi.Value.posID + _poi.Value.pos).GetHashCode() + _poi.Value.id).Next(1000, 4000), _poi.Value.poiName, new Color(0.7513577f, 1, 0), 2500f);
                    }
                }
                foreach (var _chunk in chunks) {
                    // Corner is the chunk key minus half a chunk in x and z; each chunk draws only
                    // its two edges from this corner, and neighbouring chunks draw the rest.
                    Vector3d corner = _chunk.Key + new Vector3d(-chunkSize, 0, -chunkSize) * 0.5;
                    Vector3d edgeXStart, edgeXEnd, edgeZStart, edgeZEnd;
                    edgeXStart = corner;
                    edgeXEnd = corner + Vector3.right * chunkSize;
                    edgeZStart = corner;
                    edgeZEnd = corner + Vector3.forward * chunkSize;
                    edgeXStart.y = terrainGen.Height(edgeXStart) + 125;
                    edgeXEnd.y = terrainGen.Height(edgeXEnd) + 125;
                    edgeZStart.y = terrainGen.Height(edgeZStart) + 125;
                    edgeZEnd.y = terrainGen.Height(edgeZEnd) + 125;
                    deguScript.Line(edgeXStart, edgeXEnd, new Color(1, 0.25f, 0.0f), 20);
                    deguScript.Line(edgeZStart, edgeZEnd, new Color(1, 0.25f, 0.0f), 20);
                }
            }
        }
    }

    /// <summary>
    /// A candidate waits in poiToPlace until roadgen reports roads done at its place; RemoveAt with
    /// i-- keeps the index on the next item.
    /// </summary>
    public void AddPois() {
        for (int i = 0; i < poiToPlace.Count; i++) {
            if (roadgen == null || roadgen.RoadsDoneAtPlace(poiToPlace[i])) {
                Vector3d _chosenPoint = poiToPlace[i];
                Vector3 _chosenRot = Vector3.zero;
                // Seeded from the candidate's own hash, so the type choice depends on the position
                // and not on processing order.
                System.Random r = new System.Random(_chosenPoint.GetHashCode());

                if (roadgen != null) {
                    AlignPosToRoad(poiToPlace[i], out _chosenPoint, out _chosenRot, false, false);
                }
                // Type ids 0 and 1 are never picked here.
                int _type = r.Next(2, itemdatabase.s.pois.Length);
                // Buildings with a terrain align script keep their y so the terrain is fitted to
                // them; others are set onto the terrain height.
                if (itemdatabase.s.Building(_type).GetComponentInChildren<terrainHeightAlignToBuildingScript>(true) == null) {
                    _chosenPoint.y = terrainGen.Height(_chosenPoint);
                }
                AddPoi(_chosenPoint, _chosenRot, _type);
                poiToPlace.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Finds the nearest point on nearby roads and places the poi 45 units from that point, facing
    /// along the road. Returns false with a zero rotation when no road is found.
    /// </summary>
    public bool AlignPosToRoad(Vector3d _gpos, out Vector3d _pos, out Vector3 _rot, bool _middle, bool _onlyMainRoad) {
        roadGenScript.roadClass _closeRoad = roadGenScript.NearestPointOnRoadBone(_gpos, roadgen.RoadsNear(_gpos, true, _onlyMainRoad), out _pos);
        _rot = Vector3.zero;
        if (_closeRoad != null) {
            Vector3d _roadPoint, _roadDir;
            Vector3d _newPos = _gpos;
            if (_middle) {
                // Middle mode anchors on the road's middle point and steps one unit from it along
                // the direction given by NearestPointOnRoadBone, on the side _gpos lies.
                _roadPoint = roadGenScript.NearestPointOnRoadBone(Vector3d.Lerp(_closeRoad.start, _closeRoad.end, 0.5f), _closeRoad, out _roadDir);
                _newPos = _roadPoint + Vector3d.Project(_gpos - _roadPoint, _roadDir).normalized;
            } else {
                double _endMargin = 10;
                _roadDir = _closeRoad.end - _closeRoad.start;
                _roadDir.y = 0;
                Vector3d _middlePoint = (_closeRoad.start + _closeRoad.end) * 0.5f;
                double _roadDist = _roadDir.magnitude;
                _middlePoint.y = _gpos.y;
                // This is the foot of the road middle on a line through _gpos parallel to the
                // road; the clamp below keeps the poi 10 units from either road end, so for a 100
                // long road an offset of 70 from the middle is cut to 40.
                _middlePoint = _gpos + Vector3d.Project(_middlePoint - _gpos, _roadDir);
                _newPos = _middlePoint + Vector3d.ClampMagnitude(_gpos - _middlePoint, _roadDist * 0.5f - _endMargin);
                _roadPoint = roadGenScript.NearestPointOnRoadBone(_newPos, _closeRoad);
            }
            // The offset from road to poi is made horizontal by giving the road point the poi's
            // height before subtracting.
            _roadDir = _roadPoint;
             _roadDir.y = _newPos.y;
            _roadDir = _newPos - _roadDir;
            _roadDir = _roadDir.normalized;
            _pos = _roadPoint + _roadDir * 45;
            // Looks back toward the road, then turns 90 degrees about y.
            _rot = (Quaternion.Euler(0, 90, 0) * Quaternion.LookRotation(-(Vector3)_roadDir)).eulerAngles;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lays a scale by scale grid over the chunk inside the margin, keeps each point with
    /// probability chance and jitters it; with chunkSize 1000, margin 0.1 and count 9, points sit
    /// near -450, 0 and 450 from the centre with a step of 500.
    /// </summary>
    public void GenChunk(Vector3d _chunk) {
        int scale = Mathf.RoundToInt(Mathf.Sqrt(count));
        if (scale < 1) {
            return;
        }
        Vector3d _chosenPoint = Vector3d.zero;
        double _chunkSz = chunkSize * 0.5f;
        double _step = _chunkSz;
        // With a single grid point the step falls back to half a chunk.
        if (scale - 1 != 0) {
            _step = chunkSize / (scale - 1);
        }
        for (int x = 0; x < scale; x++) {
            for (int y = 0; y < scale; y++) {
                // The x loop drives z and the y loop drives x; the grid covers the same points
                // either way.
                _chosenPoint.x = _chunk.x + Mathd.Lerp(-_chunkSz * (1 - margin) + inset, _chunkSz * (1 - margin) - inset, Mathd.InverseLerp(0, scale - 1, y));
                _chosenPoint.z = _chunk.z + Mathd.Lerp(-_chunkSz * (1 - margin) + inset, _chunkSz * (1 - margin) - inset, Mathd.InverseLerp(0, scale - 1, x));
                // Seeded from the grid point, so chance and jitter come out the same each time
                // this chunk is generated.
                System.Random r = new System.Random(_chosenPoint.GetHashCode());
                if (r.NextDouble() > chance) {
                    continue;
                }
                _chosenPoint.x += (r.NextDouble() - 0.5) * 2 * (tollas * _step);
                _chosenPoint.z += (r.NextDouble() - 0.5) * 2 * (tollas * _step);

                poiToPlace.Add(_chosenPoint);
            }
        }
    }

    public poiClass AddPoi(Vector3d _pos, Vector3 _rot, itemdatabase.b _poiType) {
        return AddPoi(_pos, _rot, (int)_poiType);
    }

    /// <summary>
    /// The chunk is taken from the final position, which road alignment may move out of the chunk
    /// that made the candidate. A posID already present returns the existing poi, ignoring the new
    /// position and type.
    /// </summary>
    public poiClass AddPoi(Vector3d _pos, Vector3 _rot, int _id) {
        Vector3d _chunk = mainscript.GetChunkPos(_pos, chunkSize);
        Vector3d _posID = mainscript.Snap(_pos, round);
        if (!chunks.ContainsKey(_chunk)) {
            chunks.Add(_chunk, new chunkClass());
            if (tempChunk.Contains(_chunk)) {
                tempChunk.Remove(_chunk);
            }
        }

        if (!chunks[_chunk].pois.ContainsKey(_posID)) {
            chunks[_chunk].pois.Add(_posID, new poiClass(_posID, _id, _pos, _rot, itemdatabase.s.Building(_id), alignMaxRadiusMultiplier));
        }

        // A saved entry overrides the new poi and marks its items and fixed spawns done, so they
        // are not spawned again.
        if (poisFromSave.TryGetValue(_posID, out currentPoiSave)) {
            currentPoiSave.Load(chunks[_chunk].pois[_posID]);
            chunks[_chunk].pois[_posID].spawnedItems = true;
            chunks[_chunk].pois[_posID].spawnedFixed = true;
            poisFromSave.Remove(_posID);
        }

        return chunks[_chunk].pois[_posID];
    }

    /// <summary>
    /// Instantiates the building at the poi's Unity position; rocks are seeded from the map seed,
    /// the posID hash and their index so they repeat for the same poi.
    /// </summary>
    public GameObject Spawn(poiClass _poi) {
        GameObject g = Instantiate(itemdatabase.s.Building(_poi.id), mainscript.UnityPosFromGlobal(_poi.pos), Quaternion.Euler(_poi.rot));
        randomRock[] r = g.GetComponentsInChildren<randomRock>();
        for (int i = 0; i < r.Length; i++) {
            r[i].FStart(mapSetting.seed + _poi.posID.GetHashCode() + i);
        }

        _poi.pobj = g.GetComponent<poiScript>();
        if (_poi.pobj == null) {
            Debug.Log("CLOG poiscript null: " + g.name, g);
            // Prefabs without a poiScript get one so the streaming code always has a pobj.
            _poi.pobj = g.AddComponent<poiScript>();
        }
        _poi.pobj.roadgen = roadgen;
        // roadgen is set before FStart, and saved state is loaded after it, once the child ids
        // exist.
        _poi.pobj.FStart(index, _poi.posID);
        if (_poi.save != null) {
            _poi.save.Load(_poi.pobj);
        }
        return g;
    }

    public List<poiClass> PoisNear(Vector3d _gpos) {
        return PoisNear(_gpos, 0);
    }

    /// <summary>
    /// Searches the 3x3 chunks around _gpos and keeps pois whose horizontal distance is below their
    /// align range plus _terrainTileSize; with a size of 0, pois without align scripts never match.
    /// </summary>
    public List<poiClass> PoisNear(Vector3d _gpos, float _terrainTileSize) {
        List<poiClass> result = new List<poiClass>();
        Vector3d _chunk, _distVect;
        chunkClass _ch;
        for (int y = -1; y <= 1; y++) {
            for (int x = -1; x <= 1; x++) {
                _chunk = mainscript.GetChunkPos(_gpos, x, y, chunkSize);
                if (chunks.TryGetValue(_chunk, out _ch)) {
                    foreach (var _p in _ch.pois) {
                        _distVect = _p.Value.pos - _gpos;
                        _distVect.y = 0;
                        if (_distVect.magnitude < _p.Value.maxAlignEffectRange + _terrainTileSize) {
                            result.Add(_p.Value);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Horizontal nearest poi; an empty list gives null, and ties keep the earlier one.
    /// </summary>
    public static poiClass NearestPoi(Vector3d _gpos, List<poiClass> _poiList) {
        poiClass _result = null;
        Vector3d _point;
        double _d = double.MaxValue;
        double _dist;
        for (int i = 0; i < _poiList.Count; i++) {
            _point = _poiList[i].pos;
            _point.y = _gpos.y;
            _dist = (_point - _gpos).magnitude;
            if (_dist < _d) {
                _d = _dist;
                _result = _poiList[i];
            }
        }
        return _result;
    }

    /// <summary>
    /// Picks the align point with the highest weight, where the weight eases from 0 at maxRadius
    /// toward 1 at minRadius; ties with a nonzero weight go to the closer one. No pois give height
    /// 0 and weight 0.
    /// </summary>
    public static terrainAlignValueClass TerrainAlignsValue(Vector3d _gpos, List<poiClass> _pois) {
        double _dist = double.MaxValue;
        double _d;
        double _h = 0, _bestLerp = 0;
        double _l;
        foreach (var _p in _pois) {
            foreach (var _align in _p.terrainAligns) {
                Vector3d _pos = _gpos;
                _pos.y = _align.gpos.y;
                _d = (_pos - _align.gpos).magnitude;
                // Example: minRadius 10, maxRadius 30, distance 20 gives InverseLerp 0.5, angle 0,
                // sine 0 and weight 0.5.
                _l = Mathd.InverseLerp(-1, 1, Mathd.Sin(Mathd.Lerp(-90, 90, Mathd.InverseLerp(_align.maxRadius, _align.minRadius, _d)) * Mathf.Deg2Rad));
                if (_l > _bestLerp || (_l != 0 && _l == _bestLerp && _d < _dist)) {
                    _bestLerp = _l;
                    _dist = _d;
                    _h = _align.gpos.y;
                    _ = _align.minRadius;
                }
            }
        }
        return new terrainAlignValueClass(_h, _bestLerp);
    }

    [System.Serializable]
    public class perBiomeClass {
        public List<poiGenClass> poisRoad;
        public List<poiGenClass> poisFar;
    }

    [System.Serializable]
    public class poiGenClass {
        public itemdatabase.b tipus;
        public float roadMinDist, roadMaxDist;
    }

    /// <summary>
    /// Pois of one chunk keyed by posID.
    /// </summary>
    [System.Serializable]
    public class chunkClass {
        public Dictionary<Vector3d, poiClass> pois = new Dictionary<Vector3d, poiClass>();
    }

    /// <summary>
    /// Holds a poi whether or not it is spawned; pobj is null while despawned and save carries its
    /// state between spawns.
    /// </summary>
    [System.Serializable]
    public class poiClass {
        public int id;
        public Vector3d posID, pos;
        public Vector3 rot;
        public poiScript pobj;

        public string poiName;
        public bool spawnedItems;
        public bool spawnedFixed;
        public save_poi save;
        public List<alignClass> terrainAligns = new List<alignClass>();
        public float maxAlignEffectRange;
        public List<quadClass> terrainHoleQuads = new List<quadClass>();
        public List<quadClass> noObjQuads = new List<quadClass>();

        /// <summary>
        /// Align and quad data come from the prefab, so terrain queries work before the building is
        /// spawned.
        /// </summary>
        public poiClass(Vector3d _posID, int _id, Vector3d _pos, Vector3 _rot, GameObject _prefab, float _alignMaxRadiusMultiplier) {
            poiName = _prefab.name;
            Construct(_posID, _id, _pos, _rot);
            UpdTerrainAligns(_prefab, _alignMaxRadiusMultiplier);
            UpdQuads(_prefab);
        }

        private void Construct(Vector3d _posID, int _id, Vector3d _pos, Vector3 _rot) {
            posID = _posID;
            id = _id;
            pos = _pos;
            rot = _rot;
        }

        /// <summary>
        /// maxAlignEffectRange ends as the largest range of the poi's align points, or 0 with none.
        /// </summary>
        private void UpdTerrainAligns(GameObject _prefab, float _alignMaxRadiusMultiplier) {
            maxAlignEffectRange = 0;
            foreach (var _a in _prefab.GetComponentsInChildren<terrainHeightAlignToBuildingScript>(true)) {
                alignClass _align = new alignClass(pos, rot, _a, _alignMaxRadiusMultiplier);
                if (maxAlignEffectRange < _align.maxEffectRange) {
                    maxAlignEffectRange = _align.maxEffectRange;
                }
                terrainAligns.Add(_align);
            }
        }

        /// <summary>
        /// Quads are sorted into terrain-hole and no-object lists; quads without four vertices are
        /// skipped.
        /// </summary>
        private void UpdQuads(GameObject _prefab) {
            foreach (var _q in _prefab.GetComponentsInChildren<POIQuadScript>(true)) {
                Vector3[] corners = _q.GetVertices();
                if (corners != null) {
                    quadClass _quad = new quadClass(pos, rot, corners);
                    if (_q.tip == POIQuadScript.quadType.terrainHole) {
                        terrainHoleQuads.Add(_quad);
                    } else if (_q.tip == POIQuadScript.quadType.noObj) {
                        noObjQuads.Add(_quad);
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class alignClass {
        public Vector3d gpos;
        public float minRadius, maxRadius, maxEffectRange;
        /// <summary>
        /// The align point is its local position rotated by the poi rotation; localPosition
        /// (3,0,4), scale x 5 and multiplier 2 give maxRadius 10 and maxEffectRange 15.
        /// </summary>
        public alignClass(Vector3d _pos, Vector3 _rot, terrainHeightAlignToBuildingScript _align, float _alignMaxRadiusMultiplier) {
            gpos = _pos + Quaternion.Euler(_rot) * _align.transform.localPosition;
            minRadius = _align.transform.localScale.x;
            maxRadius = minRadius * _alignMaxRadiusMultiplier;
            maxEffectRange = _align.transform.localPosition.magnitude + maxRadius;
        }
    }

    [System.Serializable]
    public class quadClass {
        public Vector3d[] corners;
        /// <summary>
        /// Corners arrive in the prefab's world space and are rotated and offset into global space
        /// like align points.
        /// </summary>
        public quadClass(Vector3d _pos, Vector3 _rot, Vector3[] _vertices) {
            corners = new Vector3d[_vertices.Length];
            for (int i = 0; i < corners.Length; i++) {
                corners[i] = _pos + Quaternion.Euler(_rot) * _vertices[i];
            }
        }

        /// <summary>
        /// True when any corner lies strictly inside the square of half-width _range around _gpos
        /// on x and z; a quad covering the square with no corner inside returns false.
        /// </summary>
        public bool InsideTile(Vector3d _gpos, double _range) {
            for (int i = 0; i < corners.Length; i++) {
                if (corners[i].x > _gpos.x - _range && corners[i].x < _gpos.x + _range && corners[i].z > _gpos.z - _range && corners[i].z < _gpos.z + _range) {
                    return true;
                }
            }
            return false;
        }
    }

    [System.Serializable]
    public class terrainAlignValueClass {
        /// <summary>
        /// Height of the winning align point and its weight from TerrainAlignsValue.
        /// </summary>
        public double height, lerp;
        public terrainAlignValueClass(double _height, double _lerp) {
            height = _height;
            lerp = _lerp;
        }
    }

    /// <summary>
    /// One set of place, lod and remove distances that Upd interpolates between.
    /// </summary>
    [System.Serializable]
    public struct drawDistSetting {
        public float placeDistance;
        public float lodDistance;
        public float removeDistance;
    }
}
