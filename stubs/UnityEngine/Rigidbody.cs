// Stand-in for the Unity engine's Rigidbody (no engine here): a point body moved by Physics.Simulate
// (no rotation, no drag).
using System;

namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        [NonSerialized] internal Vector3 force;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
    }
}
