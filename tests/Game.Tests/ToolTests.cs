/*
 * Tests for the player's held tools: a tape measure, a shovel and a wire brush. Each test first
 * builds the singletons and player with Scene, then builds the tool and its targets from bare
 * GameObjects. It drives the player only by setting keys and axes between EngineLoop frames, and
 * checks the outcome on the tool and its targets. Every test ends by asserting EngineLoop.errors
 * is empty, so any error raised during a frame fails the test.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Held tools driven by the player: keys pressed before frames, the player's hands hand them on.</summary>
public class ToolTests
{
    /// <summary>The hub singletons and a player at the origin looking along +z, with a body and its key bindings.</summary>
    static fpscontroller Scene()
    {
        // Reset runs first so objects, inputs and errors left by an earlier test are gone before
        // the hub objects are created again.
        EngineLoop.Reset();
        var main = new GameObject("Main");
        main.AddComponent<savedatascript>();
        main.AddComponent<DataFromMenuScript>();
        main.AddComponent<menuhandler>();
        main.AddComponent<mainscript>();
        var pl = Obj("Player").gameObject.AddComponent<fpscontroller>();
        pl.gameObject.AddComponent<Rigidbody>();
        pl.input = main.AddComponent<inputscript>();
        // The player is stored as mainscript.s.player as well as returned, because the tool
        // scripts are reached only through the scene and not through the test.
        return mainscript.s.player = pl;
    }

    /// <summary>
    /// Looks up the key bound to k by its enum value and sets that key's state. It works only after
    /// Scene has added inputscript.
    /// </summary>
    static void Key(inputscript.IN k, bool down) => Input.SetKey(inputscript.i.keys[(int)k], down);
    /// <summary>
    /// The key is down for exactly one frame and released after it, so the next frame sees it up
    /// and a single press registers once.
    /// </summary>
    static void Press(inputscript.IN k) { Key(k, true); EngineLoop.Frame(); Key(k, false); }

    static Transform Obj(string name, Transform parent = null, Vector3 pos = default)
    {
        var t = new GameObject(name).transform;
        // SetParent is called with worldPositionStays false, so pos is applied as a local offset
        // when a parent is given and as a world position otherwise.
        if (parent != null) t.SetParent(parent, false);
        t.localPosition = pos;
        return t;
    }

    static GameObject Box(Vector3 pos, float size = 1)
    {
        var g = Obj("Box", null, pos).gameObject;
        // The collider added next scales with the transform, so a Box of size 0.2 at z 1.6 spans z
        // 1.5 to 1.7.
        g.transform.localScale = Vector3.one * size;
        g.AddComponent<BoxCollider>();
        return g;
    }

    static randomTypeSelector Selector(Transform parent, int value)
    {
        var r = Obj("sel", parent).gameObject.AddComponent<randomTypeSelector>();
        // The tests use rtipus as the chosen index. Tape passes 0 for length, which selects the
        // single entry of 5, and 0 or 1 for the unit, which give metric or imperial.
        r.started = true; r.rtipus = value;
        return r;
    }

    /// <summary>A 5 m tape lying at pos, pointing along +z.</summary>
    static tapeMeasureScript Tape(Vector3 pos, int unit = 0)
    {
        var t = Obj("Tape", null, pos).gameObject.AddComponent<tapeMeasureScript>();
        t.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        t.objTransform = t.transform;
        t.p = t.gameObject.AddComponent<pickupable>();
        t.slideOnCollider = t.gameObject.AddComponent<objSlideOnColliderScript>();
        t.move = Obj("move", t.transform);
        t.start = Obj("start", t.move); t.back = Obj("back", t.move, new Vector3(0, 0, -0.05f)); t.end = Obj("end", t.move);
        // The tape bar is built from copies of these prefab children under move; start, back and
        // end are the points the assertions measure between.
        t.segmentPrefab.Add(Obj("seg", t.move).gameObject); t.segmentCount = 4;
        t.unitTextPrefab = Obj("unit", t.move).gameObject;
        Obj("text", t.unitTextPrefab.transform).gameObject.AddComponent<TextMeshPro>();
        t.textMaxLength.Add(Obj("max", t.transform).gameObject.AddComponent<TextMeshPro>());
        t.randomLengths.Add(5); t.randomLength = Selector(t.transform, 0); t.randomUnit = Selector(t.transform, unit);
        t.lm = ~0; t.minForce = 5; t.maxForce = 20; t.minMass = 1; t.maxMass = 50;
        t.startSpeed = 2; t.acceleration = 5; t.reelInAcceleration = 5; t.deceleration = 10;
        t.releaseDist = 0.3f; t.releaseSpeed = 2; t.lekokadResetDist = 0.05f; t.damageSpeed = 3; t.damageModifier = 2;
        // Two frames let the tape set itself up before the tests read its labels and text.
        EngineLoop.Frames(2);
        return t;
    }

    /// <summary>The player takes the tape in front and holds the fire button until the blade hooks on something.</summary>
    static void Hook(tapeMeasureScript t)
    {
        Press(inputscript.IN.use);
        Key(inputscript.IN.fire, true);
        // Waits at most 300 frames with fire held; the Assert below fails the test if the blade
        // never hooks.
        for (int i = 0; i < 300 && !t.stick; i++) EngineLoop.Frame();
        Key(inputscript.IN.fire, false);
        // These two frames run after fire is released, so the asserted state is the settled one
        // and not the state of the hooking frame.
        EngineLoop.Frames(2);
        Assert.True(t.stick);
    }

    [Fact]
    public void PlayerHooksABoxWithTheTapeAndTheTetherHoldsHimAtItsLength()
    {
        Scene();
        var box = Box(new Vector3(0, 0, 1.8f));
        var t = Tape(new Vector3(0, 0, 0.5f));
        Hook(t);
        Assert.Same(box.transform, t.Target.parent);
        Assert.Equal(0.7f, t.currentLength, 2);
        Assert.Equal(0.7f, (t.end.position - t.start.position).magnitude, 2);
        // A length of 0.7 m reads as 70 cm, zero-padded to three digits.
        Assert.Equal("070 cm", t.GetDistString());
        Assert.Equal("5 m", t.textMaxLength[0].text);
        // There are 100 labels along 5 m, so one falls every 5 cm and the first reads 005.
        Assert.Equal(100, t.units.Count);
        Assert.Equal("- 005 -", t.units[0].text);
        // The player walks away: a static target holds him at the length; a movable one is let go past 2.5 % slack.
        Input.SetAxis("Vertical", -1);
        EngineLoop.Frames(80);
        // After 80 frames of walking backwards the start stays between 5 and 5.07 m from the hook
        // point, so the full length holds against the player.
        Assert.InRange((t.Target.position - t.start.position).magnitude, 5f, 5.07f);
        box.AddComponent<Rigidbody>();
        // Adding a Rigidbody makes the target movable; the stretched tape then releases and the
        // target point is unparented from the box.
        EngineLoop.Frames(3);
        Assert.False(t.stick);
        Assert.Null(t.Target.parent);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TapeLetsGoWhenThePlayerTakesItsTarget()
    {
        var pl = Scene();
        var item = Box(new Vector3(0, 0, 1.5f), 0.4f);
        var p = item.AddComponent<pickupable>();
        item.AddComponent<tosaveitemscript>();
        var t = Tape(new Vector3(0, 0, 0.5f));
        Hook(t);
        Assert.Same(item.transform, t.Target.parent);
        Press(inputscript.IN.use);
        // The extra frame after the press lets the tape notice that its target is now held and
        // release it.
        EngineLoop.Frame();
        Assert.Same(p, pl.pickedUp);
        Assert.False(t.stick);
        Assert.Null(t.Target.parent);
        Press(inputscript.IN.drop);
        Assert.Null(pl.pickedUp);
        // Dropping clears pickedUp and also leaves the item at the root of the hierarchy.
        Assert.Null(item.transform.parent);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ImperialTapeReadsFeetAndInchesAndSwitchesBackToMetric()
    {
        Scene();
        var t = Tape(default, 1);
        // 5 m is about 16.4 ft, which is shown rounded down as 16 ft.
        Assert.Equal("16 ft", t.textMaxLength[0].text);
        // 5 m is about 196.9 in; with a label every 2.5 in that gives 78 labels, the first at
        // 0'2.5".
        Assert.Equal(78, t.units.Count);
        Assert.Equal("- 0'2.5\" -", t.units[0].text);
        // 1 m is 39.37 in, which reads as 3 ft and 3.4 in.
        Assert.Equal("3'3.4\"", t.GetDistString(1f, false));
        t.randomUnit.rtipus = 0;
        // A single frame is enough for a changed unit choice to rebuild the labels in metric.
        EngineLoop.Frame();
        Assert.Equal("5 m", t.textMaxLength[0].text);
        Assert.Equal(100, t.units.Count);
        Assert.Equal("100 cm", t.GetDistString(1f, false));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void PlayerSwingsTheShovelPushesDamagesABreakableAndDigsABuriedItem()
    {
        Scene();
        var clips = new AudioClip[6];
        // Clip i is named after soundHitType value i, so indexing clips by that enum value later
        // finds the clip for that hit type.
        mainscript.s.meleeHitSounds = Enumerable.Range(0, 6).Select(i => new soundMainScript.audioClipClass { a = new[] { clips[i] = AudioClip.Create(((mainscript.soundHitType)i).ToString(), 44100, 1, 44100, false) } }).ToArray();
        mainscript.s.particles = Enumerable.Range(0, 5).Select(i => Obj("fx").gameObject.AddComponent<ParticleSystem>()).ToArray();
        var w = Obj("Shovel", null, new Vector3(0, 0, 0.5f)).gameObject.AddComponent<meleeweaponscript>();
        w.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        w.p = w.gameObject.AddComponent<pickupable>();
        w.p.RightHandPos = Obj("rh", w.transform); w.p.LeftHandPos = Obj("lh", w.transform);
        w.Trigger = Obj("trigger", w.transform, new Vector3(0, 0, 1)); w.Trigger.localScale = Vector3.one * 0.5f;
        w.T = Obj("tip", w.transform, new Vector3(0, 0, 1));
        // The trigger and tip both sit 1 m ahead of the shovel along its forward axis.
        w.mask = ~0; w.shovelSpeed = 2; w.force = 50; w.damage = 5; w.allparticle = 100; w.spark = 1; w.sand = 1;
        // Below the head's aim, where the held shovel's blade reaches.
        var crate = Box(new Vector3(0.2f, -0.2f, 1.6f), 0.2f);
        crate.AddComponent<tosaveitemscript>();
        var body = crate.AddComponent<Rigidbody>();
        var br = crate.AddComponent<breakablescript>(); br.health = 1; br.decreaseAfterAttack = true;
        var chest = Box(new Vector3(-0.2f, -0.2f, 1.6f), 0.2f);
        chest.layer = 17;
        var buried = chest.AddComponent<tosaveitemscript>(); buried.buried = true;
        EngineLoop.Frames(2);
        Press(inputscript.IN.use);
        // A slight forward walk while fire is held brings the blade onto both boxes.
        Input.SetAxis("Vertical", 0.03f);
        Key(inputscript.IN.fire, true);
        EngineLoop.Frames(7);
        // After 7 frames the crate has been pushed forward along +z and has taken damage.
        Assert.True(body.velocity.z > 0);
        Assert.True(br.health < 1);
        EngineLoop.Frames(40);
        // A destroyed Unity object compares equal to null, so this checks that the crate broke
        // within the next 40 frames.
        Assert.True(crate == null);
        Assert.False(buried.buried);
        Assert.True(mainscript.s.particles[(int)mainscript.particle.spark].particleCount > 0);
        Assert.True(mainscript.s.particles[(int)mainscript.particle.sand].particleCount > 0);
        // Passes if any audio source plays the sand or the metal hit clip.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == clips[(int)mainscript.soundHitType.sand] || a.clip == clips[(int)mainscript.soundHitType.metal]);
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>A wire brush (wear in ownCondition) lying in front of the player.</summary>
    static drotkefescript Brush()
    {
        var tool = Obj("Brush", null, new Vector3(0, 0, 0.5f));
        tool.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        tool.gameObject.AddComponent<pickupable>();
        var s = tool.gameObject.AddComponent<objSlideOnColliderScript>();
        s.LM = ~0; s.distance = 2; s.posLerp = 20; s.rotLerp = 20; s.minSpeed = 0; s.maxSpeed = 0.01f; s.modelDistfromCollider = 0.02f;
        s.model = Obj("model", tool); s.modelEquipPos = Obj("equip", tool, new Vector3(0, 0.1f, 0.3f)); s.modelDefPos = Obj("def", tool, new Vector3(0, -0.1f, 0));
        s.hasSound = true; s.SSource = tool.gameObject.AddComponent<AudioSource>(); s.SSource.clip = AudioClip.Create("scrub", 44100, 1, 44100, false);
        s.SSource.loop = true; s.maxVolume = 1; s.volumeLerp = 10;
        s.hasParticle2 = true; s.particle2 = Obj("dust", tool).gameObject.AddComponent<ParticleSystem>(); s.maxRate2 = 30;
        var d = tool.gameObject.AddComponent<drotkefescript>();
        // The brush and its slide script reference each other, and the tests read the work state,
        // force, sound and particles through slide.
        d.slide = s; s.drotkefe = d; d.canRuin = true; d.minForce = 0.1f; d.repairModifier = 2; d.washRadius = 0.5f; d.washMask = ~0;
        d.ownCondition = tool.gameObject.AddComponent<partconditionscript>();
        d.drot = Obj("wires", tool).gameObject;
        // Two frames let the brush settle before the player picks it up with a single press.
        EngineLoop.Frames(2);
        Press(inputscript.IN.use);
        return d;
    }

    /// <summary>Holds the fire button while stepping side to side for n frames (or until done).</summary>
    static void Scrub(int n, System.Func<bool> done = null)
    {
        Key(inputscript.IN.fire, true);
        // i/4%2 flips the horizontal axis every four frames: frames 0 to 3 step right and 4 to 7
        // step left. done is checked before each frame, so the loop stops on the frame after it
        // becomes true.
        for (int i = 0; i < n && (done == null || !done()); i++) { Input.SetAxis("Horizontal", i / 4 % 2 == 0 ? 1 : -1); EngineLoop.Frame(); }
        Key(inputscript.IN.fire, false);
        Input.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void PlayerScrubsARustyPartWithTheBrushWhichWearsAndWashes()
    {
        var pl = Scene();
        var part = Box(new Vector3(0, 0, 1.5f)).AddComponent<partconditionscript>();
        part.state = 3;
        var d = Brush();
        Scrub(120, () => part.state < 3);
        // One repair step takes the part from 3 to 2, and the brush wears from 0 to 1.
        Assert.Equal(2, part.state);
        Assert.Equal(1, d.ownCondition.state);
        Assert.True(d.slide.doingWork && d.slide.force > d.minForce);
        Assert.True(d.slide.SSource.isPlaying && d.slide.SSource.volume > 0);
        Assert.True(d.slide.particle2.emission.enabled && d.slide.particle2.emission.rateOverTime.constant > 0);
        // The part's near face is at z 1.0; with modelDistfromCollider 0.02 the model sits at
        // about 0.98.
        Assert.Equal(0.98f, d.slide.model.position.z, 1);
        // A dirty surface near the hit point is washed before any repair.
        var wash = Box(new Vector3(0.45f, 0, 0.95f), 0.2f).AddComponent<washtriggerscript>();
        Scrub(20);
        // Dirt is only partly removed, and the part's state stays at 2 while washing goes on.
        Assert.InRange(wash.dirt, 0.01f, 0.99f);
        Assert.Equal(2, part.state);
        // Put away: the model rests at the equip point while held, at its default point once dropped.
        EngineLoop.Frames(60);
        Assert.True((d.slide.modelEquipPos.position - d.slide.model.position).magnitude < 0.01f);
        Press(inputscript.IN.drop);
        EngineLoop.Frames(60);
        Assert.Null(pl.pickedUp);
        Assert.True((d.slide.modelDefPos.position - d.slide.model.position).magnitude < 0.01f);
        Assert.False(d.slide.SSource.isPlaying);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void BrushDisablesItselfAtWearFive()
    {
        Scene();
        var part = Box(new Vector3(0, 0, 1.5f)).AddComponent<partconditionscript>();
        part.state = 5;
        var d = Brush();
        d.ownCondition.state = 3;
        // Wear climbs from 3 to 5 while the part is repaired from 5 to 3, and the loop stops once
        // slide reports disabled.
        Scrub(240, () => d.slide.disabled);
        Assert.Equal(3, part.state);
        Assert.Equal(5, d.ownCondition.state);
        // At wear 5, repairModifier is zeroed and the wires object is hidden.
        Assert.Equal(0f, d.repairModifier);
        Assert.False(d.drot.activeSelf);
        // Ninety more frames of scrubbing repair nothing, and the dust and sound stay off.
        Scrub(90);
        Assert.Equal(3, part.state);
        Assert.False(d.slide.particle2.emission.enabled);
        Assert.False(d.slide.SSource.isPlaying);
        Assert.Empty(EngineLoop.errors);
    }
}
