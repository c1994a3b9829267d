/*
 * Tests of the world generators on maps made by sceneBuilder.Build: buildings (pois) beside roads,
 * their spawning and saved state, scenery objects by category, tumbleweeds, and the switches that
 * clear them. Each test builds a map, runs EngineLoop frames and then reads the generators' chunk
 * tables directly: poiGens[0] for buildings, the categories of objGens[0] for scenery and
 * roadGens[0] for roads. Prefab parks test prefabs under one inactive holder, FurnishShop adds
 * contents to the shop prefab before any frame runs, and MoveTo teleports the player to a global
 * position so that distance-driven spawning and removal run. Distances are flat, with y ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PoiAndSceneryTests
{
    /// <summary>
    /// Kept across tests; it is created once and left inactive, so prefabs under it never run their
    /// components.
    /// </summary>
    static GameObject holder;
    static GameObject Prefab(string name)
    {
        if (holder == null) { holder = new GameObject("TestPrefabs"); holder.SetActive(false); }
        var g = new GameObject(name);
        g.transform.SetParent(holder.transform, false);
        return g;
    }

    /// <summary>
    /// All buildings of the first building generator, over every chunk.
    /// </summary>
    static List<poiGenScript.poiClass> Pois(mapSettingScript m) => m.poiGens[0].chunks.Values.SelectMany(c => c.pois.Values).ToList();
    /// <summary>
    /// Only objects that are actually placed, with a live obj.
    /// </summary>
    static List<objGenScript.objClass> Placed(objGenScript.categoryClass c) => c.generatedChunks.Values.SelectMany(ch => ch.objs.Values).Where(o => o.obj != null).ToList();
    /// <summary>
    /// Copies b's height onto a so that only x and z count.
    /// </summary>
    static double Flat(Vector3d a, Vector3d b) { a.y = b.y; return (a - b).magnitude; }

    /// <summary>Flat distance to the nearest generated road (its bone polylines).</summary>
    static double RoadDist(mapSettingScript m, Vector3d p)
    {
        double best = double.MaxValue;
        foreach (var r in m.roadGens[0].chunks.Values.SelectMany(c => c.roads))
            foreach (var e in r.roadElements)
                for (int i = 1; i < e.bonePos.Count; i++)
                {
                    // a, d and p are flattened to y = 0 so the distance is horizontal.
                    Vector3d a = e.bonePos[i - 1], d = e.bonePos[i] - a; a.y = d.y = 0; p.y = 0;
                    // Projects p onto the segment from a to a + d, clamped to its ends; the 1e-9
                    // floor keeps a zero-length segment from dividing by zero, and t is 0 there.
                    double t = System.Math.Clamp(Vector3d.Dot(p - a, d) / System.Math.Max(d.sqrMagnitude, 1e-9), 0, 1);
                    best = System.Math.Min(best, (a + d * t - p).magnitude);
                }
        return best;
    }

    static void MoveTo(mapSettingScript m, Vector3d g)
    {
        // The target is set 1 m above the generated terrain height at that spot before
        // teleporting.
        g.y = m.terrainGenSettings[0].Height(g) + 1;
        mainscript.s.player.Teleport(mainscript.UnityPosFromGlobal(g));
    }

    /// <summary>Gives the shop a fuel tank, a loot point, a fixed spawn and a part slot with its proper part.</summary>
    static void FurnishShop()
    {
        var db = itemdatabase.s;
        var part = Prefab("Wheel");
        part.AddComponent<Rigidbody>();
        part.AddComponent<pickupable>();
        part.AddComponent<partscript>();
        // The id is the next free index, and the prefab is appended at that index, so the id and
        // the position in items agree.
        part.AddComponent<tosaveitemscript>().id = db.items.Length;
        db.items = db.items.Append(part).ToArray();
        var shop = db.pois[(int)itemdatabase.b.shop];
        var p = shop.GetComponent<poiScript>();
        var tank = new GameObject("Tank").AddComponent<tankscript>();
        tank.transform.SetParent(shop.transform, false);
        // 100 units of gasoline; a later test overwrites the amount to check the saved state.
        tank.F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.gasoline, 100));
        p.tanks.Add(tank);
        var loot = new GameObject("Loot").AddComponent<newRandomStuffSpawnScript>();
        loot.transform.SetParent(shop.transform, false);
        // One loot entry: item 0 with chance 1.
        loot.items = new List<newRandomStuffSpawnScript.loot> { new newRandomStuffSpawnScript.loot { id = 0, chance = 1 } };
        var fixedSpawn = Prefab("ShopFixed");
        fixedSpawn.AddComponent<fixedSpawnScript>().items = new List<fixedSpawnScript.fixedItem> { new fixedSpawnScript.fixedItem { id = 1 } };
        p.fixedSpawn = fixedSpawn;
        var slot = new GameObject("Slot").AddComponent<partslotscript>();
        slot.transform.SetParent(shop.transform, false);
        // The slot's proper part is the new wheel, so each shop should spawn with a wheel mounted.
        slot.properPart = part;
        p.partslots.Add(slot);
    }

    [Fact]
    public void BuildingsStandBesideRoadsSpawnNearWithContentsAndKeepTheirStateWhenFar()
    {
        var map = sceneBuilder.Build(1, true);
        // FurnishShop runs after Build and before any frame, so the shops that spawn are
        // furnished.
        FurnishShop();
        EngineLoop.Frames(300);
        Assert.Empty(EngineLoop.errors);
        var pois = Pois(map);
        var start = Assert.Single(pois, p => p.id == (int)itemdatabase.b.startHouse);
        // The player starts within 1 m of the start house's PlayerStart.
        Assert.True((mainscript.s.player.transform.position - start.pobj.transform.Find("PlayerStart").position).magnitude < 1);
        foreach (var p in pois)
        {
            // 45 m beside a road, its left side turned to it: the road runs 45 m to its left.
            Vector3d side = p.pos + (Vector3d)(Quaternion.Euler(p.rot) * Vector3.left * 45);
            // Each building's point 45 m out on its left lies within 0.5 m of some road's bones.
            Assert.True(RoadDist(map, side) < 0.5, $"{p.poiName} at {p.pos}: road {RoadDist(map, side):0.0} m from its side point");
        }
        Vector3d player = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);
        var gen = map.poiGens[0];
        // A building has an object exactly when its flat distance to the player is under
        // lodDistance.
        Assert.All(pois, p => Assert.Equal(Flat(p.pos, player) < gen.lodDistance, p.pobj != null));
        // The nearest shop within item spawn distance, whose contents should therefore be spawned.
        var shop = pois.Where(p => p.id == (int)itemdatabase.b.shop && Flat(p.pos, player) < itemPlaceRemoveScript.s.itemSpawnDist).OrderBy(p => Flat(p.pos, player)).First();
        var ps = shop.pobj;
        Assert.True(shop.spawnedItems && shop.spawnedFixed);
        Assert.True(ps.GetComponentInChildren<newRandomStuffSpawnScript>().spawned);
        Assert.True(ps.GetComponentInChildren<fixedSpawnScript>().spawned);
        Assert.NotNull(ps.partslots[0].part);
        Assert.Equal(ps.posID, ps.tanks[0].posID);
        // The start house stands by the main road: its wire hangs on the nearest pole.
        Assert.True(start.pobj.connectedRope);
        // Each rope is connected to the rope that ClosestRope finds within 200 m of it.
        Assert.All(start.pobj.ropes, r => Assert.Same(map.roadGens[0].ClosestRope(r.transform.position, 200), r.connected));
        Assert.NotNull(start.pobj.ropes[0].connected.GetComponentInParent<roadscript>());

        // Far away: despawned with its state kept; back: respawned with that state, contents not spawned again.
        ps.tanks[0].F.fluids[0].amount = 37;
        // removeDistance + 2000 m east puts the shop well past removal.
        MoveTo(map, shop.pos + new Vector3d(gen.removeDistance + 2000, 0, 0));
        EngineLoop.Frames(20);
        // The object is gone, but the poi keeps a save that holds the tank's 37.
        Assert.True(shop.pobj == null); // destroyed (engine null)
        Assert.Equal(37, shop.save.tanks[0].amount[0]);
        // 60 m east of the shop, inside its spawn range again.
        MoveTo(map, shop.pos + new Vector3d(60, 0, 0));
        EngineLoop.Frames(60);
        Assert.Empty(EngineLoop.errors);
        Assert.NotNull(shop.pobj);
        // A new object is made with the saved 37 restored, and the loot is not spawned a second
        // time.
        Assert.NotSame(ps, shop.pobj);
        Assert.Equal(37, shop.pobj.tanks[0].F.GetAmount());
        Assert.False(shop.pobj.GetComponentInChildren<newRandomStuffSpawnScript>().spawned);
        // Coming back does not add a second start house.
        Assert.Single(Pois(map), p => p.id == (int)itemdatabase.b.startHouse);
        // The player is still about 60 m from the shop, where MoveTo put it.
        Assert.True(Flat(mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position), shop.pos) < 61);
    }

    [Fact]
    public void APartMountedInABuildingStaysInItsSlotAfterAWalkAwayAndBack()
    {
        var map = sceneBuilder.Build(7, true);
        FurnishShop();
        EngineLoop.Frames(30);
        // Shops already spawned with a filled slot after 30 frames.
        var shops = Pois(map).Where(p => p.pobj != null && p.pobj.partslots.Count > 0 && p.pobj.partslots[0].part != null).ToList();
        Assert.NotEmpty(shops);
        Vector3d home = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);
        // 100 m a frame: a frame falls between the item and the building remove distances.
        foreach (int i in Enumerable.Range(1, 25).Concat(Enumerable.Range(0, 25).Reverse()))
        {
            // Out to 2500 m east over 25 frames, then back home over the next 25.
            MoveTo(map, home + new Vector3d(100 * i, 0, 0));
            EngineLoop.Frame();
        }
        // The same poi entries are checked; their objects may be new, but each slot is still
        // filled.
        Assert.All(shops, p => Assert.NotNull(p.pobj.partslots[0].part));
        // No partscript in the scene is left loose, without a slot.
        Assert.All(Object.FindObjectsOfType<partscript>(), p => Assert.NotNull(p.slot));
    }

    [Fact]
    public void SceneryStandsAroundThePlayerOffRoadsAndOutOfBuildingQuadsWithinTheFrameBudgets()
    {
        var map = sceneBuilder.Build(1, true);
        var og = map.objGens[0];
        // Category 1 serves as the bushes here and category 0 as the rocks.
        var bushes = og.categories[1];
        // A bush in every free cell; only the buildings' no-object quads keep them from the buildings.
        bushes.minDistFromPOI = 0; bushes.chance[0].min = bushes.chance[0].max = 1; bushes.biomeMultipliers = new List<float> { 1, 1, 1 };
        // One clip for each biome index 0, 1 and 2; a bush's sound should take the clip of its
        // chunk's biome.
        var clips = new[] { AudioClip.Create("sand", 1, 1, 44100, false), AudioClip.Create("grass", 1, 1, 44100, false), AudioClip.Create("snow", 1, 1, 44100, false) };
        bushes.prefabs[0].prefab.AddComponent<soundplayscript>().biomeClips = clips;
        EngineLoop.Frames(200);
        Assert.Empty(EngineLoop.errors);
        Vector3d player = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);
        var pois = Pois(map);
        foreach (var c in og.categories)
        {
            var placed = Placed(c);
            // Some object of every category stands within half its current draw distance of the
            // player.
            Assert.Contains(placed, o => Flat(o.gpos, player) < c.currentDrawDist / 2);
            // Off the roads as the road generator measures them, with the roads there now.
            Assert.All(placed, o => Assert.DoesNotContain(mapSettingScript.RoadsNear(o.gpos), r => Flat(roadGenScript.NearestPointOnRoadBone(o.gpos, r), o.gpos) < c.minDistFromRoad));
            // No object is within minDistFromPOI of a building or inside any no-object or
            // terrain-hole quad.
            Assert.All(placed, o => Assert.DoesNotContain(pois, p => Flat(p.pos, o.gpos) < c.minDistFromPOI || p.noObjQuads.Concat(p.terrainHoleQuads).Any(q => mainscript.IsPointInRectangle(o.gpos, q.corners))));
            // On the ground, biome sound chosen from the chunk's biome.
            Assert.All(placed.Take(20), o => Assert.Equal(map.terrainGenSettings[0].Height(o.gpos, mapSettingScript.RoadsNear(o.gpos), mapSettingScript.POIsNear(o.gpos, og.tileSize)), o.gpos.y, 3));
        }
        // clips is indexed by the biome recorded for the bush's chunkID.
        Assert.All(Placed(bushes), o => Assert.Same(clips[bushes.biomes[o.chunkID]], o.obj.GetComponent<soundplayscript>().source.clip));
        // With the bushes' minDistFromPOI at 0, some bushes stand nearer a building than the
        // rocks' minimum allows.
        Assert.Contains(Placed(bushes), o => pois.Any(p => Flat(p.pos, o.gpos) < og.categories[0].minDistFromPOI));
        // Rocks are turned by their randomRock from the object's own seed, the same on every placing.
        var rock = Placed(og.categories[0])[0];
        // The placed rotation differs from the stored rot.
        Assert.NotEqual(Quaternion.Euler(rock.rot), rock.obj.transform.rotation);

        // A walk away: places and removes at most the per-frame budget in each category.
        var live = og.categories.Select(c => new HashSet<objGenScript.objClass>(Placed(c))).ToArray();
        // 400 m east; the 40 frames below compare the placed sets from frame to frame for each
        // category.
        MoveTo(map, player + new Vector3d(400, 0, 0));
        int maxUp = 0, maxDown = 0;
        for (int f = 0; f < 40; f++)
        {
            EngineLoop.Frame();
            for (int i = 0; i < live.Length; i++)
            {
                var now = new HashSet<objGenScript.objClass>(Placed(og.categories[i]));
                // Objects new since the last frame count as placed and missing ones as removed;
                // the largest count in any frame is kept.
                maxUp = System.Math.Max(maxUp, now.Count(o => !live[i].Contains(o)));
                maxDown = System.Math.Max(maxDown, live[i].Count(o => !now.Contains(o)));
                live[i] = now;
            }
        }
        // The largest counts equal the budgets exactly, so the walk reaches each budget and never
        // exceeds it.
        Assert.Equal(og.removePerFrame, maxDown);
        Assert.Equal(og.placePerFrame, maxUp);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TumbleweedsRollOnTheGround()
    {
        var map = sceneBuilder.Build(7, true);
        var weeds = new GameObject("Tumbleweeds").AddComponent<thumbleweedMain>();
        weeds.prefab = Prefab("Tumbleweed");
        map.thumbleweeds = new List<thumbleweedMain> { weeds };
        // Eight times the usual 1/60 step, so 120 frames cover 16 s; the step is set back
        // afterwards for later tests.
        EngineLoop.deltaTime = 8f / 60f;
        EngineLoop.Frames(120); // 16 s
        EngineLoop.deltaTime = 1f / 60f;
        Assert.NotEmpty(weeds.weeds);
        foreach (var t in weeds.weeds)
        {
            // The ground a ray down meets: tiles with the road blending, and the start house's foundation.
            Assert.True(Physics.Raycast(t.position + Vector3.up * 1000, Vector3.down, out RaycastHit h));
            // Each weed sits 0.5 above the ground hit by a ray cast down from 1000 m above it.
            Assert.Equal(h.point.y + 0.5f, t.position.y, 2);
        }
    }

    /// <summary>
    /// ToDictionary throws on a repeated gposID, so this also asserts that each cell holds at most
    /// one object.
    /// </summary>
    static Dictionary<Vector3d, objGenScript.objClass> SceneryOf(objGenScript.categoryClass c) => Placed(c).ToDictionary(o => o.gposID);

    [Fact]
    public void ChanceRollKeepsTheSameCellsAndBiomeMultiplierZeroEmptiesThatBiome()
    {
        Dictionary<Vector3d, objGenScript.objClass> Run(float rockChance, List<float> bushBiomes, out List<int> bushBiome)
        {
            // Each run builds its own map, so both runs start from the same generation.
            var map = sceneBuilder.Build(1, true);
            var rocks = map.objGens[0].categories[0];
            // The rocks' chance is fixed to a single value, with min and max alike.
            rocks.chance[0].min = rocks.chance[0].max = rockChance;
            var bushes = map.objGens[0].categories[1];
            bushes.biomeMultipliers = bushBiomes;
            EngineLoop.Frames(150);
            Assert.Empty(EngineLoop.errors);
            bushBiome = Placed(bushes).Select(o => bushes.biomes[o.chunkID]).ToList();
            return SceneryOf(rocks);
        }
        var few = Run(0.1f, new List<float> { 1, 1, 1 }, out var b1);
        // The second run triples the rock chance and zeroes the bush multiplier for biome 0; the
        // indexer many[kv.Key] below throws for a missing cell, so every cell of few must be in
        // many.
        var many = Run(0.3f, new List<float> { 0, 1, 1 }, out var b2);
        // A higher chance keeps every object of the lower one, in the same place, and adds more.
        Assert.All(few, kv => Assert.Equal(kv.Value.gpos, many[kv.Key].gpos));
        // Tripling the chance from 0.1 to 0.3 is expected to give two to four times as many rocks.
        Assert.InRange(many.Count, few.Count * 2, few.Count * 4);
        // Multiplier 0 for biome 0: no bush stands in a biome-0 chunk, those in other biomes stay.
        Assert.Contains(0, b1);
        // The first run has a bush in biome 0; the second has none.
        Assert.DoesNotContain(0, b2);
        // The bushes outside biome 0 are equal in number in both runs.
        Assert.Equal(b1.Count(b => b != 0), b2.Count);
    }

    [Fact]
    public void HolidayAndDisableSwitchesClearScenery()
    {
        var map = sceneBuilder.Build(1, true);
        var og = map.objGens[0];
        // Picks a holiday that CheckHoliday reports as not current: halloween if it is christmas,
        // christmas otherwise.
        var notToday = mainscript.CheckHoliday(mainscript.holiday.christmas) ? mainscript.holiday.halloween : mainscript.holiday.christmas;
        og.categories[0].disableOnHoliday = notToday;
        og.categories[1].onlyOnHoliday = notToday;
        EngineLoop.Frames(100);
        // The rocks, turned off only on that holiday, stand; the bushes, placed only on it, don't.
        Assert.NotEmpty(Placed(og.categories[0]));
        Assert.Empty(Placed(og.categories[1]));
        var rocks = SceneryOf(og.categories[0]);
        og.categories[0].disable = true;
        EngineLoop.Frames(40);
        // A disabled category drops its chunk table entirely.
        Assert.Empty(og.categories[0].generatedChunks);
        og.categories[0].disable = false;
        og.disabled = true;
        EngineLoop.Frames(5);
        // A disabled generator removes the placed objects within 5 frames.
        Assert.Empty(Placed(og.categories[0]));
        og.disabled = false;
        EngineLoop.Frames(40);
        // Once re-enabled, the rocks return at the same cells, compared in x-then-z order.
        Assert.Equal(rocks.Keys.OrderBy(k => k.x).ThenBy(k => k.z), SceneryOf(og.categories[0]).Keys.OrderBy(k => k.x).ThenBy(k => k.z));
        // A disabled building generator stores every building's state and takes it away.
        var gen = map.poiGens[0];
        var spawned = Pois(map).Where(p => p.pobj != null).ToList();
        gen.enabled = false;
        EngineLoop.Frames(2);
        // Within 2 frames, every building spawned before has a save and no object.
        Assert.All(spawned, p => Assert.True(p.pobj == null && p.save != null));
        gen.enabled = true;
        EngineLoop.Frames(20);
        // Back on, all of them spawn again.
        Assert.All(spawned, p => Assert.True(p.pobj != null));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void DestroyedSceneryStaysDestroyedWhenItsChunkComesBack()
    {
        var map = sceneBuilder.Build(1, true);
        EngineLoop.Frames(150);
        var cats = map.objGens[0].categories;
        Vector3d home = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);
        // Away for a frame, back before the chunks are dropped: their scenery is placed again.
        var before = SceneryOf(cats[0]).Keys.ToHashSet();
        // 3000 m away for a single frame only.
        MoveTo(map, home + new Vector3d(3000, 0, 0));
        EngineLoop.Frame();
        MoveTo(map, home);
        EngineLoop.Frames(30);
        // The chunks were not dropped yet, so the same rock cells are placed again.
        Assert.True(before.SetEquals(SceneryOf(cats[0]).Keys));
        // A rock, and a bush jittered across its chunk's border (filed under one chunk, found by its position in another).
        var rock = Placed(cats[0])[0];
        // A bush whose own cell falls in a chunk other than the one it is filed under.
        var bush = Placed(cats[1]).First(o => !mainscript.GetChunkPos(o.gposID, cats[1].chunkSize).Equals(o.chunkID));
        Object.Destroy(rock.obj);
        Object.Destroy(bush.obj);
        EngineLoop.Frames(5);
        MoveTo(map, home + new Vector3d(3000, 0, 0));
        EngineLoop.Frames(60);
        MoveTo(map, home);
        EngineLoop.Frames(60);
        // After a full leave and return of 60 frames each, neither destroyed object is placed
        // again.
        Assert.False(SceneryOf(cats[0]).ContainsKey(rock.gposID));
        Assert.False(SceneryOf(cats[1]).ContainsKey(bush.gposID));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void BuildingWithoutPoiScriptIsSpawnedOnceAndTheOthersGoOn()
    {
        var map = sceneBuilder.Build(1, true);
        var db = itemdatabase.s;
        // Replaces the shop prefab with a barn that has only a box collider and no poiScript.
        var bare = Prefab("Barn");
        bare.AddComponent<BoxCollider>();
        db.pois[(int)itemdatabase.b.shop] = bare;
        EngineLoop.Frames(150);
        Assert.Empty(EngineLoop.errors);
        var barns = Pois(map).Where(p => p.id == (int)itemdatabase.b.shop && p.pobj != null).ToList();
        Assert.NotEmpty(barns);
        // One poiScript per spawned barn, matched by name prefix: it is added to each barn once
        // and not again.
        Assert.Equal(barns.Count, Object.FindObjectsOfType<poiScript>().Count(p => p.name.StartsWith("Barn")));
        // Every building within lodDistance still spawns.
        Assert.All(Pois(map).Where(p => Flat(p.pos, mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position)) < map.poiGens[0].lodDistance), p => Assert.True(p.pobj != null));
    }
}
