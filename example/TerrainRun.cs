using System;
using System.Linq;
using UnityEngine;

public static partial class Program
{
    /// <summary>Moves the player by three draw distances, runs frames and reports the tiles around the new and the old place.</summary>
    static void TerrainRun(mapSettingScript map, int frames)
    {
        var gen = map.terrainGen[0];
        double Flat(Vector3d d) => Math.Sqrt(d.x * d.x + d.z * d.z);
        Vector3d old = mainscript.GlobalFromUnityPos(mainscript.s.player.transform.position), to = old + new Vector3d(gen.drawDistance * 3, 0, 0);
        mainscript.s.player.Teleport(gen.setting.UnityPosAt(to));
        EngineLoop.Frames(frames);
        var keys = gen.terrains.Where(t => t.Value != null).Select(t => t.Key).ToList();
        Console.WriteLine($"player moved {gen.drawDistance * 3:0} m (draw distance {gen.drawDistance:0} m) to {P(mainscript.s.player.transform.position)}; after {frames} frames:");
        Console.WriteLine($"  tiles within the draw distance of the new place: {keys.Count(k => Flat(k - to) <= gen.drawDistance + gen.tileSize)} of {keys.Count}, of the old place: {keys.Count(k => Flat(k - old) <= gen.drawDistance + gen.tileSize)}");
    }
}
