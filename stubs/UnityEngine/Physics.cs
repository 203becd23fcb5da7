// Stand-in for the Unity engine's physics (no engine here): bodies integrated in fixed steps,
// pushed out of solid colliders along the axis of least overlap (kinematic bodies are only moved by
// their transforms), trigger enter messages, and ray and sphere casts, all against the colliders'
// axis-aligned bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ForceMode also has Acceleration; this stub has only these three modes, and
    /// Rigidbody.AddForce treats any value other than Force and Impulse as VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public partial struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    // Only named by a message the game declares; the stand-in sends no collision messages.
    public partial class Collision
    {
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Host.Live<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                    list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float d;
                if (!b.Contains(ray.origin) && b.IntersectRay(ray, out d) && d <= hitInfo.distance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            if (hitInfo.collider == null) hitInfo.distance = 0;
            return hitInfo.collider != null;
        }

        // Each collider's bounds are grown by the radius, then the sphere's centre is cast as a ray;
        // colliders already overlapping the sphere are hit at distance 0, as the engine does.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Ray ray = new Ray(origin, direction);
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float d;
                if (b.IntersectRay(ray, out d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = d == 0 ? Vector3.zero : ray.GetPoint(d) });
            }
            return hits.ToArray();
        }

        internal static void Simulate(float dt)
        {
            List<Collider> all = Colliders(~0);
            Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in all) owner[c] = c.attachedRigidbody;
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in Host.Live<Rigidbody>())
            {
                if (!body.gameObject.activeInHierarchy) continue;
                Transform t = body.transform;
                Vector3 v = body.velocity + body.force * dt;
                body.force = Vector3.zero;
                if (body.useGravity) v.y -= 9.81f * dt;
                RigidbodyConstraints k = body.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                if (!body.isKinematic) t.position += v * dt;
                List<Collider> own = all.FindAll(c => owner[c] == body);
                foreach (Collider mine in own)
                {
                    foreach (Collider other in all)
                    {
                        if (owner[other] == body) continue;
                        Bounds a = mine.bounds, b = other.bounds;
                        Vector3 lo = a.max - b.min, hi = b.max - a.min;
                        float ox = Math.Min(lo.x, hi.x), oy = Math.Min(lo.y, hi.y), oz = Math.Min(lo.z, hi.z);
                        if (ox <= 0 || oy <= 0 || oz <= 0) continue;
                        if (other.isTrigger || mine.isTrigger)
                        {
                            // A pair is recorded only when the other collider is a trigger, so a
                            // trigger on this body that overlaps a collider without a rigidbody
                            // sends no message, though Unity sends OnTriggerEnter in that case.
                            if (other.isTrigger) now.Add((mine, other));
                            continue;
                        }
                        if (body.isKinematic) continue;
                        Vector3 push;
                        if (ox <= oy && ox <= oz) push = new Vector3(lo.x < hi.x ? -ox : ox, 0, 0);
                        else if (oy <= oz) push = new Vector3(0, lo.y < hi.y ? -oy : oy, 0);
                        else push = new Vector3(0, 0, lo.z < hi.z ? -oz : oz);
                        // Only this body moves, by the whole overlap, and mass is not used; in
                        // Unity two dynamic bodies share the separation according to their masses.
                        t.position += push;
                        if (push.x * v.x < 0) v.x = 0;
                        if (push.y * v.y < 0) v.y = 0;
                        if (push.z * v.z < 0) v.z = 0;
                    }
                }
                if (!body.isKinematic) body.velocity = v;
            }
            foreach (var pair in now)
            {
                if (touching.Contains(pair)) continue;
                Trigger(pair.Item1, pair.Item2);
                Trigger(pair.Item2, pair.Item1);
            }
            // Pairs that stop overlapping are simply dropped: unlike Unity, the stub never sends
            // OnTriggerStay or OnTriggerExit.
            touching = now;
        }

        static void Trigger(Collider to, Collider other)
        {
            Rigidbody r = to.attachedRigidbody;
            foreach (MonoBehaviour m in to.GetComponents<MonoBehaviour>())
                Host.Send(m, "OnTriggerEnter", other);
            if (r != null && r.gameObject != to.gameObject)
                foreach (MonoBehaviour m in r.GetComponents<MonoBehaviour>())
                    Host.Send(m, "OnTriggerEnter", other);
        }
    }
}
