/*
 * Sets up a procedural map and streams it around tracked transforms. FStart stores the seed, seeds
 * the noise and starts every configured loader and generator through RestartMap. It then snaps
 * alignment transforms onto the terrain and spawns the single-player controller, whose body
 * transform becomes a point to generate around. Once started is set, Update runs one blocking pass
 * through UpdInstant and clears the loading state, then ticks the road, POI, object and terrain
 * generators and the thumbleweedMain entries each frame. CheckNull prunes destroyed entries from
 * genArounds and copies their positions into upos, which GetChunksNeeded and GetFirstGenAround
 * read. The static RoadsNear and POIsNear query the menu handler's current main map rather than
 * this instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;


public class mapSettingScript : MonoBehaviour
{
    /// <summary>
    /// Set by FStart; until then Update returns at once.
    /// </summary>
    public bool started = false;
    public bool restart = false;
    public gamemodesettingsscript.mapClass mapClass;
    public string imagePathHeight, imagePathColor;
    /// <summary>
    /// Stored by FStart, copied into NoiseS3D.seed and mixed into CoordSeed.
    /// </summary>
    public int seed;
    public bool useAsync = false;
    public bool useAsync2 = false;
    public GameObject singlePlayerPrefab;
    public Transform singlePlayerStart;
    public List<terrainGenScript> terrainGen;
    public List<terrainGenSettings> terrainGenSettings;
    public List<roadGenScript> roadGens;
    public List<poiGenScript> poiGens;
    public List<objGenScript> objGens;
    public List<dungeonGeneratorScript> dungeonGen;
    public List<thumbleweedMain> thumbleweeds;
    public List<Transform> startAlign;
    public bspOpenScript bspOpen;
    public imageMapLoadScript imageMapLoad;

    [System.Serializable]
    public class genAround
    {
        public Transform t;
        public Vector3 upos;

        public genAround(Transform _t)
        {
            t = _t;
        }
    }

    /// <summary>
    /// Must exist before AddGenAround or CheckNull run; FStart creates it when it is null.
    /// </summary>
    public List<genAround> genArounds;


    public bool newGame = false;
    /// <summary>
    /// Set after the first started Update has run UpdInstant, so that blocking pass happens only
    /// once.
    /// </summary>
    public bool firstRun = false;

    public void SyncAll()
    {
    }

    void CheckNull()
    {
        // Removing at i and stepping i back revisits the element that shifted into slot i; Unity's
        // overloaded null check also catches transforms whose objects were destroyed.
        for (int i = 0; i < genArounds.Count; i++)
        {
            if (genArounds[i].t == null)
            {
                genArounds.RemoveAt(i);
                i--;
            }
            else
            {
                genArounds[i].upos = genArounds[i].t.position;
            }
        }
    }

    /// <summary>
    /// For each tracked transform, adds a square of chunk positions with offsets from -_edge/2 to
    /// _edge/2 on both axes, using integer division. An _edge of 3 gives 3 by 3 = 9 chunks and an
    /// _edge of 4 gives 5 by 5 = 25. Squares from several transforms can overlap and leave
    /// duplicates, and with no tracked transforms the result is empty.
    /// </summary>
    public List<Vector3d> GetChunksNeeded(float _chunkSize, int _edge)
    {
        List<Vector3d> r = new List<Vector3d>();
        for (int i = 0; i < genArounds.Count; i++)
        {
            for (int j = -_edge / 2; j <= _edge / 2; j++)
            {
                for (int k = -_edge / 2; k <= _edge / 2; k++)
                {
                    r.Add(mainscript.GetChunkPos(genArounds[i].upos, k, j, _chunkSize));
                }
            }
        }
        // Sorting by squared distance to the first tracked transform's global position puts the
        // nearest chunks first.
        if (genArounds.Count > 0)
        {
            var orderTo = mainscript.GlobalFromUnityPos(genArounds[0].upos);
            r = r.OrderBy(x => (x - orderTo).sqrMagnitude).ToList();
        }
        return (r);
    }

    /// <summary>
    /// Returns the first tracked transform's global position, or Vector3d.zero when nothing is
    /// tracked.
    /// </summary>
    public Vector3d GetFirstGenAround()
    {
        if (genArounds.Count > 0)
        {
            return mainscript.GlobalFromUnityPos(genArounds[0].upos);
        }
        else
        {
            return Vector3d.zero;
        }
    }

    public void FStart(int _seed, bool _newGame)
    {
        started = true;
        seed = _seed;
        newGame = _newGame;
        if (genArounds == null)
        {
            genArounds = new List<genAround>();
        }
        // The noise seed is set before RestartMap, so generators started there see this map's
        // seed.
        NoiseS3D.seed = seed;
        RestartMap();

        // Runs after RestartMap, so the first terrain generator's setting has already been started
        // when UnityPosAt maps each alignment transform onto the terrain.
        if (startAlign != null)
        {
            if (terrainGen != null)
            {
                if (terrainGen.Count > 0)
                {
                    foreach (var a in startAlign)
                    {
                        a.position = terrainGen[0].setting.UnityPosAt(a.position);
                    }
                }
            }
        }

        if (singlePlayerPrefab != null)
        {
            if (singlePlayerStart != null)
            {
                mainscript.s.player = Instantiate(singlePlayerPrefab, singlePlayerStart.position, Quaternion.Euler(0, -90, 0)).GetComponent<fpscontroller>();
            }
            else
            {
                mainscript.s.player = Instantiate(singlePlayerPrefab, Vector3.zero, Quaternion.Euler(0, -90, 0)).GetComponent<fpscontroller>();
            }
            mainscript.s.player.input = mainScript2.s.inp;
            mainscript.s.player.FStart();
            // The -90 degree spawn rotation is replaced by identity after the controller's FStart;
            // facing comes from BodyRot instead, taking the start transform's yaw or zero.
            mainscript.s.player.transform.rotation = Quaternion.Euler(0, 0, 0);
            if (singlePlayerStart != null)
            {
                mainscript.s.player.BodyRot.eulerAngles = new Vector3(0, singlePlayerStart.eulerAngles.y, 0);
            }
            else
            {
                mainscript.s.player.BodyRot.eulerAngles = new Vector3(0, 0, 0);
            }
            // A joining client whose spawn type is Host is teleported to the host's position from
            // the menu data, moved 0.5 units in a random horizontal direction.
            if (DataFromMenuScript.s.multi)
            {
                if (!syncScript.IsHostOrSingle())
                {
                    if (syncScript.GetSpawnType() == SteamP2PMenuHandlerScript.startSpawnType.Host)
                    {
                        Vector2 randomCirclePos = UnityEngine.Random.insideUnitCircle.normalized;
                        Vector3 randomSpawnDiff = new Vector3(randomCirclePos.x, 0, randomCirclePos.y) * 0.5f;
                        mainscript.s.player.Teleport(mainscript.UnityPosFromGlobal(DataFromMenuScript.s.multiHostPos) + randomSpawnDiff);
                    }
                }
            }
            // Registering the body transform makes the player a point that chunks are generated
            // around.
            AddGenAround(mainscript.s.player.BodyRot);
        }

        mainscript.s.SettingsRefreshed();
    }

    /// <summary>
    /// Starts the loaders and generators in a fixed order: bspOpen, imageMapLoad, terrain settings,
    /// terrain generators, dungeons, roads, POIs and objects. POI and object generators also
    /// receive their list index, and thumbleweedMain entries only get their index assigned. Any
    /// list that is null is skipped.
    /// </summary>
    public void RestartMap()
    {
        if (bspOpen != null)
        {
            bspOpen.Load(pathscript.mapPath(), mapClass.map.mapName, newGame);
        }

        if (imageMapLoad != null)
        {
            imageMapLoad.Load(imagePathHeight, imagePathColor, mapClass);
        }

        if (terrainGenSettings != null)
        {
            for (int i = 0; i < terrainGenSettings.Count; i++)
            {
                terrainGenSettings[i].FStart(this);
            }
        }

        if (terrainGen != null)
        {
            for (int i = 0; i < terrainGen.Count; i++)
            {
                terrainGen[i].FStart(this);
            }
        }

        if (dungeonGen != null)
        {
            for (int i = 0; i < dungeonGen.Count; i++)
            {
                dungeonGen[i].FStart(this);
            }
        }

        if (roadGens != null)
        {
            for (int i = 0; i < roadGens.Count; i++)
            {
                roadGens[i].FStart(this);
            }
        }
        if (poiGens != null)
        {
            for (int i = 0; i < poiGens.Count; i++)
            {
                poiGens[i].FStart(this, i);
            }
        }
        if (objGens != null)
        {
            for (int i = 0; i < objGens.Count; i++)
            {
                objGens[i].FStart(this, i);
            }
        }
        if (thumbleweeds != null)
        {
            for (int i = 0; i < thumbleweeds.Count; i++)
            {
                thumbleweeds[i].index = i;
            }
        }
    }

    public void AddGenAround(Transform _t)
    {
        genArounds.Add(new genAround(_t));
    }

    /// <summary>
    /// One full generation pass, run by Update on its first started frame. It refreshes tracked
    /// positions, then calls the POI, road, POI again, object and terrain updates, passing false
    /// where Update passes true. It finishes with itemPlaceRemoveScript.Upd and
    /// savedatascript.LoadPlayerSit.
    /// </summary>
    public void UpdInstant()
    {
        CheckNull();

        if (poiGens != null)
        {
            for (int i = 0; i < poiGens.Count; i++)
            {
                poiGens[i].Upd(false);
            }
        }
        if (roadGens != null)
        {
            for (int i = 0; i < roadGens.Count; i++)
            {
                roadGens[i].Upd(false);
            }
        }
        if (poiGens != null)
        {
            for (int i = 0; i < poiGens.Count; i++)
            {
                poiGens[i].Upd(false);
            }
        }
        if (objGens != null)
        {
            for (int i = 0; i < objGens.Count; i++)
            {
                objGens[i].Upd(false);
            }
        }
        if (terrainGen != null)
        {
            for (int i = 0; i < terrainGen.Count; i++)
            {
                terrainGen[i].Upd();
            }
        }

        itemPlaceRemoveScript.s.Upd();
        savedatascript.s.LoadPlayerSit();
    }

    void Update()
    {
        if (!started)
        {
            return;
        }


        CheckNull();
        // The first frame finishes the blocking pass before the load state is switched off through
        // DataFromMenuScript.
        if (!firstRun)
        {
            UpdInstant();
            DataFromMenuScript.s.SetLoad(false);
            firstRun = true;
        }

        if (roadGens != null)
        {
            for (int i = 0; i < roadGens.Count; i++)
            {
                roadGens[i].Upd(true);
            }
        }
        if (poiGens != null)
        {
            for (int i = 0; i < poiGens.Count; i++)
            {
                poiGens[i].Upd(true);
            }
        }
        if (objGens != null)
        {
            for (int i = 0; i < objGens.Count; i++)
            {
                objGens[i].Upd(true);
            }
        }
        if (terrainGen != null)
        {
            for (int i = 0; i < terrainGen.Count; i++)
            {
                terrainGen[i].Upd();
            }
        }
        if (thumbleweeds != null)
        {
            for (int i = 0; i < thumbleweeds.Count; i++)
            {
                thumbleweeds[i].Upd();
            }
        }
    }

    public int CoordSeed(Vector3d _coord)
    {
        // Delegates to the Vector3 overload after the cast.
        return (CoordSeed((Vector3)_coord));
    }

    /// <summary>
    /// Adds the coordinate's hash to the map seed; int addition wraps on overflow in C#'s default
    /// unchecked context, so the same seed and coordinate give the same value.
    /// </summary>
    public int CoordSeed(Vector3 _coord)
    {
        return seed + _coord.GetHashCode();
    }

    /// <summary>
    /// Gathers the roads near a global position from every road generator of the current main map,
    /// skipping null or empty results; returns an empty list when none are found.
    /// </summary>
    public static List<roadGenScript.roadClass> RoadsNear(Vector3d _gpos)
    {
        List<roadGenScript.roadClass> roads = new List<roadGenScript.roadClass>();
        if (menuhandler.s.currentMainMap.roadGens != null)
        {
            for (int i = 0; i < menuhandler.s.currentMainMap.roadGens.Count; i++)
            {
                var r = menuhandler.s.currentMainMap.roadGens[i].RoadsNear(_gpos, false, false);
                if (r != null)
                {
                    if (r.Count > 0)
                    {
                        roads.AddRange(r);
                    }
                }
            }
        }
        return roads;
    }
    /// <summary>
    /// Gathers the POIs near a global position from every POI generator of the current main map,
    /// skipping null results.
    /// </summary>
    public static List<poiGenScript.poiClass> POIsNear(Vector3d _gpos, float _tileSize)
    {
        List<poiGenScript.poiClass> pois = new List<poiGenScript.poiClass>();
        if (menuhandler.s.currentMainMap.poiGens != null)
        {
            for (int i = 0; i < menuhandler.s.currentMainMap.poiGens.Count; i++)
            {
                var r = menuhandler.s.currentMainMap.poiGens[i].PoisNear(_gpos, _tileSize);
                if (r != null)
                {
                    pois.AddRange(r);
                }
            }
        }
        return pois;
    }
}
