// Stand-in for Unity's UnityEngine.EventSystems: only the members this game calls.
// EventSystem.RaycastAll hits the active, enabled Graphics with raycastTarget whose rect contains the
// screen point (through their root canvas's camera), topmost first: later in the hierarchy draws on top.
// Graphics on blank placeholder objects (missing prefab content) have no authored layout, so they are
// not hit: only UI that a test or run builds can cover a tap.
// ExecuteEvents sends an event to the enabled components of one object that implement the handler.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_All = new List<EventSystem>();
        static EventSystem() { Engine.Resetting += s_All.Clear; }

        protected EventSystem() { s_All.Add(this); }

        /// <summary>The first enabled event system on an active object; else the scene's "EventSystem"
        /// object (a placeholder when the scene has none).</summary>
        public static EventSystem current
        {
            get
            {
                s_All.RemoveAll(e => e == null);
                foreach (EventSystem e in s_All) if (e.isActiveAndEnabled) return e;
                GameObject go = Engine.SceneObject("EventSystem");
                EventSystem es = go.GetComponent<EventSystem>();
                return es != null ? es : go.AddComponent<EventSystem>();
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 p = eventData.position;
            var hits = new List<Graphic>();
            foreach (Graphic g in Graphic.All())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.gameObject.m_Placeholder) continue;
                RectTransform rt = g.transform as RectTransform;
                if (rt == null) continue;
                Canvas root = Canvas.Root(rt);
                if (RectTransformUtility.RectangleContainsScreenPoint(rt, p, root != null ? root.worldCamera : null)) hits.Add(g);
            }
            foreach (Graphic g in hits.OrderByDescending(h => DrawOrder(h.transform), OrderComparer.Instance))
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }

        // Sibling indices from the root down: a later sibling and a child draw over what comes before.
        static List<int> DrawOrder(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.m_Parent) path.Insert(0, t.m_Parent != null ? t.m_Parent.m_Children.IndexOf(t) : 0);
            return path;
        }

        sealed class OrderComparer : IComparer<List<int>>
        {
            public static readonly OrderComparer Instance = new OrderComparer();
            public int Compare(List<int> a, List<int> b)
            {
                for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
                return a.Count.CompareTo(b.Count);
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (handler, data) => handler.OnPointerClick((PointerEventData)data);

        /// <summary>Calls the function on every enabled component of target that implements T (an
        /// exception in a handler is logged, as Unity does); true when any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Engine.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
