// Stand-in for Unity's Camera and Screen: only the members this game calls. The screen is 1080 x 1920;
// cameras look along +z (no rotation); orthographic and perspective projections are both mapped.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        /// <summary>
        /// Always the whole screen here, unlike Unity, where it leaves out a device's notches and
        /// rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// Only stored here: setting it has no effect, while Unity passes it on to the device's
        /// screen dimming.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClip = 0.3f;
        [SerializeField] float m_FarClip = 1000f;

        public Camera() { Live<Camera>.Add(this); }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }
        public float farClipPlane { get => m_FarClip; set => m_FarClip = value; }
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged "MainCamera" on an active object; else a placeholder scene
        /// object "Main Camera" (orthographic, size 9.6, at z = -10).</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Live<Camera>.All())
                    if (c.enabled && Live<Camera>.Active(c) && c.gameObject.tag == "MainCamera") return c;
                int before = Live<Camera>.Count;
                var go = Engine.SceneObject("Main Camera", "MainCamera");
                var cam = go.GetComponent<Camera>();
                if ((Object)cam == null) cam = go.AddComponent<Camera>();
                if (Array.IndexOf(Live<Camera>.All(), cam) >= before)
                {
                    cam.orthographic = true;
                    cam.orthographicSize = 9.6f;
                    var p = go.transform.position;
                    go.transform.position = new Vector3(p.x, p.y, -10f);
                }
                return cam;
            }
        }

        // Half the view's height and width in world units at the given depth in front of the camera.
        float HalfHeight(float depth) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 rel = position - transform.position;
            float hh = HalfHeight(rel.z), hw = hh * aspect;
            if (hh == 0) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, rel.z);
            return new Vector3((rel.x / hw + 1) * 0.5f * Screen.width, (rel.y / hh + 1) * 0.5f * Screen.height, rel.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * hw, c.y + (position.y / Screen.height * 2 - 1) * hh, c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), Vector3.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f)) - transform.position);
        }
    }
}
