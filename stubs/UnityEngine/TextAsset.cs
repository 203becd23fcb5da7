// Stand-in for the Unity engine's TextAsset (no engine here): a text the host hands over.
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }
}
