/*
 * Runs the lobby screen: a top bar with coins, nickname, avatar and VIP badges, a partition view
 * with rankings, and room lists (the XuanChang views) built from IOSPrivateConfig.SceneDetailList.
 * Awake wires the buttons and shows the partition view. Start then picks the first view from the
 * scene and room type stored in LocalStorage, and handles any pending wake-up data, which can lead
 * straight into a friend's room. The top bar stays current through LocalStorage events subscribed
 * in OnEnable and removed in OnDisable. The room list, room clicks, quick game and the
 * recommended-room marker all filter the config by currentDisplayingSceneType, and moves between
 * views record a UIBackButton back path.
 */
using UnityEngine;
using System.Collections;
using System;
using ValviDor.FriendsToPlay;
using System.Collections.Generic;
using Apollo;
using Poker.ImageProviders;
using Poker.Grid;
using Lobby;
using Config;
using DataService;

/// <summary>
/// Start calls ShowHaoYouTongWan and ShowXuanChang through UIEventManager.Instance rather than
/// this, so those calls reach this component only when it is the instance the Singleton base
/// returns.
/// </summary>
public class UIEventManager : Singleton<UIEventManager> {

	/// <summary>
	/// Root of the partition view. It is hidden when a room list, the match lobby or HaoYouTongWan
	/// is shown, and ShowXuanWanfa shows it again. When it is not assigned in the inspector, Init
	/// looks it up under "Partitions".
	/// </summary>
	public GameObject partitionContent;
	//the room layout
	public GameObject zoneList;
	//the top bar including diamond,coin,.etc
	public GameObject topBar;

	// user info bar
	public UILabel coinLabel;
	public UILabel diamondLabel;
	/// <summary>
	/// Top-bar avatar widget. It holds the UITexture filled by FlushNickAndAvatar, the UIButton
	/// that opens the personal info panel, and a "VIPMark" child that the three badge methods
	/// attach to or hide.
	/// </summary>
	public Transform avatarFrame;
	public UILabel nickLabel;

	// partitions
	public GameObject XiuxianButton;
	public GameObject ranking;

	/// <summary>
	/// Null until ShowHaoYouTongWan first runs. Each call replaces it with a new
	/// FriendsToPlayManager, and HideHaoYouTongWan removes whichever one is held at that time.
	/// </summary>
	public ValviDor.FriendsToPlay.FriendsToPlayManager friendManager;

	// bottomBar
	public GameObject bottomBar;
	public GameObject moreOption;

	public GameObject friendToPlayInvite;
	/// <summary>
	/// When not assigned, Awake takes it from bottomBar's "Mission/Dot" child. ShowMissionRedDot
	/// toggles it while the mission completion delegate is subscribed.
	/// </summary>
	public GameObject MissionNotifyRedDot;

	public GameObject Container;

	/// <summary>
	/// Ranking panel that ShowXuanWanfa creates once under ranking. It is destroyed when moving to
	/// the match lobby or HaoYouTongWan, so the next ShowXuanWanfa call builds it again from the
	/// guest or normal prefab.
	/// </summary>
	public GameObject rankingNormal;
    /// <summary>
    /// Field type of the room list on screen. Room clicks, quick game and the recommendation marker
    /// filter SceneDetailList by it. Start, ShowXuanChang1 and ShowXuanChangWithTap set it, and it
    /// is 0 until one of them does.
    /// </summary>
    public uint currentDisplayingSceneType;
	/// <summary>
	/// Title sprite above the single room list. Its spriteName is built as "Top-Title-{fieldType}",
	/// so field type 3 gives "Top-Title-3".
	/// </summary>
	private UISprite titleBar;

	/// <summary>
	/// Avatar texture for guest logins, used in place of a remote image.
	/// </summary>
	public Texture2D guestTex;
	/// <summary>
	/// Room list background used when a field has four rooms or fewer, together with a clip width
	/// of 1020.
	/// </summary>
	public Texture2D bg;
	/// <summary>
	/// Room list background used when a field has more than four rooms, together with a clip width
	/// of 1065.
	/// </summary>
	public Texture2D bg_Big;

	/// <summary>
	/// Bubble over the shop button. Start shows it when LocalStorage.ShowShopPop is set, and
	/// ShowStore hides it for good once a non-diamond tab is opened.
	/// </summary>
	public GameObject ShopQipao;
	public UILabel ShopQipaoLabel;
	/// <summary>
	/// Bubble over the add-diamond button. It is shown from LocalStorage.ShowBuyDiamondPop and
	/// cleared when store tab 1 is opened.
	/// </summary>
	public GameObject BuyDiamondQipao;
	public UILabel BuyDiamondQipaoLabel;

	// Use this for initialization
	void Awake() {
		// Init has to run first, because every lookup below reads partitionContent, zoneList,
		// topBar or avatarFrame.
		Init();
		SysReliefTipsController.Instance.PrepareRegisterReliefBeans();
		// Starts on the partition view: it builds the ranking panel, clears any room buttons and
		// sets the back path to Login. Start may switch to another view afterwards.
		ShowXuanWanfa();

		// 预先弹到上面的位置
		var entries = partitionContent.transform.Find("EntriesGameObject/Entries").gameObject;
		entries.transform.localPosition = new Vector3(entries.transform.localPosition.x, 800, 0);

		var btnInviteFriend = partitionContent.transform.Find("Ranking/FriendToPlay").gameObject;
		// Guests cannot invite friends, so the button is hidden for them.
		if (LoginManager.IsGuest) {
			btnInviteFriend.SetActive (false);
		}
		// Cached here because Start writes this sprite before any room list has been shown.
		titleBar = zoneList.transform.Find ("XuanChang/XuanChangTitle").gameObject.GetComponent<UISprite>();
		titleBar.spriteName = "xiuxianchang";//it is default
		//User Info Click
		avatarFrame.GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
			// The VIP flags stay false unless VIP display is enabled in config, a VIP status has
			// been received and the login platform is QQ. Otherwise the personal info panel opens
			// with plain info.
			bool isQQVip = false;
			bool isSuperVip = false;
			bool isSQMember = false;
			if (ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ().VipSetting.Enabled == true) {
				if (LocalStorage.VipStatus.HasValue && LoginManager.CurrentPlatform == ApolloPlatform.QQ) {
					isQQVip = LocalStorage.VipStatus.Value.isQQVip;
					isSuperVip = LocalStorage.VipStatus.Value.isSuperVip;
					isSQMember = LocalStorage.SQMemberStatus;
					Logger.Log ("QQVIP self_info reassigned vip = " + isQQVip + ", svip = " + isSuperVip);
				}
			}
			RankingPersonalInfoWrapper.Instantiate (LocalStorage.Uin, LocalStorage.NickString, LocalStorage.AvatarUrl,
				isQQVip, isSuperVip, isSQMember, PlayerType.Myself);
		}));

		//Buttons	
		topBar.transform.Find ("Add Diamond Button").GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
			// Tab 1 is the diamond tab, and ShowStore also clears the diamond bubble for it.
			ShowStore (1);
		}));
		topBar.transform.Find ("SettingButton").GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
			// isOpenSetting stops a second settings panel from opening while one is open.
			if(isOpenSetting == false)Setting.ShowSetting (true);
		}));


		var quickGameButton = zoneList.transform.Find ("DepthPanel/QuickGameButton").gameObject;
		UIButton quickGameBtn = quickGameButton.GetComponent<UIButton> ();
		// NGUI finds the handler by its method name, so renaming onQuickGameButtonClicked breaks
		// this binding. The same applies to onXuanChangButtonClicked, which the room buttons bind
		// by name.
		quickGameBtn.onClick.Add (new EventDelegate (this, "onQuickGameButtonClicked"));

		// Fills the top bar once now. Later changes arrive through the LocalStorage events
		// subscribed in OnEnable.
		FlushCoinAndDiamond ();
		FlushNickAndAvatar ();

		MissionSystemController.Instance.Init ();
		if (MissionNotifyRedDot == null) {
			MissionNotifyRedDot = this.bottomBar.transform.Find ("Mission/Dot").gameObject;
		}

		// Shows the indicator for the newest pending friend invite, if there is one.
		OnreceiveFriendInvitedMsg ();

		// Clearing first means the fetch starts from an empty mail list.
		Mail2.Data.Clear ();
		Mail2.Data.Fetch ();

		// reload bag data
		MyBag.Data.Refresh();
	}

	void Init() {
		// Each reference set in the inspector is kept, and only null ones are looked up by fixed
		// child paths. A path that does not exist throws when .gameObject is read.
		if (this.partitionContent == null) {
			this.partitionContent = this.transform.Find ("Partitions").gameObject;
		}
		if (this.Container == null) {
			this.Container = this.transform.Find ("Container").gameObject;
		}
		if (this.zoneList == null) {
			this.zoneList = this.transform.Find ("Content2").gameObject;
		}
		if (this.topBar == null) {
			this.topBar = this.transform.Find ("Container/Top Bar").gameObject;
		}
		if (this.avatarFrame == null) {
			this.avatarFrame = this.transform.Find ("Container/Top Bar/Face").transform;
		}
		if (this.ranking == null) {
			this.ranking = this.transform.Find ("Partitions/Ranking").gameObject;
		}
	}

	/// <summary>
	/// Returns true only when the Match config is loaded and lists sceneID. A missing config counts
	/// as no match.
	/// </summary>
	bool SceneIDIsMatch(uint sceneID) {
		Config.Match.Root matchConfig = ConfigProvider.Instance.GetConfig<Config.Match.Root> ();
		if (matchConfig != null) {
			return matchConfig.HasMatchID (sceneID);
		} else {
			return false;
		}
	}

	void Start () {
		// The result arrives later through LocalStorage.QQVipReplied, which calls
		// FlushQQVipStatus.
		TSDKWrapper.Instance.QueryQQVipStatus ();
		ToggleXiuxianDisplay (XiuxianShouldDisplay());
		GameTools.PlaySound (TSoundKindType.kSoundKind_Background, TSoundType.kGameSound_Welcome);
		Logger.Log ("Hatred Enter scene ===> " + LocalStorage.SceneId);
		// Routing by the stored scene: 18243 or 19243 opens HaoYouTongWan, and an OLYMPIC_MATCH or
		// CHALLENGE_MATCH room type opens the match lobby. Any other scene except 9243 and 0
		// reopens the room list of that scene's field type. 9243 and 0 keep the partition view
		// that Awake set up.
		uint currentSceneID = LocalStorage.SceneId;
		if (currentSceneID == 18243 || currentSceneID == 19243) {
			UIEventManager.Instance.ShowHaoYouTongWan ();
		} 
		else if (LocalStorage.RoomType == ROOM_TYPE.OLYMPIC_MATCH || LocalStorage.RoomType == ROOM_TYPE.CHALLENGE_MATCH) {
			FromModeSelect_ToMatchLobby ();
		}
		else if(currentSceneID != 9243 && currentSceneID != 0)
        {
            // 0xffff marks "not found". The loop has no break, so when several entries share the
            // scene ID, the last one's FieldType wins.
            uint correctFieldType = 0xffff;

            IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            SceneDetailItem[] detailItems = config.SceneDetailList;
            foreach(SceneDetailItem sdi in detailItems)
            {
                if(sdi.SceneID == currentSceneID)
                {
                    correctFieldType = sdi.FieldType;
                }
            }

            // A scene ID missing from config falls back to field type 0, which ShowXuanChang shows
            // as the single list without tabs.
            if(correctFieldType == 0xffff)
            {
                Logger.Log("Bad SceneID, parse 243 configuration failed.");
                Logger.Log("Could not find last fieldType, try 0 instead.");
                correctFieldType = 0;
            }

            this.currentDisplayingSceneType = correctFieldType;
			titleBar.spriteName = string.Format("Top-Title-{0}", correctFieldType);
            UIEventManager.Instance.ShowXuanChang(correctFieldType);
        }
        Apollo.IApolloQuickLoginService ss = (IApollo.Instance.GetService(ApolloServices.QUICK_LOGIN) as IApolloQuickLoginService);
		// The stored wake-up info is handled once and then cleared so it is not handled again.
		// Wake-ups that arrive while the lobby is open come through the notify callback registered
		// below.
		QuickLoginCheck (LocalStorage.WakeupInfo);
		LocalStorage.WakeupInfo = null;
        ss.SetQuickLoginNotify(delegate(ApolloWakeupInfo info){
			QuickLoginCheck(info);
		});

		// Reset after the first QuickLoginCheck, which still reads the previous value. Later
		// callbacks from the notify always see false.
		LocalStorage.LoginFromWXGameCenter = false;
		// GetFriendRoomInfoAndEnter sets IsFindTheKey when it enters a friend's room during the
		// check above. The popups are then skipped for this start, and the flag is reset for the
		// next one.
		if (!LocalStorage.IsFindTheKey)
		{
			StarShowPopUp();
		}
		else
		{
			LocalStorage.IsFindTheKey = false;
		}

		GameObject enteringQQprivilege = this.Container.transform.Find("MemberEntry").gameObject;
		bool isQQLogin = LoginManager.CurrentPlatform == ApolloPlatform.QQ;
		// The member privilege entry exists only for QQ logins. Its click opens the privilege
		// panel in the valid state.
		if (isQQLogin) {
			enteringQQprivilege.SetActive (true);
			UIButton btn = enteringQQprivilege.GetComponent<UIButton> ();
			btn.onClick.Add (new EventDelegate (delegate() {
				ShowMemberPrivilige(true);
			}));
		} else {
			enteringQQprivilege.SetActive (false);
		}

		FlushWXMemberIcon ();
		FlushSQMemberIcon ();
		// check friend request
		if (FriendManager.Instance != null){
			FriendManager.Instance.RefreshRequestList ();
			FriendManager.Instance.EnableRequest.FetchServerValue();
		}

		// Passes an empty callback, so nothing here waits on the fetched data.
		Olympic.VolatileProvider.FetchOlympicVolatile (delegate(){
		});
		TSDKWrapper.Instance.RefreshMidasInfo ();


		// The bubble texts come from LocalStorage together with the flags that ShowStore clears.
		if (LocalStorage.ShowShopPop) {
			ShopQipao.SetActive (true);
			ShopQipaoLabel.text = LocalStorage.ShopPopTips;
		}
		if (LocalStorage.ShowBuyDiamondPop) {
			BuyDiamondQipao.SetActive (true);
			BuyDiamondQipaoLabel.text = LocalStorage.BuyDiamondTips;
		}
	}

	void QuickLoginCheck(ApolloWakeupInfo WakeupInfo) {
		// Nothing from the wake-up is used unless both an account and wake-up info exist.
		// WXMemberStatus is cleared first, and only a Wechat game center wake-up or a QR Wechat
		// login sets it again.
		ApolloAccountInfo accountInfo = LoginManager.GetAccountInfo ();
		if (accountInfo != null && WakeupInfo != null) {
			LocalStorage.WXMemberStatus = false;
			// A wake-up for another OpenId asks whether to switch accounts, unless
			// LoginFromWXGameCenter is set. Confirming logs out, setting WXSwitchUser first for
			// Wechat wake-ups, and cancelling does nothing. In both cases the rest of the wake-up
			// data is ignored.
			if (!LocalStorage.LoginFromWXGameCenter && WakeupInfo.OpenId != accountInfo.OpenId) {
				Alert.ShowAlert ("账号与当前游戏登录账号不一致，是否切换账号？", delegate() {
					if (WakeupInfo.Platform == ApolloPlatform.Wechat) {
						LocalStorage.WXSwitchUser = true;
					}
					TSDKWrapper.Instance.Logout (true);
				}, delegate() {

				}, AlertType.NORMAL);
				return;
			}
			if (accountInfo.Platform == ApolloPlatform.QQ) {
				// On QQ, room data arrives in the "gamedata" pair and membership in "launchfrom"
				// equal to "sq_gamecenter". Any other launchfrom value clears SQMemberStatus. The
				// privilege request below runs whether or not either pair is present.
				foreach (ApolloKVPair pair in WakeupInfo.ExtensionInfo) {
					if (pair.Key == "gamedata") {
						GetFriendRoomInfoAndEnter (pair.Value);
					} else if(pair.Key == "launchfrom") {
						LocalStorage.SQMemberStatus = (pair.Value == "sq_gamecenter");
					}
				}

				SQGameCenterPrivilege();
            } else if (accountInfo.Platform == ApolloPlatform.Wechat) {
				// On Wechat, both signals come from MessageExt: an exact "WX_GameCenter" sets
				// membership, and a "gd_" prefix marks room data to parse.
				LocalStorage.WXMemberStatus = (WakeupInfo.MessageExt == "WX_GameCenter");

				WXGameCenterPrivilege();

				if (WakeupInfo.MessageExt.StartsWith("gd_")) {
					GetFriendRoomInfoAndEnter (WakeupInfo.MessageExt);
				}
			}
		}

		// This sits outside the account check, so a QR Wechat login sets member status even when
		// no account or wake-up info is present.
		if (LocalStorage.isQRWechatLogin)
		{
			Logger.Log("beyond ApolloPlatform.QRWechat");
			LocalStorage.WXMemberStatus = true;
		}
	}

	void GetFriendRoomInfoAndEnter(string str) {
		FriendRoomInfoT friendRoom = FriendRoomInfoT.FromString (str);
		// FromString returning null for unparsable data means the wake-up is ignored without
		// entering a room.
		if (friendRoom != null) {
			Logger.Log ("atr >> SceneId = " + friendRoom.SceneId + " RoomId = " + friendRoom.RoomId + " idlen = " + friendRoom.RoomId.Length +
				" keylength = " + friendRoom.RoomKeyLength);
            // When the update filter passes, the popup sequence runs instead of entering the room.
            bool update = UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Alternative);

            if (update)
            {
                StarShowPopUp();
            }
            else
            {
                // Set before entering, so that Start skips its popups on this launch.
                LocalStorage.IsFindTheKey = true;
                EnterFriendPrivateRoom.Enter(friendRoom.SceneId, friendRoom.RoomId, (short)friendRoom.RoomId.Length, friendRoom.RoomKey, friendRoom.RoomKeyLength, friendRoom.Uin);
            }			
		}
	}


    void StarShowPopUp()
    {
        // Does nothing when no PopupsController exists in the scene.
        if (FindObjectOfType<Lobby.PopupsController>())
        {
            FindObjectOfType<Lobby.PopupsController>().Begin();
        }
    }


	void WXGameCenterPrivilege() {
		// Sends the member flag as "privilegeflag=1" for a member or "privilegeflag=0" otherwise,
		// tagged with the ReqWXFirstTimeBonus message id.
		int v = LocalStorage.WXMemberStatus ? 1 : 0;
		string content = string.Format ("privilegeflag={0}", v.ToString ());
		CGIManager.ExecuteRequestCgi (CGIType.Normal, "/cgi-bin/CommonMobileCGI/WeChat_GameCenterPrivilege?", content, TSDKMessage.UnityToTSDK.ReqWXFirstTimeBonus);
	}

	void SQGameCenterPrivilege() {
		// Same request as the Wechat one but for the SQ flag, sent to the common privilege CGI
		// with the ReqSQFirstTimeBonus message id.
		int v = LocalStorage.SQMemberStatus ? 1 : 0;
		string content = string.Format ("privilegeflag={0}", v.ToString ());
		CGIManager.ExecuteRequestCgi (CGIType.Normal, "/cgi-bin/CommonMobileCGI/Common_GameCenterPrivilege?", content, TSDKMessage.UnityToTSDK.ReqSQFirstTimeBonus);
	}

	// Update is called once per frame
	void Update () {
		// In Unity, the Android back button reports as Escape, so either key opens the exit
		// confirmation.
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.Menu)) {
			Alert.ShowExitAlert();
		}
	}

	void OnDisable() {
		// This must mirror OnEnable exactly. A handler that is added but never removed would keep
		// LocalStorage's events calling into this object after it is disabled.
		LocalStorage.CoinChanged -= FlushCoinAndDiamond;
		LocalStorage.DiamondChanged -= FlushCoinAndDiamond;
		LocalStorage.SelfInfoChaged -= FlushNickAndAvatar;
		LocalStorage.QQVipReplied -= FlushQQVipStatus;
		LocalStorage.WXMemberStatusNotify -= FlushWXMemberIcon;
		LocalStorage.SQMemberStatusNotify -= FlushSQMemberIcon;

		MissionSystemController.Instance.missionCompletedDelegate -= ShowMissionRedDot;
	}

	void ShowMissionRedDot(bool acitve, MissionModel model) {
		// The dot may be missing if Awake could not find it, so the call is guarded.
		if(MissionNotifyRedDot != null) 
			MissionNotifyRedDot.SetActive(acitve);
	}

	void OnEnable() {
		// FlushCoinAndDiamond handles both coin and diamond changes, because it redraws both
		// labels together.
		LocalStorage.CoinChanged += FlushCoinAndDiamond;
		LocalStorage.DiamondChanged += FlushCoinAndDiamond;
		LocalStorage.SelfInfoChaged += FlushNickAndAvatar;
		LocalStorage.QQVipReplied += FlushQQVipStatus;
		LocalStorage.WXMemberStatusNotify += FlushWXMemberIcon;
		LocalStorage.SQMemberStatusNotify += FlushSQMemberIcon;

		MissionSystemController.Instance.missionCompletedDelegate += ShowMissionRedDot;
	}

	public void ShowMail(){
		// Each call adds another mail panel under the first UIRoot found. Nothing here checks for
		// one already open.
		GameObject prefab = Resources.Load ("Prefabs/Lobby/Mail/MailPanel") as GameObject;
		GameObject goMissionGUI = NGUITools.AddChild (FindObjectOfType<UIRoot> ().gameObject, prefab);
	}

	public void OnreceiveFriendInvitedMsg(){
		// The newest invite is the last element of the list, and showInviteBox consumes the list
		// from that end.
		if (LocalStorage.FriendInvaiteList.Count > 0) {
			TSDKMessage.FriendInvitedDataInfo friendInvite = LocalStorage.FriendInvaiteList [LocalStorage.FriendInvaiteList.Count - 1];
			friendToPlayInvite.SetActive (true);
			Transform faceBg = friendToPlayInvite.transform.Find ("bg");
			ImageProvider.Instance.SetRemoteImage(friendToPlayInvite.transform.FindChild("Face").GetComponent<UITexture>(), friendInvite.m_abAlbumURL);
			// onClick is assigned rather than added, so repeated calls replace the handler instead
			// of stacking it.
			UIEventListener.Get (faceBg.gameObject).onClick = showInviteBox;
		}
	}

	void showInviteBox(GameObject button){
		// Opens a box for the newest invite and removes that invite from the list before any
		// button is pressed. The box's Yes handler keeps its own captured copy of the invite.
		TSDKMessage.FriendInvitedDataInfo friendInvite = LocalStorage.FriendInvaiteList[LocalStorage.FriendInvaiteList.Count - 1];
		GameObject parentRoot = GameObject.Find ("UI Root").gameObject;
		// Only one invite box exists at a time, found by the name given below.
		if (parentRoot.transform.Find ("FriendToPlayInviteBox") != null) {
			Destroy(parentRoot.transform.Find ("FriendToPlayInviteBox").gameObject);
		}
		GameObject prefab = Resources.Load ("Prefabs/FriendToPlayInviteBox") as GameObject;
		GameObject inviteBoxRoot = NGUITools.AddChild (parentRoot, prefab);
		inviteBoxRoot.name = "FriendToPlayInviteBox";
		Transform yesBtn = inviteBoxRoot.transform.Find ("YesBtn");
		Transform noBtn = inviteBoxRoot.transform.Find ("NoBtn");
		inviteBoxRoot.transform.Find ("Background/NickName").GetComponent<UILabel> ().text = friendInvite.m_abNick;
		Logger.Log ("==============>>>NO Play:==============>>>{0}",friendInvite.dwSceneID);
		// The invite text is chosen by whether the scene ID's digits contain these values. Other
		// scenes keep the prefab's text.
		if (friendInvite.dwSceneID.ToString().Contains ("18243")) {
			inviteBoxRoot.transform.Find ("Background/InviteConLab").GetComponent<UILabel> ().text = "我开设了经典私人房，快来和我一起玩吧！";
		} else if(friendInvite.dwSceneID.ToString().Contains ("19243")) {
			inviteBoxRoot.transform.Find ("Background/InviteConLab").GetComponent<UILabel> ().text = "我开设了炒底私人房，快来和我一起玩吧！";
		} 

		ImageProvider.Instance.SetRemoteImage(inviteBoxRoot.transform.FindChild("Background/Face").GetComponent<UITexture>(), friendInvite.m_abAlbumURL);
		yesBtn.GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
			// Yes clears the whole list, so any remaining invites are dropped along with the
			// indicator.
			EnterFriendPrivateRoom.Enter(friendInvite.dwSceneID, friendInvite.szDateStr, friendInvite.nDateStrLen, friendInvite.szDateID, friendInvite.nDateIDLen, friendInvite.dwUin);
			LocalStorage.FriendInvaiteList.Clear();
			friendToPlayInvite.SetActive (false);
			Destroy(inviteBoxRoot);
		}));
		noBtn.GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
			Destroy(inviteBoxRoot);
		}));
		// With three invites queued, opening one leaves two and the indicator shows the new last
		// one. With a single invite, the list is cleared and the indicator is hidden.
		if (LocalStorage.FriendInvaiteList.Count > 1) {
			LocalStorage.FriendInvaiteList.RemoveAt (LocalStorage.FriendInvaiteList.Count - 1);
			TSDKMessage.FriendInvitedDataInfo _friendInvite = LocalStorage.FriendInvaiteList [LocalStorage.FriendInvaiteList.Count - 1];
			ImageProvider.Instance.SetRemoteImage(friendToPlayInvite.transform.FindChild("Face").GetComponent<UITexture>(), _friendInvite.m_abAlbumURL);
		} else {
			LocalStorage.FriendInvaiteList.Clear();
			friendToPlayInvite.SetActive (false);
		}
	}

	void FlushWXMemberIcon() {
		Logger.Log ("WXMember FlushWXMemberStatus");
		// Badges are shown only when VIP display is enabled in config.
		if (ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ().VipSetting.Enabled == false) {
			return ;
		}
		Transform vipMark = avatarFrame.Find ("VIPMark");
		// On QQ a non-member leaves the badge alone so FlushQQVipStatus controls it. Other
		// platforms hide it.
		if (LocalStorage.WXMemberStatus) {
			PrivillageAvatar.Attach (vipMark.gameObject, "WX_avatar", new Vector3(20, -14));
		} else if (LoginManager.CurrentPlatform != ApolloPlatform.QQ) {
			vipMark.gameObject.SetActive (false);
		}
	}

	void FlushSQMemberIcon() {
		Logger.Log ("SQMember FlushSQMemberStatus");
		// A QQ VIP or super VIP badge takes precedence, so the SQ badge is never attached over it.
		if (LocalStorage.VipStatus.HasValue && (LocalStorage.VipStatus.Value.isSuperVip || LocalStorage.VipStatus.Value.isQQVip))
			return;
		Transform vipMark = avatarFrame.Find ("VIPMark");
		bool SQMemberEnable = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ().VipSetting.Enabled;
		if (SQMemberEnable && LocalStorage.SQMemberStatus) {
			Logger.Log ("SQMember FlushSQMemberStatus true");
			PrivillageAvatar.Attach (vipMark.gameObject, "SQ_avatar", new Vector3(20, -14));
		}
	}

	void FlushQQVipStatus() {
		Logger.Log ("QQVIP FlushQQVipStatus");
		// The badge is looked up before the config check, but it is used only when VIP display is
		// enabled.
		Transform vipMark = avatarFrame.Find ("VIPMark");
		if (ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ().VipSetting.Enabled == false) {
			return ;
		}
		if (LocalStorage.VipStatus.HasValue && LoginManager.CurrentPlatform == ApolloPlatform.QQ) {
			bool isSuperVip = LocalStorage.VipStatus.Value.isSuperVip;
			bool isQQVip = LocalStorage.VipStatus.Value.isQQVip;
			// Super VIP wins over plain VIP. The two icons use different offsets, y -14 and y -17.
			if (isSuperVip) {
				if (vipMark != null) {
						PrivillageAvatar.Attach (vipMark.gameObject, "QQSVIPIcon_avatar", new Vector3(20, -14));
				}
			} else if (isQQVip) {
				if (vipMark != null) {
						PrivillageAvatar.Attach (vipMark.gameObject, "QQVIPIcon_avatar", new Vector3(20, -17));
				}
			} else {
				vipMark.gameObject.SetActive (false);
			}
		} else {
			vipMark.gameObject.SetActive (false);
		}
	}

	public void FlushNickAndAvatar() {
		// Guests always get guestTex. Other users keep the current texture until an avatar URL
		// exists.
		nickLabel.text = LocalStorage.NickString;
		if (LoginManager.IsGuest) {
			avatarFrame.GetComponent<UITexture> ().mainTexture = guestTex as Texture2D;

		} else {
			if (LocalStorage.AvatarUrl != null) {
                ImageProvider.Instance.SetRemoteImage(this.avatarFrame.GetComponent<UITexture>(), LocalStorage.AvatarUrl);
			}
		}
	}

	public void FlushCoinAndDiamond() {
		// Any exception while reading or writing the labels is logged and swallowed, so the
		// refresh below still runs.
		try {
			coinLabel.text = LocalStorage.CoinString;
            
			diamondLabel.text = LocalStorage.DiamondString;
		} catch (Exception e) {
			Logger.Log("UIEventMan: FlushCoinNDia error: " + e.Message);
		}

		// A coin change also moves the recommended-room marker, but only while the room list is
		// visible.
		if (zoneList != null && zoneList.activeInHierarchy) {
			ShowRecommendSceneAnimation();
		}
	}

	public void ShowStore(int tabIndex){
		// Tab 1 clears the diamond bubble and any other tab clears the shop bubble. The flags are
		// stored in LocalStorage, so Start will not show them again.
		if(tabIndex == 1 && LocalStorage.ShowBuyDiamondPop) {
			BuyDiamondQipao.SetActive (false);
			LocalStorage.ShowBuyDiamondPop = false;
		} else if(tabIndex != 1 && LocalStorage.ShowShopPop) {
			ShopQipao.SetActive (false);
			LocalStorage.ShowShopPop = false;
		}
	
		StoreNew.ShowStore(tabIndex);	
		Logger.Log ("SHOW STORE");
	}

	public void ShowMemberPrivilige(bool isValid, int tab = 0) {
		// Both flags default to false while no VIP status has been received. isValid only selects
		// which log line is written and the last argument passed on.
		bool isSVIP = false;
		bool isQQVIP = false;
		if (LocalStorage.VipStatus.HasValue) {
			isSVIP = LocalStorage.VipStatus.Value.isSuperVip;
			isQQVIP = LocalStorage.VipStatus.Value.isQQVip;
		}
		if (isValid) {
			Logger.Log ("QQVIP prefab QQPrivilege is VISIBLE");
			QQPrivilege.ShowQQPrivilege (isQQVIP, isSVIP, tab, true);
		} else {
			Logger.Log ("QQVIP prefab QQPrivilege is in UNCERTAIN state");
			QQPrivilege.ShowQQPrivilege (isQQVIP, isSVIP, tab, false);
		}
	}
	void partitionTweenFinished() {
	}

	bool XiuxianShouldDisplay() {
		// Only Enabled == 1 shows the button. A missing Xiuxian entry or any other value hides it.
		IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ();
		if (config.Xiuxian != null) {
			Logger.Log (string.Format("Xiuxian config: {0}", config.Xiuxian.Enabled));
            if (config.Xiuxian.Enabled == 1)
            {
                return true;
            }
		} else {
			Logger.Log (string.Format("Xiuxian config: null"));
		}
		return false;
	}
		
	void ToggleXiuxianDisplay(bool display) {
		// Unity's null check lets an unassigned button be skipped.
		if (XiuxianButton) {
			NGUITools.SetActive (XiuxianButton, display);
		}
	}

	void ToggleInviteDisplay() {
		// Visibility follows the "invite" function switch. Each call appends another click
		// handler, so this is meant to run once.
		NGUITools.SetActive (this.bottomBar.transform.Find ("Friend").gameObject, IOSFunctionConfig.Enabled("invite"));
		if (LoginManager.IsGuest) {
			this.bottomBar.transform.Find ("Friend").GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
				showGuestChangeAccount(false);
			}));
		} else {
			this.bottomBar.transform.Find ("Friend").GetComponent<UIButton> ().onClick.Add (new EventDelegate (delegate() {
				AddQQorWXFriend addQQorWXFriend = FindObjectOfType<AddQQorWXFriend>();
				if (addQQorWXFriend != null) {
					addQQorWXFriend.CheckInvite();
				}
			}));
		}
	}

	/// <summary>
	/// Filters SceneDetailList by field type, then returns the first entry whose Index matches.
	/// Returns null when the config or list is missing or nothing matches.
	/// </summary>
	SceneDetailItem GetSceneData(uint field, uint index) {
		IEnumerator ie = null;
		List<SceneDetailItem> items = new List<SceneDetailItem>();

		IOSPrivateConfig ciph = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ();
		if (ciph != null && ciph.SceneDetailList != null) {
			ie = ciph.SceneDetailList.GetEnumerator ();
			while (ie.MoveNext ()) {
				SceneDetailItem item = ((SceneDetailItem)(ie.Current));
				if (item.FieldType == field) {
					items.Add (item);
				}
			}
		}
		if (items.Count > 0) {
			ie = items.GetEnumerator ();
			while (ie.MoveNext ()) {
				SceneDetailItem item = (SceneDetailItem)ie.Current;
				if (item.Index == index) {
					return item;
				}
			}
		}
		return null;
	}
	public void onXuanChangButtonClicked(GameObject btnGo) {
		if (TSDKWrapper.Instance) {
			// Only the last character of the button name is read, so "Room4" gives index 4. The
			// name comes from the room build loop, which names buttons "Room" + i.
			uint roomIndex = uint.Parse (btnGo.name.Substring (btnGo.name.Length - 1));
			Logger.Log ("ROOM INDEX = " + roomIndex);
			SceneDetailItem sceneData = GetSceneData (currentDisplayingSceneType, roomIndex);
			if (sceneData == null) {
				Logger.Log ("Bad Configuration!!!!!!!Load game scene FAILED");
				return;
			}
			uint sceneID = sceneData.SceneID;
			int minBean = sceneData.MinBean;
			int maxBean = sceneData.MaxBean;
			Logger.Log ("sceneID = " + sceneID + " minbean = " + minBean + " maxbean = " + maxBean);
			UISprite sprite = btnGo.transform.GetComponent<UISprite> ();
			String spriteName = sprite.spriteName;
			UIButton button = btnGo.transform.GetComponent<UIButton> ();
			// Without a known coin count, both range checks are skipped and the room is entered.
			if (LocalStorage.Coin.HasValue) {
				
				// 5243 也要开放
				if (sceneID != 1243 && sceneID != 5243 && sceneID != 10243 && sceneID != 14243) {
					// With minBean 5000 and 3000 coins, the not-enough icon flashes and nothing is
					// entered.
					if (LocalStorage.Coin.HasValue && LocalStorage.Coin.Value < minBean) {
                        UpdateBeanNotInRangeIcon(btnGo, true);
                        return;
                    }
				}

				// A maxBean of -1 means no cap. With maxBean 100000 and 200000 coins, the too-much
				// icon flashes.
				if(maxBean != -1){
					if (LocalStorage.Coin.HasValue && LocalStorage.Coin.Value > maxBean) {
                        UpdateBeanNotInRangeIcon(btnGo, false);
                        return;
					}
                }
			}
			Logger.Log ("Hatred Click Button sceneID!!!!" + sceneID);

			QuickEnterGame.Enter (sceneID);
		}
	}

	/// <summary>
	/// Unlike the variant below, this one also hides the bottom navigation bar.
	/// </summary>
	public void FromModeSelect_ToMatchLobby() {
		if (rankingNormal) {
			Destroy (rankingNormal);
		}
		NGUITools.SetActive (partitionContent, false);
		Lobby.BottomNavigationBar bnb = bottomBar.GetComponent<Lobby.BottomNavigationBar>();
		bnb.Hide();
		// The path is set before the lobby is created. Callers that need a different path
		// overwrite it after this returns.
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.MatchLobby;
		ShowMatchLobby();
	}
	/// <summary>
	/// Same as FromModeSelect_ToMatchLobby, except the bottom navigation bar is left as it is.
	/// </summary>
	public void FromModeSelect_ToMatchLobby1111() {
		if (rankingNormal) {
			Destroy (rankingNormal);
		}
		NGUITools.SetActive (partitionContent, false);
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.MatchLobby;
		ShowMatchLobby();
	}
	public void XuanWanFa_ToMatch() {
		// Room buttons are destroyed because every room view builds them again from config when it
		// is shown.
		NGUITools.SetActive (zoneList, false);

		if (zoneList) {
			GameObject mGridOjbect = zoneList.transform.Find ("XuanChang/RoomScrollView/Grid").gameObject;
			foreach (Transform child in mGridOjbect.transform) {
				GameObject.Destroy (child.gameObject);
			}
			GameObject mLianDaGridOjbect = zoneList.transform.Find ("XuanChangTab/LianDaContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in mLianDaGridOjbect.transform) {
				GameObject.Destroy (child.gameObject);
			}
			GameObject mchaoQiangGridOjbect = zoneList.transform.Find ("XuanChangTab/ChaoDiContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in mchaoQiangGridOjbect.transform) {
				GameObject.Destroy (child.gameObject);
			}  
			GameObject m510KGridOjbect = zoneList.transform.Find ("XuanChangTab/510KContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in m510KGridOjbect.transform) {
				GameObject.Destroy (child.gameObject);
			}
		}
		FromModeSelect_ToMatchLobby1111 ();
		// Replaces the MatchLobby path that the called method has just set.
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.XuanChangToMatch;
	}

	public void ShowMatchLobby() {
		GameObject prefab = Resources.Load ("Prefabs/Lobby/Match/MatchLobbyPanel") as GameObject;
		GameObject goMatchLobby = NGUITools.AddChild (FindObjectOfType<UIRoot> ().gameObject, prefab);
		// Named so the panel can be recognised in the hierarchy. DestroyMatchLobby finds it by
		// component type instead.
		goMatchLobby.name = "MatchLobbyPanel";
	}

	public void DestroyMatchLobby() {
		Lobby.Match.MatchLobbyPanel matchPanel = FindObjectOfType<Lobby.Match.MatchLobbyPanel> ();
		// Only the first MatchLobbyPanel found is destroyed.
		if (matchPanel != null) {
			Destroy (matchPanel.gameObject);
		}
	}

	public void ShowHaoYouTongWan() {
		if (rankingNormal) {
			Destroy (rankingNormal);
		}
		NGUITools.SetActive (partitionContent, false);
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.HaoYouTongWan;
		// Each call creates a new manager. HideHaoYouTongWan removes only the one held at that
		// time.
		friendManager = new FriendsToPlayManager ();
	}
	public void XuanChangToMatch() {
		// Chooses how to reach the match lobby from the current back path. Any path not listed
		// does nothing.
		switch (Singleton<UIBackButton>.Instance.currentPath) {
		case UIBackButton.BackPath.Login:
			FromModeSelect_ToMatchLobby ();
			break;
		case UIBackButton.BackPath.HaoYouTongWan:
			HideHaoYouTongWan ();
			FromModeSelect_ToMatchLobby ();
			// Restored so that going back returns to HaoYouTongWan rather than to the MatchLobby
			// path set by the call above.
			Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.HaoYouTongWan;
			break;
		case UIBackButton.BackPath.XuanWanfa:
			// The lobby type has to be set before XuanWanFa_ToMatch creates the lobby panel.
			Lobby.Match.MatchLobbyPanel.Type = Lobby.Match.MatchType.Olympic;
			XuanWanFa_ToMatch ();
			break;
		case UIBackButton.BackPath.XuanChang:
			FromModeSelect_ToMatchLobby ();
			break;
		}
	}

	public void HideHaoYouTongWan() {
		if(friendManager != null)
			friendManager.Remove ();
	}
	public void ShowXuanChang(uint idx) {
		// Field type 0 gets the single scrolling list, and any other field type gets the tabbed
		// view.
		if (idx == 0) {
			ShowXuanChang1 (idx);
		} else {
			ShowXuanChangWithTap (idx);

		}
	}
    public void ShowXuanChang1(uint idx)
    {
		// Stored first, because room clicks and the recommendation later in this method filter by
		// it.
		currentDisplayingSceneType = idx;
        NGUITools.SetActive(partitionContent, false);
        NGUITools.SetActive(bottomBar, false);
		var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ();
		// Only the string "0" hides the to-match button. Any other value leaves the button in its
		// current state.
		if (config.XuanWanFaToMatch == "0") {
			var matchButton = zoneList.transform.Find("ToMatchBtn").gameObject;
			matchButton.SetActive(false);
		}

        // Going back from here returns to the partition view.
        Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.XuanWanfa;


        IOSPrivateConfig config2 = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        IEnumerator ie = null;
        List<SceneDetailItem> sceneList = new List<SceneDetailItem>();

        // Room buttons are built only for entries of this field type. A missing list gives an
        // empty room view.
        if (config2.SceneDetailList != null)
        {
            ie = config2.SceneDetailList.GetEnumerator();
            while (ie.MoveNext())
            {
                SceneDetailItem item = (SceneDetailItem)ie.Current;
                if (item.FieldType == idx)
                {
                    sceneList.Add(item);
                }
            }
        }
        GameObject mGridOjbect = zoneList.transform.Find("XuanChang/RoomScrollView/Grid").gameObject;

        UIPanel scrollViewPanel = zoneList.transform.Find("XuanChang/RoomScrollView").GetComponent<UIPanel>();

        //底部内容
        Transform contentTransform = zoneList.transform.Find("XuanChang");

		//title
		UIWidget contentUWidget = contentTransform.GetComponent<UIWidget> ();

        zoneList.transform.Find("XuanChang").gameObject.SetActive(true);
        titleBar.gameObject.SetActive(true);

		//5+场显示TAB
		Transform tabParent = zoneList.transform.Find ("XuanChangTab");
		GameObject tabGo = tabParent.gameObject;
		// The tab view is hidden because this path uses the single XuanChang list.
		tabGo.gameObject.SetActive (false);

        // More than four rooms widen the clip area from 1020 to 1065 and switch to the larger
        // background.
        if (sceneList.Count > 4)
        {
            scrollViewPanel.clipRange = new Vector4(scrollViewPanel.clipRange.x, scrollViewPanel.clipRange.y, 1065, scrollViewPanel.clipRange.w);
            contentTransform.GetComponent<UITexture>().mainTexture = bg_Big;
        }
        else
        {
            scrollViewPanel.clipRange = new Vector4(scrollViewPanel.clipRange.x, scrollViewPanel.clipRange.y, 1020, scrollViewPanel.clipRange.w);
            contentTransform.GetComponent<UITexture>().mainTexture = bg;
        }
        //底部内容
        Resources.UnloadUnusedAssets();
        // Buttons are added to the grid without clearing it first. Callers rely on ShowXuanWanfa
        // or XuanWanFa_ToMatch having already emptied it.
        for (int i = 0; i < sceneList.Count; ++i)
        {
            GameObject prefab = Resources.Load("Prefabs/Room") as GameObject;
            GameObject btnInstance = NGUITools.AddChild(mGridOjbect, prefab);
            btnInstance.name = "Room" + i;
            UIButton btn = btnInstance.gameObject.GetComponent<UIButton>();

            EventDelegate eventDegate = new EventDelegate(this, "onXuanChangButtonClicked");
            eventDegate.parameters[0] = new EventDelegate.Parameter(btn.gameObject);
            btn.onClick.Add(eventDegate);

            string sceneName = "XuanChang/Room " + i.ToString();

            // The button at position i shows the entry whose Index equals i. Indices must
            // therefore run 0 to Count-1: with indices {0,1,3}, Room2 finds no entry and is
            // destroyed, and index 3 is never shown.
            SceneDetailItem item = null;
            ie = sceneList.GetEnumerator();
            while (ie.MoveNext())
            {
                SceneDetailItem item2 = (SceneDetailItem)ie.Current;
                if (item2.Index == i)
                {
                    item = item2;
                    break;
                }
            }

            if (item == null)
            {
                Destroy(btnInstance);
                Logger.Log("Bad Configuration!!!!!!!Load level scene FAILED");
                continue;
            }

            //底分 + 场次名称
            UILabel difenScoreLabel = btn.transform.Find("LevelIconPanel/difen").GetComponent<UILabel>();

            // For example, MinBean 5000 and MaxBean 100000 give "5千-10万" followed by 豆.
            btn.transform.Find("douzi/Info").GetComponent<UILabel>().text = GetInfoString(item.MaxBean,item.MinBean) + "豆";
            btn.transform.Find("OnlineCount").GetComponent<UILabel>().text =  item.OnlineNum + "人";

            //右上角标签
            Transform cornerTagSprite = btn.transform.Find("CornerTag");
            if (cornerTagSprite != null)
            {
                // A random-trump tag wins over a chaodi tag. With neither, the tag sprite is
                // disabled.
                if (item.IsRandomTrumpEnabled)
                {
                    cornerTagSprite.GetComponent<UISprite>().enabled = true;
                    cornerTagSprite.GetComponent<UISprite>().spriteName = "Five_SuiJiZu";
                }
                else if(item.IsChaodiEnabled)
                {
                    cornerTagSprite.GetComponent<UISprite>().enabled = true;
                    cornerTagSprite.GetComponent<UISprite>().spriteName = "Five_ChaoDi";
                }
                else
                {
                    cornerTagSprite.GetComponent<UISprite>().enabled = false;
                }
                cornerTagSprite.GetComponent<UISprite>().MakePixelPerfect();
            }

			//新增 五交叉
			Transform cornerFiveSprite = btn.transform.Find("CornerFive");
			// Buttons are fresh instances, so CornerFive stays at the prefab's default unless the
			// entry is marked IsFiveCross.
			if(cornerFiveSprite != null && item.IsFiveCross) {
				cornerFiveSprite.gameObject.SetActive(true);
			}

            // Field type 3 shows a level-range icon and description per LevelType. Other field
            // types show a rank icon and the DiFen base score. A LevelType outside 0 to 3 leaves
            // the icon name null.
            if (idx == 3)
            {
                //联打
               string ico = null;
				string descText = null;
                switch (item.LevelType)
                {
                    case 0:
                        ico = "Lianda-2-5";
						descText = "2起 至少打过5";
                        break;
                    case 1:
                        ico = "Lianda-5-8";
						descText = "5起 至少打过8";
                        break;
                    case 2:
                        ico ="Lianda-8-j";
						descText = "8起 至少打过J";
                        break;
                    case 3:
                        ico = "Lianda-j-A";
						descText = "J起 至少打过A";
                        break;
                    default:
                        break;
                }
                btn.transform.Find("LevelIconPanel/ChangIcon").GetComponent<UISprite>().spriteName = ico;
				difenScoreLabel.text = descText;
            }
            else
            {
                //非联打
                String ico = null;
                switch (item.LevelType)
                {
                    case 0:
                        ico = "xinshou"; // Xin Shou
                        break;
                    case 1:
                        ico = "chuji"; // Chu Ji
                        break;
                    case 2:
                        ico = "zhongji"; // Zhong Ji
                        break;
                    case 3:
                        ico = "gaoshou"; // Gao Shou
                        break;
                    default:
                        break;
                }
                btn.transform.Find("LevelIconPanel/ChangIcon").GetComponent<UISprite>().spriteName = ico;
				difenScoreLabel.text = "底分" + item.DiFen;
            }
        }

        UIGrid grid = mGridOjbect.GetComponent<UIGrid>();

        if (grid)
        {
            // UIGrid lays out its children on its next update, once the new buttons exist.
            grid.repositionNow = true;
        }
		Logger.Log ("roomPath========sceneType====>>>>11111");
        // Runs while zoneList is still inactive. Transform.Find also finds inactive children, so
        // the marker and scroll position are ready before the list appears.
        ShowRecommendSceneAnimation();
        NGUITools.SetActive(zoneList, true);
        // Looked up again so the title points at this list's sprite before it is renamed.
        titleBar = zoneList.transform.Find("XuanChang/XuanChangTitle").gameObject.GetComponent<UISprite>();
        titleBar.spriteName = string.Format("Top-Title-{0}", idx);
        // Slides zoneList down from y 700 to y 0.
        FlyIn(zoneList);
    }

    //5+场显示TAB方式
    public void ShowXuanChangWithTap(uint idx)
    {
		// Builds all three tabs every time, selects the tab matching idx and hides the single list
		// with its title.
		GameObject tabObject = zoneList.transform.Find ("XuanChangTab").gameObject;
		tabObject.SetActive (true);
		currentDisplayingSceneType = idx;
		NGUITools.SetActive(partitionContent, false);
		NGUITools.SetActive(bottomBar, false);

		NGUITools.SetActive(zoneList, true);
		titleBar = zoneList.transform.Find("XuanChang/XuanChangTitle").gameObject.GetComponent<UISprite>();
		titleBar.spriteName = string.Format("Top-Title-{0}", idx);
		// The tabbed view has its own headers, so the shared title is hidden after its name is
		// set.
		titleBar.gameObject.SetActive (false);
        GameObject totalObject = zoneList.transform.Find("XuanChang").gameObject;
		totalObject.gameObject.SetActive (false);
		FlyIn(zoneList);
        var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        if (config.XuanWanFaToMatch == "0")
        {
            var matchButton = zoneList.transform.Find("ToMatchBtn").gameObject;
            matchButton.SetActive(false);
        }

        Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.XuanWanfa;

		Logger.Log ("idx================" + idx);

		GameObject scrollViewLian = zoneList.transform.Find ("XuanChangTab/LianDaContent/RoomScrollView").gameObject;
		GameObject scrollViewChao = zoneList.transform.Find ("XuanChangTab/ChaoDiContent/RoomScrollView").gameObject;
		GameObject scrollView510K = zoneList.transform.Find ("XuanChangTab/510KContent/RoomScrollView").gameObject;

		// All three scroll views go back to their start, so each opening begins at the first room.
		// ShowRecommendSceneAnimationTAB computes its scroll target from this x.
		scrollViewLian.transform.localPosition = new Vector3(0, -50, 0);
		scrollViewLian.GetComponent<UIPanel> ().clipOffset = new Vector2 (0, 0);

		scrollViewChao.transform.localPosition = new Vector3(0, -50, 0);
		scrollViewChao.GetComponent<UIPanel> ().clipOffset = new Vector2 (0, 0);

		scrollView510K.transform.localPosition = new Vector3(0, -50, 0);
		scrollView510K.GetComponent<UIPanel> ().clipOffset = new Vector2 (0, 0);

		// Field types 3, 1 and 2 each get their own tab, whatever idx is. Their grids must have
		// been emptied beforehand, since building only adds buttons.
		CreateTabPanelWithScrollView (3, scrollViewLian);
		CreateTabPanelWithScrollView (1, scrollViewChao);
		CreateTabPanelWithScrollView (2, scrollView510K);
		// An idx other than 1, 2 or 3 selects no tab.
		if (idx == 3) {
			UIToggle liandaTab = zoneList.transform.Find ("XuanChangTab/LianDaTab").gameObject.GetComponent<UIToggle> ();
			liandaTab.Set (true);
		} else if (idx == 1) {
			UIToggle chaodiTab = zoneList.transform.Find ("XuanChangTab/ChaoDiTab").gameObject.GetComponent<UIToggle> ();
			chaodiTab.Set (true);
		} else if (idx == 2) {
			UIToggle wukTab = zoneList.transform.Find ("XuanChangTab/510KTab").gameObject.GetComponent<UIToggle> ();
			wukTab.Set (true);
		}

		var tabContent = zoneList.transform.Find("XuanChangTab").gameObject;
		tabContent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Builds one tab's room buttons from the entries of field type idx, following the same rules
	/// as ShowXuanChang1. The scroll view's parent receives the background, and existing grid
	/// children are not removed here.
	/// </summary>
	public void CreateTabPanelWithScrollView(uint idx , GameObject scrollView) {
		IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
		IEnumerator ie = null;
		List<SceneDetailItem> sceneList = new List<SceneDetailItem>();

		if (config.SceneDetailList != null) {
			ie = config.SceneDetailList.GetEnumerator ();
			while (ie.MoveNext ()) {
				SceneDetailItem item = (SceneDetailItem)ie.Current;
				if (item.FieldType == idx) {
					sceneList.Add (item);
				}
			}
		}

		GameObject mGridOjbect = scrollView.transform.Find ("Grid").gameObject;

		UIPanel scrollViewPanel = scrollView.GetComponent<UIPanel> ();

		//底部内容
		Transform contentTransform = scrollView.transform.parent;

		//title
		UIWidget contentUWidget = contentTransform.GetComponent<UIWidget> ();
		//layout
		if (sceneList.Count > 4) {
			scrollViewPanel.clipRange = new Vector4 (scrollViewPanel.clipRange.x, scrollViewPanel.clipRange.y, 1065, scrollViewPanel.clipRange.w);
			//底部背影
			contentTransform.GetComponent<UITexture>().mainTexture = bg_Big;
		} else {
			scrollViewPanel.clipRange = new Vector4 (scrollViewPanel.clipRange.x, scrollViewPanel.clipRange.y, 1020, scrollViewPanel.clipRange.w);
			//底部背影
			contentTransform.GetComponent<UITexture>().mainTexture = bg;
		}

		Resources.UnloadUnusedAssets();
		for (int i = 0; i < sceneList.Count; ++i) {

			GameObject prefab = Resources.Load("Prefabs/Room") as GameObject;
			GameObject btnInstance = NGUITools.AddChild(mGridOjbect, prefab);
			btnInstance.name = "Room" + i;
			UIButton btn = btnInstance.gameObject.GetComponent<UIButton>();

			EventDelegate eventDegate = new EventDelegate(this, "onXuanChangButtonClicked");
			eventDegate.parameters[0] = new EventDelegate.Parameter(btn.gameObject);
			btn.onClick.Add(eventDegate);

			string sceneName = "XuanChang/Room " + i.ToString();

			// As in the single list, position i needs an entry with Index i, otherwise that button
			// is destroyed.
			SceneDetailItem item = null;
			ie = sceneList.GetEnumerator();
			while (ie.MoveNext()) {
				SceneDetailItem item2 = (SceneDetailItem)ie.Current;
				if (item2.Index == i) {
					item = item2;
					break;
				}
			}

			if (item == null) {
				Destroy(btnInstance);
				Logger.Log("Bad Configuration!!!!!!!Load level scene FAILED");
				continue;
			}

			//底分 + 场次名称
			btn.transform.Find("douzi/Info").GetComponent<UILabel>().text = GetInfoString(item.MaxBean,item.MinBean) + "豆";
			btn.transform.Find("OnlineCount").GetComponent<UILabel>().text =  item.OnlineNum + "人";

			//右上角标签
			Transform cornerTagSprite = btn.transform.Find("CornerTag");
			if (cornerTagSprite != null)
			{
				if (item.IsRandomTrumpEnabled)
				{
					cornerTagSprite.GetComponent<UISprite>().enabled = true;
					cornerTagSprite.GetComponent<UISprite>().spriteName = "Five_SuiJiZu";
				}
				else if(item.IsChaodiEnabled)
				{
					cornerTagSprite.GetComponent<UISprite>().enabled = true;
					cornerTagSprite.GetComponent<UISprite>().spriteName = "Five_ChaoDi";
				}
				else
				{
					cornerTagSprite.GetComponent<UISprite>().enabled = false;
				}
				cornerTagSprite.GetComponent<UISprite>().MakePixelPerfect();
			}

			//新增 五交叉
			Transform cornerFiveSprite = btn.transform.Find("CornerFive");
			if(cornerFiveSprite != null && item.IsFiveCross) {
				cornerFiveSprite.gameObject.SetActive(true);
			}

			// Field type 3 uses the level-range icons, and the other tabs use rank icons with
			// DiFen.
			if (idx == 3)
			{
				//联打
				string ico = null;
				string descText = null;
				switch (item.LevelType)
				{
				case 0:
					ico = "Lianda-2-5";
					descText = "2起 至少打过5";
					break;
				case 1:
					ico = "Lianda-5-8";
					descText = "5起 至少打过8";
					break;
				case 2:
					ico ="Lianda-8-j";
					descText = "8起 至少打过J";
					break;
				case 3:
					ico = "Lianda-j-A";
					descText = "J起 至少打过A";
					break;
				default:
					break;
				}
				btn.transform.Find("LevelIconPanel/ChangIcon").GetComponent<UISprite>().spriteName = ico;
				btn.transform.Find("LevelIconPanel/difen").GetComponent<UILabel>().text = descText;
			}
			else
			{
				//非联打
				String ico = null;
				switch (item.LevelType)
				{
				case 0:
					ico = "xinshou"; // Xin Shou
					break;
				case 1:
					ico = "chuji"; // Chu Ji
					break;
				case 2:
					ico = "zhongji"; // Zhong Ji
					break;
				case 3:
					ico = "gaoshou"; // Gao Shou
					break;
				default:
					break;
				}
				btn.transform.Find("LevelIconPanel/ChangIcon").GetComponent<UISprite>().spriteName = ico;
				btn.transform.Find("LevelIconPanel/difen").GetComponent<UILabel>().text = "底分" + item.DiFen;
			}
		}

		UIGrid grid = mGridOjbect.GetComponent<UIGrid>();

		if (grid)
		{
			// Asks the grid to lay out the new buttons on its next update.
			grid.repositionNow = true;
		}
	}

    public void ShowXuanWanfa()
    {
		// The ranking panel is built only once. If the prefab fails to load, no panel is added and
		// the next call tries again.
		if (rankingNormal == null) {
			string prefabName;
			if (LoginManager.IsGuest) {
                prefabName = "Prefabs/Ranking Guest";
			} else {
				prefabName = "Prefabs/Ranking Normal";
			}
			GameObject prefabRanking = Resources.Load<GameObject> (prefabName);
			if (prefabRanking) {
				rankingNormal = NGUITools.AddChild (ranking, prefabRanking);
			}
		}

        // The partition view and bottom bar come back, and the room list goes away.
        NGUITools.SetActive (partitionContent, true);
		NGUITools.SetActive (bottomBar, true);
		UIScrollView scrollView = zoneList.transform.Find ("XuanChang/RoomScrollView").gameObject.GetComponent<UIScrollView> ();
		// Resets the single list's scroll, which ShowRecommendSceneAnimation may have moved.
		scrollView.ResetPosition ();

        NGUITools.SetActive(zoneList, false);

        if (zoneList)
        {
            GameObject mGridOjbect = zoneList.transform.Find("XuanChang/RoomScrollView/Grid").gameObject;
            foreach (Transform child in mGridOjbect.transform)
            {
                // Destroy takes effect at the end of the frame, so the children stay listed under
                // the grid until then.
                GameObject.Destroy(child.gameObject);
            }
        }
		if (zoneList)
		{
			GameObject mLianDaGridOjbect = zoneList.transform.Find("XuanChangTab/LianDaContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in mLianDaGridOjbect.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		if (zoneList)
		{
			GameObject mchaoQiangGridOjbect = zoneList.transform.Find("XuanChangTab/ChaoDiContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in mchaoQiangGridOjbect.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}  
		if (zoneList)
		{
			GameObject m510KGridOjbect = zoneList.transform.Find("XuanChangTab/510KContent/RoomScrollView/Grid").gameObject;
			foreach (Transform child in m510KGridOjbect.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		// Login is the back path for the partition view, and XuanChangToMatch treats it like
		// XuanChang.
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.Login;
	}

	public void ShowHelp() {
		Help.ShowHelp ();	
	}

	public void ShowSetting() {
		if (isOpenSetting == false) {
			Setting.ShowSetting (true);
		}
	}

	public void FlyIn(GameObject go) {
		// Requires a TweenPosition on go. Only the y values are overwritten, so x comes from the
		// tween's own settings.
		TweenPosition tween = go.GetComponent<TweenPosition> ();
		tween.from.y = 700;
		tween.to.y = 0;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void FlyOut(GameObject go) {
        // The reverse of FlyIn: the tween runs from y 0 up to y 700.
        TweenPosition tween = go.GetComponent<TweenPosition>();
		tween.from.y = 0;
		tween.to.y = 700;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	//返回范围字符串
	public String GetInfoString(int max , int min) {
		// Builds a bean range label. The min part is named maxString and the max part minString.
		// Digits are counted by dividing by 10. For 5000 (three divisions) the result is "5千". For
		// 20000 it stops at four divisions with "2万". For 500 it gives "500", and values below 100
		// give an empty part. So GetInfoString(100000, 5000) returns "5千-10万", and
		// GetInfoString(-1, 20000) returns "2万以上".
		int min_m = 0;
		int max_m = 0;
		
		int max2 = max;
		int min2 = min;

		String maxString = "";
		String minString = "";
		

		// The division truncates, so 1200 becomes "1千" and 150000 becomes "15万".
		while (min2/ 10 != 0) {
			min_m++;
			min2 = min2 / 10;
			
			if(min_m >= 4) {
				maxString = min2 + "万";
				break;
			}
		}
		
		if(min_m == 3) {
			maxString = min2 + "千";
		}else if(min_m == 2){
			maxString = min2 + "00";  
		}
		
		
		// A max of -1 stands for no upper limit and adds the 以上 suffix in place of a dash part.
		if (max2 == -1) {
			minString = "以上";
		} else {
			while (max2/ 10 != 0) {
				max_m++;
				max2 = max2 / 10;
				
				if(max_m >= 4) {
					minString = "-" + max2 + "万";
					break;
				}
			}
			if(max_m == 3) {
				minString = "-" + max2 + "千";
			}else if(max_m == 2){
				minString = "-" + max2 + "00";
			}
		}


		return maxString + minString;
	}

	public void onQuickGameButtonClicked(GameObject btnGo) {
		// Picks a room of the current field type from the player's coins and enters it. Entries
		// are checked in config order, and the first one whose recommended range holds the coins
		// wins.
		Logger.Log("onQuickGameButtonClicked");
		if (TSDKWrapper.Instance) {
			//寻找最佳场次的逻辑，寻找最合适的，有 满足最小豆子条件的一些场次，还有不满足最小豆子条件但是j自己拥有的豆子大于0的一些场次]  之后首先进入满足最小豆子条件的房间最优先，然后进入不满足的房间
			Logger.Log("Sylvanas field = " + currentDisplayingSceneType);
			IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ();
			IEnumerator ie = null;
			List<SceneDetailItem> sceneList = new List<SceneDetailItem>();

			if (config.SceneDetailList != null) {
				ie = config.SceneDetailList.GetEnumerator ();
				while (ie.MoveNext ()) {
					SceneDetailItem item = (SceneDetailItem)ie.Current;
					if (item.FieldType == currentDisplayingSceneType) {
						sceneList.Add (item);
					}
				}
			}

			//record different status
			if (sceneList.Count <= 0) {
				Logger.Log("Bad Configuration!!!!!!!Quick enter FAILED");
				return;
			}
			// 0xffff marks "no room chosen yet".
			uint adeptsceneID = 0xffff;
			if (LocalStorage.Coin.HasValue) {
				int basement = Int32.MaxValue;
				uint basementSceneID = adeptsceneID;

				// basement tracks the smallest RecommendMinBean among the entries seen before the
				// loop stops. A RecommendMaxBean of -1 becomes no cap, and a player above the cap
				// is skipped. The first entry whose floor is below the coins is chosen. Example:
				// A(0, 10000), B(5000, 100000) and 20000 coins skip A and choose B.
				foreach (SceneDetailItem item in sceneList) {
					int floor = item.RecommendMinBean;
					int ciel = item.RecommendMaxBean;
					if (floor < basement) {
						basement = floor;
						basementSceneID = item.SceneID;
					}
					//condition
					long rciel = ciel == -1 ? long.MaxValue : ciel;
					Logger.Log("Sylvanas _ciel = " + rciel);

					if (LocalStorage.Coin > rciel) {
						continue;
					}
					if (LocalStorage.Coin > floor) {
						adeptsceneID = item.SceneID;
						break;
					}
				}
				// With no match, a player at or below the lowest floor goes to that lowest room.
				// For example, with 0 coins A is chosen, because 0 is not above A's floor of 0.
				if (adeptsceneID == 0xffff && LocalStorage.Coin <= basement && LocalStorage.Coin >=0) {
					adeptsceneID = basementSceneID;
				}
				// Still no room means the player holds more than every recommended cap allows. The
				// too-much icon flashes on the "XuanChang/Room 3" object and nothing is entered.
				if (adeptsceneID == 0xffff) {
					GameObject btnGo2 = zoneList.transform.Find ("XuanChang/Room 3").gameObject;
					UpdateBeanNotInRangeIcon(btnGo2, false);
					return;
				}
			}
			// Coins that are still unknown leave no room chosen, and only a log line follows.
			if(adeptsceneID != 0xffff) {
				LocalStorage.IsQuickGame = true;

				QuickEnterGame.Enter(adeptsceneID);
			}
			else {
				Logger.Log("Bad Configuration!!!!!!!Quick enter FAILED by Invalid SceneID");
			}
		}
	}

	public void UpdateBeanNotInRangeIcon(GameObject roomObject, bool isNotEnough) {
		// Swaps a room's level icon for a bean warning for two seconds. Missing panels end the
		// call quietly, because reading .gameObject from a null Find result throws
		// NullReferenceException, which is caught here.
		GameObject objLevelIconPanel;
		GameObject objBeanIconPanel;
		try {
			objLevelIconPanel = roomObject.transform.Find("LevelIconPanel").gameObject;
			objBeanIconPanel = roomObject.transform.Find("BeanNotInRangeIconPanel").gameObject;
		} catch(System.NullReferenceException) {
			return;
		}


		// isNotEnough picks the not-enough sprite and sound, and false picks the too-much ones.
		string spriteName = isNotEnough ? "BeanNotEnoughIcon" : "BeanTooMuchIcon";
		UISprite uiSprite = objBeanIconPanel.transform.Find("BeanNotInRangeIcon").gameObject.GetComponent<UISprite>();
		uiSprite.spriteName = spriteName;
		GameTools.PlaySound (TSoundKindType.kSoundKind_Game, isNotEnough ? TSoundType.kGameSound_Game_BeanNotEnough : TSoundType.kGameSound_Game_BeanTooMuch);
		// The button stays disabled until RestoreBeanNotInRangeIcon re-enables it, so repeated
		// clicks do nothing meanwhile.
		roomObject.GetComponent<UIButton> ().isEnabled = false;
		NGUITools.SetActive(objLevelIconPanel, false);
		NGUITools.SetActive(objBeanIconPanel, true);
		
		StartCoroutine (RestoreBeanNotInRangeIcon (roomObject));
	}

	public IEnumerator RestoreBeanNotInRangeIcon(GameObject roomObject) {
		// After two seconds the level icon comes back and the button is re-enabled.
		yield return new WaitForSeconds(2);

		// Unity's null check covers a room button destroyed during the wait, for example after the
		// list was rebuilt.
		if (roomObject != null) {
			Transform objLevelIconPanel = roomObject.transform.Find ("LevelIconPanel");
			Transform objBeanIconPanel = roomObject.transform.Find ("BeanNotInRangeIconPanel");

			if (objLevelIconPanel != null && objBeanIconPanel != null) {
				NGUITools.SetActive (objBeanIconPanel.gameObject, false);
				NGUITools.SetActive (objLevelIconPanel.gameObject, true);

				roomObject.GetComponent<UIButton> ().isEnabled = true;
			}
		}
	}
    /// <summary>
    /// Checked before opening settings from the top bar or ShowSetting.
    /// </summary>
    public bool isOpenSetting
    {
        get; set;
    }
public void showGuestChangeAccount(bool popupSchedulerNextStep = false) {
	// Each call adds another guest guide window under the first UIRoot found.
	Logger.Log ("showGuestChangeAccount");
	//Guest绑定QQ、微信账号提示界面v2版本UIGuestGuideInGame
	UIRoot root = GameObject.FindObjectOfType<UIRoot>();
	GameObject guestToQQwindowPrefab = Resources.Load("Prefabs/GuestGuideInGame") as GameObject;
	NGUITools.AddChild(root.transform.gameObject, guestToQQwindowPrefab);
}
	public void ShowMissionSystemGUI(){
		// The coroutine runs on this component, so it stops if this object is deactivated or
		// destroyed. Its handle is kept on the controller.
		MissionSystemController.Instance.ShowViewCoroutine = StartCoroutine(MissionSystemController.Instance.ShowView ());
	}
	public void ShowMoreOption() {
		// Flips the more-option panel, and the bottom bar swaps its button state to match.
		bool enableMoreButtons = this.moreOption.activeSelf;
		NGUITools.SetActive (moreOption, !enableMoreButtons);
		//更多按钮旋转蒙版
		Lobby.BottomNavigationBar bottomNavigationBar = FindObjectOfType<Lobby.BottomNavigationBar>();
		if (bottomNavigationBar != null) {
			bottomNavigationBar.ToggleMoreOptionsButtons ();
		}
	}
	
	public void ShowExchangeCenter() {
		// Store tab 3 is the exchange center. Because it is not tab 1, ShowStore also clears the
		// shop bubble.
		ShowStore(3);
	}

    private void ShowRecommendSceneAnimation()
    {
        // Marks the recommended room in the single list and scrolls to it. The room is chosen
        // exactly as in onQuickGameButtonClicked, but nothing is entered and no icon flashes when
        // no room fits.
        if (TSDKWrapper.Instance)
        {
			Logger.Log ("roomPath========sceneType====>>>>22222");
            IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            IEnumerator ie = null;
            List<SceneDetailItem> sceneList = new List<SceneDetailItem>();

            if (config.SceneDetailList != null)
            {
                ie = config.SceneDetailList.GetEnumerator();
                while (ie.MoveNext())
                {
                    SceneDetailItem item = (SceneDetailItem)ie.Current;
                    if (item.FieldType == currentDisplayingSceneType)
                    {
                        sceneList.Add(item);
                    }
                }
            }
			Logger.Log ("roomPath========sceneType====>>>>333333===>>"+sceneList.Count);
            //record different status
            if (sceneList.Count <= 0)
            {
                return;
            }
            // 0xffff again means no room chosen. The search below repeats the quick game rules
            // step for step.
            uint adeptsceneID = 0xffff;
            if (LocalStorage.Coin.HasValue)
            {
				 Logger.Log ("roomPath========sceneType====>>>>66666===>>");
                int basement = Int32.MaxValue;
                uint basementSceneID = adeptsceneID;

                foreach (SceneDetailItem item in sceneList)
                {
                    int floor = item.RecommendMinBean;
                    int ciel = item.RecommendMaxBean;
					 Logger.Log ("roomPath========sceneType====>>>>item.RecommendMinBean=="+"floor=>>"+floor);
					 Logger.Log ("roomPath========sceneType====>>>>item.RecommendMaxBean=="+"ciel==>>"+ciel);
					 Logger.Log ("roomPath========sceneType====>>>>item.RecommendMaxBean="+"basement==>>"+basement);
                    if (floor < basement)
                    {
                        basement = floor;
                        basementSceneID = item.SceneID;
						Logger.Log ("roomPath========sceneType====>>>>item._sceneID===>>"+basementSceneID);
                    }
                    //condition
                    long rciel = ciel == -1 ? long.MaxValue : ciel;
					Logger.Log ("roomPath========sceneType====>>>>item._ciel===>>"+rciel);
					Logger.Log ("roomPath========sceneType====>>>>LocalStorage.Coin===>>"+LocalStorage.Coin);
                    if (LocalStorage.Coin > rciel)
                    {
                        continue;
                    }
                    if (LocalStorage.Coin > floor)
                    {
                        adeptsceneID = item.SceneID;
                        break;
                    }
                }
				Logger.Log ("roomPath========sceneType====>>>>8888888===>>"+adeptsceneID);
                // A player at or below the lowest floor gets the lowest room, as in quick game.
                if (adeptsceneID == 0xffff && LocalStorage.Coin <= basement && LocalStorage.Coin >= 0)
                {
                    adeptsceneID = basementSceneID;
                }
                if (adeptsceneID == 0xffff)
                {
                    return;
                }

            }
			Logger.Log ("roomPath========sceneID====>>>>5555555===>>"+adeptsceneID);
            if (adeptsceneID != 0xffff)
            {
               // The marker uses the chosen scene's Index from config, which matches the button
               // position set when the list was built.
               uint sceneIndex = (uint)config.GetScene(adeptsceneID).Index;
                //三级目录roomPath:  >>roomPath/XuanChang/RoomScrollView/Grid/Room4/tuijianchangci
                for (int i = 0; i < sceneList.Count; i++)
                {
                    string roomPath = "XuanChang/RoomScrollView/Grid/Room" + i.ToString();
					Logger.Log("roomPath========sceneType====>>>>11111" + roomPath+"===>>"+sceneIndex+"===>>"+i);
                    Transform anim = zoneList.transform.FindChild(roomPath + "/tuijianchangci");
                    if (anim != null)
                    {

						Logger.Log ("roomPath========sceneType====>>>>"+roomPath+"===>>"+sceneIndex+"===>>" +i);
                        // Only the button whose position equals the chosen Index shows its
                        // tuijianchangci marker, and all others hide theirs.
                        anim.gameObject.SetActive(sceneIndex == i);
                    }
                }
                // Rooms from position 4 onward need a scroll. With index 5, the view resets to x
                // -5 and springs to -5 - (5-3)*254 + 55 = -458.
                if (sceneIndex > 3)
                {
                    //需要滑动
                    UIScrollView scrollView = zoneList.transform.Find("XuanChang/RoomScrollView").GetComponent<UIScrollView>();
                    scrollView.transform.localPosition = new Vector3(-5f, -55f, 0);
                    scrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
                    Vector3 scrollPosition = new Vector3(scrollView.transform.localPosition.x - (sceneIndex - 3) * 254 + 55, scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
                    SpringPanel.Begin(scrollView.gameObject, scrollPosition, 20);
                    scrollView.ResetPosition();
                }
            }
        }
    }

	public void ShowRecommendSceneAnimationTAB(string contentName) {
		// Same choice and marker as ShowRecommendSceneAnimation, applied to one tab. The scene
		// list still comes from currentDisplayingSceneType, and contentName only picks which tab's
		// buttons get the marker, so both must refer to the same field.
		if (TSDKWrapper.Instance)
		{
			IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
			IEnumerator ie = null;
			List<SceneDetailItem> sceneList = new List<SceneDetailItem>();

			if (config.SceneDetailList != null)
			{
				ie = config.SceneDetailList.GetEnumerator();
				while (ie.MoveNext())
				{
					SceneDetailItem item = (SceneDetailItem)ie.Current;
					if (item.FieldType == currentDisplayingSceneType)
					{
						sceneList.Add(item);
					}
				}
			}
			//record different status
			if (sceneList.Count <= 0)
			{
				return;
			}
			uint adeptsceneID = 0xffff;
			if (LocalStorage.Coin.HasValue)
			{
				int basement = Int32.MaxValue;
				uint basementSceneID = adeptsceneID;

				foreach (SceneDetailItem item in sceneList)
				{
					int floor = item.RecommendMinBean;
					int ciel = item.RecommendMaxBean;
					if (floor < basement)
					{
						basement = floor;
						basementSceneID = item.SceneID;
					}
					//condition
					long rciel = ciel == -1 ? long.MaxValue : ciel;
					if (LocalStorage.Coin > rciel)
					{
						continue;
					}
					if (LocalStorage.Coin > floor)
					{
						adeptsceneID = item.SceneID;
						break;
					}
				}
				if (adeptsceneID == 0xffff && LocalStorage.Coin <= basement && LocalStorage.Coin >= 0)
				{
					adeptsceneID = basementSceneID;
				}
				if (adeptsceneID == 0xffff)
				{
					return;
				}
			}
			if (adeptsceneID != 0xffff)
			{
				uint sceneIndex = (uint)config.GetScene(adeptsceneID).Index;
				//三级目录roomPath:  >>roomPath/XuanChangTab/<content>/RoomScrollView/Grid/Room4/tuijianchangci
				for (int i = 0; i < sceneList.Count; i++)
				{
					string roomPath = "XuanChangTab/" + contentName +"/RoomScrollView/Grid/Room"+ i.ToString();
					Transform anim = zoneList.transform.FindChild(roomPath + "/tuijianchangci");
					if (anim != null)
					{
						Logger.Log("roomPath========sceneType====>>>>" + roomPath+"===>>"+sceneIndex+"===>>"+i);
						anim.gameObject.SetActive(sceneIndex == i);
					}
				}
				if (sceneIndex > 3)
				{
					//需要滑动
					UIScrollView scrollView = zoneList.transform.Find("XuanChangTab/" + contentName +"/RoomScrollView").GetComponent<UIScrollView>();
					// Starts from the tab's current x, which ShowXuanChangWithTap reset to 0, so
					// index 5 springs to 0 - 508 + 55 = -453.
					Vector3 scrollPosition = new Vector3(scrollView.transform.localPosition.x - (sceneIndex - 3) * 254 + 55, scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
					SpringPanel.Begin(scrollView.gameObject, scrollPosition, 20);
					scrollView.ResetPosition();
				}
			}
		}
	}

    void OnApplicationPause(bool isPause)
    {
		// Application pause and resume are forwarded to the SDK wrapper as interrupt enter and
		// leave.
		if (isPause)
        {
			TSDKWrapper.Instance.EnterInterrupt();
		} else
		{
			TSDKWrapper.Instance.LeaveInterrupt();
		}
	}
}
