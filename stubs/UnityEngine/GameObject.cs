// Stand-in for the Unity engine's GameObject (no engine here): components, activation, tag, layer, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool template, keep;
        public bool activeSelf { get; internal set; } = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            nm = name;
            Host.objects.Add(this);
            Add(new Transform());
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && ((object)transform.p == null || transform.p.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Host.Refresh(this);
        }

        internal void Add(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (!template) Host.comps.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                Transform o = transform;
                t.lp = o.lp;
                t.lr = o.lr;
                t.ls = o.ls;
                t.kids = o.kids;
                foreach (Transform k in t.kids) k.p = t;
                t.go = this;
                comps[0] = t;
                if ((object)o.p != null) o.p.kids[o.p.kids.IndexOf(o)] = t;
                t.p = o.p;
                int i = Host.comps.IndexOf(o);
                if (i >= 0) Host.comps[i] = t;
                o.destroyed = true;
                return t;
            }
            Add(c);
            if (c is MonoBehaviour m) Host.Refresh(m);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (Component c in comps) if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] a = GetComponentsInChildren<T>();
            return a.Length > 0 ? a[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(l, includeInactive);
            return l.ToArray();
        }

        void Collect<T>(List<T> l, bool all)
        {
            foreach (Component c in comps) if (c is T t) l.Add(t);
            foreach (Transform k in transform.kids) if (all || k.go.activeSelf) k.go.Collect(l, all);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Host.objects) if (g.nm == name && g.activeInHierarchy) return g;
            return null;
        }
    }
}
