// Stand-in for the Unity engine's Object (no engine here): names, Instantiate as a deep copy, deferred Destroy, destroyed objects equal null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        internal string nm = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.go.nm : nm; }
            set { if (this is Component c) c.go.nm = value; else nm = value; }
        }

        public static implicit operator bool(Object o) { return !((object)o == null || o.destroyed); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !Host.doomed.Contains(obj)) Host.doomed.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if ((object)g != null) g.transform.Root().go.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Host.comps.ToArray())
                if (c is T t && c.go.activeInHierarchy) return t;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, Tuple.Create(position, rotation));
        }

        static Object Clone(Object original, Transform parent, Tuple<Vector3, Quaternion> at)
        {
            GameObject src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            Host.hold++;
            GameObject copy;
            try
            {
                copy = CopyTree(src, null, map, pairs);
                for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
                if (parent != null) copy.transform.SetParent(parent, false);
                else if ((object)src.transform.p != null)
                {
                    copy.transform.position = src.transform.position;
                    copy.transform.rotation = src.transform.rotation;
                }
                if (at != null)
                {
                    copy.transform.position = at.Item1;
                    copy.transform.rotation = at.Item2;
                }
                copy.nm = src.nm + "(Clone)";
            }
            finally { Host.hold--; }
            for (int i = 1; i < pairs.Count; i += 2)
                Host.Refresh(pairs[i]);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            var g = new GameObject(s.nm);
            g.activeSelf = s.activeSelf;
            g.tag = s.tag;
            g.layer = s.layer;
            map[s] = g;
            Transform st = s.transform, t = st.GetType() == typeof(Transform) ? g.transform : (Transform)g.AddComponent(st.GetType());
            t.lp = st.lp;
            t.lr = st.lr;
            t.ls = st.ls;
            if (parent != null) t.Attach(parent);
            pairs.Add(st);
            pairs.Add(t);
            map[st] = t;
            foreach (Component c in s.comps)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Add(n);
                if (c is Behaviour b) ((Behaviour)n).en = b.en;
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform k in st.kids.ToArray()) CopyTree(k.go, t, map, pairs);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        object v = CopyValue(f.GetValue(from), map);
                        if (v != Keep) f.SetValue(to, v);
                    }
        }

        static readonly object Keep = new object();

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            // A reference shared by two fields stays shared in the copy. Unity serializes plain
            // class fields by value, so each such reference becomes a copy of its own.
            if (map.TryGetValue(v, out m)) return m;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map);
                    n.SetValue(e == Keep ? a.GetValue(i) : e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map);
                    n.Add(c == Keep ? e : c);
                }
                return n;
            }
            if (v is Delegate || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return Keep;
            object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = o;
            CopyFields(v, o, map);
            return o;
        }
    }
}
