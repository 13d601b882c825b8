/*
 * Runs startup after the download step: it shows an update window, then chains initialisation
 * steps. The order is configs, chapter configs, the atlas map and a preload of the loading window.
 * When the chain ends, it tells the window that resources are ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResUpdate : SingletonMono<ResUpdate>
{
    private UpdateWin updateWin;
    private int loadCount;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        GameObject go = Resources.Load<GameObject>("Prefabs/Windows/UpdateWin");
        go = GameObject.Instantiate(go);
        go.transform.SetParent(WindowMgr.Instance.MainPanel, false);
        updateWin = go.GetComponent<UpdateWin>();
    }

    public void OnDownLoaded()
    {
        StartCoroutine(InitRes());
    }

    IEnumerator InitRes()
    {
        // Each yield pushes the next step to a later frame.
        yield return null;
        ConfigsMgr.Instance.InitConfigs();

        yield return null;
        ChapterConfigHepler.Instance.LoadCfgs(InitAtlas);
    }

    private void InitAtlas()
    {
        loadCount = 0;
        AtlasMgr.Instance.InitRes(PreloadPrefab);
    }

    private void PreloadPrefab()
    {
        // loadCount counts preloads in flight; the window is told only when it returns to zero,
        // even if a load yields null.
        loadCount++;
        ResMgr.Instance.LoadAssetAsync<object>("LoadingWin", OnPreloaded);
    }

    private void OnPreloaded(object asset)
    {
        loadCount--;
        if (loadCount == 0)
        {
            updateWin.OnResInitEnd();
        }
    }
}
