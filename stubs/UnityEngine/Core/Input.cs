// Stand-in for Unity's Input, Touch and Event (IMGUI): only the members this game calls. Input comes from the
// host's taps and drags (EngineInput): a tap is one touch that begins in one frame and ends in the next; a drag
// moves between them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Queue<Vector2[]> pending = new Queue<Vector2[]>();
        static Vector2[] gesture;   // the touch under way: it began at [0] and moves through the rest
        static int step;
        static Touch[] current = new Touch[0];
        static bool down, up;
        static Vector3 mouse;
        static readonly List<GameObject> pressed = new List<GameObject>();

        static Input()
        {
            Engine.BeforeUpdate += Step;
            Engine.Resetting += () =>
            {
                pending.Clear(); gesture = null; current = new Touch[0]; down = up = false; mouse = Vector3.zero; pressed.Clear();
                multiTouchEnabled = true;
            };
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= current.Length) throw new ArgumentException("Index out of bounds.");
            return current[index];
        }
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended;

        internal static void Enqueue(params Vector2[] points) { pending.Enqueue(points); }

        /// <summary>Start of a frame: a touch under way moves to its next point, or ends after its last (OnMouseUp
        /// to the objects that got OnMouseDown); an ended touch goes away; then the next queued touch begins
        /// (OnMouseDown to the objects whose colliders the main camera's ray meets, nearest 3D and nearest 2D,
        /// as Unity's mouse events).</summary>
        static void Step()
        {
            down = up = false;
            if (gesture != null && ++step < gesture.Length)
            {
                mouse = gesture[step];
                current = new[] { new Touch { fingerId = 0, position = gesture[step], phase = TouchPhase.Moved } };
                return;
            }
            if (gesture != null)
            {
                gesture = null;
                current = new[] { new Touch { fingerId = 0, position = current[0].position, phase = TouchPhase.Ended } };
                up = true;
                var targets = pressed.ToArray();
                pressed.Clear();
                foreach (var go in targets)
                    if (go != null) Engine.SendMessage(go, "OnMouseUp");
                return;
            }
            current = new Touch[0];
            if (pending.Count == 0) return;
            gesture = pending.Dequeue();
            step = 0;
            Vector2 p = gesture[0];
            mouse = p;
            current = new[] { new Touch { fingerId = 0, position = p, phase = TouchPhase.Began } };
            down = true;
            Ray ray = Camera.main.ScreenPointToRay(p);
            if (Physics.Raycast(ray, out RaycastHit hit)) pressed.Add(hit.collider.gameObject);
            var hit2D = Physics.Raycast2D(ray);
            if ((Object)hit2D != null && !pressed.Contains(hit2D.gameObject)) pressed.Add(hit2D.gameObject);
            foreach (var go in pressed.ToArray())
                if (go != null) Engine.SendMessage(go, "OnMouseDown");
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7, Layout = 8 }

    /// <summary>The IMGUI event: the frame's input event is MouseDown in a touch's first frame, MouseDrag while it
    /// moves, MouseUp when it ends; as in Unity, the GUI phase sends a Layout before it, then a Layout and a
    /// Repaint (FrameEvents). mousePosition has y growing downward.</summary>
    public sealed class Event
    {
        internal static EventType? sending;   // the event the GUI phase is sending
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public static Event current => new Event { type = sending ?? InputType(), mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };

        static EventType InputType()
        {
            if (Input.GetMouseButtonDown(0)) return EventType.MouseDown;
            if (Input.GetMouseButtonUp(0)) return EventType.MouseUp;
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved) return EventType.MouseDrag;
            return EventType.Layout;
        }

        /// <summary>The events OnGUI gets this frame, in order.</summary>
        internal static EventType[] FrameEvents()
        {
            var input = InputType();
            return input == EventType.Layout ? new[] { EventType.Layout, EventType.Repaint }
                : new[] { EventType.Layout, input, EventType.Layout, EventType.Repaint };
        }
    }

    /// <summary>Stand-in only, not Unity's API: the host's and the tests' way to touch the screen.</summary>
    public static class EngineInput
    {
        /// <summary>A tap at a screen point (pixels, origin bottom-left): it begins in the next frame and ends in the one after.</summary>
        public static void Tap(Vector2 screenPoint) { Input.Enqueue(screenPoint); }

        /// <summary>A tap on a world object: at the main camera's screen point of its collider's centre
        /// (or of its position when it has no enabled collider).</summary>
        public static void Tap(GameObject worldObject)
        {
            Vector3 p = worldObject.transform.position;
            var c = worldObject.GetComponent<Collider>();
            var c2 = worldObject.GetComponent<Collider2D>();
            if ((Object)c != null && c.enabled) p = c.bounds.center;
            else if ((Object)c2 != null && c2.enabled) p = c2.bounds.center;
            Tap((Vector2)Camera.main.WorldToScreenPoint(p));
        }

        /// <summary>A drag from one screen point to another: the touch begins at `from`, moves there in `steps`
        /// frames, then ends.</summary>
        public static void Drag(Vector2 from, Vector2 to, int steps = 5)
        {
            var points = new Vector2[steps + 1];
            for (int i = 0; i <= steps; i++) points[i] = from + (to - from) * ((float)i / steps);
            Input.Enqueue(points);
        }
    }
}
