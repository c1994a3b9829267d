using System;
using System.Linq;
using UnityEngine;

public static partial class Program
{
    /// <summary>Destroys a rock, walks the player far away and back, and shows the rock's place stays empty.</summary>
    static void PoiAndSceneryRun()
    {
        var map = menuhandler.s.currentMainMap;
        var rocks = map.objGens[0].categories[0];
        var rock = rocks.generatedChunks.Values.SelectMany(c => c.objs.Values).FirstOrDefault(o => o.obj != null);
        if (rock == null || mainscript.s.player == null) { Console.WriteLine("destroyed rock: no rock placed"); return; }
        UnityEngine.Object.Destroy(rock.obj);
        EngineLoop.Frames(5);
        Vector3 home = mainscript.s.player.transform.position;
        mainscript.s.player.Teleport(home + new Vector3(3000, 0, 0));
        EngineLoop.Frames(60);
        mainscript.s.player.Teleport(home);
        EngineLoop.Frames(60);
        bool back = rocks.generatedChunks.Values.Any(c => c.objs.TryGetValue(rock.gposID, out var o) && o.obj != null);
        Console.WriteLine($"destroyed rock at {P((Vector3)rock.gpos)}: after a walk of 3 km and back {(back ? "it came back" : "it stays gone")} ({rocks.generatedChunks.Values.Sum(c => c.objs.Values.Count(o => o.obj != null))} rocks around)");
    }
}
