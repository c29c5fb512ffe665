/*
 * Drives the friend-room overlay of the game scene: seat sit-down buttons, the online-friend
 * invite dialog, room tips and the adjustments to the friend-room layout. Awake looks up the scene
 * objects and wires button callbacks, and Start sets the platform sprites and the room
 * description. After that, the view updates itself from the data-layer messages that PlaySceneData
 * raises through OnDataLayerMessage. It reads seat flags and player data from PlaySceneData and
 * PlayerDataMgr, and writes names, avatars and scores into MainGameViewController's per-seat
 * widgets. Invite-list rows are reused across refreshes and padded with invisible placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValviDor.Model;
using Apollo;

public class FriendGameUI : MonoBehaviour {
	private PlaySceneData psd;
	private MainGameViewController mgc;
	private PlayerDataMgr playerDataMgr;
	private Transform friendFunctionRoot;
	private Transform inviteOnlineFriendButton, inviteSessionFriendButton, inviteFriendDialog;
	private GameObject firendScroll, juHua, cat, friendItemPrefab;
	private UILabel roomDescription, roomIDLabel;
	private UIButton startGameBtn;
	private UIScrollView firendScrollView;
	private UIButton standUpButton;
	private List<OnlineFriendData> onlineFriendData = new List<OnlineFriendData>();
	/// <summary>
	/// Indexed by local seat, the same indexing used for mgc's per-seat arrays.
	/// </summary>
	private GameObject[] sitDownObj = new GameObject[4];
	/// <summary>
	/// Server seat of the local player, taken from its own PlayerDataVO; it stays -1 until that
	/// arrives, and the sit-down buttons use it to map a local seat to a server seat.
	/// </summary>
	private int MySeatID = -1;
	/// <summary>
	/// Holds the local player's avatar data, taken from its own entry in the online-friend reply
	/// and sent along with every invite.
	/// </summary>
	private TSDKMessage.OnlineFriendInfo selfInfoItem = new TSDKMessage.OnlineFriendInfo();
	/// <summary>
	/// Rows in the invite dialog, reused by index on each refresh; trailing entries can be hidden
	/// placeholders with alpha 0.
	/// </summary>
	private List<Transform> firendScrollItems = new List<Transform>();
	/// <summary>
	/// Set when an invite is sent and cleared on each list rebuild; closing the dialog shows the
	/// invite tip only if it is set.
	/// </summary>
	private bool isInvitedFriend;
	/// <summary>
	/// Tip objects currently on screen; entries become null once a tip destroys itself and are
	/// pruned in ShowTips.
	/// </summary>
	private List<GameObject> tipsObjs = new List<GameObject>();
	private enum TipsType {
		NONE,
		STAND_UP,
		SIT_DOWN,
		LEAVE_ROOM,
		INVITE_FRIEND
	}
	/// <summary>
	/// One online friend from the platform reply. The preallocated buffers are replaced by the
	/// arrays copied from the message; isInRoom and isClick are local UI state.
	/// </summary>
	private class OnlineFriendData {
		public OnlineFriendData() {
			accountType = 0;
			uin = 0;
			nickLen = 0;
			albumURLLen = 0;
			avatarURL = new byte[254];
			nickName = new byte[232];
			onlineState = 0;
			dateStr = new byte[30];
			isInRoom = false;
			isClick = false;
		}
		
		public int accountType { get; set; }
		public uint uin { get; set; }
		public short nickLen { get; set; }
		public short albumURLLen { get; set; }
		public byte[] avatarURL { get; set; }
		public byte[] nickName { get; set; }
		public int onlineState { get; set; }
		public byte[] dateStr { get; set; }
		public bool isInRoom { get; set; }
		public bool isClick { get; set; }
	}
	public void Awake() {
		psd = GetComponent<PlaySceneData>();
		mgc = GetComponent<MainGameViewController>();
		playerDataMgr = PlayerDataMgr.Instance;
		friendFunctionRoot = transform.Find("Friend Function");
		inviteOnlineFriendButton = friendFunctionRoot.Find("Invite Online Friend");
		inviteSessionFriendButton = friendFunctionRoot.Find("Invite Session Friend");
		roomDescription = friendFunctionRoot.FindChild("Room Description").GetComponent<UILabel>();
		inviteFriendDialog = friendFunctionRoot.FindChild("Invite Friend Dialog");
		juHua = inviteFriendDialog.FindChild("loading/juhua").gameObject;
		cat = inviteFriendDialog.FindChild("loading/cat").gameObject;
		firendScroll = inviteFriendDialog.FindChild("Firend Scroll").gameObject;
		startGameBtn = friendFunctionRoot.FindChild("StartGameButton").GetComponent<UIButton>();
		roomIDLabel = friendFunctionRoot.FindChild("Tips/RoomID").GetComponent<UILabel>();
		firendScrollView = firendScroll.GetComponent<UIScrollView>();
		standUpButton = transform.FindChild("XiaLaButton/Panel/background1/standUpBtn").GetComponent<UIButton>();
		for(int i = 0; i < 4; i++) {
			// A per-iteration copy, so each lambda captures its own seat rather than the final
			// loop value.
			int index = i;
			sitDownObj[index] = friendFunctionRoot.FindChild("Sit Down " + index).gameObject;
			EventDelegate.Set(sitDownObj[index].GetComponent<UIButton>().onClick,
				() => {
					// Hides every sit-down button while the request is pending. If the player's
					// own info never arrives, InvokeUpdateSitDownObj restores the buttons after 5
					// seconds; UpdatePlayerInfo cancels that restore.
					UpdateSitDownObj(true);
					Invoke("InvokeUpdateSitDownObj", 5f);
					// Converts the local seat to a server seat: (MySeatID + index - 1) mod 4.
					// Local seat 1 is the player, so with MySeatID 2, local seat 0 maps to server
					// seat 1.
					psd.GameExecuteUserSitDown(((MySeatID + index - 1) + 4) % 4);
				}
			);
		}
		EventDelegate.Set(inviteOnlineFriendButton.GetComponent<UIButton>().onClick,
			() => {
				ShowOnlineFriendScroll();
			}
		);
		EventDelegate.Set(inviteSessionFriendButton.GetComponent<UIButton>().onClick,
			() => {
				if(LoginManager.IsGuest) {
					UIRoot root = MonoBehaviour.FindObjectOfType<UIRoot>();
					GameObject guestGuide = (GameObject)Resources.Load("Prefabs/GuestGuideInGame");
					NGUITools.AddChild(root.transform.gameObject, guestGuide);
				} else {
					Alert.ShowAlert("邀请好友一起玩，独乐乐不如众乐乐！", 
						() => {
							transform.GetComponent<QGInviteFriends>().Invite(SceneInfo.GetSceneName());
						},
						() => {
							
						},
						AlertType.NORMAL
					);
				}
			}
		);
		EventDelegate.Set(cat.GetComponent<UIButton>().onClick,
			() => {
				RequestOnlineFriend();	
			}
		);
		// The close button and the mask do the same thing: hide the dialog and its empty-list
		// child, then show the invite tip if an invite was sent.
		EventDelegate.Set(inviteFriendDialog.FindChild("Close Button").GetComponent<UIButton>().onClick,
			() => {
				inviteFriendDialog.FindChild("cat").gameObject.SetActive(false);
				inviteFriendDialog.gameObject.SetActive(false);
				if(isInvitedFriend) {
					ShowTips(TipsType.INVITE_FRIEND, 0);
				}
			}
		);
		EventDelegate.Set(inviteFriendDialog.FindChild("Mask").GetComponent<UIButton>().onClick,
			() => {
				inviteFriendDialog.FindChild("cat").gameObject.SetActive(false);
				inviteFriendDialog.gameObject.SetActive(false);
				if(isInvitedFriend) {
					ShowTips(TipsType.INVITE_FRIEND, 0);
				}
			}
		);
		EventDelegate.Set(startGameBtn.onClick, 
			() => {
				startGameBtn.gameObject.SetActive(false);
				psd.MatchAndFriendRoomReady();
			}
		);
	}
	
	void Start() {
		ResetPlayerInfo();
		InitFriendRoomButton();		
		if(LoginManager.CurrentPlatform == ApolloPlatform.Wechat) {
			inviteSessionFriendButton.GetComponent<UIButton>().normalSprite = "invite_weixin_friend";
			inviteSessionFriendButton.GetComponent<UIButton>().pressedSprite = "invite_weixin_friend_pressed";
		} else {
			inviteSessionFriendButton.GetComponent<UIButton>().normalSprite = "invite_qq_friend";
			inviteSessionFriendButton.GetComponent<UIButton>().pressedSprite = "invite_qq_friend_pressed";
		}
		friendItemPrefab = (GameObject)Resources.Load("Prefabs/Game/Friend Row");
		
		// The room description and the whole friend panel appear only when the current scene ID
		// matches a configured entry; a ticket of 0 selects the free-room text.
		FriendToPlaySceneinfo[] friendToPlaySceneinfos = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().FriendToPlayinfo;
		for(int i = 0; friendToPlaySceneinfos != null && i < friendToPlaySceneinfos.Length; i++) {
			if(LocalStorage.SceneId == friendToPlaySceneinfos[i].SceneID) {
				if(friendToPlaySceneinfos[i].Ticket == 0) {
					roomDescription.text = "好友私人房不进行欢乐豆结算，本房间全[c][FFEE5B]免费[-][/c]哦！";
				} else {
					roomDescription.text = string.Format("好友房进行战绩结算，本场次每局门票[c][FFEE5B]{0}[-][/c]豆!", friendToPlaySceneinfos[i].Ticket);
				}
				friendFunctionRoot.gameObject.SetActive(true);
				break;
			}
		}
	}
	private void InitFriendRoomButton() {
		// Nothing here runs outside friend rooms, so normal tables keep their default layout.
		if(psd.isFriendRoom) {
			if(!LocalStorage.IsInGame) {
				TSDKWrapper.Instance.ChangeTable();
			}
			transform.FindChild("XiaLaButton/Panel/background1/changTableBtn").gameObject.SetActive(false);
			standUpButton.gameObject.SetActive(true);
			EventDelegate.Set(standUpButton.onClick,
				() => {
					// The stand-up button sits inside a drop-down whose toggle is three parents
					// up; clearing it closes the menu before the stand-up request goes out.
					standUpButton.transform.parent.parent.parent.GetComponent<UIToggle>().value = false;
					psd.GameExecuteStandUpActive();
				}	
			);
			transform.FindChild("QuickGameButton").GetComponent<UISprite>().enabled = false;
			transform.Find("Sprite(Ticket)").GetComponent<UISprite>().alpha = 0f;
			Transform xiabian = transform.FindChild("xiabian");
			xiabian.FindChild("douzi").GetComponent<UISprite>().spriteName = "self_zhanji";
			xiabian.FindChild("douzi").GetComponent<UISprite>().SetDimensions(44, 56);
			xiabian.FindChild("Button(AddDou)").gameObject.SetActive(false);
			transform.FindChild("MissionIcon").GetComponent<UISprite>().alpha = 0f;
			
			// Repositions bean and nickname labels for the friend-room layout; the values are
			// fixed local x offsets.
			mgc.beans[3].SetDimensions(115, 32);
			Vector3 v3 = mgc.beans[3].transform.localPosition;
			v3.x = 110;
			mgc.beans[3].transform.localPosition = v3;
			v3 = mgc.nickNames[3].transform.localPosition;
			v3.x = 85;
			mgc.nickNames[3].transform.localPosition = v3;
			v3 = mgc.beans[0].transform.localPosition;
			v3.x = -5f;
			mgc.beans[0].transform.localPosition = v3;
			v3 = mgc.beans[2].transform.localPosition;
			v3.x = 35f;
			mgc.beans[2].transform.localPosition = v3;
		}
	}
	
	private void ResetPlayerInfo() {
		// Clears data and widgets for every seat flagged in isUserExit. Seat 1, the local player,
		// has no record icon under its bean label, so it is skipped there.
		for(int i = 0; i < psd.isUserExit.Length; i++) {
			if(psd.isUserExit[i]) {
				playerDataMgr.ResetPlayerDataByID(i);
				mgc.ResetPlayerInfoByID(i);
				if(i != 1) {
					mgc.beans[i].transform.FindChild("zhanji").gameObject.SetActive(false);	
				}
			}
		}
	}
	
	private void UpdateRoomIdUI() {
		// Shows the room ID with its first character dropped; an absent or empty ID leaves the
		// label as it is.
		if(LocalStorage.FriendRoomInfo != null && LocalStorage.FriendRoomInfo.RoomId.Length > 0) {
			roomIDLabel.text = "房间:" + LocalStorage.FriendRoomInfo.RoomId.Substring(1);	
		}
	}
	
	private void ShowOnlineFriendScroll() {
		// Destroys all old rows so a newly opened dialog starts empty, then plays the scale-in
		// tween from its start.
		for(int i = 0; i < firendScrollItems.Count; i++) {
			Destroy(firendScrollItems[i].gameObject);
		}
		firendScrollItems.Clear();
		inviteFriendDialog.gameObject.SetActive(true);
		inviteFriendDialog.GetComponent<TweenScale>().ResetToBeginning();
		inviteFriendDialog.GetComponent<TweenScale>().PlayForward();
		RequestOnlineFriend();
	}
	
	private void RequestOnlineFriend() {
		// The spinner shows while waiting, and the cat button is the retry control that
		// OnOnlineFriendFail reveals.
		juHua.SetActive(true);
		cat.SetActive(false);
		// Registers the reply handler with a time limit of 10 before sending the pull, so a late
		// or missing reply goes to OnOnlineFriendFail. Then it asks for up to 30 friends starting
		// at 0.
		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.COnlineFriendListRsp>(
			TSDKMessage.TSDKToUnity.OnNotifyOnlineFriend, 
			GetOnlineFriendSuccess, 
			OnOnlineFriendFail, 
			10);
		TSDKWrapper.Instance.PullOnlineFriends(0, 30);	
	}
	
	/// <summary>
	/// Rebuilds onlineFriendData from the reply. The local player's entry only supplies
	/// selfInfoItem's avatar and is left out of the list.
	/// </summary>
	private void GetOnlineFriendSuccess(int ILen, TSDKMessage.COnlineFriendListRsp message) {
		onlineFriendData.Clear();
		for(int i = 0; i < message.friendNum; i++) {
			TSDKMessage.OnlineFriendInfo itemInfo = message.friendInfos[i];
			if(itemInfo.unUin == LocalStorage.Uin) {
				selfInfoItem.m_shAlbumURLLen = itemInfo.m_shAlbumURLLen;
				selfInfoItem.AvatarURL = itemInfo.AvatarURL;
				continue;
			}
			OnlineFriendData itemData = new OnlineFriendData();
			itemData.accountType = itemInfo.iAccountType;
			itemData.albumURLLen = itemInfo.m_shAlbumURLLen;
			itemData.avatarURL = itemInfo.AvatarURL;
			itemData.dateStr = itemInfo.szDateStr;
			itemData.nickLen = itemInfo.m_shNickLen;
			itemData.nickName = itemInfo.nickName;
			itemData.onlineState = itemInfo.onlineState;
			itemData.uin = itemInfo.unUin;
			
			onlineFriendData.Add(itemData);
		}
		ProcessingData();
	}
	
	/// <summary>
	/// Skipped when the dialog is closed. Otherwise it flags friends already seated at any of the 4
	/// seats and moves them to the end of the list, keeping their relative order. With SIT_DOWN or
	/// STAND_UP, the friend at the entering or leaving seat gets isClick cleared, so their invite
	/// button becomes usable again.
	/// </summary>
	private void ProcessingData(TipsType tt = TipsType.NONE) {
		if(!inviteFriendDialog.gameObject.activeInHierarchy) {
			return;
		}
		int isHaveFriendSeatID = -1;
		if(tt == TipsType.SIT_DOWN) {
			isHaveFriendSeatID = psd.whoIsEnter;	
		} else if(tt == TipsType.STAND_UP) {
			isHaveFriendSeatID = psd.whoIsExit;
		}
		List<OnlineFriendData> fillUsers = new List<OnlineFriendData>();
		for(int i = 0; i < onlineFriendData.Count; i++) {
			onlineFriendData[i].isInRoom = false;
			if(isHaveFriendSeatID != -1) {
				if(onlineFriendData[i].uin == playerDataMgr.M_PlayerData[isHaveFriendSeatID].playerUin) {
					onlineFriendData[i].isClick = false;
				}
			}
			for(int j = 0; j < 4; j++) {
				if(onlineFriendData[i].uin == playerDataMgr.M_PlayerData[j].playerUin) {
					onlineFriendData[i].isInRoom = true;
					fillUsers.Add(onlineFriendData[i]);
					break;
				}
			}
		}
		for(int i = 0; i < fillUsers.Count; i++) {
			onlineFriendData.Remove(fillUsers[i]);
		}
		onlineFriendData.AddRange(fillUsers);
		DataToUI();
	}
	
	/// <summary>
	/// Binds each friend to the row at the same index, creating rows as needed and making
	/// placeholder rows visible again. It then destroys the surplus rows and pads to at least 4
	/// rows with invisible ones. For example, 2 friends and 5 old rows leave rows 0–1 bound,
	/// destroy rows 2–4 and add 2 placeholders.
	/// </summary>
	private void DataToUI() {
		isInvitedFriend = false;
		for(int i = 0; i < onlineFriendData.Count; i++) {
			int index = i;
			TSDKPlatform platform = TSDKPlatform.NotSpecified;
			// Account type 1 is WeChat, 2 is QQ, 3 or 5 is guest; any other value stays
			// NotSpecified, which loads the remote avatar with no size suffix.
			switch(onlineFriendData[index].accountType) {
				case 1:
					platform = TSDKPlatform.WeChat;
					break;
				case 2:
					platform = TSDKPlatform.QQ;
					break;
				case 3:
				case 5:
					platform = TSDKPlatform.Guest;
					break;
				default:
					break;
			}
            string avatarUrl = TSDKWrapper.GetString(onlineFriendData[index].avatarURL);
            // Emptiness is tested before the slash is appended, because an empty URL would
            // otherwise become "/".
            bool isAvatarUrlInvalid = (avatarUrl == string.Empty);
            if (!avatarUrl.EndsWith("/"))
            {
                avatarUrl += '/';
            }
			// Appends a size segment, so a WeChat URL "abc" becomes "abc/96" and a QQ one
			// "abc/100".
			if (platform == TSDKPlatform.WeChat)
			{
				avatarUrl = avatarUrl + "96";
			}
			else if(platform == TSDKPlatform.QQ)
			{
				avatarUrl = avatarUrl + "100";
			}
			if(index >= firendScrollItems.Count) {
				firendScrollItems.Add(NGUITools.AddChild(firendScroll, friendItemPrefab).transform);
			} else {
				if(firendScrollItems[index].GetComponent<UIWidget>().alpha == 0f) {
					firendScrollItems[index].GetComponent<UIWidget>().alpha = 1f;
				}
			}
			if(platform != TSDKPlatform.Guest) {
                if (isAvatarUrlInvalid)
                {
                    firendScrollItems[index].FindChild("Face").GetComponent<UITexture>().mainTexture = mgc.defaultTexture;
                }
                else
                {
                    ImageProvider.Instance.SetRemoteImage(firendScrollItems[index].FindChild("Face").GetComponent<UITexture>(), avatarUrl);
                }
			} else {
				firendScrollItems[index].FindChild("Face").GetComponent<UITexture>().mainTexture = mgc.guestTexture;
			}
			firendScrollItems[index].FindChild("NickName").GetComponent<UILabel>().text 
				= TSDKWrapper.GetString(onlineFriendData[index].nickName);
			UIButton btn = firendScrollItems[index].FindChild("btn").GetComponent<UIButton>();
			// Set replaces the previous handler on a reused row. Clicking marks the friend as
			// invited, so the button stays disabled across rebuilds until ProcessingData clears
			// isClick.
			EventDelegate.Set(btn.onClick,
				() => {
					isInvitedFriend = true;
					btn.isEnabled = false;	
					onlineFriendData[index].isClick = true;
                    psd.GameExecuteInviteOnlineFriend(onlineFriendData[index].uin, 
						(int)LocalStorage.SceneId, 
						0, 
						selfInfoItem.m_shAlbumURLLen, 
						selfInfoItem.AvatarURL);
				}	
			);
			if(onlineFriendData[index].isInRoom) {
				btn.gameObject.SetActive(false);	
				firendScrollItems[index].FindChild("Label").gameObject.SetActive(true);
			} else {
				btn.gameObject.SetActive(true);
				firendScrollItems[index].FindChild("Label").gameObject.SetActive(false);	
			}
			btn.isEnabled = !onlineFriendData[index].isClick;
		}
		int count = firendScrollItems.Count;
		// Walks backwards so RemoveAt does not shift indices that are still to be visited.
		for(int i = count - 1;  i >= onlineFriendData.Count; i--) {
			Destroy(firendScrollItems[i].gameObject);
			firendScrollItems.RemoveAt(i);
		}
		
		count = firendScrollItems.Count;
		for(int i = 0; i < 4 - count; i++) {
			Transform itemTF = NGUITools.AddChild(firendScroll, friendItemPrefab).transform;
			itemTF.GetComponent<UIWidget>().alpha = 0f;
			firendScrollItems.Add(itemTF);
		}
		
		UIGrid grid = firendScroll.GetComponent<UIGrid>();
		for(int i = 0; i < firendScrollItems.Count; i++) {
			// Stacks rows downward, one cell height apart.
			firendScrollItems[i].localPosition = new Vector3(0f, -grid.cellHeight * i, 0f);
		}
		// The in-dialog cat child marks an empty list; it is a different object from the retry cat
		// field.
		if(onlineFriendData.Count <= 0) {
			inviteFriendDialog.FindChild("cat").gameObject.SetActive(true);	
		} else {
			inviteFriendDialog.FindChild("cat").gameObject.SetActive(false);	
		}
		grid.repositionNow = true;
		firendScrollView.ResetPosition();
		juHua.SetActive(false);
		cat.SetActive(false);
	}
	
	private void OnOnlineFriendFail() {
		juHua.SetActive(false);
		cat.SetActive(true);
	}
	
	public void OnEnable() {
		psd.OnDataLayerMessage += OnDataLayerMessage;
		firendScrollView.onDragOver += onDragOver;
		UpdateRoomIdUI();
		LocalStorage.FriendRoomInfoChanged += UpdateRoomIdUI;
	}
	
	public void OnDisable() {
		psd.OnDataLayerMessage -= OnDataLayerMessage;
		firendScrollView.onDragOver -= onDragOver;
		LocalStorage.FriendRoomInfoChanged -= UpdateRoomIdUI;
	}
	
	void onDragOver(Vector3 v3) {
		if(v3.y > 50) {
		}
	}
	/// <summary>
	/// Applies one player's info to its local seat. For the local player (seat 1), it records the
	/// server seat, re-enables standing up, keeps the sit-down buttons hidden and cancels the
	/// pending restore. For any other seat, it refreshes the invite list and hides that seat's
	/// sit-down button.
	/// </summary>
	private void UpdatePlayerInfo(PlayerDataVO pdv) {
		int seatID = pdv.localSeatId;
		if(seatID == 1) {
			MySeatID = pdv.seatId;
			standUpButton.isEnabled = true;
			UpdateSitDownObj(true);
			if(IsInvoking("InvokeUpdateSitDownObj")) {
				CancelInvoke("InvokeUpdateSitDownObj");
			}
		} else {
			ProcessingData(TipsType.SIT_DOWN);
			sitDownObj[seatID].SetActive(false);
		}
		ShowOtherBtn();
		
		mgc.nickNames[seatID].text = pdv.nickString;
		if(seatID != 1) {
			mgc.beans[seatID].transform.FindChild("zhanji").gameObject.SetActive(true);	
		}
		mgc.avatars[seatID].gameObject.SetActive(true);
		if(pdv.nAccountType != 3u) {
			// "/96" is what an empty WeChat avatar URL becomes once its size suffix is added, so
			// it gets the default texture too.
			if(pdv.avatarUrl == string.Empty || pdv.avatarUrl == "/96") {
				mgc.avatars[seatID].mainTexture = mgc.defaultTexture;
			} else {
                ImageProvider.Instance.SetRemoteImage(mgc.avatars[seatID], pdv.avatarUrl);
			}
		} else {
			mgc.avatars[seatID].mainTexture = mgc.guestTexture;
		}
		
		// Clears the handlers first so repeated updates for a seat leave exactly one click
		// handler.
		mgc.avatarButtons[seatID].onClick.Clear();
		mgc.avatarButtons[seatID].onClick.Add(new EventDelegate(
			new EventDelegate.Callback(() => {
                if (seatID == 1) {
                    RankingPersonalInfoWrapper.Instantiate(LocalStorage.Uin, LocalStorage.NickString, LocalStorage.AvatarUrl,
                    LocalStorage.VipStatus.Value.isQQVip, LocalStorage.VipStatus.Value.isSuperVip, false, PlayerType.Myself, TSDKPlatform.NotSpecified);
                }
                else {
                    RankingPersonalInfoWrapper.InstantiateOtherPlayerInGame(pdv);
                }
			})			
		));
		mgc.beans[seatID].text = mgc.GetBeanString(pdv.score);
		
		// The sit-down tip appears only for a fresh entry, not for other kinds of info refresh.
		if(pdv.addUserInfoType == PlayerDataVO.AddUserInfoType.USER_ENTER) {
			ShowTips(TipsType.SIT_DOWN, seatID);
		}
	}
	
	/// <summary>
	/// Alerts when the room's inviting player, identified by FriendRoomInfo.Uin, is no longer among
	/// the seated players. It stays silent while in game or when no inviter is recorded.
	/// </summary>
	private void UpdateUserListInfo() {
		FriendRoomInfoT info = LocalStorage.FriendRoomInfo;
		bool isExitsFriendRoom = false;
		if(info != null && info.Uin != 0) {
			for(int i = 0; playerDataMgr != null && i < playerDataMgr.M_PlayerData.Length; i++) {
				if(info.Uin  == playerDataMgr.M_PlayerData[i].playerUin) {
					isExitsFriendRoom = true;
					break;
				}
			}
		}
		if(!isExitsFriendRoom && info != null && info.Uin != 0 && !LocalStorage.IsInGame) {	
			Alert.ShowAlert("邀请您的好友已离开，叫其他好友来玩吧", 
				() => {
					
				},
				null,
				AlertType.NORMAL
			);
		}
	}
	
	private void UpdateUserScore() {
		for(int i = 0; i < 4; i++) {
			// Adds each seat's result into the stored score in place and shows the new total. It
			// runs 3 seconds after the Balance message.
			long score = playerDataMgr.M_PlayerData[i].score += psd.GetResultScoreOrMoneyByLocalSeatID(i);
			mgc.beans[i].text = mgc.GetBeanString(score);
		}
	}
	
	/// <summary>
	/// With isForce all buttons hide; otherwise each shows only for a seat flagged in isUserExit.
	/// </summary>
	private void UpdateSitDownObj(bool isForce = false) {
		for(int i = 0; i < sitDownObj.Length; i++) {
			sitDownObj[i].SetActive(psd.isUserExit[i] && !isForce);
		}
	}
	
	private void InvokeUpdateSitDownObj() {
		for(int i = 0; i < sitDownObj.Length; i++) {
			sitDownObj[i].SetActive(psd.isUserExit[i]);
		}
	}
	
	/// <summary>
	/// The invite buttons and room description show when any seat is flagged. The start button
	/// shows only when none is flagged and no game is running.
	/// </summary>
	private void ShowOtherBtn() {
		bool isNotHaveUser = true;
		for(int i = 0; i < psd.isUserExit.Length; i++) {
			if(psd.isUserExit[i]) {
				isNotHaveUser = false;
			}
		}
		inviteOnlineFriendButton.gameObject.SetActive(!isNotHaveUser);
		inviteSessionFriendButton.gameObject.SetActive(!isNotHaveUser);
		startGameBtn.gameObject.SetActive(isNotHaveUser && !psd.IsInGame());
		roomDescription.gameObject.SetActive(!isNotHaveUser);
	}
	
	/// <summary>
	/// Ignored while the balance screen is up; FriendRoomCloseBalance refreshes seats once it
	/// closes. If the local seat is flagged, the sit-down buttons return and standing up is
	/// disabled; otherwise they are all hidden.
	/// </summary>
	private void StandUpActive() {
		if(!mgc.displayingBalance) {
			ShowTips(TipsType.STAND_UP, psd.whoIsExit);
			ResetPlayerInfo();
			UpdateSitDownObj(!psd.isUserExit[1]);
			if(psd.isUserExit[1]) {
				standUpButton.isEnabled = false;
			}
			ShowHandUp();
			ShowOtherBtn();
			ProcessingData(TipsType.STAND_UP);
			mgc.DrawBankerIcon();
		}
	}
	
	private void UserLeaveRoom() {
		if(!mgc.displayingBalance) {
			ShowTips(TipsType.LEAVE_ROOM, psd.whoIsLeaveRoom);
		}
	}
	
	private void ShowHandUp() {
		for(int i = 0; i < 4; i++) {
			mgc.hands[i].SetActive(psd.isHandUp[i]);
		}
	}
	
	/// <summary>
	/// Restores the seat UI after the balance screen closes, and clears the game records once the
	/// player is no longer at the table.
	/// </summary>
	public void FriendRoomCloseBalance() {
		ResetPlayerInfo();
		ShowHandUp();
		ShowOtherBtn();
		UpdateSitDownObj(true);
		standUpButton.isEnabled = true;
		if(!psd.OnTable) {
			GetComponent<GameRecord>().ClearGameRecords();	
		}
	}
	
	private void Reconnect() {
		if(psd.IsInGame()) {
			inviteOnlineFriendButton.gameObject.SetActive(false);
			inviteSessionFriendButton.gameObject.SetActive(false);
			roomDescription.gameObject.SetActive(false);
			startGameBtn.gameObject.SetActive(false);
		} else {
			ShowOtherBtn();	
		}
		// Standing up is allowed only while idle or settling, and not while the balance screen is
		// shown.
		standUpButton.isEnabled = (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_IDLE || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_SETTLE) && !mgc.displayingBalance;
	}
	
	private void SitDownResult() {
		// A non-zero result code means the sit-down failed, so the room buttons are restored. The
		// sit-down buttons wait for the 5-second restore.
		if(psd.SitDownResultCode != 0) {
			ShowOtherBtn();
		}
	}
	public void OnDataLayerMessage(DataLayerMessage message) {
		switch(message) {
			case DataLayerMessage.SitDown:
				SitDownResult();
				break;
			case DataLayerMessage.FriendRoomUpdatePlayerInfo:
				UpdatePlayerInfo(psd.friendRoomPlayerDataItem);
				break;
			case DataLayerMessage.UpdateUserListInfo:
				UpdateUserListInfo();
				break;
			case DataLayerMessage.FriendRoomResetPlayerInfo:
				ResetPlayerInfo();
				break;
			case DataLayerMessage.FriendAndMatchRoomStandUp:
				StandUpActive();
				break;
			case DataLayerMessage.UserLeaveRoom:
				UserLeaveRoom();
				break;
			case DataLayerMessage.FriendAndMatchRoomHandUp:
				ShowHandUp();
				break;
			case DataLayerMessage.GameStart:
				ShowHandUp();
				standUpButton.isEnabled = false;
				break;
			case DataLayerMessage.Balance:
				Invoke("UpdateUserScore", 3f);
				break;
			case DataLayerMessage.ReconnectMainServer:
				// After a successful main-server reconnect, the view is refreshed and an alert is
				// shown; confirming it exits the game and loads the XuanChang scene.
				if(psd.MainsvrStatus == ReconnectMainsvrStatus.eReconSuccess) {
					Reconnect();
					Alert.ShowAlert("由于本桌长时间未开始游戏，您已自动退出",
						() => {
							psd.ExitGame();
							Application.LoadLevel("XuanChang");
						},
						null,
						AlertType.NORMAL
					);
				}
				break;
			case DataLayerMessage.Reconnect:
				Reconnect();
				break;
		}
	}
	
	/// <summary>
	/// No tip is shown for seat 1, the local player. Existing tips move up 35 units scaled by world
	/// scale before the new one appears at local y 45, so tips stack upward. LEAVE_ROOM names the
	/// player from the last STAND_UP tip, not the given seat.
	/// </summary>
	private void ShowTips(TipsType tt, int id) {
		if(id == 1) {
			return;	
		}
		for(int i = tipsObjs.Count - 1; i >= 0; i--) {
			if(tipsObjs[i] == null) {
				tipsObjs.RemoveAt(i);	
			} else {
				tipsObjs[i].transform.Translate(Vector3.up * 35 * transform.lossyScale.y);
			}
		}
		tipsObjs.Add(NGUITools.AddChild(roomIDLabel.transform.parent.gameObject, (GameObject)Resources.Load("Prefabs/Game/FriendRoomTip")));
		tipsObjs[tipsObjs.Count - 1].transform.localPosition = new Vector3(0f, 45f, 0f);
		string tipString = "玩家[c][FFEE5B]" + mgc.nickNames[id].text + "[-][/c]";
		switch(tt) {
			case TipsType.SIT_DOWN:
				tipString += "在房间中坐下啦";
				break;
			case TipsType.STAND_UP:
				lastStandUpName = mgc.nickNames[id].text;
				tipString += "在房间中站起啦";
				break;
			case TipsType.LEAVE_ROOM:
				tipString = "玩家[c][FFEE5B]" + lastStandUpName + "[-][/c]离开了房间";
				break;
			case TipsType.INVITE_FRIEND:
				tipString = "邀请已发出，你的好友可能正在游戏中，耐心等一会儿哦";
				break;
			default:
				break;
		}
		tipsObjs[tipsObjs.Count - 1].transform.FindChild("GameObject").GetComponent<UILabel>().text = tipString;
	}
	
	private string lastStandUpName;
	
	/// <summary>
	/// Only in a friend room during a game does it tell the SDK that an interruption started or
	/// ended.
	/// </summary>
	private void OnApplicationPause(bool isPause) {
		Logger.Log("FriendGameUI OnApplicationPause - isPause: " + isPause);
		if(psd.isFriendRoom && psd.IsInGame()) {
			if(isPause) {
				TSDKWrapper.Instance.EnterInterrupt();
			} else {
				TSDKWrapper.Instance.LeaveInterrupt();
			}
		}
	}
}
