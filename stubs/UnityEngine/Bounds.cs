// Stand-in for the Unity engine's Bounds (no engine here): an axis-aligned box.
using System;

namespace UnityEngine
{
    public partial struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }

        public Vector3 size { get { return extents * 2; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 a = min, b = max;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                float lo = i == 0 ? a.x : i == 1 ? a.y : a.z, hi = i == 0 ? b.x : i == 1 ? b.y : b.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near < 0 ? 0 : near;
            return near <= far && far >= 0;
        }
    }
}
