/*
 * Maps sprite names to sprite atlases from a JSON config loaded through ResMgr, then serves sprite
 * requests one at a time through a first-in, first-out queue. InitRes must run first: it resets
 * the map, cache and queue, hooks the atlas-request event, and calls its callback once the map is
 * built. LoadSprite appends each request to the queue and tries to start it at once. A request
 * whose atlas is already cached is answered at once; otherwise only one asynchronous load runs at
 * a time, and each completion calls UpdateResources, which drops the head of the queue and starts
 * the next request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

[Serializable]
public class AtlasJsonDatas
{
    /// <summary>
    /// Each entry names one atlas and lists the sprite names packed into it.
    /// </summary>
    public List<AtlasJsonData> datas;
}

[Serializable]
public class AtlasJsonData
{
    public string name;
    /// <summary>
    /// These strings become keys of atlasConfig, so a request must use exactly the same string to
    /// be found in an atlas.
    /// </summary>
    public List<string> sp;
}

[Serializable]
public class SpriteResourcesData
{
    public string name;
    public Action<Sprite> callBack;
}


public class AtlasMgr : Singleton<AtlasMgr>
{
    /// <summary>
    /// Sprite name to atlas address; for a sprite listed under several atlases, the first one in
    /// the JSON wins.
    /// </summary>
    private Dictionary<string, string> atlasConfig;

    /// <summary>
    /// Atlas address to loaded atlas, filled on first use so each atlas is loaded only once while
    /// cached.
    /// </summary>
    private Dictionary<string, UnityEngine.U2D.SpriteAtlas> cacheAtlas;

    private Action initBack;

    /// <summary>
    /// Pending requests in arrival order; while a load runs, its request is the head.
    /// </summary>
    private List<SpriteResourcesData> resources;
    private bool isLoading;

    protected override void Init()
    {
        base.Init();
    }

    public void InitRes(Action callBack)
    {
        initBack = callBack;
        atlasConfig = new Dictionary<string, string>();
        cacheAtlas = new Dictionary<string, UnityEngine.U2D.SpriteAtlas>();
        resources = new List<SpriteResourcesData>();
        isLoading = false;
        // Removing before adding keeps one subscription even if InitRes is called again.
        SpriteAtlasManager.atlasRequested -= OnAtlasLoad;
        SpriteAtlasManager.atlasRequested += OnAtlasLoad;
        // Until this callback runs, atlasConfig is empty, so any sprite requested earlier takes
        // the standalone-sprite path.
        ResMgr.Instance.LoadAssetAsync<TextAsset>("Assets/JsonDatas/AtlasDatas.json", LoadAtlasJson);
    }

    private void LoadAtlasJson(TextAsset asset)
    {
        // 反序列化
        AtlasJsonDatas config_data = JsonUtility.FromJson<AtlasJsonDatas>(asset.text);
        int count = config_data.datas.Count;
        for (int i = 0; i < count; i++)
        {
            AtlasJsonData data = config_data.datas[i];
            int count_j = data.sp.Count;
            for (int j = 0; j < count_j; j++)
            {
                string old_name;
                if (!atlasConfig.TryGetValue(data.sp[j], out old_name))
                {
                    atlasConfig.Add(data.sp[j], data.name);
                }
            }
        }
        // The text asset is released once parsed, because the map keeps only the strings it needs.
        ResMgr.Instance.UnLoadAsset(asset);
        // The callback runs once and is then cleared.
        initBack.Invoke();
        initBack = null;
    }

    private void OnAtlasLoad(string name, Action<SpriteAtlas> action)
    {

    }

    public void LoadSprite(string name, Action<Sprite> callBack)
    {
        // An empty name is answered with null at once and never enters the queue.
        if (string.IsNullOrEmpty(name))
        {
            callBack.Invoke(null);
            return;
        }

        SpriteResourcesData data = new SpriteResourcesData();
        data.name = name;
        data.callBack = callBack;
        resources.Add(data);
        LoadAssetAsync(name, callBack);
    }

    private void LoadAssetAsync(string name, Action<Sprite> callBack)
    {
        string atlasName = "";
        if (atlasConfig.TryGetValue(name, out atlasName))
        {
            SpriteAtlas atlas;
            if (cacheAtlas.TryGetValue(atlasName, out atlas))
            {
                // Only the last path segment names the sprite inside the atlas, e.g.
                // "ui/icons/sword" asks the atlas for "sword".
                string[] names = name.Split('/');
                // While another load runs it holds the head of the queue, so this request, the
                // newest, leaves the queue by itself; otherwise it is the head and the chain goes on.
                bool queued = isLoading;
                if (queued)
                    resources.RemoveAt(resources.Count - 1);
                callBack.Invoke(atlas.GetSprite(names[names.Length - 1]));
                if (!queued)
                    UpdateResources();
            }
            else
            {
                // Another load is running, so this request waits in the queue and UpdateResources
                // starts it later.
                if (isLoading)
                    return;

                isLoading = true;
                ResMgr.Instance.LoadAssetAsync<SpriteAtlas>(atlasName, (SpriteAtlas ats) =>
                {
                    // With one load at a time, a second request for this atlas waits and then
                    // finds it here in the cache.
                    cacheAtlas.Add(atlasName, ats);
                    string[] names = name.Split('/');
                    callBack.Invoke(ats.GetSprite(names[names.Length - 1]));
                    isLoading = false;
                    UpdateResources();
                });
            }
        }
        else
        {

            if (isLoading)
                return;

            isLoading = true;
            // A name missing from the config is loaded as a standalone sprite address; a failed
            // load hands the callback null.
            ResMgr.Instance.LoadAssetAsync<Sprite>(name, (Sprite sp) =>
            {
                callBack.Invoke(sp);
                isLoading = false;
                UpdateResources();
            });
        }
    }

    public void UnLoadAtlas(string name = "")
    {
        // With no name, every atlas is dropped from the cache, so later requests load it again.
        if (string.IsNullOrEmpty(name))
        {
            foreach (var item in cacheAtlas)
            {
            }
            cacheAtlas.Clear();
        }
        else
        {
            if (cacheAtlas.ContainsKey(name))
            {

            }
        }
    }

    /// <summary>
    /// Drops the finished head and starts the next request; if that one hits the cache, it is
    /// answered and this method runs again, draining cached requests in a row.
    /// </summary>
    private void UpdateResources()
    {
        if (resources.Count>0)
        {
            resources.RemoveAt(0);
            if (resources.Count>0)
            {
                 LoadAssetAsync(resources[0].name, resources[0].callBack);
            }
        }
    }

}
