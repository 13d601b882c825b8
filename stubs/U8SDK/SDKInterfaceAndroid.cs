// Stand-in for the channel SDK's native side (sign-in, ads, analytics, payment), which is a service
// that is not rebuilt. Login answers success for a local player; a rewarded video answers "watched to
// the end"; ads, agreements and analytics write one line each; Pay never completes a payment.
// Answers reach the game one frame later through U8SDKInterface's delegates.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The constructor calls Init, and each answer is queued with U8SDKCallback.Post, so it runs in a
/// later frame. With RewardFails set, a rewarded video sends only a failed result with the message
/// "no ad". Otherwise load and show fire, then a skip if RewardSkipped is set or else a successful
/// result carrying the requested item id and count, and close fires last. Logout, exit and
/// account-center calls and queries all return false, and the channel id is 0.
/// </summary>
public class SDKInterfaceAndroid : U8SDKInterface
{
    /// <summary>Set by a test: the next rewarded videos fail to load.</summary>
    public static bool RewardFails;
    /// <summary>Set by a test: the next rewarded videos are skipped before the end.</summary>
    public static bool RewardSkipped;

    public SDKInterfaceAndroid()
    {
        Init();
    }

    private static void Log(string line)
    {
        Debug.Log("[SDK] " + line);
    }

    private static void Later(System.Action answer)
    {
        U8SDKCallback.InitCallback().Post(answer);
    }

    public override int GetChannelId() { return 0; }

    public override void Login()
    {
        Log("Login");
        Later(() =>
        {
            U8LoginResult result = new U8LoginResult();
            result.isSuc = true;
            result.userID = "local";
            result.sdkUserID = "local";
            result.username = "local";
            result.sdkUsername = "local";
            result.token = "";
            OnLoginSuc?.Invoke(result);
        });
    }

    public override bool Logout() { return false; }
    public override bool ShowAccountCenter() { return false; }
    public override void SubmitGameData(U8ExtraGameData data) { Log("SubmitGameData"); }
    public override bool SDKExit() { return false; }

    public override void Pay(U8PayParams data)
    {
        Log("Pay " + data.productId + ": payments are not available");
    }

    public override bool IsSupportExit() { return false; }
    public override bool IsSupportAccountCenter() { return false; }
    public override bool IsSupportLogout() { return false; }

    public override void ShowRewardVideo(RewardVideoParam data)
    {
        Log("ShowRewardVideo " + data.itemId);
        Later(() =>
        {
            if (RewardFails)
            {
                OnRewardResult?.Invoke(new RewardVideoParam { success = false, itemId = data.itemId, itemCount = data.itemCount, message = "no ad" });
                return;
            }
            onLoadReward?.Invoke();
            onShowReward?.Invoke();
            if (RewardSkipped)
                onSkipReward?.Invoke();
            else
                OnRewardResult?.Invoke(new RewardVideoParam { success = true, itemId = data.itemId, itemCount = data.itemCount, message = "" });
            onCloseReward?.Invoke();
        });
    }

    public override void UMCollect(string name, string key, string value) { Log("UMCollect " + name + " " + key + "=" + value); }

    public override void UMPlusGame(string name, Dictionary<string, string> data)
    {
        List<string> pairs = new List<string>();
        if (data != null)
            foreach (var item in data) pairs.Add(item.Key + "=" + item.Value);
        Log("UMPlusGame " + name + " " + string.Join(",", pairs));
    }

    public override void UMRegister(string method, string userID, bool isSuccess) { Log("UMRegister " + method + " " + userID + " " + isSuccess); }
    public override void UMLogin(string method, bool isSuccess) { Log("UMLogin " + method + " " + isSuccess); }

    public override void UMBuy(string buyType, string targetID, string targetName, string targetCount, string isVCurrency, string currency, string amount, string currencyName, bool isSuccess)
    {
        Log("UMBuy " + buyType + " " + targetID + " " + targetName + " " + targetCount + " " + currency + " " + amount + " " + isSuccess);
    }

    public override void UMEnterGame(string serverID, string serverName, string roleID, string roleName, string roleLevel, bool isSuccess)
    {
        Log("UMEnterGame " + serverID + " " + roleID + " " + isSuccess);
    }

    public override void UMTask(string TaskID, string TaskType, string TaskName, string TaskLevel, string TaskDesc, bool IsSuccess)
    {
        Log("UMTask " + TaskID + " " + TaskType + " " + TaskName + " " + IsSuccess);
    }

    public override void ShowPrivacy() { Log("ShowPrivacy"); }
    public override void ShowUserAgreement() { Log("ShowUserAgreement"); }
    public override void ShowPopAd() { Log("ShowPopAd"); }
    public override void ShowVideoAd() { Log("ShowVideoAd"); }
    public override void ShowNativePopAd() { Log("ShowNativePopAd"); }
    public override void ShowBannerAd() { Log("ShowBannerAd"); }
    public override void CloseBannerAd() { Log("CloseBannerAd"); }
    public override void ShowSplashAd() { Log("ShowSplashAd"); }
    public override void SuperFallow() { Log("SuperFallow"); }
}
