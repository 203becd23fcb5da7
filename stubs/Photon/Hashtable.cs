// Stand-in for the network library's Hashtable (no network library here): a dictionary whose
// indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public partial class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable delta)
        {
            if (delta == null) return;
            foreach (var kv in delta)
            {
                if (kv.Value == null) Remove(kv.Key); else base[kv.Key] = kv.Value;
            }
        }
    }
}
