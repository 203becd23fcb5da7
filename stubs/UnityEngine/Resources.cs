// Stand-in for the Unity engine's Resources (no engine here): returns the assets the host registered by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Object o;
            return Host.resources.TryGetValue(path, out o) ? o as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var l = new List<T>();
            foreach (var kv in Host.resources) if (kv.Key.StartsWith(path + "/") && kv.Value is T t) l.Add(t);
            return l.ToArray();
        }
    }
}
