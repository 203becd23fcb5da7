// Stand-in for the Unity engine's audio (no engine here, no sound output): silent clips of a length, and sources that count as playing until the clip's time is over
// (one set to play on awake starts when its object first wakes active).
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop, playOnAwake;
        [System.NonSerialized] internal bool awoken;
        float started = -1;

        public bool isPlaying
        {
            get { return started >= 0 && clip != null && (loop || (Time.time - started) * Mathf.Abs(pitch) < clip.length); }
        }

        public void Play() { started = Time.time; }

        public void Stop() { started = -1; }
    }
}
