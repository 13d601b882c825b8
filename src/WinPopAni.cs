using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Window pop animation: scales in when the object is enabled and scales out on Close.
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

    void Awake()
    {
        normalScale = transform.localScale;
    }

    void OnEnable()
    {
        transform.DOKill();
        if (!isPlayAni)
        {
            isPlayAni = true;
            transform.localScale = normalScale;
            return;
        }
        transform.localScale = normalScale * SmallScale;
        transform.DOScale(normalScale, ShowTime).SetEase(Ease.OutBack);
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
        transform.DOKill();
        transform.DOScale(normalScale * SmallScale, CloseTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            transform.localScale = normalScale;
            onClosed?.Invoke();
        });
    }
}
