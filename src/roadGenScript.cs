/*
 * Builds a procedural road network over a square grid of chunks and keeps spawned road objects in
 * step with the generation points. Each chunk gets seeded random dots. Pairs of dots inside a
 * chunk, and across chunks that share an edge, are linked when no other dot lies closer to their
 * midpoint than half their gap and they have no linked dot in common; each link becomes a
 * roadClass owned by one chunk. Roads are traced into bone points that follow noise and terrain
 * height, cut into elements and indexed in a finer grid of inner chunks, from which objects near
 * the generation points are spawned and far ones destroyed. With hasMainRoad, chunks at x = 0 also
 * get a main road from each chunk's lowest-z dot to its highest-z dot and on into the next chunk.
 * Upd2 runs the steps in order (chunk creation and removal, cross-chunk linking, road tracing,
 * then spawning), all sharing the chunks dictionary, while several fields serve as scratch space
 * between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class roadGenScript : MonoBehaviour
{
    /// <summary>
    /// Ropes registered through AddRope and RemoveRope; ClosestRope also drops entries whose
    /// objects were destroyed, since Unity's equality check reports those as null.
    /// </summary>
    public List<ropeScript> ropes = new List<ropeScript>();
    /// <summary>
    /// Scratch values for ClosestRope, kept as fields, so they still hold the last search's state
    /// after it returns.
    /// </summary>
    float closestRopeDist;
    float ropeDist;
    ropeScript closestRope;

    /// <summary>
    /// Chunk positions the latest refresh wants kept; rebuilt by each UpdChunksNeeded call from
    /// mainscript.GetChunkPos or mapSetting.GetChunksNeeded.
    /// </summary>
    public List<Vector3d> chunksNeeded = new List<Vector3d>();
    /// <summary>
    /// Stored chunk positions missing from chunksNeeded; UpdChunks empties it from the front, one
    /// chunk at a time, only after that chunk's spawned objects are gone.
    /// </summary>
    public List<Vector3d> chunksToRemove = new List<Vector3d>();
    /// <summary>
    /// Every generated chunk by its position; roads name their end dots by chunk position plus
    /// index into that chunk's dots, and Generate and PointOnRoad read them through this
    /// dictionary's indexer, so both end chunks must be stored while a road is traced or snapped.
    /// </summary>
    public Dictionary<Vector3d, dotChunkClass> chunks = new Dictionary<Vector3d, dotChunkClass>();
    /// <summary>
    /// Combined with the argument of Upd(bool); both must be true for the per-call work limits to
    /// apply.
    /// </summary>
    public bool moreFrame;

    public void AddRope(ropeScript _rope)
    {
        ropes.Add(_rope);
    }
    public void RemoveRope(ropeScript _rope)
    {
        ropes.Remove(_rope);
    }
    /// <summary>
    /// Returns the rope whose transform lies strictly nearer than _maxDist, or null; on equal
    /// distances the earlier entry wins. Example: ropes at distances 5 and 8 with a limit of 10
    /// give the one at 5, and a limit of 5 gives null. Null entries are removed in place, with i
    /// stepped back so the shifted entry is not skipped.
    /// </summary>
    public ropeScript ClosestRope(Vector3 _pos, float _maxDist)
    {
        closestRope = null;
        closestRopeDist = _maxDist;
        for (int i = 0; i < ropes.Count; i++)
        {
            if (ropes[i] == null)
            {
                ropes.RemoveAt(i);
                i--;
                continue;
            }
            ropeDist = (_pos - ropes[i].transform.position).magnitude;
            if (ropeDist < closestRopeDist)
            {
                closestRopeDist = ropeDist;
                closestRope = ropes[i];
            }
        }
        return closestRope;
    }

    public mapSettingScript mapSetting;
    public terrainGenSettings terrainSettings;
    public Transform parent;

    /// <summary>
    /// Copied into every roadClass by ConnectWithRoad, so each road keeps the values that were set
    /// when it was linked.
    /// </summary>
    public float terrainAlignMinDist;
    public float terrainAlignMaxDist;

    /// <summary>
    /// Scratch chunk positions for the neighbour walks in UpdChunks and ConnectChunks; after a call
    /// they hold whatever the last loop step left.
    /// </summary>
    [HideInInspector] public Vector3d cpos;
    [HideInInspector] public Vector3d cpos2;
    [HideInInspector] public Vector3d cpos3;
    /// <summary>
    /// Both set by UpdChunksNeeded() from the draw-distance settings: chunkDist sizes the requested
    /// block of chunks, and roadPlaceDist is how far from a generation point an inner chunk's road
    /// objects are spawned.
    /// </summary>
    [HideInInspector] public int chunkDist;
    [HideInInspector] public float roadPlaceDist;
    /// <summary>
    /// Noise for the sideways wander in PointOnRoad: the loop runs octaves + 1 layers, here 3,
    /// weighted 400, 200 and 100, with coordinates scaled by 1/2000, 1/1000 and 1/500.
    /// </summary>
    int octaves = 2;
    double persistence = 0.5;
    double lacunarity = 2;
    double ampl = 400;
    double freq = 2000;
    /// <summary>
    /// Fractions of the road length measured from its nearer end; PointOnRoad fades the sideways
    /// offset and the terrain-following height in between the Min and Max of each pair.
    /// </summary>
    double startEndNoiseMarginMin = 0.1;
    double startEndNoiseMarginMax = 0.25;
    double startEndHeightMarginMin = 0.1;
    double startEndHeightMarginMax = 0.25;
    /// <summary>
    /// Search radius of RoadsNear in chunks and in inner chunks; 1 means a 3 by 3 block of each.
    /// </summary>
    int baround = 1;
    int iaround = 1;
    /// <summary>
    /// Added to sampled terrain height for dots and for traced bones.
    /// </summary>
    public float offsetty;
    public float chunkSize;
    /// <summary>
    /// Used as roadPlaceDist instead of the draw-distance blend when
    /// settingsscript.s.S.GetDistantTerrain() returns false.
    /// </summary>
    public float roadPlaceDistNoDistantTerrain;
    public float chunkMargin;
    /// <summary>
    /// A chunkDist and roadPlaceDist pair; UpdChunksNeeded() blends minDrawDist toward maxDrawDist
    /// by the draw-distance value.
    /// </summary>
    [Serializable] public struct drawDistSetting
    {
        public float chunkDist;
        public float roadPlaceDist;
    }
    public drawDistSetting minDrawDist;
    public drawDistSetting maxDrawDist;
    /// <summary>
    /// Dot count per chunk comes from System.Random.Next(minDotCount, maxDotCount), whose upper
    /// bound is exclusive: 3 and 8 give 3 to 7 dots.
    /// </summary>
    public int minDotCount;
    public int maxDotCount;
    /// <summary>
    /// Dot coordinates are scaled by 1 - marginPercent: with chunkSize 1000 and 0.1, each
    /// horizontal coordinate stays within 450 of the chunk position.
    /// </summary>
    public float marginPercent;
    /// <summary>
    /// A new dot is redrawn while another dot lies within chunkSize * minDistPercent horizontally,
    /// for at most maxTries draws; the last draw is kept even if it is still too close.
    /// </summary>
    public float minDistPercent;
    public int maxTries;
    /// <summary>
    /// Per-chunk state: dots, the roads this chunk owns, and an inner-grid index of their elements.
    /// insideConnected marks the inside links as made; outsideUConnected and outsideRConnected mean
    /// this chunk has been linked with its neighbour at mainscript.GetChunkPos offset (0, 1) and
    /// (1, 0). mainRoad holds indexes into roads that form the main road.
    /// </summary>
    [Serializable]
    public class dotChunkClass
    {
        public int seed;
        public System.Random rnd;
        public int dotCount;
        public List<dotClass> dots = new List<dotClass>();
        public List<roadClass> roads = new List<roadClass>();
        public Dictionary<Vector3d, innerChunkClass> innerChunks = new Dictionary<Vector3d, innerChunkClass>();
        public bool insideConnected;
        public bool outsideUConnected;
        public bool outsideRConnected;
        public bool innerChunkGenerated;
        public List<int> mainRoad = new List<int>();
        /// <summary>
        /// True once every owned road has been traced, and also true for a chunk with no roads.
        /// </summary>
        public bool Done()
        {
            for (int i = 0; i < roads.Count; i++)
                if (!roads[i].generated)
                    return false;
            return true;
        }
    }
    /// <summary>
    /// Cell size of the finer grid that indexes road elements for placement and for RoadsNear.
    /// </summary>
    public float innerChunkSize;
    /// <summary>
    /// A road end point in global coordinates, its height taken from terrain when terrainSettings
    /// is set.
    /// </summary>
    [Serializable] public class dotClass
    {
        public Vector3d pos;
        /// <summary>
        /// Indexes of dots in the same chunk linked to this one by an inside road; read by the
        /// main-road walk in ConnectDots and by the overlay labels.
        /// </summary>
        public List<int> connectedDotIDsInSameChunk = new List<int>();
        public dotClass(Vector3d _pos)
        {
            this.pos = _pos;
        }
    }
    /// <summary>
    /// A link between two dots, held by chunk selfChunk at index selfID of its roads list. Tracing
    /// reads the end dots again through chunk1/id1 and chunk2/id2, so Swap reverses the direction
    /// Generate walks, while start and end keep the positions passed at creation.
    /// </summary>
    [Serializable] public class roadClass
    {
        public List<roadElementClass> roadElements = new List<roadElementClass>();
        public Vector3d selfChunk;
        public int selfID;
        public Vector3d chunk1;
        public int id1;
        public Vector3d chunk2;
        public int id2;
        public bool generated;
        public bool mainRoad;
        public float terrainAlignMinDist;
        public float terrainAlignMaxDist;
        public Vector3d start;
        public Vector3d end;
        public roadClass(Vector3d _chunk1, int _id1, Vector3d _chunk2, int _id2, Vector3d _gstart, Vector3d _gend, float _terrainAlignMinDist, float _terrainAlignMaxDist, Vector3d _selfChunk, int _selfID, bool _mainRoad)
        {
            this.chunk1 = _chunk1;
            this.id1 = _id1;
            this.chunk2 = _chunk2;
            this.id2 = _id2;
            this.start = _gstart;
            this.end = _gend;
            this.terrainAlignMinDist = _terrainAlignMinDist;
            this.terrainAlignMaxDist = _terrainAlignMaxDist;
            this.selfChunk = _selfChunk;
            this.selfID = _selfID;
            this.mainRoad = _mainRoad;
        }
        /// <summary>
        /// Used by ConnectWithRoad and ConnectDots so main roads run from lower z to higher z and
        /// along the main-road walk.
        /// </summary>
        public void Swap()
        {
            Vector3d tchunk = chunk1;
            int tid = id1;
            chunk1 = chunk2;
            id1 = id2;
            chunk2 = tchunk;
            id2 = tid;
        }
        /// <summary>
        /// Traces the road into bones about 10 units apart, grouped into roadElementClass entries
        /// of about ten bones, and registers each new element in the owning chunk's inner grid.
        /// Progress is measured horizontally from the start dot; for a horizontal length of 1000
        /// the walk closes on the end dot once it is 980 or more from the start.
        /// </summary>
        public void Generate(roadGenScript _roadgen)
        {
            Vector3d startPoint = _roadgen.chunks[chunk1].dots[id1].pos;
            Vector3d endPoint = _roadgen.chunks[chunk2].dots[id2].pos;

            Vector3d hiba = endPoint - startPoint;
            hiba.y = 0;
            Vector3d irány = hiba.normalized;
            double len = hiba.magnitude;

            double leneleje;
            Vector3d prevpoint;
            Vector3d point = startPoint;
            double dist = 10;
            Vector3d adist = irány * dist;

            int roadType;
            int breakage = 0;
            bool special;
            // The first element starts at the start dot; UpdInnerChunk reads roadElements.Count -
            // 1, so it must run after the Add.
            roadElements.Add(new roadElementClass());
            _roadgen.UpdInnerChunk(point, _roadgen.chunks[selfChunk], this, selfID);
            roadElements[roadElements.Count - 1].bonePos.Add(point);
            if(_roadgen.terrainSettings != null)
            {
                // The element's prefab id comes from itemdatabase.s.RoadID, given the snow-free
                // biome and whether GetBiomeInt returned 1.
                roadType = _roadgen.terrainSettings.GetBiomeInt(point);
                roadElements[roadElements.Count - 1].biome = roadType;
                roadElements[roadElements.Count - 1].roadID = itemdatabase.s.RoadID(_roadgen.terrainSettings.GetBiomeIntNoSnow(point), roadType == 1);
            }
            // Capped at a million steps, so a walk that never nears the end still stops.
            while (breakage < 1000000)
            {
                special = false;
                prevpoint = point;
                // Steps straight toward the end, then PointOnRoad snaps the point onto the
                // dot-to-dot line and adds the noise offset and terrain height.
                point += adist;
                point = _roadgen.PointOnRoad(this, point, true);
                // Rescales the step to exactly dist from the previous bone in 3D, so slopes and
                // sideways offsets shorten horizontal progress instead of lengthening the step.
                point = prevpoint + (point - prevpoint).normalized * dist;

                hiba = point - startPoint;
                hiba.y = 0;
                leneleje = hiba.magnitude;
                // Within two steps of the end the end dot itself becomes the last bone, so no
                // short leftover step is made.
                if (leneleje >= len - dist * 2)
                {
                    point = endPoint;
                    roadElements[roadElements.Count - 1].bonePos.Add(point);
                    break;
                }
                // When the current element holds ten bones it takes this point as its last bone
                // and a new element opens at the same point, so neighbouring elements share one
                // bone; NearestPointOnRoadBone relies on that when it reads bonePos[1] of the next
                // element.
                if(roadElements[roadElements.Count - 1].bonePos.Count >= 10)
                {
                    special = true;
                    roadElements[roadElements.Count - 1].bonePos.Add(point);
                    roadElements.Add(new roadElementClass());
                    _roadgen.UpdInnerChunk(point, _roadgen.chunks[selfChunk], this, selfID);
                    if (_roadgen.terrainSettings != null)
                    {
                        roadType = _roadgen.terrainSettings.GetBiomeInt(point);
                        roadElements[roadElements.Count - 1].biome = roadType;
                        roadElements[roadElements.Count - 1].roadID = itemdatabase.s.RoadID(_roadgen.terrainSettings.GetBiomeIntNoSnow(point), roadType == 1);
                    }
                }
                roadElements[roadElements.Count - 1].bonePos.Add(point);
                // A new element also gets a second bone one more step along the last direction,
                // and the walk continues from there.
                if(special)
                {
                    point = point + (point - prevpoint);
                    roadElements[roadElements.Count - 1].bonePos.Add(point);
                }
                // Fallback stop once horizontal progress passes the full length; the end dot is
                // not added on this path.
                if (leneleje >= len)
                    break;
                breakage++;
            }
            // Remaps bone heights from the band between the two end heights into mean ± half that
            // band, which is the same band: ends at 100 and 140 give min 100, max 140, mean 120
            // and a target of 100 to 140, so any change falls on bones outside it.
            if (_roadgen.temporaryHeightSmoothing)
            {
                double min = startPoint.y;
                double max = endPoint.y;
                if (max < min)
                {
                    double d = min;
                    min = max;
                    max = d;
                }
                // Equal end heights give a zero-width band, so the remap is skipped.
                if (min != max)
                {
                    double mean = (startPoint.y + endPoint.y) * 0.5;
                    double minmax = max - min;
                    for (int i = 0; i < roadElements.Count; i++)
                    {
                        for (int j = 0; j < roadElements[i].bonePos.Count; j++)
                        {
                            Vector3d tpos = roadElements[i].bonePos[j];
                            tpos.y = Mathd.Lerp(mean - minmax * 0.5, mean + minmax * 0.5, Mathd.InverseLerp(min, max, tpos.y));
                            roadElements[i].bonePos[j] = tpos;
                        }
                    }
                }
            }

            // Set last: Done, UpdGenRoad and RoadsNear treat the road as traced only after all its
            // elements exist.
            generated = true;
        }
    }
    /// <summary>
    /// One run of bones placed as one object: roadID picks the prefab through itemdatabase.s.Road,
    /// and obj is the spawned instance, or null while not placed.
    /// </summary>
    [Serializable]
    public class roadElementClass
    {
        public int biome;
        public int roadID;
        public List<Vector3d> bonePos = new List<Vector3d>();
        public GameObject obj;
    }
    /// <summary>
    /// One cell of a chunk's inner grid: for each of that chunk's roads passing through, the
    /// indexes of its elements whose first bone falls in the cell.
    /// </summary>
    [Serializable] public class innerChunkClass
    {
        public List<roadChunk> roads = new List<roadChunk>();
        /// <summary>
        /// Linear search; UpdInnerChunk calls it before adding, so a cell holds at most one entry
        /// per road id.
        /// </summary>
        public bool ContainsID(int _id)
        {
            for (int i = 0; i < roads.Count; i++)
                if (roads[i].roadId == _id)
                    return true;
            return false;
        }
    }
    /// <summary>
    /// roadId indexes the owning chunk's roads list, and roadElements indexes that road's
    /// roadElements.
    /// </summary>
    [Serializable] public class roadChunk
    {
        public int roadId;
        public List<int> roadElements = new List<int>();
    }

    /// <summary>
    /// Scratch fields shared by several methods; a method reading one must not call another that
    /// reassigns it before it is done with the value.
    /// </summary>
    dotChunkClass dcc0;
    dotChunkClass dcc1;
    dotChunkClass dcc2;
    dotChunkClass dcc3;
    innerChunkClass icc0;

    /// <summary>
    /// Stores the map settings read by UpdChunksNeeded() and UpdDotChunk, then resets the road
    /// parent; call before any Upd.
    /// </summary>
    public void FStart(mapSettingScript _settings)
    {
        mapSetting = _settings;
        Restart();
    }
    /// <summary>
    /// Drops an existing, non-empty road parent (and with it every spawned road object) and makes a
    /// fresh one when there is none. Destroy is deferred to the end of the frame, so the old parent
    /// is let go at once and road pieces spawned after this go under the new one.
    /// </summary>
    public void Restart()
    {
        if(parent != null && parent.childCount != 0)
        {
            Destroy(parent.gameObject);
            parent = null;
        }
        if (parent == null)
        {
            parent = (new GameObject()).transform;
            parent.gameObject.name = "RoadParent";
        }
    }
    /// <summary>
    /// Requests only the chunk containing _pos. In main-road-only mode (hasMainRoad without
    /// hasSideRoad) a chunk off the x = 0 column is not requested, and then every stored chunk is
    /// queued for removal.
    /// </summary>
    public void UpdChunksNeeded(Vector3d _pos)
    {
        chunksNeeded.Clear();
        chunksNeeded.Add(mainscript.GetChunkPos(_pos, chunkSize));
        if (!hasSideRoad && hasMainRoad && chunksNeeded[0].x != 0d)
        {
            chunksNeeded.Clear();
        }
        UpdChunksToRemove();
    }
    /// <summary>
    /// With hasMainRoad but not hasSideRoad only chunks at x = 0 are made; cross-chunk links are
    /// made only when at least one flag is set.
    /// </summary>
    public bool hasMainRoad;
    public bool hasSideRoad;
    /// <summary>
    /// Per chunk, dot heights are squeezed into at most temporaryMaxHeightDifference around their
    /// mean, and each traced road's bones are remapped against the band between its end heights.
    /// </summary>
    public bool temporaryHeightSmoothing;
    public float temporaryMaxHeightDifference;
    /// <summary>
    /// Rebuilds the request list from the draw-distance setting: chunkDist and roadPlaceDist are
    /// blended between minDrawDist and maxDrawDist and rounded, and mapSetting.GetChunksNeeded gets
    /// chunkDist * 2 + 1, which is 5 for a chunkDist of 2.
    /// </summary>
    public void UpdChunksNeeded()
    {
        float drawLerp = settingsscript.s.S.GetDrawDistanceLerp();
        chunkDist = Mathf.RoundToInt(Mathf.Lerp(minDrawDist.chunkDist, maxDrawDist.chunkDist, drawLerp));
        if (settingsscript.s.S.GetDistantTerrain())
        {
            roadPlaceDist = Mathf.RoundToInt(Mathf.Lerp(minDrawDist.roadPlaceDist, maxDrawDist.roadPlaceDist, drawLerp));
        }
        else
        {
            roadPlaceDist = roadPlaceDistNoDistantTerrain;
        }
        chunksNeeded = mapSetting.GetChunksNeeded(chunkSize, chunkDist * 2 + 1);

        // Main-road-only mode keeps the x = 0 column; stepping i back after RemoveAt keeps the
        // next entry from being skipped.
        if (!hasSideRoad && hasMainRoad)
            for (int i = 0; i < chunksNeeded.Count; i++)
                if (chunksNeeded[i].x != 0d)
                {
                    chunksNeeded.RemoveAt(i);
                    i--;
                }

        UpdChunksToRemove();
    }
    /// <summary>
    /// Queues every stored chunk the latest request list lacks; run after each request update so
    /// UpdChunks can drop them.
    /// </summary>
    public void UpdChunksToRemove()
    {
        chunksToRemove.Clear();
        foreach (var item in chunks)
        {
            if (!chunksNeeded.Contains(item.Key))
            {
                chunksToRemove.Add(item.Key);
            }
        }
    }
    /// <summary>
    /// Removes queued chunks, then makes sure each requested chunk and its 3 by 3 neighbourhood
    /// have dots, and links the dots inside requested chunks. With _moreFrame one Destroy ends the
    /// removal phase; Unity destroys at the end of the frame, after which the object reads as null,
    /// so a later call moves on to the next one.
    /// </summary>
    public void UpdChunks(bool _moreFrame)
    {
        bool breakOutFrame = false;
        while (chunksToRemove.Count > 0)
        {
            foreach (var road in chunks[chunksToRemove[0]].roads)
            {
                foreach (var item in road.roadElements)
                {
                    if (item.obj != null)
                    {
                        Destroy(item.obj);
                        if (_moreFrame)
                        {
                            breakOutFrame = true;
                            break;
                        }
                    }
                }
                if (breakOutFrame)
                    break;
            }
            if (breakOutFrame)
                break;
            // Reached only when no owned road element still has an object, so a chunk's road data
            // is dropped after its objects.
            chunks.Remove(chunksToRemove[0]);
            chunksToRemove.RemoveAt(0);
        }

        // A disabled component still removes chunks but makes no new ones.
        if (!isActiveAndEnabled)
            return;

        for (int i = 0; i < chunksNeeded.Count; i++)
        {
            cpos = chunksNeeded[i];
            // Neighbour chunks are made before linking so ConnectChunks finds both sides and the
            // blocker chunk; UpdDotChunk returns at once for chunks already stored.
            for (int x = -1; x <= 1; x++)
                for (int y = -1; y <= 1; y++)
                    UpdDotChunk(mainscript.GetChunkPos(cpos, y, x, chunkSize));
            // Inside linking runs once per chunk; with _moreFrame only one chunk is linked per
            // call.
            if (!chunks[cpos].insideConnected)
            {
                ConnectDots(cpos, cpos, chunks[cpos].dots, chunks[cpos].dots, null, cpos);
                chunks[cpos].insideConnected = true;
                if (_moreFrame)
                    break;
            }
        }
    }
    /// <summary>
    /// Links dots across the four edges of each requested chunk whose inside is linked. The flags
    /// make each pair run once whichever chunk is visited first, and the road is owned by the chunk
    /// carrying the flag. Each pairing waits until both chunks and a third chunk next to them are
    /// stored; that third chunk's dots only block links.
    /// </summary>
    public void ConnectChunks()
    {
        if (!isActiveAndEnabled)
            return;
        for (int i = 0; i < chunksNeeded.Count; i++)
        {
            cpos = chunksNeeded[i];
            if (chunks.TryGetValue(cpos, out dcc1) && dcc1.insideConnected)
            {
                if (hasSideRoad || hasMainRoad)
                {
                    // Pairs with the neighbour at offset (0, -1); the flag is set on that
                    // neighbour, which owns the new roads.
                    cpos2 = mainscript.GetChunkPos(cpos, 0, -1, chunkSize);
                    cpos3 = mainscript.GetChunkPos(cpos, -1, 0, chunkSize);
                    if (chunks.TryGetValue(cpos2, out dcc2) && chunks.TryGetValue(cpos3, out dcc3) && !dcc2.outsideUConnected)
                    {
                        ConnectDots(cpos, cpos2, dcc1.dots, dcc2.dots, dcc3.dots, cpos2);
                        chunks[cpos2].outsideUConnected = true;
                    }

                    // The same kind of pairing with the neighbour at (0, 1); here this chunk
                    // carries the flag and owns the roads.
                    cpos2 = mainscript.GetChunkPos(cpos, 0, 1, chunkSize);
                    cpos3 = mainscript.GetChunkPos(cpos, 1, 0, chunkSize);
                    if (chunks.TryGetValue(cpos2, out dcc2) && chunks.TryGetValue(cpos3, out dcc3) && !dcc1.outsideUConnected)
                    {
                        ConnectDots(cpos2, cpos, dcc2.dots, dcc1.dots, dcc3.dots, cpos);
                        dcc1.outsideUConnected = true;
                    }

                    cpos2 = mainscript.GetChunkPos(cpos, -1, 0, chunkSize);
                    cpos3 = mainscript.GetChunkPos(cpos, 0, -1, chunkSize);
                    if (chunks.TryGetValue(cpos2, out dcc2) && chunks.TryGetValue(cpos3, out dcc3) && !dcc2.outsideRConnected)
                    {
                        ConnectDots(cpos, cpos2, dcc1.dots, dcc2.dots, dcc3.dots, cpos2);
                        chunks[cpos2].outsideRConnected = true;
                    }

                    cpos2 = mainscript.GetChunkPos(cpos, 1, 0, chunkSize);
                    cpos3 = mainscript.GetChunkPos(cpos, 0, 1, chunkSize);
                    if (chunks.TryGetValue(cpos2, out dcc2) && chunks.TryGetValue(cpos3, out dcc3) && !dcc1.outsideRConnected)
                    {
                        ConnectDots(cpos2, cpos, dcc2.dots, dcc1.dots, dcc3.dots, cpos);
                        dcc1.outsideRConnected = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Traces every untraced road of each requested chunk whose inside is linked, and flags the
    /// chunk afterwards so it is skipped from then on. With _moreFrame the method returns after
    /// tracing one road.
    /// </summary>
    public void UpdGenRoad(bool _moreFrame)
    {
        if (!isActiveAndEnabled)
            return;

        bool breakOutFrame = false;
        foreach (Vector3d cpos in chunksNeeded)
        {
            if (chunks.TryGetValue(cpos, out dcc0) && !dcc0.innerChunkGenerated && dcc0.insideConnected)
            {
                for (int k = 0; k < dcc0.roads.Count; k++)
                {
                    if (!dcc0.roads[k].generated)
                    {
                        dcc0.roads[k].Generate(this);
                        if(_moreFrame)
                        {
                            breakOutFrame = true;
                            break;
                        }
                    }
                }
                if (breakOutFrame)
                    return;
                dcc0.innerChunkGenerated = true;
            }
        }
    }
    /// <summary>
    /// Spawns road objects for inner cells within roadPlaceDist, horizontally, of any
    /// mapSetting.genArounds entry and destroys them in the other cells; a disabled component
    /// destroys the objects of every stored chunk instead. With _moreFrame the method returns after
    /// one spawn or one Destroy.
    /// </summary>
    public void UpdPlaceRemove(bool _moreFrame)
    {
        bool breakOutFrame = false;
        if (isActiveAndEnabled)
        {
            foreach (Vector3d cpos in chunksNeeded)
            {
                if (chunks.TryGetValue(cpos, out dcc0))
                {
                    foreach (var icc in dcc0.innerChunks)
                    {
                        bool inarea = false;
                        foreach (var item in mapSetting.genArounds)
                        {
                            // Distance from the cell's key position to each generation point,
                            // converted by mainscript.GlobalFromUnityPos, with height ignored.
                            Vector3d dist = icc.Key - mainscript.GlobalFromUnityPos(item.upos);
                            dist.y = 0;
                            if (dist.magnitude < roadPlaceDist)
                            {
                                inarea = true;
                                break;
                            }
                        }
                        if (inarea)
                        {
                            foreach (var road in icc.Value.roads)
                            {
                                foreach (var element in road.roadElements)
                                {
                                    // The cell stores only element indexes, so the element is
                                    // looked up through the owning chunk's roads by roadId.
                                    roadElementClass re = dcc0.roads[road.roadId].roadElements[element];
                                    if (re.obj == null)
                                    {
                                        re.obj = Instantiate(itemdatabase.s.Road(re.roadID), parent);
                                        roadscript script = re.obj.GetComponent<roadscript>();
                                        // Init gets this object's chunk, road index, element index
                                        // and map seed; Place then gets the element's bone
                                        // positions.
                                        script.Init(this, cpos, road.roadId, element, mapSetting.seed);
                                        script.Place(re.bonePos);
                                        // Main-road elements other than the first also get
                                        // itemdatabase.s.rPowerPole through PowerPole.
                                        if (dcc0.roads[road.roadId].mainRoad && element != 0)
                                        {
                                            script.PowerPole(itemdatabase.s.rPowerPole);
                                        }
                                        if (_moreFrame)
                                        {
                                            breakOutFrame = true;
                                            break;
                                        }
                                    }
                                }
                                if (breakOutFrame)
                                    break;
                            }
                        }
                        else
                        {
                            foreach (var road in icc.Value.roads)
                            {
                                foreach (var element in road.roadElements)
                                {
                                    roadElementClass re = dcc0.roads[road.roadId].roadElements[element];
                                    if (re.obj != null)
                                    {
                                        Destroy(re.obj);
                                        if (_moreFrame)
                                        {
                                            breakOutFrame = true;
                                            break;
                                        }
                                    }
                                }
                                if (breakOutFrame)
                                    break;
                            }
                        }
                        if (breakOutFrame)
                            break;
                    }
                    if (breakOutFrame)
                        return;
                }
            }
        }
        else
        {
            // Disabled: objects of every stored chunk are destroyed, requested or not.
            foreach (var chunk in chunks)
            {
                foreach (var ichunk in chunk.Value.innerChunks)
                {
                    foreach (var road in ichunk.Value.roads)
                    {
                        foreach (var element in road.roadElements)
                        {
                            roadElementClass re = chunk.Value.roads[road.roadId].roadElements[element];
                            if (re.obj != null)
                            {
                                Destroy(re.obj);
                                if (_moreFrame)
                                {
                                    breakOutFrame = true;
                                    break;
                                }
                            }
                        }
                        if (breakOutFrame)
                            break;
                    }
                    if (breakOutFrame)
                        break;
                }
                if (breakOutFrame)
                    return;
            }
        }
    }

    /// <summary>
    /// Single-chunk update around _pos, running every step in full in one call.
    /// </summary>
    public void Upd(Vector3d _pos)
    {
        UpdChunksNeeded(_pos);
        Upd2(false);
    }
    public void Upd2(bool _moreFrame)
    {
        UpdChunks(_moreFrame);
        ConnectChunks();
        UpdGenRoad(_moreFrame);
        UpdPlaceRemove(_moreFrame);
    }
    /// <summary>
    /// Full update; the work limits apply only when the moreFrame field and the argument are both
    /// true. When kaposztaleves.s.settings.bacon is set it then draws, through deguScript, each
    /// road as a straight line between its end dots, each chunk's edges and coordinates, and each
    /// dot's index with its same-chunk links.
    /// </summary>
    public void Upd(bool _moreFrame)
    {
        UpdChunksNeeded();
        Upd2(moreFrame && _moreFrame);

        if (kaposztaleves.s.settings.bacon)
        {
            foreach (var chunk in chunks)
            {
                for (int i = 0; i < chunk.Value.roads.Count; i++)
                {
                    // Drawn only when both end chunks are stored; lines sit 50 above terrain, and
                    // main roads are yellow and wider.
                    if (chunks.TryGetValue(chunk.Value.roads[i].chunk1, out dcc1) && chunks.TryGetValue(chunk.Value.roads[i].chunk2, out dcc2))
                    {
                        Vector3d lineStart = dcc1.dots[chunk.Value.roads[i].id1].pos;
                        Vector3d lineEnd = dcc2.dots[chunk.Value.roads[i].id2].pos;
                        lineStart.y = terrainSettings.Height(lineStart) + 50;
                        lineEnd.y = terrainSettings.Height(lineEnd) + 50;
                        if(chunk.Value.roads[i].mainRoad)
                            deguScript.Line(lineStart, lineEnd, new Color(1f, 1f, 0f), 16f);
                        else
                            deguScript.Line(lineStart, lineEnd, Color.white, 12f);
                    }
                }
            }

            foreach (var chunk in chunks)
            {
                // Corner at minus half a chunk on x and z; only the two edges leaving this corner
                // are drawn, the neighbouring chunks' lines giving the rest.
                Vector3d corner = chunk.Key + new Vector3d(-chunkSize, 0, -chunkSize) * 0.5;

                Vector3d p3 = corner;
                Vector3d p1 = corner + Vector3d.right * chunkSize;
                Vector3d p4 = corner;
                Vector3d p2 = corner + Vector3d.forward * chunkSize;

                p1.y = terrainSettings.Height(p1) + 100d;
                p2.y = terrainSettings.Height(p2) + 100d;

                p3.y = terrainSettings.Height(p3) + 100d;
                p4.y = terrainSettings.Height(p4) + 100d;

                deguScript.Line(p3, p1, Color.red, 20f);
                deguScript.Line(p4, p2, Color.red, 20f);
                deguScript.Text(chunk.Key + Vector3d.up * (1000 + (p1.y + p2.y + p3.y + p4.y) * 0.25), chunk.Key.x + "," + chunk.Key.z, Color.red, 1000f);
            }
            foreach (var item in chunks)
            {
                int i = 0;
                foreach (var dot in item.Value.dots)
                {
                    // The green label is the dot's index; red labels above it, 50 apart, list the
                    // dots it is linked to.
                    deguScript.Text(dot.pos + Vector3d.up * 130, i.ToString(), Color.green, 300f);
                    for (int j = 0; j < dot.connectedDotIDsInSameChunk.Count; j++)
                        deguScript.Text(dot.pos + Vector3d.up * (130 + (j + 1) * 50), dot.connectedDotIDsInSameChunk[j].ToString(), Color.red, 200f);
                    i++;
                }
            }
        }
    }
    /// <summary>
    /// Adds the road's newest element to the inner cell holding _currentPos, creating the cell and
    /// the road's entry when missing. The element goes to the cell's last entry, which is this
    /// road's, because Generate traces one road from start to end and calls this at each element
    /// start, so no other road enters the cell meanwhile.
    /// </summary>
    public void UpdInnerChunk(Vector3d _currentPos, dotChunkClass _chunk, roadClass _road, int _roadID)
    {
        Vector3d inchpos = mainscript.GetChunkPos(_currentPos, innerChunkSize);
        if (_chunk.innerChunks.TryGetValue(inchpos, out icc0))
        {
            if(!icc0.ContainsID(_roadID))
            {
                icc0.roads.Add(new roadChunk());
                icc0.roads[icc0.roads.Count - 1].roadId = _roadID;
            }
        }
        else
        {
            _chunk.innerChunks.Add(inchpos, new innerChunkClass());
            icc0 = _chunk.innerChunks[inchpos];
            icc0.roads.Add(new roadChunk());
            icc0.roads[icc0.roads.Count - 1].roadId = _roadID;
        }
        icc0.roads[icc0.roads.Count-1].roadElements.Add(_road.roadElements.Count - 1);
    }

    /// <summary>
    /// Creates a chunk's dots once, from a System.Random seeded with the chunk position's hash plus
    /// mapSetting.seed, so equal seeds and hashes give equal dots. Main-road-only mode skips chunks
    /// off x = 0 and, in that column, cuts the count to its rounded square root, so 7 becomes 3.
    /// </summary>
    public void UpdDotChunk(Vector3d _cPos)
    {
        if (chunks.ContainsKey(_cPos))
            return;
        if (!hasSideRoad && hasMainRoad && _cPos.x != 0d)
            return;
        chunks.Add(_cPos, new dotChunkClass());
        dcc0 = chunks[_cPos];

        dcc0.dots.Clear();
        dcc0.seed = _cPos.GetHashCode() + mapSetting.seed;
        dcc0.rnd = new System.Random(dcc0.seed);
        dcc0.dotCount = dcc0.rnd.Next(minDotCount, maxDotCount);
        if (!hasSideRoad && hasMainRoad && _cPos.x == 0d)
            dcc0.dotCount = Mathf.RoundToInt(Mathf.Sqrt(dcc0.dotCount));

        Vector3d pos;
        int i;
        for (int d = 0; d < dcc0.dotCount; d++)
        {
            i = 0;
            do
            {
                // Next(0, 100000) / 100000 gives 0 to 0.99999, mapped across the chunk width and
                // shrunk by marginPercent; y stays 0 until the spacing test passes.
                pos = new Vector3d(
                    Mathd.Lerp(-chunkSize * 0.5, chunkSize * 0.5, dcc0.rnd.Next(0, 100000) / 100000f) * (1d-marginPercent),
                    0,
                    Mathd.Lerp(-chunkSize * 0.5, chunkSize * 0.5, dcc0.rnd.Next(0, 100000) / 100000f) * (1d - marginPercent));
                i++;
            } while (HasDotInRange(dcc0.dots, _cPos + pos, chunkSize * minDistPercent) && i < maxTries);
            if(terrainSettings != null)
            pos.y = terrainSettings.Height(_cPos + pos) + offsetty;
            dcc0.dots.Add(new dotClass(_cPos + pos));
        }
        // In the main-road column the lowest-z dot is moved to x = 0 with its height sampled again
        // and put at index 0, and the highest-z dot likewise put last; the main-road walk and the
        // cross-chunk main link rely on that order.
        if (hasMainRoad && _cPos.x == 0d)
        {
            double minz, maxz;
            double currentz;
            int mini = -1;
            int maxi = -1;
            minz = double.MaxValue;
            for (int k = 0; k < dcc0.dots.Count; k++)
            {
                currentz = dcc0.dots[k].pos.z;
                if (currentz < minz)
                {
                    minz = currentz;
                    mini = k;
                }
            }
            if (mini != -1)
            {
                dcc0.dots[mini].pos.x = 0;
                if (terrainSettings != null)
                    dcc0.dots[mini].pos.y = terrainSettings.Height(dcc0.dots[mini].pos) + offsetty;
                dotClass temp = dcc0.dots[mini];
                dcc0.dots.RemoveAt(mini);
                dcc0.dots.Insert(0, temp);
            }
            maxz = double.MinValue;
            for (int k = 0; k < dcc0.dots.Count; k++)
            {
                currentz = dcc0.dots[k].pos.z;
                if (currentz > maxz)
                {
                    maxz = currentz;
                    maxi = k;
                }
            }
            if (maxi != -1)
            {
                dcc0.dots[maxi].pos.x = 0;
                if (terrainSettings != null)
                    dcc0.dots[maxi].pos.y = terrainSettings.Height(dcc0.dots[maxi].pos) + offsetty;
                dotClass temp = dcc0.dots[maxi];
                dcc0.dots.RemoveAt(maxi);
                dcc0.dots.Add(temp);
            }
        }

        // Squeezes dot heights toward their mean: heights 100, 150 and 400 with a limit of 100
        // give mean 216.67, a band of 166.67 to 266.67, and 150 maps to 183.33. With no dots, min
        // and max keep their start values and differ, so the Count check keeps the division from
        // running and the loop has nothing to change.
        if(temporaryHeightSmoothing)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            double mean = 0;
            foreach (var item in dcc0.dots)
            {
                mean += item.pos.y;
                if (item.pos.y < min)
                    min = item.pos.y;
                if (item.pos.y > max)
                    max = item.pos.y;
            }
            if(min != max)
            {
                if (dcc0.dots.Count != 0)
                    mean /= dcc0.dots.Count;
                double minmax = Mathd.Min(temporaryMaxHeightDifference, (max - min));
                foreach (var item in dcc0.dots)
                    item.pos.y = Mathd.Lerp(mean - minmax * 0.5, mean + minmax * 0.5, Mathd.InverseLerp(min, max, item.pos.y));
            }
        }
    }
    /// <summary>
    /// True when any dot is strictly closer than _range; an empty list gives false.
    /// </summary>
    public bool HasDotInRange(List<dotClass> _dots, Vector3d _point, float _range)
    {
        for (int i = 0; i < _dots.Count; i++)
        {
            // Horizontal distance: stored dots carry their terrain height, the candidate is at y 0.
            if (new Vector3d(_dots[i].pos.x - _point.x, 0, _dots[i].pos.z - _point.z).magnitude < _range)
                return true;
        }
        return false;
    }
    dotChunkClass dccc;
    int connectIndex;
    /// <summary>
    /// Adds a roadClass to the owner chunk with selfID equal to its index there, which later serves
    /// as roadId in the inner grid. A main road is swapped when _c1 has the larger z, so it starts
    /// in the lower-z chunk. Only a link inside the owner chunk is recorded in both dots'
    /// same-chunk lists.
    /// </summary>
    public void ConnectWithRoad(Vector3d _c1, int _i1, Vector3d _c2, int _i2, Vector3d _roadSelfChunk, bool _isMainRoad)
    {
        dccc = chunks[_roadSelfChunk];
        connectIndex = dccc.roads.Count;
        dccc.roads.Add(new roadClass(_c1, _i1, _c2, _i2, chunks[_c1].dots[_i1].pos, chunks[_c2].dots[_i2].pos, terrainAlignMinDist, terrainAlignMaxDist, _roadSelfChunk, connectIndex, _isMainRoad));
        if (_isMainRoad && _c1.z > _c2.z)
            dccc.roads[dccc.roads.Count - 1].Swap();
        if (_c1.Equals(_c2) && _c1.Equals(_roadSelfChunk))
        {
            chunks[_c1].dots[_i1].connectedDotIDsInSameChunk.Add(_i2);
            chunks[_c2].dots[_i2].connectedDotIDsInSameChunk.Add(_i1);
        }
    }
    /// <summary>
    /// Links dots by the Gabriel-graph test: a pair joins when no other dot lies strictly closer to
    /// its midpoint, in 3D, than half the pair's distance, and HasCommonNeighbor finds no dot
    /// already linked to both. Equal chunks link a chunk with itself, testing each pair once;
    /// otherwise every cross pair is tested against both lists and plussz.
    /// </summary>
    public void ConnectDots(Vector3d _c1, Vector3d _c2, List<dotClass> _d1, List<dotClass> _d2, List<dotClass> plussz, Vector3d _roadSelfChunk)
    {
        Vector3d mid;
        double dist;
        bool canConnect;
        bool isMainRoad;
        if (_c1.Equals(_c2))
        {
            for (int i = 0; i < _d1.Count; i++)
            {
                for (int j = i + 1; j < _d2.Count; j++)
                {
                    canConnect = true;
                    mid = (_d1[i].pos + _d2[j].pos) * 0.5;
                    dist = (_d1[i].pos - mid).magnitude;
                    for (int l = 0; l < _d1.Count; l++)
                    {
                        if (l != j && l != i)
                        {
                            if ((_d1[l].pos - mid).magnitude < dist)
                                canConnect = false;
                        }
                    }
                    // Rejects a pair whose dots share a linked dot, so no three dots of a chunk
                    // form a triangle of links; which link of a would-be triangle is dropped
                    // depends on the loop order.
                    if (canConnect && HasCommonNeighbor(_c1, _c2, i, j))
                        canConnect = false;
                    if (canConnect)
                    {
                        // Inside the chunk the walk below picks the main road, so no link is marked here.
                        ConnectWithRoad(_c1, i, _c2, j, _roadSelfChunk, false);
                    }
                }
            }

            // Main road inside the chunk: a random depth-first walk over same-chunk links from dot
            // 0 to the last dot, seeded by map seed plus chunk hash. A dot with no unvisited
            // neighbour is popped, and each taken link is removed from both dots' lists. Example:
            // links 0-1, 0-2 and 1-3 may give 0, 2, a pop back to 0, then 1 and 3. The walk stops
            // after 10000 steps.
            if(hasMainRoad && (_c1.x == 0 && _c2.x == 0))
            {
                // Working copy of each dot's links, so the walk can remove links without touching
                // the dots.
                List<List<int>> dots = new List<List<int>>();
                for (int i = 0; i < chunks[_roadSelfChunk].dots.Count; i++)
                {
                    dots.Add(new List<int>());
                    dots[dots.Count - 1].AddRange(chunks[_roadSelfChunk].dots[i].connectedDotIDsInSameChunk);
                }

                List<int> current = new List<int>();
                current.Add(0);
                int breakout = 0;
                int nextID = 0;
                System.Random rnd = new System.Random(mapSetting.seed + _roadSelfChunk.GetHashCode());
                while (current[current.Count - 1] != chunks[_roadSelfChunk].dots.Count - 1 && breakout < 10000)
                {
                    breakout++;
                    bool nincs = true;
                    for (int i = 0; i < dots[current[current.Count - 1]].Count; i++)
                    {
                        if (!current.Contains(dots[current[current.Count - 1]][i]))
                        {
                            nincs = false;
                            break;
                        }
                    }
                    if (nincs || dots[current[current.Count - 1]].Count == 0)
                    {
                        current.RemoveAt(current.Count - 1);
                        continue;
                    }
                    // The check above ensures some neighbour is off the path, so a draw eventually
                    // lands on one.
                    do
                    {
                        nextID = rnd.Next(0, dots[current[current.Count - 1]].Count);
                    } while (current.Contains(dots[current[current.Count - 1]][nextID]));

                    if(current.Contains(dots[current[current.Count - 1]][nextID]))
                    {
                        current.RemoveAt(current.Count - 1);
                        continue;
                    }

                    int noted = dots[current[current.Count - 1]][nextID];
                    dots[current[current.Count - 1]].RemoveAt(nextID);
                    dots[noted].Remove(current[current.Count - 1]);
                    current.Add(noted);
                }

                // Marks each consecutive path pair's road as main, swapping it where needed so it
                // runs along the walk direction.
                // Inserted at the walk position: the road into the next chunk, which this chunk owns,
                // may already be listed and must stay last for roadscript.GetNextRoad.
                for (int i = 0; i < current.Count - 1; i++)
                {
                    for (int j = 0; j < chunks[_roadSelfChunk].roads.Count; j++)
                    {
                        if(chunks[_roadSelfChunk].roads[j].chunk1.Equals(_roadSelfChunk) &&
                            chunks[_roadSelfChunk].roads[j].chunk2.Equals(_roadSelfChunk))
                        {
                            if(chunks[_roadSelfChunk].roads[j].id1 == current[i] && 
                                chunks[_roadSelfChunk].roads[j].id2 == current[i+1])
                            {
                                chunks[_roadSelfChunk].mainRoad.Insert(i, j);
                                chunks[_roadSelfChunk].roads[j].mainRoad = true;
                                break;
                            }
                            else if (chunks[_roadSelfChunk].roads[j].id2 == current[i] &&
                                chunks[_roadSelfChunk].roads[j].id1 == current[i + 1])
                            {
                                chunks[_roadSelfChunk].mainRoad.Insert(i, j);
                                chunks[_roadSelfChunk].roads[j].Swap();
                                chunks[_roadSelfChunk].roads[j].mainRoad = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < _d1.Count; i++)
            {
                for (int j = 0; j < _d2.Count; j++)
                {
                    canConnect = true;
                    mid = (_d1[i].pos + _d2[j].pos) * 0.5;
                    dist = (_d1[i].pos - mid).magnitude;
                    for (int l = 0; l < _d1.Count; l++)
                    {
                        if (l != i)
                        {
                            if ((_d1[l].pos - mid).magnitude < dist)
                                canConnect = false;
                        }
                    }
                    for (int l = 0; l < _d2.Count; l++)
                    {
                        if (l != j)
                        {
                            if ((_d2[l].pos - mid).magnitude < dist)
                                canConnect = false;
                        }
                    }
                    // plussz dots are never ends of a link here, so none is skipped.
                    if (plussz != null)
                        for (int l = 0; l < plussz.Count; l++)
                        {
                            if ((plussz[l].pos - mid).magnitude < dist)
                                canConnect = false;
                        }
                    if (canConnect && HasCommonNeighbor(_c1, _c2, i, j))
                        canConnect = false;
                    if (canConnect)
                    {
                        // A cross link is main when both chunks are in the x = 0 column and it
                        // joins one chunk's first dot to the other's last; its index is then
                        // appended to the owner's mainRoad list.
                        isMainRoad = hasMainRoad && (_c1.x == 0 && _c2.x == 0) && ((i == 0 && j == _d2.Count - 1) || (i == _d1.Count - 1 && j == 0));
                        ConnectWithRoad(_c1, i, _c2, j, _roadSelfChunk, isMainRoad);
                        if(isMainRoad)
                            chunks[_roadSelfChunk].mainRoad.Add(chunks[_roadSelfChunk].roads.Count - 1);
                    }
                }
            }
        }
    }
    /// <summary>
    /// True when the two dots have a same-chunk linked dot in common; dotClass has no Equals
    /// override, so dots are compared by reference.
    /// </summary>
    public bool HasCommonNeighbor(Vector3d chunk1, Vector3d chunk2, int id1, int id2)
    {
        List<dotClass> n1 = NeighborDots(chunk1, id1);
        List<dotClass> n2 = NeighborDots(chunk2, id2);
        for (int i = 0; i < n1.Count; i++)
            for (int j = 0; j < n2.Count; j++)
                if (n1[i].Equals(n2[j]))
                    return true;
        return false;
    }
    /// <summary>
    /// Lists dots joined to _dotId by roads that _chunk owns whose ends lie in one chunk;
    /// cross-chunk roads are ignored.
    /// </summary>
    public List<dotClass> NeighborDots(Vector3d _chunk, int _dotId)
    {
        List<dotClass> result = new List<dotClass>();
        foreach (roadClass road in chunks[_chunk].roads)
        {
            if (road.chunk1.Equals(road.chunk2))
            {
                if (road.id1 == _dotId && chunks.TryGetValue(road.chunk2, out Ndcc))
                {
                    result.Add(Ndcc.dots[road.id2]);
                }
                else if (road.id2 == _dotId && chunks.TryGetValue(road.chunk1, out Ndcc))
                {
                    result.Add(Ndcc.dots[road.id1]);
                }
            }
        }
        return result;
    }
    dotChunkClass Ndcc;

    /// <summary>
    /// Snaps _pos onto the horizontal line between the road's end dots, clamped to the ends, then
    /// shifts it sideways by layered noise sampled at the snapped point. When _useHeight is set and
    /// terrainSettings exists the height follows terrain blended with the end heights; otherwise
    /// the height of _pos is kept.
    /// </summary>
    public Vector3d PointOnRoad(roadClass _road, Vector3d _pos, bool _useHeight)
    {
        Vector3d result;
        Vector3d start = chunks[_road.chunk1].dots[_road.id1].pos;
        Vector3d end = chunks[_road.chunk2].dots[_road.id2].pos;

        Vector3d internalSeg = end - start;
        internalSeg.y = 0;
        Vector3d dir = internalSeg.normalized;

        Vector3d relative = _pos - start;
        relative.y = 0;
        Vector3d projected = Vector3d.Project(relative, dir);

        // Behind the start the point clamps to the start; past the length it clamps to the end.
        if (Vector3d.Dot(projected, internalSeg) < 0.0)
            result = start;
        else if (projected.magnitude > internalSeg.magnitude)
            result = end;
        else
            result = start + projected;

        double noise0_1 = 0;
        double fre = 1f;
        double amp = 1f;
        for (int i = 0; i <= octaves; i++)
        {
            noise0_1 += NoiseS3D.Noise(result.x / freq * fre, result.z / freq * fre) * ampl * amp;
            amp *= persistence;
            fre *= lacunarity;
        }

        // weightedMargin is the fraction along the road; 0.5 - |w - 0.5| is the fraction to the
        // nearer end, so w = 0.175 or 0.825 gives 0.175, halfway between the 0.1 and 0.25 margins,
        // before mainscript.Sine01FromLinear01 eases it.
        double weightedMargin;
        if (Vector3d.Dot(projected, internalSeg) < 0.0)
            weightedMargin = 0;
        else if (projected.magnitude > internalSeg.magnitude)
            weightedMargin = 1;
        else
            weightedMargin = Mathd.InverseLerp(0d, internalSeg.magnitude, projected.magnitude);

        // The offset direction is Vector3d.Cross of the road direction with up, so it lies across
        // the road in the horizontal plane.
        result += Vector3d.Cross(dir, Vector3d.up) * noise0_1 * mainscript.Sine01FromLinear01(Mathd.InverseLerp(startEndNoiseMarginMin, startEndNoiseMarginMax, 0.5 - Mathd.Abs(weightedMargin - 0.5)));
        result.y = _pos.y;

        if (_useHeight)
        {
            if (terrainSettings != null)
            {
                result.y = terrainSettings.Height(result);
                // Height is blended between the nearer end dot's height and the sampled terrain
                // height by a fade built the same way from the height margins, then raised by
                // offsetty.
                double weightedHeightMargin = mainscript.Sine01FromLinear01(Mathd.InverseLerp(startEndHeightMarginMin, startEndHeightMarginMax, 0.5 - Mathd.Abs(weightedMargin - 0.5)));
                if (weightedMargin < 0.5)
                    result.y = Mathd.Lerp(start.y, result.y, weightedHeightMargin);
                else
                    result.y = Mathd.Lerp(end.y, result.y, weightedHeightMargin);
                result.y += offsetty;
            }
        }

        return result;
    }

    /// <summary>
    /// With hasSideRoad a chunk counts as done only when stored with every road traced. In
    /// main-road-only mode chunks off x = 0 count as done; with neither flag every chunk does.
    /// </summary>
    public bool ChunkDone(Vector3d _chunk)
    {
        if(hasSideRoad)
            return chunks.TryGetValue(_chunk, out dccc) && dccc.Done();
        return (!hasMainRoad) || (_chunk.x != 0 || chunks.TryGetValue(_chunk, out dccc) && dccc.Done());
    }

    /// <summary>
    /// Checks the chunk holding _gpos and the three neighbours on the side _gpos lies toward from
    /// that chunk's position; a zero difference counts as positive. Example: with the chunk at x 0,
    /// z 0 and _gpos at 200, -300 the offsets checked are (1, 0), (0, -1) and (1, -1).
    /// </summary>
    public bool RoadsDoneAtPlace(Vector3d _gpos)
    {
        Vector3d chunk = mainscript.GetChunkPos(_gpos,0,0,chunkSize);
        if (!ChunkDone(chunk))
            return false;
        int sign1 = (int)Mathd.Sign(_gpos.x - chunk.x);
        int sign2 = (int)Mathd.Sign(_gpos.z - chunk.z);
        if (sign1 == 0)
            sign1 = 1;
        if (sign2 == 0)
            sign2 = 1;
        chunk = mainscript.GetChunkPos(_gpos, sign1, 0, chunkSize);
        if (!ChunkDone(chunk))
            return false;
        chunk = mainscript.GetChunkPos(_gpos, 0, sign2, chunkSize);
        if (!ChunkDone(chunk))
            return false;
        chunk = mainscript.GetChunkPos(_gpos, sign1, sign2, chunkSize);
        if (!ChunkDone(chunk))
            return false;
        return true;
    }

    /// <summary>
    /// Collects roads with elements in the inner cells around _pos, from stored chunks around it,
    /// keeping only main roads when _onlyMainRoad and hasMainRoad are both set. A road is added
    /// once per cell listing it, so entries can repeat. With _notJustChunks an empty result widens
    /// to every road of the nearby chunks, then to every stored road.
    /// </summary>
    public List<roadClass> RoadsNear(Vector3d _pos, bool _notJustChunks, bool _onlyMainRoad)
    {
        List<roadClass> roadsToUse = new List<roadClass>();
        List<Vector3d> around = new List<Vector3d>();
        List<Vector3d> innerAround = new List<Vector3d>();
        Vector3d temppos;
        for (int y = -baround; y <= baround; y++)
            for (int x = -baround; x <= baround; x++)
            {
                temppos = mainscript.GetChunkPos(_pos, x, y, chunkSize);
                if (chunks.ContainsKey(temppos))
                    around.Add(temppos);
            }
        for (int y = -iaround; y <= iaround; y++)
            for (int x = -iaround; x <= iaround; x++)
                innerAround.Add(mainscript.GetChunkPos(_pos, x, y, innerChunkSize));
        foreach (Vector3d ap in around)
            for (int i = 0; i < innerAround.Count; i++)
                if (chunks[ap].innerChunks.TryGetValue(innerAround[i], out icc0))
                    if (icc0.roads != null)
                        for (int j = 0; j < icc0.roads.Count; j++)
                            if (!(hasMainRoad && _onlyMainRoad) || chunks[ap].roads[icc0.roads[j].roadId].mainRoad)
                                roadsToUse.Add(chunks[ap].roads[icc0.roads[j].roadId]);

        if (_notJustChunks)
        {
            if (roadsToUse.Count == 0)
                foreach (Vector3d ap in around)
                    foreach(var road in chunks[ap].roads)
                        if (!(hasMainRoad && _onlyMainRoad) || road.mainRoad)
                            roadsToUse.Add(road);

            if (roadsToUse.Count == 0)
                foreach (var chunk in chunks)
                    foreach (var road in chunk.Value.roads)
                        if (!(hasMainRoad && _onlyMainRoad) || road.mainRoad)
                            roadsToUse.Add(road);
        }

        // Inner cells list only roads that have been traced, so untraced roads come only from the
        // widened searches and are traced here before returning.
        foreach (var road in roadsToUse)
            if (!road.generated)
                road.Generate(this);
        return roadsToUse;
    }
    /// <summary>
    /// Picks the road whose nearest bone point is horizontally closest to _gpos and returns that
    /// point through _result; an empty list returns null with _result equal to _gpos.
    /// </summary>
    public static roadClass NearestPointOnRoadBone(Vector3d _gpos, List<roadClass> _nearRoads, out Vector3d _result)
    {
        _result = _gpos;
        double bestdist, dist;

        Vector3d tempb, temppos2, dist2d;
        roadClass result = null;
        bestdist = double.MaxValue;
        for (int i = 0; i < _nearRoads.Count; i++)
        {
            tempb = NearestPointOnRoadBone(_gpos, _nearRoads[i]);
            temppos2 = tempb;
            temppos2.y = _gpos.y;
            dist2d = temppos2 - _gpos;
            dist = dist2d.magnitude;
            if (dist < bestdist)
            {
                bestdist = dist;
                _result = tempb;
                result = _nearRoads[i];
            }
        }
        return result;
    }
    public static Vector3d NearestPointOnRoadBone(Vector3d _gpos, roadClass _nearRoad)
    {
        Vector3d perpendicular;
        return NearestPointOnRoadBone(_gpos, _nearRoad, out perpendicular);
    }
    /// <summary>
    /// Finds the nearest bone horizontally in two passes, then projects _gpos onto the segment from
    /// that bone to its neighbour on _gpos's side. _perpendicular is a horizontal unit vector
    /// across that segment, or zero when the two bones coincide horizontally.
    /// </summary>
    public static Vector3d NearestPointOnRoadBone(Vector3d _gpos, roadClass _nearRoad, out Vector3d _perpendicular)
    {
        Vector3d result = _gpos;
        Vector3d temp, temppos, temppos2;
        double dist, tempdist;
        int mini = -1;
        int minj = -1;
        dist = double.MaxValue;
        // Coarse pass: the middle bone of every second element, from index 1, picks the nearest
        // element. With a single element it finds nothing and mini stays -1, so the fine pass
        // scans only element 0; with no elements the result is _gpos itself.
        for (int i = 1; i < _nearRoad.roadElements.Count; i += 2)
        {
            temppos = _nearRoad.roadElements[i].bonePos[_nearRoad.roadElements[i].bonePos.Count / 2];
            temppos2 = temppos;
            temppos2.y = _gpos.y;
            temppos2 = temppos2 - _gpos;
            tempdist = temppos2.magnitude;
            if (tempdist < dist)
            {
                mini = i;
                dist = tempdist;
            }
        }
        dist = double.MaxValue;
        // Fine pass over every bone of the chosen element and the elements on either side.
        for(int el = mini - 1; el <= mini + 1; el++)
        {
            if (el >= 0 && el < _nearRoad.roadElements.Count)
            {
                for (int j = 0; j < _nearRoad.roadElements[el].bonePos.Count; j++)
                {
                    temppos = _nearRoad.roadElements[el].bonePos[j];
                    temppos2 = temppos;
                    temppos2.y = _gpos.y;
                    temppos2 = temppos2 - _gpos;
                    tempdist = temppos2.magnitude;
                    if (tempdist < dist)
                    {
                        mini = el;
                        minj = j;
                        dist = tempdist;
                        result = temppos;
                    }
                }
            }
        }

        // Neighbour bones may come from the adjacent element; the next one reads bonePos[1]
        // because bonePos[0] repeats the current element's last bone.
        Vector3d prevBone = result;
        Vector3d nextBone = result;
        if (minj - 1 >= 0)
            prevBone = _nearRoad.roadElements[mini].bonePos[minj - 1];
        else if (mini - 1 >= 0)
            prevBone = _nearRoad.roadElements[mini - 1].bonePos[_nearRoad.roadElements[mini - 1].bonePos.Count - 1];

        if (mini >= 0)
        {
            if (minj + 1 < _nearRoad.roadElements[mini].bonePos.Count)
                nextBone = _nearRoad.roadElements[mini].bonePos[minj + 1];
            else if (mini + 1 < _nearRoad.roadElements.Count)
                nextBone = _nearRoad.roadElements[mini + 1].bonePos[1];
        }

        Vector3d c = _gpos - result;
        Vector3d b1 = prevBone - result;
        c.y = 0;
        b1.y = 0;
        c = c.normalized;
        b1 = b1.normalized;
        Vector3d b;
        // A positive dot product means _gpos lies on the previous bone's side of the nearest bone,
        // so that segment is used; otherwise the next one is.
        if (Vector3d.Dot(c, b1) > 0)
        {
            b = prevBone;
        }
        else
        {
            b = nextBone;
        }
        Vector3d res1;
        Vector3d res2;
        Vector3d pos_w_h = _gpos;
        Vector3d b_w_h = b;
        Vector3d r_w_h = result;
        pos_w_h.y = 0;
        b_w_h.y = 0;
        r_w_h.y = 0;
        temp = r_w_h - b_w_h;
        double dd = temp.magnitude;
        if (dd == 0d)
        {
            _perpendicular = Vector3d.zero;
            return result;
        }
        else
        {
            temp = b_w_h - r_w_h;
            _perpendicular = Vector3d.Cross(temp.normalized, Vector3d.up);
        }
        res1 = result;
        res2 = b;

        // d is the distance from b along the segment to the projection of _gpos. Example: b at 0,
        // 0, nearest bone at 10, 0 and _gpos at 7, 3 give d 7 and dd 10, so the result lies 70% of
        // the way from b, height blended the same way.
        Vector3d temp1 = r_w_h - b_w_h;
        Vector3d temp2 = pos_w_h - b_w_h;
        double d = Vector3d.Project(temp2, temp1.normalized).magnitude;
        result = Vector3d.Lerp(res2, res1, d / dd);
        return result;
    }
}
