/*
 * Tests for the developer tools: the deguScript line and text overlay, developer markers, the car
 * debug readout, the maze generator, a path-test grid and an older tile streamer. Prefab puts
 * templates under one inactive Prefabs root so they stay inactive and never wake. Scene gives an
 * empty world that holds kaposztaleves and a disabled mainscript. The overlay and marker tests
 * switch kaposztaleves.s.settings.bacon on and off and step frames with EngineLoop to see the
 * effect. Every test ends by requiring no engine errors.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DevToolTests
{
    static Transform prefabs;
    static GameObject Prefab(string name, params System.Type[] comps)
    {
        // The root is created lazily and kept inactive; Scene and the streamer test reset prefabs
        // to null so a fresh root is created after a reset or a new scene.
        if (prefabs == null) { prefabs = new GameObject("Prefabs").transform; prefabs.gameObject.SetActive(false); }
        var g = new GameObject(name, comps);
        g.transform.SetParent(prefabs, false);
        return g;
    }
    /// <summary>An empty scene with the singletons the tools read (mainscript without its scene start).</summary>
    static void Scene()
    {
        EngineLoop.Reset();
        prefabs = null;
        var main = new GameObject("Main");
        main.AddComponent<kaposztaleves>();
        main.AddComponent<mainscript>().enabled = false;
    }
    static deguScript Overlay()
    {
        var d = new GameObject("Degu").AddComponent<deguScript>();
        d.material = new Material((Shader)null);
        // The label template is a TextMeshPro object that sits under the inactive root.
        d.textPrefab = Prefab("Label", typeof(TextMeshPro));
        return d;
    }
    /// <summary>
    /// Lines are found by the name DeguLine, including inactive ones, so pooled hidden lines are
    /// counted as well.
    /// </summary>
    static LineRenderer[] Lines() => Object.FindObjectsOfType<LineRenderer>(true).Where(l => l.name == "DeguLine").ToArray();
    /// <summary>
    /// Labels are the TextMeshPro objects parented to deguScript.s.parent, active or not.
    /// </summary>
    static TextMeshPro[] Labels() => Object.FindObjectsOfType<TextMeshPro>(true).Where(t => t.transform.parent == deguScript.s.parent).ToArray();

    [Fact]
    public void OverlayShowsTheRoadAndBuildingLinesAndRecyclesThemEveryFrame()
    {
        var map = sceneBuilder.Build(1, true);
        Overlay();
        // Thirty frames let the built scene settle before the overlay is switched on.
        EngineLoop.Frames(30);
        kaposztaleves.s.settings.bacon = true;
        EngineLoop.Frames(2);
        int made = Lines().Length;
        Assert.True(deguScript.s.lineCount > 0 && deguScript.s.textCount > 0);
        var road = map.roadGens[0];
        // Corner of the first road chunk: the chunk key is moved back half a chunk in x and z. For
        // example, key (100, 0, 100) with chunkSize 200 gives (0, 0, 0).
        var corner = road.chunks.Keys.First() + new Vector3d(-road.chunkSize, 0, -road.chunkSize) * 0.5;
        // The point is raised 100 above the terrain height there; a red line must start at it once
        // converted to Unity space with mainscript.UnityPosFromGlobal, within 0.01.
        corner.y = road.terrainSettings.Height(corner) + 100;
        var pts = new Vector3[2];
        Assert.Contains(Lines(), l => l.gameObject.activeSelf && l.GetPositions(pts) == 2 && (pts[0] - mainscript.UnityPosFromGlobal(corner)).magnitude < 0.01f && l.startColor == Color.red);
        // Ten more frames must create no new LineRenderers and the active count must equal
        // lineCount, so lines are reused from frame to frame rather than made anew.
        EngineLoop.Frames(10);
        Assert.Equal(made, Lines().Length);
        Assert.Equal(deguScript.s.lineCount, Lines().Count(l => l.gameObject.activeSelf));
        kaposztaleves.s.settings.bacon = false;
        EngineLoop.Frames(2);
        // Switching the overlay off removes every line and label object, not only hides them.
        Assert.Empty(Lines());
        Assert.Empty(Labels());
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void OverlayDrawsAtGlobalPlacesReusesTheFreedOnesAndIsRebuiltAfterSwitchingOff()
    {
        Scene();
        Overlay();
        kaposztaleves.s.settings.bacon = true;
        // The asserts below show that global points appear shifted by visszarakva in Unity space.
        mainscript.s.visszarakva = new Vector3d(1000, 0, -500);
        EngineLoop.Frame();
        // Vector3d arguments are global points, while Vector3 arguments, like the next call's, are
        // used as Unity positions unchanged.
        deguScript.Line(new Vector3d(0, 10, 0), new Vector3d(20, 10, 0), Color.green, 3);
        deguScript.Line(Vector3.zero, Vector3.up, Color.blue, 1);
        deguScript.Text(new Vector3d(5, 0, 5), "dot", Color.red, 40);
        var pts = new Vector3[2];
        var first = Lines().Single(l => l.startColor == Color.green);
        first.GetPositions(pts);
        // (0, 10, 0) and (20, 10, 0) plus (1000, 0, -500) give (1000, 10, -500) and (1020, 10,
        // -500); the line's transform sits at their midpoint, (1010, 10, -500).
        Assert.Equal(new Vector3(1000, 10, -500), pts[0]);
        Assert.Equal(new Vector3(1020, 10, -500), pts[1]);
        Assert.Equal(new Vector3(1010, 10, -500), first.transform.position);
        Assert.Equal(3, first.startWidth);
        var label = Labels().Single();
        // (5, 0, 5) plus the offset gives (1005, 0, -495), and the font size is taken as passed,
        // 40.
        Assert.Equal(("dot", new Vector3(1005, 0, -495), 40f), (label.text, label.transform.position, label.fontSize));
        // Next frame: last frame's items are hidden and pooled, and a new draw takes the last freed one.
        EngineLoop.Frame();
        Assert.All(Lines(), l => Assert.False(l.gameObject.activeSelf));
        // (0, 2, 1) means no line has been drawn yet this frame, both of last frame's lines are
        // free, and the one label is free.
        Assert.Equal((0, 2, 1), (deguScript.s.lineCount, deguScript.s.freeLineCount, deguScript.s.freeTextCount));
        deguScript.Line(Vector3.one, Vector3.one * 2, Color.white, 1);
        deguScript.Text(Vector3.one * 7, "again", Color.white, 10);
        // The new line takes a freed one, so the total stays at 2 and only the white line is
        // active.
        Assert.Equal(2, Lines().Length);
        Assert.True(Lines().Single(l => l.gameObject.activeSelf).startColor == Color.white);
        // The same TextMeshPro object is reused, now active at (7, 7, 7) with no offset added.
        Assert.Equal((Vector3.one * 7, true), (label.transform.position, label.gameObject.activeSelf));
        // Switched off: everything goes once; switched on again: new items are made.
        kaposztaleves.s.settings.bacon = false;
        EngineLoop.Frames(2);
        Assert.Empty(Lines());
        kaposztaleves.s.settings.bacon = true;
        EngineLoop.Frame();
        deguScript.Line(Vector3.zero, Vector3.one, Color.white, 1);
        Assert.True(Lines().Single().gameObject.activeSelf);
        kaposztaleves.s.settings.bacon = false;
        EngineLoop.Frame();
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void DeveloperMarkerRegistersAndShowsAndHidesWithTheSetting()
    {
        Scene();
        var g = new GameObject("Tower marker");
        var b = g.AddComponent<developerBaconScript>();
        b.btype = developerBaconScript.baconType.tower;
        b.textName = new GameObject("Name").AddComponent<TextMeshPro>();
        b.g = new[] { new GameObject("Beam"), b.textName.gameObject };
        // One frame registers the marker in kaposztaleves.s.devBacons and colours its name with
        // mainscript.s.devBaconTextColors[1], the entry the tower type is expected to get; while
        // bacon is off, its objects start hidden.
        EngineLoop.Frame();
        Assert.Contains(b, kaposztaleves.s.devBacons);
        Assert.Equal(mainscript.s.devBaconTextColors[1], b.textName.color);
        Assert.All(b.g, m => Assert.False(m.activeSelf));
        kaposztaleves.s.settings.bacon = true;
        EngineLoop.Frame();
        Assert.All(b.g, m => Assert.True(m.activeSelf));
        kaposztaleves.s.settings.bacon = false;
        EngineLoop.Frame();
        Assert.All(b.g, m => Assert.False(m.activeSelf));
        // A destroyed marker must be gone from devBacons by the next frame.
        Object.Destroy(g);
        EngineLoop.Frame();
        Assert.Empty(kaposztaleves.s.devBacons);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void CarDebugReadoutShowsSpeedTankDistanceGearRevsAndTemperature()
    {
        Scene();
        var carGo = new GameObject("Car", typeof(Rigidbody));
        var tank = new GameObject("Tank").AddComponent<tankscript>();
        tank.transform.SetParent(carGo.transform);
        tank.F.maxC = 60;
        // A capacity of 60 holding 12.5 of gasoline is shown as 12.5000/60 l.
        tank.F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.gasoline, 12.5f));
        new GameObject("Engine").AddComponent<enginescript>().transform.SetParent(carGo.transform);
        // carscript is added after the tank and engine children exist; car.Engine is read below
        // without being set, so it must be found when the script is added.
        var car = carGo.AddComponent<carscript>();
        var canv = new GameObject("DebugCanvas").AddComponent<carDebugCanvScript>();
        canv.car = car;
        // Every public Text field of the canvas gets its own new Text through reflection, instead
        // of each field being wired by name.
        foreach (var f in typeof(carDebugCanvScript).GetFields().Where(f => f.FieldType == typeof(Text)))
            f.SetValue(canv, new GameObject(f.Name).AddComponent<Text>());
        car.RB.velocity = new Vector3(0, 0, 25);
        car.gear = -1;
        car.Engine.rpm = 800; car.Engine.temp = 90.5f;
        EngineLoop.Frames(60);
        // 25 m/s is 90 km/h, shown as 090, and gear -1 is shown as R.
        Assert.Equal(("090", "12.5000/60 l", "R"), (canv.Tkmh.text, canv.TTank.text, canv.Tgear.text));
        Assert.Equal($"{car.distance:000.000} km", canv.TDistance.text);
        // 0.024 to 0.026 km is about 25 m, one second at 25 m/s, so the 60 frames are expected to
        // add up to about one second.
        Assert.InRange(car.distance, 0.024f, 0.026f);
        Assert.Equal("0800", canv.TmotorRpm.text);
        Assert.Equal("90.50", canv.Ttemp.text);
        car.gear = 3;
        car.Engine = null;
        EngineLoop.Frame();
        // With no engine, revs and temperature show dashes while the gear still shows 3.
        Assert.Equal(("3", "----", "---"), (canv.Tgear.text, canv.TmotorRpm.text, canv.Ttemp.text));
        Assert.Empty(EngineLoop.errors);
    }

    static mazescript Maze(int w, int h)
    {
        var m = new GameObject("Maze").AddComponent<mazescript>();
        m.width = w; m.height = h; m.size = 4;
        m.Gwall = Prefab("Wall", typeof(BoxCollider));
        m.Gcorner = Prefab("Corner");
        // The maze is moved to (100, 0, 50); the wall check below expects a wall at exactly this
        // position.
        m.transform.position = new Vector3(100, 0, 50);
        return m;
    }
    /// <summary>Cells reached from cell 0 through the open inner walls.</summary>
    static int Reachable(mazescript m)
    {
        var seen = new HashSet<int> { 0 };
        var todo = new Stack<int>(seen);
        while (todo.Count > 0)
        {
            int c = todo.Pop(), x = c % m.width, y = c / m.width;
            var next = new List<int>();
            if (x + 1 < m.width && !m.wallsH[y * m.Hwidth + x]) next.Add(c + 1);
            if (x > 0 && !m.wallsH[y * m.Hwidth + x - 1]) next.Add(c - 1);
            if (y + 1 < m.height && !m.wallsV[c]) next.Add(c + m.width);
            if (y > 0 && !m.wallsV[c - m.width]) next.Add(c - m.width);
            // HashSet.Add returns false for a cell already seen, so each cell is pushed only once.
            foreach (var n in next) if (seen.Add(n)) todo.Push(n);
        }
        return seen.Count;
    }

    [Fact]
    public void MazeReachesEveryCellWithWallsAndCornersAndF4BuildsANewOne()
    {
        Scene();
        // A fixed seed makes the generated maze the same on every run.
        Random.InitState(7);
        var m = Maze(6, 5);
        EngineLoop.Frame();
        Assert.Equal(30, Reachable(m));
        int closed = m.wallsH.Count(w => w) + m.wallsV.Count(w => w);
        // A perfect maze: exactly cells-1 inner walls are opened.
        Assert.Equal(5 * 5 + 6 * 4 - 29, closed);
        // 6 by 5 has 25 + 24 = 49 inner walls, and 49 - 29 = 20 stay closed. The border has 2 * 5
        // + 2 * 6 = 22 edges but adds one wall fewer, so 41 walls are expected.
        Assert.Equal(closed + 2 * 5 + 2 * 6 - 1, m.walls.Count);
        // A 6 by 5 grid of cells has 7 * 6 = 42 corner points.
        Assert.Equal(7 * 6, m.corners.Count);
        Assert.All(m.walls, w => Assert.Equal(m.transform, w.transform.parent));
        // A wall at the maze origin must be named MazeWall_V_0 exactly when wallsV[0] is true; ==
        // groups left to right, so the result of the name test is compared with the flag.
        Assert.Contains(m.walls, w => w.name == "MazeWall_V_0" == m.wallsV[0] && w.transform.position == new Vector3(100, 0, 50));
        var before = m.wallsH.Concat(m.wallsV).ToArray();
        var old = m.walls.ToList();
        // F4 held for one frame must destroy every old wall (they then compare equal to null) and
        // build a different maze that is still fully connected.
        Input.SetKey(KeyCode.F4, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.F4, false);
        Assert.All(old, w => Assert.True(w == null));
        Assert.Equal(30, Reachable(m));
        Assert.NotEqual(before, m.wallsH.Concat(m.wallsV).ToArray());
        // Still 42 corners after the rebuild, so the old corners were removed rather than added
        // to; the inactive Corner template is not found by this search.
        Assert.Equal(42, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Corner")));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void MazeNeighboursStayInTheirRowAndWallIndicesFollowTheCells()
    {
        Scene();
        var m = Maze(3, 2);
        EngineLoop.Frame();
        m.visited = new bool[6];
        // In the 3 by 2 grid, cell 0 has 1 and 3. Cell 2, at the end of its row, has 5 and 1 but
        // not 3, and cell 3 has 0 and 4 but not 2, so neighbours never wrap across rows.
        Assert.Equal(new[] { 1, 3 }, m.GetNeighbors(0, out _));
        Assert.Equal(new[] { 5, 1 }, m.GetNeighbors(2, out _));
        Assert.Equal(new[] { 0, 4 }, m.GetNeighbors(3, out _));
        // Cells 4 and 5, in either order, open wallsH[3]: row 1, x 1 and Hwidth 2 give 1 * 2 + 1.
        foreach (var (a, b) in new[] { (5, 4), (4, 5) })
        {
            m.wallsH = new[] { true, true, true, true };
            m.CalculateConnections(a, b);
            Assert.Equal(new[] { true, true, true, false }, m.wallsH);
        }
        m.wallsV = new[] { true, true, true };
        // Cells 4 and 1 are one row apart, so the wall opened is wallsV[1], indexed by the lower
        // cell.
        m.CalculateConnections(4, 1);
        Assert.Equal(new[] { true, false, true }, m.wallsV);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void PathTestGridScoresTheStartNodesNeighbours()
    {
        Scene();
        var cube = Prefab("TestCube");
        new GameObject("Label", typeof(Text)).transform.SetParent(cube.transform);
        var p = new GameObject("PathTest").AddComponent<pathFinding>();
        // Five by five nodes spaced 2 apart give 25 nodes with coordinates 0 to 8, offset by the
        // object's position.
        p.mapSize = 5; p.nodeSize = 2; p.testCubePrefab = cube; p.showTestCubes = true;
        p.transform.position = new Vector3(10, 0, 10);
        p.startNode = new pathFinding.ncoord(2, 2);
        p.endNode = new pathFinding.ncoord(8, 6);
        EngineLoop.Frame();
        Assert.Equal(25, p.nodes.Count);
        // (8, 6) plus the position (10, 0, 10) gives (18, 0, 16).
        Assert.Equal(new Vector3(18, 0, 16), p.nodes[p.endNode].show.transform.position);
        Assert.All(p.nodes.Values, n => Assert.True(n.show.activeSelf));
        p.showTestCubes = false;
        p.run = true;
        EngineLoop.Frame();
        // run is a one-shot flag that one frame must clear after the search.
        Assert.False(p.run);
        Assert.All(p.nodes.Values, n => Assert.False(n.show.activeSelf));
        Assert.Equal(pathFinding.nodeType.start, p.nodes[p.startNode].tip);
        Assert.Equal(pathFinding.nodeType.end, p.nodes[p.endNode].tip);
        // Each straight neighbour of start (2, 2) gets startDist 2, prevNode start and the
        // straight-line distance to the end. For example, (4, 2) gets sqrt(16 + 16), about 5.66,
        // shown rounded as 6.
        foreach (var (x, y) in new[] { (0, 2), (4, 2), (2, 0), (2, 4) })
        {
            var n = p.nodes[new pathFinding.ncoord(x, y)];
            double toEnd = System.Math.Sqrt((x - 8) * (x - 8) + (y - 6) * (y - 6));
            Assert.Equal((2.0, toEnd, p.startNode), (n.startDist, n.endDist, n.prevNode));
            Assert.Equal($"startDist: 2\nendDist: {System.Math.Round(toEnd)}", n.show.GetComponentInChildren<Text>(true).text);
        }
        // The diagonal node (4, 4) keeps float.MaxValue, so only the four straight neighbours are
        // scored.
        Assert.Equal(float.MaxValue, p.nodes[new pathFinding.ncoord(4, 4)].startDist);
        // A node first reached the long way round takes the shorter start distance when a nearer
        // neighbour is updated.
        foreach (var (x, y) in new[] { (0, 2), (0, 4), (0, 6), (2, 4) })
        {
            p.UpdNode(new pathFinding.ncoord(x, y));
        }
        // Trace: (0, 2) is at 2, so updating it gives (0, 4) 4, then (0, 6) 6, then (2, 6) 8 from
        // (0, 6); updating (2, 4), which is at 2, lowers (2, 6) to 4 with prevNode (2, 4).
        var aroundTheLongWay = p.nodes[new pathFinding.ncoord(2, 6)];
        Assert.Equal((4.0, new pathFinding.ncoord(2, 4)), (aroundTheLongWay.startDist, aroundTheLongWay.prevNode));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void OldStreamerKeepsAGridOfTilesAroundThePlayerAndItsThreadEnds()
    {
        sceneBuilder.Build(1, true);
        EngineLoop.Frames(10);
        // The Prefabs root from an earlier test is dropped so the tile template gets a fresh
        // inactive root.
        prefabs = null;
        var tile = Prefab("OldTile");
        var hole = new GameObject("Hole").AddComponent<terrainHoleScript>();
        hole.transform.SetParent(tile.transform, false);
        hole.R = hole.gameObject.AddComponent<MeshRenderer>();
        var st = new GameObject("OldMapGen").AddComponent<newNewRandomMapGenRegi>();
        // Grid 100 with genDistance 2; the test expects a 4 by 4 block of 16 tiles around the
        // player's nearest cell.
        st.TerrainPrefab = tile; st.gridSize = 100; st.genDistance = st.genDist2 = 2; st.controlDist = 150 * 150;
        var player = mainscript.s.player.transform;
        // Settle steps 200 frames, each after waiting up to 200 ms for mag2disable, so the
        // streamer's thread has time to work between frames.
        void Settle() { for (int i = 0; i < 200; i++) { System.Threading.SpinWait.SpinUntil(() => st.mag2disable, 200); EngineLoop.Frame(); } }
        void AssertAround()
        {
            // The player is rounded to the nearest 100, and tiles are expected at offsets -200,
            // -100, 0 and 100 on x and z. For example, a player at (420, 0, -230) rounds to (400,
            // 0, -200).
            var cell = new Vector3(Mathf.Round(player.position.x / 100) * 100, 0, Mathf.Round(player.position.z / 100) * 100);
            var want = Enumerable.Range(0, 16).Select(i => cell + new Vector3(i % 4 * 100 - 200, 0, i / 4 * 100 - 200)).ToList();
            Assert.Equal(16, st.Terrains.Count);
            Assert.All(st.Terrains, t => Assert.Contains(t.position, want));
            // The 16 positions must also be distinct, so no tile is placed twice.
            Assert.Equal(16, st.Terrains.Select(t => t.position).Distinct().Count());
        }
        Settle();
        AssertAround();
        // The hole renderers on every tile are expected to be disabled.
        Assert.All(st.Terrains, t => Assert.False(t.GetComponentInChildren<terrainHoleScript>().R.enabled));
        // A move of 420 in x means the new block shares no x column with the old one, so every
        // tile has to be placed again.
        player.position += new Vector3(420, 0, -230);
        Settle();
        AssertAround();
        // The worker thread TH1 must still be running, and must end within 2 seconds after
        // EngineLoop.Reset.
        var th = st.TH1;
        Assert.True(th.IsAlive);
        EngineLoop.Reset();
        Assert.True(th.Join(2000));
        Assert.Empty(EngineLoop.errors);
    }
}
