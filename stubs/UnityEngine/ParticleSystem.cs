// Stand-in for the Unity engine's ParticleSystem (no engine here, nothing is emitted): it keeps whether it plays.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
