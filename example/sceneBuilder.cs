/*
 * Builds the whole demo scene in code before the engine loop starts. It puts the scene-wide
 * singleton components on one object, fills an item database with placeholder prefabs, and sets up
 * a map object that carries terrain, road, building and scenery generators with their inspector
 * values. Prefabs are plain objects under one inactive holder and serve only as templates for the
 * generators to copy. Build must run first, because mainscript's Start reads the menu data, save
 * data and menu handler made here. Every shape is a box, a quad or a strip, so the generators run
 * without art.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part of the game scene, built in code: the scene's singleton objects, the map with its
/// generators and inspector values, and blank-art placeholder prefabs. The game's own scene start
/// (mainscript.Start) runs on the first frame.
/// </summary>
public static class sceneBuilder
{
    /// <summary>
    /// Parent of every prefab. Build makes it inactive before any prefab is created under it.
    /// </summary>
    static Transform holder;

    /// <summary>
    /// SetParent with worldPositionStays false keeps local values, so the position set next is
    /// relative to the parent. With no parent it is a world position.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 pos = default)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        return g;
    }
    /// <summary>A prefab: kept under an inactive holder, so it gets no messages and is out of the world.</summary>
    static GameObject Prefab(string name) => Obj(name, holder);
    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    /// <summary>Builds the scene for a seed as the menu leaves it (new game or not) and returns the map.</summary>
    public static mapSettingScript Build(int seed, bool newGame)
    {
        EngineLoop.Reset();
        holder = Obj("Prefabs", null).transform;
        holder.gameObject.SetActive(false);

        // Scene singletons (their Awake sets the static instances).
        var main = Obj("Main", null);
        // Each component is added to an active object, so its Awake runs inside AddComponent and
        // its static instance exists from that line on.
        Add<settingsscript>(main);
        Add<kaposztaleves>(main);
        Add<syncScript>(main);
        Add<gamemodesettingsscript>(main);
        Add<napszakvaltakozas>(main);
        Add<savedatascript>(main);
        Add<itemPlaceRemoveScript>(main);
        var db = Add<itemdatabase>(main);
        var inp = Add<inputscript>(main);
        // mainScript2 is handed the input component directly.
        Add<mainScript2>(main).inp = inp;
        var menu = Add<menuhandler>(main);
        var data = Add<DataFromMenuScript>(main);
        // The seed and newgame flag are written after the component exists but before the first
        // frame, when mainscript.Start reads them to start the map.
        data.seed = seed;
        data.newgame = newGame;
        var ms = Add<mainscript>(main);
        var storm = Add<sandStormSpawnScript>(Obj("SandStormSpawn", null));
        storm.minTime = 2; storm.maxTime = 4; storm.radius = 500; storm.prefabid = 0; // short intervals for the demo
        ms.sandStormSpawn = storm;

        // The database is filled before the generators are set up, since the building generator's
        // setup below reads itemdatabase.b.
        FillDatabase(db);

        // The map and its generators.
        var mapGo = Obj("Map", null);
        var map = Add<mapSettingScript>(mapGo);
        // The menu handler's current map is the one mainscript.Start starts on the first frame.
        menu.currentMainMap = map;
        map.mapClass.map.mapName = "desert";
        map.singlePlayerPrefab = PlayerPrefab();
        var tset = Add<terrainGenSettings>(mapGo);
        SetTerrain(tset);
        var tgen = Add<terrainGenScript>(mapGo);
        tgen.setting = tset; tgen.terrainName = "Terrain";
        // Two terrain presets: 300 m drawn with 100 m tiles, and 1500 m drawn with 250 m tiles,
        // both at 16 vertices per side.
        tgen.minDrawDist = new terrainGenScript.drawDistSetting { drawDistance = 300, tileSize = 100, resolution = 16 };
        tgen.maxDrawDist = new terrainGenScript.drawDistSetting { drawDistance = 1500, tileSize = 250, resolution = 16 };
        // The chained assignment sets all four flags to true.
        tgen.hasCollider = tgen.destroyMesh = tgen.roadAffectsThis = tgen.poiAffectsThis = true;
        var road = Add<roadGenScript>(mapGo);
        road.terrainSettings = tset;
        // Roads work in 1000 m chunks with 200 m inner chunks.
        road.chunkSize = 1000; road.innerChunkSize = 200; road.moreFrame = true;
        road.minDotCount = 4; road.maxDotCount = 8; road.marginPercent = 0.1f; road.minDistPercent = 0.15f; road.maxTries = 20;
        road.hasMainRoad = road.hasSideRoad = true;
        road.terrainAlignMinDist = 6; road.terrainAlignMaxDist = 30;
        road.minDrawDist = new roadGenScript.drawDistSetting { chunkDist = 1, roadPlaceDist = 600 };
        road.maxDrawDist = new roadGenScript.drawDistSetting { chunkDist = 3, roadPlaceDist = 2000 };
        road.roadPlaceDistNoDistantTerrain = 600;
        var poi = Add<poiGenScript>(mapGo);
        poi.terrainGen = tset; poi.roadgen = road;
        poi.chunkSize = 1000; poi.count = 4; poi.chance = 0.6f; poi.margin = 0.2f; poi.tollas = 0.15f; poi.round = 1; poi.alignMaxRadiusMultiplier = 2.5f;
        // In every preset the remove distance lies 100 m beyond the place distance, and the lod
        // distance 100 m inside it.
        poi.noDistTerrainDrawSetting = new poiGenScript.drawDistSetting { placeDistance = 500, lodDistance = 400, removeDistance = 600 };
        poi.minDrawSetting = new poiGenScript.drawDistSetting { placeDistance = 600, lodDistance = 500, removeDistance = 700 };
        poi.maxDrawSetting = new poiGenScript.drawDistSetting { placeDistance = 1500, lodDistance = 1200, removeDistance = 1600 };
        // startHouseType comes from the database filled above.
        poi.placeStartHouse = true; poi.startHouseType = itemdatabase.b.startHouse;
        var obj = Add<objGenScript>(mapGo);
        obj.terrain = tset; obj.chunkDivider = 4; obj.tileSize = 100; obj.placePerFrame = 20; obj.removePerFrame = 20; obj.globalChanceMultiplier = 1;
        // Rocks use a 20 m grid and are drawn between 100 and 400 m. Their biome multipliers are
        // 1, 0.5 and 0.4, and their top chance is 0.15.
        obj.categories.Add(Category("rocks", 0, Scenery("Rock", true), 20, 100, 400, new List<float> { 1f, 0.5f, 0.4f }, 0.15f));
        // Bushes use a 12 m grid and are drawn between 80 and 250 m. They are strongest in the
        // third biome channel and have a top chance of 0.2.
        obj.categories.Add(Category("bushes", 1, Scenery("Bush", false), 12, 80, 250, new List<float> { 0.3f, 0.1f, 1f }, 0.2f));
        // Each generator is registered on the map once, so index 0 of each list refers to these.
        map.terrainGenSettings.Add(tset);
        map.terrainGen.Add(tgen);
        map.roadGens.Add(road);
        map.poiGens.Add(poi);
        map.objGens.Add(obj);
        return map;
    }

    /// <summary>Two terrain groups (rolling ground with dunes, masked hills) and the biome channels r, g, b (snow), a.</summary>
    static void SetTerrain(terrainGenSettings t)
    {
        // N builds one noise layer. Lacunarity and persistence are fixed at 0.5; octaves, coverage
        // and transition default to 0, 0 and 1.
        terrainGenSettings.noiseSetting N(float freq, float ampl, int oct = 0, float cov = 0, float tr = 1) =>
            new terrainGenSettings.noiseSetting { freq = freq, ampl = ampl, octaves = oct, coverage = cov, transition = tr, lacunarity = 0.5f, persistence = 0.5f };
        // A default noiseSetting fills the unused noises. It is the mask of unmasked groups and
        // both deform noises of every group.
        var off = new terrainGenSettings.noiseSetting();
        terrainGenSettings.Noises G(terrainGenSettings.noiseSetting mask, params terrainGenSettings.noiseSetting[] n) =>
            new terrainGenSettings.Noises { maskNoise = mask, deformNoiseDir = off, deformNoiseStr = off, noises = n };
        // Group one is unmasked: a wide layer (frequency 900, amplitude 40, 2 octaves) plus a
        // small layer (frequency 120, amplitude 6, coverage 0.3). Group two is a layer at
        // frequency 700 with amplitude 120, under a mask at frequency 3000 with coverage 0.55.
        t.terrainNoises = new[] { G(off, N(900, 40, 2), N(120, 6, 0, 0.3f, 0.4f)), G(N(3000, 1, 0, 0.55f, 0.2f), N(700, 120, 1)) };
        // Only the first of the four biome channels gets a noise layer; the other three groups are
        // empty.
        t.biomeNoises = new[] { G(off, N(2500, 1)), G(off), G(off), G(off) };
        // The snow band runs from 250 to 400, and its height is varied by a noise of frequency 300
        // and amplitude 40.
        t.snowMinHeight = 250; t.snowMaxHeight = 400;
        t.snowHeightNoise = N(300, 40);
    }

    /// <summary>
    /// Builds one scenery category with shared defaults. It uses draw distance percent 0.3 bounded
    /// by dmin and dmax, 8 m clearance from roads, 35 m from buildings, 500 m chunks, a single
    /// prefab, and random Y rotation and scale.
    /// </summary>
    static objGenScript.categoryClass Category(string name, int offset, GameObject prefab, float grid, float dmin, float dmax, List<float> biomeMul, float chance)
    {
        var c = new objGenScript.categoryClass
        {
            name = name, rndCategoryOffset = offset, drawDistPercent = 0.3f, drawDistMin = dmin, drawDistMax = dmax,
            minDistFromRoad = 8, minDistFromPOI = 35, useTerrainHeight = true, useRemoveInsidePOI = true, chunkSize = 500,
            saveDestroy = true, useTile = true, gridSize = grid, tollas = 0.4f, biomeMultipliers = biomeMul, chanceMultiplier = 1,
            useRandomRotY = true, useRandomScale = true,
        };
        // The chance becomes a range from half to the full value, e.g. rocks at 0.15 get 0.075 to
        // 0.15.
        c.chance = new List<objGenScript.randomPropertyClass> { new objGenScript.randomPropertyClass { chance = 1, min = chance * 0.5f, max = chance } };
        // Placed copies scale between 0.7 and 1.4. The prefab's own scale list and the XZ tilt
        // list stay empty.
        c.randomScale = new List<objGenScript.randomPropertyClass> { new objGenScript.randomPropertyClass { chance = 1, min = 0.7f, max = 1.4f } };
        c.randomRotXZ = new List<objGenScript.randomPropertyClass>();
        c.prefabs = new List<objGenScript.prefabClass> { new objGenScript.prefabClass { prefab = prefab, randomScale = new List<objGenScript.randomPropertyClass>() } };
        return c;
    }

    /// <summary>
    /// Rocks get a 2 x 1.5 x 2 box and a randomRock. Bushes get a 1 m cube.
    /// </summary>
    static GameObject Scenery(string name, bool rock)
    {
        var g = Prefab(name);
        var box = Add<BoxCollider>(g);
        box.size = rock ? new Vector3(2, 1.5f, 2) : new Vector3(1, 1, 1);
        // The centre is raised by half the height so the box rests on the pivot, e.g. 0.75 m for a
        // rock.
        box.center = new Vector3(0, box.size.y * 0.5f, 0);
        if (rock) Add<randomRock>(g);
        return g;
    }

    static void FillDatabase(itemdatabase db)
    {
        // Index 0 is the start house. Radii run from 12 to 20 m, and only the gas station has no
        // wire.
        db.pois = new[] { Building("StartHouse", 14, true), Building("House", 12, true), Building("Shop", 16, true), Building("GasStation", 20, false) };
        db.roads = new[] { RoadPiece("RoadSand"), RoadPiece("RoadDirt"), RoadPiece("RoadSnow") };
        // Indexed by biome: biome 0 uses RoadSand, and biomes 1 and 2 use RoadDirt. snowRoad
        // points at index 2, RoadSnow.
        db.roadByBiome = new[] { 0, 1, 1 };
        db.snowRoad = 2;
        db.rPowerPole = Pole();
        db.storms = new[] { StormPrefab() };
        // Item ids 0 and 1 match their array index.
        db.items = new[] { Item("Jerrycan", 0), Item("Toolbox", 1) };
    }

    /// <summary>A building: flatten marker, no-scenery quad, cellar hole (start house), player start, a wire to the road's poles.</summary>
    static GameObject Building(string name, float radius, bool wired)
    {
        var g = Prefab(name);
        var p = Add<poiScript>(g);
        // The collider is radius wide in x and z and 4 m high.
        Add<BoxCollider>(g).size = new Vector3(radius, 4, radius);
        var align = Obj("Foundation", g.transform);
        Add<terrainHeightAlignToBuildingScript>(align);
        // The foundation marker is scaled to the radius, e.g. 14 m for the start house.
        align.transform.localScale = Vector3.one * radius;
        // The yard quad's side is 1.5 times the radius, 21 m for the start house.
        Quad(g, "Yard", POIQuadScript.quadType.noObj, radius * 1.5f, Vector3.zero);
        // Only the start house gets a 4 m terrain hole, set 0.2 radius to the side of its centre.
        if (name == "StartHouse") Quad(g, "Cellar", POIQuadScript.quadType.terrainHole, 4, new Vector3(radius * 0.2f, 0, 0));
        // The player start sits 0.8 radius out on the -z side and 0.1 m up. Its 180 degree turn
        // makes it face away from the building.
        var start = Obj("PlayerStart", g.transform, new Vector3(0, 0.1f, -radius * 0.8f));
        start.transform.localRotation = Quaternion.Euler(0, 180, 0);
        // A wired building gets one rope end, half the radius out in x and 4 m up, listed in its
        // poiScript ropes.
        if (wired) p.ropes.Add(Rope(g.transform, new Vector3(radius * 0.5f, 4, 0)));
        return g;
    }

    static void Quad(GameObject b, string name, POIQuadScript.quadType tip, float size, Vector3 pos)
    {
        var q = Obj(name, b.transform, pos);
        // s is half the side, so the square spans size by size in XZ at the object's own height.
        var s = size * 0.5f;
        // Triangles 0, 1, 2 and 2, 3, 0 wind clockwise seen from above, which Unity treats as the
        // front face, so the quad faces up.
        var m = new Mesh { vertices = new[] { new Vector3(-s, 0, -s), new Vector3(-s, 0, s), new Vector3(s, 0, s), new Vector3(s, 0, -s) }, triangles = new[] { 0, 1, 2, 2, 3, 0 } };
        var qs = Add<POIQuadScript>(q);
        qs.tip = tip;
        // The filter and renderer are also stored in the quad script's MF and R fields.
        qs.MF = Add<MeshFilter>(q);
        qs.MF.sharedMesh = m;
        qs.R = Add<MeshRenderer>(q);
    }

    /// <summary>A rope end: a wire piece aimed at the next rope's target, and its own target.</summary>
    static ropeScript Rope(Transform parent, Vector3 pos)
    {
        // The wire and target are children sitting at the rope's own origin.
        var g = Obj("Rope", parent, pos);
        var r = Add<ropeScript>(g);
        r.ropes.Add(Obj("Wire", g.transform).transform);
        r.ropeTargets.Add(Obj("Target", g.transform).transform);
        return r;
    }

    static GameObject Pole()
    {
        var g = Prefab("PowerPole");
        var box = Add<BoxCollider>(g);
        // An 8 m tall, 0.3 m thick box centred at 4 m, so its base is at the pivot. The rope end
        // sits 7.5 m up.
        box.size = new Vector3(0.3f, 8, 0.3f); box.center = new Vector3(0, 4, 0);
        Rope(g.transform, new Vector3(0, 7.5f, 0));
        return g;
    }

    /// <summary>A road element: a chain of 10 bones of 10 m each with a skinned strip mesh, baked into the collider.</summary>
    static GameObject RoadPiece(string name)
    {
        // Ten 10 m bones make a 100 m piece. w is the half width, so the strip is 8 m wide.
        const int n = 10; const float len = 10, w = 4;
        var g = Prefab(name);
        var r = Add<roadscript>(g);
        r.boneLength = len; r.heightAboveSand = 0.05f;
        r.randomPoleRotChance1 = 1; r.randomPoleRotAngleX1 = r.randomPoleRotAngleZ1 = 3; r.randomPoleRotAngleY1 = 10;
        r.randomPoleRotChance2 = 0.2f; r.randomPoleRotAngleX2 = r.randomPoleRotAngleZ2 = 12; r.randomPoleRotAngleY2 = 20;
        r.nr = Obj("nr", g.transform).transform;
        r.nr.localRotation = Quaternion.Euler(90, 0, 0); // bone length axis (y) along +z
        r.bones = new Transform[n];
        Transform prev = r.nr;
        // Each bone is a child of the previous one, placed len along its parent's y, so bone i is
        // i times 10 m along the road. Bone 0 sits at nr's origin.
        for (int i = 0; i < n; i++) { r.bones[i] = Obj("b" + i, prev, i == 0 ? Vector3.zero : new Vector3(0, len, 0)).transform; prev = r.bones[i]; }
        // On the first bone, so the pole stands beside the road whichever way it runs (bone y is along the road, -z up).
        r.powerPolePos = Obj("PowerPolePos", r.bones[0], new Vector3(w + 3, 0, 0)).transform;
        // The pole point is w + 3 = 7 m to the side of bone 0. The -90 degree turn points its own
        // y along the bone's -z, which is up.
        r.powerPolePos.localRotation = Quaternion.Euler(-90, 0, 0);
        // Two vertices per cross-section at z = 0, 10, ..., 100, giving 22 vertices for 10
        // segments.
        var v = new Vector3[(n + 1) * 2];
        var bw = new BoneWeight[v.Length];
        var tris = new List<int>();
        for (int k = 0; k <= n; k++)
        {
            v[2 * k] = new Vector3(-w, 0, k * len); v[2 * k + 1] = new Vector3(w, 0, k * len);
            // Each row is bound fully to one bone. The last row, k = 10, has no bone of its own
            // and goes with bone 9.
            bw[2 * k] = bw[2 * k + 1] = new BoneWeight { boneIndex0 = Mathf.Min(k, n - 1), weight0 = 1 };
            // Two triangles per segment; for k = 0 they are 0, 2, 3 and 3, 1, 0.
            if (k < n) tris.AddRange(new[] { 2 * k, 2 * k + 2, 2 * k + 3, 2 * k + 3, 2 * k + 1, 2 * k });
        }
        var bind = new Matrix4x4[n];
        // Bind poses are taken from the chain as just built, so the rest mesh lines up with the
        // bones before anything moves them.
        for (int i = 0; i < n; i++) bind[i] = r.bones[i].worldToLocalMatrix * g.transform.localToWorldMatrix;
        var mesh = new Mesh { vertices = v, triangles = tris.ToArray(), boneWeights = bw, bindposes = bind };
        r.skinnedMeshRenderer = Add<SkinnedMeshRenderer>(g);
        r.skinnedMeshRenderer.bones = r.bones;
        // nr, the parent of bone 0, is the root bone.
        r.skinnedMeshRenderer.rootBone = r.nr;
        r.skinnedMeshRenderer.sharedMesh = mesh;
        // The collider is added without a mesh.
        r.meshCollider = Add<MeshCollider>(g);
        return g;
    }

    static GameObject StormPrefab()
    {
        var g = Prefab("Sandstorm");
        var s = Add<sandstormscript>(g);
        s.lifeGain = 0.2f; s.lifeLossOnOtherBiome = 0.1f; s.destroyDist = 1500; s.radius = 400; s.yoffset = 5;
        // ~0 sets every bit, so the wind layer mask covers all layers.
        s.windForce = 20; s.windLm = ~0; s.defSRateT = 40; s.defBRateT = 80; s.defSRateD = 1;
        s.bigParticleSystem = Add<ParticleSystem>(Obj("Big", g.transform));
        // The shape module is a struct that writes through to its particle system, so setting
        // radius on the local copy changes the system. The same variable is reused for the small
        // system.
        var shape = s.bigParticleSystem.shape; shape.radius = 200;
        s.smallParticleSystem = Add<ParticleSystem>(Obj("Small", g.transform));
        shape = s.smallParticleSystem.shape; shape.radius = 30;
        s.smallParticle = s.smallParticleSystem.transform;
        s.source = Add<AudioSource>(g);
        s.source.volume = 0.8f;
        return g;
    }

    static GameObject Item(string name, int id)
    {
        var g = Prefab(name);
        Add<BoxCollider>(g).size = new Vector3(0.3f, 0.4f, 0.2f);
        var t = Add<tosaveitemscript>(g);
        t.id = id;
        // The item measures distance from its own root transform.
        t.useThisForDistance = g.transform;
        return g;
    }

    /// <summary>The player: controller, vitals and body on the root, BodyRot (yaw) with the head camera.</summary>
    static GameObject PlayerPrefab()
    {
        var g = Prefab("Player");
        var fp = Add<fpscontroller>(g);
        fp.survival = Add<survivalscript>(g);
        Add<Rigidbody>(g);
        fp.BodyRot = Obj("BodyRot", g.transform).transform;
        // The head sits 1.7 m up under BodyRot, so it turns with it. The camera and right hand
        // hang off the head.
        fp.Th = Obj("Head", fp.BodyRot, new Vector3(0, 1.7f, 0)).transform;
        fp.Cam = Add<Camera>(Obj("Camera", fp.Th));
        fp.RightHand = Obj("RightHand", fp.Th, new Vector3(0.3f, -0.3f, 0.5f)).transform;
        return g;
    }
}
