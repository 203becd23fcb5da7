// Stand-in for the Unity engine's Debug (no engine here): log lines go to Host.Out; drawing is a no-op.
namespace UnityEngine
{
    public partial class Debug
    {
        public static void Log(object message) { Host.Out.WriteLine(message); }
        public static void LogWarning(object message) { Host.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Host.Out.WriteLine("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
