// Stand-in for Unity's Transform and RectTransform: only the members this game calls. No rotation math:
// world position = parent position + local position scaled by the parent's world scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Vector3 m_LocalEuler;

        internal GameObject RootGO { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t.m_GO; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            // Below a placeholder, an index past the end first makes blank children named Child0,
            // Child1 and so on up to it (index 2 with no children makes three), so the call
            // succeeds where Unity throws.
            if (index >= m_Children.Count && index >= 0 && m_GO.m_Placeholder)
                while (m_Children.Count <= index) Engine.BlankChild(this, "Child" + m_Children.Count);
            // This throws ArgumentOutOfRangeException, where Unity throws UnityException with the
            // same message.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        /// <summary>Finds a descendant by a '/'-separated path of child names (inactive ones too); null when absent.
        /// Below a placeholder the missing part of the path is created.</summary>
        public Transform Find(string n) { return FindPath(n, true); }

        internal Transform FindPath(string n, bool create)
        {
            Transform t = this;
            foreach (var seg in n.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = null;
                // Find takes the first child of that name; a lookup (the host's paths) prefers an active one.
                foreach (var c in t.m_Children)
                    if (c.m_GO.name == seg && (next == null || !create && !next.m_GO.m_Active && c.m_GO.m_Active)) next = c;
                if (next == null)
                {
                    if (!create || !t.m_GO.m_Placeholder) return null;
                    next = Engine.BlankChild(t, seg);
                }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == null) p = null;   // a destroyed parent counts as none
            if (p == m_Parent && p != null) return;
            for (var a = p; a != null; a = a.m_Parent) if (a == this) return;
            bool before = m_GO.activeInHierarchy;
            Vector3 wp = position, ws = WorldScale, we = eulerAngles;
            int scene = RootGO.m_Scene;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this); else m_GO.m_Scene = scene;
            if (worldPositionStays)
            {
                position = wp;
                var ps = p == null ? new Vector3(1f, 1f, 1f) : p.WorldScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                eulerAngles = we;
            }
            bool after = m_GO.activeInHierarchy;
            if (before != after) Engine.HierarchyActiveChanged(m_GO, after);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place here, while in Unity a root's order among the
            // scene's roots changes too.
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Add(this);
        }

        internal Vector3 WorldScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                var p = m_Parent.WorldScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalEuler; } set { m_LocalEuler = value; } }

        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return m_LocalPosition;
                var pp = m_Parent.position; var s = m_Parent.WorldScale; var l = m_LocalPosition;
                return new Vector3(pp.x + l.x * s.x, pp.y + l.y * s.y, pp.z + l.z * s.z);
            }
            set
            {
                if (m_Parent == null) { m_LocalPosition = value; return; }
                var pp = m_Parent.position; var s = m_Parent.WorldScale;
                m_LocalPosition = new Vector3(Div(value.x - pp.x, s.x), Div(value.y - pp.y, s.y), Div(value.z - pp.z, s.z));
            }
        }

        public Vector3 eulerAngles
        {
            get
            {
                if (m_Parent == null) return m_LocalEuler;
                var p = m_Parent.eulerAngles;
                return new Vector3(p.x + m_LocalEuler.x, p.y + m_LocalEuler.y, p.z + m_LocalEuler.z);
            }
            set
            {
                if (m_Parent == null) { m_LocalEuler = value; return; }
                var p = m_Parent.eulerAngles;
                m_LocalEuler = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>Anchors are taken as one point at the parent's pivot: anchoredPosition is localPosition's x, y.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Rect rect
        {
            // The size is sizeDelta as is; Unity adds the span of the anchors over the parent
            // rect, so the two agree only when the anchors meet at one point.
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            m_SizeDelta = axis == Axis.Horizontal ? new Vector2(size, m_SizeDelta.y) : new Vector2(m_SizeDelta.x, size);
        }

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect; var p = position; var s = WorldScale;
            float x0 = p.x + r.x * s.x, x1 = p.x + (r.x + r.width) * s.x, y0 = p.y + r.y * s.y, y1 = p.y + (r.y + r.height) * s.y;
            fourCornersArray[0] = new Vector3(x0, y0, p.z);
            fourCornersArray[1] = new Vector3(x0, y1, p.z);
            fourCornersArray[2] = new Vector3(x1, y1, p.z);
            fourCornersArray[3] = new Vector3(x1, y0, p.z);
        }
    }
}
