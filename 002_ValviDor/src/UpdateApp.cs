/*
 * Downloads an update package on a background thread, shows its progress in an NGUI popup, and
 * then passes the finished file to Android for installation. StartUpdateProcess creates the popup
 * and calls Prepare with the URL. Start then subscribes to HttpDownloadHelper's static events and
 * launches the thread. The event handlers only store sizes, the error text or a success flag in
 * fields. Each frame, Update reads those fields to draw the bar, show a failure alert or start
 * installation once.
 */
using System;
using System.Threading;

using UnityEngine;

public class UpdateApp : MonoBehaviour {

    /// <summary>
    /// Sets how finely the bar moves: the slider snaps to multiples of this value, so 0.05 gives 20
    /// steps of 5% each, while the label still shows two decimals.
    /// </summary>
    public float magic = 0.05f;

    private string errorDesp = string.Empty;
    /// <summary>
    /// Cleared when the failure alert is raised, so Update stops all further work and the alert is
    /// not shown again.
    /// </summary>
    private bool isDoable = true;

    private UILabel download_status;
    private UILabel tips;
    private UISlider progress_slider;
    private long totalSize;
    private long curSize;
    /// <summary>
    /// Paired with isSuccess so installation happens on only one frame; Update clears it before
    /// calling Install_apk.
    /// </summary>
    private bool isOnce;
    /// <summary>
    /// Set once the total size has arrived and the smart-update check has run, so that check and
    /// the tips text change happen only once.
    /// </summary>
    private bool isConsulted = false;
    private bool isSmartUpdate = false;
    private bool isSuccess;
    private string apkPath = string.Empty;
    private string fileCache;
    /// <summary>
    /// For forced updates, dismissing the failure alert also quits the game.
    /// </summary>
    private bool isCompelled = false;

    /// <summary>
    /// StartUpdateProcess calls this right after creating the popup, before Start runs, so apkPath
    /// is already set when the download thread starts.
    /// </summary>
    public void Prepare(string url,bool isForced)
    {
        this.apkPath = url;
        isCompelled = isForced;
    }

    void Start() {
        download_status = transform.Find("Background/Speed").GetComponent<UILabel>();
        tips = transform.Find("Background/Tips").GetComponent<UILabel>();
        progress_slider = transform.Find("Background/Progress Bar").GetComponent<UISlider>();
        progress_slider.value = 0;
        download_status.text = string.Empty;
        tips.text = "正在下载资源，待会儿记得点安装哟！";

        // Install_apk rebuilds the downloaded file's path from this same directory plus the file
        // name.
        fileCache = Application.persistentDataPath + "/download/";
        // The handlers are attached before the thread starts so that no early size or failure
        // notification is missed.
        HttpDownloadHelper.DownloadCurSize += new HttpDownloadHelper.NotifySize(OnCurSizeChanged);
        HttpDownloadHelper.DownloadPackageTotalSize += new HttpDownloadHelper.NotifySize (OnTotalSizeInit);
        HttpDownloadHelper.DownloadFailedEvent += new HttpDownloadHelper.NotifyFailed (OnErrorOccur);
        HttpDownloadHelper.DownloadSuccessEvent += new Action (OnSuccess);
        Logger.Log("HttpDownloadHelper"+fileCache);
        StartDownloader();
    }

    private void StartDownloader() {
        // The download call blocks, so it runs off the main thread; apkPath is passed as the
        // thread's start argument.
        Thread loginThread = new Thread(Download);
        loginThread.Start(apkPath);
    }

    // 线程：阻塞方式，访问服务器
    void Download(object file) {
        HttpDownloadHelper.Instance.DownloadApkAsyn(file.ToString(),fileCache);
    }

    void OnDisable() {
        HttpDownloadHelper.DownloadCurSize -= new HttpDownloadHelper.NotifySize(OnCurSizeChanged);
        HttpDownloadHelper.DownloadPackageTotalSize -= new HttpDownloadHelper.NotifySize (OnTotalSizeInit);
        HttpDownloadHelper.DownloadFailedEvent -= new HttpDownloadHelper.NotifyFailed (OnErrorOccur);
        HttpDownloadHelper.DownloadSuccessEvent -= new Action (OnSuccess);
    }

    void OnCurSizeChanged(long cur) {
        curSize = cur;
    }

    void OnTotalSizeInit(long total) {
        totalSize = total;
    }

    void OnErrorOccur(string desp) {
        errorDesp = desp;
    }

    void OnSuccess() {
        isSuccess = true;
        isOnce = true;
    }

    /// <summary>
    /// Takes the file name after the URL's last slash (a/b/game.apk gives fileCache + game.apk) and
    /// calls the static Java method install on the current activity with that path and smart or
    /// ordinary. Exceptions are logged, then rethrown.
    /// </summary>
    void Install_apk() {

        try {
            using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) {
                    if (apkPath != null)
                    {
                        string apkName = apkPath.Substring(apkPath.LastIndexOf("/") + 1);
                        string path = fileCache + apkName;
                        Logger.Log("Marlow Install_apk"+path);
                        string type = isSmartUpdate?"smart":"ordinary";
                        jo.CallStatic("install",new object[]{path,type});
                    }
                }
            }
        } catch (UnityException ex) {
            Logger.Log("Marlow UnityException"+ex.ToString());
            throw ex;
        } catch (NullReferenceException ex2) {
            Logger.Log("MarlowException"+ex2.ToString());
            throw ex2;
        }

    }

	/// <summary> 
	/// 开始更新
	/// </summary>
	public static void StartUpdateProcess(string url, bool isForced) {
		UIRoot root = FindObjectOfType<UIRoot>();
        GameObject prefab = Resources.Load("Prefabs/DownloadProgress") as GameObject;
        GameObject go = NGUITools.AddChild(root.transform.gameObject, prefab);
        UITexture mask = go.transform.Find("Mask").gameObject.GetComponent<UITexture>();
        mask.SetAnchor(root.gameObject, 0, 0, 0, -570);
        go.GetComponent<UpdateApp>().Prepare(url,isForced);
	}

    void Update() {
        float ratio = 0f;

        if (!isDoable) return;

        if (!isConsulted) {
            if (totalSize > 0) {
                isSmartUpdate = UpdateCritieria.isSmartUpdate();
                if (isSmartUpdate) {
                    // Worked example: totalSize 12345678 gives 12345.678, then 1234.5678, which is
                    // truncated to 1234 and shown as 12.34.
                    float capacity = totalSize/1000f/10;
                    capacity = (int)capacity;
                    Logger.Log("HttpDownloadHelper capacity:"+capacity);
                    tips.text = string.Format("正在下载资源，待会儿记得点安装哟！升级仅需 {0}M",capacity/100f);
                }
                isConsulted = true;
            }
        }
        if (totalSize > 0) {
            ratio = (float)curSize/(float)totalSize;
        }
        // Ratios within 0.0001 of one are forced to full. Without this, 0.99995 would give step 19
        // and leave the bar at 0.95.
        if (ratio-1 < 0.0001f && ratio-1 > -0.0001f) {
           	download_status.text = string.Format("100.00%"); 
            progress_slider.value = 1f;
        } else {
            // Example: a ratio of 0.37 gives step 7 and a slider value of 0.35, while the label
            // shows Floor(3700)/100 = 37%.
            int step = (int)(ratio/magic);
            progress_slider.value = step * magic;
            download_status.text = string.Format("{0}%",Mathf.Floor(ratio*10000)/100f);
        }

        if (errorDesp != string.Empty) {
            isDoable = false;
            Alert.ShowAlert("下载失败。"+errorDesp,()=>{
                Destroy(gameObject);
                if(isCompelled){
                    GameTools.Quit();   
                }
            },null,AlertType.NORMAL);
        }

        // Because isOnce is cleared first, Install_apk runs only once even though Update keeps
        // running every frame.
        if (isSuccess && isOnce)
        {
            isOnce = false;
            Install_apk();
        }
    }
}
