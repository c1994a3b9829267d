/*
 * Drives a built scene frame by frame to check the sand storm's whole life. The spawner's timer
 * picks the moment a storm appears, on a ring around the player. The storm then drifts at its
 * speed along xdir and ydir, gains life near the player and loses it far away until it is
 * destroyed. A second test blocks the timer and spawns by hand to check interior triggers, night
 * colouring and wind on rigid bodies. A third saves during a storm, reloads, and checks that the
 * storm's values and the remaining spawn schedule carry over.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SandstormTests
{
    /// <summary>
    /// Every live storm in the scene; the tests use the count to detect spawns and destruction.
    /// </summary>
    static sandstormscript[] Storms() => Object.FindObjectsOfType<sandstormscript>();
    static Vector3 Player => mainscript.s.player.transform.position;
    /// <summary>
    /// Drops the height so distances and drift are compared only on the ground plane.
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

    /// <summary>Runs frames until a storm exists (at most 10 s) and returns it.</summary>
    static sandstormscript FirstStorm()
    {
        for (int i = 0; i < 600 && Storms().Length == 0; i++) EngineLoop.Frame();
        // Single fails the test if no storm appeared within the loop or if more than one appeared.
        return Storms().Single();
    }

    [Fact]
    public void StormSpawnsAfterTheTimerOnTheCircleDriftsAndDiesFarAway()
    {
        sceneBuilder.Build(1, true);
        EngineLoop.Frames(2);
        var spawn = mainscript.s.sandStormSpawn;
        // The spawn moment is the last spawn time plus the drawn delay, read before any storm can
        // appear and reset them.
        float due = spawn.lastTime + spawn.nextTime;
        Assert.InRange(spawn.nextTime, spawn.minTime, spawn.maxTime);
        var s = FirstStorm();
        // The storm must appear at the due time or at most 0.05 s after it, never earlier.
        Assert.InRange(Time.time, due, due + 0.05f);
        EngineLoop.Frame();
        Assert.Contains(s, napszakvaltakozas.s.sandStorms);
        Assert.InRange((Flat(s.transform.position) - Flat(Player)).magnitude, spawn.radius - 30, spawn.radius + 30);
        Assert.InRange(s.size, 0.5f, 1.5f);
        Assert.InRange(s.speed, 3f, 12f);
        Vector3 p0 = s.transform.position;
        // Sixty frames are taken as one second, so the drift length should equal speed. Its x part
        // is xdir times speed and its z part is ydir times speed. For example, speed 5, xdir 0.6
        // and ydir 0.8 give a drift of (3, 0, 4).
        EngineLoop.Frames(60);
        Vector3 drift = Flat(s.transform.position - p0);
        Assert.Equal(s.speed, drift.magnitude, 1);
        Assert.Equal(s.xdir * s.speed, drift.x, 1);
        Assert.Equal(s.ydir * s.speed, drift.z, 1);
        // Near the player it gains life, which drives volume and big emission.
        Assert.InRange(s.life, 0.15f, 0.3f);
        // llerp may trail size times life from below by at most 0.01, never exceed it.
        Assert.InRange(s.llerp, s.size * s.life - 0.01f, s.size * s.life);
        Assert.Equal(0.8f * s.llerp, s.source.volume, 4);
        Assert.Equal(s.defBRateT * s.llerp, s.bigParticleSystem.emission.rateOverTimeMultiplier, 3);
        // Far away it loses life and is destroyed, leaving the day/night list.
        s.transform.position = Player + new Vector3(s.destroyDist + 500, 0, 0);
        // Placed destroyDist plus 500 along x from the player before this life value is read.
        float life = s.life;
        // Waits for life to reach zero at lifeLossOnOtherBiome per second at 60 frames a second,
        // minus 10 frames, so the storm must still exist. For example, life 0.2 and a loss of 0.1
        // give 120 - 10 = 110 frames.
        EngineLoop.Frames((int)(life / s.lifeLossOnOtherBiome * 60) - 10);
        Assert.True(s != null && s.life < life);
        EngineLoop.Frames(30);
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        Assert.True(s == null);
        Assert.DoesNotContain(s, napszakvaltakozas.s.sandStorms);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void WindPushesOutdoorBodiesButNotIndoorOnesAndTheEmitterStaysByThePlayer()
    {
        sceneBuilder.Build(1, true);
        EngineLoop.Frames(2);
        // All three timer values are set to 1000, so the spawner adds no storm of its own during
        // the test.
        mainscript.s.sandStormSpawn.minTime = mainscript.s.sandStormSpawn.maxTime = 1000;
        mainscript.s.sandStormSpawn.nextTime = 1000;
        Rigidbody Body(Vector3 at)
        {
            var g = new GameObject("Crate");
            g.transform.position = at;
            g.AddComponent<BoxCollider>();
            return g.AddComponent<Rigidbody>();
        }
        var outdoor = Body(Player + new Vector3(10, 1, 0));
        var indoor = Body(Player + new Vector3(-10, 1, 0));
        // The room's trigger box encloses the indoor crate and carries the interior tag, so wind
        // must leave that crate still.
        var room = new GameObject("Room") { tag = mainscript.s.interiorTag };
        room.transform.position = indoor.transform.position;
        var trig = room.AddComponent<BoxCollider>();
        trig.size = new Vector3(6, 4, 6); trig.isTrigger = true;
        // The storm is spawned only after the room exists, so the refresh at its start finds the
        // new trigger.
        mainscript.s.sandStormSpawn.SpawnAtPlayer();
        EngineLoop.Frame();
        var s = Storms().Single();
        // The storm's start refreshed the interior triggers; on its first frame the emitter is by the player.
        Assert.Contains(trig, mainscript.s.interiorCols);
        Assert.True((s.smallParticle.position - Player).magnitude < s.yoffset + 1, $"emitter at {s.smallParticle.position}");
        s.nightColor = new Color(0.1f, 0.1f, 0.2f);
        // At hour 12 the big particles must not use nightColor; at hour 23 both particle systems
        // must take it.
        napszakvaltakozas.s.SetStartTime(12);
        EngineLoop.Frame();
        Assert.NotEqual(s.nightColor, s.bigParticleSystem.main.startColor.color);
        napszakvaltakozas.s.SetStartTime(23);
        EngineLoop.Frame();
        // Colours are compared as strings, so differences below the printed precision do not fail
        // the test.
        Assert.Equal(s.nightColor.ToString(), s.bigParticleSystem.main.startColor.color.ToString());
        Assert.Equal(s.nightColor.ToString(), s.smallParticleSystem.main.startColor.color.ToString());
        // Two seconds of wind must raise distanceLerp and move the outdoor crate, while the indoor
        // crate stays at zero velocity.
        EngineLoop.Frames(120);
        Assert.True(s.distanceLerp > 0);
        Assert.True(outdoor.velocity.magnitude > 0.001f);
        Assert.Equal(Vector3.zero, indoor.velocity);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void SpawnScheduleAndStormsSurviveASave()
    {
        sceneBuilder.Build(1, true);
        var s = FirstStorm();
        EngineLoop.Frames(30);
        var spawn = mainscript.s.sandStormSpawn;
        // Time left until the next spawn, which the reload must keep.
        float left = spawn.lastTime + spawn.nextTime - Time.time;
        // Kept as a global position, since the reloaded scene may place it at other Unity
        // coordinates.
        Vector3d gpos = mainscript.GlobalFromUnityPos(s.transform.position);
        float size = s.size, life = s.life, speed = s.speed, xdir = s.xdir;
        savedatascript.s.SaveToData();
        string file = Path.Combine(Path.GetTempPath(), "stormsave_" + System.Guid.NewGuid().ToString("N"));
        pathscript.SaveFile<savedata>(file, savedatascript.s.data);

        sceneBuilder.Build(1, false);
        DataFromMenuScript.s.load = true;
        DataFromMenuScript.s.savefilename = file;
        EngineLoop.Frame();
        File.Delete(file);
        spawn = mainscript.s.sandStormSpawn;
        Assert.InRange(spawn.lastTime + spawn.nextTime - Time.time, left - 0.05f, left + 0.05f);
        var r = Storms().Single();
        Assert.Equal(size, r.size); Assert.Equal(speed, r.speed); Assert.Equal(xdir, r.xdir);
        Assert.Equal(life, r.life, 1);
        // The restored storm may have drifted for a few frames, so up to a tenth of its speed in
        // metres is allowed.
        Assert.True((mainscript.GlobalFromUnityPos(r.transform.position) - gpos).magnitude < speed * 0.1f);
        // The next storm comes when the saved schedule says.
        float due = Time.time + left;
        // Waits, for at most 600 frames, for a second storm beside the restored one.
        for (int i = 0; i < 600 && Storms().Length < 2; i++) EngineLoop.Frame();
        Assert.Equal(2, Storms().Length);
        Assert.InRange(Time.time, due - 0.05f, due + 0.05f);
        Assert.Empty(EngineLoop.errors);
    }
}
