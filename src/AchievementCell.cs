/*
 * Renders one main-task achievement row in a recycled scroll list and lets the player claim its
 * reward. OnShow stores the row index and fills the row from TaskComponent.mainTask. The title,
 * description and reward icon are looked up through the task, string and item config managers. A
 * click on the claim button marks the task received, redraws the row from the same index, then
 * fires the red-point event.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementCell : ZScrollCell
{
    Image imgBg01;//头图
    Image imgBg02;//头图

    GameObject objReceived;
    Image imgComplete;
    Text txtReceived;

    GameObject objNotReached;
    Image imgRewardBg;
    Image imgRewardIcon;
    Text txtNum;
    Button btnReceive;
    Image imgRedPoint;
    Image imgProgressBg;
    Image imgProgress;
    Text txtProgress;

    Text txtAchievementTitle;
    Text txtAchievementDescribe;
    Image imgIcon;

    /// <summary>
    /// Index into TaskComponent.mainTask for the row currently bound; kept so the click handler and
    /// redraws read the same task that OnShow last set.
    /// </summary>
    int taskIndex;

    protected override void CacheComponents()
    {
        base.CacheComponents();

        imgBg01 = transform.Find("imgBg01").GetComponent<Image>();
        imgBg02 = transform.Find("imgBg02").GetComponent<Image>();

        objReceived = transform.Find("objReceived").gameObject;
        imgComplete = transform.Find("objReceived/imgComplete").GetComponent<Image>();
        txtReceived = transform.Find("objReceived/txtReceived").GetComponent<Text>();

        objNotReached = transform.Find("objNotReached").gameObject;
        imgRewardBg = transform.Find("objNotReached/imgRewardBg").GetComponent<Image>();
        imgRewardIcon = transform.Find("objNotReached/imgRewardBg/imgRewardIcon").GetComponent<Image>();
        txtNum = transform.Find("objNotReached/imgRewardBg/txtNum").GetComponent<Text>();
        btnReceive = transform.Find("objNotReached/btnReceive").GetComponent<Button>();
        // The handler reads taskIndex at click time, so it acts on whichever row the cell was last
        // shown for.
        btnReceive.onClick.AddListener(OnClickReceive);
        imgRedPoint = transform.Find("objNotReached/btnReceive/imgRedPoint").GetComponent<Image>();
        imgProgressBg = transform.Find("objNotReached/imgProgressBg").GetComponent<Image>();
        imgProgress = transform.Find("objNotReached/imgProgress").GetComponent<Image>();
        txtProgress = transform.Find("objNotReached/txtProgress").GetComponent<Text>();

        txtAchievementTitle = transform.Find("txtAchievementTitle").GetComponent<Text>();
        txtAchievementDescribe = transform.Find("txtAchievementDescribe").GetComponent<Text>();
        imgIcon = transform.Find("imgIcon").GetComponent<Image>();
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        taskIndex = idx;
        initData(idx);
    }

    void OnReceivedMainTaskReward(params object[] data)
    {
        initData(taskIndex);
    }

    void initData(int idx)
    {
        var taskInfo =Singleton<TaskComponent>.Instance.mainTask[idx];
        var config = Singleton<TaskConfMgr>.Instance.GetModel(taskInfo.id);
        txtAchievementTitle.text = Singleton<StringConfMgr>.Instance.GetLanguage(config.name);
        txtAchievementDescribe.text = Singleton<StringConfMgr>.Instance.GetLanguage(config.des, config.num);
        txtNum.text = config.rewardnum.ToString();
        var rewardConfig = Singleton<ItemConfMgr>.Instance.GetModel(config.reward);
        UIExp.setSprite(imgRewardIcon, rewardConfig.icon);
        txtProgress.text = string.Format("{0}/{1}", taskInfo.num, config.num);
        // The cast to float avoids integer division: 3 of 10 gives the label "3/10" and a fill of
        // 0.3, where int division would give 0 for any count under the target.
        imgProgress.fillAmount = (float)taskInfo.num / config.num;

        // There are three states. An already received task shows only the received panel. A count
        // exactly equal to the target shows the claim button. Anything else shows the progress bar
        // and text.
        if (taskInfo.received)
        {
            btnReceive.gameObject.SetActive(false);
            imgProgressBg.gameObject.SetActive(false);
            imgProgress.gameObject.SetActive(false);
            txtProgress.gameObject.SetActive(false);
            objNotReached.gameObject.SetActive(false);
            objReceived.gameObject.SetActive(true);
            // imgBg02 is on for received and claimable rows and off only for rows still in
            // progress; imgBg01 is never toggled here.
            imgBg02.gameObject.SetActive(true);
        }
        else
        {
            objReceived.gameObject.SetActive(false);
            objNotReached.gameObject.SetActive(true);
            if (taskInfo.num == config.num)
            {
                imgBg02.gameObject.SetActive(true);
                btnReceive.gameObject.SetActive(true);
                imgProgressBg.gameObject.SetActive(false);
                imgProgress.gameObject.SetActive(false);
                txtProgress.gameObject.SetActive(false);
                //显示小红点
                if(Singleton<TaskComponent>.Instance.CheckHasCompleteMainTask(taskInfo.id))
                    imgRedPoint.gameObject.SetActive(true);
                else
                    imgRedPoint.gameObject.SetActive(false);
            }
            else
            {
                imgBg02.gameObject.SetActive(false);
                btnReceive.gameObject.SetActive(false);
                imgProgressBg.gameObject.SetActive(true);
                imgProgress.gameObject.SetActive(true);
                txtProgress.gameObject.SetActive(true);
            }
        }
    }

    //点击领取奖励
    void OnClickReceive()
    {
        var taskInfo = Singleton<TaskComponent>.Instance.mainTask[taskIndex];
        // Redrawing after OnReceived lets the row pick up whatever state that call changed, such
        // as the received flag; the red-point event is dispatched last.
        Singleton<TaskComponent>.Instance.OnReceived(taskInfo.id);
        initData(taskIndex);

        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnTriggleRedPoint);
    }
}
