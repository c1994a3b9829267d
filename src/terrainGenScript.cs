/*
 * Streams terrain tiles around every position in mapSetting.genArounds and builds their meshes
 * from heights and colours supplied by terrainGenSettings. FStart must run first: it lerps draw
 * distance, tile size and resolution between the min and max settings, builds shared index and UV
 * buffers, and lists tile offsets inside the draw distance, nearest first. Upd is called from
 * outside once per frame. With useAsync2 it starts DoCheckAndGen on a worker thread, which queues
 * mesh data in toGen, and then places one queued tile or removes one stale tile on alternate
 * calls. Otherwise it alternates DoPlace and DoRemove and refreshes the needed and stale lists
 * every ninth call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

public class terrainGenScript : MonoBehaviour
{
    /// <summary>
    /// Replaced by each FStart and cancelled in OnDisable and OnApplicationQuit.
    /// </summary>
    private CancellationTokenSource token;

    /// <summary>
    /// Assigned to every tile GameObject that PlaceMesh creates.
    /// </summary>
    public int layer;
    public mapSettingScript mapSetting;
    public terrainGenSettings setting;

    /// <summary>
    /// One end of the quality range; FStart blends minDrawDist and maxDrawDist by the draw-distance
    /// lerp value from the settings.
    /// </summary>
    [Serializable]
    public struct drawDistSetting
    {
        public float drawDistance;
        public float tileSize;
        public int resolution;
    }

    public drawDistSetting minDrawDist;
    public drawDistSetting maxDrawDist;

    public Material material;
    public bool isDistantTerrain;
    /// <summary>
    /// Material values for distant terrain, blended between the min and max entries in the same way
    /// as drawDistSetting.
    /// </summary>
    [Serializable]
    public struct distantPushDown
    {
        public float near;
        public float far;
        public float amount;
    }

    public distantPushDown maxDrawDistPushDown;
    public distantPushDown minDrawDistPushDown;

    public bool hasCollider;
    public bool destroyMesh;

    /// <summary>
    /// When set, heights are blended toward nearby roads, and DoPlace holds back a coordinate until
    /// every road generator reports that it is done there.
    /// </summary>
    public bool roadAffectsThis;
    /// <summary>
    /// When set, heights follow nearby POI alignment values, and POI hole quads cut openings in the
    /// tile mesh.
    /// </summary>
    public bool poiAffectsThis;

    public UnityEngine.Rendering.ReflectionProbeUsage reflection;
    public UnityEngine.Rendering.ShadowCastingMode shadow;

    public string terrainName;
    public int seed;

    public Transform parent;
    public List<Vector3d> request;

    /// <summary>
    /// Placed tiles keyed by their global tile coordinate; PlaceMesh adds entries and Remove takes
    /// them out.
    /// </summary>
    public Dictionary<Vector3d, newTerrainTileScript> terrains;

    /// <summary>
    /// Offsets from a snapped centre, sorted by distance so that the nearest tiles are queued
    /// first.
    /// </summary>
    public List<Vector3> sampleCoords;

    /// <summary>
    /// Rebuilt from scratch by CheckPlace on each refresh; CheckRemove compares terrains against
    /// it.
    /// </summary>
    public List<Vector3d> coordsNeeded;
    /// <summary>
    /// Filled by CheckRemove and drained one entry per DoRemove call.
    /// </summary>
    public List<Vector3d> coordsToRemove;

    public int tileDist;
    public int tileBorderSize;
    public int tileCount;
    public float drawDistance;
    public float tileSize;
    public int resolution;

    private Vector3 coordsOffset;
    private Vector3d currentp;

    /// <summary>
    /// Counts down from 8; it picks place or remove by parity and triggers a list refresh when it
    /// drops below zero.
    /// </summary>
    private int frameCountdown;

    /// <summary>
    /// Volatile because the worker thread clears it while Upd reads it; it keeps a second
    /// DoCheckAndGen pass from starting while one is still running.
    /// </summary>
    private volatile bool running;
    /// <summary>
    /// Flips on every async2 Upd, so placing and removing take turns frame by frame.
    /// </summary>
    private bool placeTurn;
    // Held by the worker thread and by Upd while either touches the tile lists and buffers.
    private object genLock = new object();

    /// <summary>
    /// Draw distance that FStart was last built with; any difference from the current setting
    /// triggers Restart.
    /// </summary>
    private float lastDrawDistance;

    [Serializable]
    public struct tileData
    {
        public Vector3d coord;
        public smesh mesh;
    }

    /// <summary>
    /// Finished mesh data waiting for the main thread, placed one entry per turn from the front.
    /// </summary>
    public List<tileData> toGen;

    private System.Random rnd = new System.Random();

    [Serializable]
    public struct smesh
    {
        public Vector3[] v;
        public int[] t;
        public Vector2[] u;
        public Vector3[] n;
        public Color[] c;
    }

    public bool skipThisCoord;

    /// <summary>
    /// Half-tile shift that centres a tile's vertex grid on its coordinate.
    /// </summary>
    private Vector3 offset;
    public float vertexDist;
    public int vertexNum;
    private int triangleNum;

    /// <summary>
    /// Scratch indices shared by FStart and GenerateTileMesh.
    /// </summary>
    private int i, i2, d, d2;

    private Vector3 currentPos;

    private int vertexNum2;
    private int triangleNum2;

    /// <summary>
    /// Interior buffers of resolution × resolution vertices, reused for every tile;
    /// GenerateTileMesh hands back copies of v, n and c.
    /// </summary>
    private Vector3[] v;
    private int[] t;
    private Vector3[] n;
    private Vector2[] u;
    private Color[] c;

    /// <summary>
    /// Bordered grid with one extra ring of vertices, used only to compute normals that match
    /// across tile edges.
    /// </summary>
    private Vector3[] v2;
    private int[] t2;
    private Vector3[] n2;

    private Vector3 triangleNormal;
    private Vector3 vertexA;
    private Vector3 vertexB;
    private Vector3 vertexC;
    private Vector3d currentGPos;

    private newTerrainTileScript terrain;

    private double ASD;
    private int ASD2;
    private newTerrainTileScript _ctile;

    /// <summary>
    /// When the component is inactive or distant terrain is switched off, emptying coordsNeeded
    /// makes CheckRemove mark every tile, and then one of them is removed per call.
    /// </summary>
    public void Upd()
    {
        if (!isActiveAndEnabled || (isDistantTerrain && !settingsscript.s.S.GetDistantTerrain()))
        {
            lock (genLock)
            {
                coordsNeeded.Clear();
                CheckRemove();
                DoRemove();
            }
            return;
        }

        // The floats are compared exactly, so any change of the setting rebuilds all tiles.
        if (lastDrawDistance != settingsscript.s.S.FDrawDistance)
        {
            lock (genLock)
            {
                Restart();
            }
        }

        if (mapSetting.useAsync2)
        {
            lock (genLock)
            {
                // Only one tile is placed per turn, which spreads the GameObject and Mesh creation
                // over frames.
                if (placeTurn)
                {
                    if (toGen.Count > 0)
                    {
                        Debug.Log(toGen[0].coord.y);
                        PlaceMesh(toGen[0].coord, toGen[0].mesh);
                        toGen.RemoveAt(0);
                    }
                }
                else
                {
                    DoRemove();
                }
            }
            placeTurn = !placeTurn;

            // A new worker pass starts only after the previous one has set running back to false.
            if (!running)
            {
                running = true;
                CheckAndGen();
            }
        }
        else
        {
            // Even countdown values place a tile and odd ones remove a stale tile.
            if (frameCountdown % 2 == 0)
            {
                DoPlace();
            }
            else
            {
                DoRemove();
            }

            frameCountdown--;
            if (frameCountdown < 0)
            {
                // Reset to 8, so the lists are refreshed once every nine calls.
                frameCountdown = 8;
                CheckPlace();
                CheckRemove();
            }
        }
    }

    /// <summary>
    /// Async void that returns to Upd at the first await; DoCheckAndGen clears running itself when
    /// it ends.
    /// </summary>
    private async void CheckAndGen()
    {
        await Task.Run(() =>
        {
            DoCheckAndGen();
        });
    }

    /// <summary>
    /// Runs on a worker thread and reads the same lists that Upd changes on the main thread, each
    /// side holding genLock while it touches them (here one tile at a time, and the list may have
    /// been emptied in between). Only mesh data is built here; GameObjects are made later in
    /// PlaceMesh on the main thread.
    /// </summary>
    private void DoCheckAndGen()
    {
        // The lists are refreshed under the lock before generating, so that Upd never sees them
        // half rebuilt.
        lock (genLock)
        {
            CheckPlace();
            CheckRemove();
        }

        for (int i = 0; i < coordsNeeded.Count; i++)
        {
            lock (genLock)
            {
                // Skips coordinates that are already placed or already queued, so that repeated
                // passes do not generate the same tile twice.
                if (i < coordsNeeded.Count && !terrains.ContainsKey(coordsNeeded[i]) && !ToGenContains(coordsNeeded[i]))
                {
                    tileData _t = new tileData();
                    _t.coord = coordsNeeded[i];
                    _t.mesh = GenerateTileMesh(coordsNeeded[i]);
                    toGen.Add(_t);
                }
            }
        }
        // Lets the next Upd start a fresh pass.
        running = false;
    }

    /// <summary>
    /// Linear scan that compares the coordinate components one by one.
    /// </summary>
    private bool ToGenContains(Vector3d _coord)
    {
        for (int i = 0; i < toGen.Count; i++)
        {
            if (toGen[i].coord.x == _coord.x && toGen[i].coord.y == _coord.y && toGen[i].coord.z == _coord.z)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Places at most one new tile per call, because Tile returns true once it has started a tile.
    /// A coordinate that any road generator has not finished is skipped and tried again on a later
    /// call.
    /// </summary>
    private void DoPlace()
    {
        for (int i = 0; i < coordsNeeded.Count; i++)
        {
            skipThisCoord = false;
            if (roadAffectsThis && setting.mapSetting.roadGens != null)
            {
                for (int i2 = 0; i2 < setting.mapSetting.roadGens.Count; i2++)
                {
                    if (!setting.mapSetting.roadGens[i2].RoadsDoneAtPlace(coordsNeeded[i]))
                    {
                        skipThisCoord = true;
                    }
                }    
            }

            if (!skipThisCoord)
            {
                if (Tile(coordsNeeded[i], false, mapSetting.useAsync))
                {
                    break;
                }   
            }
        }
    }

    /// <summary>
    /// Removes a single tile per call, in the order CheckRemove listed them.
    /// </summary>
    private void DoRemove()
    {
        if (coordsToRemove.Count > 0)
        {
            Remove(coordsToRemove[0]);
            coordsToRemove.RemoveAt(0);
        }
    }

    /// <summary>
    /// For each genAround, the position is snapped to the tileSize grid with y flattened to 0, and
    /// every sample offset is added to it. Overlapping genArounds can add the same coordinate more
    /// than once.
    /// </summary>
    private void CheckPlace()
    {
        coordsNeeded.Clear();

        foreach (mapSettingScript.genAround gen in mapSetting.genArounds)
        {
            currentp = mainscript.Snap(mainscript.GlobalFromUnityPos(gen.upos), tileSize);
            currentp.y = 0;

            foreach (Vector3 coord in sampleCoords)
            {
                coordsNeeded.Add(currentp + coord);
            }
        }
    }

    /// <summary>
    /// Marks every placed tile whose key is not in coordsNeeded. Contains is a linear search, so
    /// the cost grows with tiles × needed coordinates.
    /// </summary>
    private void CheckRemove()
    {
        coordsToRemove.Clear();

        foreach (KeyValuePair<Vector3d, newTerrainTileScript> item in terrains)
        {
            if (!coordsNeeded.Contains(item.Key))
            {
                coordsToRemove.Add(item.Key);
            }
        }
    }

    public void Restart()
    {
        FStart(mapSetting);
    }

    /// <summary>
    /// Rebuilds all derived sizes and buffers and destroys the existing tiles and their parent. Any
    /// tile data still in the old toGen is dropped along with the list.
    /// </summary>
    public void FStart(mapSettingScript _mapSetting)
    {
        token = new CancellationTokenSource();

        lastDrawDistance = settingsscript.s.S.FDrawDistance;
        // A value of 0 selects the min settings and 1 the max settings.
        float _t = settingsscript.s.S.GetDrawDistanceLerp();

        if (isDistantTerrain && material != null)
        {
            material.SetFloat("_FarDist", Mathf.Lerp(minDrawDistPushDown.far, maxDrawDistPushDown.far, _t));
            material.SetFloat("_NearDist", Mathf.Lerp(minDrawDistPushDown.near, maxDrawDistPushDown.near, _t));
            material.SetFloat("_Amount", Mathf.Lerp(minDrawDistPushDown.amount, maxDrawDistPushDown.amount, _t));
        }

        // Example: tileSize from 100 to 200 with _t 0.5 gives 150.
        drawDistance = Mathf.Round(Mathf.Lerp(minDrawDist.drawDistance, maxDrawDist.drawDistance, _t));
        tileSize = Mathf.Round(Mathf.Lerp(minDrawDist.tileSize, maxDrawDist.tileSize, _t));
        resolution = Mathf.RoundToInt(Mathf.Lerp(minDrawDist.resolution, maxDrawDist.resolution, _t));

        coordsNeeded = new List<Vector3d>();
        coordsToRemove = new List<Vector3d>();
        toGen = new List<tileData>();

        mapSetting = _mapSetting;

        if (terrains != null)
        {
            foreach (KeyValuePair<Vector3d, newTerrainTileScript> item in terrains)
            {
                if (item.Value != null)
                    Destroy(item.Value.gameObject);
            }
        }

        terrains = new Dictionary<Vector3d, newTerrainTileScript>();

        if (parent != null)
        {
            Destroy(parent.gameObject);
        }

        parent = new GameObject().transform;
        parent.gameObject.name = terrainName + "Parent";

        seed = mapSetting.seed;

        // With tileSize 100 this is (-50, 0, -50), so the vertex grid spans ±50 around the tile
        // coordinate.
        offset = new Vector3(-1f, 0f, -1f) * tileSize * 0.5f;

        // Example: resolution 5 and tileSize 100 give 25 vertices spaced 25 apart. A resolution of
        // 1 would make the spacing infinite.
        vertexNum = resolution * resolution;
        vertexDist = tileSize / (resolution - 1);

        // Two triangles of three indices per cell: resolution 5 gives 4·4·6 = 96.
        triangleNum = (resolution - 1) * (resolution - 1) * 2 * 3;

        // The bordered grid has one extra vertex on each side: resolution 5 gives 7·7 = 49
        // vertices and 6·6·6 = 216 indices.
        vertexNum2 = (resolution + 2) * (resolution + 2);

        triangleNum2 = (resolution + 1) * (resolution + 1) * 2 * 3;

        v = new Vector3[vertexNum];
        u = new Vector2[vertexNum];
        n = new Vector3[vertexNum];
        c = new Color[vertexNum];

        t = new int[triangleNum];

        v2 = new Vector3[vertexNum2];
        n2 = new Vector3[vertexNum2];

        t2 = new int[triangleNum2];

        d = 0; d2 = 0;

        // A single pass over the bordered grid, x and z from -1 to resolution, fills both index
        // buffers and the interior UVs.
        for (int z = -1; z < resolution+1; z++)
        {
            for (int x = -1; x < resolution+1; x++)
            {
                // Bordered index: (x, z) = (-1, -1) maps to 0 and (0, 0) maps to resolution+3.
                i2 = x+1 + (z+1) * (resolution+2);

                // Only cells whose right and upper neighbours exist in the bordered grid get a
                // quad.
                if (x < resolution && z < resolution)
                {
                    // Each quad is split as (i, up, up-right) and (up-right, right, i), the same
                    // winding as t below.
                    t2[d2] = i2;
                    t2[d2 + 1] = i2 + resolution+2;
                    t2[d2 + 2] = i2 + resolution+2 + 1;
                    t2[d2 + 3] = i2 + resolution+2 + 1;
                    t2[d2 + 4] = i2 + 1;
                    t2[d2 + 5] = i2;

                    d2 += 6;
                }

                if (x >= 0 && x < resolution && z >= 0 && z < resolution)
                {
                    i = x + z * (resolution);

                    // UVs run from 0 to 1 across the interior grid.
                    u[i] = new Vector2((float)x / (resolution - 1), (float)z / (resolution - 1));
                    
                    if (x < resolution-1 && z < resolution-1)
                    {
                        t[d] = i;
                        t[d + 1] = i + resolution;
                        t[d + 2] = i + resolution + 1;
                        t[d + 3] = i + resolution + 1;
                        t[d + 4] = i + 1;
                        t[d + 5] = i;

                        d += 6;
                    }
                }
            }   
        }

        sampleCoords = new List<Vector3>();

        // Example: drawDistance 450 and tileSize 100 give tileDist 5, an 11 × 11 square and 121
        // candidate offsets.
        tileDist = Mathf.CeilToInt(drawDistance / tileSize);
        tileBorderSize = (tileDist * 2) + 1;

        tileCount = tileBorderSize * tileBorderSize;

        // Shifts the tile grid so tile (tileDist, tileDist) lands on the origin. With tileDist 2
        // and tileSize 10, tileBorderSize is 5 and the offset is -20, so x runs -20..20 in steps
        // of 10.
        coordsOffset = new Vector3(-1f, 0f, -1f) * ((tileBorderSize * tileSize) * 0.5f - tileSize * 0.5f);

        for (int z = 0; z < tileBorderSize; z++)
        {
            for (int x = 0; x < tileBorderSize; x++)
            {
                Vector3 v = new Vector3(x, 0f, z) * tileSize + coordsOffset;

                // Only offsets within drawDistance of the centre are kept, which trims the square
                // to a disc.
                if (v.magnitude <= drawDistance)
                {
                    sampleCoords.Add(v);
                }
            }
        }

        sampleCoords = sampleCoords.OrderBy(x => x.magnitude).ToList();
    }

    /// <summary>
    /// Returns false only when the tile already exists and regeneration was not asked for.
    /// Otherwise any existing tile is removed and true is returned, even though the async tile may
    /// not be placed yet.
    /// </summary>
    private bool Tile(Vector3d _gpos, bool _regenIfExists, bool _async)
    {
        if (!_regenIfExists && terrains.ContainsKey(_gpos))
        {
            return false;
        }

        Remove(_gpos);

        if (_async)
        { TileAsync(_gpos); }
        else
        { Tile(_gpos); }

        return true;
    }

    /// <summary>
    /// GenerateTileMeshAsync contains no await, so the mesh is built synchronously on the calling
    /// thread and PlaceMesh follows on that same thread.
    /// </summary>
    private async void TileAsync(Vector3d _gpos)
    {
        Task<smesh> t = GenerateTileMeshAsync(_gpos);
        await t;
        PlaceMesh(_gpos, t.Result);
    }

    private async Task<smesh> GenerateTileMeshAsync(Vector3d _gpos)
    {
        return GenerateTileMesh(_gpos);
    }

    private void Tile(Vector3d _gpos)
    {
        PlaceMesh(_gpos, GenerateTileMesh(_gpos));
    }

    /// <summary>
    /// Creates a GameObject and a Mesh, so it must run on the main thread. terrains.Add throws if a
    /// tile for _gpos already exists.
    /// </summary>
    private void PlaceMesh(Vector3d _gpos, smesh _mesh)
    {
        terrain = new GameObject().AddComponent<newTerrainTileScript>();

        terrain.gameObject.layer = layer;
        terrain.FStart(this);

        terrain.t.position = mainscript.UnityPosFromGlobal(_gpos);
        terrain.UpdMesh(MeshFromSmesh(_mesh));
        terrain.UpdPos(_gpos);
        terrains.Add(_gpos, terrain);
    }

    /// <summary>
    /// Vertices are assigned before triangles, because Unity rejects indices that point past the
    /// current vertex count. The default 16-bit index format limits a tile to 65535 vertices, which
    /// means resolution 255.
    /// </summary>
    private Mesh MeshFromSmesh(smesh _smesh)
    {
        return new Mesh()
        {
            vertices = _smesh.v,
            triangles = _smesh.t,
            uv = _smesh.u,
            normals = _smesh.n,
            colors = _smesh.c
        };
    }

    /// <summary>
    /// Samples heights over the bordered grid and sums face normals there, so edge vertices also
    /// feel the slope of the neighbouring tile. Only the interior is kept. POI hole quads may then
    /// move vertices and drop triangles. The returned t and u are the shared buffers unless a hole
    /// was cut.
    /// </summary>
    private smesh GenerateTileMesh(Vector3d _gpos)
    {
        smesh _mesh = new smesh();

        List<roadGenScript.roadClass> roadlist = null;
        if (roadAffectsThis)
        {
            // Roads and POIs are looked up once per tile rather than once per vertex.
            roadlist = mapSettingScript.RoadsNear(_gpos);
        }

        List<poiGenScript.poiClass> poiList = null;
        if (poiAffectsThis)
        {
            poiList = mapSettingScript.POIsNear(_gpos, tileSize);
        }

        for (int z = -1; z < resolution+1; z++)
        {
            for (int x = -1; x < resolution+1; x++)
            {
                i2 = x + 1 + (z + 1) * (resolution + 2);
                // Local position relative to the tile; adding _gpos gives the global sample point.
                currentPos = new Vector3(x, 0f, z) * vertexDist + offset;

                currentGPos = _gpos + currentPos;

                currentGPos.y = setting.Height(currentGPos, roadlist, poiList);
                currentPos.y = (float)currentGPos.y;
                
                v2[i2] = currentPos;

                if (x >= 0 && x < resolution && z >= 0 && z < resolution)
                {
                    i = x + z * (resolution);

                    v[i] = currentPos;
                    // Colour is computed only for interior vertices, because only they end up in
                    // the mesh.
                    c[i] = setting.Biome(currentGPos, currentGPos.y);
                }
            }
        }

        // n2 is reused between tiles, so it has to be cleared before normals are summed into it.
        for (int i = 0; i < n2.Length; i++)
        {
            n2[i] = Vector3.zero;
        }

        // Face normals are normalized before they are summed, so every adjacent triangle counts
        // equally whatever its area.
        for (int i = 0; i + 2 < t2.Length; i += 3)
        {
            vertexA = v2[t2[i]];
            vertexB = v2[t2[i + 1]];
            vertexC = v2[t2[i + 2]];

            triangleNormal = CalculateTriangleNormal(vertexA, vertexB, vertexC);

            n2[t2[i]] += triangleNormal;
            n2[t2[i + 1]] += triangleNormal;
            n2[t2[i + 2]] += triangleNormal;
        }

        for (int i = 0; i < n2.Length; i++)
        {
            n2[i] = n2[i].normalized;
        }

        // Bordered cell (x, z) with x and z from 1 to resolution becomes interior cell (x-1, z-1).
        for (int z = 1; z < resolution+1; z++)
        {
            for (int x = 1; x < resolution+1; x++)
            {
                n[x-1 + (z-1) * resolution] = n2[x + z * (resolution+2)];
            }
        }

        if (poiList != null)
        {
            bool holeCut = false;

            // A copy of the index list, so removals do not alter the shared t buffer used by other
            // tiles.
            List<int> tris = t.ToList();

            for (int i2 = 0; i2 < poiList.Count; i2++)
            {
                if (poiList[i2].terrainHoleQuads != null)
                {
                    for (int i3 = 0; i3 < poiList[i2].terrainHoleQuads.Count; i3++)
                    {
                        // The margin of half a tile plus two vertex spacings also catches quads
                        // lying just outside the tile.
                        if (poiList[i2].terrainHoleQuads[i3].InsideTile(_gpos, tileSize * 0.5 + vertexDist*2.0))
                        {
                            List<int> borderVerts = new List<int>();
                            double closestDist = double.MaxValue;
                            double dist;
                            Vector3d dst;
                            Vector3d quadCenter = mainscript.Center(poiList[i2].terrainHoleQuads[i3].corners);
                            int closestVert = -1;

                            // Collects the vertices inside the quad plus the vertex nearest its
                            // centre, so a quad smaller than the vertex spacing still claims one
                            // vertex.
                            for (int i = 0; i < v.Length; i++)
                            {
                                currentGPos = _gpos + v[i];

                                dst = currentGPos - quadCenter;
                                dst.y = 0;
                                dist = dst.magnitude;

                                if (dist < closestDist)
                                {
                                    closestDist = dist;
                                    closestVert = i;
                                }

                                if (mainscript.IsPointInRectangle(currentGPos, poiList[i2].terrainHoleQuads[i3].corners))
                                {
                                    borderVerts.Add(i);
                                }                                
                            }

                            if (closestVert != -1)
                            {
                                if (!borderVerts.Contains(closestVert))
                                {
                                    borderVerts.Add(closestVert);
                                }

                                holeCut = true;

                                // Adds one ring of directly connected vertices around the
                                // collected set.
                                List<int> borderConnections = new List<int>();
                                for (int i = 0; i < borderVerts.Count; i++)
                                {
                                    List<int> connections = mainscript.GetConnectedVertices(t, borderVerts[i]);
                                    for (int i4 = 0; i4 < connections.Count; i4++)
                                    {
                                        if (!borderVerts.Contains(connections[i4]) && !borderConnections.Contains(connections[i4]))
                                        {
                                            borderConnections.Add(connections[i4]);
                                        }
                                    }
                                }

                                borderVerts.AddRange(borderConnections);

                                // Each collected vertex is replaced by mainscript.ClosestNoY's
                                // result for the quad corners, converted back to tile-local space.
                                for (int i = 0; i < borderVerts.Count; i++)
                                {
                                    currentGPos = _gpos + v[borderVerts[i]];
                                    v[borderVerts[i]] = (Vector3)(mainscript.ClosestNoY(currentGPos, poiList[i2].terrainHoleQuads[i3].corners) - _gpos);
                                }

                                // Drops triangles that have an edge midpoint within 0.1 of the
                                // quad centre, after snapping their corners to the quad. The i -=
                                // 3 step makes the loop recheck the triangle that RemoveRange
                                // shifted into slot i.
                                for (int i = 0; i < tris.Count; i += 3)
                                {
                                    if (((_gpos + v[tris[i]] + (_gpos + v[tris[i + 1]])) * 0.5 - quadCenter).magnitude < 0.1 ||
                                        ((_gpos + v[tris[i + 1]] + (_gpos + v[tris[i + 2]])) * 0.5 - quadCenter).magnitude < 0.1 ||
                                        ((_gpos + v[tris[i + 2]] + (_gpos + v[tris[i + 0]])) * 0.5 - quadCenter).magnitude < 0.1)
                                    {
                                        for (int i4 = 0; i4 < 3; i4++)
                                        {
                                            currentGPos = _gpos + v[tris[i + i4]];
                                            v[tris[i + i4]] = (Vector3)(mainscript.ClosestNoY(currentGPos, poiList[i2].terrainHoleQuads[i3].corners) - _gpos);
                                        }

                                        tris.RemoveRange(i, 3);
                                        i -= 3;
                                    }
                                }

                                // A final sweep snaps every vertex within two vertex spacings of
                                // the quad, measured horizontally, onto it.
                                for (int i = 0; i < v.Length; i++)
                                {
                                    currentGPos = _gpos + v[i];
                                    Vector3d closestOnQuad = mainscript.ClosestNoY(currentGPos, poiList[i2].terrainHoleQuads[i3].corners);

                                    dst = currentGPos - closestOnQuad;
                                    dst.y = 0;

                                    if (dst.magnitude <= vertexDist*2.0)
                                    {
                                        v[i] = (Vector3)(closestOnQuad - _gpos);
                                    }
                                }                            
                            }
                        }
                    }
                }
            }

            if (holeCut)
            {
                // A fresh UV array is built from the moved vertices, so the shared u buffer stays
                // unchanged for other tiles.
                Vector2[] uvs = new Vector2[u.Length];
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2((float)((v[i].x - _gpos.x - tileSize * 0.5) / tileSize), (float)((v[i].z - _gpos.z - tileSize * 0.5) / tileSize));
                }
                
                _mesh.t = tris.ToArray();
                _mesh.u = uvs;
            }
            else
            {
                // Tiles without a hole share the t and u buffers, which only FStart writes.
                _mesh.t = t;
                _mesh.u = u;
            }
        }
        else
        {
            _mesh.t = t;
            _mesh.u = u;
        }

        // v, n and c are shared buffers that are overwritten per tile, so the smesh takes copies:
        // one queued in toGen keeps its own tile's data.
        _mesh.v = (Vector3[])v.Clone();
        _mesh.n = (Vector3[])n.Clone();
        _mesh.c = (Color[])c.Clone();

        return _mesh;
    }

    private void Remove(Vector3d _gpos)
    {
        // An entry whose tile object is already gone is still removed from the dictionary.
        if (terrains.TryGetValue(_gpos, out _ctile))
        {
            if (_ctile != null)
            {
                _ctile.Destroy();
            }
            
            terrains.Remove(_gpos);
        }
    }

    /// <summary>
    /// Cross product of two edges. For the first triangle of a flat cell, (0,0,0), (0,0,1) and
    /// (1,0,1), it gives (0,1,0), which points up. A degenerate triangle gives the zero vector.
    /// </summary>
    public static Vector3 CalculateTriangleNormal(Vector3 _vA, Vector3 _vB, Vector3 _vC)
    {
        return Vector3.Cross(_vB - _vA, _vC - _vA).normalized;
    }

    private void OnDisable()
    {
        token?.Cancel();
    }

    private void OnApplicationQuit()
    {
        token?.Cancel();
    }
}
