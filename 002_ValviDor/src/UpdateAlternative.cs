/*
 * Shows an optional-update popup and handles its buttons. ShowUpdateNotice instantiates the
 * Update_Alternative prefab under the UIRoot and passes the text and URL to SetData. Start then
 * writes them into the labels. Each user sees the popup at most once until LocalStorage.Uin
 * changes. The update button starts UpdateApp with the stored URL.
 */
using UnityEngine;

public class UpdateAlternative : MonoBehaviour
{
	public UILabel ContentLabel;
    public UILabel TitleLabel;
	public Transform ConfirmButton;
	public Transform CancelButton;
    public UISprite background;
	private string content = string.Empty;
    private string title = "新版本发布啦";
    private string url = string.Empty;

    #region force user login for individual count
    /// <summary>
    /// Last Uin seen by ShowUpdateNotice. A change re-enables the popup for the new user.
    /// </summary>
    private static uint userID = 0;
    #endregion
    void Start ()
	{
		ContentLabel.text = content;
        UpdateNotice.LabelAutoSpacing spacing = ContentLabel.GetComponent<UpdateNotice.LabelAutoSpacing>();
        spacing.AdjustSpacing();
        TitleLabel.text = title;
    }

    public static void ShowUpdateNotice(string notice_content, string notice_title, string url, out UnityEngine.GameObject popupObj)
    {
        // Example: the first call with a nonzero Uin differs from 0, so the flag becomes true and
        // the popup shows, then the flag becomes false. Later calls with the same Uin return null
        // until another Uin appears.
        if (userID != LocalStorage.Uin)
        {
            userID = LocalStorage.Uin;
            LocalStorage.CanAlternativeUpdateDisplay = true;
        }

        if (!LocalStorage.CanAlternativeUpdateDisplay )
        {
            popupObj = null;
            return;
        }

        Logger.Log("URL:" + url);
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Update_Alternative");
        GameObject gameObject = NGUITools.AddChild(uiRoot.transform.gameObject, prefab);
        UISprite bgspr = gameObject.transform.Find("Mask").gameObject.GetComponent<UISprite>();
        // All four anchor offsets are 0, so the Mask sprite covers the UIRoot's area.
        bgspr.SetAnchor(uiRoot.gameObject, 0,0,0,0);

        // Runs before this new instance's Start, so Start finds the content and title already in
        // place.
        gameObject.GetComponent<UpdateAlternative>().SetData(notice_content, notice_title, url);

		LocalStorage.CanAlternativeUpdateDisplay = false;
        popupObj = gameObject;
    }

	private void SetData(string notice_content, string notice_title,string apk_url)
	{
		// An empty content or title keeps the default text. The URL is always replaced.
		if (!notice_content.Equals(string.Empty))
		{
			content = notice_content;
		}
        if (!notice_title.Equals(string.Empty))
        {
            title = notice_title;
        }
        url = apk_url;
	}

	public void CloseBoard()
	{
        Destroy(gameObject);
        Logger.Log("Ragnaros call PopupScheduler.PrepareDailyMission");	
	}

    public void UpdateGameAssets()
    {
        Destroy(gameObject);

        Lobby.PopupsController popupsController = Lobby.PopupsController.Find();
        if (popupsController)
        {
            // Stops other lobby popups before the update process starts.
            popupsController.Terminate();
        }

        UpdateApp.StartUpdateProcess(url, false);
    }
}
