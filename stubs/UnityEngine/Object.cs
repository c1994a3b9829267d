// Stand-in for the Unity engine: the base Object with fake null, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        internal bool m_destroyed, m_dying;
        internal string m_name = "";
        static int s_nextId = 1;
        int m_id = s_nextId++;

        /// <summary>
        /// A destroyed object still reports its name here, while Unity throws
        /// MissingReferenceException when name is read from a destroyed object.
        /// </summary>
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_name;
        internal virtual void SetName(string v) => m_name = v;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, Time.time + Math.Max(0f, t));
        }
        /// <summary>Destroys the object at once.</summary>
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() => m_destroyed = true;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, position, rotation);

        /// <summary>Copy of a non-scene object (mesh, material, texture...): fields copied, arrays duplicated.</summary>
        internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            foreach (var f in Cloner.AllFields(GetType()))
                if (f.GetValue(c) is Array a) f.SetValue(c, a.Clone());
            c.m_destroyed = false;
            c.m_id = s_nextId++;
            return c;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var l = new List<T>();
            foreach (var o in EngineLoop.FindAll(typeof(T), includeInactive)) l.Add((T)o);
            return l.ToArray();
        }
    }

}
