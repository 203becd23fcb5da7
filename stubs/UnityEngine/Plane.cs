// Stand-in for the Unity engine's Plane (no engine here): normal . p + distance = 0.
namespace UnityEngine
{
    public partial struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }
    }
}
