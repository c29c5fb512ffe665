/*
 * Joins a friend's private room. Enter stores the room credentials in LocalStorage and registers
 * reply handlers for entry success, entry failure, punishment, quick-game replies and
 * appointment-key notices. It then makes sure a loading overlay exists under the UIRoot and sends
 * a date query, whose reply goes to OnReceiveFriendTogetherList. On success the player and scene
 * state is recorded and the main game scene loads. The failure and quick-game paths remove the
 * overlay, then offer to return to an unfinished game, open a new private room or show an error;
 * the overlay is found again by searching under the UIRoot each time.
 */
using UnityEngine;
using System;
using DG.Tweening;
using SkyGameKit;
using ProtoBuf;
using SGK;

public static class EnterFriendPrivateRoom
{
	public static void Enter(uint unSceneId,string roomID,short roomIDLen,byte[] roomKey,short roomKeyLen,uint uin=0){
		
		// Credentials are stored before any reply can arrive; uin is 0 when the caller omits it.
		LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
		{
			Uin = uin,
			SceneId = unSceneId,
			RoomId = roomID,
			RoomKey = roomKey,
			RoomKeyLength = roomKeyLen
		};
		Logger.Log("EnterFriendPrivateRoom.Enter");
		// The handler passes the requested unSceneId, not a scene from the reply, so the success
		// path records the scene that Enter was called with.
		TSDKWrapper.Instance.RegisterMessageHandler <TSDKMessage.T2UMsgEnterRoom>(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess,true, (x,y)=>{
			Logger.Log("RspEnterRoomSuccess");
			Callback_Success(unSceneId,y.iPlayerID,y.nRoomID,y.isInGame);
		});
		TSDKWrapper.Instance.RegisterMessageHandler <TSDKMessage.T2UOnEnterRoomFailedResult>(TSDKMessage.TSDKToUnity.RspEnterRoomFailed,true,( x,y)=>
        {
			Logger.Log("RspEnterRoomFailed");
			Callback_Failure(y.resultID,(uint)y.sceneId);
        });
 		TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspPunish, true, () =>
        {
            Alert.ShowPunishAlert();
        });
		TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UResponseQuickgame>(TSDKMessage.TSDKToUnity.RspQuickGame,true,(x,y)=>
       	{
	   		Callback_Quickgame_Response(y,unSceneId);
       	});
		// This replaces the whole FriendRoomInfo object, so a Uin stored by Enter is not carried
		// over and takes the type's default.
		TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UAppointmentKey>(TSDKMessage.TSDKToUnity.NotifyAppointmentKey, true, (x, y)=>
		{
		    LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
		    {
		        SceneId = unSceneId,
		        RoomId = TSDKWrapper.GetString(y.roomId),
		        RoomKey = y.roomKey,
		        RoomKeyLength = y.roomKeyLength
		    };
		    Logger.Log("TSDKToUnity.NotifyAppointmentKey.RoomId = " + LocalStorage.FriendRoomInfo.RoomId);
		});
		
		// FindObjectOfType returns null when no UIRoot is loaded, and root.gameObject would then
		// throw.
		UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
		EnterRoomLoading selfObj;
		selfObj = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
		// An overlay is created only when none is present, so repeated Enter calls do not stack
		// overlays.
		if(!selfObj){
			UnityEngine.GameObject aLoadingObj = Resources.Load("Prefabs/Prefabs_effects/EnterRoomLoading") as UnityEngine.GameObject;
			UnityEngine.GameObject aLoading = NGUITools.AddChild(root.transform.gameObject, aLoadingObj);
			
			UISprite aMask = aLoading.transform.Find("Mask").gameObject.GetComponent<UISprite>();
			// Zero offsets on every side stretch the mask over the whole root area.
			aMask.SetAnchor(root.gameObject, 0, 0, 0, 0);
		}
		// The handler is registered before the query is sent, so an early reply still has a
		// receiver.
		TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.CRspQueryDate>(TSDKMessage.TSDKToUnity.OnNotifyOnGetDateToEnterRoom, false, OnReceiveFriendTogetherList);
		TSDKWrapper.Instance.GetQueryDateInfo(roomID, roomIDLen, roomKey, roomKeyLen);
	}
	public static void OnReceiveFriendTogetherList(int ILen, TSDKMessage.CRspQueryDate message)
	{
		Logger.Log("OnReceiveFriendTogetherList+++++++++++++++ = " + message.nResultID);
		// Only the invalid-certificate result is acted on; every other result code is just logged.
		if (message.nResultID == (int)TSDKMessage.QUERY_DATA_RESULT.ROOM_CERTIFICATION_INVALID)
		{
			UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
			EnterRoomLoading selfObj = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
			if (selfObj)
			GameObject.Destroy(selfObj.gameObject);
			//签名无效
			Alert.ShowAlertCreateRoom("哎呀，这个房间已经关闭啦，\n您也可以开设自己的私人房邀请好友来玩哦！",
			()=>{
				// Confirming opens the player's own private room with mode 0; cancelling does
				// nothing.
				CreatePrivateRoom.Enter(18243, 0);
			},()=>{
				return;
			},AlertType.NORMAL);
		}
	}
	/// <summary>
	/// Each outcome unregisters the opposite outcome's handler and the quick-game handler, but its
	/// own handler and the punish and appointment-key handlers are left as registered.
	/// </summary>
	public static void Callback_Success(uint unSceneId,uint playerID,short roomID,int isInGame){
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed);
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);
		Logger.Log( "Callback_Success: unSceneId = "+ unSceneId.ToString());
        LocalStorage.SceneId = unSceneId;
		LocalStorage.PlayerId = playerID;
		// Only the value 1 maps to true; 0 and any other value give false.
		LocalStorage.IsInGame = (isInGame == 1) ? true : false;
		LocalStorage.RoomType = QuickEnterGame.TypeFromSceneID(unSceneId);
		Application.LoadLevel("NewMainGame");
		Singleton<UIBackButton>.Instance.currentPath = UIBackButton.BackPath.HaoYouTongWan;
	}
	public static void Callback_Failure(uint resultID = 0,uint sceneId = 0){
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess);
		TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);
		
		UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
		EnterRoomLoading selfObj = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
		if (selfObj)
			GameObject.Destroy(selfObj.gameObject);
		// A null scene name is only logged, and the prompt below falls back to a generic message.
		if(resultID==(uint)EnterRoomResult.BATTLECENTERROOMID_RELOGIN_ONTHISROOM){
			//回到有该房间有登陆记录时候的房间
			string sceneName = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetSceneName(sceneId);
			if(sceneName==null){
				Logger.Log("Bad Scene Configuration!!!!!!!No SceneName Found");
			}
			// In quick-game mode the rejoin happens without asking, and the flag is cleared so the
			// next failure prompts instead.
			if(LocalStorage.IsQuickGame){
				LocalStorage.IsQuickGame = false;
				CreatePrivateRoom.Enter(sceneId,2);
			}else{
				string message;
			    if(sceneName != null){
				    message = string.Format("您在[ff9900]{0}[-]有未完成的游戏，是否重回？",sceneName);	
			    }else{
			    	message = "您有未完成的游戏，\n是否重回？";
				}
				
				Alert.ShowAlert(message,
				()=>{
					CreatePrivateRoom.Enter(sceneId,2);
				},()=>{
					// The overlay is searched for again because it may already have been destroyed
					// above.
					UIRoot currentRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
					EnterRoomLoading loadingObj = currentRoot.gameObject.GetComponentInChildren<EnterRoomLoading>();
					if (loadingObj)
					GameObject.Destroy(loadingObj.gameObject);
					return;
				},AlertType.NORMAL);	
			}
			
		}else{
			Logger.Log("EnterFriendPrivateRoom: Failure captured. ");
			Alert.ShowAlert("进入房间失败，请稍后再试。",()=>{},null,AlertType.NORMAL);
		}
	}

	public static void Callback_Quickgame_Response(TSDKMessage.T2UResponseQuickgame msg,uint unSceneId)
	{
		Logger.Log("Callback_Quickgame_Response");
		Logger.Log("dwSceneID:"+msg.dwSceneID+
			" bIsLocked: "+msg.bIsLocked+
			" SvrId: "+msg.nSvrID+
			" RoomId: "+msg.nRoomID+
			" nOnline: "+msg.nOnline+
			" iResultID: "+msg.iResultID
			);
		// A zero result does something only when the room is locked. A different scene runs the
		// same rejoin flow as Callback_Failure, while the same scene is entered directly. An
		// unlocked zero result does nothing.
		if(msg.iResultID==0){
            if(msg.bIsLocked == 1 && unSceneId != msg.dwSceneID){
				//回到有该房间有登陆记录时候的房间
				string sceneName = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetSceneName(msg.dwSceneID);
				if(sceneName==null){
					Logger.Log("Bad Scene Configuration!!!!!!!No SceneName Found");
				}
				
				if(LocalStorage.IsQuickGame){
					LocalStorage.IsQuickGame = false;
					CreatePrivateRoom.Enter(msg.dwSceneID,2);
				}else{
					string message;
					if(sceneName != null){
						message = string.Format("您在[ff9900]{0}[-]有未完成的游戏，是否重回？",sceneName);	
					}else{
						message = "您有未完成的游戏，\n是否重回？";
					}
					Alert.ShowAlert(message,
					()=>{
						CreatePrivateRoom.Enter(msg.dwSceneID,2);
					},()=>{
                        UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
                        EnterRoomLoading selfObj = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
                        if (selfObj)
                            GameObject.Destroy(selfObj.gameObject);
						return;
					},AlertType.NORMAL);	
				}
                
            }
            if (msg.bIsLocked == 1 && unSceneId == msg.dwSceneID)
            {
                CreatePrivateRoom.Enter(msg.dwSceneID, 2);
                // The flag is cleared after the room-entry call, on the same path.
                LocalStorage.CanShowQuickStatrtButton = false;
            }
		}else if(msg.iResultID==(int)TSDKMessage.QUERY_DATA_RESULT.ROOM_CERTIFICATION_INVALID){
			Alert.ShowAlertCreateRoom("哎呀，这个房间已经关闭啦，\n您也可以开设自己的私人房邀请好友来玩哦！",
			()=>{
				CreatePrivateRoom.Enter(18243, 0);
			},()=>{
				return;
			},AlertType.NORMAL);
		}else
			Callback_Failure();
	}
}
