/*
 * Defines the abstract bridge to a native SDK. Game code calls its abstract methods for login,
 * payment, events, legal pages and ads. The platform implementation reports back through the
 * public delegate fields, which subscribers such as AdManager assign. Instance is created lazily
 * as SDKInterfaceAndroid. U8PayParams, U8LoginResult and RewardVideoParam are plain property bags
 * passed across this bridge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class U8SDKInterface
{

    /// <summary>
    /// Each delegate type backs exactly one callback field below.
    /// </summary>
    public delegate void LoginSucHandler(U8LoginResult data);
    public delegate void LogoutHandler();
    public delegate void ShowRewardResult(RewardVideoParam data);
    public delegate void OnSkipReward();
    public delegate void OnCloseReward();
    public delegate void OnShowReward();
    public delegate void OnClickReward();
    public delegate void OnLoadReward();
    public delegate void OnInitSuc();
    public delegate void OnAdInitResult(string result);

    //banner
    public delegate void OnBannerLoad();
    public delegate void OnBannerShow();
    public delegate void OnBannerClose();

    /// <summary>
    /// Holds the single shared object, which only the Instance getter sets.
    /// </summary>
    private static U8SDKInterface _instance;
    public U8SDKInterface.OnInitSuc onInitSuc;

    public U8SDKInterface.LoginSucHandler OnLoginSuc;
    public U8SDKInterface.LogoutHandler OnLogout;
    /// <summary>
    /// These are single delegate fields. AdManager assigns them with =, so the latest assignment
    /// replaces any earlier handler.
    /// </summary>
    public U8SDKInterface.ShowRewardResult OnRewardResult;

    public U8SDKInterface.OnCloseReward onCloseReward;
    public U8SDKInterface.OnSkipReward onSkipReward;
    public U8SDKInterface.OnShowReward onShowReward;
    public U8SDKInterface.OnLoadReward onLoadReward;
    public U8SDKInterface.OnClickReward onClickReward;

    public U8SDKInterface.OnBannerLoad onBannerLoad;
    public U8SDKInterface.OnBannerShow onBannerShow;
    public U8SDKInterface.OnBannerClose onBannerClose;
    public U8SDKInterface.OnAdInitResult onAdInitResult;

    public static U8SDKInterface Instance
    {
        // Created on first access and reused afterwards. It is always the Android implementation.
        get
        {
            if (_instance == null)
            {
                _instance = new SDKInterfaceAndroid();
            }
            return _instance;


        }
    }

    public virtual void Init()
    {
        // An override that skips base.Init leaves U8SDKCallback.InitCallback uncalled.
        U8SDKCallback.InitCallback();
    }


    public abstract int GetChannelId();

    public abstract void Login();

    public abstract bool Logout();

    public abstract bool ShowAccountCenter();

    public abstract void SubmitGameData(U8ExtraGameData data);

    public abstract bool SDKExit();


    public abstract void Pay(U8PayParams data);

    public abstract bool IsSupportExit();

    public abstract bool IsSupportAccountCenter();

    public abstract bool IsSupportLogout();

    //-------------reward start
    public abstract void ShowRewardVideo(RewardVideoParam data);

    //-------------reward end

    //-------------event start
    public abstract void UMCollect(string name, string key, string value);
    public abstract void UMPlusGame(string name, Dictionary<string, string> data);
    public abstract void UMRegister(string method, string userID, bool isSuccess);
    public abstract void UMLogin(String method, bool isSuccess);
    public abstract void UMBuy(string buyType, string targetID, string targetName, string targetCount, string isVCurrency, string currency, string amount, string currencyName, bool isSuccess);
    public abstract void UMEnterGame(string serverID, string serverName, string roleID, string roleName, string roleLevel, bool isSuccess);
    public abstract void UMTask(string TaskID, string TaskType, string TaskName, string TaskLevel, string TaskDesc, bool IsSuccess);
    //-------------event end

    //------用户协议和隐私政策
    public abstract void ShowPrivacy();
    public abstract void ShowUserAgreement();

    //------广告
    public abstract void ShowPopAd();
    public abstract void ShowVideoAd();
    public abstract void ShowNativePopAd();
    public abstract void ShowBannerAd();
    public abstract void CloseBannerAd();
    public abstract void ShowSplashAd();

    //--------超链接
    public abstract void SuperFallow();
}

public class U8PayParams
{
    /// <summary>
    /// A mutable property bag passed to Pay. Prices and counts are ints, and the server and role
    /// fields are strings.
    /// </summary>
    public string productId { get; set; }
    public string productName { get; set; }
    public string productDesc { get; set; }
    public int price { get; set; }
    public int buyNum { get; set; }
    public int coinNum { get; set; }
    public string serverId { get; set; }
    public string serverName { get; set; }
    public string roleId { get; set; }
    public string roleName { get; set; }
    public int roleLevel { get; set; }
    public string payNotifyUrl { get; set; }
    public string vip { get; set; }
    public string extension { get; set; }
}

//登陆数据
public class U8LoginResult
{
    /// <summary>
    /// These flags arrive with the rest of the object through OnLoginSuc.
    /// </summary>
    public bool isSuc { get; set; }
    public bool isSwitchAccount { get; set; }
    public string userID { get; set; }

    /**
     * 接入SDK的标记字段，如果有，则为SDK用户的唯一uid（如果有使用渠道自己的登录模块建
     * 议传此值）
     */
    public string sdkUserID { get; set; }

    /* 用户名 */
    public string username { get; set; }
    /* 渠道SDK的用户名 */
    public string sdkUsername { get; set; }
    /* 用户的token */
    public string token { get; set; }
}


/// <summary>
/// The same type goes out with ShowRewardVideo and comes back in OnRewardResult. AdManager sends
/// itemId "1" and itemCount 1, and reads only success.
/// </summary>
public class RewardVideoParam
{

    /**
     * 是否成功获取到奖励
     */
    public bool success { get; set; }
    /**
     * 游戏关联的奖励ID
     */
    public string itemId { get; set; }

    /**
     * 激励视频对应的奖励个数
     */
    public int itemCount { get; set; }

    /**
     * 错误信息
     */
    public string message { get; set; }
}
