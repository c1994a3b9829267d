/*
 * Tests of roadGenScript on maps from sceneBuilder.Build: road pieces placed around the player and
 * removed behind, the main road's dots and path through the x = 0 chunk column,
 * NearestPointOnRoadBone, and the wires hung between poles. MainWalk and DistToRoad read the
 * generator's tables directly. Chunks are keyed by chunk position, and each holds dots, roads that
 * join a dot of one chunk to a dot of the same or the next chunk, and the indices of its main
 * roads. Unity positions are turned into global ones with G before any comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoadTests
{
    /// <summary>
    /// Horizontal length: y is zeroed first.
    /// </summary>
    static double Flat(Vector3d d) { d.y = 0; return d.magnitude; }
    static roadscript[] Pieces() => UnityEngine.Object.FindObjectsOfType<roadscript>();
    static Vector3d G(Vector3 u) => mainscript.GlobalFromUnityPos(u);

    /// <summary>The main road's roads of a chunk in driving order: from dot 0 along its main roads, ending with the one into the next chunk.</summary>
    static List<int> MainWalk(roadGenScript rg, Vector3d c)
    {
        var ch = rg.chunks[c]; var walk = new List<int>(); int dot = 0;
        while (true)
        {
            // The walk.Contains guard keeps a cycle of roads from walking forever; -1 means no
            // unused main road leaves the current dot.
            int k = ch.mainRoad.FirstOrDefault(i => ch.roads[i].chunk1.Equals(c) && ch.roads[i].id1 == dot && !walk.Contains(i), -1);
            if (k < 0) return walk;
            walk.Add(k);
            if (!ch.roads[k].chunk2.Equals(c)) return walk;
            dot = ch.roads[k].id2;
        }
    }

    /// <summary>Horizontal distance from p to a road's bone polyline.</summary>
    static double DistToRoad(Vector3d p, roadGenScript.roadClass r)
    {
        // All elements' bones are joined into one polyline, so the joins between elements are
        // measured as segments too.
        var pts = r.roadElements.SelectMany(e => e.bonePos).ToList(); double best = double.MaxValue;
        for (int i = 0; i + 1 < pts.Count; i++)
        {
            Vector3d a = pts[i], ab = pts[i + 1] - a, ap = p - a; ab.y = ap.y = 0;
            // A zero-length segment is measured from its point, with t = 0.
            double t = ab.sqrMagnitude == 0 ? 0 : Math.Clamp(Vector3d.Dot(ap, ab) / ab.sqrMagnitude, 0, 1);
            best = Math.Min(best, Flat(ap - ab * t));
        }
        return best;
    }

    [Fact]
    public void RoadPiecesAroundThePlayerTheSameOnTheSameSeedAndRemovedWhenThePlayerLeaves()
    {
        string[] Run()
        {
            // Run is called twice with the same arguments; the sorted strings of chunk, road,
            // element and position must match.
            var map = sceneBuilder.Build(1, true);
            EngineLoop.Frames(200);
            Assert.Empty(EngineLoop.errors);
            var rg = map.roadGens[0];
            Vector3d player = G(mainscript.s.player.transform.position);
            var pieces = Pieces();
            Assert.True(pieces.Length > 20);
            Assert.Contains(pieces, p => Flat(G(p.transform.position) - player) < 200);
            foreach (var p in pieces)
            {
                // The piece's chunk, roadID and element index lead straight into the generator's
                // table.
                var road = rg.chunks[p.chunk].roads[p.roadID]; var e = road.roadElements[p.element];
                Assert.Same(p.gameObject, e.obj);
                // The chunk of the piece's first bone lies within roadPlaceDist + 1 of the player.
                Assert.True(Flat(mainscript.GetChunkPos(e.bonePos[0], rg.innerChunkSize) - player) < rg.roadPlaceDist + 1);
                // The piece sits within heightAboveSand of its first bone.
                Assert.True((G(p.transform.position) - e.bonePos[0]).magnitude < p.heightAboveSand + 0.01);
                Assert.Same(itemdatabase.s.Road(e.roadID).GetComponent<roadscript>().skinnedMeshRenderer.sharedMesh, p.skinnedMeshRenderer.sharedMesh);
                // Main-road pieces after the first of each road carry a pole; side roads none.
                Assert.Equal(road.mainRoad && p.element != 0, p.rope != null);
            }
            // Sorted so that both runs compare equal whatever order the find returns.
            return pieces.Select(p => $"{p.chunk} {p.roadID} {p.element} {p.transform.position}").OrderBy(s => s).ToArray();
        }
        var first = Run();
        Assert.Equal(first, Run());

        var old = Pieces();
        // 6000 m east and 3000 m north, with 400 frames to remove and place.
        mainscript.s.player.transform.position += new Vector3(6000, 0, 3000);
        EngineLoop.Frames(400);
        Assert.Empty(EngineLoop.errors);
        // Every old piece is destroyed and reads as null.
        Assert.All(old, p => Assert.True(p == null));
        Vector3d now = G(mainscript.s.player.transform.position);
        var fresh = Pieces();
        Assert.NotEmpty(fresh);
        // The current map is reached through menuhandler, since the map built in Run is local to
        // it.
        Assert.All(fresh, p => Assert.True(Flat(G(p.transform.position) - now) < menuhandler.s.currentMainMap.roadGens[0].roadPlaceDist + 400));
        // A restart drops the pieces; those placed again go under the new parent.
        var rg2 = menuhandler.s.currentMainMap.roadGens[0];
        rg2.Restart();
        EngineLoop.Frames(60);
        Assert.True(rg2.parent != null);
        Assert.NotEmpty(Pieces());
        Assert.All(Pieces(), p => Assert.Same(rg2.parent, p.transform.parent));
    }

    [Fact]
    public void MainRoadCrossesEveryChunkOfTheZeroColumn()
    {
        var map = sceneBuilder.Build(1, true);
        EngineLoop.Frames(150);
        var rg = map.roadGens[0];
        var column = rg.chunksNeeded.Distinct().Where(c => c.x == 0).ToList();
        // chunkDist chunks on each side of the player's chunk plus its own: a chunkDist of 3 gives
        // 7.
        Assert.Equal(rg.chunkDist * 2 + 1, column.Count);
        foreach (var c in column)
        {
            var ch = rg.chunks[c]; var dots = ch.dots;
            // The entry dot is the lowest z, the exit dot the highest, both on x = 0.
            Assert.Equal(0, dots[0].pos.x); Assert.Equal(0, dots[^1].pos.x);
            // Every dot lies between the entry z and the exit z.
            Assert.All(dots, d => Assert.InRange(d.pos.z, dots[0].pos.z, dots[^1].pos.z));
            // Same-chunk dots keep the minimum spacing (the two moved onto x = 0 excepted).
            for (int i = 1; i < dots.Count - 1; i++)
                for (int j = i + 1; j < dots.Count - 1; j++)
                    Assert.True(Flat(dots[i].pos - dots[j].pos) >= rg.chunkSize * rg.minDistPercent);
            // The walk's last road leaves the last dot for dot 0 of the next chunk in +z.
            var walk = MainWalk(rg, c);
            var last = ch.roads[walk[^1]];
            Assert.Equal(mainscript.GetChunkPos(c, 0, 1, rg.chunkSize), last.chunk2);
            Assert.Equal(0, last.id2);
            Assert.Equal(dots.Count - 1, last.id1);
            Assert.True(walk.All(k => ch.roads[k].mainRoad));
            // Sampled roads run from dot to dot in 10 m steps.
            var r0 = ch.roads[walk[0]];
            Assert.True(r0.generated);
            Assert.Equal(dots[0].pos, r0.roadElements[0].bonePos[0]);
            Assert.Equal(dots[r0.id2].pos, r0.roadElements[^1].bonePos[^1]);
            // The final segment of the last element is skipped because it ends on the road's end
            // dot and may be shorter than 10 m.
            for (int e = 0; e < r0.roadElements.Count; e++)
                for (int j = 1, n = r0.roadElements[e].bonePos.Count; j < n - (e == r0.roadElements.Count - 1 ? 1 : 0); j++)
                    Assert.Equal(10, (r0.roadElements[e].bonePos[j] - r0.roadElements[e].bonePos[j - 1]).magnitude, 3);
        }
        // Main road only: a one-shot update off the x = 0 column needs no chunk.
        rg.hasSideRoad = false;
        // With side roads off, an update 20 chunks out along x, off the main column, needs no
        // chunk.
        rg.Upd(new Vector3d(rg.chunkSize * 20, 0, 0));
        Assert.Empty(rg.chunksNeeded);
    }

    [Fact]
    public void NearestPointOnRoadBoneLiesOnTheNearestRoad()
    {
        var map = sceneBuilder.Build(1, true);
        EngineLoop.Frames(100);
        var rg = map.roadGens[0];
        // The first generated road of chunk zero with more than three elements.
        var road = rg.chunks[Vector3d.zero].roads.First(r => r.generated && r.roadElements.Count > 3);
        var bones = road.roadElements.SelectMany(e => e.bonePos).ToList();
        int tested = 0;
        for (int i = 3; i + 3 < bones.Count; i += 7)
        {
            Vector3d dir = bones[i + 1] - bones[i]; dir.y = 0;
            // Query point: midway between two bones, 3 to 7 m to the side (3 + i % 5) and 20 m up.
            Vector3d q = (bones[i] + bones[i + 1]) * 0.5 + Vector3d.Cross(dir.normalized, Vector3d.up) * (3 + i % 5) + Vector3d.up * 20;
            var near = rg.RoadsNear(q, true, false);
            // Returns the road it picked and puts the nearest point in res.
            var got = roadGenScript.NearestPointOnRoadBone(q, near, out Vector3d res);
            Assert.NotNull(got);
            // res lies on the returned road, with its y within that road's bone heights.
            Assert.True(DistToRoad(res, got) < 0.05, $"{res} is off its road");
            Assert.InRange(res.y, bones.Min(b => b.y), bones.Max(b => b.y));
            // res is no farther from q than the nearest candidate road plus 0.5 m.
            Assert.True(Flat(res - q) < near.Min(r => DistToRoad(q, r)) + 0.5, $"{res} is not the nearest point to {q}");
            tested++;
        }
        Assert.True(tested > 2);
        // An empty list gives null and leaves the point as given.
        Assert.Null(roadGenScript.NearestPointOnRoadBone(new Vector3d(1, 2, 3), new List<roadGenScript.roadClass>(), out Vector3d none));
        Assert.Equal(new Vector3d(1, 2, 3), none);
    }

    [Fact]
    public void PoleWiresConnectToTheNextPoleAlongTheMainRoad()
    {
        var map = sceneBuilder.Build(1, true);
        // A place distance of 1200 m places pieces along the whole main road of the loaded chunks,
        // so poles have neighbours.
        map.roadGens[0].minDrawDist.roadPlaceDist = 1200; // the whole main road of the loaded chunks
        EngineLoop.Frames(400);
        Assert.Empty(EngineLoop.errors);
        var rg = map.roadGens[0];
        var poles = Pieces().Where(p => p.rope != null).ToList();
        int wired = 0;
        foreach (var p in poles)
        {
            var road = rg.chunks[p.chunk].roads[p.roadID];
            GameObject next;
            // The next pole is on the next element of the same road.
            if (p.element + 1 < road.roadElements.Count) next = road.roadElements[p.element + 1].obj;
            else
            {
                // Otherwise it is on element 1 of the next road in the walk, or of the next
                // chunk's first main road; element 0 carries no pole.
                var walk = MainWalk(rg, p.chunk); int k = walk.IndexOf(p.roadID);
                Vector3d c = k + 1 < walk.Count ? p.chunk : mainscript.GetChunkPos(p.chunk, 0, 1, rg.chunkSize);
                var w = k + 1 < walk.Count ? walk[k + 1] : rg.chunks.ContainsKey(c) ? MainWalk(rg, c).DefaultIfEmpty(-1).First() : -1;
                next = w >= 0 && rg.chunks[c].roads[w].roadElements.Count > 1 ? rg.chunks[c].roads[w].roadElements[1].obj : null;
            }
            // Beside the road, standing up.
            Assert.True(DistToRoad(G(p.rope.transform.parent.position), road) > 4);
            // The pole stands upright and more than 4 m from its road.
            Assert.True(p.rope.transform.parent.up.y > 0.8f);
            // Without a next pole the wire is left unconnected.
            if (next == null) { Assert.Null(p.rope.connected); continue; }
            var target = next.GetComponent<roadscript>().rope;
            Assert.True(target == p.rope.connected, $"pole {p.chunk}/{p.roadID}/{p.element} not wired to the next pole");
            // The wire reaches from this pole to the next one's target.
            Transform wire = p.rope.ropes[0]; Vector3 to = target.ropeTargets[0].position - wire.position;
            // The wire's z scale is its length over 100, so a 50 m span gives 0.5, and it points
            // at the next pole's target.
            Assert.Equal(to.magnitude / 100, wire.localScale.z, 3);
            Assert.True(Vector3.Dot(wire.forward, to.normalized) > 0.999f);
            wired++;
        }
        Assert.True(wired > 20);
    }
}
