// Stand-in for Unity's Addressables and ResourceManagement packages: only the members this game calls.
// Operations finish at the start of the next frame (Engine.Frame); WaitForCompletion finishes at once.
// Assets come from Engine.Prefabs, text files under the game's folder, or blank placeholders (Engine.LoadAsset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;
    }

    /// <summary>The shared state behind the handle structs.</summary>
    internal sealed class AsyncOp
    {
        internal bool done, released;
        internal AsyncOperationStatus status;
        internal object result;
        Func<object> work;
        readonly List<KeyValuePair<Delegate, Action>> callbacks = new List<KeyValuePair<Delegate, Action>>();
        TaskCompletionSource<object> tcs;

        internal static AsyncOp Start(Func<object> work)
        {
            var op = new AsyncOp { work = work };
            Engine.Defer(op.Complete);
            return op;
        }

        internal void Complete()
        {
            if (done) return;
            try { result = work?.Invoke(); status = AsyncOperationStatus.Succeeded; }
            catch (Exception e) { status = AsyncOperationStatus.Failed; Debug.LogError(e.Message); }
            work = null;
            done = true;
            var list = callbacks.ToArray();
            callbacks.Clear();
            foreach (var cb in list) try { cb.Value(); } catch (Exception e) { Engine.LogException(e); }
            tcs?.TrySetResult(result);
        }

        internal void AddCallback(Delegate key, Action cb) { if (done) cb(); else callbacks.Add(new KeyValuePair<Delegate, Action>(key, cb)); }
        internal void RemoveCallback(Delegate key) { callbacks.RemoveAll(p => p.Key == key); }

        internal Task<object> Task
        {
            get
            {
                if (tcs == null) { tcs = new TaskCompletionSource<object>(); if (done) tcs.TrySetResult(result); }
                return tcs.Task;
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly AsyncOp m_Op;
        internal AsyncOperationHandle(AsyncOp op) { m_Op = op; }

        public TObject Result { get { return m_Op != null && m_Op.result is TObject t ? t : default(TObject); } }
        public AsyncOperationStatus Status { get { return m_Op == null ? AsyncOperationStatus.None : m_Op.status; } }
        public bool IsDone { get { return m_Op != null && m_Op.done; } }
        public bool IsValid() { return m_Op != null && !m_Op.released; }
        public Task<TObject> Task { get { var op = m_Op; return op.Task.ContinueWith(t => op.result is TObject r ? r : default(TObject), TaskContinuationOptions.ExecuteSynchronously); } }
        /// <summary>
        /// Only IsDone is filled in here: the byte counts always stay zero, whereas Unity reports
        /// the bytes to fetch and those fetched so far.
        /// </summary>
        public DownloadStatus GetDownloadStatus() { return new DownloadStatus { IsDone = IsDone }; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var h = this; var cb = value; m_Op.AddCallback(value, () => cb(h)); }
            remove { m_Op.RemoveCallback(value); }
        }

        public TObject WaitForCompletion() { m_Op.Complete(); return Result; }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) { return new AsyncOperationHandle(h.m_Op); }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly AsyncOp m_Op;
        internal AsyncOperationHandle(AsyncOp op) { m_Op = op; }

        public object Result { get { return m_Op?.result; } }
        public AsyncOperationStatus Status { get { return m_Op == null ? AsyncOperationStatus.None : m_Op.status; } }
        public bool IsDone { get { return m_Op != null && m_Op.done; } }
        public bool IsValid() { return m_Op != null && !m_Op.released; }
        public DownloadStatus GetDownloadStatus() { return new DownloadStatus { IsDone = IsDone }; }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneData m_Data;
        internal string m_Key;
        internal LoadSceneMode m_Mode;

        public Scene Scene { get { return new Scene(m_Data.handle); } }

        /// <summary>Activates the loaded scene on the next frame (once, however often it is asked).</summary>
        public AsyncOperation ActivateAsync()
        {
            var op = new AsyncOperation();
            var self = this;
            if (!m_Data.loaded && !m_Data.activating)
            {
                m_Data.activating = true;
                Engine.Defer(() => { Engine.ActivateScene(self.m_Data, self.m_Key, self.m_Mode); op.Finish(); });
            }
            else Engine.Defer(op.Finish);
            return op;
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        IEnumerable<object> Keys { get; }
    }

    internal sealed class LocalLocator : IResourceLocator
    {
        public IEnumerable<object> Keys { get { return new List<object>(Engine.Prefabs.Keys); } }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None = 0, UseFirst = 0, Union = 1, Intersection = 2 }

        static AsyncOperationHandle<T> Op<T>(Func<object> work) { return new AsyncOperationHandle<T>(AsyncOp.Start(work)); }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() { return Op<IResourceLocator>(() => new LocalLocator()); }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Op<TObject>(() => Engine.LoadAsset(typeof(TObject), key?.ToString(), true));
        }

        /// <summary>A copy of the prefab at key (a blank placeholder when none is registered), made when the operation finishes.</summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Op<GameObject>(() =>
            {
                var prefab = (GameObject)Engine.LoadAsset(typeof(GameObject), key?.ToString(), true);
                return parent != null ? Object.Instantiate(prefab, parent, instantiateInWorldSpace) : Object.Instantiate(prefab);
            });
        }

        /// <summary>Loads the scene at key (its builder in Engine.SceneBuilders runs on activation); with
        /// activateOnLoad it is activated as it finishes, else by SceneInstance.ActivateAsync.</summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            // The priority argument is ignored here; in Unity it is passed on to the scene load.
            var k = key?.ToString();
            return Op<SceneInstance>(() =>
            {
                var si = new SceneInstance { m_Data = Engine.NewScene(k), m_Key = k, m_Mode = loadMode };
                if (activateOnLoad) { si.m_Data.activating = true; Engine.ActivateScene(si.m_Data, k, loadMode); }
                return si;
            });
        }

        public static void Release<TObject>(TObject obj)
        {
            if (obj is GameObject go && !go.m_Asset) Object.Destroy(go);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { if (handle.m_Op != null) handle.m_Op.released = true; }
        public static void Release(AsyncOperationHandle handle) { if (handle.m_Op != null) handle.m_Op.released = true; }

        /// <summary>Destroys an instance made by InstantiateAsync.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            // Any non-null object is destroyed and gives true here, even one not made by
            // InstantiateAsync, whereas Unity returns false for an object it did not instantiate.
            if (instance == null) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>
        /// Always an empty list here, so no catalog is ever found out of date, unlike Unity, which
        /// checks the remote catalogs.
        /// </summary>
        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true) { return Op<List<string>>(() => new List<string>()); }

        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs = null, bool autoReleaseHandle = true)
        {
            return Op<List<IResourceLocator>>(() => new List<IResourceLocator> { new LocalLocator() });
        }

        /// <summary>Everything is local: nothing to download.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) { return Op<long>(() => 0L); }

        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            // The keys, mode and autoReleaseHandle arguments are ignored and nothing is
            // downloaded; the handle is not released when the operation finishes, as Unity's
            // autoReleaseHandle would do.
            return new AsyncOperationHandle(AsyncOp.Start(() => null));
        }
    }
}
