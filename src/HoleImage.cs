/*
 * Draws a guide mask on a UI Image whose material cuts a rectangular, circular or double circular
 * hole, either around one or two target RectTransforms or around given points. Target corners are
 * converted into the canvas's local space, and a center plus a half size or radius derived from
 * them is passed to the shader. Single rect and circle holes then shrink in Update from ScaleRange
 * times their size down to their true size. A click on the mask calls clickBack; with isPassEvent
 * on, a click inside target1 calls clickBack and is forwarded to the UI below, and a click
 * elsewhere calls blackBack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class HoleImage : MonoBehaviour, IPointerClickHandler
{
    //矩形圆洞版的图片转移模式材料
    public Material rectMT;

    //圆洞版的图片转移模式材料
    public Material circleMT;

    //双引导双圆圆洞版图片转移模式材料
    public Material dbCircleMT;

    //图片圆洞白边渐变的比例，0时没渐变效果，值越大白边越明显
    [Range(0, 1)]
    public float TransitionRange;

    //圆洞半径
    public float Radius1;
    public float Radius2;

    /// <summary>
    /// Starting size multiple: at 1.2 the hole opens 20% larger and shrinks to its true size over
    /// time seconds.
    /// </summary>
    [Range(1, 1.5f)]
    public float ScaleRange = 1f;
    public float time = 0.1f;
    private float timer;

    //指引目标
    private RectTransform target1;
    //双指引的第二个引导
    private RectTransform target2;

    private Image mask;

    //引索Ui的根节点画布
    private Canvas canvas;

    //目标的四个角的坐标
    private Vector3[] targetCorners = new Vector3[4];

    //非指引物的中心位置的临时保存
    private Vector3 tempCenter;
    System.Action clickBack;
    System.Action blackBack;
    /// <summary>
    /// These final sizes (radius, half width and half height) are set by the target initializers
    /// and read by Update, which reaches them when the animation ends.
    /// </summary>
    private float scaleR;
    private float scaleW;
    private float scaleH;
    private bool isScaling = false;
    /// <summary>
    /// Only Circel animates the circle properties; any other value animates the rect ones.
    /// </summary>
    private HoleType curHoleType; 
    public bool isPassEvent = false;
    private void Awake()
    {
        // Its worldCamera drives every screen and local conversion below.
        canvas = transform.GetComponentInParent<Canvas>();
        mask = transform.GetComponent<Image>();
        isScaling = false;
    }
 
    void Update()
    {
        if (isScaling)
        {
            // Timer runs 0 to 1 over `time` seconds. For example, with time 0.1 it finishes after
            // about 0.1 s. At 1 it sets the true size and stops.
            timer += Time.deltaTime * (1f / time);
            if (timer >= 1)
            {
                timer = 1;
                isScaling = false;
            }
            if(curHoleType == HoleType.Circel)
            {
                 // Example: scaleR 100, ScaleRange 1.2 and timer 0.5 give Lerp(120, 100, 0.5) =
                 // 110.
                 mask.material.SetFloat("_Slider", Mathf.Lerp(scaleR * ScaleRange, scaleR, timer));
                 mask.material.SetFloat("_TransitionRange1", Mathf.Lerp(scaleR * ScaleRange * TransitionRange, scaleR * TransitionRange, timer));
            }
            else
            {
                mask.material.SetFloat("_SliderX", Mathf.Lerp(scaleW * ScaleRange, scaleW, timer));
                mask.material.SetFloat("_SliderY", Mathf.Lerp(scaleH * ScaleRange, scaleH, timer));
            }
        }
    }

    /// <summary>
    /// Tests target1's rectangle, not the drawn hole, so a point inside a circle hole but outside
    /// that rectangle returns false.
    /// </summary>
    public bool ClickOnHole(Vector3 screenPoint)
    {
        if (target1 != null && RectTransformUtility.RectangleContainsScreenPoint(target1, screenPoint, canvas.worldCamera))
            return true;
        return false;
    }
    public void SetClickBack(System.Action cback)
    {
        clickBack = cback;
    }
    public void SetClickBlakBack(System.Action black)
    {
        blackBack = black;
    }
    #region 单目标的遮罩图片的初始化接口
    //设置单个目标的遮罩图遮罩图
    public void SetSingleTargetHole(RectTransform hole, HoleType holeType)
    {
        target1 = hole;
        // DoubleCircel is not handled here: target1 changes, but the material stays as it was.
        switch (holeType)
        {
            case HoleType.Circel:
                InitTgCircle();
                break;
            case HoleType.Rect:
                InitTgRect();
                break;
        }
    }
    #endregion

    #region 双目标的遮罩图片初始化接口
    //设置双个目标的遮罩图片初始化接口
    public void SetTargetHole(GameObject hole1, GameObject hole2, HoleType holeType)
    {
        target1 = hole1.GetComponent<RectTransform>();
        target2 = hole2.GetComponent<RectTransform>();
        switch (holeType)
        {
            case HoleType.Circel:
                InitTgCircle();
                break;
            case HoleType.Rect:
                InitTgRect();
                break;
            case HoleType.DoubleCircel:
                InitTgDBCircle();
                break;
        }
    }
    #endregion
    #region 坐标方式设置引导遮罩图片参数
        //通过指定坐标方式设置指引的图片的参数
    public void SetPointHole(Vector3 c, float r)
    {

        // The center is used as canvas local coordinates, the form GetCenter produces; no shrink
        // animation runs.
        InitPosCircle(c, r);
    }


    //通过指定坐标方式设置指引的图片的参数
    public void SetDBPointHole(Vector3 c1, float r1, Vector3 c2, float r2)
    {

        InitPosDBCircle(c1, r1, c2, r2);
    }

    //重置指引
    public void RestHole()
    {
        // Null makes the Image draw with its default material, which removes the hole.
        mask.material = null;
    }
    #endregion


    //获取target目标中心点在画布本地坐标中的位置
    private Vector3 GetCenter(RectTransform tg)
    {
        //获取target目标的四个角的世界位置
        tg.GetWorldCorners(targetCorners);

        //转换成本地坐标
        for (int i = 0; i < targetCorners.Length; i++)
        {
            // Converted in place: callers read targetCorners for width and height right after
            // this, so GetCenter must run first.
            targetCorners[i] = WorldToScreenPoints(targetCorners[i]);
        }
        //计算target在本地坐标的中心点位置
        tempCenter.x = targetCorners[0].x + (targetCorners[3].x - targetCorners[0].x) / 2;
        // Corners come bottom-left, top-left, top-right, bottom-right; for (0,0), (0,50),
        // (100,50), (100,0) the center is (50,25).
        tempCenter.y = targetCorners[0].y + (targetCorners[1].y - targetCorners[0].y) / 2;

        return tempCenter;
    }

    //初始化矩形圆洞版的单个遮罩图片
    private void InitTgRect()
    {
        curHoleType = HoleType.Rect;
        rectMT.SetVector("_Center", GetCenter(target1));

        //计算target目标遮罩图片的宽度和高度
        scaleW = (targetCorners[3].x - targetCorners[0].x) / 2;
        scaleH = (targetCorners[1].y - targetCorners[0].y) / 2;
        // The final values are set now; Update rewrites them, starting from the enlarged size, on
        // the next frame.
        rectMT.SetFloat("_SliderX", scaleW);
        rectMT.SetFloat("_SliderY", scaleH);
        
        mask.material = rectMT;
        timer = 0;
        isScaling = true;
    }

    //初始化引导图片单个圆的参数
    private void InitTgCircle()
    {
        curHoleType = HoleType.Circel;
        circleMT.SetVector("_Center", GetCenter(target1));

        float x = (targetCorners[3].x - targetCorners[0].x) / 2;
        float y = (targetCorners[1].y - targetCorners[0].y) / 2;
        // The half diagonal makes the circle enclose the whole rectangle: 100 by 50 gives about
        // 55.9.
        scaleR = Mathf.Sqrt(x * x + y * y);
        
        circleMT.SetFloat("_Slider", scaleR);
        circleMT.SetFloat("_TransitionRange1", scaleR * TransitionRange);
        mask.material = circleMT;
        timer = 0;
        isScaling = true;
    }

    //初始化圆洞版引导的参数
    private void InitPosCircle(Vector3 center, float r)
    {
        circleMT.SetVector("_Center", center);
        circleMT.SetFloat("_Slider", r);
        mask.material = circleMT;
    }

    //初始化双引导圆引导图片的参数
    private void InitTgDBCircle()
    {
        //初始化圆洞版引导的参数
        dbCircleMT.SetVector("_Center1", GetCenter(target1));
        //求出target圆洞的大小
        float tx = (targetCorners[3].x - targetCorners[0].x) / 2f;
        float ty = (targetCorners[1].y - targetCorners[0].y) / 2f;
        float length = Mathf.Sqrt(tx * tx + ty * ty);
        dbCircleMT.SetFloat("_Slider1", length);

        // GetCenter(target2) overwrites targetCorners, so the next lines measure target2, and the
        // first radius must be read before this call.
        dbCircleMT.SetVector("_Center2", GetCenter(target2));
        float tx1 = (targetCorners[3].x - targetCorners[0].x) / 2f;
        float ty1 = (targetCorners[1].y - targetCorners[0].y) / 2f;
        float length1 = Mathf.Sqrt(tx1 * tx1 + ty1* ty1);
        dbCircleMT.SetFloat("_Slider2", length1);


        // No animation starts for the double hole, and the transition ranges keep their earlier
        // values.
        mask.material = dbCircleMT;
    }

    //初始化双圆洞版引导的参数
    private void InitPosDBCircle(Vector3 c1, float r1, Vector3 c2, float r2)
    {
        // A nonzero Radius set in the inspector overrides the radius passed in.
        r1 = Radius1 != 0 ? Radius1 : r1;
        dbCircleMT.SetFloat("_TransitionRange1", r1 * TransitionRange);
        dbCircleMT.SetVector("_Center1", c1);
        dbCircleMT.SetFloat("_Slider1", r1);
        r2 = Radius2 != 0 ? Radius2 : r2;
        dbCircleMT.SetFloat("_TransitionRange2", r2 * TransitionRange);
        dbCircleMT.SetVector("_Center2", c2);
        dbCircleMT.SetFloat("_Slider2", r2);
        mask.material = dbCircleMT;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With forwarding off, a click anywhere on the mask counts as a hole click.
        if (!isPassEvent)
        {
            clickBack?.Invoke();
            return;
        }
        if (target1 != null && RectTransformUtility.RectangleContainsScreenPoint(target1, eventData.position, canvas.worldCamera))
        {
            clickBack?.Invoke();
            // Forwards the click so the object under the hole also receives it.
            Psss<IPointerClickHandler>(eventData, ExecuteEvents.pointerClickHandler);
        }
        else
        {
            blackBack?.Invoke();
        }
    }
    /// <summary>
    /// Raycasts everything under the pointer, skips the object the event already hit, and executes
    /// on the first other result that has a matching handler, then stops.
    /// </summary>
    public void Psss<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        if (!isPassEvent)
        {
            return;
        }
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, raycastResults);

        GameObject clickedObject = data.pointerCurrentRaycast.gameObject;

        for (int i = 0; i < raycastResults.Count; i++)
        {
            if (clickedObject != raycastResults[i].gameObject)
            {
                if (ExecuteEvents.Execute(raycastResults[i].gameObject, data, function))
                    break;
            }
        }
        raycastResults.Clear();
    }

    /// <summary>
    /// Despite its name, this returns a point in the canvas's local rectangle space, converting
    /// world to screen to local.
    /// </summary>
    public Vector2 WorldToScreenPoints(Vector3 world, Camera camer = null)
    {
        if (camer == null)
        {
            camer = canvas.worldCamera;
        }
        //世界坐标转屏幕坐标
        Vector3 screen_point = RectTransformUtility.WorldToScreenPoint(camer, world);

        //屏幕坐标转UGUI坐标
        Vector2 anchoredPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), screen_point, canvas.worldCamera, out anchoredPos);

        return anchoredPos;
    }
}
