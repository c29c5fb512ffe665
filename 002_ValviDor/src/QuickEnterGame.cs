/*
 * Sends a quick-enter-game request to the TSDK layer and handles its replies. Enter registers
 * handlers for success, failure, room-info, punishment and quick-game responses, shows a loading
 * indicator and stops any lobby popup sequence. Only then does it send the message. A success
 * reply stores the scene, player and room type in LocalStorage and loads the main game scene,
 * while a failure reply closes the loading indicator and shows an alert. Each outcome unregisters
 * the handler of the opposite outcome and the quick-game handler. A locked quick-game reply for a
 * different scene leads to AskForReEnter, which may call Enter again.
 */
using Config;
using Config.Match;
using Lobby.Match;
using Smile;
using System;
using TSDKMessage;
using UnityEngine;
using WithEvents;

/// <summary>
/// 快速进入游戏
/// </summary>
public static class QuickEnterGame
{
    /// <summary>
    /// 快速进入游戏
    /// </summary>
    public static void Enter(long sceneId, string prompt = null, ROOM_TYPE type = ROOM_TYPE.NORMAL)
    {
        // Negative ids become 0, and -1 also flags the request as a query. For example, Enter(-1)
        // sends sceneId 0 with isQuery true, while Enter(7) sends 7 with isQuery false.
        UInt32 unSceneId = sceneId >= 0 ? (UInt32)sceneId : 0;
        Logger.Log("QuickEnterGame.Enter");

        TSDKWrapper.Instance.RegisterMessageHandler<T2UMsgEnterRoom>(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess, true, (i, o) =>
        {
            Logger.Log("RspEnterRoomSuccess");
            Callback_Success(unSceneId, o.iPlayerID, o.nRoomID, o.isInGame, type);
        });

        TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed, true, () =>
        {
            Logger.Log("RspEnterRoomFailed");
            Callback_Failure();
        });

        TSDKWrapper.Instance.RegisterMessageHandler<T2UCreateRoomInfo>(TSDKMessage.TSDKToUnity.OnNotifyCreateFriendRoomInfo, true, (i, o) =>
        {
            LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
            {
                SceneId = o.SceneId,
                RoomId = TSDKWrapper.GetString(o.RoomId, 0),
                RoomKey = o.RoomKey,
                RoomKeyLength = o.RoomKeyLength
            };
            Logger.Log("TSDKToUnity.OnNotifyCreateFriendRoomInfo.roomID = " + LocalStorage.FriendRoomInfo.RoomId);
        });

        TSDKWrapper.Instance.RegisterMessageHandler<T2UAppointmentKey>(TSDKMessage.TSDKToUnity.NotifyAppointmentKey, true, (i, o) =>
        {
            // Unlike the friend-room notification above, this takes the scene id from the
            // requested scene rather than from the message.
            LocalStorage.FriendRoomInfo = new FriendRoomInfoT()
            {
                SceneId = unSceneId,
                RoomId = TSDKWrapper.GetString(o.roomId, 0),
                RoomKey = o.roomKey,
                RoomKeyLength = o.roomKeyLength
            };
            Logger.Log("TSDKToUnity.NotifyAppointmentKey.RoomId = " + LocalStorage.FriendRoomInfo.RoomId);
        });

        TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspPunish, true, () =>
        {
            Alert.ShowPunishAlert();
        });

        TSDKWrapper.Instance.RegisterMessageHandler<T2UResponseQuickgame>(TSDKMessage.TSDKToUnity.RspQuickGame, true, (i, o) =>
        {
            Callback_Quickgame_Response(o, unSceneId);
        });


        // ----
        TSDKMessage.U2TMsgQuickEnterGame msg;
        msg.cmdId = (int)TSDKMessage.UnityToTSDK.QuickEnterGame;
        msg.sceneId = unSceneId;
        msg.isQuery = sceneId == -1;
        EnterRoomLoading.Show(prompt);

        var popupsController = Lobby.PopupsController.Find();
        if (popupsController)
        {
            // Stops the lobby popup sequence and destroys the popup currently on screen.
            popupsController.Terminate();
        }

        // The message is sent last, after every handler is registered and the loading indicator is
        // up, so each reply has a handler in place.
        TSDKWrapper.Instance.OnTSDKMessage(msg);
    }

    #region Callbacks
    public static void Callback_Success(uint unSceneId, uint unPlayerId, short roomID, int isInGame, ROOM_TYPE type)
    {
        // Removing the failure and quick-game handlers keeps a late reply from raising an alert or
        // a re-enter prompt once the level starts loading.
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);

        Logger.Log("Callback_Success: unSceneId = " + unSceneId + "unPlayerId = " + unPlayerId);

        LocalStorage.SceneId = unSceneId;
        LocalStorage.PlayerId = unPlayerId;
        // Only the value 1 counts as in game; any other value gives false.
        LocalStorage.IsInGame = isInGame == 1 ? true : false;
        LocalStorage.RoomType = TypeFromSceneID(unSceneId);
        Application.LoadLevel("NewMainGame");
    }

    public static void Callback_Failure()
    {
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspQuickGame);

        EnterRoomLoading.Kill();
        Logger.Log("QuickEnterGame: Failure captured. ");
        // The alert's callback is empty, so dismissing it only closes the alert.
        Alert.ShowAlert("进入房间失败，请稍后再试。", () =>
        {
        });
    }

    public static void Callback_Quickgame_Response(T2UResponseQuickgame msg, UInt32 unSceneId)
    {
        Logger.Log("Callback_Quickgame_Response");
        Logger.Log("dwSceneID:" + msg.dwSceneID + " bIsLocked: " + msg.bIsLocked + " SvrId: " + msg.nSvrID + " RoomId: " + msg.nRoomID + " nOnline: " + msg.nOnline + " iResultID: " + msg.iResultID);
        // A zero result means success. Any other value takes the same path as an enter-room
        // failure.
        if (msg.iResultID == 0)
        {
            // 检查断线重连
            if (msg.bIsLocked == 1 && unSceneId != msg.dwSceneID)
            {
                // Example: a query sent with scene 0 that returns bIsLocked 1 and dwSceneID 12
                // asks about returning to scene 12. Had scene 12 itself been requested, the next
                // branch would apply instead.
                AskForReEnter(msg.dwSceneID, msg.nSvrID, msg.nRoomID);
            }

            if (msg.bIsLocked == 1 && unSceneId == msg.dwSceneID)
            {
                //内部光环模式，不显示快速开始
                LocalStorage.CanShowQuickStatrtButton = false;
            }
        }
        else
        {
            // failure
            Callback_Failure(); // 比如换场景的时候，可能会出现防沉迷的比赛开始不了
        }
    }
    #endregion


    /// <summary>
    /// 奥运断线重连时询问
    /// </summary>
    /// <param name="sceneId">场景id</param>
    /// <param name="olympicSvrId">比赛服务器</param>
    /// <param name="olympicRoomId">比赛房间</param>
    public static void AskForReEnter(uint sceneId, int olympicSvrId = -1, int olympicRoomId = -1)
    {
        MatchItem olympicMatch = Olympic.Scene.GetMatchBySceneID((int)sceneId);
        String sceneName;
        if (olympicMatch != null)
        {
            sceneName = olympicMatch.Name;
        }
        else
        {
            // Scene names come first from the Olympic match table and then from the private
            // config. A null name only changes the prompt wording below.
            sceneName = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetSceneName((uint)sceneId);
            if (sceneName == null)
            {
                Logger.Log("QuickEnterGame ReEnter: SceneName not found in config!");
            }
        }

        if (LocalStorage.IsQuickGame)
        {
            // The flag is cleared before re-entering without a prompt, so a second locked reply
            // during this Enter shows the prompt instead of re-entering again.
            LocalStorage.IsQuickGame = false;
            Enter(sceneId);
        }
        else
        {
            string text;
            if (sceneName == null)
            {
                text = "您有未完成的游戏，\n是否重回？";
            }
            else
            {
                // The scene name is wrapped in NGUI colour markup so it stands out in the alert.
                text = string.Format("您在[ff9900]{0}[-]有未完成的游戏，是否重回？", sceneName);
            }
            Alert.ShowAlert(text,
                () =>
                {
                    if (olympicMatch != null)
                    {
                        var uiRoot = GameObject.FindObjectOfType<UIRoot>();
                        // Olympic matches re-enter through an OlympicEnter component added under
                        // the UI root, and its completion callback closes the loading indicator.
                        OlympicEnter sbl = NGUITools.AddChild<OlympicEnter>(uiRoot.gameObject);
                        sbl.InvokeReEnter((int)sceneId, olympicSvrId, olympicRoomId, olympicMatch, () =>
                        {
                            EnterRoomLoading.Kill();
                        });
                    }
                    else
                    {
                        Enter(sceneId);
                    }
                },
                () =>
                {
                    // Declining only closes the loading indicator and sends nothing.
                    EnterRoomLoading.Kill();
                });
        }
    }


    /// <summary>
    /// Checks run in a fixed order: Olympic, challenge, friend room, then normal. The first match
    /// wins, so a scene id listed in several tables gets the earliest type, and an id found nowhere
    /// is NORMAL.
    /// </summary>
    public static ROOM_TYPE TypeFromSceneID(UInt32 sceneId)
    {
        var olympicMatch = Olympic.Scene.GetMatchBySceneID((int)sceneId);
        if (olympicMatch != null)
        {
            return ROOM_TYPE.OLYMPIC_MATCH;
        }

        var matchRoot = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
        MatchItem[] challengeMatch = matchRoot.ChallengeMatch;
        for (int i = 0; i < challengeMatch.Length; i++)
        {
            if (challengeMatch[i].ID == sceneId)
            {
                return ROOM_TYPE.CHALLENGE_MATCH;
            }
        }

        FriendToPlaySceneinfo friend = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetPlaySceneInfo(sceneId);
        if (friend != null)
        {
            return ROOM_TYPE.FRIEND_ROOM;
        }

        return ROOM_TYPE.NORMAL;
    }
}
