using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Held tools driven as the player's hand code drives them: inputs set before each frame.</summary>
public class ToolTests
{
    static void Scene()
    {
        EngineLoop.Reset();
        var main = new GameObject("Main");
        main.AddComponent<savedatascript>();
        main.AddComponent<DataFromMenuScript>();
        main.AddComponent<menuhandler>();
        main.AddComponent<mainscript>();
    }

    static Transform Obj(string name, Transform parent = null, Vector3 pos = default)
    {
        var t = new GameObject(name).transform;
        if (parent != null) t.SetParent(parent, false);
        t.localPosition = pos;
        return t;
    }

    static GameObject Box(Vector3 pos, float size = 1)
    {
        var g = Obj("Box", null, pos).gameObject;
        g.transform.localScale = Vector3.one * size;
        g.AddComponent<BoxCollider>();
        return g;
    }

    static randomTypeSelector Selector(Transform parent, int value)
    {
        var r = Obj("sel", parent).gameObject.AddComponent<randomTypeSelector>();
        r.started = true; r.rtipus = value;
        return r;
    }

    /// <summary>A 5 m tape held by a body at the origin, pointing along +z.</summary>
    static tapeMeasureScript Tape(out Rigidbody holder, int unit = 0)
    {
        holder = Obj("Holder").gameObject.AddComponent<Rigidbody>();
        var t = Obj("Tape", holder.transform).gameObject.AddComponent<tapeMeasureScript>();
        t.objTransform = t.transform;
        t.p = t.gameObject.AddComponent<pickupable>();
        t.slideOnCollider = t.gameObject.AddComponent<objSlideOnColliderScript>();
        t.move = Obj("move", t.transform);
        t.start = Obj("start", t.move); t.back = Obj("back", t.move, new Vector3(0, 0, -0.05f)); t.end = Obj("end", t.move);
        t.segmentPrefab.Add(Obj("seg", t.move).gameObject); t.segmentCount = 4;
        t.unitTextPrefab = Obj("unit", t.move).gameObject;
        Obj("text", t.unitTextPrefab.transform).gameObject.AddComponent<TextMeshPro>();
        t.textMaxLength.Add(Obj("max", t.transform).gameObject.AddComponent<TextMeshPro>());
        t.randomLengths.Add(5); t.randomLength = Selector(t.transform, 0); t.randomUnit = Selector(t.transform, unit);
        t.lm = ~0; t.minForce = 5; t.maxForce = 20; t.minMass = 1; t.maxMass = 50;
        t.startSpeed = 2; t.acceleration = 5; t.reelInAcceleration = 5; t.deceleration = 10;
        t.releaseDist = 0.3f; t.releaseSpeed = 2; t.lekokadResetDist = 0.05f; t.damageSpeed = 3; t.damageModifier = 2;
        EngineLoop.Frames(2);
        return t;
    }

    /// <summary>Holds the button until the blade hooks on something.</summary>
    static void Extend(tapeMeasureScript t)
    {
        EngineLoop.Frame();
        for (int i = 0; i < 300 && !t.stick; i++) { t.lmb = true; EngineLoop.Frame(); }
        EngineLoop.Frames(2);
        Assert.True(t.stick);
    }

    static float Dist(tapeMeasureScript t) => (t.Target.position - t.start.position).magnitude;

    [Fact]
    public void TapeHooksABoxAndReadsItsDistance()
    {
        Scene();
        var box = Box(new Vector3(0, 0, 2.5f));
        var t = Tape(out _);
        Extend(t);
        Assert.Empty(EngineLoop.errors);
        Assert.Same(box.transform, t.Target.parent);
        Assert.Equal(2f, t.currentLength, 2);
        Assert.Equal(2f, (t.end.position - t.start.position).magnitude, 2);
        Assert.Equal("200 cm", t.GetDistString());
        Assert.Equal("5 m", t.textMaxLength[0].text);
        Assert.Equal(100, t.units.Count);
        Assert.Equal("- 005 -", t.units[0].text);
    }

    [Fact]
    public void TetherHoldsTheHolderAtLengthAndAMovableTargetBreaksPastItsSlack()
    {
        Scene();
        var box = Box(new Vector3(0, 0, 2.5f));
        var t = Tape(out var holder);
        Extend(t);
        // Static target: the holder walks away too far, moving outward.
        holder.position = new Vector3(0, 0, -4);
        holder.velocity = new Vector3(0, 0, -3);
        EngineLoop.Frames(2);
        Assert.Equal(5f, Dist(t), 2);
        Assert.Equal(0f, holder.velocity.z, 2);
        // Movable target: held within 2.5 % slack and pulled toward the holder, let go beyond it.
        var trb = box.AddComponent<Rigidbody>();
        box.transform.position += new Vector3(0, 0, 5.1f - Dist(t));
        EngineLoop.Frames(2);
        Assert.True(t.stick);
        Assert.True(trb.velocity.z < 0);
        box.transform.position += new Vector3(0, 0, 0.1f);
        EngineLoop.Frames(2);
        Assert.False(t.stick);
        Assert.Null(t.Target.parent);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void TapeLetsGoWhenTheTargetIsPickedUpOrDestroyed()
    {
        Scene();
        var player = Obj("Player", null, new Vector3(2, 0, 0)).gameObject.AddComponent<fpscontroller>();
        var item = Box(new Vector3(0, 0, 2.5f));
        var p = item.AddComponent<pickupable>();
        item.AddComponent<tosaveitemscript>();
        var wall = Box(new Vector3(0, 0, 4.5f));
        var t = Tape(out _);
        Extend(t);
        Assert.Same(item.transform, t.Target.parent);
        player.Pickup(p);
        EngineLoop.Frame();
        Assert.False(t.stick);
        Assert.Null(t.Target.parent);
        // Extends again onto the wall behind, which is then destroyed: the tape lets go where it was hooked.
        Extend(t);
        Assert.Same(wall.transform, t.Target.parent);
        Object.Destroy(wall);
        EngineLoop.Frames(2);
        Assert.False(t.stick);
        Assert.InRange(t.currentLength, 3.5f, 4f);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ImperialTapeReadsFeetAndInchesAndSwitchesBackToMetric()
    {
        Scene();
        var t = Tape(out _, 1);
        Assert.Equal("16 ft", t.textMaxLength[0].text);
        Assert.Equal(78, t.units.Count);
        Assert.Equal("- 0'2.5\" -", t.units[0].text);
        Assert.Equal("3'3.4\"", t.GetDistString(1f, false));
        t.randomUnit.rtipus = 0;
        EngineLoop.Frame();
        Assert.Equal("5 m", t.textMaxLength[0].text);
        Assert.Equal(100, t.units.Count);
        Assert.Equal("100 cm", t.GetDistString(1f, false));
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void SwingPushesDamagesABreakableAndDigsABuriedItem()
    {
        Scene();
        var clips = new AudioClip[6];
        mainscript.s.meleeHitSounds = Enumerable.Range(0, 6).Select(i => new soundMainScript.audioClipClass { a = new[] { clips[i] = AudioClip.Create(((mainscript.soundHitType)i).ToString(), 44100, 1, 44100, false) } }).ToArray();
        mainscript.s.particles = Enumerable.Range(0, 5).Select(i => Obj("fx").gameObject.AddComponent<ParticleSystem>()).ToArray();
        var wielder = Obj("Wielder");
        var w = Obj("Shovel", wielder).gameObject.AddComponent<meleeweaponscript>();
        w.p = w.gameObject.AddComponent<pickupable>();
        w.p.RightHandPos = Obj("rh", wielder); w.p.LeftHandPos = Obj("lh", wielder);
        w.handling = wielder.gameObject.AddComponent<weaponhandlingscript>();
        w.Trigger = Obj("trigger", w.transform, new Vector3(0, 0, 1)); w.Trigger.localScale = Vector3.one * 0.5f;
        w.T = Obj("tip", w.transform, new Vector3(0, 0, 1));
        w.mask = ~0; w.shovelSpeed = 2; w.force = 50; w.damage = 5; w.allparticle = 100; w.spark = 1; w.sand = 1;
        var crate = Box(new Vector3(0.2f, 0, 1), 0.2f);
        crate.AddComponent<tosaveitemscript>();
        var body = crate.AddComponent<Rigidbody>();
        var br = crate.AddComponent<breakablescript>(); br.health = 1; br.decreaseAfterAttack = true;
        var chest = Box(new Vector3(-0.2f, 0, 1), 0.2f);
        chest.layer = 17;
        var buried = chest.AddComponent<tosaveitemscript>(); buried.buried = true;
        EngineLoop.Frames(2);
        for (int i = 0; i < 45; i++)
        {
            w.handling.isAttacking = true;
            wielder.position += new Vector3(0.002f, 0, 0);
            EngineLoop.Frame();
            if (i == 5) { Assert.True(body.velocity.x > 0); Assert.True(br.health < 1); }
        }
        Assert.True(crate == null);
        Assert.False(buried.buried);
        Assert.True(mainscript.s.particles[(int)mainscript.particle.spark].particleCount > 0);
        Assert.True(mainscript.s.particles[(int)mainscript.particle.sand].particleCount > 0);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == clips[(int)mainscript.soundHitType.sand] || a.clip == clips[(int)mainscript.soundHitType.metal]);
        Assert.Empty(EngineLoop.errors);
    }

    /// <summary>A wire brush (wear in ownCondition) aimed along +z from the head.</summary>
    static drotkefescript Brush(out Transform head, out Transform gyro)
    {
        head = Obj("Head"); gyro = Obj("Gyro", head);
        var tool = Obj("Brush", null, new Vector3(0, -0.3f, 0.2f));
        var s = tool.gameObject.AddComponent<objSlideOnColliderScript>();
        s.LM = ~0; s.distance = 2; s.posLerp = 20; s.rotLerp = 20; s.minSpeed = 0; s.maxSpeed = 0.01f; s.modelDistfromCollider = 0.02f;
        s.model = Obj("model", tool); s.modelEquipPos = Obj("equip", tool, new Vector3(0, 0.1f, 0.3f)); s.modelDefPos = Obj("def", tool, new Vector3(0, -0.1f, 0));
        s.hasSound = true; s.SSource = tool.gameObject.AddComponent<AudioSource>(); s.SSource.clip = AudioClip.Create("scrub", 44100, 1, 44100, false);
        s.SSource.loop = true; s.maxVolume = 1; s.volumeLerp = 10;
        s.hasParticle2 = true; s.particle2 = Obj("dust", tool).gameObject.AddComponent<ParticleSystem>(); s.maxRate2 = 30;
        var d = tool.gameObject.AddComponent<drotkefescript>();
        d.slide = s; s.drotkefe = d; d.canRuin = true; d.minForce = 0.1f; d.repairModifier = 2; d.washRadius = 0.5f; d.washMask = ~0;
        d.ownCondition = tool.gameObject.AddComponent<partconditionscript>();
        d.drot = Obj("wires", tool).gameObject;
        EngineLoop.Frames(2);
        return d;
    }

    /// <summary>Scrubs side to side for n frames (or until done), as the hand code calls Equipped and Use each frame.</summary>
    static void Scrub(drotkefescript d, Transform head, Transform gyro, int n, System.Func<bool> done = null)
    {
        for (int i = 0; i < n && (done == null || !done()); i++)
        {
            head.position = new Vector3(0.1f * Mathf.Sin(i * 0.5f), 0, 0);
            d.Equipped(head, head, gyro);
            d.Use(head, head, gyro);
            EngineLoop.Frame();
        }
    }

    [Fact]
    public void BrushRepairsOneConditionStepWearsAndWashes()
    {
        Scene();
        var part = Box(new Vector3(0, 0, 1)).AddComponent<partconditionscript>();
        part.state = 3;
        var d = Brush(out var head, out var gyro);
        Scrub(d, head, gyro, 120, () => part.state < 3);
        Assert.Equal(2, part.state);
        Assert.Equal(1, d.ownCondition.state);
        Assert.True(d.slide.doingWork && d.slide.force > d.minForce);
        Assert.True(d.slide.SSource.isPlaying && d.slide.SSource.volume > 0);
        Assert.True(d.slide.particle2.emission.enabled && d.slide.particle2.emission.rateOverTime.constant > 0);
        Assert.Equal(0.48f, d.slide.model.position.z, 1);
        // A dirty surface near the hit point is washed before any repair.
        var wash = Box(new Vector3(0.4f, 0, 0.5f), 0.2f).AddComponent<washtriggerscript>();
        Scrub(d, head, gyro, 20);
        Assert.InRange(wash.dirt, 0.01f, 0.99f);
        Assert.Equal(2, part.state);
        // Put away: the model rests at the equip point while held, at its default point otherwise.
        for (int i = 0; i < 60; i++) { d.Equipped(head, head, gyro); EngineLoop.Frame(); }
        Assert.True((d.slide.modelEquipPos.position - d.slide.model.position).magnitude < 0.01f);
        EngineLoop.Frames(60);
        Assert.True((d.slide.modelDefPos.position - d.slide.model.position).magnitude < 0.01f);
        Assert.False(d.slide.SSource.isPlaying);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void BrushDisablesItselfAtWearFive()
    {
        Scene();
        var part = Box(new Vector3(0, 0, 1)).AddComponent<partconditionscript>();
        part.state = 5;
        var d = Brush(out var head, out var gyro);
        d.ownCondition.state = 3;
        Scrub(d, head, gyro, 240, () => d.slide.disabled);
        Assert.Equal(3, part.state);
        Assert.Equal(5, d.ownCondition.state);
        Assert.Equal(0f, d.repairModifier);
        Assert.False(d.drot.activeSelf);
        Scrub(d, head, gyro, 90);
        Assert.Equal(3, part.state);
        Assert.False(d.slide.particle2.emission.enabled);
        Assert.False(d.slide.SSource.isPlaying);
        Assert.Empty(EngineLoop.errors);
    }
}
