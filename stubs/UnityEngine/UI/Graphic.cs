// Stand-in for the Unity engine's UI graphics (no engine here, nothing is drawn): Text, Image and blank Sprites.
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public partial class Text : Graphic
    {
        public string text = "";
    }

    public partial class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite;
        public Type type;
        float fill = 1;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }
}
