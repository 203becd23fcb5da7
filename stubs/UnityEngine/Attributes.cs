// Stand-in for the Unity engine's inspector attributes (no engine here): markers only.
using System;

namespace UnityEngine
{
    public partial class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public partial class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public partial class HideInInspector : Attribute { }
}
