/*
 * Builds and runs the update prompt. The static AysncUpdateInfo checks an update info map and adds
 * the Update_YYB_Save prefab under the UIRoot. It then fills this component's private fields, and
 * UpdateInfoOfDialog picks which buttons show and whether the update is forced. Start later copies
 * those fields into the labels. The buttons either start a normal update, start the save update
 * through the platform call with true, or open the installYYB prompt.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdateYYBSave : MonoBehaviour
{
    /// <summary>
    /// Set to true only for Compelled in UpdateInfoOfDialog, and passed on to
    /// UpdateApp.StartUpdateProcess.
    /// </summary>
    private bool isMustUpdate = false;
    public UILabel ContentLabel;
    private string content = string.Empty;
    public UILabel TitleLabel;
    private string title = "发现新版本";
    public UILabel UpdateNormalSize;
    public UILabel UpdateSaveSize;
    private string url = string.Empty;
    private string normalSize = string.Empty; 
    private string saveSize = string.Empty; 
    /// <summary>
    /// Holds the Url argument of AysncUpdateInfo, and whether it is empty decides which path
    /// UpdateGameAssets takes.
    /// </summary>
    private string urlNormal = string.Empty;
    
    public UIButton UpdateYYBSaveButton;
    public UIButton UpdateNormalButton;
    public UIButton UpdateFull;
    public UIButton CloseButton;
    // 背景Sprite
    public UISprite background;

    // 更新类型
    public UpdateCritieria.UpdateWay typeYYB = UpdateCritieria.UpdateWay.None;

    /// <summary>
    /// Runs after AysncUpdateInfo has filled the private fields, because that method sets them in
    /// the same call that adds the object. ContentLabel must carry a LabelAutoSpacing component.
    /// </summary>
    void Start()
    {
        ContentLabel.text = content;
        UpdateNotice.LabelAutoSpacing tmp_LabelAutoSpacing = ContentLabel.GetComponent<UpdateNotice.LabelAutoSpacing>();
        tmp_LabelAutoSpacing.AdjustSpacing();
       
        TitleLabel.text = title;
        UpdateNormalSize.text = normalSize;
        UpdateSaveSize.text = saveSize;
    }
    
    // UIButton - 关闭
    public void CloseBoard()
    {
        // Also used by ShowInstallYYBDialog to close this board after it opens the prompt.
        GameObject.Destroy(this.gameObject);
        Logger.Log("Halvard call PopupScheduler.PrepareDailyMission");
    }

     // 更新弹窗
    public void UpdateGameAssets()
    {
        Logger.Log("Tester updateFromYYB.showUpdateProcess");
		GameObject tmpUIRoot = GameObject.Find("UI Root").gameObject;
        Lobby.PopupsController tmp_ctrl = Lobby.PopupsController.Find();
        if(tmp_ctrl)
        {
            tmp_ctrl.Terminate();
        }
        Logger.Log("Tester Text Url  11111= " + urlNormal);
        // A non-empty Url goes to UpdateApp with the forced flag. An empty one shows a
        // DownloadFromYYB window and calls the platform update with false.
        if (urlNormal.Length > 0)
        {
            // Destroy only takes effect at the end of the frame, so the call below still runs with
            // this component's fields.
            GameObject.Destroy(this.gameObject);
            Logger.Log("Tester Text Url  22222= " + urlNormal);
            UpdateApp.StartUpdateProcess(this.urlNormal, this.isMustUpdate);
        }
        else
        {
            Logger.Log("Tester showUpdateProcess22222");
            GameObject tmp_process = Resources.Load("Prefabs/DownloadFromYYB") as GameObject;
            GameObject download = NGUITools.AddChild(tmpUIRoot, tmp_process);
            download.name = "DownloadFromYYB";
            GameObject.Destroy(this.gameObject);
            Logger.Log("SaveUpdate checkneed update.");
            AndroidJavaClass m_ajc = new AndroidJavaClass("com.tencent.msdk.api.WGPlatform");
            bool bl = false;
            m_ajc.CallStatic("WGStartSaveUpdate", bl);
        }
    }

    // UIButton - 省流量更新
    public void UpdateSave()
    {
        // The platform save update runs only when ifYYBinstall is exactly "0". A missing key or
        // any other value opens the installYYB prompt instead. Both paths first call Terminate on
        // the popup controller.
        if (UpdateCritieria.m_saveUpdateInfoMap.ContainsKey("ifYYBinstall") && "0" == UpdateCritieria.m_saveUpdateInfoMap["ifYYBinstall"])
        {
            Lobby.PopupsController tmp_ctrl = Lobby.PopupsController.Find();
            if(tmp_ctrl)
            {
                tmp_ctrl.Terminate();
            }
            Logger.Log("SaveUpdate checkneed update.");
            AndroidJavaClass m_ajc = new AndroidJavaClass("com.tencent.msdk.api.WGPlatform");
            bool bl = true;
            m_ajc.CallStatic("WGStartSaveUpdate", bl);
        }
        else
        {
            Lobby.PopupsController tmp_ctrl = Lobby.PopupsController.Find();
            if(tmp_ctrl)
            {
                tmp_ctrl.Terminate();
            }
            ShowInstallYYBDialog();
        }
    }
    
    // 显示下载YYB安装提示框
	public void ShowInstallYYBDialog()
	{       
		GameObject tmpUIRoot = GameObject.Find("UI Root").gameObject;
		// Removes any earlier prompt, so at most one stays once the deferred destroy takes effect.
		if(tmpUIRoot.transform.Find("InstallYYB") != null)
		{
			GameObject.Destroy(tmpUIRoot.transform.Find("InstallYYB").gameObject);
		}

		GameObject tmp = Resources.Load("Prefabs/InstallYYB") as GameObject;
		GameObject child = NGUITools.AddChild(tmpUIRoot,tmp);
		child.name = "InstallYYB";              //子窗口对象名字
		var installYYB = child.gameObject.GetComponent<installYYB>();
		Logger.Log("Tester ShowInstallYYBDialog before");
		if (installYYB)
		{   
			Logger.Log("Tester ShowInstallYYBDialog");       
			// Passes the update way on, so the prompt's close button can send it back to
			// UpdateCritieria.FilterAndShow.
			installYYB.setTypeOfUpdate(typeYYB);
		}
		
		CloseBoard();
		return;
	}

    // 获取字节数组长度的格式化string
    private string GetFormatedBytesString(int bytesLength)
    {
        string formatedBytesString = string.Empty;

        // Uses decimal units with integer division: 2,500,000 gives "2MB", 999,999 gives "999KB",
        // and exactly 1,000,000 gives "1000KB".
        if (bytesLength > 1000000)
        {
            formatedBytesString = string.Format("{0}MB", bytesLength / 1000000);
        }
        else
        {
            formatedBytesString = string.Format("{0}KB", bytesLength / 1000);
        }
        return formatedBytesString;
    }
    // 上次更新uid
    static  uint userID = 0; 
    /// <summary>
    /// Gives back the built popup through popupObj, or null when any check fails. The static userID
    /// holds the last Uin seen, across calls.
    /// </summary>
    static public void AysncUpdateInfo(Dictionary<string, string> m_saveUpdateInfoMap, bool ifFromYYBInstall, UpdateCritieria.UpdateWay type,string Url, out GameObject popupObj) 
    {
        Logger.Log("Tester Text Url  11111= " + Url);
        popupObj = null;
        // An optional prompt shows once per user; a new Uin resets the flag, and a popup from the
        // store-install path or a forced update skips this check.
        if(ifFromYYBInstall == false && type != UpdateCritieria.UpdateWay.Compelled)
        {
            // For example, after a popup for Uin A the flag is false, so a second call for A
            // returns null, while a call for Uin B sets the flag again.
            if(userID != LocalStorage.Uin)
            {
                userID = LocalStorage.Uin;
                LocalStorage.CanAlternativeUpdateDisplay = true;
                Logger.Log("AysncUpdateInfo:888888");
            }
            if( LocalStorage.CanAlternativeUpdateDisplay == false )
            {  
                Logger.Log("AysncUpdateInfo:999999");
                popupObj = null;
                return;
            }
        }
        
        // updateMethod, newApkSize and patchSize must all be present and non-empty, and
        // updateMethod must be "1" or "2". Otherwise the method returns null and leaves the
        // display flag as it was.
        if (!m_saveUpdateInfoMap.ContainsKey("updateMethod") || string.IsNullOrEmpty(m_saveUpdateInfoMap["updateMethod"]))
        {
            Logger.Log("AysncUpdateInfo:11111111");
            popupObj = null;
            return;
        }

        if (!m_saveUpdateInfoMap.ContainsKey("newApkSize") || string.IsNullOrEmpty(m_saveUpdateInfoMap["newApkSize"]))
        {
            Logger.Log("AysncUpdateInfo:22222222");
            popupObj = null;
            return;
        }

        if (!m_saveUpdateInfoMap.ContainsKey("patchSize") || string.IsNullOrEmpty(m_saveUpdateInfoMap["patchSize"]))
        {
            Logger.Log("AysncUpdateInfo:3333333");
            popupObj = null;
            return;
        }
        
        if (("1" != m_saveUpdateInfoMap["updateMethod"]) && ("2" != m_saveUpdateInfoMap["updateMethod"]))
        {
            Logger.Log("AysncUpdateInfo:4444444");
            popupObj = null;
            return;
        }

        string content = string.Empty;
        if (m_saveUpdateInfoMap.ContainsKey("newFeature") && !string.IsNullOrEmpty(m_saveUpdateInfoMap["newFeature"]))
        {
            content = m_saveUpdateInfoMap["newFeature"];
        }
        string url = string.Empty;
        if (m_saveUpdateInfoMap.ContainsKey("updateDownloadUrl") && !string.IsNullOrEmpty(m_saveUpdateInfoMap["updateDownloadUrl"]))
        {
            url = m_saveUpdateInfoMap["updateDownloadUrl"];
        }
        int originalSize = 0;
        int saveSize = 0;
        // TryParse leaves 0 when the text is not a number, so a bad size shows as "0KB".
        int.TryParse(m_saveUpdateInfoMap["patchSize"], out saveSize);
        int.TryParse(m_saveUpdateInfoMap["newApkSize"], out originalSize);

        Logger.Log("URL:" + url);

        var UIRootObj = GameObject.FindObjectOfType<UIRoot>() as UIRoot;
        var popUpPrefab = Resources.Load("Prefabs/Update_YYB_Save") as GameObject;
        var popupObject = NGUITools.AddChild(UIRootObj.transform.gameObject, popUpPrefab);


        // The prefab must have a Mask child with a UISprite, which is anchored to the UIRoot with
        // zero offsets.
        UISprite tmpBackground = popupObject.transform.Find("Mask").gameObject.GetComponent<UISprite>();
        tmpBackground.SetAnchor(UIRootObj.gameObject, 0, 0, 0, 0);

        Logger.Log("AysncUpdateInfo:55555555");

        // These private fields can be set from the static method because it belongs to the same
        // class. They are filled before Start copies them into the labels.
        popupObject.GetComponent<UpdateYYBSave>().content = content;
        popupObject.GetComponent<UpdateYYBSave>().url = url;
        popupObject.GetComponent<UpdateYYBSave>().urlNormal = Url;
        
        popupObject.GetComponent<UpdateYYBSave>().normalSize = popupObject.GetComponent<UpdateYYBSave>().GetFormatedBytesString(originalSize);
        
        popupObject.GetComponent<UpdateYYBSave>().saveSize = popupObject.GetComponent<UpdateYYBSave>().GetFormatedBytesString(saveSize);

         Logger.Log("AysncUpdateInfo:66666666");
        // Runs after the fields are set. It records the type and sets button visibility before the
        // first frame shows the popup.
        popupObject.GetComponent<UpdateYYBSave>().UpdateInfoOfDialog(m_saveUpdateInfoMap, type);

         Logger.Log("AysncUpdateInfo:7777777");

        // The flag is cleared only after a popup is built, so a call that bails out early leaves
        // the next call free to show one.
        LocalStorage.CanAlternativeUpdateDisplay=false;
        popupObj = popupObject;
    }
    
    // 根据升级方式调整提示框显示
    void UpdateInfoOfDialog(Dictionary<string,string> m_saveUpdateInfoMap,UpdateCritieria.UpdateWay type)
    {
        typeYYB = type;
        // Compelled hides the close button and forces the update. Alternative clears the forced
        // flag, and any other type keeps the default false.
        if ( type == UpdateCritieria.UpdateWay.Compelled)
        {
            Logger.Log("Tester UpdateCompelled");
            CloseButton.gameObject.SetActive(false);
            isMustUpdate = true;
        }
        if(type == UpdateCritieria.UpdateWay.Alternative)
        {
            Logger.Log("Tester UpdateAlternative");
            isMustUpdate = false;
        }
        
        // Method "1" shows both update buttons but hides the two size labels.
        if (m_saveUpdateInfoMap.ContainsKey("updateMethod") && "1" == m_saveUpdateInfoMap["updateMethod"])
        {
            UpdateYYBSaveButton.gameObject.SetActive(true);
            UpdateNormalButton.gameObject.SetActive(true);
            
            UpdateNormalSize.gameObject.SetActive(false);
            UpdateSaveSize.gameObject.SetActive(false);          
            UpdateFull.gameObject.SetActive(false);
        }

        // Method "2" shows both buttons together with the size labels. UpdateFull stays hidden in
        // both cases.
        if (m_saveUpdateInfoMap.ContainsKey("updateMethod") && "2" == m_saveUpdateInfoMap["updateMethod"])
        {
            UpdateYYBSaveButton.gameObject.SetActive(true);
             UpdateNormalButton.gameObject.SetActive(true);
               UpdateNormalSize.gameObject.SetActive(true);
            UpdateSaveSize.gameObject.SetActive(true);
            UpdateFull.gameObject.SetActive(false);
        }
    }

}
