/*
 * Wraps Addressables for loading assets, instantiating prefabs and loading scenes, and keeps a
 * pool of recycled GameObjects keyed by name. InstantiateAsync takes a pooled object for the path
 * if there is one; otherwise it instantiates through Addressables and names the instance after the
 * path. Because of that name, RecycleObj, which pools by object name, files the instance back
 * under the same key. Failed loads and caught exceptions reach callbacks as null or default
 * instead of propagating. ReleaseAllCache releases every pooled instance and empties the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class ResMgr : Singleton<ResMgr>
{
    /// <summary>
    /// Empty queues are removed, so a key present here always has at least one object.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> objPool;
    /// <summary>
    /// Parentless objects, new or pooled, are placed here.
    /// </summary>
    private Vector3 parkPosition = new Vector3(1000, 0, 0);

    protected override void Init()
    {
        base.Init();
        objPool = new Dictionary<string, Queue<GameObject>>();
    }

    #region LoadAsset GameObject
    /// <summary>
    /// InstantiateAsync 加载预制件
    /// </summary>
    /// <param name="active">创建物体后是否激活</param>
    public void InstantiateAsync(string path, Action<GameObject> callBack, Transform parent = null, bool instantiateInWorldSpace = false,
         bool active = true)
    {
        GameObject instance = null;
        Queue<GameObject> pool = null;
        if (objPool.TryGetValue(path, out pool))
        {
            instance = pool.Dequeue();
            // Removing the emptied queue keeps the rule that every stored queue is non-empty.
            if (pool.Count == 0)
            {
                objPool.Remove(path);
            }
        }
        // An object recycled under a parent stays its child, so it is destroyed with that parent;
        // such a dead entry is dropped and a new instance is loaded instead.
        if (instance != null)
        {
            // Without a parent the object leaves the one it was recycled under, as a new instance
            // would have none.
            instance.transform.SetParent(parent, instantiateInWorldSpace);
            if (parent == null)
                instance.transform.position = parkPosition;

            instance.SetActive(active);
            callBack?.Invoke(instance);
        }
        else
        {

            try
            {
                // The last argument asks Addressables to track the handle, which lets
                // ReleaseInstance later release the object by the GameObject alone.
                Addressables.InstantiateAsync(path, parent, instantiateInWorldSpace, true).Completed += (value) =>
                {
                    if (value.IsValid() && value.Status == AsyncOperationStatus.Succeeded)
                    {
                        instance = value.Result;
                        // Naming after the path is what lets RecycleObj pool the object under the
                        // same key InstantiateAsync looks up.
                        instance.name = path;
                        if (parent == null)
                            instance.transform.position = parkPosition;
                        instance.SetActive(active);
                        callBack?.Invoke(instance);
                    }
                    else
                    {
                        // A failed or invalid operation still calls back, with null, so callers
                        // are never left waiting.
                        callBack?.Invoke(null);
                    }
                };
            }
            catch (Exception e)
            {

                ZLogger.Log(e.Message);
                // Exceptions thrown when the operation starts are logged and reported as a null
                // result.
                callBack(null);


            }
        }
    }

    /// <summary>
    /// Deactivates and parks the object but leaves its parent, then queues it under its current
    /// name; a renamed object lands under a different key.
    /// </summary>
    public void RecycleObj(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.position = parkPosition;
        Queue<GameObject> pool = null;
        if (objPool.TryGetValue(obj.name, out pool))
        {
            pool.Enqueue(obj);
            objPool[obj.name] = pool;
        }
        else
        {
            pool = new Queue<GameObject>();
            pool.Enqueue(obj);
            objPool.Add(obj.name, pool);
        }
    }
    #endregion

    /// <summary>
    /// 加载资源，预制件，音频，编辑器需要主动加载Prefab或者音频
    /// </summary>
    public T LoadAsset<T>(string path)
    {
        try
        {
            // WaitForCompletion blocks the calling thread until the asset is loaded.
            return Addressables.LoadAssetAsync<T>(path).WaitForCompletion();

        }
        catch (Exception e)
        {

            ZLogger.LogError(e.Message);
            return default(T);

        }
    }

    /// <summary>
    /// 加载资源，预制件，音频
    /// </summary>
    public void LoadAssetAsync<T>(string path, Action<T> callback)
    {
        try
        {
            Addressables.LoadAssetAsync<T>(path).Completed += (value) =>
            {
                if (value.IsValid() && value.Status == AsyncOperationStatus.Succeeded)
                    callback(value.Result);
                else
                {
                    callback(default(T));
                }
            };

        }
        catch (Exception e)
        {

            ZLogger.LogError(e.Message);
            callback(default(T));
        }
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    public void LoadSceneAsync(string path, Action<AsyncOperationHandle<SceneInstance>> callback = null, LoadSceneMode
         loadSceneMode = LoadSceneMode.Single, bool activateOnLoad = false)
    {
        // Loads without activating by default; the scene stays inactive until ActivateAsync is
        // called on the result, and a failed load never calls back.
        Addressables.LoadSceneAsync(path, loadSceneMode, activateOnLoad, 100).Completed += (value) =>
        {
            if (value.IsValid() && value.Status == AsyncOperationStatus.Succeeded)
            {
                callback?.Invoke(value);
            }

        };
    }

    public void UnLoadAsset<T>(T asset)
    {
        // Releases an asset obtained through LoadAssetAsync.
        Addressables.Release(asset);

    }

    public void ReleaseAllCache()
    {
        // Only pooled objects are released; instances currently in use are untouched.
        foreach (var entry in objPool)
        {
            Queue<GameObject> q = entry.Value;
            while (q.Count>0)
            {
                Addressables.ReleaseInstance(q.Dequeue());
            }
        }
        objPool.Clear();
    }
}
