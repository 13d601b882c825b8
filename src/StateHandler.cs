/*
 * Serializable data for switching scene objects between states. StatusCell shows or hides one
 * target and may place it, and ChildStatus groups cells with a time value. AlphaTransition fades a
 * sprite's alpha with a DOTween tween that can be paused, resumed or killed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class StatusCell
{
    /// <summary>
    /// A z of -1000 means no position is set; Enter moves the target only when z differs.
    /// </summary>
    public Vector3 pos = new Vector3(0, 0, -1000);
    public GameObject target;
    public bool active;

    public bool savePos;
    public void Enter(KitchenControl control)
    {
        if (target == null || control.LevelShow(target) == false)
        {
            return;
        }
        target.SetActive(active);
        if (active && pos.z != -1000)
        {
            target.transform.localPosition = pos;
        }
    }
}

[Serializable]
public class ChildStatus
{
    public List<StatusCell> cells;
    public float atchTime;
}

[Serializable]
public class AlphaTransition
{
    public SpriteRenderer sp;
    public float start;
    public float end=1;
    Tween tween;

    public void Start(float dur)
    {
        if (sp == null)
        {
            return;
        }
        Color c = sp.color;
        c.a = start;
        sp.color = c;
        c.a = end;
        tween= sp.DOColor(c, dur);
    }

    public void Stop()
    {
        if (tween != null)
        {
            // Kill(false) stops the tween without jumping to its end, so alpha stays where it was.
            tween.Kill(false);
        }
    }
    
    public void Pause()
    {
        if (tween != null)
        {
            tween.Pause();
        }
    }
    
    public void Resume()
    {
        if (tween != null)
        {
            tween.Play();
        }
    }
}
