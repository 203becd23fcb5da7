// Stand-in for the Unity engine's EventSystem (no engine here): a touch that begins over a UI rect reaches the topmost pointer handler there.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public partial class PointerEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public partial class EventSystem : MonoBehaviour
    {
        internal static void Process()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.phase != TouchPhase.Began)
                    continue;
                IPointerEnterHandler top = null;
                foreach (MonoBehaviour m in UICommands.Ordered<MonoBehaviour>())
                {
                    RectTransform r = m.transform as RectTransform;
                    if (m is IPointerEnterHandler && r != null && UICommands.On(m) && r.GetScreenRect().Contains(t.position))
                        top = (IPointerEnterHandler)m;
                }
                if (top != null)
                    top.OnPointerEnter(new PointerEventData { pointerId = t.fingerId, position = t.position });
            }
        }
    }
}
