// Stand-in for Unity's Canvas and RectTransformUtility: only the members this game calls.
// A root canvas works as Unity's "Screen Space - Camera" mode: whenever its camera is asked for, it is
// placed planeDistance in front of its camera, sized to the screen (Screen.width x Screen.height) and
// scaled so that one canvas unit shows as one screen pixel through that camera. Its camera is the scene's
// "UICamera" (a placeholder when the scene has none) unless one is set.

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Camera m_WorldCamera;
        [SerializeField] internal float m_PlaneDistance = 100f;

        public Camera worldCamera
        {
            get
            {
                if (m_WorldCamera == null)
                {
                    GameObject go = Engine.SceneObject("UICamera");
                    m_WorldCamera = go.GetComponent<Camera>();
                    if (m_WorldCamera == null) m_WorldCamera = go.AddComponent<Camera>();
                }
                Drive();
                return m_WorldCamera;
            }
            set { m_WorldCamera = value; Drive(); }
        }

        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; Drive(); } }

        /// <summary>The outermost canvas above t (itself included), or null.</summary>
        internal static Canvas Root(Transform t)
        {
            Canvas root = null;
            for (Canvas c = t.GetComponentInParent<Canvas>(); c != null; )
            {
                root = c;
                Transform p = c.transform.parent;
                c = p != null ? p.GetComponentInParent<Canvas>() : null;
            }
            return root;
        }

        /// <summary>Places a root canvas in front of its camera (once it has one).</summary>
        internal void Drive()
        {
            if (m_WorldCamera == null || Root(transform) != this) return;
            float w = Screen.width, h = Screen.height;
            Vector3 center = m_WorldCamera.ScreenToWorldPoint(new Vector3(w / 2f, h / 2f, m_PlaneDistance));
            Vector3 right = m_WorldCamera.ScreenToWorldPoint(new Vector3(w / 2f + 1f, h / 2f, m_PlaneDistance));
            float dx = right.x - center.x, dy = right.y - center.y, dz = right.z - center.z;
            float s = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (!(s > 0f)) return;
            transform.position = center;
            transform.localScale = new Vector3(s, s, s);
            if (transform is RectTransform rt) rt.sizeDelta = new Vector2(w, h);
        }
    }

    /// <summary>Screen and rect conversions. A null camera means screen pixels are world units (overlay).</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

        /// <summary>The screen point in the rect's local space, found from where the rect's corners show
        /// on screen through the camera.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Canvas root = Canvas.Root(rect);
            if (root != null) root.Drive();
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 s0 = WorldToScreenPoint(cam, corners[0]), s1 = WorldToScreenPoint(cam, corners[1]), s3 = WorldToScreenPoint(cam, corners[3]);
            Rect r = rect.rect;
            localPoint = new Vector2(Along(screenPoint, s0, s3, r.x, r.width, true), Along(screenPoint, s0, s1, r.y, r.height, false));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p);
            Rect r = rect.rect;
            return p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
        }

        // Position of p along the screen edge from o to e, as a local coordinate from min over size. An
        // edge of no length (an empty rect) counts screen pixels as local units.
        static float Along(Vector2 p, Vector2 o, Vector2 e, float min, float size, bool isX)
        {
            float dx = e.x - o.x, dy = e.y - o.y, len2 = dx * dx + dy * dy;
            if (len2 <= 0f) return min + (isX ? p.x - o.x : p.y - o.y);
            return min + ((p.x - o.x) * dx + (p.y - o.y) * dy) / len2 * size;
        }
    }
}
