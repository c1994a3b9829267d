/*
 * Scatters prefab instances over the map in categories and streams them in and out as the
 * generation area moves. Each frame Upd reads the draw distance, then each categoryClass first
 * builds object records for newly needed chunks on a jittered grid, filtered by chance, biome,
 * road and POI rules, and then instantiates or destroys GameObjects within per-frame budgets.
 * Every random draw is seeded from the map seed, the category's rndCategoryOffset and grid
 * positions, so a chunk that leaves range and returns is generated from the same seeds again. With
 * saveDestroy, instances destroyed by other code are remembered per chunk, and FStart loads them
 * from save data so they are not rebuilt. The tiles cache of nearby roads and POIs is shared by
 * every category that sets useTile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class objGenScript : MonoBehaviour
{
    [System.Serializable]
    public class perbiomeClass
    {
        public string name;
        public List<categoryClass> categories;
    }
    [System.Serializable]
    public class categoryClass
    {
        public string name;
        /// <summary>
        /// Added to every seed this category uses and also the key of its entries in the saved
        /// obj_destroyed data, so changing it reshuffles the layout and stops saved destroyed
        /// objects from matching; two categories with the same value share both.
        /// </summary>
        public int rndCategoryOffset;
        public bool disable;
        /// <summary>
        /// none switches the check off; otherwise the category is generated only while
        /// mainscript.CheckHoliday reports onlyOnHoliday, and is suppressed while it reports
        /// disableOnHoliday.
        /// </summary>
        public mainscript.holiday onlyOnHoliday;
        public mainscript.holiday disableOnHoliday;
        /// <summary>
        /// Fraction of the global drawDist that is clamped to drawDistMin..drawDistMax and rounded
        /// to give this category's own draw distance.
        /// </summary>
        public float drawDistPercent;
        public float drawDistMin;
        public float drawDistMax;
        public float minDistFromRoad;
        public float maxDistFromRoad;
        public float minDistFromPOI;
        /// <summary>
        /// 0 rejects every cell closer than minDistFromRoad to a road; otherwise a near-road cell
        /// survives only if its roll r is at most currentChance times this value.
        /// </summary>
        public float nearRoadMultiplier;
        public bool useTerrainHeight;
        public bool useRemoveInsidePOI;
        public float offsetty;
        /// <summary>
        /// Cell size for chunkID, which keys the biome cache, the per-chunk chance seed and the
        /// destroyed buckets; it is separate from currentChunkSize, the generation chunk derived
        /// from the draw distance.
        /// </summary>
        public float chunkSize;
        public bool saveDestroy;
        public bool useTile;
        /// <summary>
        /// Spacing of candidate cells; each cell yields at most one object.
        /// </summary>
        public float gridSize;
        /// <summary>
        /// Jitter of each object inside its cell, as a fraction of gridSize on either side.
        /// </summary>
        public float tollas;
        /// <summary>
        /// Indexed by the biome number from terrainGenSettings.GetFirstBiomeInt and multiplied into
        /// the cell chance.
        /// </summary>
        public List<float> biomeMultipliers;
        public float chanceMultiplier;
        /// <summary>
        /// Weighted list; one entry is picked per chunkID and a value between its min and max
        /// becomes the base chance.
        /// </summary>
        public List<randomPropertyClass> chance;
        public bool useRandomRotY;
        public bool useRandomRotXZ;
        public List<randomPropertyClass> randomRotXZ;
        public bool useRandomScale;
        public List<randomPropertyClass> randomScale;
        public List<prefabClass> prefabs;

        public float currentDrawDist;
        public float currentChunkSize;
        /// <summary>
        /// Cells per side of one generation chunk.
        /// </summary>
        public int resolution;
        public float offset;
        public float chanceMultiplierBiome;
        public float lastDrawDist;

        public objGenScript script;
        /// <summary>
        /// Per-cell working values of UpdGen and UpdPlaceRemove, overwritten on each cell rather
        /// than carrying state from one cell to the next.
        /// </summary>
        Vector3d posID;
        Vector3d chunkID;
        int biome;
        System.Random chunkRnd;
        System.Random objRnd;
        float currentChance;
        float r;
        float tollasx;
        float tollasz;
        Vector3d gpos;
        Vector3d gposID;
        List<roadGenScript.roadClass> roadsNear;
        List<poiGenScript.poiClass> poisNear;
        Vector3d roadpoint;
        bool roadTooClose;
        Vector3d poipoint;
        bool poiTooClose;
        bool inPoiQuad;
        Vector3d tile;
        bool roadTooFar;
        float selected;
        float lmaxChance;
        int selectedRandomRotXZ;
        float selectedMinXZRot;
        float selectedMaxXZRot;
        int selectedRandomScale;
        int count;
        int selectedChance;
        int biomeInt;
        objClass currentObj;
        tileClass currentTileClass;
        randomRock[] rr;
        soundplayscript[] sp;
        int placed;
        int removed;
        Vector3d firstGenAround;

        /// <summary>
        /// Must run before any update, since every other method reads global settings through
        /// script.
        /// </summary>
        public void Init(objGenScript _script)
        {
            script = _script;
        }

        /// <summary>
        /// The grid is recomputed only when the rounded draw distance changes. E.g. drawDist 1000
        /// at 0.5 gives 500, clamped to a drawDistMax of 400; with chunkDivider 4 the chunk is
        /// 400*2/4 = 200, gridSize 8 gives resolution 25, currentChunkSize 200 and offset -(25/2)*8
        /// = -96 with integer division, so cells run from -96 to +96 around each chunk position.
        /// </summary>
        public void UpdChunksNeeded()
        {
            currentDrawDist = Mathf.Round(Mathf.Clamp(script.drawDist * drawDistPercent, drawDistMin, drawDistMax));
            if (lastDrawDist != currentDrawDist)
            {
                currentChunkSize = currentDrawDist * 2f / script.chunkDivider;
                resolution = Mathf.RoundToInt(currentChunkSize / gridSize);
                currentChunkSize = Mathf.Round(resolution) * gridSize;
                offset = -Mathf.FloorToInt(resolution / 2) * gridSize;
            }

            lastDrawDist = currentDrawDist;

            // While disabled or outside its holiday rules the needed list is emptied, so UpdGen
            // generates nothing and flags every existing object for removal.
            if (script.disabled || disable || (onlyOnHoliday != mainscript.holiday.none && !mainscript.CheckHoliday(onlyOnHoliday)) || (disableOnHoliday != mainscript.holiday.none && mainscript.CheckHoliday(disableOnHoliday)))
            {
                chunksNeeded.Clear();
                return;
            }

            chunksNeeded = script.mapSetting.GetChunksNeeded(currentChunkSize, script.chunkDivider);
            for (int i = 0; i < chunksNeeded.Count; i++)
            {
                // Each needed position goes through mainscript.Snap with gridSize before it serves
                // as a generatedChunks key and as the origin of that chunk's cells.
                chunksNeeded[i] = mainscript.Snap(chunksNeeded[i], gridSize);
            }
        }
        /// <summary>
        /// Builds objClass records for each needed chunk once, then flags chunks that fell out of
        /// range. With _moreFrame at most one chunk is generated per call, spreading the cost over
        /// frames; without it every pending chunk is done at once. Instances are created later by
        /// UpdPlaceRemove.
        /// </summary>
        public void UpdGen(bool _moreFrame)
        {
            UpdChunksNeeded();

            for (int i = 0; i < chunksNeeded.Count; i++)
            {
                if (!generatedChunks.ContainsKey(chunksNeeded[i]))
                {
                    generatedChunks.Add(chunksNeeded[i], new chunkClass());
                }

                if (!generatedChunks[chunksNeeded[i]].generated)
                {
                    for (int x = 0; x < resolution; x++)
                    {
                        for (int z = 0; z < resolution; z++)
                        {
                            // Cell origin; the loop index z steps along the x axis and x along the
                            // z axis, which still covers every cell of the resolution by
                            // resolution grid.
                            posID = chunksNeeded[i] + new Vector3d(1, 0, 1) * offset + new Vector3d(z, 0, x) * gridSize;
                            chunkID = mainscript.GetChunkPos(posID, chunkSize);

                            chanceMultiplierBiome = 1;
                            // The first biome of each chunkID is looked up once and cached;
                            // UpdPlaceRemove later reads the same entry to set up sounds.
                            if (biomes.TryGetValue(chunkID, out biomeInt))
                            {
                                chanceMultiplierBiome *= biomeMultipliers[biomeInt];
                            }
                            else
                            {
                                biome = terrainGenSettings.GetFirstBiomeInt(chunkID);
                                biomes.Add(chunkID, biome);
                                chanceMultiplierBiome *= biomeMultipliers[biome];
                            }

                            // Seeded only from the map seed, rndCategoryOffset and chunkID, so
                            // every cell sharing a chunkID draws the same chance entry and value.
                            chunkRnd = new System.Random(script.mapSetting.seed + rndCategoryOffset + chunkID.GetHashCode());
                            selectedChance = SelectRandomProperty(chance, chunkRnd);
                            // E.g. an entry with min 0.1 and max 0.5 and a draw of 0.5 gives 0.3;
                            // with chanceMultiplier 1 and a biome multiplier of 0.5 the cell
                            // chance is 0.15.
                            currentChance = Mathf.Lerp(chance[selectedChance].min, chance[selectedChance].max, (float)chunkRnd.NextDouble()) * chanceMultiplier * chanceMultiplierBiome;

                            // Per-cell generator; r, the jitter, the object seed, prefab,
                            // rotations and scale are all drawn from it in this fixed order, so
                            // adding or reordering a draw changes every later value of every
                            // object.
                            objRnd = new System.Random(script.mapSetting.seed + rndCategoryOffset + posID.GetHashCode() + Mathd.Round((posID - chunkID).sqrMagnitude).GetHashCode());
                            r = (float)objRnd.NextDouble();
                            // A cell keeps an object when r is at most currentChance times
                            // globalChanceMultiplier; r is reused below by the near-road test.
                            if (r > currentChance * script.globalChanceMultiplier)
                                continue;

                            tollasx = (float)objRnd.NextDouble();
                            tollasz = (float)objRnd.NextDouble();
                            gpos = posID;
                            // E.g. tollas 0.5 with gridSize 8 moves the object up to 4 units
                            // either way on x and z.
                            gpos.x += Mathf.Lerp(-tollas, tollas, tollasx) * gridSize;
                            gpos.z += Mathf.Lerp(-tollas, tollas, tollasz) * gridSize;
                            gposID = gpos;

                            // gposID is the key stored on destruction; it is taken before height
                            // and offset are applied, so y changes never break the match. It is
                            // filed under its own chunk, the one a loaded save can compute.
                            if (saveDestroy && destroyed.TryGetValue(mainscript.GetChunkPos(gposID, chunkSize), out var destroyedHere) && destroyedHere.Contains(gposID))
                                continue;

                            roadsNear = null;
                            poisNear = null;
                            // Neighbour lists are fetched only when a rule or the height needs
                            // them; otherwise they stay null, and every later use is guarded by
                            // the same conditions.
                            if (useTerrainHeight || useRemoveInsidePOI || minDistFromRoad > 0 || maxDistFromRoad > 0 || minDistFromPOI > 0)
                            {
                                if (useTile)
                                {
                                    // The first position queried in a tile fills the shared cache
                                    // with its own RoadsNear and POIsNear results, and later
                                    // positions in that tile, from any category of this script,
                                    // reuse those lists.
                                    tile = mainscript.GetChunkPos(gpos, script.tileSize);
                                    if (script.tiles.TryGetValue(tile, out currentTileClass))
                                    {
                                        roadsNear = currentTileClass.nearRoads;
                                        poisNear = currentTileClass.poisNear;
                                    }
                                    else
                                    {
                                        script.tiles.Add(tile, new tileClass());
                                        roadsNear = mapSettingScript.RoadsNear(gpos);
                                        poisNear = mapSettingScript.POIsNear(gpos, script.tileSize);

                                        script.tiles[tile].nearRoads = roadsNear;
                                        script.tiles[tile].poisNear = poisNear;
                                    }
                                }
                                else
                                {
                                    roadsNear = mapSettingScript.RoadsNear(gpos);
                                    poisNear = mapSettingScript.POIsNear(gpos, script.tileSize);
                                }
                            }

                            // Distances are horizontal because the road point takes gpos.y. E.g.
                            // with currentChance 0.3 and nearRoadMultiplier 0.5 only rolls up to
                            // 0.15 survive near a road, halving the density there.
                            if (minDistFromRoad > 0)
                            {
                                roadTooClose = false;
                                for (int i1 = 0; i1 < roadsNear.Count; i1++)
                                {
                                    roadpoint = roadGenScript.NearestPointOnRoadBone(gpos, roadsNear[i1]);
                                    roadpoint.y = gpos.y;
                                    if ((roadpoint - gpos).magnitude < minDistFromRoad)
                                    {
                                        if (nearRoadMultiplier == 0 || r > currentChance * nearRoadMultiplier)
                                        {
                                            roadTooClose = true;
                                            break;
                                        }
                                    }
                                }

                                if (roadTooClose)
                                    continue;
                            }

                            // At least one nearby road must lie within maxDistFromRoad; an empty
                            // roadsNear rejects the cell.
                            if (maxDistFromRoad > 0)
                            {
                                roadTooFar = true;
                                for (int i1 = 0; i1 < roadsNear.Count; i1++)
                                {
                                    roadpoint = roadGenScript.NearestPointOnRoadBone(gpos, roadsNear[i1]);
                                    roadpoint.y = gpos.y;
                                    if ((roadpoint - gpos).magnitude < maxDistFromRoad)
                                    {
                                        roadTooFar = false;
                                        break;
                                    }
                                }

                                if (roadTooFar)
                                    continue;
                            }

                            if (minDistFromPOI > 0)
                            {
                                poiTooClose = false;
                                for (int i1 = 0; i1 < poisNear.Count; i1++)
                                {
                                    // Horizontal distance to the POI position, as for roads.
                                    poipoint = poisNear[i1].pos;
                                    poipoint.y = gpos.y;
                                    if ((poipoint - gpos).magnitude < minDistFromPOI)
                                    {
                                        poiTooClose = true;
                                        break;
                                    }
                                }

                                if (poiTooClose)
                                    continue;
                            }

                            if (useRemoveInsidePOI)
                            {
                                // A cell inside any terrain-hole or no-object quad of a nearby POI
                                // is skipped; the breaks leave both loops at the first hit.
                                inPoiQuad = false;
                                for (int i1 = 0; i1 < poisNear.Count; i1++)
                                {
                                    for (int i2 = 0; i2 < poisNear[i1].terrainHoleQuads.Count; i2++)
                                    {
                                        if (mainscript.IsPointInRectangle(gpos, poisNear[i1].terrainHoleQuads[i2].corners))
                                        {
                                            inPoiQuad = true;
                                            break;
                                        }
                                    }
                                    if (inPoiQuad)
                                        break;
                                    for (int i2 = 0; i2 < poisNear[i1].noObjQuads.Count; i2++)
                                    {
                                        if (mainscript.IsPointInRectangle(gpos, poisNear[i1].noObjQuads[i2].corners))
                                        {
                                            inPoiQuad = true;
                                            break;
                                        }
                                    }
                                    if (inPoiQuad)
                                        break;
                                }

                                if (inPoiQuad)
                                    continue;
                            }

                            if (useTerrainHeight)
                            {
                                // Without useTerrainHeight y keeps the cell's posID height;
                                // offsetty is added in both cases.
                                gpos.y = script.terrain.Height(gpos, roadsNear, poisNear);
                            }

                            gpos.y += offsetty;

                            currentObj = new objClass();

                            // Stored so randomRock parts can be seeded identically each time the
                            // object is instantiated.
                            currentObj.seed = objRnd.Next(int.MinValue, int.MaxValue);

                            // Same weighting as SelectRandomProperty: a chance of 0 counts as 1.
                            // E.g. weights 0 and 3 total 4; a draw of 0.8 gives 0.8-1 <= 0 and
                            // picks index 0, a draw of 2.0 goes 1.0 then -2.0 and picks index 1.
                            lmaxChance = 0;
                            for (int i1 = 0; i1 < prefabs.Count; i1++)
                            {
                                if (prefabs[i1].chance == 0)
                                {
                                    lmaxChance += 1;
                                }
                                else
                                {
                                    lmaxChance += prefabs[i1].chance;
                                }
                            }

                            selected = (float)objRnd.NextDouble() * lmaxChance;
                            for (int i1 = 0; i1 < prefabs.Count; i1++)
                            {
                                if (prefabs[i1].chance == 0)
                                {
                                    selected -= 1;
                                }
                                else
                                {
                                    selected -= prefabs[i1].chance;
                                }

                                if (selected <= 0)
                                {
                                    currentObj.prefabIndex = i1;
                                    break;
                                }
                            }

                            if (useRandomRotY)
                            {
                                currentObj.rot.y = (float)objRnd.NextDouble() * 360;
                            }

                            if (useRandomRotXZ)
                            {
                                selectedRandomRotXZ = SelectRandomProperty(randomRotXZ, objRnd);
                                selectedMinXZRot = randomRotXZ[selectedRandomRotXZ].min;
                                selectedMaxXZRot = randomRotXZ[selectedRandomRotXZ].max;
                                // One coin flip negates both bounds, so the x and z tilts share a
                                // sign; each then takes its own point in the range.
                                if (objRnd.Next(0, 2) == 0)
                                {
                                    selectedMinXZRot = -selectedMinXZRot;
                                    selectedMaxXZRot = -selectedMaxXZRot;
                                }
                                currentObj.rot.x = Mathf.Lerp(selectedMinXZRot, selectedMaxXZRot, (float)objRnd.NextDouble());
                                currentObj.rot.z = Mathf.Lerp(selectedMinXZRot, selectedMaxXZRot, (float)objRnd.NextDouble());
                            }

                            // A prefab's own scale ranges take precedence over the category's;
                            // with neither the scale is 1.
                            if (prefabs[currentObj.prefabIndex].useOverrideRandomScale)
                            {
                                selectedRandomScale = SelectRandomProperty(prefabs[currentObj.prefabIndex].randomScale, objRnd);
                                currentObj.scale = Mathf.Lerp(prefabs[currentObj.prefabIndex].randomScale[selectedRandomScale].min, prefabs[currentObj.prefabIndex].randomScale[selectedRandomScale].max, (float)objRnd.NextDouble());
                            }
                            else if (useRandomScale)
                            {
                                selectedRandomScale = SelectRandomProperty(randomScale, objRnd);
                                currentObj.scale = Mathf.Lerp(randomScale[selectedRandomScale].min, randomScale[selectedRandomScale].max, (float)objRnd.NextDouble());
                            }
                            else
                            {
                                currentObj.scale = 1;
                            }

                            currentObj.chunkID = chunkID;
                            currentObj.posID = posID;
                            currentObj.gposID = gposID;
                            currentObj.gpos = gpos;
                            currentObj.place = true;
                            // Keyed by gposID, the same position used for destroyed lookups and
                            // saves.
                            generatedChunks[chunksNeeded[i]].objs.Add(gposID, currentObj);
                        }
                    }
                    
                    // The chunk is marked done even if it produced no objects; with _moreFrame the
                    // loop stops after this one chunk.
                    generatedChunks[chunksNeeded[i]].generated = true;
                    if (_moreFrame)
                        break;
                }
            }

            // Out-of-range chunks get every object flagged place = false and are dropped only once
            // none still holds an instance, letting UpdPlaceRemove destroy them within its budget
            // first. Keys are collected because the dictionary cannot change while enumerated. A
            // dropped chunk loses its generated flag and is generated from the same seeds if
            // needed again.
            chunksToRemove.Clear();
            foreach (var chunk in generatedChunks)
            {
                if (!chunksNeeded.Contains(chunk.Key))
                {
                    count = 0;
                    foreach (var obj in chunk.Value.objs)
                    {
                        obj.Value.place = false;
                        if (obj.Value.obj != null)
                        {
                            count++;
                        }
                    }
                    if (count == 0)
                    {
                        chunksToRemove.Add(chunk.Key);
                    }
                }
                else
                {
                    // Back in range before it was dropped: its objects are placed again.
                    foreach (var obj in chunk.Value.objs)
                    {
                        obj.Value.place = true;
                    }
                }
            }
            for (int i = 0; i < chunksToRemove.Count; i++)
            {
                generatedChunks.Remove(chunksToRemove[i]);
            }
        }
        /// <summary>
        /// Turns records into scene objects: wanted records without an instance are instantiated,
        /// unwanted ones with an instance destroyed. Chunks are visited nearest to
        /// GetFirstGenAround first, so with _moreFrame the placePerFrame and removePerFrame budgets
        /// go to the closest objects. The counters reset on each call, so every category gets its
        /// own budget.
        /// </summary>
        public void UpdPlaceRemove(bool _moreFrame)
        {
            placed = 0;
            removed = 0;
            placeOrder = generatedChunks.Keys.ToList();
            firstGenAround = script.mapSetting.GetFirstGenAround();

            placeOrder = placeOrder.OrderBy(x => (x - firstGenAround).sqrMagnitude).ToList();
            for (int i = 0; i < placeOrder.Count; i++)
            {
                generatedChunks[placeOrder[i]].objsToRemove.Clear();
                foreach (var obj in generatedChunks[placeOrder[i]].objs)
                {
                    if (obj.Value.place)
                    {
                        // placed being true while obj reads null means other code destroyed the
                        // instance, since this method clears placed before its own Destroy. Such
                        // objects are recorded under the chunk of their key and dropped from objs
                        // so they are never rebuilt; deletion waits until enumeration ends.
                        if (saveDestroy && obj.Value.placed && obj.Value.obj == null)
                        {
                            Vector3d destroyedChunk = mainscript.GetChunkPos(obj.Key, chunkSize);
                            if (!destroyed.ContainsKey(destroyedChunk))
                            {
                                destroyed.Add(destroyedChunk, new List<Vector3d>());
                            }
                            destroyed[destroyedChunk].Add(obj.Key);
                            generatedChunks[placeOrder[i]].objsToRemove.Add(obj.Key);
                        }
                        else if (obj.Value.obj == null)
                        {
                            if (!_moreFrame || placed < script.placePerFrame)
                            {
                                obj.Value.obj = Instantiate(prefabs[obj.Value.prefabIndex].prefab, mainscript.UnityPosFromGlobal(obj.Value.gpos), Quaternion.Euler(obj.Value.rot), script.parent);
                                rr = obj.Value.obj.GetComponentsInChildren<randomRock>();
                                for (int i1 = 0; i1 < rr.Length; i1++)
                                {
                                    // Each randomRock child gets the object seed plus its index,
                                    // distinct per child and the same on every instantiation.
                                    rr[i1].FStart(obj.Value.seed + i1);
                                }
                                sp = obj.Value.obj.GetComponentsInChildren<soundplayscript>();
                                for (int i1 = 0; i1 < sp.Length; i1++)
                                {
                                    // The biomes entry for chunkID always exists, because UpdGen
                                    // cached it while creating the record.
                                    sp[i1].FStart(biomes[obj.Value.chunkID]);
                                }
                                obj.Value.obj.transform.localScale = Vector3.one * obj.Value.scale;
                                obj.Value.placed = true;
                                placed++;
                            }
                        }
                    }
                    else
                    {
                        if (obj.Value.obj != null)
                        {
                            if (!_moreFrame || removed < script.removePerFrame)
                            {
                                // placed is cleared before Destroy so the next pass does not take
                                // this removal for an external destruction.
                                obj.Value.placed = false;
                                Destroy(obj.Value.obj);
                                removed++;
                            }
                        }
                    }

                    // Once both budgets are spent the rest of this chunk is skipped; later chunks
                    // still run, but the counters hold back further placements and removals.
                    if (_moreFrame && placed >= script.placePerFrame && removed >= script.removePerFrame)
                        break;
                }

                for (int i1 = 0; i1 < generatedChunks[placeOrder[i]].objsToRemove.Count; i1++)
                {
                    generatedChunks[placeOrder[i]].objs.Remove(generatedChunks[placeOrder[i]].objsToRemove[i1]);
                }
            }
        }

        /// <summary>
        /// Per-category cache of the first biome of each chunkID.
        /// </summary>
        public Dictionary<Vector3d, int> biomes = new Dictionary<Vector3d, int>();
        public List<Vector3d> chunksNeeded = new List<Vector3d>();
        public List<Vector3d> chunksToRemove = new List<Vector3d>();

        /// <summary>
        /// Records per snapped generation-chunk position; entries stay until out of range with no
        /// live instances.
        /// </summary>
        public Dictionary<Vector3d, chunkClass> generatedChunks = new Dictionary<Vector3d, chunkClass>();

        /// <summary>
        /// Destroyed gposIDs bucketed by their chunk at chunkSize, filled from save data in FStart
        /// and from external destructions in UpdPlaceRemove.
        /// </summary>
        public Dictionary<Vector3d, List<Vector3d>> destroyed = new Dictionary<Vector3d, List<Vector3d>>();

        public List<Vector3d> placeOrder = new List<Vector3d>();
    }

    [System.Serializable]
    public class chunkClass
    {
        /// <summary>
        /// Stays false until every cell of the chunk has been processed.
        /// </summary>
        public bool generated;
        public Dictionary<Vector3d, objClass> objs = new Dictionary<Vector3d, objClass> { };
        public List<Vector3d> objsToRemove = new List<Vector3d>();
    }

    [System.Serializable]
    public class prefabClass
    {
        /// <summary>
        /// A value of 0 counts as weight 1 when a prefab is picked.
        /// </summary>
        public float chance;
        public GameObject prefab;
        public bool useOverrideRandomScale;
        public List<randomPropertyClass> randomScale;
    }
    [System.Serializable]
    public class randomPropertyClass
    {
        /// <summary>
        /// A value of 0 counts as weight 1, as in prefabClass.
        /// </summary>
        public float chance;
        public float min;
        public float max;
    }
    [System.Serializable]
    public class objClass
    {
        public int seed;
        public Vector3d chunkID;
        public Vector3d posID;
        public Vector3d gposID;
        public Vector3d gpos;
        public Vector3 rot;
        public float scale;
        public int prefabIndex;
        public GameObject obj;
        public bool place;
        public bool placed;
    }

    public bool disabled;
    public terrainGenSettings terrain;
    public int chunkDivider;
    /// <summary>
    /// Cell size of the shared tiles cache, also passed to POIsNear as its second argument.
    /// </summary>
    public float tileSize;
    /// <summary>
    /// Per-category limits on instantiations and destructions per call when _moreFrame is set.
    /// </summary>
    public int placePerFrame;
    public int removePerFrame;
    public float globalChanceMultiplier;
    public List<categoryClass> categories;
    public mapSettingScript mapSetting;
    public Transform parent;
    public int index;

    /// <summary>
    /// Scratch values for SelectRandomProperty, shared by every caller.
    /// </summary>
    public static float lmaxChance;
    public static float selected;
    public float drawDist;
    /// <summary>
    /// Weighted pick where a chance of 0 counts as 1. E.g. chances 2, 0 and 1 total 4; a draw of
    /// 0.6 gives 2.4, then 0.4 after the first entry and -0.6 after the second, so index 1 is
    /// returned. An empty list returns -1.
    /// </summary>
    public static int SelectRandomProperty(List<randomPropertyClass> _list, System.Random _rnd)
    {
        lmaxChance = 0;
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i].chance == 0)
            {
                lmaxChance += 1;
            }
            else
            {
                lmaxChance += _list[i].chance;
            }
        }

        selected = ((float)_rnd.NextDouble()) * lmaxChance;
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i].chance == 0)
            {
                selected -= 1;
            }
            else
            {
                selected -= _list[i].chance;
            }

            if (selected <= 0)
            {
                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// Must run before Upd: it binds the categories, provides an empty parent and loads saved
    /// destroyed positions. index selects this generator's part of obj_destroyed, and each
    /// category's entries are found by its rndCategoryOffset.
    /// </summary>
    public void FStart(mapSettingScript _mapSetting, int _index)
    {
        mapSetting = _mapSetting;
        index = _index;
        for (int i = 0; i < categories.Count; i++)
        {
            categories[i].Init(this);
        }
        // A parent that already has children is destroyed. The transform stays non-null until end
        // of frame, so it is let go here and the next check replaces it straight away.
        if (parent != null && parent.childCount != 0)
        {
            Destroy(parent.gameObject);
            parent = null;
        }
        if (parent == null)
        {
            parent = new GameObject().transform;
            parent.name = "ObjGenParent";
        }

        if (savedatascript.s != null && savedatascript.s.data != null && savedatascript.s.data.obj_destroyed != null && savedatascript.s.data.obj_destroyed.ContainsKey(index) && savedatascript.s.data.obj_destroyed[index] != null)
        {
            Vector3d loadedObj;
            Vector3d loadedChunkPos;
            for (int i = 0; i < categories.Count; i++)
            {
                if (savedatascript.s.data.obj_destroyed[index].ContainsKey(categories[i].rndCategoryOffset) && savedatascript.s.data.obj_destroyed[index][categories[i].rndCategoryOffset] != null)
                {
                    for (int i1 = 0; i1 < savedatascript.s.data.obj_destroyed[index][categories[i].rndCategoryOffset].Length; i1++)
                    {
                        loadedObj = savedatascript.s.data.obj_destroyed[index][categories[i].rndCategoryOffset][i1];
                        // Re-bucketed using the category chunkSize, matching the key (the chunk of
                        // the object's own position) used when destroyed entries are written.
                        loadedChunkPos = mainscript.GetChunkPos(loadedObj, categories[i].chunkSize);
                        if (!categories[i].destroyed.ContainsKey(loadedChunkPos))
                        {
                            categories[i].destroyed.Add(loadedChunkPos, new List<Vector3d>());
                        }
                        categories[i].destroyed[loadedChunkPos].Add(loadedObj);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Generation runs before placement so chunks built this frame can get instances in the same
    /// frame.
    /// </summary>
    public void Upd(bool _moreFrame)
    {
        drawDist = settingsscript.s.S.GetDrawDistance();
        UpdGen(_moreFrame);
        UpdPlaceRemove(_moreFrame);
    }
    public void UpdGen(bool _moreFrame)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            categories[i].UpdGen(_moreFrame);
        }
    }
    public void UpdPlaceRemove(bool _moreFrame)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            categories[i].UpdPlaceRemove(_moreFrame);
        }
    }
    /// <summary>
    /// Nearby roads and POIs per tile of tileSize, filled on first use by any category with
    /// useTile.
    /// </summary>
    public Dictionary<Vector3d, tileClass> tiles = new Dictionary<Vector3d, tileClass>();

    [System.Serializable]
    public class tileClass
    {
        public List<roadGenScript.roadClass> nearRoads = new List<roadGenScript.roadClass>();
        public List<poiGenScript.poiClass> poisNear = new List<poiGenScript.poiClass>();
    }
}
