using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Thin wrapper over DOTween.
/// </summary>
public static class DTContorl
{
    /// <summary>
    /// Tweens a number from `from` to `to`, calling onUpdate with each value; the last value is `to`.
    /// </summary>
    public static Tweener DoToValue(float from, float to, float duration, Action<float> onUpdate, TweenCallback onComplete = null)
    {
        Tweener t = DOTween.To((float x) => onUpdate?.Invoke(x), from, to, duration);
        if (onComplete != null)
            t.OnComplete(onComplete);
        return t;
    }

    public static Tweener DoToValue(int from, int to, float duration, Action<int> onUpdate, TweenCallback onComplete = null)
    {
        Tweener t = DOTween.To((float x) => onUpdate?.Invoke((int)Math.Round(x)), from, to, duration);
        if (onComplete != null)
            t.OnComplete(onComplete);
        return t;
    }

    /// <summary>
    /// Moves the transform's world position. The trailing flag changes nothing.
    /// </summary>
    public static Tweener Move(Transform trans, Vector3 target, float duration, Action onComplete = null, bool flag = false)
    {
        Tweener t = trans.DOMove(target, duration);
        if (onComplete != null)
            t.OnComplete(() => onComplete());
        return t;
    }

    /// <summary>
    /// Tweens localScale. The trailing flag changes nothing, as in Move.
    /// </summary>
    public static Tweener Scale(Transform trans, Vector3 target, float duration, Action onComplete = null, bool flag = false)
    {
        Tweener t = trans.DOScale(target, duration);
        if (onComplete != null)
            t.OnComplete(() => onComplete());
        return t;
    }

    /// <summary>
    /// Walks the waypoints at a steady speed over duration.
    /// </summary>
    public static Tweener MovePath(Transform trans, Vector3[] path, float duration, Action onComplete)
    {
        Tweener t = trans.DOPath(path, duration).SetEase(Ease.Linear);
        if (onComplete != null)
            t.OnComplete(() => onComplete());
        return t;
    }

    public static void KillAll()
    {
        DOTween.KillAll();
    }

    public static void PauseAll()
    {
        DOTween.PauseAll();
    }

    public static void PlayAll()
    {
        DOTween.PlayAll();
    }
}
