// Stand-in for the Unity engine's colliders and PhysicMaterial (no engine here): each collider is
// reduced to the axis-aligned box around it (bounds), which is all Physics tests against.
using System;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }

        // The box around a box rotated by r: each half-extent projected on the world axes.
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = AbsScale(t), e = Vector3.Scale(size, s) / 2;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            Bounds b = new Bounds(t.position + r * Vector3.Scale(center, s), Vector3.zero);
            b.extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return b;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return Box(transform, center, size); } }
    }

    // Capsule and sphere ignore the rotation of their shape (the capsule stays upright along Y);
    // good enough for upright players and bots.
    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = AbsScale(transform);
                float r = radius * Math.Max(s.x, s.z), h = Math.Max(height * s.y / 2, r);
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), new Vector3(r, h, r) * 2);
            }
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = AbsScale(transform);
                float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, s), Vector3.one * r * 2);
            }
        }
    }

    public partial class PhysicMaterial : Object
    {
    }
}
