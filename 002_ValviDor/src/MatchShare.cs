/*
 * Builds the match share panel. Show instantiates the MatchShare prefab under the scene's UIRoot
 * with the name "share". Awake then fills the nickname and section labels, swaps in WeChat sprites
 * when needed, and wires both share buttons to ShareCommon.CheckShare. While a share is in
 * progress the buttons are hidden through callbacks. Remove finds the "share" child by name and
 * destroys it.
 */
using TSDKMessage;
using UnityEngine;
using ValviDor.Model;


public class MatchShare : MonoBehaviour
{
    public void Awake()
    {
        ShareCommon shareLogic = GetComponent<ShareCommon>();

        UIRoot rootUI = FindObjectOfType<UIRoot>();

        PlaySceneData sceneData = rootUI.GetComponent<PlaySceneData> ();

        //姓名背景 Player Nick
        PlayerDataVO[] players = PlayerDataMgr.Instance.M_PlayerData;
        UILabel shareNickLabel = transform.Find("Player Nick").GetComponent<UILabel>();
        // Reads the player at index 1, so the array must hold at least two entries or this throws.
        shareNickLabel.text = players[1].nickString;

        //场次人数
        transform.Find("Section Name").GetComponent<UILabel>().text = SceneInfo.GetSceneName();

        // The default sprites are replaced only when the login platform is WeChat.
        if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
        {
            transform.Find("Share Session").GetComponent<UISprite>().spriteName = "specialshare_weixin";
            transform.Find("Share Sns").GetComponent<UIButton>().normalSprite = "specialshare_friend_circle_enabled";
            transform.Find("Share Sns").GetComponent<UIButton>().disabledSprite = "specialshare_friend_circle_disabled";
        }

        transform.Find("Share Session").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            // true selects the session share and false selects the Sns share. The two callbacks
            // hide the buttons and then restore them.
            shareLogic.CheckShare(true, () => SetButtonEnabled(false), () => SetButtonEnabled(true));
        }));

        UIButton shareSns = transform.Find("Share Sns").GetComponent<UIButton>();

        // Once an Sns share has happened, the button is disabled and no click handler is attached.
        if (ShareCommon.HasSharedToSns)
        {
            shareSns.isEnabled = false;
            Logger.Log("MATCH [Share] HasSharedToSns");
        }
        else
        {
            Logger.Log("MATCH [Share] () => SetButtonEnabled(true)");
            shareSns.onClick.Add(new EventDelegate(() =>
            {
                shareLogic.CheckShare(false, () => SetButtonEnabled(false), () => SetButtonEnabled(true));
            }));
        }
    }

    /// <summary>
    /// Toggles the buttons' game objects rather than their enabled state, so they disappear
    /// completely.
    /// </summary>
    public void SetButtonEnabled(bool enabled)
    {
        transform.Find("Share Session").gameObject.SetActive(enabled);
        transform.Find("Share Sns").gameObject.SetActive(enabled);
    }

    public static GameObject Show(bool hasShowShare)
    {
        // The static flag is set before instantiation, so it is already in place when the prefab's
        // Awake runs during AddChild.
        ShareCommon.HasShowShareOnce = hasShowShare;
        UIRoot rootUI = FindObjectOfType<UIRoot>();

        PlaySceneData sceneData = rootUI.GetComponent<PlaySceneData> ();

        GameObject prefab = Resources.Load<GameObject>("Prefabs/Match/MatchShare");
        GameObject shareObj = NGUITools.AddChild(rootUI.gameObject, prefab);
        // Remove looks the panel up by this exact name.
        shareObj.name = "share";

        return shareObj;
    }

    public static void Remove()
    {
        UIRoot rootUI = FindObjectOfType<UIRoot>();
        // Only direct children of the UIRoot are searched.
        Transform shareTF = rootUI.transform.Find("share");
        if (shareTF != null)
        {
            Destroy(shareTF.gameObject);
        }
    }
}
