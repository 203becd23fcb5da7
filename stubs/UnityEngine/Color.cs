// Stand-in for the Unity engine's Color (no engine here): RGBA floats, nothing is drawn.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
    }
}
