/*
 * Checks the terrain tile generator against the height and biome functions it samples. Tiles must
 * follow the player, be cut by a building's cellar quad, be rebuilt when the draw distance
 * changes, stay put across an origin shift and repeat for the same seed. Mesh heights are compared
 * with terrainGenSettings.Height at the same global point, with nearby roads and points of
 * interest passed in. Further tests cover tiles built on a worker thread, material swapping by
 * biome and maps read from images. The flattening rules near buildings and road bones are tested
 * on a bare settings object built without a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainTests
{
    /// <summary>
    /// Horizontal length of d, ignoring its height.
    /// </summary>
    static double Flat(Vector3d d) { d.y = 0; return d.magnitude; }
    /// <summary>
    /// Skips destroyed tiles, which compare equal to null.
    /// </summary>
    static List<KeyValuePair<Vector3d, newTerrainTileScript>> Tiles(terrainGenScript g) => g.terrains.Where(t => t.Value != null).ToList();
    static Vector3d PlayerPos() => mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position);

    /// <summary>Tile mesh heights equal the settings' height at the same global point.</summary>
    static void AssertHeights(terrainGenScript gen, KeyValuePair<Vector3d, newTerrainTileScript> tile)
    {
        var roads = mapSettingScript.RoadsNear(tile.Key);
        var pois = mapSettingScript.POIsNear(tile.Key, gen.tileSize);
        // Samples every 23rd vertex. Vertex x and z are offsets from the tile key, so their sum
        // with the key is the global point the settings are asked about.
        foreach (var v in tile.Value.mf.sharedMesh.vertices.Where((v, i) => i % 23 == 0))
            Assert.Equal(gen.setting.Height(tile.Key + new Vector3d(v.x, 0, v.z), roads, pois), v.y, 2);
    }

    [Fact]
    public void TilesFollowThePlayerWithFoundationsCutAndTheSameSeedGivesTheSameHeights()
    {
        var map = sceneBuilder.Build(3, true);
        EngineLoop.Frames(150);
        var gen = map.terrainGen[0];
        var first = Tiles(gen).ToDictionary(t => t.Key, t => t.Value.mf.sharedMesh.vertices);
        Assert.NotEmpty(first);

        // The start house's cellar quad cuts a hole: the tile under it lost triangles and its vertices near the quad lie on its outline.
        var house = map.poiGens[0].chunks.Values.SelectMany(c => c.pois.Values).First(p => p.terrainHoleQuads.Count > 0);
        var corners = house.terrainHoleQuads[0].corners;
        Vector3d hole = mainscript.Center(corners);
        var under = Tiles(gen).First(t => Math.Abs(t.Key.x - hole.x) <= gen.tileSize / 2 && Math.Abs(t.Key.z - hole.z) <= gen.tileSize / 2);
        // A whole tile has (resolution - 1) squared quads of two triangles, 6 indices each. For
        // example, resolution 65 gives 64 * 64 * 6 = 24576 indices, so fewer means triangles were
        // cut away.
        Assert.True(under.Value.mf.sharedMesh.triangles.Length < (gen.resolution - 1) * (gen.resolution - 1) * 6);
        int onOutline = 0;
        foreach (var v in under.Value.mf.sharedMesh.vertices)
        {
            // Vertices within two vertex spacings of the quad's outline, or inside it, must lie on
            // the outline within 1 cm.
            Vector3d g = under.Key + v;
            double d = Flat(mainscript.ClosestNoY(g, corners) - g);
            if (d <= gen.vertexDist * 2 || mainscript.IsPointInRectangle(g, corners)) { Assert.True(d < 0.01); onOutline++; }
        }
        Assert.True(onOutline > 0);

        // The player moves three draw distances away: tiles appear around the new place, none stays at the old.
        Vector3d old = PlayerPos(), to = old + new Vector3d(gen.drawDistance * 3, 0, 0);
        // Three draw distances along x put the old spot out of every new tile's range.
        mainscript.s.player.Teleport(gen.setting.UnityPosAt(to));
        EngineLoop.Frames(300);
        Assert.Empty(EngineLoop.errors);
        var now = Tiles(gen);
        Assert.Contains(now, t => Flat(t.Key - to) < gen.tileSize);
        // A tile may reach one tile size past drawDistance, since its key is its centre.
        Assert.All(now, t => Assert.True(Flat(t.Key - to) <= gen.drawDistance + gen.tileSize));
        Assert.DoesNotContain(now, t => Flat(t.Key - old) <= gen.drawDistance);
        foreach (var t in now.Take(3)) AssertHeights(gen, t);

        // The same seed again: the tiles at the same places have the same vertices.
        map = sceneBuilder.Build(3, true);
        EngineLoop.Frames(150);
        // Only tiles at keys that also existed in the first build are compared, so the check shows
        // the same seed gives the same vertices.
        var again = Tiles(map.terrainGen[0]).Where(t => first.ContainsKey(t.Key)).ToList();
        Assert.NotEmpty(again);
        foreach (var t in again) Assert.Equal(first[t.Key], t.Value.mf.sharedMesh.vertices);
    }

    [Fact]
    public void OriginShiftKeepsTilesInPlaceAndADrawDistanceChangeRebuildsThem()
    {
        var map = sceneBuilder.Build(2, true);
        EngineLoop.Frames(60);
        var gen = map.terrainGen[0];
        Assert.NotEmpty(Tiles(gen));

        // The origin moves (the player with it, as the scene would): every tile stays at its global place.
        var shift = new Vector3d(3000, -100, -2000);
        // The origin and the player move together, so the player's global place is unchanged.
        // Every tile's transform must then equal UnityPosFromGlobal of its key.
        mainscript.s.visszarakva = mainscript.s.visszarakva + shift;
        mainscript.s.player.transform.position += (Vector3)shift;
        EngineLoop.Frames(1);
        foreach (var t in Tiles(gen))
            Assert.True(Vector3.Distance(mainscript.UnityPosFromGlobal(t.Key), t.Value.t.position) < 0.01f);

        // The shortest draw distance: smaller tiles, the old ones gone, new ones only within the new distance.
        var oldTiles = Tiles(gen).Select(t => t.Value).ToList();
        // At the minimum draw distance the generator takes minDrawDist's tile size and distance
        // and destroys all old tiles. New tiles sit on a grid whose x keys are multiples of the
        // tile size.
        settingsscript.s.S.FDrawDistance = settingsscript.s.S.minDrawDistance;
        EngineLoop.Frames(80);
        Assert.Empty(EngineLoop.errors);
        Assert.Equal(gen.minDrawDist.tileSize, gen.tileSize);
        Assert.Equal(gen.minDrawDist.drawDistance, gen.drawDistance);
        Assert.All(oldTiles, t => Assert.True(t == null));
        var now = Tiles(gen);
        Assert.NotEmpty(now);
        Assert.All(now, t => Assert.True(Flat(t.Key - PlayerPos()) <= gen.drawDistance + gen.tileSize && t.Key.x % gen.tileSize == 0));
    }

    [Fact]
    public void TilesMadeOnTheWorkerThreadKeepTheirOwnHeights()
    {
        var map = sceneBuilder.Build(2, true);
        // useAsync2 builds tiles on the worker thread. With roads and POIs switched off, plain
        // noise height is the expected value, so a mix-up between tiles built in parallel would
        // show as wrong heights.
        map.useAsync2 = true;
        var gen = map.terrainGen[0];
        gen.roadAffectsThis = gen.poiAffectsThis = false;
        EngineLoop.Frames(150);
        Assert.Empty(EngineLoop.errors);
        Assert.True(Tiles(gen).Count > 10);
        foreach (var t in Tiles(gen))
            foreach (var v in t.Value.mf.sharedMesh.vertices.Where((v, i) => i % 23 == 0))
                Assert.Equal(gen.setting.Height(t.Key + new Vector3d(v.x, 0, v.z)), v.y, 2);
    }

    [Fact]
    public void ObjectsTakeTheMaterialOfTheirBiome()
    {
        var map = sceneBuilder.Build(1, true);
        EngineLoop.Frames(1);
        var set = map.terrainGenSettings[0];
        var pairs = new GameObject("Materials").AddComponent<materialpairscript>();
        // A material without a shader is enough, since only material instances are compared.
        Material M(string n) => new Material((Shader)null) { name = n };
        var sand = M("sand");
        // Pair 0 holds the sand material with one variant per biome, indexed by biome number. Pair
        // 1 has a single material, so the plank keeps it.
        pairs.materials = new[] { new materialpairscript.pair { m = new[] { sand, M("sand snow"), M("sand rock") } }, new materialpairscript.pair { m = new[] { M("wood") } } };
        foreach (int biome in new[] { 0, 2 })
        {
            // Walks 400 points along a diagonal to find one in the wanted biome; First throws if
            // none is found.
            Vector3d g = Enumerable.Range(0, 400).Select(i => new Vector3d(i * 97.0, 0, -i * 61.0)).First(p => set.GetBiomeInt(p) == biome);
            var obj = new GameObject("Rock");
            obj.transform.position = mainscript.UnityPosFromGlobal(g);
            var r = obj.AddComponent<MeshRenderer>();
            r.sharedMaterial = sand;
            var other = new GameObject("Plank").AddComponent<MeshRenderer>();
            other.transform.SetParent(obj.transform, false);
            other.sharedMaterial = pairs.materials[1].m[0];
            // The script is added after both renderers have their materials and is given one frame
            // to run.
            obj.AddComponent<materialChangeScript>();
            EngineLoop.Frames(1);
            Assert.Same(pairs.materials[0].m[biome], r.sharedMaterial);
            Assert.Same(pairs.materials[1].m[0], other.sharedMaterial);
        }
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void AnImageMapGivesTheTerrainItsHeightsAndColours()
    {
        var map = sceneBuilder.Build(1, true);
        // A 4x4 height image given by path, and a colour image found by the map's name in the map folder.
        Texture2D Img(Func<int, int, Color> f) { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Range(0, 16).Select(i => f(i % 4, i / 4)).ToArray()); return t; }
        // The height image is written to a temporary file and given by its path.
        string hp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        // Grey is 0.2 per pixel column plus 0.05 per pixel row. For example, pixel (2, 1) is 0.45
        // and pixel (3, 3) is 0.75.
        File.WriteAllBytes(hp, Img((x, y) => new Color(x * 0.2f + y * 0.05f, x * 0.2f + y * 0.05f, x * 0.2f + y * 0.05f)).EncodeToPNG());
        Directory.CreateDirectory(pathscript.mapPath());
        // Red fills the two columns with the lowest x and blue the two rows with the highest z.
        // Per the asserts, red alone is biome 0, red and blue together biome 1, and neither biome
        // 2.
        File.WriteAllBytes(Path.Combine(pathscript.mapPath(), "desert_color.png"), Img((x, y) => new Color(x < 2 ? 1 : 0, 0, y < 2 ? 0 : 1)).EncodeToPNG());
        var img = map.imageMapLoad = map.gameObject.AddComponent<imageMapLoadScript>();
        map.imagePathHeight = hp;
        // At 100 m per pixel and a height scale of 200, grey 0.45 gives 90 m.
        img.metresPerPixel = 100; img.heightScale = 200;
        EngineLoop.Frames(150);
        Assert.Empty(EngineLoop.errors);
        // Pixel centres: x -150, -50, 50, 150 (4 pixels of 100 m centred on the origin).
        Vector3d P(double x, double z) => new Vector3d(x, 0, z);
        // (50, -50) lies in pixel column 2 and row 1, so the height is 0.45 * 200 = 90 m.
        Assert.Equal((0.4 + 0.05) * 200, map.terrainGenSettings[0].Height(P(50, -50)), 0);
        Assert.Equal((0.6 + 0.15) * 200, img.Height(P(150, 150)), 0);
        Assert.Equal(0, map.terrainGenSettings[0].GetBiomeInt(P(-150, -150)));
        Assert.Equal(2, map.terrainGenSettings[0].GetBiomeInt(P(150, -150)));
        Assert.Equal(1, map.terrainGenSettings[0].GetBiomeInt(P(-150, 150)));
        var gen = map.terrainGen[0];
        // Only tiles with no triangles cut away are used, so holes cannot disturb the comparison.
        var tiles = Tiles(gen).Where(t => t.Value.mf.sharedMesh.triangles.Length == (gen.resolution - 1) * (gen.resolution - 1) * 6).ToList();
        Assert.NotEmpty(tiles);
        AssertHeights(gen, tiles[0]);
        var cols = tiles[0].Value.mf.sharedMesh.colors;
        var verts = tiles[0].Value.mf.sharedMesh.vertices;
        // Each sampled vertex colour must equal the image colour at that vertex's global point.
        for (int i = 0; i < verts.Length; i += 17)
            Assert.Equal(img.Texture(tiles[0].Key + new Vector3d(verts[i].x, 0, verts[i].z)), cols[i]);
    }

    /// <summary>Settings with one noise layer on a bare map (no image map).</summary>
    static terrainGenSettings Settings()
    {
        // Reset clears the scene, so these settings start with no built world.
        EngineLoop.Reset();
        var g = new GameObject("Map");
        var map = g.AddComponent<mapSettingScript>();
        map.seed = 5;
        var t = g.AddComponent<terrainGenSettings>();
        var off = new terrainGenSettings.noiseSetting();
        // Uses one noise layer of frequency 150 and amplitude 40, with mask and deform slots set
        // to default noise settings and no biome noises.
        t.terrainNoises = new[] { new terrainGenSettings.Noises { maskNoise = off, deformNoiseDir = off, deformNoiseStr = off, noises = new[] { new terrainGenSettings.noiseSetting { freq = 150, ampl = 40, transition = 1, lacunarity = 0.5f, persistence = 0.5f } } } };
        t.biomeNoises = new terrainGenSettings.Noises[0];
        t.FStart(map);
        return t;
    }

    [Fact]
    public void GroundFlattensTowardABuildingsAlignHeightAndTowardARoadBone()
    {
        var t = Settings();
        Vector3d P(double x, double z) => new Vector3d(x, 0, z);
        double Blend(double a, double b) => (a + b) / 2;
        // Two buildings: A at height 50 (radius 10, flattening out to 20), B at 80 with radius 30 (out to 60).
        poiGenScript.poiClass Poi(double x, double h, float r)
        {
            // The child Align's scale sets the building's radius; the POI stands at (x, 0) with an
            // align height of h.
            var prefab = new GameObject("B");
            var a = new GameObject("Align").AddComponent<terrainHeightAlignToBuildingScript>();
            a.transform.SetParent(prefab.transform, false);
            a.transform.localScale = Vector3.one * r;
            return new poiGenScript.poiClass(P(x, 0), 0, new Vector3d(x, h, 0), Vector3.zero, prefab, 2);
        }
        var pois = new List<poiGenScript.poiClass> { Poi(0, 50, 10) };
        // (6, 5) is about 7.8 m from A, inside its radius of 10, so the height is exactly 50.
        Assert.Equal(50, t.Height(P(6, 5), pois), 6);
        // At 25 m, past A's reach of 20, the noise height is unchanged.
        Assert.Equal(t.Height(P(25, 0)), t.Height(P(25, 0), pois), 6);
        // At 15 m, halfway between 10 and 20, the height is the mean of 50 and the noise height,
        // so the blend is linear in distance.
        Assert.Equal(Blend(50, t.Height(P(15, 0))), t.Height(P(15, 0), pois), 6);
        pois.Add(Poi(45, 80, 30));
        Assert.Equal(50, t.Height(P(-5, 0), pois), 6);   // inside A's radius, in B's blend: the stronger weight (A) wins
        Assert.Equal(80, t.Height(P(30, 0), pois), 6);   // inside B's radius, past A's reach

        // A straight road bone along z at x 0, height 30, aligning from 6 m (full) to 30 m (none).
        var road = new roadGenScript.roadClass(P(0, 0), 0, P(0, 0), 1, P(0, -50), P(0, 50), 6, 30, P(0, 0), 0, false);
        // The bone points run every 10 m from z -50 to 50 at height 30.
        var e = new roadGenScript.roadElementClass();
        for (int z = -50; z <= 50; z += 10) e.bonePos.Add(new Vector3d(0, 30, z));
        road.roadElements.Add(e);
        var roads = new List<roadGenScript.roadClass> { road };
        // (4, 3) is 4 m from the bone, inside the full 6 m, so the height is exactly 30.
        Assert.Equal(30, t.Height(P(4, 3), roads), 6);
        Assert.Equal(30, t.Height(P(0, 5), roads), 6);   // on the bone itself
        Assert.Equal(t.Height(P(-40, 7)), t.Height(P(-40, 7), roads), 6);
        // At 18 m, halfway between 6 and 30, the height is the mean of 30 and the noise height.
        Assert.Equal(Blend(30, t.Height(P(18, 5))), t.Height(P(18, 5), roads), 6);
        Assert.Equal(30, t.Height(P(3, 0), roads, pois), 6); // the road wins over a building
    }
}
