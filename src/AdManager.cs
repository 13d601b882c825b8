/*
 * Routes rewarded-video, interstitial and banner ads through the U8SDKInterface singleton and
 * turns its callbacks back into game state. Awake points the SDK delegate fields at this object's
 * handlers, and ShowRewardAd stores a one-shot callback that either OnRewardResult or OnSkipReward
 * fires and then clears. A timer built up in Update throttles reward requests to one per 5
 * seconds. The bannerLoading, bannerShowing and winShowing flags match the SDK's asynchronous
 * banner events with window requests, so a banner that appears after its window has closed is shut
 * at once.
 */
using System;
using UnityEngine;

public class AdManager : SingletonMono<AdManager>
{
    /// <summary>
    /// Holds a one-shot callback. It is set to null right after it is invoked, so a later result or
    /// skip cannot deliver a second reward.
    /// </summary>
    private Action<bool> rewardCallBack;
    /// <summary>
    /// Each of these listeners is invoked once by its matching SDK handler and then set to null.
    /// </summary>
    private Action onRewardLoad;
    private Action onRewardShow;
    private Action onRewardSkip;
    private Action onRewardClose;
    private Action onRewardClick;
    private int[] popAdConfig;
    /// <summary>
    /// Seconds since the last accepted reward request. Awake sets it to 0, so a request in the
    /// first 5 seconds after startup is also ignored.
    /// </summary>
    float IntervalTime;
    bool bannerShowing;
    bool bannerLoading;
    bool winShowing;

    /// <summary>
    /// The handlers are assigned with =, not added, so they replace whatever was in those SDK
    /// delegate fields before.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        U8SDKInterface.Instance.OnRewardResult = this.OnRewardResult;
        U8SDKInterface.Instance.onClickReward = this.OnClickReward;
        U8SDKInterface.Instance.onCloseReward = this.OnCloseReward;
        U8SDKInterface.Instance.onLoadReward = this.OnLoadReward;
        U8SDKInterface.Instance.onShowReward = this.OnShowReward;
        U8SDKInterface.Instance.onSkipReward = this.OnSkipReward;

        U8SDKInterface.Instance.onBannerLoad = this.OnBannerLoad;
        U8SDKInterface.Instance.onBannerShow = this.OnBannerShow;
        U8SDKInterface.Instance.onBannerClose = this.OnBannerClose;
        IntervalTime = 0;
    }

    protected override void Update()
    {
        base.Update();
        IntervalTime += Time.deltaTime;
    }
    public void ShowRewardAd(Action<bool> action)
    {
        // A throttled request returns without ever calling action. For example, with IntervalTime
        // at 3.2 the caller gets no callback at all.
        if (IntervalTime < 5)
        {
            return;
        }
        IntervalTime = 0;
        // The loading window opens before the SDK call, and OnRewardResult closes it.
        Singleton<WindowMgr>.Instance.OpenWin("AdLoadWin");
        this.rewardCallBack = action;
        RewardVideoParam param = new RewardVideoParam();
        param.itemId = "1";
        param.itemCount = 1;
        U8SDKInterface.Instance.ShowRewardVideo(param);
    }


    private void OnRewardResult(RewardVideoParam data)
    {
        // The callback receives data.success. The loading window is then closed, and an alert is
        // shown only when the reward failed.
        rewardCallBack?.Invoke(data.success);
        rewardCallBack = null;
        AdLoadWin win = Singleton<WindowMgr>.Instance.GetWindow<AdLoadWin>("AdLoadWin");
        if (win != null)
        {
            win.close();
        }
        if (!data.success)
        {
            UIUtils.ShowPopAlert("广告加载失败");
        }
    }

    private void OnCloseReward()
    {
        onRewardClose?.Invoke();
        onRewardClose = null;
    }

    private void OnSkipReward()
    {
        onRewardSkip?.Invoke();
        onRewardSkip = null;
        // A skip counts as a failed reward. The callback is cleared here, so a result that arrives
        // later finds nothing to invoke.
        rewardCallBack?.Invoke(false);
        rewardCallBack = null;
    }

    private void OnShowReward()
    {
        onRewardShow?.Invoke();
        onRewardShow = null;
    }

    private void OnLoadReward()
    {
        onRewardLoad?.Invoke();
        onRewardLoad = null;
    }
    private void OnClickReward()
    {
        onRewardClick?.Invoke();
        onRewardClick = null;
    }
    public void ShowPopAd()
    {
        // Random.value lies in [0, 1], so about 70% of calls show a video ad and about 30% show a
        // pop ad.
        if (UnityEngine.Random.value > 0.3f)
        {
            U8SDKInterface.Instance.ShowVideoAd();
        }
        else
        {
            U8SDKInterface.Instance.ShowPopAd();
        }
    }

    public void ShowBanner(string winName)
    {
        // This is recorded before the early return, so OnBannerShow still knows a window wants the
        // banner.
        winShowing = true;
        // Prevents a second SDK request while a banner is pending or already visible.
        if (bannerLoading || bannerShowing) return;
        switch (SingletonMono<GamePlay>.Instance.ChannelId)
        {
            // Channels 0 and 2 never request a banner, but winShowing is still set.
            case 0:
            case 2:
                break;
            default:
                bannerLoading = true;
                U8SDKInterface.Instance.ShowBannerAd();
                break;
        }

    }

    public void CloseBanner()
    {
        winShowing = false;
        // A banner that is still loading is not closed here. OnBannerShow closes it later because
        // winShowing is now false.
        if (bannerShowing)
        {
            OnBannerClose();
            U8SDKInterface.Instance.CloseBannerAd();
        }
    }


    private void OnBannerLoad()
    {

    }

    /// <summary>
    /// Marks the banner as loaded and visible. If the window closed while it was loading, the
    /// banner is closed straight away.
    /// </summary>
    private void OnBannerShow()
    {
        bannerLoading = false;
        bannerShowing = true;
        if (!winShowing)
        {
            this.OnBannerClose();
            U8SDKInterface.Instance.CloseBannerAd();
        }
    }

    private void OnBannerClose()
    {
        // Only the flag is reset here. The callers make the SDK close call themselves.
        bannerShowing = false;
    }
}
