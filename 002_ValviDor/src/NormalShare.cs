/*
 * Builds the normal share panel. Show loads the panel prefab under the NGUI root and puts the
 * captured image into its Image texture. Awake then pins the two leaf sprites to the bottom
 * corners of the root and fills in the scene name, avatar and nickname. Each button calls
 * CheckShare on the sibling ShareCommon component, passing true for the session target and false
 * for the SNS target. Show sets HasShowShareOnce before it instantiates the prefab, so a false
 * value has already cleared HasSharedToSns when Awake reads it.
 */
using Apollo;
using GamePluginInterface;
using UnityEngine;
using Ver;
using ValviDor.Report;

public class NormalShare : MonoBehaviour {

    void Awake() {        
        ShareCommon shareLogic = GetComponent<ShareCommon>();

        GameObject root = GameObject.Find("UI Root");

        // Anchors the left leaf to the bottom-left corner of the root. Left and bottom sit at
        // offset 0 from the root's edges. Right and top are relative 0 plus the sprite's own width
        // and height, so the leaf keeps its size.
        UISprite leafLeft = transform.Find("Leaf Left").GetComponent<UISprite>();
        leafLeft.SetAnchor(root);
        leafLeft.leftAnchor.absolute = 0;
        leafLeft.rightAnchor.relative = 0;
        leafLeft.rightAnchor.absolute = leafLeft.width;
        leafLeft.topAnchor.relative = 0;
        leafLeft.topAnchor.absolute = leafLeft.height;
        leafLeft.bottomAnchor.absolute = 0;


        // Mirrors the left leaf into the bottom-right corner. The left edge sits at the root's
        // right edge (relative 1) minus the sprite width, and the right edge is at offset 0.
        UISprite leafRight = transform.Find("Leaf Right").GetComponent<UISprite>();
        leafRight.SetAnchor(root);
        leafRight.leftAnchor.relative = 1f;
        leafRight.leftAnchor.absolute = -leafRight.width;
        leafRight.rightAnchor.absolute = 0;
        leafRight.topAnchor.relative = 0;
        leafRight.topAnchor.absolute = leafRight.height;
        leafRight.bottomAnchor.absolute = 0;

        // setup UI.
        transform.Find("Image/Room Description").GetComponent<UILabel>().text = SceneInfo.GetSceneName();

        ImageProvider.Instance.SetRemoteImage(transform.Find("Image/Avatar Frame/Avatar").GetComponent<UITexture>(), LocalStorage.AvatarUrl);

        transform.Find("Image/Nick").GetComponent<UILabel>().text = LocalStorage.NickString;

        // Passing null callbacks means nothing on screen is hidden or restored around the capture
        // that CheckShare starts.
        transform.Find("Share Session").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            shareLogic.CheckShare(true, null, null);
        }));
        UIButton sns = transform.Find("Share Sns").GetComponent<UIButton>();
        // HasSharedToSns is static, so after one successful SNS share this button is disabled on
        // every later panel until HasShowShareOnce is set to false.
        if (ShareCommon.HasSharedToSns)
        {
            sns.isEnabled = false;
        }
        else
        {
            sns.onClick.Add(new EventDelegate(() =>
            {
                shareLogic.CheckShare(false, null, null);
            }));
        }

        // 微信平台界面调整
        if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
        {
            // On the WeChat platform the session icon and the SNS button's normal and disabled
            // sprites are swapped for the WeChat artwork.
            transform.Find("Share Session/Icon").GetComponent<UISprite>().spriteName = "weixinicon";
            sns.normalSprite = "friend_circle_enabled";
            sns.disabledSprite = "friends_circle_disabled";
        }
    }

    /// <summary>
    /// Returns null if the prefab cannot be loaded. Otherwise it returns the new instance, named
    /// share.
    /// </summary>
    public static GameObject Show(Texture2D imageData, bool hasShowShareOnce)
    {
        ShareCommon.HasShowShareOnce = hasShowShareOnce;
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        GameObject shareCommon = Resources.Load<GameObject>("Prefabs/Game/Share Normal");

        if (null == shareCommon)
        {
            return null;
        }

        var go = NGUITools.AddChild(uiRoot.gameObject, shareCommon);
        go.name = "share";

        go.transform.Find("Image").GetComponent<UITexture>().mainTexture = imageData;
        return go;
    }
}
