using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
    /// <summary>Plays on for game time at coarse frames and reports storms spawning, drifting and ending.</summary>
    static void StormRun(float seconds)
    {
        float dt = EngineLoop.deltaTime, t0 = Time.time;
        EngineLoop.deltaTime = 2;
        var seen = new Dictionary<sandstormscript, (float t, Vector3 p)>();
        var ended = new List<(float born, float died, float dist, float moved)>();
        var last = new Dictionary<sandstormscript, Vector3>();
        while (Time.time < t0 + seconds)
        {
            EngineLoop.Frame();
            foreach (var s in napszakvaltakozas.s.sandStorms) { if (!seen.ContainsKey(s)) seen[s] = (Time.time, s.transform.position); last[s] = s.transform.position; }
            foreach (var s in last.Keys.Where(s => s == null).ToList())
            {
                var p = mainscript.s.player.transform.position;
                ended.Add((seen[s].t, Time.time, new Vector2(last[s].x - p.x, last[s].z - p.z).magnitude, new Vector2(last[s].x - seen[s].p.x, last[s].z - seen[s].p.z).magnitude));
                last.Remove(s);
            }
        }
        EngineLoop.deltaTime = dt;
        Console.WriteLine($"sandstorms over {seconds:0} s more: {seen.Count} spawned, {ended.Count} ended, {last.Count} alive");
        foreach (var e in ended.Take(2)) Console.WriteLine($"  storm spawned at {e.born:0} s drifted {e.moved:0} m and ended at {e.died:0} s, {e.dist:0} m from the player");
    }
}
