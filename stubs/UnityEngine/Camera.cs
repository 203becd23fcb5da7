// Stand-in for the Unity engine's Camera (no engine here): nothing is drawn; it projects points
// (perspective, looking along its transform's forward) and tells objects when their renderers
// enter or leave its view.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public Color backgroundColor;
        static HashSet<Renderer> seen = new HashSet<Renderer>();

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera tagged "MainCamera" on an active object, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in Host.Live<Camera>())
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (any == null) any = c;
                }
                // Unity gives null here, because it looks only at cameras tagged MainCamera;
                // falling back to any enabled camera is this stub's own behaviour.
                return any;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tv = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(0.5f + l.x / (l.z * tv * aspect) / 2, 0.5f + l.y / (l.z * tv) / 2, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        internal static void UpdateVisibility()
        {
            // Only the main camera counts here, whereas Unity calls OnBecameVisible when any
            // camera starts to see the renderer.
            Camera cam = main;
            Plane[] planes = cam == null ? null : GeometryUtility.CalculateFrustumPlanes(cam);
            HashSet<Renderer> now = new HashSet<Renderer>();
            List<Renderer> changed = new List<Renderer>();
            foreach (Renderer r in Host.Live<Renderer>())
            {
                if (planes != null && r.enabled && r.gameObject.activeInHierarchy && GeometryUtility.TestPlanesAABB(planes, r.bounds))
                    now.Add(r);
                if (now.Contains(r) != seen.Contains(r)) changed.Add(r);
            }
            seen = now;
            foreach (Renderer r in changed)
            {
                if (r == null) continue;
                foreach (MonoBehaviour m in r.GetComponents<MonoBehaviour>())
                    Host.Send(m, now.Contains(r) ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }
}
