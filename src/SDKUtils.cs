using System.Collections.Generic;

/// <summary>
/// One dictionary is reused for every event, so each method clears it first; otherwise Add would
/// throw on the keys left by the previous event.
/// </summary>
public class SDKUtils : Singleton<SDKUtils> {

    Dictionary<string, string> plusGameData;//SDK埋点
    public void UMCollectItemUse(int id, int amount, int levelId = 0)//物品消耗埋点
    {
        if (plusGameData == null)
            plusGameData = new Dictionary<string, string>();
        else
            plusGameData.Clear();

        plusGameData.Add("game_item", id.ToString());//物品名称	Int	是
        plusGameData.Add("game_amount", amount.ToString());//物品数量	Int	是
        plusGameData.Add("game_coin", amount.ToString());//所消耗星薪类型	String	是
        plusGameData.Add("game_level", levelId.ToString());//关卡id	String	是
        plusGameData.Add("game_user_level", "1");//	关卡版本	String	是
        // Every value reaches the SDK as a string made with ToString.
        U8SDKInterface.Instance.UMPlusGame("um_plus_game_use", plusGameData);
    }

    public void UMCollectItemBuy(int id, int amount, int price = 0)//物品购买和埋点
    {
        if (plusGameData == null)
            plusGameData = new Dictionary<string, string>();
        else
            plusGameData.Clear();

        plusGameData.Add("game_item", id.ToString());//物品名称	Int	是
        plusGameData.Add("game_amount", amount.ToString());//物品数量	Int	是
        plusGameData.Add("game_coin", price.ToString());//所消耗星薪类型	String	是
        plusGameData.Add("game_level", "1001");//关卡id	String	是
        plusGameData.Add("game_user_level", "1");//	关卡版本	String	是
        U8SDKInterface.Instance.UMPlusGame("um_plus_game_buy", plusGameData);
    }

    /// <summary>
    /// Status 0 is reported as a fight start and any other value as a fight end. The level id comes
    /// from the currently selected mission, not from a parameter.
    /// </summary>
    public void UMCollectMission(int status, int duration)
    {
        if (plusGameData == null)
            plusGameData = new Dictionary<string, string>();
        else
            plusGameData.Clear();

        var missionId = Singleton<MissionComponent>.Instance.SelectMission.ToString();
        plusGameData.Add("game_level", missionId);//关卡id	String	是
        plusGameData.Add("game_status", status.ToString());//关卡状态	String	是
        plusGameData.Add("game_duration", duration.ToString());//耗时	Int	否
        plusGameData.Add("game_user_level", "1");//	关卡版本	String	是
        U8SDKInterface.Instance.UMPlusGame("um_plus_game_level", plusGameData);

        if(status == 0)
            U8SDKInterface.Instance.UMCollect(UMCollectKey.Novice, UMCollectKey.NoviceFigth, string.Format("战斗开始_{0}", missionId));
        else
            U8SDKInterface.Instance.UMCollect(UMCollectKey.Novice, UMCollectKey.NoviceFigth, string.Format("战斗结束_{0}", missionId));
    }
}
