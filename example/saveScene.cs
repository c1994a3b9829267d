using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The save part of the game scene: the save screen (a hidden panel holding the objects its inspector
/// fields name) and a crate item prefab (part condition, fuel tank, hinged lid, seat, paint); the host's side of a
/// scene load (the menu's request survives it, as DataFromMenuScript does in the game).
/// </summary>
public static class saveScene
{
    static GameObject Go(Transform p, string n) { var g = new GameObject(n); g.transform.SetParent(p, false); return g; }
    static T Child<T>(Transform p, string n) where T : Component => Go(p, n).AddComponent<T>();

    /// <summary>sceneBuilder's scene for the seed plus the save screen and the crate (the last item id).</summary>
    public static mapSettingScript Build(int seed, bool newGame)
    {
        var map = sceneBuilder.Build(seed, newGame);
        AddTo();
        return map;
    }

    /// <summary>Adds the save screen and the crate prefab to the scene sceneBuilder built.</summary>
    public static void AddTo()
    {
        var holder = Go(null, "SavePrefabs");
        holder.SetActive(false);
        var crate = Go(holder.transform, "Crate");
        crate.AddComponent<BoxCollider>().size = new Vector3(1, 0.6f, 0.6f);
        crate.AddComponent<tosaveitemscript>().id = itemdatabase.s.items.Length;
        crate.AddComponent<partconditionscript>();
        crate.AddComponent<tankscript>().F.maxC = 40;
        var lid = Child<door_rot>(crate.transform, "Lid");
        lid.min = 0; lid.max = 90; lid.speed = 1; lid.axis = Vector3.right;
        Child<seatscript>(crate.transform, "Seat").transform.localPosition = new Vector3(0, 0.6f, 0);
        crate.AddComponent<colorscript>();
        itemdatabase.s.items = itemdatabase.s.items.Append(crate).ToArray();
        savedatascript.s.saveScreen = SaveScreen(Go(menuhandler.s.transform, "Canvas").transform);
    }

    static newSaveScreenScript SaveScreen(Transform canvas)
    {
        var g = Go(canvas, "SaveScreen");
        g.SetActive(false);
        var s = g.AddComponent<newSaveScreenScript>();
        var t = g.transform;
        s.TextMapName = Child<TextMeshProUGUI>(t, "MapName");
        s.TextCantSave = Child<TextMeshProUGUI>(t, "CantSave");
        s.TextScreenshotPath = Child<TMP_InputField>(t, "ScreenshotPath");
        s.TextPage = Child<TextMeshProUGUI>(t, "Page");
        s.TextCount = Child<TextMeshProUGUI>(t, "Count");
        s.spriteNoImage = Sprite.Create(new Texture2D(16, 9), new Rect(0, 0, 16, 9), Vector2.one * 0.5f);
        int n = 6;
        s.ButtonGameObjects = new GameObject[n]; s.ButtonImages = new Image[n]; s.ButtonSelections = new Image[n]; s.ButtonNameTexts = new TextMeshProUGUI[n];
        for (int i = 0; i < n; i++)
        {
            var b = Go(t, "Slot" + i).transform;
            s.ButtonGameObjects[i] = b.gameObject; s.ButtonImages[i] = Child<Image>(b, "Thumb"); s.ButtonSelections[i] = Child<Image>(b, "Frame"); s.ButtonNameTexts[i] = Child<TextMeshProUGUI>(b, "Name");
        }
        var a = Go(t, "AutoSave").transform;
        s.ButtonAutoSaveGameObject = a.gameObject; s.ButtonAutoSaveImage = Child<Image>(a, "Thumb"); s.ButtonAutoSaveSelection = Child<Image>(a, "Frame"); s.ButtonAutoSaveText = Child<TextMeshProUGUI>(a, "Name");
        var info = Go(t, "Info").transform;
        s.TextInfoObj = info.gameObject;
        s.TextInfoName = Child<TMP_InputField>(info, "Name"); s.TextInfoDate = Child<TMP_InputField>(info, "Date"); s.TextInfoSeed = Child<TMP_InputField>(info, "Seed");
        s.TextInfoDriven = Child<TMP_InputField>(info, "Driven"); s.TextInfoVersion = Child<TMP_InputField>(info, "Version");
        s.InputFieldSaveName = Child<TMP_InputField>(t, "SaveName");
        s.InputFieldSaveNameObj = s.InputFieldSaveName.gameObject;
        s.InputFieldSaveName.textComponent = s.TextSaveNameInput = Child<TextMeshProUGUI>(s.InputFieldSaveNameObj.transform, "Text");
        // The buttons (Save, its yes/no, Load, Delete, Continue, the scroll buttons) and the "saved" note.
        foreach (var f in typeof(newSaveScreenScript).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(s) == null)) f.SetValue(s, Go(t, f.Name));
        s.ColorSelected = Color.yellow; s.ColorUnSelected = Color.white; s.ColorDefSaveName = Color.white; s.ColorLastSaveName = Color.green;
        return s;
    }

    /// <summary>The host acts on a scene load the menu asked for: the scene is built again and the menu's choices carried into it.</summary>
    public static mapSettingScript FollowSceneLoad()
    {
        if (SceneManager.loadRequests.Count == 0) return null;
        var d = DataFromMenuScript.s;
        (int seed, bool newGame, bool load, string file) = (d.seed, d.newgame, d.load, d.savefilename);
        var map = Build(seed, newGame);
        d = DataFromMenuScript.s;
        d.load = load; d.savefilename = file;
        return map;
    }
}
