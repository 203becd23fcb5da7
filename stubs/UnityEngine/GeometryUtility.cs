// Stand-in for the Unity engine's GeometryUtility (no engine here): a camera's frustum planes.
namespace UnityEngine
{
    public static partial class GeometryUtility
    {
        // Planes in the engine's order (left, right, bottom, top, near, far), normals pointing inside.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.rotation * Vector3.forward, r = t.rotation * Vector3.right, u = t.rotation * Vector3.up;
            float tv = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2), th = tv * camera.aspect;
            return new Plane[]
            {
                new Plane(f * th + r, p), new Plane(f * th - r, p),
                new Plane(f * tv + u, p), new Plane(f * tv - u, p),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane pl in planes)
            {
                Vector3 n = pl.normal, e = bounds.extents;
                if (pl.GetDistanceToPoint(bounds.center) + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z < 0)
                    return false;
            }
            return true;
        }
    }
}
