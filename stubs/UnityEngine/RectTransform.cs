// Stand-in for the Unity engine's RectTransform (no engine here): a UI rectangle placed by anchors on its parent's rect; a root canvas is the whole screen.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get
            {
                float s;
                Rect r = GetScreenRect(out s);
                return new Rect(-pivot.x * r.width / s, -pivot.y * r.height / s, r.width / s, r.height / s);
            }
        }

        public Rect GetScreenRect()
        {
            float s;
            return GetScreenRect(out s);
        }

        /// <summary>
        /// Only anchors, pivot, size and anchored position place the rect on screen; unlike Unity,
        /// the element's own local scale and rotation are ignored.
        /// </summary>
        Rect GetScreenRect(out float scale)
        {
            RectTransform p = parent as RectTransform;
            if (p == null)
            {
                Canvas c = GetComponent<Canvas>();
                scale = c ? c.scaleFactor : 1;
                return new Rect(0, 0, Screen.width, Screen.height);
            }
            Rect pr = p.GetScreenRect(out scale);
            float x0 = pr.x + anchorMin.x * pr.width, x1 = pr.x + anchorMax.x * pr.width;
            float y0 = pr.y + anchorMin.y * pr.height, y1 = pr.y + anchorMax.y * pr.height;
            float w = x1 - x0 + sizeDelta.x * scale, h = y1 - y0 + sizeDelta.y * scale;
            float px = x0 + (x1 - x0) * pivot.x + anchoredPosition.x * scale;
            float py = y0 + (y1 - y0) * pivot.y + anchoredPosition.y * scale;
            return new Rect(px - pivot.x * w, py - pivot.y * h, w, h);
        }
    }
}
