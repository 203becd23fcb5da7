// Stand-in for the Unity engine's Transform (no engine here): the parent/child tree with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Transform parent
        {
            get { return p; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }

        internal Transform Root() { return (object)p == null ? this : p.Root(); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            for (Transform t = parent; (object)t != null; t = t.p) if (t == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if ((object)p != null) p.kids.Remove(this);
            p = null;
            if ((object)parent != null) Attach(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = (object)p == null ? ws : Div(ws, p.lossyScale);
            }
            Host.Refresh(go);
        }

        internal void Attach(Transform parent)
        {
            p = parent;
            parent.kids.Add(this);
            if (parent.go.template && !go.template) Host.MakeTemplate(go);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.nm == part);
                if ((object)t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        /// <summary>
        /// A transform without a parent always reports 0 here, while Unity gives its index among
        /// the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return (object)p == null ? 0 : p.kids.IndexOf(this); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing, whereas Unity reorders the scene's root
            // objects.
            if ((object)p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Mathf.Clamp(index, 0, p.kids.Count), this);
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return (object)p == null ? lp : p.TransformPoint(lp); }
            set { lp = (object)p == null ? value : p.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)p == null ? lr : p.rotation * lr; }
            set { lr = (object)p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return (object)p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }

        public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }

        public Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return (object)p == null ? v : p.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if ((object)p != null) v = p.InverseTransformPoint(v);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }

        public Vector3 TransformDirection(Vector3 v) { return rotation * v; }
        public Vector3 InverseTransformDirection(Vector3 v) { return Quaternion.Inverse(rotation) * v; }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            if ((object)p != null) v = p.InverseTransformVector(v);
            return Div(Quaternion.Inverse(lr) * v, ls);
        }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
