/*
 * Integration tests that build small scenes by hand and drive them frame by frame through
 * EngineLoop. They check part mounting into car slots, a sliding and a hinged door, a held scope,
 * a monitor and an object that shrinks until it is destroyed. Scene must run first: it resets the
 * loop and creates the singletons that the other factories and the tested components reach through
 * their s and i fields. Press and Wheel each hold one input for exactly one EngineLoop frame, so
 * each call counts as one press. Most tests end by asserting that EngineLoop.errors stayed empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class PartAndDoorTests
{
    /// <summary>An empty scene with the hub singletons, an empty item database and a player (at the origin, facing +z).</summary>
    static fpscontroller Scene()
    {
        // Reset comes first so singletons and errors left over from an earlier test don't reach
        // this one.
        EngineLoop.Reset();
        var main = new GameObject("Main");
        main.AddComponent<settingsscript>();
        main.AddComponent<savedatascript>();
        main.AddComponent<DataFromMenuScript>();
        main.AddComponent<menuhandler>();
        main.AddComponent<itemdatabase>();
        main.AddComponent<mainscript>();
        var pl = new GameObject("Player").AddComponent<fpscontroller>();
        // The input component sits on Main beside the other singletons and the player holds it;
        // Press reads its keys through inputscript.i.
        pl.input = main.AddComponent<inputscript>();
        mainscript.s.player = pl;
        // One frame lets the new components run their start-up before any test uses them.
        EngineLoop.Frame();
        return pl;
    }

    /// <summary>
    /// The key is down for exactly one frame and released afterwards, so a handler keyed on the
    /// press fires once per call.
    /// </summary>
    static void Press(inputscript.IN k) { Input.SetKey(inputscript.i.keys[(int)k], true); EngineLoop.Frame(); Input.SetKey(inputscript.i.keys[(int)k], false); }

    static GameObject Obj(string name, Transform parent = null, Vector3 pos = default)
    {
        var g = new GameObject(name);
        // SetParent with false keeps local values, so pos below is an offset from the parent, or a
        // world position when there is none.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = pos;
        return g;
    }

    /// <summary>A part item: body of its own mass, a collider, fit types.</summary>
    static partscript Part(string name, float mass, string main, string type, Transform parent = null, int id = 0)
    {
        var g = Obj(name, parent);
        var rb = g.AddComponent<Rigidbody>(); rb.mass = mass; rb.drag = 0.3f;
        var col = Obj("col", g.transform);
        col.AddComponent<BoxCollider>().size = Vector3.one * 0.2f; col.AddComponent<layerScript>();
        // The id is 0 by default; ASlotSpawnsItsStartingPart relies on it to match the prefab's
        // index in itemdatabase.items.
        g.AddComponent<tosaveitemscript>().id = id;
        g.AddComponent<massScript>().SetMass(mass);
        var pick = g.AddComponent<pickupable>();
        var p = g.AddComponent<partscript>();
        pick.part = p; // as the inspector links them
        p.maintipus = new[] { main }; p.tipus = new[] { type };
        return p;
    }

    /// <summary>A car body of 1000 kg with one slot at (0, 0, 2), in the player's aim.</summary>
    static partslotscript Car(out massScript mass, out carscript car)
    {
        // The car sits at x = -1 and its slot at local (1, 0, 2), so the slot lands at world (0,
        // 0, 2), straight ahead of the player at the origin facing +z.
        var g = Obj("Car", null, new Vector3(-1, 0, 0));
        g.AddComponent<Rigidbody>();
        mass = g.AddComponent<massScript>(); mass.SetMass(1000);
        car = g.AddComponent<carscript>();
        var slot = Obj("Slot", g.transform, new Vector3(1, 0, 2)).AddComponent<partslotscript>();
        slot.maintipus = new[] { "wheel" }; slot.tipus = new[] { "r15" };
        // With this set, a mounted part's colliders end up disabled, as the first test checks.
        slot.disableCollidersOnCraft = true;
        g.AddComponent<tosaveitemscript>();
        return slot;
    }

    [Fact]
    public void PlayerMountsAPartInASlotAndAWrongOneIsRefused()
    {
        var pl = Scene();
        var slot = Car(out var mass, out var car);
        // A 0.3 m box on the slot gives the player's aim something to hit at (0, 0, 2), behind the
        // part lying at (0, 0, 1).
        slot.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        slot.transform.parent.gameObject.AddComponent<pickupable>(); // the slot's owner can be taken too, as a mounted engine
        var wrong = Part("Small", 10, "wheel", "r13");
        wrong.transform.position = new Vector3(0, 0, 1);
        EngineLoop.Frames(2);
        // The first use picks up the r13 part in front; the second aims at the slot, whose tipus
        // is r15, so the mount is refused and the part stays in the hand.
        Press(inputscript.IN.use);
        Press(inputscript.IN.use);
        Assert.Same(wrong.p, pl.pickedUp);
        Assert.Null(slot.part);
        // Dropping empties the hand so the next use picks up the new part.
        Press(inputscript.IN.drop);
        var part = Part("Wheel", 20, "wheel", "r15");
        part.transform.position = new Vector3(0, 0, 1);
        // The part gets a stretched scale and a tank holding 5 water, so the mount is tested with
        // both.
        part.transform.localScale = new Vector3(1, 1.4f, 1);
        var tank = part.gameObject.AddComponent<tankscript>();
        tank.F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.water, 5));
        part.GetComponent<massScript>().tanks.Add(tank);
        Press(inputscript.IN.use);
        Press(inputscript.IN.use);
        // Sixty frames let the mount settle before the checks.
        EngineLoop.Frames(60);
        Assert.Empty(EngineLoop.errors);
        Assert.Null(pl.pickedUp);
        Assert.Same(slot, part.slot);
        Assert.True(part.p.crafted);
        Assert.Null(part.GetComponent<Rigidbody>());
        Assert.Equal(new Vector3(0, 0, 2), part.transform.position);
        // 1025 = 1000 car + 20 part + 5 from the water in the part's tank; the part's mass has
        // moved onto the car's body.
        Assert.Equal(1025f, mass.RB.mass, 3);
        Assert.False(part.p.cols[0].GetComponent<Collider>().enabled);
        // With nothing in the hand, use at the slot takes its part, whose colliders are off.
        Press(inputscript.IN.use);
        Assert.Same(part.p, pl.pickedUp);
        Assert.Null(slot.part);
        // Unmounting takes those 25 back off the car: 1025 - 25 = 1000.
        Assert.Equal(1000f, mass.RB.mass, 3);
    }

    [Fact]
    public void ASlotSpawnsItsStartingPartAndAdoptsAChildPart()
    {
        Scene();
        // The inactive holder keeps the prefab's own components from running.
        var holder = Obj("Prefabs"); holder.SetActive(false);
        // id 0 matches the prefab's index in items, which is set on the next line.
        var prefab = Part("Wheel", 20, "wheel", "r15", holder.transform, 0);
        itemdatabase.s.items = new[] { prefab.gameObject };
        var slot = Car(out var mass, out _);
        slot.enableSpawnProperPart = true; slot.properPart = prefab.gameObject;
        // Slot2 stands at local (-1, 0, 2) on the car with no types set; Child is created beneath
        // it and is expected to be adopted, not spawned.
        var slot2 = Obj("Slot2", slot.transform.parent, new Vector3(-1, 0, 2)).AddComponent<partslotscript>();
        var child = Part("Child", 30, "wheel", "r15", slot2.transform);
        EngineLoop.Frames(60);
        Assert.Empty(EngineLoop.errors);
        Assert.NotNull(slot.part);
        // NotSame shows that the slot holds a fresh copy and not the prefab itself; the copy is
        // registered with the save system.
        Assert.NotSame(prefab, slot.part);
        Assert.Same(slot, slot.part.slot);
        Assert.True(slot.part.tosaveitem.IsRegistered());
        Assert.Equal(new Vector3(0, 0, 2), slot.part.transform.position);
        Assert.Same(child, slot2.part);
        Assert.Null(child.GetComponent<Rigidbody>());
        // 1050 = 1000 car + 20 spawned wheel + 30 adopted child.
        Assert.Equal(1050f, mass.RB.mass, 3);
    }

    [Fact]
    public void CanCraftRefusesAWrongMainTypeAFilledSlotAndACoveredPart()
    {
        var pl = Scene();
        var slot = Car(out var mass, out _);
        var cover = Obj("Cover", slot.transform.parent).AddComponent<partslotscript>();
        cover.maintipus = new[] { "hood" }; cover.tipus = new[] { "hood" };
        var wrongMain = Part("Hood", 5, "hood", "r15");
        var wheel = Part("Wheel", 20, "wheel", "r15");
        var hood = Part("Hood2", 8, "hood", "hood");
        wheel.cover_CantCraftIfCovered = cover;
        EngineLoop.Frames(2);
        // Hood's maintipus "hood" differs from the slot's "wheel", so it is refused even though
        // its tipus r15 fits.
        Assert.False(slot.CanCraft(wrongMain));
        // With the hood on cover, the wheel counts as covered through cover_CantCraftIfCovered and
        // is refused.
        cover.Craft(hood, true);
        Assert.False(slot.CanCraft(wheel));
        Assert.True(cover.UnCraft(true));
        Assert.True(slot.CanCraft(wheel));
        slot.Craft(wheel, true);
        // The slot is already filled, so a second matching wheel is refused.
        Assert.False(slot.CanCraft(Part("Wheel2", 20, "wheel", "r15")));
        // The hood goes back on and covers the mounted wheel for the grab below.
        cover.Craft(hood, true);
        EngineLoop.Frames(30);
        // The player grabs the covered wheel: the unmount is refused and the wheel stays on.
        pl.Pickup(wheel.p);
        EngineLoop.Frames(2);
        Assert.Null(pl.pickedUp);
        Assert.Same(wheel, slot.part);
        Assert.Same(slot, wheel.slot);
        Assert.True(wheel.p.crafted);
        Assert.Null(wheel.GetComponent<Rigidbody>());
        // 1028 = 1000 + 20 wheel + 8 hood, both still mounted.
        Assert.Equal(1028f, mass.RB.mass, 3);
        // Taking the hood first uncovers the wheel, so the next grab unmounts it; both masses
        // leave the car: 1028 - 28 = 1000.
        pl.Pickup(hood.p);
        pl.Pickup(wheel.p);
        Assert.Same(wheel.p, pl.pickedUp);
        Assert.Null(slot.part);
        Assert.Equal(1000f, mass.RB.mass, 3);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void AFallenOffPartTakesTheFixedOffsetAndOnlyTheFixedRotationItIsGiven()
    {
        Scene();
        var slot = Car(out _, out _);
        // The car body is turned 90 degrees about y before the fixed offset and rotation are
        // checked.
        slot.transform.parent.rotation = Quaternion.Euler(0, 90, 0);
        slot.fixDt = true; slot.VfixDt = new Vector3(0, 1, 0); slot.VfixDtR = new Vector3(0, 45, 0);
        var part = Part("Wheel", 20, "wheel", "r15");
        slot.Craft(part, true);
        EngineLoop.Frames(40);
        Assert.True(slot.UnCraft(true, true));
        // The part lands 1 m above the slot; with fixDtR off it keeps the car's 90 degrees and
        // ignores the 45 given.
        Assert.Equal(slot.transform.position + Vector3.up, part.transform.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), part.transform.rotation) < 0.1f);
        // Now only the rotation is fixed.
        slot.fixDt = false; slot.fixDtR = true;
        slot.Craft(part, true);
        EngineLoop.Frames(40);
        Assert.True(slot.UnCraft(true, true));
        // The 45 degrees is taken as an absolute rotation and is not added to the car's 90.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 45, 0), part.transform.rotation) < 0.1f);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void PlayerOpensASlidingDoorAndOpensAndClosesAHingedOne()
    {
        Scene();
        // The slider's collider at (0, 0, 1) is first in the player's aim; once it has slid to t1
        // at x = 2, the next use hits the hinged door's panel at z = 1.8.
        var slide = Obj("Slider", null, new Vector3(0, 0, 1)).AddComponent<door_move>();
        slide.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.1f);
        slide.t0 = Obj("t0", null, new Vector3(0, 0, 1)).transform; slide.t1 = Obj("t1", null, new Vector3(2, 0, 1)).transform;
        slide.door = slide.transform; slide.speed = 1; slide.input = -1;
        var d = Obj("Door", null, new Vector3(0, 0, 1.8f)).AddComponent<door_rot>();
        Obj("Panel", d.transform).AddComponent<BoxCollider>().size = new Vector3(1, 2, 0.1f);
        // state and input at -1 start the door closed at min; opening drives it toward max, 90
        // degrees about y.
        d.min = 0; d.max = 90; d.axis = Vector3.up; d.speed = 2; d.volume = 0.5f; d.volumeLerp = 10; d.state = d.input = -1;
        d.Source = d.gameObject.AddComponent<AudioSource>();
        // A looping one-second clip, so isPlaying shows whether the door sound runs while the door
        // moves.
        d.Source.clip = AudioClip.Create("creak", 44100, 1, 44100, false); d.Source.loop = true;
        EngineLoop.Frames(2);
        Press(inputscript.IN.use);
        EngineLoop.Frames(70);
        Assert.Equal(new Vector3(2, 0, 1), slide.door.position);
        Press(inputscript.IN.use);
        EngineLoop.Frames(20);
        Assert.True(d.isMoving);
        Assert.True(d.Source.isPlaying);
        EngineLoop.Frames(100);
        // Fully open: state 1, not moving, sound stopped and turned 90 degrees about y.
        Assert.Equal(1f, d.state);
        Assert.False(d.isMoving);
        Assert.False(d.Source.isPlaying);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), d.transform.localRotation) < 0.1f);
        Press(inputscript.IN.use);
        EngineLoop.Frames(70);
        // A third use closes it back to -1.
        Assert.Equal(-1f, d.state);
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>
    /// Holds the scroll axis at v for one frame, then sets it back to 0.
    /// </summary>
    static void Wheel(float v) { Input.SetAxis("Mouse ScrollWheel", v); EngineLoop.Frame(); Input.SetAxis("Mouse ScrollWheel", 0); }

    [Fact]
    public void AHeldScopeFocusesWithinItsRangeOnTheWheelAndShowsItsOwnPicture()
    {
        Scene();
        // With IStereo3D at 2, the scope is expected to use m3DVignette as its vignette mask.
        settingsscript.s.S.IStereo3D = 2;
        var g = Obj("Scope", null, new Vector3(0, 0, 0.5f));
        g.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        g.AddComponent<pickupable>();
        var sc = g.AddComponent<tavcsoscript>();
        // Focus starts at 20 m, moves 10 m per unit of wheel and stays between 5 and 100 m; the
        // checks below expect fov 10 at the nearest focus, falling linearly toward 2.
        sc.minfocusDistance = 5; sc.maxfocusDistance = 100; sc.minfov = 2; sc.maxfov = 10; sc.focusDistance = 20; sc.focusDistanceSens = 10;
        sc.CamR = Obj("CamR", g.transform).AddComponent<Camera>();
        sc.defRt = new RenderTexture(256, 256, 16); sc.defM = new Material((Shader)null);
        sc.R = new Renderer[] { Obj("Lens", g.transform).AddComponent<MeshRenderer>() };
        sc.defVignette = new TextureParameter { value = new Texture2D(4, 4) }; sc.m3DVignette = new TextureParameter { value = new Texture2D(4, 4) };
        sc.tavcsoProfile = new PostProcessProfile();
        sc.tavcsoProfile.settings.Add(new DepthOfField()); sc.tavcsoProfile.settings.Add(new Vignette());
        // Use picks the scope up, since it lies at (0, 0, 0.5) in the aim.
        Press(inputscript.IN.use);
        // 20 + (-3 x 10) = -10, clamped up to the 5 m minimum, where the fov is widest at 10.
        Wheel(-3);
        sc.tavcsoProfile.TryGetSettings(out DepthOfField dof);
        Assert.Equal(5f, dof.focusDistance.value);
        Assert.Equal(10f, sc.currentFov);
        Assert.Same(sc.m3DVignette.value, sc.vignette.mask.value);
        // The scope's camera turns on one frame after the wheel frame and renders into its own
        // texture, which the lens material shows as emission.
        Assert.False(sc.CamR.gameObject.activeSelf);
        EngineLoop.Frame();
        Assert.True(sc.CamR.gameObject.activeSelf);
        Assert.NotSame(sc.defRt, sc.rt);
        Assert.Same(sc.rt, sc.CamR.targetTexture);
        Assert.Same(sc.rt, sc.R[0].sharedMaterial.GetTexture("_EmissionMap"));
        // 5 + 4.75 x 10 = 52.5 m, halfway along 5..100, so the fov is halfway from 10 to 2: 6.
        Wheel(4.75f);
        Assert.Equal(52.5f, dof.focusDistance.value, 3);
        Assert.Equal(6f, sc.currentFov, 3);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void AMonitorShowsItsComputerWhileOn()
    {
        Scene();
        var g = Obj("Monitor");
        var d = g.AddComponent<displayscript>();
        d.R = g.AddComponent<MeshRenderer>();
        d.defMaterial = new Material((Shader)null); d.OffMaterial = new Material((Shader)null);
        var pc = Obj("Computer").AddComponent<computerscript>();
        var picture = new RenderTexture(320, 200, 0);
        EngineLoop.Frame();
        // Before any computer is connected, the screen shows the off material.
        Assert.Same(d.OffMaterial, d.R.sharedMaterial);
        d.Connect(pc, picture);
        d.Turned();
        Assert.Same(pc, d.computer);
        // The screen gets a new material instance, so defMaterial itself never receives the
        // emission texture.
        Assert.NotSame(d.defMaterial, d.R.sharedMaterial);
        Assert.Same(picture, d.R.sharedMaterial.GetTexture("_EmissionMap"));
        Assert.Null(d.defMaterial.GetTexture("_EmissionMap"));
        d.Disconnect();
        Assert.Null(d.R.sharedMaterial.GetTexture("_EmissionMap"));
        // A second Turned call shows the off material again.
        d.Turned();
        Assert.Same(d.OffMaterial, d.R.sharedMaterial);
    }

    [Fact]
    public void ScaleDestroyShrinksOverItsScaleTimeAndGoesWithItsPair()
    {
        Scene();
        // A fixed seed keeps the shrink's random timing the same on every run.
        Random.InitState(3);
        var g = Obj("Web");
        g.AddComponent<scaleDestroyScript>();
        var pair = Obj("Pair");
        g.AddComponent<destroysame>().same = pair;
        var log = new System.Collections.Generic.List<(float t, float s)>();
        // Logs time and x scale each frame for up to 600 frames and stops once the object is gone.
        for (int i = 0; i < 600 && g; i++) { EngineLoop.Frame(); if (g) log.Add((Time.time, g.transform.localScale.x)); }
        // One more frame lets the destroyed objects read as null.
        EngineLoop.Frame();
        Assert.False(g);
        Assert.False(pair);
        // The shrink starts at the first logged scale below 1 and ends at the last logged frame.
        float start = log.First(l => l.s < 1f).t, end = log.Last().t, mid = (start + end) / 2;
        Assert.InRange(end - start, 1.4f, 4.6f);
        // Halfway through the shrink the scale is near one half, so the object shrinks evenly over
        // time.
        Assert.InRange(log.First(l => l.t >= mid).s, 0.4f, 0.6f);
    }
}
