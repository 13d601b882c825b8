/*
 * Pans a 2D orthographic camera by dragging, keeping the view inside a rectangle taken from a
 * BoxCollider2D. SetBounds must supply that rectangle before any panning happens. OnGUI turns each
 * drag event into a world-space delta and raises a flag, and Update applies the delta once and
 * clamps the position. FocusPoint centers on a point with the same clamp.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    BoxCollider2D MapBounds;
    Vector3 _min;
    Vector3 _max;

    void Awake()
    {
        
    }

    public void Start()
    {
        
    }

    public void SetBounds(BoxCollider2D boxCollider2D)
    {
        MapBounds = boxCollider2D;
        if (MapBounds != null)
        {
            _min = MapBounds.bounds.min;
            _max = MapBounds.bounds.max;
            first.x = transform.position.x;
            first.y = transform.position.y;
        }
    }


    Vector2 first = Vector2.zero;
    Vector2 second = Vector2.zero;
    Vector3 vecPos = Vector3.zero;
    bool IsNeedMove = false;
    public void OnGUI()
    {
        if (MapBounds == null)
        {
            return;
        }
        // A press on UI cancels any pending pan, so the map does not scroll under a window.
        if (Singleton<WindowMgr>.Instance.ClickOnUIIncludeGuide())
        {
            IsNeedMove = false;
            return;
        }
        if (Event.current.type == EventType.MouseDown)
        {
            first = Event.current.mousePosition;
        }

        if (Event.current.type == EventType.MouseDrag)
        {
            second = Event.current.mousePosition;
            Vector3 firstWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(first.x, first.y, 0));
            Vector3 secondWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(second.x, second.y, 0));
            vecPos = secondWorldPos - firstWorldPos;
            // Moving the start point forward makes each delta cover only the latest drag step, not
            // the whole drag.
            first = second;
            IsNeedMove = true;
        }
        // Layout and Repaint come after the drag in the same frame and leave the pending pan to
        // Update.
        else if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint)
        {
            IsNeedMove = false;
        }
    }

    public void Update()
    {
        if (!IsNeedMove)
        {
            return;
        }
        // Each drag step pans once; a finger held still sends no more drags.
        IsNeedMove = false;
        if (MapBounds != null)
        {
            float x = transform.position.x;
            float y = transform.position.y;
            // X is subtracted so the map follows the finger; y is added because GUI mouse
            // positions count y downward while ScreenToWorldPoint counts it upward.
            x -= vecPos.x;
            y += vecPos.y;

            // Half the view width, since orthographicSize is half the height; size 5 at 1920x1080
            // gives about 8.89.
            float width = Camera.main.orthographicSize * ((float)Screen.width / Screen.height);

            x = Mathf.Clamp(x, _min.x + width, _max.x - width);
            y = Mathf.Clamp(y, _min.y + Camera.main.orthographicSize, _max.y - Camera.main.orthographicSize);

            transform.position = new Vector3(x, y, transform.position.z);
        }
    }


    public void ResetPos()
    {
        transform.position = new Vector3(0, Camera.main.orthographicSize - 9.6f, -1);
    }

    public void FocusPoint(Vector2 pos)
    {
        float width = Camera.main.orthographicSize * ((float)Screen.width / Screen.height);

        // A point nearer than half a view to an edge is pulled inward, so it is no longer
        // centered.
        float x = Mathf.Clamp(pos.x, _min.x + width, _max.x - width);
        float y = Mathf.Clamp(pos.y, _min.y + Camera.main.orthographicSize, _max.y - Camera.main.orthographicSize);

        transform.position = new Vector3(x, y, transform.position.z);
    }
}
