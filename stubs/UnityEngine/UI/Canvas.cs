// Stand-in for the Unity engine's Canvas and CanvasGroup (no engine here): the root canvas covers the 1280x720 screen.
namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        float scale = 1;

        public float scaleFactor
        {
            get { return scale; }
            set { scale = value; transform.localScale = Vector3.one * value; }
        }
    }

    public partial class CanvasGroup : Behaviour
    {
        public bool interactable = true;
    }
}
