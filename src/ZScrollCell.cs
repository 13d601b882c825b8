/*
 * Base view for one scroll list item. It runs the caching hook on Awake and the listener hooks on
 * enable and disable. OnShow stores the item index for subclasses to render.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZScrollCell : MonoBehaviour
{
    protected int index;
    private void Awake()
    {
        CacheComponents();
    }
    protected virtual void CacheComponents()
    {
    }
    private void OnEnable()
    {
        AddListens();
    }
    private void OnDisable()
    {
        RemoveAllListens();
    }
    protected void AddListen()
    {
    }
    protected virtual void AddListens()
    {
    }
    private void RemoveAllListens()
    {
    }
    public virtual void OnShow(int idx)
    {
        index = idx;
    }
    protected virtual void OnClick() { }
}
