// Stand-in for the Unity engine: what the serializer does to components (field initialisation and Instantiate's copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>The serializer's rules: which fields are serialized, and empty lists/arrays/classes for null ones.</summary>
    internal static class Serialization
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Assembly Engine = typeof(Object).Assembly;

        /// <summary>Serialized fields of t and its bases (stopping at the engine's own base classes).</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (s_fields.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(object) && b.Assembly != Engine; b = b.BaseType)
                foreach (var f in b.GetFields(Inst))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, 0))
                        l.Add(f);
            return s_fields[t] = l.ToArray();
        }

        internal static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializable(t.GetGenericArguments()[0], 1);
            // Abstract and interface field types are never serialized here, so a
            // [SerializeReference] field of such a type is skipped, unlike Unity, which stores it
            // by managed reference.
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType && !t.IsValueType) return false;
            if (t.Assembly == Engine) return t.IsValueType || t.IsSerializable;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsSerializable;
        }

        static bool IsPlainClass(Type t) => !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>Null serialized strings become "", lists/arrays empty, serializable classes new instances (recursively).</summary>
        internal static void InitFields(object obj) => InitFields(obj, 0);
        static void InitFields(object obj, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && !ft.IsValueType) v = New(ft);
                    else if (IsPlainClass(ft) && depth < 7) { v = New(ft); InitFields(v, depth + 1); }
                    else continue;
                    f.SetValue(obj, v);
                }
                else if (IsPlainClass(ft) && depth < 7) InitFields(v, depth + 1);
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly != Engine && depth < 7)
                {
                    InitFields(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }
    }

    /// <summary>Instantiate: clones a GameObject tree and its components, pointing inner references at the clones.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_all = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_base = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Every instance field of t and its bases (below the engine's base classes).</summary>
        internal static FieldInfo[] AllFields(Type t)
        {
            if (s_all.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(object) && !s_base.Contains(b); b = b.BaseType)
                l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return s_all[t] = l.ToArray();
        }

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = CloneTree(srcGo, map, pairs);
            root.m_name = srcGo.m_name + "(Clone)";
            var rt = root.m_transform; var st = srcGo.m_transform;
            if (pos.HasValue)
            {
                if (parent != null) { rt.m_parent = parent; parent.m_children.Add(rt); }
                rt.position = pos.Value; rt.rotation = rot.Value;
            }
            else if (parent == null) { rt.m_localPosition = st.position; rt.m_localRotation = st.rotation; }
            else { rt.m_parent = parent; parent.m_children.Add(rt); }
            foreach (var (src, dst) in pairs)
            {
                if (src is Behaviour sb) ((Behaviour)dst).m_enabled = sb.m_enabled;
                var serialized = new HashSet<FieldInfo>(Serialization.SerializedFields(src.GetType()));
                foreach (var f in AllFields(src.GetType()))
                {
                    if (f.IsLiteral || f.IsInitOnly && f.DeclaringType.Assembly != Serialization.Engine) continue;
                    if (f.DeclaringType.Assembly != Serialization.Engine)
                    {
                        if (serialized.Contains(f)) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
                    }
                    else if (!f.IsNotSerialized)
                    {
                        var v = f.GetValue(src);
                        if (v == null || v is Object || v is string || v is Array || v is IList || v.GetType().IsValueType || v.GetType().IsSerializable) f.SetValue(dst, Copy(v, map, 0));
                        else if (f.GetValue(dst) == null) f.SetValue(dst, v);
                    }
                }
                Serialization.InitFields(dst);
            }
            if (root.activeInHierarchy) EngineLoop.ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.m_name, false) { layer = src.layer, tag = src.tag };
            g.m_activeSelf = src.m_activeSelf;
            map[src] = g;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                if (c is Transform st)
                {
                    g.m_transform = (Transform)d;
                    d.transform.m_localPosition = st.m_localPosition; d.transform.m_localRotation = st.m_localRotation; d.transform.m_localScale = st.m_localScale;
                }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var ch in src.m_transform.m_children)
            {
                if (ch.m_destroyed) continue;
                var cg = CloneTree(ch.m_gameObject, map, pairs);
                cg.m_transform.m_parent = g.m_transform;
                g.m_transform.m_children.Add(cg.m_transform);
            }
            foreach (var d in g.m_components) EngineLoop.Track(d);
            return g;
        }

        /// <summary>Serializer-style copy: Objects remapped into the clone, lists/arrays/serializable classes copied by value.</summary>
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType(), l.Count);
                    foreach (var e in l) nl.Add(Copy(e, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10 || t.Assembly == typeof(object).Assembly) return v;
            if (t.IsValueType && t.Assembly == Serialization.Engine) return v;
            if (!t.IsSerializable) return v;
            if (t.Assembly == Serialization.Engine)
            {
                var e = t.IsValueType ? v : Serialization.New(t);
                foreach (var f in AllFields(t)) f.SetValue(e, Copy(f.GetValue(v), map, depth + 1));
                return e;
            }
            var n = t.IsValueType ? v : Serialization.New(t);
            foreach (var f in Serialization.SerializedFields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
