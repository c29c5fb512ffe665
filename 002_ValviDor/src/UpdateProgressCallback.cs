/*
 * Receives string notifications about an external download and keeps the results in fields that
 * other code can poll. Awake stores the instance in a static field and keeps its object alive
 * across scene loads. Messages take the form key:value. The key downloadfail records a failure and
 * its reason code, and localsavepath records the saved file's path. Any other key moves the
 * updateFromYYB bar on the DownloadFromYYB child of the UIRoot.
 */
using UnityEngine;
using System;
using System.IO;

public class UpdateProgressCallback : MonoBehaviour
{
	private static UpdateProgressCallback _UpdateProgressCallback;

	/// <summary>
	/// Filled by OnNotifySaveUpdateInfo; it is static, so it can be read without the instance.
	/// </summary>
	public static string SaveUpdateInfo = string.Empty;

	[NonSerialized]
	public int DownloadProgress = 0;
	[NonSerialized]
	public bool DownloadFailed = false;
	[NonSerialized]
	public int DownloadFailedReason = 0;
	[NonSerialized]
	public string LocalSavePath = string.Empty;
	//获取回调实例
	public static UpdateProgressCallback GetInstance()
	{
		// Returns the most recently awakened instance, or null before any Awake has run.
		return _UpdateProgressCallback;
	}

	void Awake()
	{
		_UpdateProgressCallback = this;
		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// Resets progress and failure state before a new download; LocalSavePath is kept.
	/// </summary>
	public void ClearDownloadState()
	{
		this.DownloadProgress = 0;
		this.DownloadFailed = false;
		this.DownloadFailedReason = 0;
	}

	//定义回调方法，携带一个字符串参数
	public void OnNotifySaveUpdateInfo(string saveUpdateInfo)
	{
        Logger.Log ("Tobin Add For YYB Update!!!!!!!!!!!!!");
		Logger.Log ("Tobin 查询成功->OnNotifySaveUpdateInfo, saveUpdateInfo is:" + saveUpdateInfo);
		SaveUpdateInfo = saveUpdateInfo;
	}

    public void helloTest()
    {
        Logger.Log ("Tobin Add For helloTest!!!!!!!!!!!!!");
    }

    /// <summary>
    /// Closes any open popup first, then starts a non-forced download. A failure there only closes
    /// the progress popup and does not quit the game.
    /// </summary>
    public void installYYBurl(string url)
    {
        //update popup
        Lobby.PopupsController popup = Lobby.PopupsController.Find();
        if(popup)
        {
            popup.Terminate();
        }
        Logger.Log ("Tobin Add For installYYBurl!!!!!!!!!!!!!");
        UpdateApp.StartUpdateProcess(url,false);
    }

	//定义回调方法，携带一个字符串参数
	public void OnNotifyDownloadProgress(string progressMsg)
	{
		// Splitting on every colon means a value that itself contains a colon gives more than two
		// parts, so that message is only logged.
		string[] succAndProgress = progressMsg.Split (new char[]{ ':' });
		if (succAndProgress.Length != 2) {
			Logger.Log ("hldnDownload From unity, we get rawMessage from downloader:{0}", progressMsg);
			return;
		}

		if (succAndProgress [0] == "downloadfail") {
			Logger.Log ("hldnDownload From unity, we get download failed, reason is:{0}", succAndProgress [1]);
			// TryParse writes 0 when it fails, so a non-numeric reason leaves DownloadFailedReason
			// at 0 while DownloadFailed is still set.
			int.TryParse (succAndProgress [1], out this.DownloadFailedReason);
			this.DownloadFailed = true;
			return;
		} else if (succAndProgress [0] == "localsavepath") {
			Logger.Log ("hldnDownload From unity, we get local save path is:{0}", succAndProgress [1]);
			this.LocalSavePath = succAndProgress [1];
			if (System.IO.File.Exists (this.LocalSavePath)) {
				Logger.Log ("hldnDownload From unity, hldnDownload local save path  exist:{0}", this.LocalSavePath);
			} else {
				Logger.Log ("hldnDownload From unity, hldnDownload local save path  not exist:{0}", this.LocalSavePath);
			}
			return;
		} else {
			// A key other than progress, or an unparsable number such as progress:abc, reports 0;
			// progress:42 reports 42.
			int progressValue = 0;
			if (succAndProgress [0] == "progress") {
				int.TryParse (succAndProgress [1], out progressValue);
			}

			//process bar
			UIRoot root = FindObjectOfType<UIRoot>();
			// The bar is optional: if the child or its component is missing, only DownloadProgress
			// is updated.
			Transform ppbTransform = root.transform.Find("DownloadFromYYB");
			GameObject ppb = ppbTransform ? ppbTransform.gameObject : null;
			if (ppb)
			{
				updateFromYYB uppb = ppb.GetComponent<updateFromYYB>();
				if(uppb)
				{
					uppb.updateProcess(progressValue);
				}
			}

			this.DownloadProgress = progressValue;
			string progress = string.Format("Progress parsed is:{0}", progressValue);
			Logger.Log ("UniWebViewDialog hldnDownload From unity, we get progress:{0}", progress);
			if (progressValue == 100) {
				Logger.Log ("hldnDownload From unity, we get progress 100~");
			}
		}
	}

	/// <summary>
	/// Handles the same keys as OnNotifyDownloadProgress, but only moves the bar and leaves
	/// DownloadProgress unchanged.
	/// </summary>
	public void OnNotifyAPPDownloadProgress(string progressMsg)
	{
		string[] succAndProgress = progressMsg.Split (new char[]{ ':' });
		int progressValue = 0;
		if (succAndProgress [0] == "downloadfail") {
			Logger.Log ("hldnDownload From unity, we get download failed, reason is:{0}", succAndProgress [1]);
			int.TryParse (succAndProgress [1], out this.DownloadFailedReason);
			this.DownloadFailed = true;
			return;
		} else if (succAndProgress [0] == "localsavepath") {
			Logger.Log ("hldnDownload From unity, we get local save path is:{0}", succAndProgress [1]);
			this.LocalSavePath = succAndProgress [1];
			if (System.IO.File.Exists (this.LocalSavePath)) {
				Logger.Log ("hldnDownload From unity, hldnDownload local save path  exist:{0}", this.LocalSavePath);
			} else {
				Logger.Log ("hldnDownload From unity, hldnDownload local save path  not exist:{0}", this.LocalSavePath);
			}
			return;
		} else {
			if (succAndProgress [0] == "progress") {
				int.TryParse (succAndProgress [1], out progressValue);
			}
			//process bar
			UIRoot root = FindObjectOfType<UIRoot>();
			Transform ppbTransform = root.transform.Find("DownloadFromYYB");
			GameObject ppb = ppbTransform ? ppbTransform.gameObject : null;
			if (ppb)
			{
				updateFromYYB uppb = ppb.GetComponent<updateFromYYB>();
				if(uppb)
				{
					uppb.updateProcess(progressValue);
				}
			}
		}
	}
}
