/*
 * Shows an update notice popup. Its confirm action starts a forced download through UpdateApp, and
 * its other action quits the game. ShowUpdateNotice creates the prefab, passes the texts to
 * SetData and returns the popup through popupObj. Start then copies the stored texts to the
 * labels.
 */
using System;
using UnityEngine;

public class UpdateCompelled : MonoBehaviour {

    public UILabel ContentLabel;
    public UILabel TitleLabel;
    public Transform ConfirmButton;
    public UISprite background;

    string content = string.Empty;
    string title = "新版本发布啦";
    string url = string.Empty;

	void Start () {
        ContentLabel.text = content;
        TitleLabel.text = title;
	}

	/// <summary>
	/// 显示更新弹出信息
	/// </summary>
	public static void ShowUpdateNotice(string notice_content,string notice_title,string url,out GameObject popupObj) {
        Logger.Log("URL:"+url);
		UIRoot root = FindObjectOfType<UIRoot>();
		GameObject prefab = Resources.Load ("Prefabs/Update_Compelled") as GameObject;
		GameObject go = NGUITools.AddChild (root.transform.gameObject, prefab);
		UISprite mask = go.transform.Find ("Mask").gameObject.GetComponent<UISprite>();
		mask.SetAnchor (root.gameObject, 0, 0, 0, 0);
        go.GetComponent<UpdateCompelled>().SetData(notice_content,notice_title,url);
        popupObj = go;
	}

    /// <summary>
    /// Empty strings keep the defaults, so an empty title still shows the built-in heading and an
    /// empty content shows nothing.
    /// </summary>
    void SetData(string notice_content,string notice_title,string apk_url)
    {
        if(!notice_content.Equals(string.Empty))
        this.content = notice_content;
        if(!notice_title.Equals(string.Empty))
        this.title = notice_title;
        url = apk_url;

    }

	/// <summary>
	/// Passes isForced as true, so a failed download quits the game after its alert is dismissed.
	/// </summary>
	public void UpdateGameAssets() {
        Destroy(this.gameObject);
        UpdateApp.StartUpdateProcess(url,true);
	}

	public void CloseGame() {
		GameTools.Quit ();
	}
}
