/*
 * Holds string constants that name analytics events and their sub-keys. SDKUtils passes Novice
 * together with NoviceFigth to U8SDKInterface.UMCollect, with a start or end label built from the
 * selected mission id. Being const, each value is copied into calling code at compile time, so a
 * changed value only takes effect once callers are rebuilt.
 */
using UnityEngine;

/// <summary>
/// 友盟打点配置
/// </summary>
public class UMCollectKey {
    public const string Novice = "Novice";
    public const string LoginEnter = "LoginEnter";
    public const string NoviceFigth = "NoviceFigth";
    public const string LookAd = "LookAd";//查看广告
    public const string GetCurrency = "GetCurrency";//获取星币
    public const string FirstPassLevelStar = "FirstPassLevelStar";//第一次过关星币数量
    public const string Star_0 = "Star_0";//角色等级
    public const string Star_1 = "Star_1";//角色等级
    public const string Star_2 = "Star_2";//角色等级
    public const string Star_3 = "Star_3";//角色等级
    public const string LengthOfTime = "LengthOfTime";//战斗节奏统计


    public const string Fight = "Fight";//战斗次数
    public const string PlotAnimation = "PlotAnimation";
    public const string PlotFight = "PlotFight";
    public const string MainScence = "MainScence";//游戏主界面
    public const string StoreShop = "StoreShop";//商店统计
    public const string ShopItem = "ShopItem";//商店购买的物品
    public const string GoldBill = "GoldBill";//账单汇总
    public const string Bill = "GoldBill";//消耗汇总
    public const string PassLevelTimes = "PassLevelTimes";//通关时间统计
    public const string FunctionalPractice = "FunctionalPractice";//功能练习关统计
    public const string Complete = "Complete";//关卡完成度统计
}
