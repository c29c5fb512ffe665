/*
 * Drives one personal-info panel showing a player's nickname, stats, membership marks and the
 * friend action that fits the relationship. Setting Type or Account re-evaluates which friend
 * button is visible. A friend action disables its button until the static adapter events report
 * back: success destroys the panel showing that uin, and failure re-enables that panel's buttons
 * after 5 seconds. Start subscribes to request-list changes and the adapter events, and OnDestroy
 * removes those subscriptions and the personal-info reply handler. All UI is reached through fixed
 * child paths under Box/ContentBackground.
 */
using UnityEngine;
using TSDKMessage;

public class PersonalInfo : MonoBehaviour
{
    public bool vip = false;
    public bool svip = false;
    public bool sqMember = false;
    public bool wxMember = false;

    /// <summary>
    /// Null until assigned. CheckUin then returns false, and the friend actions do nothing.
    /// </summary>
    public uint? Uin { get; set; }
    private string _nickname;
    public string Nickname
    {
        private get { return _nickname; }
        set
        {
            // The setter writes straight into the NicknameField label, so that child must exist
            // whenever Nickname is assigned.
            _nickname = value;
            // Update Nickname field
            Transform label = transform.Find("Box/ContentBackground/NicknameField");
            UILabel nickname = label.GetComponent<UILabel>();
            nickname.text = _nickname;
        }
    }
    public Texture2D guestTex;
    /// <summary>
    /// Both the Type and Account setters pass the current value of the other property to
    /// ToggleFriendRequestButtonVisible. Setting both evaluates twice, and the second evaluation
    /// decides.
    /// </summary>
    private PlayerType m_Type = PlayerType.NotSpecified;
    public PlayerType Type
    {
        get { return m_Type; }
        set
        {
            m_Type = value;
            ToggleFriendRequestButtonVisible(Type, Account);
        }
    }
    private TSDKPlatform m_Account = TSDKPlatform.NotSpecified;
    public TSDKPlatform Account
    {
        get { return m_Account; }
        set
        {
            m_Account = value;
            ToggleFriendRequestButtonVisible(Type, Account);
        }
    }

    public void SendFriendRequest()
    {
        if (Uin.HasValue)
        {
            // Only the send-request button is disabled, which blocks repeat sends.
            // EnableFriendButtons is the only code here that turns it back on.
            FriendManager.Instance.SendRequest(Uin.Value, Account);

            GameObject button = gameObject.transform.Find("Box/ContentBackground/Friend/SendRequestButton").gameObject;
            UIButton buttonComponent = button.GetComponent<UIButton>();
            buttonComponent.isEnabled = false;
        }
    }

    public void OpenFriendRequestsPopup()
    {
        GameObject prefab = Resources.Load("Prefabs/FriendRequests") as GameObject;
        UIRoot uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        // The request list opens under the scene's UIRoot, and then this panel destroys itself.
        GameObject copy = NGUITools.AddChild(uiRoot.transform.gameObject, prefab);
        Close();
    }

    public void RemoveFriend()
    {
        // Only in-game friends can be removed; the confirmation's cancel callback does nothing.
        if(Uin.HasValue && Type == PlayerType.InGameFriend)
        {
            UILabel label1 = gameObject.transform.Find("Box/ContentBackground/NicknameField").GetComponent<UILabel>();
            Alert.ShowAlert(
	            string.Format("确定要解除和玩家{0}的好友么？", Nickname),
	            () =>
	            {
		            // The nickname is stored under the uin before the removal request is sent.
		            FriendManager.Instance.DeletedFriendNicknames[Uin.Value] = Nickname;
		            FriendManager.Instance.RemoveFriend(Uin.Value, Account);

		            GameObject button = gameObject.transform.Find("Box/ContentBackground/Friend/RemoveFriendButton").gameObject;
		            UIButton buttonComponent = button.GetComponent<UIButton>();
		            buttonComponent.isEnabled = false;
	            },
	            () =>
	            {
	            },
	            AlertType.NORMAL);
        }
    }

    private void ToggleFriendRequestButtonVisible(PlayerType type, TSDKPlatform account)
    {
        GameObject requestButton = gameObject.transform.Find("Box/ContentBackground/Friend/SendRequestButton").gameObject;
        GameObject myRequestsButton = gameObject.transform.Find("Box/ContentBackground/Friend/MyRequestsButton").gameObject;
        GameObject removeFriendButton = gameObject.transform.Find("Box/ContentBackground/Friend/RemoveFriendButton").gameObject;
        // All three buttons are hidden first, so at most one ends up visible. AccountFriend and
        // NotSpecified fall to default and show none.
        NGUITools.SetActive(requestButton, false);
        NGUITools.SetActive(myRequestsButton, false);
        NGUITools.SetActive(removeFriendButton, false);

        switch (type)
        {
            case PlayerType.Myself:
                // The local player's own panel shows the requests button only for non-guest
                // logins.
                if(!LoginManager.IsGuest)
                {
                    NGUITools.SetActive(myRequestsButton, true);
                    ToggleFriendRequestRedDotVisible();
                }
                break;
            case PlayerType.InGameFriend:
                NGUITools.SetActive(removeFriendButton, true);
                break;
            case PlayerType.Stranger:
                // A stranger gets the send-request button only when requests are enabled and the
                // stranger's account is not a guest account.
                if(FriendManager.Instance.EnableRequest.Value && account != TSDKPlatform.Guest)
                {
                    NGUITools.SetActive(requestButton, true);
                }
                break;
            default:
                break;
        }
    }

    private void ToggleFriendRequestRedDotVisible()
    {
        GameObject dot = gameObject.transform.Find("Box/ContentBackground/Friend/MyRequestsButton/Dot").gameObject;
        // The red dot shows whenever there is at least one pending request. Start wires this
        // method to every change of the request list.
        NGUITools.SetActive(dot, FriendManager.Instance.Requests.Count > 0);
    }

    public void EnableFriendButtonsWithDelay()
    {
        // Re-enables the buttons after 5 seconds; used by the adapter's failure path.
        Invoke("EnableFriendButtons", 5);
    }

    private void EnableFriendButtons()
    {
        // A found child without a UIButton makes isEnabled throw. The exception is logged and
        // swallowed, and any buttons not yet handled stay disabled.
        try
        {
            string[] possibleButtonNames = new string[]
            {
                "SendRequestButton",
                "MyRequestsButton",
                "RemoveFriendButton"
            };
            foreach(string name in possibleButtonNames)
            {
                Transform button = transform.Find("Box/ContentBackground/Friend/" + name);
                if(button != null)
                {
                    UIButton buttonComponent = button.GetComponent<UIButton>();
                    buttonComponent.isEnabled = true;
                }
            }
        }
        catch(System.Exception)
        {
            Logger.Log("Personal Info: EnableFriendButtons error.");
        }
    }

    /// <summary>
    /// Static so it can be an adapter event handler. It acts only on the panel currently showing
    /// that uin, and does nothing for a null uin or a missing panel.
    /// </summary>
    private static void EnableFriendButtonsForSpecificPanel(uint? uin)
    {
        if(uin.HasValue)
        {
            GameObject panel = RankingPersonalInfoWrapper.FindExistingPanel(uin.Value);
            PersonalInfo entity = panel != null ? panel.GetComponent<PersonalInfo>() : null;
            if (entity != null)
            {
                entity.EnableFriendButtonsWithDelay();
            }
        }
    }

    /// <summary>
    /// Runs on any adapter action success and destroys the panel only if it shows the given uin.
    /// </summary>
    private static void CloseSpecificPanel(uint uin) {
        GameObject panel = RankingPersonalInfoWrapper.FindExistingPanel(uin);
        if (panel != null) {
            Destroy(panel.gameObject);
        }
    }

    void Start()
    {
        // An instance-method subscription, removed again in OnDestroy while FriendManager still
        // exists.
        FriendManager.Instance.Requests.OnAnyModification += ToggleFriendRequestRedDotVisible;

        // Each static handler is removed before it is added, so repeated Start calls from
        // successive panels leave exactly one subscription each.
        ValviDor.Friend.Adapter.OnAnyActionSuccess -= CloseSpecificPanel;
        ValviDor.Friend.Adapter.OnAnyActionSuccess += CloseSpecificPanel;
        ValviDor.Friend.Adapter.OnAnyActionFailure -= EnableFriendButtonsForSpecificPanel;
        ValviDor.Friend.Adapter.OnAnyActionFailure += EnableFriendButtonsForSpecificPanel;

        var wechat = this.transform.Find("Box/ContentBackground/WXMemberTip");
        // The WeChat tip shows its privilege tips and leaves the panel open.
        if (wechat != null) {
            var wechatButton = wechat.gameObject.GetComponent<UIButton> ();
            wechatButton.onClick.Add (
                new EventDelegate (
                    () => {
                        WeChatMemberPrivillage.ShowWeChatMemberPrivillageTips ();
                    }
                )
            );
        }

        var sqmember = this.transform.Find("Box/ContentBackground/SQMemberTip");
        if (sqmember != null)
        {
            var sqmemberButton = sqmember.gameObject.GetComponent<UIButton>();
            sqmemberButton.onClick.Add(
                new EventDelegate(
                    () =>
                    {
                        SQMemberPrivillage.ShowSQMemberPrivillageTips();
                        // Unlike the WeChat tip, the SQ tip closes the panel after showing its
                        // tips.
                        this.Close();
                    }
                )
            );
        }
    }

	public void UpdateAllDynamicFields(string title, long credit, float winrate, int chamLevel, int chamToday, int gameCount, int addCharmLimit, int charmTotal)
	{
		Transform label = transform.Find("Box/ContentBackground/Title/Word");
		UILabel titleTxt = label.GetComponent<UILabel>();
		titleTxt.text = title;
		
		label = transform.Find("Box/ContentBackground/CreditField");
		UILabel creditTxt = label.GetComponent<UILabel>();
		creditTxt.text = credit.ToString();
		
		// winrate is a fraction; for example, 0.5234 becomes 52.34 and displays as "52.34%".
		double winrate100 = winrate * 100;
		label = transform.Find("Box/ContentBackground/WinRateField");
		UILabel winrateTxt = label.GetComponent<UILabel>();
		winrateTxt.text = winrate100.ToString ("0.00")+"%";
		
		label = transform.Find("Box/ContentBackground/ChamLevel");
		UILabel chamLevelTxt = label.GetComponent<UILabel>();
		chamLevelTxt.text = chamLevel.ToString();
		
		label = transform.Find("Box/ContentBackground/ChamOfTodayField");
		UILabel chamTodayTxt = label.GetComponent<UILabel>();
		chamTodayTxt.text = chamToday.ToString ();

		label = transform.Find("Box/ContentBackground/GameCountField");
		UILabel gameCountTxt = label.GetComponent<UILabel>();
		gameCountTxt.text = gameCount.ToString();

		label = transform.Find("Box/ContentBackground/ChamTotal");
		UILabel charmTotalTxt = label.GetComponent<UILabel>();
		charmTotalTxt.text = charmTotal.ToString();

		label = transform.Find("Box/ContentBackground/ChamToplimit");
		UILabel charmToplimitTxt = label.GetComponent<UILabel>();
		// The daily charm limit appears in parentheses after a fixed prefix.
		charmToplimitTxt.text = "(上限"+addCharmLimit+")";
	}

    public void showQQVip(bool vip, bool svip) {
        Transform vipMark = this.transform.Find("Box/ContentBackground/VipPanel/VIPMark");
        if (this.Uin != null) {
            Logger.Log("QQVIP going to show Ranking Personal info "+this.Uin.ToString()+" vip ="+vip.ToString());
            Logger.Log("QQVIP going to show Ranking Personal info "+this.Uin.ToString()+" svip ="+svip.ToString());
        }

        // svip takes precedence over vip. With neither flag, the mark object is deactivated.
        if (svip) {
            if (vipMark != null) {
                PrivillageAvatar.Attach (vipMark.gameObject, "QQSVIPIcon_rank", Vector3.zero, 0);
            }
        } else if (vip) {
            if (vipMark != null) {
                PrivillageAvatar.Attach (vipMark.gameObject, "QQVIPIcon_rank", Vector3.zero, 0);
            }
        } else {
            if (vipMark != null) {
                vipMark.gameObject.SetActive (false);
            }
        }
    }

    public void showWXVip(bool isMyself) {
        Transform vipMark = this.transform.Find("Box/ContentBackground/VipPanel/VIPMark");
        Transform wx_member_tip = this.transform.Find("Box/ContentBackground/WXMemberTip");

        // Only the local player's own panel shows the WeChat avatar mark and member tip; for
        // anyone else both are hidden.
        if (isMyself) {
            if (vipMark != null) {
                PrivillageAvatar.Attach (vipMark.gameObject, "WX_avatar", Vector3.zero, 0);
            }
            if (wx_member_tip!= null) {
                wx_member_tip.gameObject.SetActive (true);
            }
        } else {
            if (vipMark != null) {
                vipMark.gameObject.SetActive (false);
            }
            if (wx_member_tip!= null) {
                wx_member_tip.gameObject.SetActive (false);
            }
        }
    }

    public void showSQVip(bool isMyself)
    {
        Transform vipMark = this.transform.Find("Box/ContentBackground/VipPanel/VIPMark");
        if (isMyself)
        {
            if (vipMark != null) {
                PrivillageAvatar.Attach (vipMark.gameObject, "SQ_avatar_rank", Vector3.zero, 0);
            }
        } else
        {
            if (vipMark != null) {
                vipMark.gameObject.SetActive (false);
            }
        }
    }

    public void showSQMemberVipButton() {
        Transform sq_button = this.transform.Find ("Box/ContentBackground/SQMemberTip");
        // Throws if the SQMemberTip child is missing, because the result is used without a null
        // check.
        sq_button.gameObject.SetActive (true);
    }

    public bool CheckUin(uint uin)
    {
        // With a null Uin the lifted comparison is already false, so a panel with no uin never
        // matches.
        return Uin == uin && Uin != null;
    }

    private void OnDestroy()
    {
        if(FriendManager.Instance != null)
        {
        	FriendManager.Instance.Requests.OnAnyModification -= ToggleFriendRequestRedDotVisible;
        }
        ValviDor.Friend.Adapter.OnAnyActionSuccess -= CloseSpecificPanel;
        ValviDor.Friend.Adapter.OnAnyActionFailure -= EnableFriendButtonsForSpecificPanel;

        if (TSDKWrapper.Instance != null)
        {
	        // Removes the personal-info reply handler registered by
	        // RankingPersonalInfoWrapper.AsyncFetchData.
	        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.OnGetPersonalInfo);
        }
    }
    public void Close() {
        Destroy(gameObject);
    }
}
