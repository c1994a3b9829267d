using System;
using System.Linq;
using UnityEngine;

public static partial class Program
{
    /// <summary>Takes the player back to the start house and reports the road pieces, main-road poles and wires there.</summary>
    static void RoadRun(mapSettingScript map, int frames)
    {
        var rg = map.roadGens[0];
        Vector3 house = mainscript.UnityPosFromGlobal(map.poiGens[0].chunks.Values.SelectMany(c => c.pois.Values).First(p => p.id == (int)itemdatabase.b.startHouse).pos);
        mainscript.s.player.Teleport(house);
        EngineLoop.Frames(frames);
        float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;
        var pieces = UnityEngine.Object.FindObjectsOfType<roadscript>();
        var main = pieces.Where(p => rg.chunks[p.chunk].roads[p.roadID].mainRoad).ToList();
        var poles = main.Where(p => p.rope != null).ToList();
        float side = poles.Min(p => rg.chunks[p.chunk].roads[p.roadID].roadElements[p.element].bonePos.Min(b => Flat(mainscript.UnityPosFromGlobal(b), p.rope.transform.parent.position)));
        Console.WriteLine($"back at the start house {P(house)} after {frames} frames: {pieces.Length} road pieces, {main.Count} on the main road (nearest {main.Min(p => Flat(p.transform.position, house)):0} m away)");
        Console.WriteLine($"  {poles.Count} poles at least {side:0.0} m beside the main road, {poles.Count(p => p.rope.connected != null)} wired to the next pole; {pieces.GroupBy(p => p.transform.position).Count(g => g.Count() > 1)} junction dots where several roads start from one point");
        Console.WriteLine($"  roads done at the house: {rg.RoadsDoneAtPlace(mainscript.GlobalFromUnityPos(house))}; terrain tiles waiting for roads: {map.terrainGen[0].coordsNeeded.Count(c => !rg.RoadsDoneAtPlace(c))}; buildings waiting for roads: {map.poiGens[0].poiToPlace.Count(c => !rg.RoadsDoneAtPlace(c))}, the nearest {map.poiGens[0].poiToPlace.Select(c => Flat(mainscript.UnityPosFromGlobal(c), house)).DefaultIfEmpty().Min():0} m away");
    }
}
