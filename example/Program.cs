/*
 * Runs one headless demo. It parses an optional seed and frame count, builds the scene through
 * sceneBuilder, and steps the engine loop for that many frames. It then prints what the generators
 * produced. Report reads only index 0 of each generator list on the map, which holds because Build
 * adds exactly one of each. The process exit code tells whether any script error was recorded
 * while the frames ran.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>The host: builds the game scene for a seed, runs the engine loop, prints what the world holds.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // The thread and process default cultures both become invariant, so number parsing here
        // and every formatted number in the report use a dot as the decimal separator.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Missing arguments fall back to seed 1 and 300 frames. A non-numeric argument makes
        // int.Parse throw before anything is built.
        int seed = args.Length > 0 ? int.Parse(args[0]) : 1;
        int frames = args.Length > 1 ? int.Parse(args[1]) : 300;
        Console.WriteLine($"seed {seed}, {frames} frames, user folder {pathscript.path()}");
        var map = sceneBuilder.Build(seed, true);
        EngineLoop.Frames(frames);
        Report(map);
        Console.WriteLine($"script errors: {EngineLoop.errors.Count}");
        // The exit code is 0 only when no script error was recorded, and 1 otherwise.
        return EngineLoop.errors.Count == 0 ? 0 : 1;
    }

    /// <summary>
    /// Prints one decimal per axis, e.g. (12.345, 0, -3.06) prints as (12.3, 0.0, -3.1).
    /// </summary>
    static string P(Vector3 v) => $"({v.x:0.0}, {v.y:0.0}, {v.z:0.0})";

    static void Report(mapSettingScript map)
    {
        // Null entries in the tile dictionary are dropped before counting.
        var tiles = map.terrainGen[0].terrains.Values.Where(t => t != null).ToList();
        Console.WriteLine($"terrain tiles: {tiles.Count} (size {map.terrainGen[0].tileSize} m, {map.terrainGen[0].resolution}x{map.terrainGen[0].resolution} vertices)");
        foreach (var t in tiles.Take(3))
        {
            var vs = t.mf.sharedMesh.vertices;
            // The height range is the lowest and highest vertex y of the tile's shared mesh.
            Console.WriteLine($"  tile at {P(t.t.position)} height {vs.Min(v => v.y):0.0}..{vs.Max(v => v.y):0.0}");
        }
        var roads = UnityEngine.Object.FindObjectsOfType<roadscript>();
        Console.WriteLine($"road pieces: {roads.Length}, road chunks with dots: {map.roadGens[0].chunks.Count}");
        foreach (var r in roads.Take(3)) Console.WriteLine($"  road piece at {P(r.transform.position)}");
        var ropes = UnityEngine.Object.FindObjectsOfType<ropeScript>();
        // A rope counts as a power pole when a road piece sits in its parent chain. Ropes on
        // buildings have no road parent and are left out.
        var poles = ropes.Count(r => r.GetComponentInParent<roadscript>() != null);
        Console.WriteLine($"power poles: {poles}, wires connected: {ropes.Count(r => r.connected != null)} of {ropes.Length}");
        var pois = UnityEngine.Object.FindObjectsOfType<poiScript>();
        // Sums the generated entries over all chunks, so this count and the spawned count can
        // differ.
        int known = map.poiGens[0].chunks.Values.Sum(c => c.pois.Count);
        Console.WriteLine($"buildings: {pois.Length} spawned of {known} generated");
        foreach (var p in pois) Console.WriteLine($"  {p.name} at {P(p.transform.position)}");
        foreach (var c in map.objGens[0].categories)
        {
            // Only chunk objects whose obj is not null count as placed.
            var placed = c.generatedChunks.Values.SelectMany(ch => ch.objs.Values).Where(o => o.obj != null).ToList();
            Console.WriteLine($"scenery '{c.name}': {placed.Count}" + (placed.Count > 0 ? $", first at {P(placed[0].obj.transform.position)}" : ""));
        }
        var storms = UnityEngine.Object.FindObjectsOfType<sandstormscript>();
        Console.WriteLine($"sandstorms: {storms.Length}" + string.Concat(storms.Select(s => $" {P(s.transform.position)} size {s.size:0.00} life {s.life:0.00}")));
        var pl = mainscript.s.player;
        Console.WriteLine(pl != null ? $"player at {P(pl.transform.position)}" : "player: none");
    }
}
