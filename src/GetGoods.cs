/*
 * Animates one collected item. The object appears at a start transform, plays a clip chosen by
 * item kind, and on an animation event flies and shrinks to a target; it then deactivates,
 * dispatches a currency update and runs the caller's callback. InitData must run before
 * OnGetGoods, because it caches the five images and the Animation and registers OnEffect as the
 * clip event handler. OnEffect and AddReward read the fields that OnGetGoods sets, so a new
 * OnGetGoods call before arrival replaces the target, id and callback of the flight in progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetGoods : MonoBehaviour
{
    private Image img1;
    private Image img2;
    private Image img3;
    private Image img4;
    private Image img5;

    private int id;
    private int count;
    private float moveTime;
    private Transform start;
    private Transform target;
    private System.Action callBack;
    private Animation ani;
    private ClipEventAttach clipEventAttach;

    Vector3 targetScale;

    void Start()
    {
    }

    public void InitData()
    {
        img1 = transform.Find("img1").GetComponent<Image>();
        img2 = transform.Find("img2").GetComponent<Image>();
        img3 = transform.Find("img3").GetComponent<Image>();
        img4 = transform.Find("img4").GetComponent<Image>();
        img5 = transform.Find("img5").GetComponent<Image>();
        ani = transform.GetComponent<Animation>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        clipEventAttach.SetEventBack(OnEffect);
        targetScale = new Vector3(0.5f, 0.5f, 0.5f);

    }


    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// data holds, in order: item id (int), count (int), start Transform, target Transform, move
    /// time (float), the Action called on arrival; wrong types throw on cast.
    /// </summary>
    public void OnGetGoods(params object[] data)
    {
        id = (int)data[0];
        count = (int)data[1];
        start = (Transform)data[2];
        transform.position = start.position;
        target = (Transform)data[3];
        moveTime = (float)data[4];
        callBack = (System.Action)data[5];

        ItemConf model = ItemConfMgr.Instance.GetModel(id);
        // This local Animation is the one the load callbacks below capture to start the clip.
        Animation ani = transform.GetComponent<Animation>();

        // All five images are disabled first and are enabled only by their load callbacks, so
        // icons from a previous use stay hidden until the new sprite is set.
        transform.gameObject.SetActive(true);
        img1.enabled = false;
        img2.enabled = false;
        img3.enabled = false;
        img4.enabled = false;
        img5.enabled = false;

        // Gold, GotId and energy rewards fill all five images with the same icon and pick the clip
        // by id. Any other item uses img1 only, with the getItem clip.
        if (id == ItemComponent.Instance.GoldId || id == ItemComponent.Instance.GotId || id == ItemComponent.Instance.EnergyId)
        {
            UIExp.setSprite(img1, model.icon, () => { img1.enabled = true; img1.SetNativeSize(); });
            UIExp.setSprite(img2, model.icon, () => { img2.enabled = true; img2.SetNativeSize(); });
            UIExp.setSprite(img3, model.icon, () => { img3.enabled = true; img3.SetNativeSize(); });
            UIExp.setSprite(img4, model.icon, () => { img4.enabled = true; img4.SetNativeSize(); });
            // The clip is started from img5's load callback, so it plays once that sprite has been
            // set.
            UIExp.setSprite(img5, model.icon, () =>
            {
                img5.enabled = true; img5.SetNativeSize();
                if (id == ItemComponent.Instance.GoldId)
                    ani.Play("getGold");
                else if (id == ItemComponent.Instance.GotId)
                    ani.Play("getDiamonds");
                else if (id == ItemComponent.Instance.EnergyId)
                    ani.Play("getEnergy");
            });
        }
        else
        {
            // Icons whose name contains _Prefab are prefabs. Children left under img1 by an
            // earlier prefab are recycled, and the new prefab is instantiated under img1 at its
            // local origin. getItem starts once the prefab arrives, while img1's own image stays
            // disabled.
            if (model.icon.Contains("_Prefab"))
            {
                for (int childCount = img1.transform.childCount, i = 0; i < childCount; i++)
                {
                    ResMgr.Instance.RecycleObj(img1.transform.GetChild(i).gameObject);
                }
                ResMgr.Instance.InstantiateAsync(model.icon, (obj) =>
                {
                    obj.transform.localPosition = Vector3.zero;
                    ani.Play("getItem");
                }, img1.transform);
                img1.enabled = false;
            }
            else
            {
                UIExp.setSprite(img1, model.icon, () => { img1.enabled = true; img1.SetNativeSize(); ani.Play("getItem"); });
                // A sprite icon also recycles prefab children left under img1, so an earlier
                // prefab does not show over the sprite.
                for (int childCount = img1.transform.childCount, i = 0; i < childCount; i++)
                {
                    ResMgr.Instance.RecycleObj(img1.transform.GetChild(i).gameObject);
                }
            }
        }
    }


    void AddReward()
    {
        // The event carries the item id as its argument.
        EvtManager.Instance.DispatchEvent(EvtName.OnCurrencyUpdate, id);
    }

    /// <summary>
    /// Called by an animation event in the clip: the item shrinks to half size while it moves, then
    /// hides, sends OnCurrencyUpdate so the counter refreshes only on arrival, and calls back.
    /// </summary>
    void OnEffect(AnimationEvent evt)
    {
        // Resetting to full scale first makes every flight start at size one, even after an
        // earlier flight left the object at half scale.
        transform.localScale = Vector3.one;
        transform.DOScale(targetScale, moveTime);
        DTContorl.Move(transform, target.position, moveTime, () =>
        {
            this.transform.gameObject.SetActive(false);
            AddReward();
            callBack?.Invoke();
        }, true);
    }

}
