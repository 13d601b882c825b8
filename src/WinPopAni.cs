using System;
using UnityEngine;

/// <summary>
/// Window pop animation: scales in when the object is enabled and scales out on Close.
/// It runs in Update rather than as a tween: entering a scene kills every tween (DTContorl.KillAll),
/// and a killed close would leave the window shown. A window shown again before its close has ended
/// pops in again and its close is dropped.
/// </summary>
public class WinPopAni : MonoBehaviour
{
    private const float ShowTime = 0.25f;
    private const float CloseTime = 0.15f;
    private const float SmallScale = 0.8f;

    private Vector3 normalScale;
    /// <summary>
    /// False skips the pop-in on the next enable only.
    /// </summary>
    private bool isPlayAni = true;
    private float elapsed, duration;
    private Action onClosed;

    void Awake()
    {
        normalScale = transform.localScale;
        EvtManager.Instance.AddListener(EvtName.OnWinShow, OnWinShow);
    }

    void OnDestroy()
    {
        EvtManager.Instance.RemoveListener(EvtName.OnWinShow, OnWinShow);
    }

    void OnWinShow(object[] data)
    {
        if (onClosed != null && name == (string)data[0]) OnEnable();
    }

    void OnEnable()
    {
        onClosed = null;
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
    /// Scales the window down, then restores its scale and calls onClosed.
    /// </summary>
    public void Close(Action onClosed)
    {
        this.onClosed = onClosed;
        elapsed = 0;
        duration = CloseTime;
        if (!isActiveAndEnabled) Finish();
    }

    void Update()
    {
        if (duration <= 0) return;
        elapsed += Time.deltaTime;
        float k = Mathf.Clamp01(elapsed / duration);
        transform.localScale = normalScale * (onClosed != null ? 1 - (1 - SmallScale) * k : SmallScale + (1 - SmallScale) * k);
        if (k >= 1) Finish();
    }

    void Finish()
    {
        duration = 0;
        transform.localScale = normalScale;
        var callBack = onClosed;
        onClosed = null;
        callBack?.Invoke();
    }
}
