// Stand-in for the Unity engine's Rect (no engine here): a 2D rectangle from its corner and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
    }
}
