// Stand-in for the Unity engine's lights and render settings (no engine here, nothing is lit): the values are only kept.
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
        public float intensity = 1;
        public float range = 10;
    }

    public static partial class RenderSettings
    {
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f);
    }
}
