/*
 * A virtual ScrollRect list. Every item gets a ZScrollCacheCell slot with a precomputed position,
 * but only slots inside the viewport hold a ZScrollCell cloned from the template. Views that leave
 * the viewport are queued for reuse. The first Init reads the axis, sizes and viewport, lays out
 * the slots, fills the view and subscribes to scroll changes; later Init calls rebuild for a new
 * count. InitPosCell places items in lines of lineCount and sizes the content. UpdateContent,
 * UpdateContentPosition and ReBuildList then test each slot with InView to swap views in or out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

public class ZScrollView : MonoBehaviour
{
    /// <summary>
    /// Set only on the first Init and read through DependWin.
    /// </summary>
    WindowBase dependWin; //依赖对象
    bool inited;


    [Header("横向滑动表示最大行数，纵向滑动表示最大列数")]
    public int lineCount = 1;

    [Header("上边缘距离")]
    public float topSpace;
    [Header("下边缘距离")]
    public float bottomSpace;
    [Header("左边缘距离")]
    public float leftSpace;
    [Header("右边缘距离")]
    public float rightSpace;
    [Header("行距")]
    public float rowSpace;
    [Header("列距")]
    public float columSpace;
    ScrollRect scrollRect;
    bool horizontal;

    [Header("单元模版")]
    public GameObject templeCell;

    RectTransform viewport;
    RectTransform content;
    //自身大小
    float viewSpace;
    //表格大小
    float cellWith;
    float cellHight;
    List<ZScrollCacheCell> cacheCells;
    Queue<ZScrollCell> cellPool;

    float totalSize;
    int totalCount;
    float lastContentPos;

    /// <summary>
    /// Smallest change of content offset that triggers a rescan. From 0, a move to 1.5 is ignored,
    /// while a move to 2.5 rescans.
    /// </summary>
    float changeDis = 2;
    public WindowBase DependWin{
        get{return dependWin;}
    }

    private void Awake()
    {
        cellPool = new Queue<ZScrollCell>();
        cacheCells = new List<ZScrollCacheCell>();
        lastContentPos = 0;
        inited = false;
    }

    /// <summary>
    /// 初始化接口
    /// </summary>
    /// <param name="count"></param>
    public void Init(int count, bool rest = true, WindowBase win = null)
    {
        // Set before either branch, so both the first layout and a rebuild use the new count.
        totalCount = count;
        if (!inited)
        {
            dependWin = win;
            // Requires a ScrollRect on this object. Only its horizontal flag picks the axis, so a
            // rect that scrolls both ways is treated as horizontal.
            scrollRect = GetComponent<ScrollRect>();
            horizontal = scrollRect.horizontal;
            content = scrollRect.content;
            viewport = scrollRect.viewport;
            RectTransform cellRect = templeCell.GetComponent<RectTransform>();
            cellWith = cellRect.rect.width;
            cellHight = cellRect.rect.height;

            //计算自身大小
            totalSize = topSpace + bottomSpace;

            //设置左上轴心
            Vector2 pivot = new Vector2(0, 1);
            // With top-left pivots, the slot positions from InitPosCell measure each cell's
            // top-left corner from the content's top-left corner.
            cellRect.pivot = pivot;
            content.pivot = pivot;
            content.localPosition = Vector3.zero;
            // The template stays hidden and is only cloned, so clones start inactive until GetCell
            // activates them.
            templeCell.SetActive(false);
            //计算视口数据
            viewSpace = horizontal ? viewport.rect.width : viewport.rect.height;

            //计算大小
            InitPosCell();

            InitCells();

            // Subscribed only here, so a later Init adds no second listener.
            scrollRect.onValueChanged.AddListener(UpdateContent);
        }
        else
        {
            // Later Init calls ignore win and keep the first dependWin.
            ReBuildList(rest);
        }
        inited = true;

    }
    private void InitPosCell()
    {

        //计算每一个的坐标和margin

        //起始位置0，0
        //滚动方向横向时，重新起点计算x轴，当y个数到达最大个数时，重排X轴
        //滚动方向纵向时，重新起点计算y轴，当x个数到达最大个数时，重排Y轴
        int x = 0;
        int y = 0;
        float cellSize = horizontal ? cellWith : cellHight;
        // An empty list keeps only its margins; otherwise the last item sets the size below.
        totalSize = horizontal ? leftSpace + rightSpace : topSpace + bottomSpace;
        while (y < totalCount)
        {
            //初始化类
            for (int i = 0; i < lineCount; i++)
            {

                float posX = 0;
                float posY = 0;
                if (horizontal)
                {
                    posY = -i * cellHight - topSpace - i * rowSpace;
                    posX = x * cellWith + leftSpace + x * columSpace;
                }
                else
                {
                    posY = -x * cellHight - topSpace - x * rowSpace;
                    posX = i * cellWith + leftSpace + i * columSpace;
                }
                //将数据存起来
                if (cacheCells.Count <= y)
                {
                    ZScrollCacheCell cacheCell = new ZScrollCacheCell();
                    cacheCell.SetData(posX, posY, y, horizontal, cellSize);
                    cacheCells.Add(cacheCell);
                }
                else
                {
                    // Reused slots give their views back to the pool, so the visible views must be
                    // bound again by a later pass.
                    cacheCells[y].SetData(posX, posY, y, horizontal, cellSize);
                    CacheCell(cacheCells[y].ReCacheCell());
                }
                y++;
                if (y == totalCount)
                {
                    // The size ends at the last item's line plus the far margin. With posY -130,
                    // cellHight 100 and bottomSpace 20, the vertical size is 250.
                    totalSize = horizontal ? posX + cellWith + rightSpace : cellHight + bottomSpace - posY;
                    break;
                }
            }
            x++;
        }
        //回收超出的单位
        int cacheCount = cacheCells.Count;
        // Removes slots beyond the new count from the end and pools their views.
        for (int i = cacheCount; totalCount < i; i--)
        {
            CacheCell(cacheCells[i - 1].ReCacheCell());
            cacheCells.RemoveAt(i - 1);
        }
        //设置容器大小
        UpdateContentSize();
    }
    private void UpdateContentSize()
    {
        if (horizontal)
        {
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalSize);
        }
        else
        {
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalSize);
        }
    }

    /// <summary>
    /// 初始化创建cell
    /// </summary>
    private void InitCells()
    {
        int cacheCellCount = cacheCells.Count;
        for (int i = 0; i < cacheCellCount; i++)
        {
            ZScrollCacheCell cacheCell = cacheCells[i];
            // The first fill, at offset 0, walks the slots in layout order.
            if (cacheCell.InView(0, viewSpace))
            {
                if (cacheCell.IsActive)
                {
                    cacheCell.UpdateCacheCell();
                }
                else
                {
                    cacheCell.SetCacheCell(GetCell(cacheCell.CachePos));
                }
            }
            else
            {
                // Stops at the first slot outside the view, because every later slot lies farther
                // along the scroll axis.
                if (!cacheCell.IsActive)
                {
                    break;
                }
                else
                {
                    CacheCell(cacheCell.ReCacheCell());
                    break;
                }
            }
        }
    }

    private void CacheCell(ZScrollCell cell)
    {
        if (cell != null)
        {
            cell.gameObject.SetActive(false);
            cellPool.Enqueue(cell);
        }
    }
    private ZScrollCell GetCell(Vector3 pos)
    {
        ZScrollCell cell = null;
        if (cellPool.Count == 0)
        {
            // When the pool is empty, the template is cloned under content, and the clone must
            // carry a ZScrollCell.
            cell = Instantiate(templeCell, content).GetComponent<ZScrollCell>();
        }
        else
        {
            cell = cellPool.Dequeue();
        }
        // Positioned before activation, so the view first appears at its slot.
        cell.transform.localPosition = pos;
        cell.gameObject.SetActive(true);
        return cell;
    }

    private void UpdateContent(Vector2 pos)
    {
        float contentPos = horizontal ? content.localPosition.x : content.localPosition.y;
        // Moves of up to changeDis keep the current views and record nothing, so small moves add
        // up until they pass the threshold.
        if (Mathf.Abs(contentPos - lastContentPos) > changeDis)
        {
            lastContentPos = contentPos;
            int cacheCount = cacheCells.Count;
            for (int i = 0; i < cacheCount; i++)
            {
                ZScrollCacheCell cacheCell = cacheCells[i];
                // Every slot is tested on each pass, so the cost grows with item count, not with
                // the number of visible items.
                if (cacheCell.InView(contentPos, viewSpace))
                {
                    if (cacheCell.IsActive)
                    {
                        continue;
                    }
                    cacheCell.SetCacheCell(GetCell(cacheCell.CachePos));
                }
                else if (cacheCell.IsActive)
                {
                    CacheCell(cacheCell.ReCacheCell());
                }
            }
        }
    }

    /// <summary>
    /// 更新指定位置
    /// </summary>
    /// <param name="index"></param>
    /// <param name="showLast">显示底部</param>
    public void UpdateContentPosition(int index, bool showLast = false)
    {
        //计算目标位置行数
        // The offset of the line's slot along the scroll axis, margin included, as InitPosCell
        // lays it out.
        float pos = horizontal ? (index / lineCount) * (cellWith + columSpace) + leftSpace
            : (index / lineCount) * (GetCellHight() + rowSpace) + topSpace;
        //判断是否可以显示最后一个
        if (showLast && pos < viewSpace)
        {
            return;
        }
        // A horizontal list moves its content left (negative x), a vertical one up (positive y).
        content.localPosition = horizontal ? new Vector3(-pos, content.transform.localPosition.y, 0)
            : new Vector3(content.transform.localPosition.x, pos, 0);


        //移动结束后刷新页面
        float contentPos = horizontal ? content.localPosition.x : content.localPosition.y;
        // Later scroll changes are measured from this offset.
        lastContentPos = contentPos;

        int cacheCount = cacheCells.Count;
        for (int i = 0; i < cacheCount; i++)
        {
            ZScrollCacheCell cacheCell = cacheCells[i];
            if (cacheCell.InView(contentPos, viewSpace))
            {
                if (cacheCell.IsActive)
                {
                    continue;
                }
                cacheCell.SetCacheCell(GetCell(cacheCell.CachePos));
            }
            else if (cacheCell.IsActive)
            {
                CacheCell(cacheCell.ReCacheCell());
            }
        }
    }

    public void ReBuildList(bool restPos = true)
    {
        InitPosCell();
        if (restPos)
        {
            // The reset path returns to offset 0 and fills from the first slot, as the first Init
            // does.
            lastContentPos = 0;
            content.localPosition = Vector3.zero;
            InitCells();
        }
        else
        {
            // Without resetting, visibility is tested at the current scroll offset.
            float contentPos = horizontal ? content.localPosition.x : content.localPosition.y;
            int cacheCount = cacheCells.Count;
            for (int i = 0; i < cacheCount; i++)
            {
                ZScrollCacheCell cacheCell = cacheCells[i];
                if (cacheCell.InView(contentPos, viewSpace))
                {
                    if (cacheCell.IsActive)
                    {
                        cacheCell.UpdateCacheCell();
                    }
                    else
                    {
                        cacheCell.SetCacheCell(GetCell(cacheCell.CachePos));
                    }
                }
                else if (cacheCell.IsActive)
                {
                    CacheCell(cacheCell.ReCacheCell());
                }
            }
        }

    }


    public void Insert(int idx = 0)
    {

    }
    public void Remove(int idx = 0)
    {

    }
    /// <summary>
    /// The template height, read on the first Init.
    /// </summary>
    public float GetCellHight()
    {
        return cellHight;
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later rebuilds.
    /// </summary>
    public List<ZScrollCacheCell> GetCacheCells()
    {
        return cacheCells;
    }
}
