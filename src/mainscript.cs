/*
 * Holds the scene-wide state that other scripts reach through the static s: the player, the offset
 * between global and scene coordinates, the camera and interior registries, and hit effects. Its
 * static helpers convert between the double-precision global frame and Unity's float scene frame,
 * snap positions to chunk grids, and do XZ geometry on quads. Start runs once on the first frame.
 * It prepares save data, loads a requested save, starts the current map with the seed and newgame
 * flag, and only then applies the save. The coordinate helpers read s, so an instance must already
 * have woken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Scene hub: the player, the global origin (visszarakva), shared registries, coordinate helpers and the scene start.</summary>
public class mainscript : MonoBehaviour
{
    public static mainscript s;
    public fpscontroller player;
    /// <summary>Scene position of the global origin; global = scene - visszarakva.</summary>
    public Vector3d visszarakva;
    public bool sleeping, died, crsrLocked;
    /// <summary>Time.time at the end of the last sleep.</summary>
    public float sleepEndTime;
    /// <summary>Current save thumbnail.</summary>
    public Texture2D menuBackGroundSaveSprite;
    public int StartCar, currentCar;
    public sandStormSpawnScript sandStormSpawn;
    /// <summary>Interior trigger volumes (trigger colliders tagged interiorTag); wind skips bodies inside.</summary>
    public List<Collider> interiorCols = new List<Collider>();
    public string interiorTag = "Interior";
    /// <summary>Particle simulation space kept at the global origin.</summary>
    public Transform TCustomSpaceMain;
    public float craftSmoothMaxTime = 0.5f, unCraftSmoothMaxTime = 0.5f, craftSmoothPosSpeed = 10, craftSmoothRotSpeed = 10;
    public float repairValueIncrease = 1;
    public Color bgcolor = new Color(0.75f, 0.65f, 0.5f, 1);
    public List<camscript> Cams = new List<camscript>();
    /// <summary>Label colour per developerBaconScript.baconType (building, tower).</summary>
    public Color[] devBaconTextColors = { new Color(1, 0.8f, 0.2f, 1), new Color(0.3f, 0.8f, 1, 1) };
    /// <summary>Hit particle systems by (int)particle.</summary>
    public ParticleSystem[] particles = new ParticleSystem[0];
    /// <summary>Melee hit clips by (int)soundHitType.</summary>
    public soundMainScript.audioClipClass[] meleeHitSounds = new soundMainScript.audioClipClass[0];
    public menuhandler menu;
    public bool vr;
    public static float[] hitVolume = { 1, 0.8f, 1, 0.7f, 0.9f, 1 };
    public static int[] AudioPriorities = { 0, 32, 64, 96, 128, 160, 192, 128 };

    public enum holiday
    {
        none, christmas, halloween, newyear
    }
    public enum soundHitType
    {
        sand, glass, blood, plant, wood, metal
    }
    public enum particle
    {
        sand, blood, plant, wood, spark
    }
    public enum fluidenum
    {
        water, gasoline
    }
    public enum ammoType
    {
    }

    /// <summary>An amount of one fluid.</summary>
    [Serializable]
    public class fluid
    {
        public fluidenum type;
        public float amount;
        public fluid(fluidenum _type, float _amount)
        {
            type = _type;
            amount = _amount;
        }
    }

    [Serializable]
    public class partstuff
    {
    }

    /// <summary>Snapshot of a body's settings, to re-create it after the part is unmounted.</summary>
    public class RBStore
    {
        public float mass, drag, angularDrag;
        public bool useGravity, isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        public RBStore(Rigidbody _rb)
        {
            // The snapshot copies the body's settings into plain fields, so it remains usable
            // after that Rigidbody is gone.
            mass = _rb.mass;
            drag = _rb.drag;
            angularDrag = _rb.angularDrag;
            useGravity = _rb.useGravity;
            isKinematic = _rb.isKinematic;
            interpolation = _rb.interpolation;
            collisionDetectionMode = _rb.collisionDetectionMode;
            constraints = _rb.constraints;
        }
        public Rigidbody AddRB(GameObject _g)
        {
            // An existing body on the target is reused and overwritten, so calling AddRB twice
            // does not stack bodies.
            Rigidbody rb = _g.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = _g.AddComponent<Rigidbody>();
            }

            rb.mass = mass;
            rb.drag = drag;
            rb.angularDrag = angularDrag;
            rb.useGravity = useGravity;
            rb.isKinematic = isKinematic;
            rb.interpolation = interpolation;
            rb.collisionDetectionMode = collisionDetectionMode;
            rb.constraints = constraints;
            return rb;
        }
    }

    void Awake()
    {
        s = this;
        // The particle space object is created only when none was assigned.
        if (TCustomSpaceMain == null)
        {
            TCustomSpaceMain = new GameObject("TCustomSpaceMain").transform;
        }

        if (menuBackGroundSaveSprite == null)
        {
            // Without an assigned thumbnail, a blank 256 x 144 texture is created.
            menuBackGroundSaveSprite = new Texture2D(256, 144);
        }
    }

    /// <summary>Scene start: reset item registry, read a requested save, start the map, apply the save.</summary>
    void Start()
    {
        if (menu == null)
        {
            menu = menuhandler.s;
        }

        var menuData = DataFromMenuScript.s;
        var saves = savedatascript.s;
        // Save data is prepared before any save is read into it.
        saves.FStart();
        // Loading needs both the load flag and a non-empty file name.
        bool load = menuData.load && !string.IsNullOrEmpty(menuData.savefilename);
        if (load)
        {
            if (saves.saveScreen != null)
            {
                saves.saveScreen.ReadSave(menuData.savefilename);
            }
            else
            {
                // Without a save screen the file is read directly. A result that is not savedata
                // becomes null and skips FixLoadStuff.
                saves.data = pathscript.LoadFile(menuData.savefilename) as savedata;
                if (saves.data != null)
                {
                    saves.FixLoadStuff();
                }
            }
            // A failed read turns the start into a new game on an empty savedata.
            load = saves.data != null;
            menuData.newgame = !load;
            if (!load)
            {
                saves.data = new savedata();
            }
            else
            {
                // The saved seed replaces the menu's, so the map is started with the save's seed.
                menuData.seed = saves.data.properties.seed;
            }
            // The load request is consumed here.
            menuData.load = false;
        }
        var map = menuhandler.s.currentMainMap;
        if (map != null)
        {
            // The saved map description replaces the map's own before FStart reads it.
            if (load && saves.data.properties.map != null)
            {
                map.mapClass = saves.data.properties.map;
            }

            // The started check keeps an already started map from being started again.
            if (!map.started)
            {
                map.FStart(menuData.seed, menuData.newgame);
            }
        }
        if (load)
        {
            // The save is applied only after the map has started.
            saves.SetDataFromSave();
        }
    }

    void Update()
    {
        // The particle space follows the origin offset every frame.
        TCustomSpaceMain.position = (Vector3)visszarakva;
        // The cursor counts as locked while a player exists and no menu panel is active.
        crsrLocked = player != null && !(menu != null && menu.Menu != null && menu.Menu.activeSelf);
    }

    /// <summary>Current day time (hours).</summary>
    public float GetCurrentT()
    {
        // Returns 0 when napszakvaltakozas.s is absent.
        return napszakvaltakozas.s != null ? napszakvaltakozas.s.t : 0;
    }

    /// <summary>Re-collects the interior trigger volumes.</summary>
    public void UpdInteriorTriggers()
    {
        // Scans every collider in the scene on each call and keeps only triggers carrying the
        // interior tag.
        interiorCols = FindObjectsOfType<Collider>().Where(c => c.isTrigger && c.CompareTag(interiorTag)).ToList();
    }

    /// <summary>Re-applies the settings to the cameras and displays; the settings take the player's eye-camera handler.</summary>
    public void SettingsRefreshed()
    {
        // Newly found cameras are appended. Entries whose camera was destroyed stay in Cams as
        // null and are skipped below.
        foreach (var c in FindObjectsOfType<camscript>())
        {
            if (!Cams.Contains(c))
            {
                Cams.Add(c);
            }
        }

        foreach (var c in Cams)
        {
            if (c != null)
            {
                c.FUpd();
            }
        }

        // Without settings only the cameras are refreshed, and fog and displays are left as they
        // were.
        if (settingsscript.s == null)
        {
            return;
        }

        if (player != null)
        {
            settingsscript.s.s3d = player.GetComponentInChildren<S3DCamsHandlerScript>(true);
        }
        RenderSettings.fog = settingsscript.s.S.BFog;
        if (displaySelectMain.s != null)
        {
            displaySelectMain.s.UpdDisplays(settingsscript.s.S);
        }
    }

    /// <summary>Moves each mirror camera to the eye's reflection in its mirror plane (parent forward = normal).</summary>
    public void MirrorsUpdate(Vector3 _eyePos, Camera _cam)
    {
        foreach (var m in Cams)
        {
            if (m == null || !m.mirror || m.cam == null)
            {
                continue;
            }

            // A mirror camera's parent is the mirror plane. With no parent, the camera's own
            // transform is used.
            Transform plane = m.transform.parent != null ? m.transform.parent : m.transform;
            Vector3 n = plane.forward;
            // Reflects the eye across the plane: p - 2((p - o)·n)n. With the plane at the origin
            // and n = +z, an eye at (0, 1, 3) goes to (0, 1, -3).
            m.transform.position = _eyePos - 2 * Vector3.Dot(_eyePos - plane.position, n) * n;
            // The camera then looks back at the plane centre, keeping the plane's up.
            m.transform.rotation = Quaternion.LookRotation(plane.position - m.transform.position, plane.up);
            m.cam.fieldOfView = _cam.fieldOfView;
            // Each mirror camera renders once per call, using the eye camera's field of view.
            m.cam.Render();
        }
    }

    /// <summary>Emits count particles of that kind at pos towards dir.</summary>
    public void Particle(particle _type, Vector3 _pos, Vector3 _dir, int _count)
    {
        // An unknown type, a missing system or a count of zero or less emits nothing.
        if ((int)_type >= particles.Length || particles[(int)_type] == null || _count <= 0)
        {
            return;
        }

        var p = particles[(int)_type];
        p.transform.position = _pos;
        // A zero direction leaves the system's previous rotation.
        if (_dir.sqrMagnitude > 0)
        {
            p.transform.rotation = Quaternion.LookRotation(_dir);
        }

        p.Emit(_count);
    }

    public static Vector3 UnityPosFromGlobal(Vector3d _g)
    {
        // E.g. visszarakva (-1000, 0, 0) and global (1000, 0, 5) give scene (0, 0, 5). The sum is
        // narrowed to float only after the double addition.
        return (Vector3)(_g + s.visszarakva);
    }

    public static Vector3d GlobalFromUnityPos(Vector3 _u)
    {
        // The scene position is widened to double before the offset is subtracted.
        return _u - s.visszarakva;
    }

    /// <summary>Centre of the size x size chunk holding pos (y = 0).</summary>
    public static Vector3d GetChunkPos(Vector3d _pos, float _size)
    {
        // floor(x / size + 0.5) * size rounds to the nearest multiple, with halves going up. With
        // size 1000, x = 1499 gives 1000, x = 1500 gives 2000, and x = -500 gives 0.
        return new Vector3d(Math.Floor(_pos.x / _size + 0.5) * _size, 0, Math.Floor(_pos.z / _size + 0.5) * _size);
    }

    /// <summary>That chunk moved dx chunks in x and dz in z.</summary>
    public static Vector3d GetChunkPos(Vector3d _pos, int _dx, int _dz, float _size)
    {
        // Offsets count whole chunks, e.g. dx = -1 with size 1000 moves the centre 1000 m toward
        // -x.
        return GetChunkPos(_pos, _size) + new Vector3d(_dx * (double)_size, 0, _dz * (double)_size);
    }

    /// <summary>As above for a scene position.</summary>
    public static Vector3d GetChunkPos(Vector3 _upos, int _dx, int _dz, float _size)
    {
        return GetChunkPos(GlobalFromUnityPos(_upos), _dx, _dz, _size);
    }

    /// <summary>Each component rounded to the nearest multiple of size.</summary>
    public static Vector3d Snap(Vector3d _v, float _size)
    {
        // Uses the same rounding as GetChunkPos, but also on y.
        return new Vector3d(Math.Floor(_v.x / _size + 0.5) * _size, Math.Floor(_v.y / _size + 0.5) * _size, Math.Floor(_v.z / _size + 0.5) * _size);
    }

    /// <summary>Sine ease 0..1 -> 0..1.</summary>
    public static double Sine01FromLinear01(double _t)
    {
        // t = 0 maps to 0, t = 0.5 to 0.5 and t = 1 to 1, with slow ends and a fast middle.
        return Mathd.InverseLerp(-1, 1, Math.Sin(Mathd.Lerp(-Math.PI / 2, Math.PI / 2, _t)));
    }

    public static Vector3d Center(Vector3d[] _corners)
    {
        Vector3d c = Vector3d.zero;
        foreach (var v in _corners)
        {
            c += v;
        }

        // An empty array returns zero instead of dividing by zero.
        return _corners.Length > 0 ? c * (1.0 / _corners.Length) : c;
    }

    /// <summary>Corners sorted around their centre in XZ, so a quad in any vertex order gives its outline.</summary>
    static Vector3d[] Outline(Vector3d[] _corners)
    {
        Vector3d c = Center(_corners);
        // Sorting by angle around the centre gives a non-crossing polygon for convex corner sets.
        // y does not affect the order.
        return _corners.OrderBy(v => Math.Atan2(v.z - c.z, v.x - c.x)).ToArray();
    }

    /// <summary>p inside the quad, in XZ.</summary>
    public static bool IsPointInRectangle(Vector3d _p, Vector3d[] _corners)
    {
        var o = Outline(_corners);
        bool inside = false;
        for (int i = 0, j = o.Length - 1; i < o.Length; j = i++)
        {
            // Even-odd test along +x: an edge counts when it straddles p.z and meets that line
            // right of p.x. The straddle test keeps the divisor from being zero, and an odd number
            // of crossings means inside.
            if ((o[i].z > _p.z) != (o[j].z > _p.z) && _p.x < (o[j].x - o[i].x) * (_p.z - o[i].z) / (o[j].z - o[i].z) + o[i].x)
            {
                inside = !inside;
            }
        }

        return inside;
    }

    /// <summary>Nearest point on the quad outline in XZ; y interpolated along that edge.</summary>
    public static Vector3d ClosestNoY(Vector3d _p, Vector3d[] _corners)
    {
        var o = Outline(_corners);
        Vector3d best = _p;
        double bestSqrDist = double.MaxValue;
        for (int i = 0; i < o.Length; i++)
        {
            Vector3d a = o[i], e = o[(i + 1) % o.Length] - a;
            double l = e.x * e.x + e.z * e.z;
            // t is p's projection onto the edge in XZ, clamped to 0..1 so the point stays on the
            // segment. A zero-length edge uses its start.
            double t = l > 0 ? Math.Clamp(((_p.x - a.x) * e.x + (_p.z - a.z) * e.z) / l, 0, 1) : 0;
            // q is built from the full 3D edge, so its y is interpolated between the edge's ends.
            Vector3d q = a + e * t;
            double sqrDist = (q.x - _p.x) * (q.x - _p.x) + (q.z - _p.z) * (q.z - _p.z);
            if (sqrDist < bestSqrDist)
            {
                bestSqrDist = sqrDist;
                best = q;
            }
        }
        // With no corners, p itself is returned.
        return best;
    }

    /// <summary>Vertices sharing a triangle with v.</summary>
    public static List<int> GetConnectedVertices(int[] _tris, int _v)
    {
        var r = new List<int>();
        // Steps one triangle at a time; a trailing incomplete triple is ignored.
        for (int i = 0; i + 2 < _tris.Length; i += 3)
        {
            if (_tris[i] == _v || _tris[i + 1] == _v || _tris[i + 2] == _v)
            {
                for (int k = 0; k < 3; k++)
                {
                    // Each neighbour is listed once, in order of first appearance.
                    if (_tris[i + k] != _v && !r.Contains(_tris[i + k]))
                    {
                        r.Add(_tris[i + k]);
                    }
                }
            }
        }

        return r;
    }

    /// <summary>Today falls in the holiday's date range.</summary>
    public static bool CheckHoliday(holiday _h)
    {
        DateTime n = DateTime.Now;
        switch (_h)
        {
            case holiday.christmas:
                return n.Month == 12 && n.Day >= 20 && n.Day <= 26;
            case holiday.halloween:
                return (n.Month == 10 && n.Day >= 25) || (n.Month == 11 && n.Day == 1);
            case holiday.newyear:
                return (n.Month == 12 && n.Day == 31) || (n.Month == 1 && n.Day == 1);
        }
        // Any other value, including none, returns false.
        return false;
    }

    public static bool IsVR()
    {
        // Returns false when no instance has woken.
        return s != null && s.vr;
    }

    /// <summary>Adds a body with the user's interpolation setting.</summary>
    public static Rigidbody AddRB(GameObject _g)
    {
        Rigidbody rb = _g.AddComponent<Rigidbody>();
        // The interpolation setting is read once, when the body is added.
        rb.interpolation = RBI();
        return rb;
    }

    public static void RemoveRB(Rigidbody _rb)
    {
        if (_rb != null)
        {
            Destroy(_rb);
        }
    }

    public static RigidbodyInterpolation RBI()
    {
        // Interpolation is on when no settings object exists.
        return settingsscript.s == null || settingsscript.s.S.BInterpolation ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
    }

    /// <summary>One-shot positional sound: a temporary AudioSource removed after the clip.</summary>
    public static void PlayClipAtPoint(AudioClip _clip, Vector3 _pos, float _volume, int _priority)
    {
        if (_clip == null)
        {
            return;
        }

        var g = new GameObject("One shot audio");
        g.transform.position = _pos;
        var a = g.AddComponent<AudioSource>();
        a.clip = _clip;
        a.volume = _volume;
        a.priority = _priority;
        // A spatialBlend of 1 makes the source fully 3D at pos.
        a.spatialBlend = 1;
        a.Play();
        // The object is destroyed after the clip's length, measured at normal pitch.
        Destroy(g, _clip.length);
    }

    /// <summary>
    /// PlayerPrefs keys. The getters return an empty string when a key was never set.
    /// </summary>
    const string kName = "lastSaveName", kPath = "lastSavePath", kVersion = "lastSaveVersion";
    public static string GetLastSaveName()
    {
        return PlayerPrefs.GetString(kName, "");
    }

    public static void SetLastSaveName(string _n)
    {
        PlayerPrefs.SetString(kName, _n);
        PlayerPrefs.Save();
    }
    public static string GetLastSavePath()
    {
        return PlayerPrefs.GetString(kPath, "");
    }

    public static string GetLastSaveVersion()
    {
        return PlayerPrefs.GetString(kVersion, "");
    }

    public static void SetLastSavePath(string _path, string _version)
    {
        // The path and version are written together and saved at once.
        PlayerPrefs.SetString(kPath, _path);
        PlayerPrefs.SetString(kVersion, _version);
        PlayerPrefs.Save();
    }
}
