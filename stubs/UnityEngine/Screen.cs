// Stand-in for the Unity engine's Screen (no engine here): a fixed 1280x720 screen.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
