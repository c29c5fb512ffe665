/// <summary>
/// Fills a share panel with the finished round's results and wires up its two share buttons. The
/// static Show loads the Share Special prefab under the UIRoot, swaps the bean icon in friend rooms
/// and picks the picture and word sprite for the given SpecialShareType. Awake reads PlaySceneData
/// and PlayerDataMgr to fill in the score, result amount, both levels, the nicknames, the banker
/// icon and the scene name. Both share buttons call ShareCommon.CheckShare with callbacks that hide
/// and then restore the buttons through SetButtonEnabled. The Sns button is disabled instead when
/// ShareCommon.HasSharedToSns is already set.
/// </summary>
public class SpecialShare : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Local positions for the banker icon, indexed by PlaySceneData.whoPreviousBanker, so that
    /// value must be 0 to 3; for example, 2 places the icon at (461, -130).
    /// </summary>
    readonly UnityEngine.Vector3[] bankerIconPositions = new UnityEngine.Vector3[]{new UnityEngine.Vector3(461f, -96f), new UnityEngine.Vector3(35f, -96f), new UnityEngine.Vector3(461f, -130f), new UnityEngine.Vector3(35f, -130f)};
    public SpecialShare() {
    }
    public void Awake() {
        ShareCommon shareLogic = base.GetComponent<ShareCommon>();
        UIRoot uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
        ValviDor.Model.PlaySceneData playSceneData = uiroot.GetComponent<ValviDor.Model.PlaySceneData>();
        base.transform.Find("Score").GetComponent<UILabel>().text = "闲家" + playSceneData.ResultTotal + "分";
        // Seat 1 is used here for the result amount and again further down for the Player Nick
        // label.
        int resultMoneyByLocalSeatID = playSceneData.GetResultScoreOrMoneyByLocalSeatID(1);
        // Always writes a sign and a space before the amount: -250 becomes "- 250", and 0 becomes
        // "+ 0".
        string resultMoneyStr = (resultMoneyByLocalSeatID >= 0 ? "+ " + resultMoneyByLocalSeatID : "- " + System.Math.Abs(resultMoneyByLocalSeatID));
        base.transform.Find("Bean Number").GetComponent<UILabel>().text = resultMoneyStr;
        base.transform.Find("Our Level").GetComponent<UILabel>().text = Helper.NumberToCard(playSceneData.OurLevel);
        base.transform.Find("Other Level").GetComponent<UILabel>().text = Helper.NumberToCard(playSceneData.OtherLevel);
        PlayerDataVO[] playerData = PlayerDataMgr.Instance.M_PlayerData;
        // Expects M_PlayerData to hold at least four entries and the panel to have children Nick 0
        // to Nick 3; entry i goes straight to label Nick i.
        for (int i = 0; i < 4; i++) {
            UILabel nickLabel = base.transform.Find("Nick " + i).GetComponent<UILabel>();
            nickLabel.text = playerData[i].nickString;
        }
        UILabel nickFromPlayerLabel = base.transform.Find("Player Nick").GetComponent<UILabel>();
        nickFromPlayerLabel.text = playerData[1].nickString;
        base.transform.Find("Zhuang").localPosition = this.bankerIconPositions[playSceneData.whoPreviousBanker];
        base.transform.Find("Section Name").GetComponent<UILabel>().text = SceneInfo.GetSceneName();
        // On WeChat the session icon and the Sns button's normal and disabled sprites are swapped;
        // on other platforms the prefab's own sprites stay.
        if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat) {
            base.transform.Find("Share Session").GetComponent<UISprite>().spriteName = "specialshare_weixin";
            base.transform.Find("Share Sns").GetComponent<UIButton>().normalSprite = "specialshare_friend_circle_enabled";
            base.transform.Find("Share Sns").GetComponent<UIButton>().disabledSprite = "specialshare_friend_circle_disabled";
        }
        // This button passes true and the Sns button passes false; the first callback hides both
        // share buttons and the tuichuButton, and the second shows them again.
        base.transform.Find("Share Session").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate () {
            {
                shareLogic.CheckShare(true, delegate () {
                    this.SetButtonEnabled(false);
                }, delegate () {
                    this.SetButtonEnabled(true);
                });
            }
        }));
        UIButton button = base.transform.Find("Share Sns").GetComponent<UIButton>();
        // Once an Sns share has been recorded, the button is greyed out and gets no click handler,
        // so it stays inert for this panel's lifetime.
        if (ShareCommon.HasSharedToSns) {
            button.isEnabled = false;
        } else {
            button.onClick.Add(new EventDelegate(delegate () {
                {
                    shareLogic.CheckShare(false, delegate () {
                        this.SetButtonEnabled(false);
                    }, delegate () {
                        this.SetButtonEnabled(true);
                    });
                }
            }));
        }
    }
    public void SetButtonEnabled(bool enabled) {
        // Toggles whole GameObjects rather than button states, so the three controls disappear and
        // reappear instead of greying out.
        base.transform.Find("Share Session").gameObject.SetActive(enabled);
        base.transform.Find("Share Sns").gameObject.SetActive(enabled);
        base.transform.Find("tuichuButton").gameObject.SetActive(enabled);
    }
    public static UnityEngine.GameObject Show(SpecialShareType type, bool hasShowShare) {
        // Stored statically in ShareCommon before the prefab is instantiated.
        ShareCommon.HasShowShareOnce = hasShowShare;
        UIRoot uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
        ValviDor.Model.PlaySceneData playSceneData = uiroot.GetComponent<ValviDor.Model.PlaySceneData>();
        UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Game/Share Special");
        UnityEngine.GameObject specialShareObj = NGUITools.AddChild(uiroot.gameObject, prefab);
        // Friend rooms show a different bean sprite, resized to 54 by 68.
        if (playSceneData.isFriendRoom) {
            specialShareObj.transform.FindChild("Bean").GetComponent<UISprite>().spriteName = "piaodou_zhanji";
            specialShareObj.transform.FindChild("Bean").GetComponent<UISprite>().SetDimensions(54, 68);
        }
        // Each listed type turns on one of Image 1 to Image 3 and sets the Word sprite; Exceed
        // also shows the Percent label with PlayerExceedPercent. Any other value leaves every
        // image off and keeps the prefab's Word sprite.
        switch (type) {
            case SpecialShareType.Daguang: 
                specialShareObj.transform.Find("Image 1").gameObject.SetActive(true);
                specialShareObj.transform.Find("Word").GetComponent<UISprite>().spriteName = "specialshare_word_1_2";
                break;
            case SpecialShareType.Xiaoguang: 
                specialShareObj.transform.Find("Image 1").gameObject.SetActive(true);
                specialShareObj.transform.Find("Word").GetComponent<UISprite>().spriteName = "specialshare_word_1_1";
                break;
            case SpecialShareType.Chaodi: 
                specialShareObj.transform.Find("Image 2").gameObject.SetActive(true);
                specialShareObj.transform.Find("Word").GetComponent<UISprite>().spriteName = "specialshare_word_2";
                break;
            case SpecialShareType.Exceed: 
                specialShareObj.transform.Find("Image 3").gameObject.SetActive(true);
                specialShareObj.transform.Find("Percent").gameObject.SetActive(true);
                specialShareObj.transform.Find("Percent").GetComponent<UILabel>().text = playSceneData.PlayerExceedPercent.ToString();
                specialShareObj.transform.Find("Word").GetComponent<UISprite>().spriteName = "specialshare_word_3";
                break;
        }
        specialShareObj.name = "share";
        return specialShareObj;
    }
}
