// Stand-in for the Unity engine's LayerMask (no engine here): a bit per layer, used as an int.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
    }
}
