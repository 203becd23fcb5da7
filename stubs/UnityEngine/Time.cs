// Stand-in for the Unity engine's Time (no engine here): a fixed 1/30 s frame, the 0.02 s physics step, time since the scene load.
namespace UnityEngine
{
    public partial class Time
    {
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float deltaTime { get { return Host.inFixed ? 0.02f : 1 / 30f; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get { return (float)Host.time; } }
        public static float timeSinceLevelLoad { get { return (float)(Host.time - Host.levelTime); } }
    }
}
