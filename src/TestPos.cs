/*
 * Logs whenever the ScrollRect scrolls, and every two seconds logs again and sets the content
 * height to 22.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPos : MonoBehaviour
{
    private RectTransform content;
    void Start()
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        content = scrollRect.content;
        scrollRect.onValueChanged.AddListener((Vector2 val) =>
        {
            Debug.Log("1111");
        });
    }
    private float t = 2;
    void Update()
    {
        t -= Time.deltaTime;
        if (t < 0)
        {
            Debug.Log("222");
            // Reset to 2 so the resize repeats every two seconds.
            t = 2;
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 22);
        }
    }
}
