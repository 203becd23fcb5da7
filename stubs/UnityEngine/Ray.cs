// Stand-in for the Unity engine's Ray (no engine here): an origin and a normalized direction.
namespace UnityEngine
{
    public partial struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }
}
