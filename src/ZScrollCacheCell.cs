/*
 * A slot for one item of a virtual scroll list. It stores the item index, its local position and
 * its span along the scroll axis. It holds a ZScrollCell view only while visible. The owner calls
 * SetData to lay it out, SetCacheCell or UpdateCacheCell to show it, ReCacheCell to take the view
 * back, and InView to choose between these.
 */
using UnityEngine;
public class ZScrollCacheCell
{
    public ZScrollCell cacheCell;

    private float startPos;
    private float endPos;
    private int index;
    private Vector3 cachePos;
    private bool isActive;
    public Vector3 CachePos { get { return cachePos; } }
    public bool IsActive { get { return isActive; } }
    public ZScrollCacheCell()
    {
        cachePos = new Vector3(0, 0, 0);
        isActive = false;
    }

    public void SetData(float x, float y, int idx, bool hor, float size)
    {
        //标记数据
        index = idx;
        if (hor)
        {
            startPos = x;
            endPos = x + size;
        }
        else
        {
            startPos = y;
            // Vertical positions are negative, growing downward, so y = -10 with size 100 spans
            // from -10 to -110.
            endPos = y - size;
        }
        cachePos.Set(x, y, 0);
    }
    /// <summary>
    /// 绑定数据
    /// </summary>
    /// <param name="cell"></param>
    public void SetCacheCell(ZScrollCell cell)
    {
        cacheCell = cell;
        cacheCell.OnShow(index);
        isActive = true;
    }
    /// <summary>
    /// 更新数据
    /// </summary>
    public void UpdateCacheCell()
    {
        cacheCell.OnShow(index);
        cacheCell.transform.localPosition = cachePos;
        isActive = true;
    }
    /// <summary>
    /// 释放cell
    /// </summary>
    public ZScrollCell ReCacheCell()
    {
        isActive = false;
        ZScrollCell cell = cacheCell;
        cacheCell = null;
        return cell;
    }
    public bool InView(float contentPos, float viewSize)
    {
        // Horizontal slots: content scrolls to negative x. A slot from 300 to 400 with viewSize
        // 250 and contentPos -200 gives 400 > 200 and 300 < 450, so it is visible.
        if (endPos > 0) //第二象限
        {
            if (contentPos >= 0)
            {
                return startPos < viewSize;
            }
            else
            {
                return endPos > -contentPos && startPos < viewSize - contentPos;
            }
        }
        // Vertical slots: content scrolls to positive y. A slot from -300 to -400 with contentPos
        // 200 and viewSize 250 gives 400 > 200 and 300 < 450, so it is visible.
        if (endPos < 0) //第四象限
        {
            if (contentPos >= 0)
            {
                return -endPos > contentPos && -startPos < viewSize + contentPos;
            }
            else
            {
                return -startPos < viewSize;
            }
        }

        // A slot whose end is exactly 0 counts as not visible.
        return false;
    }
}
