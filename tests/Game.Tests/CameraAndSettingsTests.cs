/*
 * Tests for the stereo eye cameras, monitor routing, resolution choice, screenshots and a follow
 * component. Each test builds its own objects after EngineLoop.Reset or sceneBuilder.Build and
 * then steps frames before checking state. Add creates components on inactive objects so that an
 * init callback can set their fields first; Drop and Stereo build on it to wire dropdowns and a
 * full game scene. Tests drive the code by setting dropdown values and simulated keys rather than
 * by calling handlers directly. Every test ends by requiring EngineLoop.errors to be empty.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using M = S3DCamsHandlerScript.m3DType;

public class CameraAndSettingsTests
{
    /// <summary>A component on a new object, its fields set by init before it wakes (as the inspector leaves them).</summary>
    static T Add<T>(string name, Transform parent = null, System.Action<T> init = null) where T : Component
    {
        var g = new GameObject(name);
        // The object is deactivated before AddComponent so the component does not wake yet; init's
        // values are in place when SetActive(true) below wakes it, and without this the component
        // would wake with unset fields.
        g.SetActive(false);
        // worldPositionStays is false, so the child keeps default local position, rotation and
        // scale under the parent.
        if (parent != null) g.transform.SetParent(parent, false);
        var c = g.AddComponent<T>();
        init?.Invoke(c);
        g.SetActive(true);
        return c;
    }
    /// <summary>
    /// Each camscript gets a Camera on its own object, assigned before the camscript wakes.
    /// </summary>
    static camscript CamS(string name, Transform parent) => Add<camscript>(name, parent, c => c.cam = c.gameObject.AddComponent<Camera>());

    /// <summary>A settings-screen dropdown wired to dropdownsetting.Changed as the screen's event is.</summary>
    static dropdownsetting Drop(dropdownsetting.dropdowntype t, params string[] words) => Add<dropdownsetting>("Dropdown " + t, null, d =>
    {
        d.dropdown = d.gameObject.AddComponent<TMP_Dropdown>();
        // setting is read from settingsscript.s during init, so a settings object must already
        // exist; every test here calls SettingsScreen or sceneBuilder.Build before Drop.
        d.dtype = t; d.stringWords = words; d.setting = settingsscript.s;
        // The listener ignores the new index and calls Changed, so a test that assigns
        // dropdown.value takes the same path as a choice made on screen.
        d.dropdown.onValueChanged.AddListener(_ => d.Changed());
    });

    /// <summary>
    /// Resets the engine loop and puts settingsscript, menuhandler and displaySelectMain on one
    /// object, which the display and resolution tests need before they build dropdowns.
    /// </summary>
    static void SettingsScreen()
    {
        EngineLoop.Reset();
        var g = new GameObject("Settings");
        g.AddComponent<settingsscript>(); g.AddComponent<menuhandler>(); g.AddComponent<displaySelectMain>();
    }

    /// <summary>Game scene with the menu canvas and its overlay, the stereo dropdown, and the eye-camera handler on the player prefab.</summary>
    static S3DCamsHandlerScript Stereo(out dropdownsetting dd)
    {
        // The scene is built first because menuhandler.s and settingsscript.s are used right after
        // it without being created here.
        var map = sceneBuilder.Build(1, true);
        var menu = menuhandler.s;
        menu.canv = Add<RectTransform>("MenuCanvas").gameObject.AddComponent<Canvas>();
        // Sort order 2 plus the mimic's sortingOrderOffset of 1 gives the 3 that the side-by-side
        // test expects on the overlay.
        menu.canv.sortingOrder = 2;
        menu.Menu = new GameObject("Menu"); menu.Menu.transform.SetParent(menu.canv.transform); menu.Menu.SetActive(false);
        menu.TTankCap = Add<Text>("TankCap", menu.canv.transform); menu.TTankCapShadow = menu.TTankCap.gameObject.AddComponent<Shadow>();
        var overlay = Add<RectTransform>("Overlay").gameObject.AddComponent<Canvas>();
        menu.mimic = Add<CanvasMimic>("Mimic", null, m => { m.sourceCanvas = menu.canv; m.targetCanvas = overlay; m.sortingOrderOffset = 1; m.worldPosOffset = 0.01f; });
        // The tests choose a mode by assigning (int)M values to the dropdown index, so these words
        // are expected to follow m3DType's order; index 0 is the 2D option.
        dd = Drop(dropdownsetting.dropdowntype.strings, "2D", "anaglyph", "SBS LR", "SBS RL", "depth");
        settingsscript.s.DStereo3D = dd;
        var fp = map.singlePlayerPrefab.GetComponent<fpscontroller>();
        var src = fp.Cam.gameObject.AddComponent<camscript>();
        src.cam = fp.Cam;
        src.depth = fp.Cam.gameObject.AddComponent<postprocessingscript>();
        // The depth effect starts off so the depth test can show that only the right eye's effect
        // is switched on, and that 2D switches it off again.
        src.depth.enabled = false;
        Add<S3DCamsHandlerScript>("S3D", fp.transform, s =>
        {
            s.UICamL = CamS("UICamL", s.transform); s.UICamR = CamS("UICamR", s.transform);
            s.anaglyphCam = Add<Camera>("Anaglyph", s.transform);
            s.anaglyphMaterial = new Material((Shader)null);
            // Full, left-half and right-half viewport rects; the side-by-side test expects the
            // left and right eye cameras to take the last two.
            s.FRect = new Rect(0, 0, 1, 1); s.LRect = new Rect(0, 0, 0.5f, 1); s.RRect = new Rect(0.5f, 0, 0.5f, 1);
            s.worldUI = Add<RectTransform>("WorldUI", fp.Th);
            // worldUI sits 2 units along local z under fp.Th; the side-by-side test expects the
            // menu canvas to move to its world position.
            s.worldUI.localPosition = new Vector3(0, 0, 2);
            s.cD.Add(src);
        });
        // Three frames let the new scene run its start-up before the handler is looked up.
        EngineLoop.Frames(3);
        // The handler was added to the prefab, so the handler under test is found on the player
        // object built from it.
        return mainscript.s.player.GetComponentInChildren<S3DCamsHandlerScript>();
    }

    [Fact]
    public void SideBySideMakesThePlayersEyeCamerasAndTheOverlayFollowsTheMenuCanvasIntoWorldSpace()
    {
        var h = Stereo(out var dd);
        // Choosing the mode only sets the dropdown; the two frames that follow let the handler
        // react.
        dd.dropdown.value = (int)M.sbsLR;
        EngineLoop.Frames(2);
        Assert.Empty(EngineLoop.errors);
        Camera head = mainscript.s.player.Cam;
        // Assert.Single also checks that exactly one eye camera exists on each side.
        camscript L = Assert.Single(h.cL), R = Assert.Single(h.cR);
        Assert.False(head.enabled);
        Assert.True(L.cam.isActiveAndEnabled && R.cam.isActiveAndEnabled);
        Assert.Equal(new Rect(0, 0, 0.5f, 1), L.cam.rect);
        Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), R.cam.rect);
        // The eyes sit 0.032 to either side of the head camera's local x, 0.064 apart in total,
        // checked to 4 decimal places.
        Assert.Equal(-0.032f, head.transform.InverseTransformPoint(L.transform.position).x, 4);
        Assert.Equal(0.032f, head.transform.InverseTransformPoint(R.transform.position).x, 4);
        Assert.Equal(RenderMode.WorldSpace, menuhandler.s.canv.renderMode);
        Assert.Equal(h.worldUI.position, menuhandler.s.canv.transform.position);
        Canvas overlay = menuhandler.s.mimic.targetCanvas;
        Assert.Equal(RenderMode.WorldSpace, overlay.renderMode);
        // 3 is the menu canvas order 2 plus sortingOrderOffset 1.
        Assert.Equal(3, overlay.sortingOrder);
        // The overlay is placed worldPosOffset, 0.01, along worldUI's forward from worldUI's
        // position.
        Assert.Equal(h.worldUI.position + h.worldUI.forward * 0.01f, overlay.transform.position);
        // After the player turns 45 degrees, one frame must carry the overlay along. Its position
        // is checked within 0.001, and its rotation is compared with the menu canvas rotation
        // through their ToString text rather than exactly.
        mainscript.s.player.transform.Rotate(0, 45, 0);
        EngineLoop.Frame();
        Assert.True((h.worldUI.position + h.worldUI.forward * 0.01f - overlay.transform.position).magnitude < 0.001f);
        Assert.Equal(menuhandler.s.canv.transform.rotation.ToString(), overlay.transform.rotation.ToString());
    }

    [Fact]
    public void DepthModeTurnsOnOnlyTheRightEyesDepthEffectAnd2DBringsThePlayerCameraBackWithItOff()
    {
        var h = Stereo(out var dd);
        dd.dropdown.value = (int)M.depth;
        EngineLoop.Frames(2);
        Assert.False(mainscript.s.player.Cam.enabled);
        // Of the two eye cameras, only the right eye's depth effect is on.
        Assert.True(h.cR[0].depth.enabled);
        Assert.False(h.cL[0].depth.enabled);
        // Index 0 selects 2D.
        dd.dropdown.value = 0;
        EngineLoop.Frames(2);
        Assert.True(mainscript.s.player.Cam.enabled);
        // Returning to 2D must deactivate both eye objects and also switch the right eye's depth
        // effect off.
        Assert.False(h.cL[0].gameObject.activeSelf || h.cR[0].gameObject.activeSelf);
        Assert.False(h.cR[0].depth.enabled);
        // The overlay canvas goes back to screen space when the stereo mode ends.
        Assert.Equal(RenderMode.ScreenSpaceOverlay, menuhandler.s.mimic.targetCanvas.renderMode);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void HiddenCameraIsRoutedToTheSecondMonitorChosenInTheSettings()
    {
        SettingsScreen();
        // Two displays are set before the screen dropdown is built, so that it lists "1" and "2".
        Display.displays = new[] { new Display(true), new Display() };
        var dd = Drop(dropdownsetting.dropdowntype.screen);
        settingsscript.s.DHiddenCamDisplay = dd;
        var d = Add<displaycameratestscript>("HiddenCam", null, c =>
        {
            c.cam = new[] { c.gameObject.AddComponent<Camera>() };
            // The camera is expected to use MainRect while it is on display 0 and SecondaryRect
            // once it is sent to display 1.
            c.useRect = true; c.MainRect = new Rect(0.75f, 0, 0.25f, 0.25f); c.SecondaryRect = new Rect(0, 0, 1, 1);
        });
        EngineLoop.Frames(2);
        Assert.Equal(new[] { "1", "2" }, dd.dropdown.options.Select(o => o.text));
        Assert.Contains(d, displaySelectMain.s.camDisplays);
        Assert.Equal(0, d.cam[0].targetDisplay);
        Assert.Equal(d.MainRect, d.cam[0].rect);
        // Setting the value runs Changed at once, so the saved setting, the target display, the
        // rect and the display activation are checked without stepping a frame.
        dd.dropdown.value = 1;
        Assert.Equal(1, settingsscript.s.S.IHiddenCamDisplay);
        Assert.Equal(1, d.cam[0].targetDisplay);
        Assert.Equal(d.SecondaryRect, d.cam[0].rect);
        Assert.True(Display.displays[1].active);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ResolutionDropdownListsTheMonitorsModesAndAChangeKeepsTheMainDisplay()
    {
        SettingsScreen();
        Display.displays = new[] { new Display(true), new Display() };
        // The saved main display is 1 before any dropdown exists, so building the screen dropdown
        // must select index 1.
        settingsscript.s.S.IMainDisplay = 1;
        var dd = Drop(dropdownsetting.dropdowntype.resolution);
        settingsscript.s.DResolution = dd;
        var main = settingsscript.s.DMainDisplay = Drop(dropdownsetting.dropdowntype.screen);
        EngineLoop.Frames(1);
        Assert.Equal(1, main.dropdown.value);
        // There is one option per entry in Screen.resolutions.
        Assert.Equal(Screen.resolutions.Length, dd.dropdown.options.Count);
        // The option text joins width, the multiply word, height, refresh rate and the hz word,
        // for example "1280 ", multiply, " 720 60", hz.
        Assert.Equal("1280 " + ls.l.g(ls.w.multiply) + " 720 60" + ls.l.g(ls.w.hz), dd.dropdown.options[0].text);
        // The dropdown starts on index 2 and not 0, so choosing 0 below is a real change.
        Assert.Equal(2, dd.dropdown.value);
        // Choosing 1280 by 720 must save the size, apply it to Screen and leave IMainDisplay at 1.
        dd.dropdown.value = 0;
        Assert.Equal((1280, 720), (settingsscript.s.S.IResWidth, settingsscript.s.S.IResHeight));
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.Equal(1, settingsscript.s.S.IMainDisplay);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void ScreenshotKeyWritesTheDepthAndThePlainScreenshot()
    {
        EngineLoop.Reset();
        // inputscript supplies the key list that the screenshot key is read from, and one frame is
        // stepped so it can set up before the key is pressed.
        new GameObject("Main").AddComponent<inputscript>();
        // The post-processing effect starts disabled so the test can see the screenshot turn it on
        // and off.
        var ps = Add<postprocessingscript>("Camera", null, p => p.enabled = false);
        var shot = ps.gameObject.AddComponent<screenshotscript>();
        shot.ps = ps;
        EngineLoop.Frames(1);
        Input.SetKey(inputscript.i.keys[(int)inputscript.IN.screenshot3D], true);
        EngineLoop.Frames(2);
        // Two frames after the key press, the depth effect is on and the depth image is already
        // written; both file names include shot.sdate so they can be found.
        Assert.True(ps.enabled);
        string dir = pathscript.path() + "/Screenshots/";
        Assert.True(File.Exists(dir + "/TLDscrnsht_" + shot.sdate + "_depth.png"));
        // Two more frames switch the effect off and leave exactly two png files containing sdate,
        // the depth image and the plain one.
        EngineLoop.Frames(2);
        Assert.False(ps.enabled);
        Assert.Equal(2, Directory.GetFiles(dir, "*" + shot.sdate + "*.png").Length);
        Assert.Empty(EngineLoop.errors);
    }

    [Fact]
    public void FollowCopiesPositionFromPosAndRotationFromRot()
    {
        EngineLoop.Reset();
        // T makes a transform at world position p with Euler angles e.
        Transform T(string n, Vector3 p, Vector3 e) { var t = new GameObject(n).transform; t.position = p; t.eulerAngles = e; return t; }
        var f = Add<CamFollowPosRotScript>("Follower", null, c => { c.update = c.bpos = c.brot = true; });
        // Pos and Rot differ in both position and rotation, so the asserts show that position
        // comes only from pos and rotation only from rot.
        f.pos = T("Pos", new Vector3(1, 2, 3), new Vector3(0, 90, 0));
        f.rot = T("Rot", new Vector3(9, 9, 9), new Vector3(30, 0, 0));
        EngineLoop.Frames(1);
        Assert.Equal(f.pos.position, f.transform.position);
        // Rotations are compared by Quaternion.Angle with a 0.01 degree tolerance.
        Assert.True(Quaternion.Angle(f.rot.rotation, f.transform.rotation) < 0.01f);
        // With pos and rot cleared, posrot alone must supply both position and rotation.
        f.pos = f.rot = null;
        f.posrot = T("PosRot", new Vector3(-4, 0, 5), new Vector3(0, 0, 45));
        EngineLoop.Frames(1);
        Assert.Equal(f.posrot.position, f.transform.position);
        Assert.True(Quaternion.Angle(f.posrot.rotation, f.transform.rotation) < 0.01f);
        Assert.Empty(EngineLoop.errors);
    }
}
