// Stand-in for the Unity engine's Component and Behaviour (no engine here): a part of a GameObject, GetComponent shortcuts, enabled.
namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
    }

    public partial class Behaviour : Component
    {
        internal bool en = true;

        public bool enabled
        {
            get { return en; }
            set
            {
                if (en == value) return;
                en = value;
                if (this is MonoBehaviour m) Host.Refresh(m);
            }
        }
    }
}
