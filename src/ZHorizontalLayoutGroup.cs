/*
 * Refresh starts a coroutine on this component. After waiting one frame, the coroutine turns each
 * active child off and on again, one child per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZHorizontalLayoutGroup : HorizontalLayoutGroup
{

    public void Refresh()
    {
        StartCoroutine(WaitRefresh());
    }

    /// <summary>
    /// 协程刷新自己
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitRefresh()
    {
        yield return null;

        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
                child.gameObject.SetActive(true);
                yield return null;
            }
        }
    }
}
