/*
 * Drives the DownloadFromYYB progress window. Awake finds the speed label, the tip label and the
 * slider by fixed child paths under Background and resets them, so the other instance methods
 * depend on Awake having run. setTextOfTip replaces the tip, and updateProcess maps a 0–100
 * percentage onto the slider and the label. The static showUpdateProcess acts as a toggle under
 * the UIRoot: it destroys an existing child named DownloadFromYYB, or otherwise creates one.
 */
using UnityEngine;

public class updateFromYYB : MonoBehaviour {
	
	private UILabel download_status;
	private UILabel tips;
	private UISlider progress_slider;
	
	void Awake () {
		download_status = this.transform.Find("Background/Speed").GetComponent<UILabel>();
		
		tips = this.transform.Find("Background/Tips").GetComponent<UILabel>();

		progress_slider = this.transform.Find("Background/Progress Bar").GetComponent<UISlider>();
		progress_slider.value = 0;
		
		download_status.text = string.Empty;
		tips.text = "正在下载资源，待会儿记得点安装哟！";
	}
	
	public void setTextOfTip(string text)
	{
		Logger.Log("Tester setTextOfTip33333" + text);
		tips.text = text;
	}
	
	// 显示下载框
	static public void showUpdateProcess()
	{
		var UIRootObj = GameObject.FindObjectOfType<UIRoot>() as UIRoot;
		Logger.Log("Tester showUpdateProcess");
		// The window is found by name, which matches the name that every spawner in this document
		// gives it.
		var updatePopupTransform = UIRootObj.transform.Find("DownloadFromYYB");
		var updatePopupObject = updatePopupTransform != null ? updatePopupTransform.gameObject : null;
		if(updatePopupObject)
		{
			Logger.Log("Tester showUpdateProcess11111");
			GameObject.Destroy(updatePopupObject);
			return;
		}
		
		Logger.Log("Tester showUpdateProcess22222");
		var popUpPrefab = Resources.Load("Prefabs/DownloadFromYYB") as GameObject;
	    var popupObject = NGUITools.AddChild(UIRootObj.transform.gameObject, popUpPrefab);
		popupObject.name = "DownloadFromYYB";              //子窗口对象名字
	}
	
	
	public void updateProcess(float Process)
	{	
		float max = 100;
		// Dividing by 100 turns a percentage into the slider's 0–1 range; for example, 47.8
		// becomes 0.478.
		progress_slider.value = Process/max;          //设置窗口滑动界面进度条滑动完成度
		// Floor drops the fraction, so 47.8 shows as "47%".
		download_status.text = string.Format("{0}%",Mathf.Floor(Process/1));    //动态设置进度条中的下单显示状态，这里显示的是百分比进度
		
		// Any value above 99 counts as finished: for example, 99.5 snaps the bar to 1, shows
		// "100.00%" and switches the tip text.
		if(progress_slider.value >0.99)
		{
			download_status.text = string.Format("100.00%");
			progress_slider.value = 1;
			tips.text = string.Format("下载已经完成，请点击安装!");
		}
		
	}
	
	
	
}
