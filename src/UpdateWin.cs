/*
 * Startup screen. Awake hides the progress bar and the enter button, wires the button and calls
 * OnLogoEnd, which swaps the logo for the login view and initializes Addressables. That
 * initialization ends in OnDownLoadEnd, which tells ResUpdate. Public OnResInitEnd hides the bar
 * and starts the SDK login. A successful login shows the enter button, and Update animates its
 * fill and then the letter tweens. UpdateCatalog checks for catalog updates, collects the updated
 * keys and downloads their dependencies, with Update showing byte progress. Each of its paths ends
 * in OnDownLoadEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using System;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.AddressableAssets.ResourceLocators;

public class UpdateWin : MonoBehaviour
{
    public GameObject objLogo;
    public GameObject objLogin;
    public Image loadingGress;
    public Text txtLoading;
    public Button btnEnter;
    Image btnBg;
    Transform jin, ru, you, xi;
    float btnBgTimeLeft;
    public float moveTime = 0.1f;
    public float btnBgTime = 0.7f;
    void Awake()
    {
        loadingGress.transform.parent.gameObject.SetActive(false);
        btnEnter.gameObject.SetActive(false);
        // Pressing enter reports the login, destroys this screen and starts GamePlay.
        UIExp.addClick(btnEnter, () =>
        {
            DTContorl.KillAll();
            U8SDKInterface.Instance.UMLogin("单机", true);
            Destroy(this.gameObject);
            SingletonMono<GamePlay>.Instance.OnStart();
        });

        // The logo step runs straight away in Awake.
        this.OnLogoEnd();

        // Zero keeps the fill animation in Update idle until OnSdkLogin sets it.
        btnBgTimeLeft = 0;
        btnBg = btnEnter.GetComponent<Image>();
        jin = btnEnter.transform.Find("jin");
        ru = btnEnter.transform.Find("ru");
        you = btnEnter.transform.Find("you");
        xi = btnEnter.transform.Find("xi");

    }

    void Update()
    {
        // btnBgTimeLeft counts down from btnBgTime; fill is 1 minus the remaining share, so 0.35 s left
        // of 0.7 gives 0.5.
        if (btnBgTimeLeft > 0)
        {
            btnBgTimeLeft -= Time.deltaTime;
            if (btnBgTimeLeft < 0)
            {
                btnBgTimeLeft = 0;
            }
            var bgValue = 1 - btnBgTimeLeft / btnBgTime;
            btnBg.fillAmount = bgValue;
            // Clamping btnBgTimeLeft to 0 makes the fill reach exactly 1, so the letter tweens start
            // once, on the frame the countdown ends.
            if (bgValue >= 1)
            {
                // The four letters move one after another to fixed world X positions, moveTime
                // each, so 0.4 s in all with the default value.
                Sequence sequence = DOTween.Sequence();
                sequence.Append(jin.DOMoveX(-171, moveTime));
                sequence.Append(ru.DOMoveX(-50, moveTime));
                sequence.Append(you.DOMoveX(74, moveTime));
                sequence.Append(xi.DOMoveX(196, moveTime));

            }
        }

        // Progress is shown only while a download with a positive size is running. downloadHandle
        // stays invalid until DownAssetImpl starts one.
        if (loadSize > 0 && downloadHandle.IsValid() && !downloadHandle.IsDone)
        {
            var downloadStatus = downloadHandle.GetDownloadStatus();
            var size = downloadStatus.TotalBytes;
            var downloadedSize = downloadStatus.DownloadedBytes;
            UIExp.setText(this.txtLoading, downloadedSize + "/" + size);
            // For example, 512 of 2048 bytes fills the bar to 0.25.
            loadingGress.fillAmount = (float)downloadedSize / size;
            Debug.Log("UpdateSize:" + downloadedSize + ":" + (downloadedSize / size));
        }

    }

    void OnLogoEnd()
    {
        objLogo.SetActive(false);
        objLogin.SetActive(true);

        InitAb();
    }

    void OnSdkLogin(U8LoginResult result)
    {

        if (result.isSuc)
        {
            // Restarting the countdown makes the button fill from 0 to 1 over btnBgTime.
            btnBgTimeLeft = btnBgTime;
            btnEnter.gameObject.SetActive(true);
            SingletonMono<SoundMgr>.Instance.PlaySound((int)EnumSound.BTN_CLICK);
        }
    }

    IEnumerable<object> _updateKeys;
    AsyncOperationHandle downloadHandle;
    long loadSize;
    void InitAb()
    {
        // Completion goes to OnDownLoadEnd whatever the status.
        Addressables.InitializeAsync().Completed += (AsyncOperationHandle<IResourceLocator> value) =>
        {
            this.OnDownLoadEnd();
        };
    }

    public async void UpdateCatalog()
    {
        // With autoRelease false the handle stays valid after completion; it is released at the
        // end of this method.
        AsyncOperationHandle<List<string>> handle = Addressables.CheckForCatalogUpdates(false);//检查当前是否有可更新的内容
        await handle.Task;
        Debug.Log("更新检查状态 " + handle.Status);
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            List<string> catalogs = handle.Result;
            if (catalogs != null && catalogs.Count > 0)
            {
                Debug.Log("开始下载Catalogs ");
                var updateHandle = Addressables.UpdateCatalogs(catalogs, false);
                await updateHandle.Task;
                var locators = updateHandle.Result;
                // The keys of every updated locator are kept for the download.
                var keys = new List<object>();
                foreach (var locator in locators)
                {
                    keys.AddRange(locator.Keys);
                }
                this._updateKeys = keys;
                Debug.Log("Ctalogs下载完成 " + updateHandle.Status);
                Addressables.Release(updateHandle);
                this.DownLoad();
            }
            else
            {
                Debug.Log("无需更新catalogs");
                this.OnDownLoadEnd();
            }
        }
        else
        {
            this.OnDownLoadEnd();
        }
        // The check handle is released after the update or download has started; the update
        // handle is released once its locators' keys are taken.
        Addressables.Release(handle);
    }

    public void DownLoad()
    {
        StartCoroutine(DownAssetImpl());
    }

    public IEnumerator DownAssetImpl()
    {
        // Sums the bytes still needed for every key collected in UpdateCatalog.
        var downloadsize = Addressables.GetDownloadSizeAsync(this._updateKeys);
        yield return downloadsize;
        Debug.Log("需要更新的资源大小:" + downloadsize.Result);
        loadSize = downloadsize.Result;
        if (loadSize > 0)
        {
            loadingGress.transform.parent.gameObject.SetActive(true);
            // Union downloads the dependencies of any of the keys, not only those shared by all of
            // them.
            downloadHandle = Addressables.DownloadDependenciesAsync(this._updateKeys, Addressables.MergeMode.Union);//下载依赖数据
            Debug.Log("下载总大小：" + downloadHandle.GetDownloadStatus().TotalBytes);
            yield return downloadHandle;
            Addressables.Release(downloadHandle);
            OnDownLoadEnd();
        }
        else
        {
            OnDownLoadEnd();
        }
        Addressables.Release(downloadsize);
    }

    /// <summary>
    /// Reached after init, when there are no catalogs, when the check fails, when the size is zero
    /// or when the download ends.
    /// </summary>
    void OnDownLoadEnd()
    {
        Debug.Log("下载完成");
        SingletonMono<ResUpdate>.Instance.OnDownLoaded();
    }
    public void OnResInitEnd()
    {
        Debug.Log("资源初始化完成");
        loadingGress.transform.parent.gameObject.SetActive(false);
        // The callback is set before Login so the result reaches OnSdkLogin.
        U8SDKInterface.Instance.OnLoginSuc = OnSdkLogin;
        U8SDKInterface.Instance.Login();
    }
}
