// Stand-in for the Unity engine's Input (no engine here): key downs and touches fed by the `key` and `touch` commands for the next frame;
// a touch's Began is seen by one frame before the finger's next phase.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32
    }

    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public partial class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static List<Touch> list = new List<Touch>(), next = new List<Touch>();
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static int touchCount { get { return list.Count; } }
        public static Touch GetTouch(int index) { return list[index]; }

        internal static void SetTouch(int finger, Vector2 position, TouchPhase phase)
        {
            int i = list.FindIndex(t => t.fingerId == finger);
            var n = new Touch { fingerId = finger, position = position, phase = phase };
            if (next.Count > 0 || (i >= 0 && list[i].phase == TouchPhase.Began))
            {
                next.Add(n);
                return;
            }
            if (i < 0) list.Add(n);
            else
            {
                n.deltaPosition = position - list[i].position;
                list[i] = n;
            }
            mousePosition = new Vector3(position.x, position.y, 0);
        }

        internal static void EndFrame()
        {
            keys.Clear();
            list.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < list.Count; i++) list[i] = new Touch { fingerId = list[i].fingerId, position = list[i].position, phase = TouchPhase.Stationary };
            Touch[] waiting = next.ToArray();
            next.Clear();
            foreach (Touch t in waiting) SetTouch(t.fingerId, t.position, t.phase);
        }

        internal static void Clear()
        {
            keys.Clear();
            list.Clear();
            next.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
