// Stand-in for the Unity engine's Random (no engine here): a seedable generator (InitState for tests).
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } }
    }
}
