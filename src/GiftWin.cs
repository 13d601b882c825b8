/*
 * Shows a mission-clear gift pack. GiftWin takes the GiftPackConf from winDatas[0] and the
 * MissionConf from winDatas[1], lists up to three of the pack's items through GiftItems, and
 * grants them when the player opens the pack. GiftItems keeps one ItemBase per slot, created on
 * first use and reused later. Each ItemBase draws one item's icon, either a sprite or an
 * instantiated prefab, together with its count. OnShow decides whether opening needs a reward ad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftItems : MonoBehaviour
{
    public GameObject objItem1;
    public GameObject objItem2;
    public GameObject objItem3;

    List<ItemBase> itemBases;

    public void SetData(int id)
    {
        // All three slots are hidden first; ItemBase.Init or SetData shows again only the slots
        // this pack uses.
        objItem1.SetActive(false);
        objItem2.SetActive(false);
        objItem3.SetActive(false);

        if (itemBases == null)
        {
            itemBases = new List<ItemBase>();
        }


        GiftPackConf cf = GiftPackConfMgr.Instance.GetModel(id);
        // The slot count is capped at three, and item ids and counts are read by the same index.
        // Five ids fill three slots; two ids fill two slots and leave objItem3 hidden.
        int size = Mathf.Min(3, cf.itemid.Length);
        for (int i = 0; i < size; i++)
        {
            ItemBase item = null;
            if (itemBases.Count > i)
            {
                item = itemBases[i];
            }
            else
            {
                item = new ItemBase();
                // A new ItemBase is bound to the slot that matches its index, so slot i reuses the
                // same transform on later calls.
                switch (i)
                {
                    case 0:
                        item.Init(objItem1.transform);
                        break;
                    case 1:
                        item.Init(objItem2.transform);
                        break;
                    case 2:
                        item.Init(objItem3.transform);
                        break;
                }
                itemBases.Add(item);
            }
            item.SetData(cf.itemid[i], cf.num[i]);
        }
    }

}

public class GiftWin : WindowBase
{
    private Button btnOpen;
    private Button btnClose;
    private Button btnOk;

    private GameObject objAd;
    private Animator animator;
    private ZHorizontalLayoutGroup zHorizontal;

    private bool needAd;

    private GiftPackConf curConf;
    private GiftItems giftItems;

    private MissionConf mconf;

    private GameObject objLock;
    private GameObject objOpen;

    public override WinType winType
    {
        get
        {
            return WinType.Main;
        }
    }

    protected override void CacheComponent()
    {
        base.CacheComponent();

        objLock = transform.Find("Lock").gameObject;
        objLock.SetActive(false);

        objOpen = transform.Find("Opened").gameObject;
        objOpen.SetActive(false);

        UIExp.setText(transform.Find("Lock/GameObject/txtDes").GetComponent<Text>(),
            StringConfMgr.Instance.GetLanguage(10600));

        objAd = transform.Find("Lock/btnOpen/objAd").gameObject;
        btnOpen = transform.Find("Lock/btnOpen").GetComponent<Button>();
        btnOpen.onClick.AddListener(OnClickOpen);

        btnClose = transform.Find("Lock/btnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(OnClickClose);

        btnOk = transform.Find("Opened").GetComponent<Button>();
        UIExp.addClick(btnOk, () => { Hide(); });

        giftItems = transform.Find("Opened/mask/Gifts").GetComponent<GiftItems>();
        zHorizontal = transform.Find("Opened/mask/Gifts").GetComponent<ZHorizontalLayoutGroup>();

        animator = transform.GetComponent<Animator>();

        // The animation event calls RefreshLayOut, which re-runs the horizontal layout of the gift
        // slots at that point of the clip.
        transform.GetComponent<ClipEventAttach>().SetEventBack(RefreshLayOut);
    }

    protected override void AddListener()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
        objLock.SetActive(false);
        objOpen.SetActive(false);

        // HasKey only checks that the key exists. The first gift shows no ad marker and opens
        // without an ad; once OnGetGift has stored firstgift, every later gift needs the ad unless
        // its MissionConf has end set.
        needAd = DataUtils.HasKey("firstgift");
        mconf = winDatas[1] as MissionConf;
        if (mconf.end)
            needAd = false;
        objAd.SetActive(needAd);

        animator.Play("giftluck");

        curConf = winDatas[0] as GiftPackConf;
        giftItems.SetData(curConf.id);

    }

    void OnClickOpen()
    {
        if (needAd)
        {
            // The ad result goes straight to OnGetGift, which does nothing when it is false, so a
            // skipped ad leaves the pack closed.
            AdManager.Instance.ShowRewardAd(OnGetGift);
        }
        else
        {
            OnGetGift(true);
        }
    }

    void OnClickClose()
    {
        // Closing asks for confirmation first; the window hides only if the confirm callback runs.
        UIUtils.ShowConfirmationPopUpWin(StringConfMgr.Instance.GetLanguage(10601), () =>
          {
              Hide();
          });
    }

    void OnGetGift(bool result)
    {
        if (result)
        {
            animator.Play("GiftOpen");
            SoundMgr.Instance.PlaySound((int)EnumSound.VictoryChest);
            // The grant uses the same cap of three as GiftItems, so exactly the shown items are
            // added.
            int size = Mathf.Min(3, curConf.itemid.Length);
            for (int i = 0; i < size; i++)
            {
                ItemComponent.Instance.AddItemNum(curConf.itemid[i], curConf.num[i]);
            }
            DataUtils.SaveData("firstgift", "1");

            // For mission id 12, the per-mission key is missiongif_12, saved with the value 1.
            string key = "missiongif_" + mconf.id;
            DataUtils.SaveData(key, 1);

            U8SDKInterface.Instance.UMCollect("LookAd", "GetCurrency", "获取通关礼包观看视屏");

        }
    }

    void RefreshLayOut(AnimationEvent evt)
    {
        zHorizontal.Refresh();
    }

}


public class ItemBase
{
    private Transform root;
    private Image imgIcon;
    private Text txtNum;


    public void Init(Transform t)
    {
        root = t;
        imgIcon = root.Find("icon").GetComponent<Image>();
        txtNum = root.Find("num").GetComponent<Text>();
        root.gameObject.SetActive(true);
    }

    public void SetData(int id, int num)
    {
        root.gameObject.SetActive(true);
        ItemConf itemConf = ItemConfMgr.Instance.GetModel(id);
        // An id with no ItemConf leaves the slot active, showing whatever icon and count it had
        // before.
        if (itemConf != null)
        {
            if (itemConf.icon.Contains("_Prefab")){
                imgIcon.enabled = false;
                // Children left under the icon by an earlier prefab are recycled before the new
                // prefab is instantiated there, centred and at 1.2 scale.
                for (int i = imgIcon.transform.childCount, m = 0; m < i; m++)
                {
                    ResMgr.Instance.RecycleObj(imgIcon.transform.GetChild(m).gameObject);
                }
                ResMgr.Instance.InstantiateAsync(itemConf.icon, (obj) =>
                {
                    obj.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
                    obj.transform.localPosition = Vector3.zero;
                }, imgIcon.transform);
                UIExp.setText(txtNum, "x" + num.ToString());
            }
            else
            {
                imgIcon.enabled = true;
                SetData(itemConf, num);
                // After switching to a sprite, any prefab left under the icon by an earlier item
                // is recycled, so it does not cover the sprite.
                for (int i = imgIcon.transform.childCount, m = 0; m < i; m++)
                {
                    ResMgr.Instance.RecycleObj(imgIcon.transform.GetChild(m).gameObject);
                }
            }
        }
    }

    public void SetData(ItemConf cf, int num)
    {
        UIExp.setSprite(imgIcon, cf.icon, () =>
        {
            imgIcon.SetNativeSize();
        });
        string s = "x" + num.ToString();
        // Item 1004 gets a unit suffix after the count, so 30 becomes x30 followed by the suffix;
        // every other item shows only x and the number.
        if (cf.id == 1004)
            s = "x" + num.ToString() + "分钟";
        UIExp.setText(txtNum, s);
    }
}
