// Stand-in for the Unity engine: the player loop, driven by the host (example or tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host API: Frame() runs one frame, Frames(n) several, Reset() empties the scene and static state.</summary>
    public static class EngineLoop
    {
        /// <summary>Unscaled length of one frame in seconds.</summary>
        public static float deltaTime = 1f / 60f;
        /// <summary>Exceptions thrown by the scripts' messages and coroutines (they are logged and the loop goes on).</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Camera> s_cameras = new List<Camera>();
        static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
        static float s_fixedAcc;
        static int s_destroyedCount;
        internal static bool s_unloading;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>One frame: time, Start, FixedUpdate steps, Update, coroutines, LateUpdate, camera messages, end-of-frame coroutines, deferred destroys.</summary>
        public static void Frame()
        {
            Time.Advance(deltaTime);
            RunStarts();
            s_fixedAcc += Math.Min(Time.deltaTime, Time.maximumDeltaTime);
            while (s_fixedAcc >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAcc -= Time.fixedDeltaTime;
                Time.BeginFixed();
                // No physics is simulated in these fixed steps, and no collision or trigger
                // messages are sent. Unity runs its physics simulation as part of each fixed step.
                Broadcast(m => m.FixedUpdate);
                Time.EndFixed();
            }
            // Update, like FixedUpdate and LateUpdate, reaches behaviours in the order they were
            // registered. Unity promises no such order unless a script execution order is set.
            Broadcast(m => m.Update);
            ResumeCoroutines(Coroutine.Wait.Frame);
            Broadcast(m => m.LateUpdate);
            var cams = s_cameras.FindAll(c => !c.m_destroyed && c.isActiveAndEnabled);
            cams.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (var c in cams)
                foreach (var name in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                    foreach (var comp in c.m_gameObject.m_components.ToArray())
                        if (comp is MonoBehaviour mb && mb.m_onEnabled && !mb.m_destroyed) Messages.Call(mb, name, null);
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            // Deferred destroys run here, after LateUpdate, the camera messages and the
            // end-of-frame coroutines. Unity instead finishes them after the current Update loop
            // and before rendering, so in this stub an object destroyed in Update still gets its
            // OnPreCull, OnPreRender and OnPostRender messages that frame.
            var due = s_destroys.FindAll(d => d.time <= Time.time + 1e-6f);
            s_destroys.RemoveAll(d => d.time <= Time.time + 1e-6f);
            foreach (var d in due) Object.DestroyImmediate(d.obj);
            Compact();
        }

        /// <summary>Sends OnApplicationQuit, destroys every scene object (scene.isLoaded is false meanwhile) and resets Time, Input, Random, PlayerPrefs cache, Screen and scene requests.</summary>
        public static void Reset()
        {
            s_unloading = true;
            foreach (var mb in s_behaviours.ToArray()) if (!mb.m_destroyed && mb.m_onEnabled) Messages.Call(mb, "OnApplicationQuit", null);
            try { foreach (var g in s_objects.ToArray()) if (!g.m_destroyed && g.m_transform.m_parent == null) DestroyGameObject(g); }
            finally { s_unloading = false; }
            s_objects.Clear(); s_behaviours.Clear(); s_colliders.Clear(); s_cameras.Clear();
            s_pendingStart.Clear(); s_coroutines.Clear(); s_destroys.Clear();
            s_fixedAcc = 0; errors.Clear();
            Time.Reset(); Input.Reset(); PlayerPrefs.ResetCache(); Screen.Reset(); Random.InitState(0);
            SceneManagement.SceneManager.Reset();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            errors.Add(e);
            Debug.LogException(e);
        }

        static void Broadcast(Func<Messages, MethodInfo> pick)
        {
            int n = s_behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = s_behaviours[i];
                if (mb.m_destroyed || !mb.m_started || !mb.m_onEnabled) continue;
                var m = pick(Messages.Of(mb.GetType()));
                if (m != null) Messages.Invoke(mb, m, null);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100 && s_pendingStart.Count > 0; pass++)
            {
                var list = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_started || mb.m_destroyed || !mb.m_onEnabled) continue;
                    mb.m_started = true;
                    var m = Messages.Of(mb.GetType()).Start;
                    if (m != null && Messages.Invoke(mb, m, null) is IEnumerator e) StartCoroutine(mb, e);
                }
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (var c in s_coroutines.ToArray()) if (c.Ready(phase)) c.Step();
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(mb, routine);
            mb.m_coroutines.Add(c);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }

        // ---- object bookkeeping ----
        internal static void Register(GameObject g) => s_objects.Add(g);
        internal static void Track(Component c)
        {
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            else if (c is Collider col) s_colliders.Add(col);
            else if (c is Camera cam) s_cameras.Add(cam);
        }
        internal static void ComponentAdded(Component c)
        {
            Track(c);
            if (c is MonoBehaviour mb && c.m_gameObject.activeInHierarchy) Awaken(mb);
        }
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed) return;
            mb.m_awoken = true;
            var m = Messages.Of(mb.GetType()).Awake;
            if (m != null) Messages.Invoke(mb, m, null);
            if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_onEnabled || mb.m_destroyed) return;
            mb.m_onEnabled = true;
            if (!mb.m_started) s_pendingStart.Add(mb);
            var m = Messages.Of(mb.GetType()).OnEnable;
            if (m != null) Messages.Invoke(mb, m, null);
        }
        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_onEnabled) return;
            mb.m_onEnabled = false;
            var m = Messages.Of(mb.GetType()).OnDisable;
            if (m != null) Messages.Invoke(mb, m, null);
        }

        static void Subtree(GameObject g, List<GameObject> list, bool onlyActiveSelf)
        {
            list.Add(g);
            foreach (var c in g.m_transform.m_children)
                if (!onlyActiveSelf || c.m_gameObject.m_activeSelf) Subtree(c.m_gameObject, list, onlyActiveSelf);
        }

        /// <summary>g's activeInHierarchy flipped: Awake/OnEnable or OnDisable down its active subtree.</summary>
        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            var list = new List<GameObject>();
            Subtree(g, list, true);
            foreach (var o in list)
                foreach (var c in o.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    if (nowActive) { if (!o.activeInHierarchy) break; if (!mb.m_awoken) Awaken(mb); else if (mb.m_enabled) Enable(mb); }
                    else { Disable(mb); mb.StopAllCoroutines(); }
                }
        }

        internal static void QueueDestroy(Object obj, float time) => s_destroys.Add((obj, time));

        internal static void DestroyGameObject(GameObject g)
        {
            if (g.m_destroyed || g.m_dying) return;
            if (g.activeInHierarchy) ActivationChanged(g, false);
            var list = new List<GameObject>();
            Subtree(g, list, false);
            foreach (var o in list) o.m_dying = true;
            foreach (var o in list)
                foreach (var c in o.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed)
                    {
                        var m = Messages.Of(mb.GetType()).OnDestroy;
                        if (m != null) Messages.Invoke(mb, m, null);
                    }
            foreach (var o in list)
            {
                o.m_destroyed = true;
                foreach (var c in o.m_components) { c.m_destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
            }
            var p = g.m_transform.m_parent;
            if (p != null) p.m_children.Remove(g.m_transform);
            s_destroyedCount += list.Count;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_destroyed || c.m_dying) return;
            if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
            c.m_dying = true;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                mb.StopAllCoroutines();
                if (mb.m_awoken)
                {
                    var m = Messages.Of(mb.GetType()).OnDestroy;
                    if (m != null) Messages.Invoke(mb, m, null);
                }
            }
            c.m_destroyed = true;
            c.m_gameObject.m_components.Remove(c);
            s_destroyedCount++;
        }

        static void Compact()
        {
            if (s_destroyedCount < 64) return;
            s_destroyedCount = 0;
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(o => o.m_destroyed);
            s_colliders.RemoveAll(o => o.m_destroyed);
            s_cameras.RemoveAll(o => o.m_destroyed);
        }

        internal static IEnumerable<Object> FindAll(Type t, bool includeInactive)
        {
            foreach (var g in s_objects.ToArray())
            {
                if (g.m_destroyed || !includeInactive && !g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_components.ToArray())
                    if (t.IsInstanceOfType(c) && !c.m_destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        internal static GameObject[] Roots()
        {
            var l = new List<GameObject>();
            foreach (var g in s_objects) if (!g.m_destroyed && g.m_transform.m_parent == null) l.Add(g);
            return l.ToArray();
        }
    }

    /// <summary>Per-type cache of the message methods, found by name (private ones included).</summary>
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        readonly Type m_type;
        readonly Dictionary<string, MethodInfo> m_byName = new Dictionary<string, MethodInfo>();
        public readonly MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy;

        Messages(Type t)
        {
            m_type = t;
            Awake = Find("Awake"); Start = Find("Start"); Update = Find("Update"); FixedUpdate = Find("FixedUpdate");
            LateUpdate = Find("LateUpdate"); OnEnable = Find("OnEnable"); OnDisable = Find("OnDisable"); OnDestroy = Find("OnDestroy");
        }
        internal static Messages Of(Type t)
        {
            if (!s_cache.TryGetValue(t, out var m)) s_cache[t] = m = new Messages(t);
            return m;
        }
        MethodInfo Find(string name)
        {
            if (m_byName.TryGetValue(name, out var mi)) return mi;
            for (var t = m_type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && (mi == null || m.GetParameters().Length == 0)) mi = m;
                if (mi != null) break;
            }
            return m_byName[name] = mi;
        }
        internal static object Invoke(MonoBehaviour target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { EngineLoop.Report(e); return null; }
        }
        /// <summary>Calls the named message on target if it has one; returns its result.</summary>
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            var m = Of(target.GetType()).Find(name);
            return m == null ? null : Invoke(target, m, arg);
        }
    }
}
