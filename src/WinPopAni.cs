using System;
using UnityEngine;

/// <summary>
/// Window pop animation: scales in when the object is enabled. Close calls its callback at once,
/// so a window's OnHide always runs before it can be shown again.
/// It runs in Update rather than as a tween: entering a scene kills every tween (DTContorl.KillAll),
/// and a killed pop-in would leave the window small.
/// </summary>
public class WinPopAni : MonoBehaviour
{
    private const float ShowTime = 0.25f;
    private const float SmallScale = 0.8f;

    private Vector3 normalScale;
    /// <summary>
    /// False skips the pop-in on the next enable only.
    /// </summary>
    private bool isPlayAni = true;
    private float elapsed, duration;

    void Awake()
    {
        normalScale = transform.localScale;
    }

    void OnEnable()
    {
        elapsed = 0;
        duration = isPlayAni ? ShowTime : 0;
        isPlayAni = true;
        transform.localScale = normalScale * (duration > 0 ? SmallScale : 1);
    }

    public void SetIsPlayAni(bool play)
    {
        isPlayAni = play;
    }

    /// <summary>
    /// Calls onClosed, which hides the window; OnEnable restores its scale on the next show.
    /// </summary>
    public void Close(Action onClosed)
    {
        onClosed?.Invoke();
    }

    void Update()
    {
        if (duration <= 0) return;
        elapsed += Time.deltaTime;
        float k = Mathf.Clamp01(elapsed / duration);
        transform.localScale = normalScale * (SmallScale + (1 - SmallScale) * k);
        if (k >= 1) duration = 0;
    }
}
