/*
 * Drives entry into a private room: Enter registers TSDK response handlers, puts a loading overlay
 * under the UIRoot, then sends one enter request chosen by requestSign. Replies come back through
 * those handlers. On success, the player and scene go into LocalStorage and the NewMainGame level
 * loads. On failure, the overlay is removed and an alert is shown. The quick-game reply decides
 * whether an unfinished game must be resumed first, and several paths call Enter again with a new
 * scene or sign, so one entry can take two round trips.
 */
using UnityEngine;
using TSDKMessage;
using Lobby.Match;
using Config.Match;

public static class CreatePrivateRoom
{
	/// <summary>
	/// requestSign picks the outgoing message: 0 sends SendEnterPrivateGame for unSceneId, -1 sends
	/// QuickEnterGame, and 2 sends QuickEnterGame for unSceneId. Any other value registers handlers
	/// and shows the overlay but sends nothing. Each handler lambda captures unSceneId and
	/// requestSign, so replies are judged against the call that registered them.
	/// </summary>
	public static void Enter(uint unSceneId, int requestSign = 0)
	{
		Logger.Log ("CreatePrivateRoom.Enter");
		TSDKWrapper.Instance.RegisterMessageHandler<T2UMsgEnterRoom>(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess, true, 
		  	(index, y) => {
		    //关闭登陆界面
		    Logger.Log ("RspEnterRoomSuccess");
		    // Player id, room id and in-game flag come from the reply; scene and sign come from
		    // the Enter call that registered this handler.
		    Callback_Success (
		      unSceneId, y.iPlayerID, y.nRoomID, y.isInGame, requestSign);
		  });
		TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed, true,
			() => { Logger.Log ("RspEnterRoomFailed"); Callback_Failure ();});
		// The punish reply only shows an alert; it leaves the loading overlay and every registered
		// handler as they are.
		TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspPunish, true,
			() => {
				Alert.ShowPunishAlert ();
			});

		TSDKWrapper.Instance.RegisterMessageHandler<T2UResponseQuickgame>(TSDKMessage.TSDKToUnity.RspQuickGame, true, 
			(index, y) => { Callback_Quickgame_Response (y, unSceneId, requestSign); });

		// NOTE: 初始化客户端对接，这些事件必须全部完成注册。

		/**
		 * 通知本次创建的好友同玩消息
		 */
		TSDKWrapper.Instance.RegisterMessageHandler<T2UCreateRoomInfo>(TSDKToUnity.OnNotifyCreateFriendRoomInfo, true, 
			(index, y) => { 
				// Here the scene comes from the notification itself, while the appointment-key
				// handler below uses the scene passed to Enter; both read RoomId through
				// TSDKWrapper.GetString at offset 0.
				LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
				{ 
					SceneId = y.SceneId, 
					RoomId = TSDKWrapper.GetString(y.RoomId, 0), 
					RoomKey = y.RoomKey, 
					RoomKeyLength = y.RoomKeyLength
				}; 

				Logger.Log("TSDKToUnity.OnNotifyCreateFriendRoomInfo.roomID = " + LocalStorage.FriendRoomInfo.RoomId); 
			});

		/**
		 * 进入房间时通知对应的密钥
		 */
		TSDKWrapper.Instance.RegisterMessageHandler<T2UAppointmentKey>(TSDKToUnity.NotifyAppointmentKey, true, 
			(index, y) => {
				LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
				{
					SceneId = unSceneId, 
					RoomId = TSDKWrapper.GetString(y.roomId, 0), 
					RoomKey = y.roomKey, 
					RoomKeyLength = y.roomKeyLength
				}; 

				Logger.Log("TSDKToUnity.NotifyAppointmentKey.RoomId = " + LocalStorage.FriendRoomInfo.RoomId); 
			});

		// create a loading prefab if doesn't exist..
		var root = UnityEngine.Object.FindObjectOfType<UIRoot>();
		var loadingComponent = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
		// An overlay is created only when none exists under the UIRoot, so nested Enter calls from
		// the callbacks reuse one overlay; Callback_Failure, the decline button and the Olympic
		// re-enter callback destroy it.
		if (!loadingComponent) {
			var loadingPrefab = Resources.Load("Prefabs/Prefabs_effects/EnterRoomLoading") as GameObject;
			var loadingObj = NGUITools.AddChild(root.transform.gameObject, loadingPrefab);

			// anchor the mask background..
			var mask = loadingObj.transform.Find("Mask").gameObject.GetComponent<UISprite>();
			// Anchoring the Mask sprite to the root with zero offsets makes it cover the whole UI.
			mask.SetAnchor(root.gameObject, 0, 0, 0, 0);
		}
		
		if (requestSign == 0) {
			// 快速开始
			U2TMsgQuickEnterGame quickEnterGameMsg;
			quickEnterGameMsg.cmdId = (int)TSDKMessage.UnityToTSDK.SendEnterPrivateGame;
			quickEnterGameMsg.sceneId = unSceneId;
			quickEnterGameMsg.isQuery = false;
			TSDKWrapper.Instance.OnTSDKMessage(quickEnterGameMsg); 
		} else if (requestSign == -1) {
			// 快速邀请
			U2TMsgQuickEnterGame acceptAndEnterRoom;
			acceptAndEnterRoom.cmdId = (int)TSDKMessage.UnityToTSDK.QuickEnterGame;
			// requestSign is -1 here, so the cast sends uint.MaxValue (4294967295) as sceneId
			// rather than unSceneId; the real scene goes out later, when the quick-game reply
			// calls Enter(unSceneId).
			acceptAndEnterRoom.sceneId = (uint)requestSign;
			acceptAndEnterRoom.isQuery = false;
			TSDKWrapper.Instance.OnTSDKMessage(acceptAndEnterRoom); 
		} else if (requestSign == 2) {
			U2TMsgQuickEnterGame acceptAndEnterRoom;
			acceptAndEnterRoom.cmdId = (int)TSDKMessage.UnityToTSDK.QuickEnterGame;
			acceptAndEnterRoom.sceneId = unSceneId;
			acceptAndEnterRoom.isQuery = false;
			TSDKWrapper.Instance.OnTSDKMessage(acceptAndEnterRoom); 
		}
	}

	/// <summary>
	/// Removes the failure and quick-game handlers first. With requestSign -1, success only ends
	/// the first step: Enter(unSceneId) runs with sign 0, registering handlers again and sending
	/// SendEnterPrivateGame. Otherwise LocalStorage is filled and the NewMainGame level loads.
	/// </summary>
	public static void Callback_Success(uint unSceneId, uint playerID, short roomID, int isInGame, int requestSign)
	{
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed);
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);

		if (requestSign == -1)
		{
			Enter (unSceneId);
			return;
		}

		Logger.Log ("Callback_Success: unSceneId = " + unSceneId);
		LocalStorage.SceneId = unSceneId;
		LocalStorage.PlayerId = playerID;
		LocalStorage.IsInGame = (isInGame == 1);
		LocalStorage.RoomType = QuickEnterGame.TypeFromSceneID(unSceneId);
		Application.LoadLevel ("NewMainGame");

		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.HaoYouTongWan;
	}

	/// <summary>
	/// Removes the success and quick-game handlers, destroys the overlay if present, and shows a
	/// retry alert whose confirm callback does nothing.
	/// </summary>
	public static void Callback_Failure()
	{
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess);
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);

		var root = UnityEngine.Object.FindObjectOfType<UIRoot>();
		var loadingComponent = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
		if (loadingComponent) {
			UnityEngine.Object.Destroy(loadingComponent.gameObject);
		}
		Logger.Log ("CreatePrivateRoom: Failure captured. ");
		Alert.ShowAlert("进入房间失败，请稍后再试。", ()=>{}, null, AlertType.NORMAL);
	}

	/// <summary>
	/// The three checks below are independent ifs. Example: Enter(5, -1) sends uint.MaxValue as
	/// scene. If the reply has bIsLocked 0, the last check calls Enter(5), which sends
	/// SendEnterPrivateGame for scene 5. If the reply instead has bIsLocked 1 and dwSceneID 7, the
	/// first branch resumes scene 7.
	/// </summary>
	public static void Callback_Quickgame_Response(T2UResponseQuickgame msg, uint unSceneId, int requestSign)
	{
		Logger.Log ("Callback_Quickgame_Response");
		Logger.Log ("dwSceneID:" + msg.dwSceneID + 
		" bIsLocked: " + msg.bIsLocked + 
		" SvrId: " + msg.nSvrID +
		" RoomId: " + msg.nRoomID + " nOnline: " + msg.nOnline + " iResultID: " + msg.iResultID);
		// For a locked game in another scene, the name is looked up in the Olympic match list
		// first and then in IOSPrivateConfig; a null name only changes the alert wording.
		if (msg.bIsLocked == 1 && unSceneId != msg.dwSceneID) //有未完成游戏
		{
			Config.Match.MatchItem olympicMatch = Olympic.Scene.GetMatchBySceneID((int)msg.dwSceneID);

			string reEnterSceneName;
			if (olympicMatch != null)
			{
				reEnterSceneName = olympicMatch.Name;
			}
			else
			{
				reEnterSceneName = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetSceneName(msg.dwSceneID);
				if (reEnterSceneName == null)
				{
					Logger.Log("QuickEnterGame ReEnter: SceneName not found in config!");
				}
			}
			//是否直接快速进去之前的房间
			if (LocalStorage.IsQuickGame)
			{
				// Cleared before re-entry, so only this one reply resumes without asking; later
				// locked replies show the alert.
				LocalStorage.IsQuickGame = false;
				// A sign of -1 becomes 2, so the resumed entry sends QuickEnterGame for the locked
				// scene; any other sign becomes 0 and sends SendEnterPrivateGame.
				if (requestSign == -1)
				{
					Enter(msg.dwSceneID, 2);
				} else {
					Enter(msg.dwSceneID);
				}
			}
			else
			{
				string alertText;
				if (reEnterSceneName == null)
				{
					alertText = "您有未完成的游戏，\n是否重回？";
				} else {
					alertText = string.Format("您在[ff9900]{0}[-]有未完成的游戏，是否重回？", reEnterSceneName);
				}

				Alert.ShowAlert(alertText, 
					() => 
					{
						// Olympic matches resume through an OlympicEnter child added to the
						// UIRoot, whose callback destroys the overlay; other scenes go back
						// through Enter.
						if (olympicMatch != null)
						{
							// custom match reenter..
							var root = UnityEngine.Object.FindObjectOfType<UIRoot>();
							var m_OlympicEnter = NGUITools.AddChild<OlympicEnter>(root.gameObject);
							m_OlympicEnter.InvokeReEnter( (int)msg.dwSceneID, msg.nSvrID, msg.nRoomID, olympicMatch,
								() => {
									var loadingComponent = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
									if (loadingComponent) {
										UnityEngine.Object.Destroy(loadingComponent.gameObject);
									}
								});
						}
						else
						{
							if (requestSign == -1)
							{
								Enter(msg.dwSceneID, 2);
							} else {
								Enter(msg.dwSceneID);
							}
						}
					}, 
					() => 
					{
						// Declining removes only the overlay; the handlers registered by Enter
						// stay in place.
						var mroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
						var loadingComponent = mroot.gameObject.GetComponentInChildren<EnterRoomLoading>();
						if (loadingComponent) {
							UnityEngine.Object.Destroy(loadingComponent.gameObject);
						}
					}, 
					AlertType.NORMAL);
			}
		}

		// Locked in the scene that was asked for: with sign -1 the entry is retried with sign 2
		// for that scene, and with other signs nothing more is sent. In both cases the quick-start
		// button flag is cleared.
		if (msg.bIsLocked == 1 && unSceneId == msg.dwSceneID) //新的快速入场刚好进入之前的场
		{
			if (requestSign == -1)
			{
				Enter(msg.dwSceneID, 2);
			}
			LocalStorage.CanShowQuickStatrtButton = false;
		}

		// With sign 0 and no locked game nothing is done, since the first request already carried
		// the scene; only the -1 path needs this follow-up.
		if (msg.bIsLocked == 0 && requestSign == -1)
		{ //无未完成游戏，直接快速加入
			Enter(unSceneId);
		}
	}
}
