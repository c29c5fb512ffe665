/*
 * Handles the two buttons of a popup. The install button calls Terminate on the lobby popup
 * controller and calls the static WGStartSaveUpdate of an Android Java class with true. It then
 * adds a DownloadFromYYB window under "UI Root", sets that window's tip text, and destroys this
 * popup. The close button passes the way stored by setTypeOfUpdate to
 * UpdateCritieria.FilterAndShow, calls Begin on the controller, and destroys itself.
 */
using UnityEngine;

public class installYYB : MonoBehaviour {
	
	
	void Awake () {		
	}
	
	// UIButton - 安装
	public void InstallYYB()
	{ 
        Lobby.PopupsController tmp_ctrl = Lobby.PopupsController.Find();
        if (tmp_ctrl)
        {
            tmp_ctrl.Terminate();
        }
        Logger.Log("SaveUpdate checkneed update.");
        AndroidJavaClass m_ajc = new AndroidJavaClass("com.tencent.msdk.api.WGPlatform");
        bool bl = true;
        m_ajc.CallStatic("WGStartSaveUpdate", bl);
		
		// 更新应用包
		Logger.Log("Tester updateFromYYB.showUpdateProcess");
		GameObject tmpUIRoot = GameObject.Find("UI Root").gameObject;
		
		Logger.Log("Tester showUpdateProcess22222");
		GameObject tmp = Resources.Load("Prefabs/DownloadFromYYB") as GameObject;
		GameObject child = NGUITools.AddChild(tmpUIRoot,tmp);
		child.name = "DownloadFromYYB";              //子窗口对象名字
		// GetComponent gives null when the prefab lacks updateFromYYB, so the tip text is only set
		// when that component exists.
		var process = child.gameObject.GetComponent<updateFromYYB>();
		Logger.Log("Tester Tmp.setTextOfTip11111");
		if(process)
		{
			Logger.Log("Tester Tmp.setTextOfTip22222");
			string text = string.Format("正在下载应用宝，待会儿记得点安装哟！");
			process.setTextOfTip(text);
		}
		
		GameObject.Destroy(this.gameObject);    
		return;
	}
	
	// UIButton - 关闭
	public void cancelInstallYYB()
	{
		GameObject popupObject = null; 
		Logger.Log("Tester cancelInstallYYB.Quit");
		UpdateCritieria.FilterAndShow(typeTmp, out popupObject);
		Lobby.PopupsController tmp_ctrl = Lobby.PopupsController.Find();
        if (tmp_ctrl)
        {
            tmp_ctrl.Begin();
        }

		GameObject.Destroy(this.gameObject);    
	}
	
	/// <summary>
	/// Stays None unless setTypeOfUpdate runs first; ShowInstallYYBDialog calls it right after
	/// spawning.
	/// </summary>
	private UpdateCritieria.UpdateWay typeTmp = UpdateCritieria.UpdateWay.None;
	public void setTypeOfUpdate(UpdateCritieria.UpdateWay type)
	{
		typeTmp = type;
	}
}
