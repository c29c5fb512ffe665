/*
 * Text notice popup. The static ShowNotice instantiates the Notice_Board prefab under the scene's
 * UIRoot and hands it the notice through SetData. Start fills the title and body, widens the
 * background for long bodies, and pads the body's last line to the right. It then lays out either
 * one centred confirm button or a cancel button beside a link button whose sprite comes from
 * NoticeGotoController. Both buttons destroy the board, and the link button first runs
 * NoticeGotoController.Show.
 */
using UnityEngine;
using System;

public class NoticeBoard : MonoBehaviour {
	/// <summary>
	/// Null until SetData runs. Start dereferences it, so the board has to be created through
	/// ShowNotice.
	/// </summary>
	private Apollo.ApolloNoticeData data;

	public UILabel ContentLabel;
	public UILabel TitleLabel;
    public Transform ConfirmButton;
    public GameObject SkipButton;

	private void Start () {
		Logger.Log( "Notice Board: Panel Start() triggered." );

		var bg_sprite = this.gameObject.transform.Find( "BG" ).gameObject.GetComponent<UISprite>();
		TitleLabel.text = data.MsgTitle;

		if ( data.MsgContent != null ) {
			// The width is 618 or 768. Characters per line are width / fontSize: for example, 768
			// / 24 = 32, and TruncationTail then reserves 5 of those, leaving 27.
			bg_sprite.width = this.AdjustByContent();
			int content_width_by_input_char = bg_sprite.width / ContentLabel.fontSize;
			ContentLabel.text = this.TruncationTail(data.MsgContent, content_width_by_input_char);
		}
		else {
			ContentLabel.text = string.Empty;
		}

        // With no URL only the confirm button remains, centred. Otherwise Init must parse the URL
        // before ButtonName reads the parsed values.
        if (data.MsgUrl == null || data.MsgUrl.Equals(string.Empty))
        {
            SkipButton.SetActive(false);

            ConfirmButton.GetComponent<UISprite>().spriteName = "quedingbutton";
            ConfirmButton.GetComponent<UISprite>().MakePixelPerfect();
            ConfirmButton.localPosition = new Vector3(0, -176, 0);
        }
        else
        {
            NoticeGotoController.Instance.Init(data.MsgUrl);

            SkipButton.GetComponent<UISprite>().spriteName = NoticeGotoController.Instance.ButtonName;
            SkipButton.GetComponent<UISprite>().MakePixelPerfect();
            SkipButton.transform.localPosition = new Vector3(124.0f, -176.0f, 0);
            SkipButton.SetActive(true);

            ConfirmButton.GetComponent<UISprite>().spriteName = "quxiao";
            ConfirmButton.GetComponent<UISprite>().MakePixelPerfect();
            ConfirmButton.localPosition = new Vector3(-124.0f, -176.0f, 0);
        }

		Logger.Log( "Notice Board: Panel Start() ended." );
	}

	/// <summary>
	/// Bodies longer than 101 characters get 768, others 618. For example, 101 characters give 618
	/// and 102 give 768.
	/// </summary>
	private int AdjustByContent() {
		int textCount = 618;
		int inputLen = this.data.MsgContent.Length;
		if (inputLen > 101) {
			textCount = 768;
		}

		return textCount;
	}

	/// <summary>
	/// Right-aligns the last line of the body. It finds the last line after ignoring trailing
	/// "\r\n" pairs, drops that line's leading spaces and tabs, and puts filler characters (char
	/// 12288) in front of it. Trailing line breaks are dropped. Example with max_size 27, which
	/// becomes 22: "Hello\r\n  Team\r\n" becomes "Hello\r\n", then 18 fillers, then "Team". Bodies
	/// without "\r\n", or whose last line has at least max_size characters, come back unchanged.
	/// </summary>
	private string TruncationTail( string content, int max_size ) {
		string content_tans = content;

		// "Pinyin" = chinese phonetic symbol
		int pinyin_size = 5;
		int enter_size = 1;
		max_size -= pinyin_size;

		int start_index = 0;
		int tail_size = 0;
		int content_len = content.Length;
		int content_end_index = content_len;
		int enter_onset_index = content.LastIndexOf("\r\n");
		// Walks back over "\r\n" pairs that sit right at the current end. content_end_index ends
		// at the start of the trailing run, and enter_onset_index at the line break before the
		// last real line.
		for (; enter_onset_index > -1 && content_end_index - enter_onset_index == enter_size * 2; content_end_index = enter_onset_index, enter_onset_index = enter_onset_index > 0 ? content.LastIndexOf("\r\n", enter_onset_index - 1) : -1) {
			Logger.Log("TruncationTail pinPointMeta = " + enter_onset_index);
		}
		if (enter_onset_index > -1) {
			for (int i = enter_onset_index + enter_size * 2; i < content_end_index; ++i) {
				if (content[i].Equals(' ')) {
					++start_index; //in unicode = 20;
				} else if (content[i].Equals('\t')) {
					++start_index; //in unicode =  9; 
				} else {
					break;
				}
			}

			// This is the length of the last line without its leading blanks. In the example, 13 -
			// 5 - 2 - 2 = 4.
			tail_size = content_end_index - enter_onset_index - 2 * enter_size - start_index;
			Logger.Log("TruncationTail character = " + tail_size);
			if (tail_size < max_size) {
				string tail = content_tans.Substring(enter_onset_index + enter_size * 2 + start_index, tail_size);
				string blank = new string((char)12288, max_size - tail_size);
				content_tans = content_tans.Substring(0, enter_onset_index + enter_size * 2);
				content_tans += blank;
				content_tans += tail;
			}
		}

		return content_tans;
	}


	/// <summary>
	/// Returns false and a null object unless level 1 is loaded and no level is loading.
	/// </summary>
	public static bool ShowNotice( Apollo.ApolloNoticeData item, out GameObject objNoticeBoard ) {
		if ( Application.loadedLevel!=1 || Application.isLoadingLevel ) {
			Logger.Log ("Notice Board: disable ShowNotice (1)");
			objNoticeBoard = null;
			return false;
		}

		Logger.Log("Notice Board: Application.loadedLevel:"+Application.loadedLevel+" Application.isLoadingLevel:"+Application.isLoadingLevel );
		
		if ( Application.loadedLevel!=1 || Application.isLoadingLevel ) {
			Logger.Log ("Notice Board: disable ShowNotice (2)");

			objNoticeBoard = null;
			return false;
		}
		
		UIRoot root = GameObject.FindObjectOfType<UIRoot>();	
		GameObject prefab = ( GameObject )Resources.Load( "Prefabs/Notice_Board" );
		GameObject obj = NGUITools.AddChild( root.transform.gameObject, prefab );
		// SetData runs right after instantiation, before Unity calls Start, which reads data.
		obj.GetComponent<NoticeBoard>().SetData( item );
	
		objNoticeBoard = obj;
		return true;
	}

	private void SetData( Apollo.ApolloNoticeData item ) {
		this.data = item;
	}

	/// <summary>
	/// PopupController waits on this object's WithEvents.Destroy component before showing the next
	/// notice.
	/// </summary>
	public void CloseNotice() {
		DestroyObject( gameObject );
	}
    /// <summary>
    /// Show runs before the board is destroyed. Through GotoClearNotice it empties
    /// PopupController's queue.
    /// </summary>
    public void GotoCertainUrl()
    {
        NoticeGotoController.Instance.Show();
        DestroyObject(gameObject);
    }
}
