/*
 * Image notice popup, the counterpart of the text board. The static ShowNotice instantiates the
 * NoticePicBoard prefab under the UIRoot, only while level 1 is loaded and no level is loading,
 * and passes the notice through SetData before Unity runs Start. Start loads the picture through
 * ImageProvider's cache and lays out either one centred confirm button or a confirm button beside
 * a link button named by NoticeGotoController.
 */
using UnityEngine;
using System;

public class NoticePicBoard : MonoBehaviour {
	private Apollo.ApolloNoticeData data;
    public Transform ConfirmButton;
    public GameObject GotoButton;
    public UITexture NoticePic;
	public UISprite BG;

	private void Start () {
		Logger.Log( "Notice Pic Board: Panel Start() triggered." );
        
        // Only the first picture is shown, so the notice must carry at least one entry in
        // PicDataList.
        ImageProvider.Instance.SetCachedImage(NoticePic, data.PicDataList[0].PicPath);

        if (data.MsgUrl == null || data.MsgUrl.Equals(string.Empty))
        {
            GotoButton.SetActive(false);

            ConfirmButton.GetComponent<UISprite>().spriteName = "quedingbutton";
            ConfirmButton.GetComponent<UISprite>().MakePixelPerfect();
            ConfirmButton.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            // Init has to parse the URL before ButtonName is read two lines below.
            NoticeGotoController.Instance.Init(data.MsgUrl);
            GotoButton.SetActive(true);
            GotoButton.transform.localPosition = new Vector3(120.0f, 0, 0);

            GotoButton.GetComponent<UISprite>().spriteName = NoticeGotoController.Instance.ButtonName;
            GotoButton.GetComponent<UISprite>().MakePixelPerfect();

            ConfirmButton.GetComponent<UISprite>().spriteName = "Got_it";
            ConfirmButton.GetComponent<UISprite>().MakePixelPerfect();
            ConfirmButton.localPosition = new Vector3(-219.0f, 0, 0);
        }

		Logger.Log( "Notice Pic Board: Panel Start() ended." );
	}

	/// <summary>
	/// Returns false and a null object unless level 1 is loaded and no level is loading.
	/// </summary>
	public static bool ShowNotice( Apollo.ApolloNoticeData item, out GameObject objNoticeBoard ) {
		if ( Application.loadedLevel!=1 || Application.isLoadingLevel ) {
			Logger.Log ("Notice Pic Board: disable ShowNotice (1)");
			objNoticeBoard = null;
			return false;
		}

		Logger.Log("Notice  Pic Board: Application.loadedLevel:"+Application.loadedLevel+" Application.isLoadingLevel:"+Application.isLoadingLevel );
		
		if ( Application.loadedLevel!=1 || Application.isLoadingLevel ) {
			Logger.Log ("Notice Pic Board: disable ShowNotice (2)");

			objNoticeBoard = null;
			return false;
		}
		
		UIRoot root = GameObject.FindObjectOfType<UIRoot>();	
		GameObject prefab = ( GameObject )Resources.Load( "Prefabs/NoticePicBoard" );
		GameObject obj = NGUITools.AddChild( root.transform.gameObject, prefab );
        obj.GetComponent<NoticePicBoard>().SetData(item);
	
		objNoticeBoard = obj;
		return true;
	}

	private void SetData( Apollo.ApolloNoticeData item ) {
		this.data = item;
	}

	public void CloseNotice() {
		DestroyObject( gameObject );
	}
    public void GotoCertainUrl()
    {
        // Show runs before the board is destroyed. Through GotoClearNotice it empties
        // PopupController's remaining queue.
        NoticeGotoController.Instance.Show();
        DestroyObject(gameObject);
    }
}
