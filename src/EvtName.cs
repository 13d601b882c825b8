/// <summary>
/// Values follow declaration order, so insert new events at the end if numeric values are stored or
/// compared.
/// </summary>
public enum EvtName
{
    OnWinShow,                  //窗口显示
    OnWinHide,                  //窗口隐藏
    LoadingEnd,                 //Loading结束
    OnFoodSell,                 //食物的配置表和图鉴关联
    OnGuestGoIn,                //客人出餐厅，签到界面关联
    OnGuestLeave,
    OnFoodBad,                  //食物制作失败。暴击卡关联
    OnFoodLose,                  //食物打翻 暴击卡关联
    OnUseRecoverItem,            //回体道具关联坐下按钮
    UpdateContinue,              //检测更新

    OnReLive,                   //复活三个界面的复活

    OnFightEnd,                 //战斗结束

    OnCurrencyUpdate,          //货币更新
    MakePlotFood,               //剧情展示制作菜式
    OnPlotDialogEnd,            //剧情对话结束
    OnPlotRoleLeave,            //剧情角色离开
    OnPlotRoleStand,            //剧情角色站立
    OnPlotDialgAgin,            //剧情对话复读
    OnPlotEnd,                  //剧情结束

    OnUpGradeUpdate,            //资源升级更新

    OnSelectRoleId,             //选择角色
    OnSelectPlot,               //选择劇情

    OnReceivedMainTaskReward,   //领取主任务奖励
    OnReceivedDailyTaskReward,  //领取每日任务奖励

    OnSelectStoreItem,          //选择商品
    OnNeedLoaded,               //基础界面加载完成

    OnGetGoods,                 //拿到货物
    OnTriggleRedPoint,          //触发红点事件
    OnGuideHide,                //新手引导 隐藏
    OnCompleteTask,             //任务完成
    OnUnLockChapter,            //解锁章节   

    FirstPlayChanged,           //第一次玩法  

    OnDialogBack,               //返回对话
    OnItemChanged,              //物品数量改变
    OnUpdateAllDailyTask,       //更新所有每日任务
}
