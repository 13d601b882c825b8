/*
 * Static helpers for shared UI feedback: alert tips, one effect tip, one confirmation box,
 * particle effects placed by camera, gray and red text states, and flying goods. Each popup or
 * effect is loaded through ResMgr.InstantiateAsync and then held in a static field or list for
 * reuse. Because the load is asynchronous, the first call shows its content only when the load
 * completes. Alerts and goods objects are kept in lists and taken from the front. Particles are
 * parented under the camera tagged UIEffectCamera, which is looked up on first need and cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UIUtils
{
    /// <summary>
    /// ShowPopAlert takes alerts from index 0, and it adds each newly created alert here right
    /// after showing it.
    /// </summary>
    public static List<GameObject> alertPool;             //弹窗Pool
    /// <summary>
    /// One shared instance. It stays null until the first ShowPopEffect load completes, because it
    /// is assigned only in the load callback.
    /// </summary>
    private static EffectTipPopUp effectTipPopUp;              //带特效的弹窗
    private static ConfirmationPopUpWin confirmationPopUpWin;              //确认框

    private static List<GameObject> goodsObjPool;               //物品对象池
    /// <summary>
    /// Cached transform of the object tagged UIEffectCamera. Every particle effect is parented
    /// under it.
    /// </summary>
    private static Transform effectCamera;                      //特效相机
    /// <summary>
    /// Found by the name UICamera. It is used only to project the upgrade target's position.
    /// </summary>
    private static Transform uiCamera;                          //UI相机
    private static GameObject fireworksParticle;                //烟花粒子特效
    public static GameObject upGradeParticle;                    //升级粒子特效
    private static GameObject transferParticle;                  //转场粒子特效

    /// <summary>
    /// Time of the last accepted alert. It starts as DateTime.MinValue, so the first alert always
    /// passes the half-second check.
    /// </summary>
    private static DateTime lastClickTime;

    //弹出通知栏弹窗
    public static void ShowPopAlert(string des)
    {
        // Duration makes the gap absolute. Suppressed calls do not update lastClickTime, so with
        // alerts at 10.0s, 10.3s and 10.6s, the second is dropped and the third shows (0.6s after
        // 10.0s).
        TimeSpan ts = Singleton<TimeUtils>.Instance.GetCurrentTime().Subtract(lastClickTime).Duration();
        if (ts.TotalSeconds < 0.5)
        {
            return;
        }
        lastClickTime = Singleton<TimeUtils>.Instance.GetCurrentTime();

        if (alertPool == null)
        {
            alertPool = new List<GameObject>();
        }

        // Reuses the front pooled alert and removes it from the list while it is displayed.
        if (alertPool.Count > 0)
        {
            GameObject go = alertPool[0];
            alertPool.RemoveAt(0);
            go.SetActive(true);
            go.GetComponent<AlertTipPopUp>().ShowAlert(des);
        }
        else
        {
            // With no pooled alert, one is loaded under the tip panel, and the text appears only
            // when the load callback runs.
            Singleton<ResMgr>.Instance.InstantiateAsync("AlertTip", 
                (GameObject obj) =>
                {
                    AlertTipPopUp popUp = obj.GetComponent<AlertTipPopUp>();
                    if (popUp != null)
                    {
                        popUp.InitData();
                        popUp.ShowAlert(des);
                    }
                    // The new object joins the list even if it has no AlertTipPopUp component.
                    alertPool.Add(obj);
                },
                Singleton<WindowMgr>.Instance.TipPanel);
        }
    }

    public static void ShowPopEffect(string des, Transform transform = null)
    {
        if (effectTipPopUp == null)
        {
            Singleton<ResMgr>.Instance.InstantiateAsync("EffectTip",
                (GameObject obj) =>
                {
                    effectTipPopUp = obj.GetComponent<EffectTipPopUp>();
                    if (effectTipPopUp != null)
                    {
                        effectTipPopUp.InitData();
                        effectTipPopUp.ShowAlert(des, transform);
                    }
                },
                Singleton<WindowMgr>.Instance.TipPanel);
        }
        else
        {
            // Every later message goes to the same single instance.
            effectTipPopUp.ShowAlert(des, transform);
        }
    }

    //显示确认框
    public static void ShowConfirmationPopUpWin(string des, Action callBackOK, Action callBackCANCEL = null)
    {
        // As with the effect tip, the field is set only inside the load callback, so calls made
        // before that callback runs each start a load.
        if (confirmationPopUpWin == null)
        {
            Singleton<ResMgr>.Instance.InstantiateAsync("ConfirmationPopUpWin",
                (GameObject obj) =>
                {
                    confirmationPopUpWin = obj.GetComponent<ConfirmationPopUpWin>();
                    if (confirmationPopUpWin != null)
                    {
                        confirmationPopUpWin.InitData();
                        confirmationPopUpWin.OnShowConfirmationPopUpWin(des, callBackOK, callBackCANCEL);
                    }
                },
                Singleton<WindowMgr>.Instance.TipPanel);
        }
        else
        {
            // Later calls reuse the one window and pass it the new callbacks each time.
            confirmationPopUpWin.OnShowConfirmationPopUpWin(des, callBackOK, callBackCANCEL);
        }
    }

    //点击完成面板播放烟花特效
    public static void PlayFireworksParticle(Action callBackOK = null)
    {
        // The first call loads the effect under the effect camera and caches it. Later calls
        // reactivate the cached object, hand it the new callback and play it again.
        if (fireworksParticle == null)
        {
            if (effectCamera == null)
            {
                // FindGameObjectWithTag returns null when no object carries the tag, and then the
                // .transform access fails.
                effectCamera = GameObject.FindGameObjectWithTag("UIEffectCamera").transform;
            }
            Singleton<ResMgr>.Instance.InstantiateAsync("FireworksParticle", 
                (GameObject obj) =>
                {
                    fireworksParticle = obj;
                    ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();
                    FireworksParticle script = obj.GetComponent<FireworksParticle>();
                    script.SetCallBack(callBackOK);
                    particleSystem.Play();
                },
                effectCamera);
        }
        else
        {
            // The cached effect is activated before Play.
            fireworksParticle.SetActive(true);
            ParticleSystem particleSystem = fireworksParticle.GetComponent<ParticleSystem>();
            FireworksParticle script = fireworksParticle.GetComponent<FireworksParticle>();
            script.SetCallBack(callBackOK);
            particleSystem.Play();
        }
    }

    //播放资源升级粒子
    public static void PlayUpGradeParticle(Transform transform, Action callBackOK = null)
    {
        // uiCamera is looked up only in this branch. The else branch uses the value cached by the
        // first call.
        if (upGradeParticle == null)
        {
            if (effectCamera == null)
            {
                effectCamera = GameObject.FindGameObjectWithTag("UIEffectCamera").transform;
            }
            if (uiCamera == null)
            {
                uiCamera = GameObject.Find("UICamera").transform;
            }
            Singleton<ResMgr>.Instance.InstantiateAsync("UpgradeParticle",
                (GameObject obj) =>
                {
                    upGradeParticle = obj;
                    var viewportPos = effectCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);
                    // Projects the target through the UI camera, then maps that viewport point
                    // back to world space through the effect camera, so the effect lands over the
                    // UI element on screen. For example, viewport (0.5, 0.5, 10) becomes the point
                    // at screen centre, 10 units in front of the effect camera.
                    var viewportPos2 = uiCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);
                    var worldPos = effectCamera.GetComponent<Camera>().ViewportToWorldPoint(viewportPos2);
                    upGradeParticle.transform.position = worldPos;
                    ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();
                    UpGradeParticleScript script = obj.GetComponent<UpGradeParticleScript>();
                    script.SetCallBack(callBackOK);
                    particleSystem.Play();
                },
                effectCamera);
        }
        else
        {
            // Recomputed on every call because each call may pass a different target.
            var viewportPos = effectCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);
            var viewportPos2 = uiCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);
            var worldPos = effectCamera.GetComponent<Camera>().ViewportToWorldPoint(viewportPos2);
            upGradeParticle.transform.position = worldPos;
            upGradeParticle.SetActive(true);
            ParticleSystem particleSystem = upGradeParticle.GetComponent<ParticleSystem>();
            UpGradeParticleScript script = upGradeParticle.GetComponent<UpGradeParticleScript>();
            script.SetCallBack(callBackOK);
            particleSystem.Play();
        }
    }

    //播放转场粒子
    public static void PlayTransferParticle(Action callBackOK = null)
    {
        if (transferParticle == null)
        {
            if (effectCamera == null)
            {
                effectCamera = GameObject.FindGameObjectWithTag("UIEffectCamera").transform;
            }
            Singleton<ResMgr>.Instance.InstantiateAsync("TransferParticle",
                (GameObject obj) =>
                {
                    transferParticle = obj;
                    ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();
                    particleSystem.Play();
                },
                effectCamera);
        }
        else
        {
            transferParticle.SetActive(true);
            ParticleSystem particleSystem = transferParticle.GetComponent<ParticleSystem>();
            particleSystem.Play();
        }
    }

    //销毁转场粒子
    public static void DestroyTransferParticle(Action callBackOK = null)
    {
        if (transferParticle != null)
        {
            ParticleSystem particleSystem = transferParticle.GetComponent<ParticleSystem>();
            particleSystem.Stop();
            // After Destroy, Unity's overloaded == makes the field compare equal to null, so the
            // next PlayTransferParticle loads a fresh effect.
            GameObject.Destroy(transferParticle);
        }
    }

    /// <summary>
    /// Hides only the effect tip. Alerts and the confirmation window are left as they are.
    /// </summary>
    public static void HidePop()
    {
        if (effectTipPopUp != null)
        {
            effectTipPopUp.gameObject.SetActive(false);
        }
    }

    public static void SetRedOrWirte(Text text, bool enough)
    {
        if (enough)
        {
            text.color = Color.white;
        }
        else 
        {
            // The not-enough color is RGB 206, 49, 0, divided by 255 into the 0 to 1 range that
            // Color takes.
            text.color = new Color(206 / 255f, 49 / 255f, 0 / 255f);
        }
    }

    /// <summary>
    /// 设置变灰
    /// </summary>
    /// <param name="transform">目标transform</param>
    /// <param name="gray">变灰</param>
    /// <param name="includechild">是否包含子物体</param>
    public static void SetGray(Transform transform, bool gray, bool includechild = true) 
    {
        if (includechild)
        {
            // Includes the transform itself. The default GetComponentsInChildren overload skips
            // inactive children, so those are not grayed.
            Image[] images = transform.GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                UIExp.setGray(image, gray);
            }
            Text[] texts = transform.GetComponentsInChildren<Text>();
            foreach (Text text in texts)
            {
                UIExp.setGray(text, gray);
            }
        }
        else
        {
            // Only the Image and Text on this object are passed, and either GetComponent lookup
            // may return null.
            UIExp.setGray(transform.GetComponent<Image>(), gray);
            UIExp.setGray(transform.GetComponent<Text>(), gray);
        }
    }

    public static void GetGoods(int id, int num, Transform start, Transform target, float moveTime, Action callback = null)
    {
        if (goodsObjPool == null)
        {
            goodsObjPool = new List<GameObject>();
        }
        // Pooled objects are dequeued from the front. An object goes back to the pool when its
        // flight ends, and then the callback runs.
        if (goodsObjPool.Count > 0)
        {
            GameObject go = goodsObjPool[0];
            goodsObjPool.RemoveAt(0);
            GetGoods getGoods = go.GetComponent<GetGoods>();
            if (getGoods != null)
            {
                getGoods.OnGetGoods(id, num, start, target, moveTime, (Action)(() => { goodsObjPool.Add(go); callback?.Invoke(); }));
            }
        }
        else
        {
            // Loaded under the tip panel. The flight starts only when the load completes.
            Singleton<ResMgr>.Instance.InstantiateAsync("Goods",
                (GameObject obj) => {
                    GetGoods getGoods = obj.GetComponent<GetGoods>();
                    if (getGoods != null)
                    {
                        getGoods.InitData();
                        // Pooled only when a GetGoods component is found, and only once its flight
                        // ends, so a grant made during the flight gets an object of its own.
                        getGoods.OnGetGoods(id, num, start, target, moveTime, (Action)(() => { goodsObjPool.Add(obj); callback?.Invoke(); }));
                    }
                },
                Singleton<WindowMgr>.Instance.TipPanel);
        }
    }
}
