/*
 * Runs one chapter button on the chapter map. The chapter equal to MissionComponent.CurChapter
 * plays its current-chapter animation, and every later chapter shows the lock; both are refreshed
 * when the unlock event fires. A press that does not land on UI shrinks the button and a release
 * bounces it back. A release within 3 pixels of the press asks MissionComponent to select this
 * chapter and plays one of two sounds depending on whether that succeeded.
 */
using UnityEngine;
using DG.Tweening;

// 每个章节控制器，每个章节对象需要自己激活
public class ChapterControl:MonoBehaviour
{
    // 章节ID
    public int chapterId;

    private Animation animation;
    private GameObject objLock;

    private bool hasDown;
    Vector3 mouseDownPos;

    void Awake()
    {
        this.animation = this.GetComponent<Animation>();
        this.objLock = this.transform.Find("objlock").gameObject;
        // The listener is added here and removed in OnDestroy.
        Singleton<EvtManager>.Instance.AddListener(EvtName.OnUnLockChapter, OnUnLockChapter);
    }

    void Start()
    {
        RefreshWin();
    }

    void RefreshWin()
    {
        int cur = MissionComponent.Instance.CurChapter;
        
        if(this.chapterId == cur)
        {
            this.animation.Play("Chapter_CurTip");
        }
        else
        {
            this.animation.Stop();
        }
        // Example with CurChapter 3: chapter 2 is unlocked and still, chapter 3 animates, and
        // chapter 4 is locked.
        this.objLock.SetActive(this.chapterId > cur);
    }

    

    Vector3 minScale = new Vector3(0.9f,0.9f,1); 
    Vector3 maxScale = new Vector3(1.05f,1.05f,1);
    Vector3 upScale = new Vector3(1f,1f,1);

    void OnMouseDown() {
        if (WindowMgr.Instance.ClickOnUI()) {
            return;
        }
        mouseDownPos = Input.mousePosition;
        hasDown = true;

        this.transform.DOScale(minScale,0.05f);
    }
      
    void OnMouseUp()
    {
        // The bounce runs before the hasDown check, so it plays on any release while the button is
        // scaled.
        if (this.transform.localScale != upScale) {
            this.transform.DOScale(maxScale, 0.1f).onComplete = () => {
                this.transform.DOScale(upScale,0.1f);
            };
        }

        if(hasDown == false) {
            return;
        }
        hasDown = false;

        // Movement of more than 3 screen pixels counts as a drag, so no selection happens.
        if (Vector3.Distance(Input.mousePosition,mouseDownPos) > 3) {
            return;
        }        
        if(MissionComponent.Instance.OnSelectChapter(chapterId))
        {
            SoundMgr.Instance.PlaySound(3);
        }
        else
        {
            SoundMgr.Instance.PlaySound(74);
        }
    }

    private void OnUnLockChapter(params object[] data)
    {
        RefreshWin();
    }

    void OnDestroy()
    {
        Singleton<EvtManager>.Instance.RemoveListener(EvtName.OnUnLockChapter, OnUnLockChapter);
    }
}
