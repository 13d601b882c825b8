// Stand-in for Unity's colliders and Physics.Raycast: only the members this game calls. Boxes are axis-aligned
// (rotation is ignored), placed at the transform's position and scaled by the scales up the hierarchy.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        protected Collider() { Live<Collider>.Add(this); }
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal static Vector3 LossyScale(Transform t)
        {
            Vector3 s = Vector3.one;
            for (; (Object)t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = LossyScale(transform);
                Vector3 sz = Vector3.Scale(m_Size, s);
                return new Bounds(transform.position + Vector3.Scale(m_Center, s),
                    new Vector3(Mathf.Abs(sz.x), Mathf.Abs(sz.y), Mathf.Abs(sz.z)));
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        protected Collider2D() { Live<Collider2D>.Add(this); }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>A flat box in the x-y plane at the transform's z.</summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Offset = Vector2.zero;
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Collider.LossyScale(transform);
                return new Bounds(transform.position + new Vector3(m_Offset.x * s.x, m_Offset.y * s.y, 0),
                    new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), 0));
            }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
        public Transform transform => (Object)m_Collider != null ? m_Collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);

        /// <summary>The nearest enabled 3D collider on an active object whose box the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            // Every live collider is tested whatever its layer, since there is no layer mask,
            // while Unity's default mask skips the Ignore Raycast layer.
            foreach (var c in Live<Collider>.All())
            {
                if (!c.enabled || !Live<Collider>.Active(c)) continue;
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { m_Collider = c, point = ray.GetPoint(d), distance = d };
                }
            }
            return (Object)hitInfo.m_Collider != null;
        }

        /// <summary>The nearest enabled 2D collider on an active object under the ray (for mouse messages).</summary>
        internal static Collider2D Raycast2D(Ray ray)
        {
            Collider2D hit = null;
            float best = float.PositiveInfinity;
            foreach (var c in Live<Collider2D>.All())
                if (c.enabled && Live<Collider2D>.Active(c) && c.bounds.IntersectRay(ray, out float d) && d < best) { best = d; hit = c; }
            return hit;
        }
    }
}
