/*
 * Exercises the save screen as a player would, through its Open, Pressed and Refresh calls,
 * against real files in the save folder. NewGame wipes that folder and builds a fresh scene, so
 * each test starts with no saves. SaveAs is the shared path that types a name and presses Save,
 * and FollowLoad finishes a scene load that the screen only requests. The tests cover the three
 * files per save, listing and paging, restoring items, player and scenery, unreadable files, a
 * version-gated Continue, confirmations for load, delete and overwrite, id allocation and
 * remapping, chunk filing across an origin shift, and refusals to save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>What the save screen does (save, list, load, continue, delete) and the save rules, through the scene's save screen.</summary>
public class SaveTests
{
    /// <summary>
    /// The path ends with a slash, so save file names are appended to it directly.
    /// </summary>
    static string Dir => pathscript.path() + "/" + pathscript.saveFolderName + "/";
    static newSaveScreenScript UI => savedatascript.s.saveScreen;

    /// <summary>A new game on the seed with the save folder empty, run for some frames.</summary>
    static mapSettingScript NewGame(int seed)
    {
        // Saves left by earlier tests would appear in the list and shift slot indices, so the
        // folder is removed recursively.
        if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
        var map = saveScene.Build(seed, true);
        EngineLoop.Frames(60);
        return map;
    }

    static tosaveitemscript Crate(Vector3 offset)
    {
        // Uses the last entry of the item database as a test crate near the player. FStart is
        // called here, so the crate has its idInSave before the caller reads it.
        var c = Object.Instantiate(itemdatabase.s.Item(itemdatabase.s.items.Length - 1), mainscript.s.player.transform.position + offset, Quaternion.identity).GetComponent<tosaveitemscript>();
        c.FStart();
        return c;
    }

    /// <summary>The player opens the save screen, types a name and presses Save.</summary>
    static void SaveAs(string name)
    {
        UI.Open();
        UI.InputFieldSaveName.text = name;
        // A frame passes between typing the name and pressing Save, as it would for a player.
        EngineLoop.Frame();
        UI.PressedSave();
    }

    static mapSettingScript FollowLoad(int frames = 30)
    {
        // The screen only queues a load of the game scene; FollowSceneLoad then builds that scene
        // and hands back its map.
        Assert.Contains("game", SceneManager.loadRequests);
        var map = saveScene.FollowSceneLoad();
        EngineLoop.Frames(frames);
        Assert.Empty(EngineLoop.errors);
        return map;
    }

    /// <summary>
    /// For each scenery category of the first object generator, sums the destroyed entries over all
    /// chunks. For example, chunks with 1 and 2 destroyed in one category count as 3.
    /// </summary>
    static int[] Destroyed(mapSettingScript map) => map.objGens[0].categories.Select(c => c.destroyed.Values.Sum(l => l.Count)).ToArray();

    [Fact]
    public void SaveWritesTheFilesAndTheListShowsItWithThumbnailAndProperties()
    {
        NewGame(3);
        var crate = Crate(new Vector3(3, 0, 0));
        SaveAs("first");
        // Each save writes three files named by the save: properties, data and a JPEG thumbnail.
        foreach (var f in new[] { "TLDsaveProp_first.tldsp", "TLDsaveData_first.tlds", "TLDsaveThumb_first.jpg" }) Assert.True(File.Exists(Dir + f), f);
        Assert.Equal("first", mainscript.GetLastSaveName());
        Assert.False(savedatascript.s.data.items.ContainsKey(crate.idInSave)); // PostSave keeps only far items
        // The file on disk still holds the near crate, unlike the in-memory data after PostSave.
        var saved = (savedata)pathscript.LoadFile(Dir + "TLDsaveData_first.tlds");
        Assert.True(saved.items.ContainsKey(crate.idInSave));
        Assert.Equal(3, saved.properties.seed);
        // The list: one save with its thumbnail (the 256x144 menu image), selected, its properties shown.
        var r = Assert.Single(UI.LSaveReferences);
        Assert.Equal((256, 144), (r.sprite.texture.width, r.sprite.texture.height));
        Assert.Same(r.sprite, UI.ButtonImages[0].sprite);
        Assert.Equal("first", UI.ButtonNameTexts[0].text);
        Assert.True(UI.ButtonGameObjects[0].activeSelf);
        // Only one save exists, so the second button stays hidden.
        Assert.False(UI.ButtonGameObjects[1].activeSelf);
        Assert.Equal(UI.ColorSelected, UI.ButtonSelections[0].color);
        Assert.EndsWith(": 3", UI.TextInfoSeed.text);
        Assert.EndsWith(": v" + Application.version, UI.TextInfoVersion.text);
        // A fresh game has driven nothing, which shows as zero padded to four digits.
        Assert.EndsWith(": 0000 km", UI.TextInfoDriven.text);
        Assert.Equal("desert", UI.TextMapName.text);
        // Eight saves make two pages; scrolling down shows later saves.
        for (int i = 2; i <= 8; i++) SaveAs("save" + i);
        // With eight saves, this jump shows page 1 of 2 with only Down offered. The jump the other
        // way offers Up, and the top button then names the third save in the list.
        UI.ScrollJump(true);
        Assert.Equal(8, UI.saveCount);
        Assert.True(UI.ButtonDown.activeSelf);
        Assert.False(UI.ButtonUp.activeSelf);
        Assert.EndsWith("1/2", UI.TextPage.text);
        UI.ScrollJump(false);
        Assert.True(UI.ButtonUp.activeSelf);
        Assert.Equal(UI.LSaveReferences[2].name, UI.ButtonNameTexts[0].text);
        // The autosave gets its own button; without a thumbnail it shows the shared no-image sprite,
        // which must survive re-reading the list (other thumbnail-less saves show it too).
        UI.Save(mainscript.s.menuBackGroundSaveSprite, pathscript.autosaveName);
        File.Delete(Dir + "TLDsaveThumb_autosave.jpg");
        File.Delete(Dir + "TLDsaveThumb_save2.jpg");
        // Refreshing twice in a row checks that re-reading the list keeps the same shared sprite
        // instance that the first pass assigned.
        UI.Refresh();
        UI.Refresh();
        EngineLoop.Frame();
        Assert.Equal(8, UI.saveCount);
        Assert.True(UI.ButtonAutoSaveGameObject.activeSelf);
        Assert.True(UI.spriteNoImage != null);
        Assert.Same(UI.spriteNoImage, UI.ButtonAutoSaveImage.sprite);
        Assert.Same(UI.spriteNoImage, UI.LSaveReferences.Single(x => x.name == "save2").sprite);
    }

    [Fact]
    public void LoadRestoresItemsWithTheirStatesAndThePlayer()
    {
        var map = NewGame(5);
        var pl = mainscript.s.player;
        // Scenery destroyed: one object of the first category, two of the second.
        foreach (var cat in map.objGens[0].categories)
            foreach (var x in cat.generatedChunks.Values.SelectMany(ch => ch.objs.Values).Where(x => x.obj != null).Take(cat.rndCategoryOffset + 1).ToList()) Object.Destroy(x.obj);
        var crate = Crate(new Vector3(3, 0, 0));
        crate.partconditions[0].state = 3;
        // The assertion after loading compares sequences, so both fluids must come back with their
        // types, amounts and order.
        crate.tanks[0].F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.gasoline, 12));
        crate.tanks[0].F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.water, 3));
        // Input 1 opens the lid during the wait; after loading, its state must be 1 and it must be
        // turned 90 degrees.
        crate.door_rots[0].input = 1;
        // At 2000 m the second crate leaves the live items during the wait and is kept only as a
        // stored record.
        var far = Crate(new Vector3(2000, 0, 0));
        far.partconditions[0].state = 2;
        pl.survival.food = 42; pl.survival.water = 17; pl.survival.hp = 80;
        EngineLoop.Frames(90); // the lid opens; far items go into storage
        Assert.False(savedatascript.s.items.ContainsKey(far.idInSave));
        // The expected {1, 2} follows from destroying rndCategoryOffset + 1 objects per category
        // in the loop before it.
        Assert.Equal(new[] { 1, 2 }, Destroyed(map));
        // Moves the player a little off where the new game placed them, so the restored position
        // is checked against a point the start does not give.
        pl.Teleport(pl.transform.position + new Vector3(1, 0, 1));
        Vector3 ppos = pl.transform.position, cpos = crate.transform.position;
        uint cid = crate.idInSave, fid = far.idInSave;
        float food = pl.survival.food, t = napszakvaltakozas.s.t;
        SaveAs("trip");
        // Load in the running game asks first, then hands the file to the menu and loads the scene.
        UI.SelectSlot(0);
        // Slot 0 holds the only save. In a running game, Load opens a yes/no prompt and requests
        // no scene until Yes is pressed.
        UI.PressedLoad();
        Assert.True(UI.ButtonLoadYesNo.activeSelf);
        Assert.Empty(SceneManager.loadRequests);
        UI.PressedLoadYes();
        Assert.Equal(Dir + "TLDsaveData_trip.tlds", DataFromMenuScript.s.savefilename);
        map = FollowLoad(1);
        pl = mainscript.s.player;
        Assert.Equal(new[] { 1, 2 }, Destroyed(map));
        // Precision 1 compares the day/night time t after rounding to one decimal place.
        Assert.Equal(t, napszakvaltakozas.s.t, 1);
        Assert.True((pl.transform.position - ppos).magnitude < 0.01f);
        Assert.Equal(food, pl.survival.food, 1);
        Assert.Equal(17, pl.survival.water, 1);
        Assert.Equal(80, pl.survival.hp, 1);
        var c = savedatascript.s.items[cid];
        // The loaded crate is a new instance, found through the id it was saved under.
        Assert.NotSame(crate, c);
        Assert.True((c.transform.position - cpos).magnitude < 0.01f);
        Assert.Equal(3, c.partconditions[0].state);
        Assert.Equal(new[] { (mainscript.fluidenum.gasoline, 12f), (mainscript.fluidenum.water, 3f) }, c.tanks[0].F.fluids.Select(f => (f.type, f.amount)));
        Assert.Equal(1, c.door_rots[0].state);
        Assert.Equal(90, Quaternion.Angle(c.transform.rotation, c.door_rots[0].transform.rotation), 1);
        // The far crate is filed in a chunk and placed, with its state, once the player comes near.
        Assert.False(savedatascript.s.items.ContainsKey(fid));
        // The far crate's id sits in one of the chunk lists instead of among the live items.
        Assert.Contains(savedatascript.s.itemChunks.Values, l => l.Contains(fid));
        // Moving 1900 m brings the player near the crate stored at 2000 m. Within two frames it is
        // placed with its state, and its record leaves data.items.
        pl.Teleport(pl.transform.position + new Vector3(1900, 0, 0));
        EngineLoop.Frames(2);
        Assert.Equal(2, savedatascript.s.items[fid].partconditions[0].state);
        Assert.False(savedatascript.s.data.items.ContainsKey(fid));
    }

    [Fact]
    public void AnUnreadableSaveStartsANewGameAtTheStartHouse()
    {
        Directory.CreateDirectory(Dir);
        // Plain text cannot be read as a save.
        File.WriteAllText(Dir + "TLDsaveData_broken.tlds", "not a save");
        // A file that names a type from outside the save is not read either.
        pathscript.SaveFile(Dir + "TLDsaveData_other.tlds", new System.Collections.ArrayList { "not a save" });
        // An ArrayList is not a save type, so LoadFile returns null for it.
        Assert.Null(pathscript.LoadFile(Dir + "TLDsaveData_other.tlds"));
        var map = sceneBuilder.Build(11, false);
        DataFromMenuScript.s.load = true;
        DataFromMenuScript.s.savefilename = Dir + "TLDsaveData_broken.tlds";
        EngineLoop.Frames(5);
        // Failing to read the save, the game starts new: the player must stand within 1 m of the
        // PlayerStart child of the start house.
        var start = map.poiGens[0].chunks.Values.SelectMany(c => c.pois.Values).Single(p => p.id == (int)itemdatabase.b.startHouse);
        Assert.True((mainscript.s.player.transform.position - start.pobj.transform.Find("PlayerStart").position).magnitude < 1);
    }

    [Fact]
    public void ContinueLoadsTheLastSaveOnlyWhenItsVersionMatches()
    {
        NewGame(7);
        var crate = Crate(new Vector3(2, 0, 0));
        // Saving while seated checks that the seat link survives: after loading, the player sits
        // in the same seat of the crate found by its id.
        mainscript.s.player.GetIn(crate.seats[0]);
        SaveAs("seated");
        uint id = crate.idInSave;
        saveScene.Build(7, false);
        // With mainmenu set the screen acts as the main menu: Save is hidden and Continue loads
        // without a prompt.
        DataFromMenuScript.s.mainmenu = true;
        UI.Open();
        Assert.True(UI.ButtonLoadLast.activeSelf);
        Assert.False(UI.ButtonSave.activeSelf); // no saving in the main menu
        // A stored lastSaveVersion different from Application.version hides Continue, and pressing
        // it anyway requests no load.
        PlayerPrefs.SetString("lastSaveVersion", "0.1");
        UI.Refresh();
        Assert.False(UI.ButtonLoadLast.activeSelf);
        UI.PressedLoadLast();
        Assert.Empty(SceneManager.loadRequests);
        // Recording the path with the current version makes Continue available again after the
        // refresh.
        mainscript.SetLastSavePath(Dir + "TLDsaveData_seated.tlds", Application.version);
        UI.Refresh();
        UI.PressedLoadLast(); // in the main menu it loads at once
        FollowLoad();
        var pl = mainscript.s.player;
        Assert.True(pl.Bsitting);
        Assert.Same(savedatascript.s.items[id].seats[0], pl.seat);
    }

    [Fact]
    public void DeleteRemovesTheSaveOnlyAfterYes()
    {
        NewGame(2);
        SaveAs("keep");
        SaveAs("gone");
        UI.SelectSlot(UI.LSaveReferences.FindIndex(r => r.name == "gone"));
        UI.PressedDelete();
        Assert.True(UI.ButtonDeleteYesNo.activeSelf);
        // Answering No keeps every file of the save.
        UI.PressedDeleteNo();
        Assert.True(File.Exists(Dir + "TLDsaveData_gone.tlds"));
        UI.PressedDelete();
        UI.PressedDeleteYes();
        // Every file whose name contains the save name is gone.
        Assert.Empty(Directory.GetFiles(Dir, "*gone*"));
        Assert.Equal(new[] { "keep" }, UI.LSaveReferences.Select(r => r.name));
        Assert.EndsWith(": 1", UI.TextCount.text);
    }

    [Fact]
    public void GetNewKeyNeverReusesAStoredId()
    {
        NewGame(1);
        var sd = savedatascript.s;
        var stored = Crate(new Vector3(2, 0, 0));
        itemPlaceRemoveScript.s.RemoveOne(stored.idInSave); // into storage: record only
        // With lastID at 0, the new ids must still skip the stored ids, so they cannot come from
        // the counter alone.
        sd.data.lastID = 0;
        // A far record with id 50 is now the highest stored id, so the next crate gets 51.
        sd.AddToFarStuff(new save_prefab(0, Vector3d.zero, Vector3.zero), 50);
        var a = Crate(new Vector3(3, 0, 0));
        Assert.Equal(51u, a.idInSave);
        // FStart(60) gives id 60 explicitly; the next new id is then 61.
        Crate(Vector3.one).FStart(60);
        Assert.Equal(61u, Crate(new Vector3(4, 0, 0)).idInSave);
        itemPlaceRemoveScript.s.PlaceOne(50);
        // Placing record 50 back does not free a number, so the next key is 62.
        Assert.Equal(62u, sd.GetNewKey());
        Assert.True(sd.data.items.ContainsKey(stored.idInSave));
    }

    [Fact]
    public void RearrangeIDRewritesCrossReferences()
    {
        // Runs without a scene, since RearrangeID works only on the dictionary it is given.
        EngineLoop.Reset();
        save_prefab P() => new save_prefab(0, Vector3d.zero, Vector3.zero);
        var part = P();
        var car = P();
        car.partslotscripts = new[] { new save_partslotscript { hasPart = true, partID = 7 } };
        var hitch = P();
        hitch.attachable = new save_attachable { attached = true, attachedID = 12 };
        hitch.physLocks = new[] { new save_physicslock { IDs = new uint[] { 7, 99 } } };
        var d = new Dictionary<uint, save_prefab> { { 7, part }, { 12, car }, { 3, hitch } };
        // New ids are given from 100 upward in the dictionary's insertion order: 7 becomes 100, 12
        // becomes 101 and 3 becomes 102. Part slots, attachments and physics locks that refer to
        // old ids are rewritten, while 99, which names no entry, is kept.
        var n = savedatascript.RearrangeID(d, 100);
        Assert.Equal(new uint[] { 100, 101, 102 }, n.Keys);
        Assert.Same(car, n[101]);
        Assert.Equal(100u, car.partslotscripts[0].partID);
        Assert.Equal(101u, hitch.attachable.attachedID);
        Assert.Equal(new uint[] { 100, 99 }, hitch.physLocks[0].IDs);
    }

    [Fact]
    public void SnapChunkPosPutsAnItemInTheRightChunkAcrossAnOriginShift()
    {
        NewGame(4);
        var crate = Crate(new Vector3(2, 0, 0));
        Vector3 p = crate.transform.position;
        mainscript.s.visszarakva = new Vector3d(p.x + 30000, 0, p.z - 60000); // global x -30000, z 60000
        uint id = crate.idInSave;
        itemPlaceRemoveScript.s.RemoveOne(id);
        // The chunk key expected for the global point (-30000, 60000).
        var key = new Vector2d { x = -25000, y = 50000 };
        Assert.Contains(id, savedatascript.s.itemChunks[key]);
        mainscript.s.visszarakva = new Vector3d(p.x + 29000, 0, p.z - 59000); // a second shift moves the scene by (-1000, 0, 1000)
        itemPlaceRemoveScript.s.PlaceOne(id);
        var back = savedatascript.s.items[id];
        // The item returns to its unchanged global place, which in Unity coordinates has moved by
        // the second shift. Snapping that position gives the same key.
        Assert.True((back.transform.position - (p + new Vector3(-1000, 0, 1000))).magnitude < 0.01f);
        Assert.Equal(key, savedatascript.SnapChunkPos(back.transform.position));
        // Placing the item removes its id from every chunk list.
        Assert.DoesNotContain(savedatascript.s.itemChunks.Values, l => l.Contains(id));
    }

    [Fact]
    public void SavingIsRefusedWhileSleepingAndAfterDeath()
    {
        NewGame(6);
        // While sleeping, Save is hidden and a reason text is shown; after death the name field is
        // hidden as well.
        mainscript.s.sleeping = true;
        UI.Open();
        UI.InputFieldSaveName.text = "nap";
        EngineLoop.Frame();
        Assert.False(UI.ButtonSave.activeSelf);
        Assert.True(UI.TextCantSave.gameObject.activeSelf);
        Assert.Contains(ls.l.g(ls.w.whileSleeping), UI.TextCantSave.text);
        mainscript.s.sleeping = false;
        mainscript.s.died = true;
        UI.Refresh();
        Assert.False(UI.ButtonSave.activeSelf);
        Assert.False(UI.InputFieldSaveNameObj.activeSelf);
        mainscript.s.died = false;
        UI.Refresh();
        Assert.True(UI.ButtonSave.activeSelf);
    }

    [Fact]
    public void AnOverwriteAsksFirst()
    {
        NewGame(8);
        var pl = mainscript.s.player;
        pl.survival.food = 30;
        SaveAs("same");
        string file = Dir + "TLDsaveData_same.tlds";
        // Reads the food stored in the file on disk, whatever the screen shows.
        float Saved() => ((savedata)pathscript.LoadFile(file)).player.food;
        pl.survival.food = 90;
        // Saving under an existing name only opens a yes/no prompt; the file keeps food 30 until
        // Yes is pressed.
        SaveAs("same");
        Assert.True(UI.ButtonSaveYesNo.activeSelf);
        Assert.Equal(30, Saved(), 0);
        UI.PressedSaveNo();
        Assert.Equal(30, Saved(), 0);
        // After No, pressing Save again reopens the prompt, so that Yes then overwrites the file.
        UI.PressedSave();
        UI.PressedSaveYes();
        Assert.Equal(90, Saved(), 0);
    }
}
