/*
 * Routes server notifications from TSDKWrapper to the client's data holders. Building the shared
 * instance registers one handler per message type, so TSDKWrapper.Instance must exist before
 * Instance is first read. Handlers log, then forward: money and seating changes go to
 * PlayerDataMgr, table events go to PlaySceneData when a scene exists, account changes trigger new
 * money, diamond or mail queries, and match rank results go to LocalStorage. Destory unregisters
 * the handlers it lists and clears the instance, so the next Instance access registers again.
 */
namespace ValviDor.Model
{
    using System;
    using System.Text;
    using UnityEngine;

	public class OtherMsgCenter
	{
		/// <summary>
		/// Created lazily on first read; the getter only constructs, and the constructor does the
		/// registering.
		/// </summary>
		private static OtherMsgCenter instance = null;
		public static OtherMsgCenter Instance
		{
			get 
			{
				if(instance == null)
				{
					instance = new OtherMsgCenter();
				}
				return instance;
			}
		}

        /// <summary>
        /// Public, so each direct construction also registers handlers, in addition to the shared
        /// instance.
        /// </summary>
        public OtherMsgCenter()
        {
            Logger.Log("++++++Init OtherMsgCenter++++++");
            OnOtherMessage();
        }

        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgChangeMoney> m_handleNotifyChangeMoney;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgUserEnter> m_handleNotifyUserEnter;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgUserList> m_handleNotifyUserList;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgUserExit> m_handleNotifyUserExit;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgUserLeaveRoom> m_handleNotifyUserLeaveRoom;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgUserReady> m_handleNotifyUserReady;
        private static Action m_handleNotifyStartGame;
        private static Action m_handleNotifyEndGame;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UReconnectMainsvr> m_handleNotifyReconnectMainsvr;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UOnSitDownResult> m_handleNotifySitDownResult;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UNotifyLogoutReason> m_handleNotifyLogoutReason;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UUserReadyListResult> m_handleNotifyUserReadyListResult;
        private static TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgMessageChange> m_handleRspMessageChange;
	    private static TSDKWrapper.TSDKHandler<TSDKMessage.RspMatchRankData> m_handleNotifyMatchPlayerStatus;

        /// <summary>
        /// Skips unregistering when TSDKWrapper is gone but still clears the instance.
        /// </summary>
        public void Destory()
        {
            Logger.Log("OtherMsgCenter Destory");
            if (TSDKWrapper.Instance != null)
            {
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyChangeMoney);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyEndGame);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyStartGame);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserEnter);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserExit);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserLeaveRoom);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserList);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserReady);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyReconnectMainsvr);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifySitDownResult);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspPunish);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyUserReadyListResult);
                TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspMessageChange);
            }
            instance = null;
        }

        private void OnOtherMessage()
        {
            // The money change is written by server seat in PlayerDataMgr, which also updates
            // LocalStorage.Coin for the local player and raises PlayerInfoChanged.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgChangeMoney>(TSDKMessage.TSDKToUnity.NotifyChangeMoney, false, (msgId, otherMsg) =>
            {
                Logger.Log("coin NotifyChangeMoney: " + otherMsg.moneyChangeValue + "|" + otherMsg.moneyChgReason + "|" + otherMsg.moneyCurValue + "|" + otherMsg.playerId + "|" + otherMsg.seatId + "|" + otherMsg.tableId);
                PlayerDataMgr.Instance.UpDatePlayerDataInfo(otherMsg.playerId, otherMsg.tableId, otherMsg.seatId, otherMsg.moneyChgReason, otherMsg.moneyChangeValue, otherMsg.moneyCurValue);
            });

            // Logs the entry, then stores it; an entry for the local player resets every slot in
            // PlayerDataMgr.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgUserEnter>(TSDKMessage.TSDKToUnity.NotifyUserEnter, false, (msgId, userEnter) =>
            {
                Logger.Log(string.Format("user enterroom NotifyUserEnter::: playerId:{0} \t playerUin:{1} \t playerStatus:{2} \t tableId:{3} \t seatId:{4} \t accountType:{5}",
                    userEnter.playerId, userEnter.playerUin, userEnter.playerStatus, userEnter.tableId, userEnter.seatId, userEnter.nAccountType));
                Logger.Log("NotifyUserEnter:Nick:" + TSDKWrapper.GetString(userEnter.Nick, 0));
                Logger.Log("NotifyUserEnter:HeadUrl:" + Encoding.UTF8.GetString(userEnter.HeadUrl).TrimEnd());
                PlayerDataMgr.Instance.AddUserEnterPlayer(userEnter);
            });

            // Every entry is logged before the whole list is handed over in one call, so
            // PlayerDataMgr can place the local player first.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgUserList>(TSDKMessage.TSDKToUnity.NotifyUserList, false, (msgId, userList) =>
            {
                for (int i = 0; i < userList.playerNum; i++)
                {
                    Logger.Log(string.Format("user enterroom NotifyUserList::: playerId:{0} \t playerUin:{1} \t playerStatus:{2} \t tableId:{3} \t seatId:{4} \t accountType:{5}",
                        userList.userItem[i].playerId, userList.userItem[i].playerUin, userList.userItem[i].playerStatus, userList.userItem[i].tableId, userList.userItem[i].seatId, userList.userItem[i].nAccountType));
                    Logger.Log("NotifyUserList:Nick:" + TSDKWrapper.GetString(userList.userItem[i].Nick, 0));
                    Logger.Log("NotifyUserList:HeadUrl:" + Encoding.UTF8.GetString(userList.userItem[i].HeadUrl).TrimEnd());
                }
                PlayerDataMgr.Instance.AddUserListPlayer(userList);
            });

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgUserExit>(TSDKMessage.TSDKToUnity.NotifyUserExit, false, (msgId, userExit) =>
            {
                Logger.Log(string.Format("TSDKToUnity.NotifyUserExit user stand up playerID:{0} nSeatId:{1}", userExit.playerID, userExit.nSeatId));
                // Any exception raised while forwarding the exit is caught and dropped, so the
                // handler returns normally; the leave-room handler below has no such guard.
                try
                {
                    if (PlaySceneData.Instance != null)
                    {
                        Logger.Log("NotifyUserExit");
                        PlaySceneData.Instance.NotifyUserExit(userExit.playerID, userExit.nSeatId);
                    }
                }
                catch (Exception)
                {
                }
            });

            // Forwarded only when a PlaySceneData instance exists; otherwise the notification is
            // only logged.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgUserLeaveRoom>(TSDKMessage.TSDKToUnity.NotifyUserLeaveRoom, false, (msgId, userLeaveRoom) =>
            {
                Logger.Log(string.Format("TSDKToUnity.NotifyUserLeaveRoom.playerID:{0} nSeatId:{1}", userLeaveRoom.playerID, userLeaveRoom.nSeatId));
                if (PlaySceneData.Instance != null)
                {
                    Logger.Log("NotifyUserLeaveRoom");
                    PlaySceneData.Instance.NotifyUserLeaveRoom(userLeaveRoom.playerID, userLeaveRoom.nSeatId);
                }
            });

            // Only the status field changes; PlayerDataMgr raises no event for it, so views must
            // read it themselves.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgUserReady>(TSDKMessage.TSDKToUnity.NotifyUserReady, false, (msgId, userReady) =>
            {
                PlayerDataMgr.Instance.SetPlayerStatusByPlayerId(userReady.playerId, ClientPlayerStatus.Ready);
                Logger.Log("TSDKToUnity.NotifyUserReady hand up");
            });

            // Start of game is only logged; the end handler below clears PlaySceneData's in-game
            // flag.
            TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyStartGame, false, new Action(() =>
            {
                Logger.Log("TSDKToUnity.NotifyStartGame start game");
            }));

            TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyEndGame, false, new Action(() =>
            {
                Logger.Log("TSDKToUnity.NotifyEndGame game over");
                if (PlaySceneData.Instance != null)
                {
                    PlaySceneData.Instance.m_IsInGameing = false;
                }
            }));

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UReconnectMainsvr>(TSDKMessage.TSDKToUnity.NotifyReconnectMainsvr, false, (msgId, reconnectMainsvr) =>
            {
                Logger.Log("reconnectMainsvr.iStatus =" + reconnectMainsvr.iStatus);
                if (PlaySceneData.Instance != null)
                {
                    Logger.Log("NotifyReconnectMainsvr");
                    // The cast does not check the value, so an iStatus outside
                    // ReconnectMainsvrStatus reaches PlaySceneData as an unnamed enum value.
                    ReconnectMainsvrStatus status = (ReconnectMainsvrStatus)reconnectMainsvr.iStatus;
                    PlaySceneData.Instance.NotifyReconnectMainsvrStatus(status);
                }
            });

            // Sit-down, ready-list and logout results are dropped when no PlaySceneData exists.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UOnSitDownResult>(TSDKMessage.TSDKToUnity.NotifySitDownResult, false, (msgId, result) =>
            {
                if (PlaySceneData.Instance != null)
                {
                    PlaySceneData.Instance.NotifySitDownResult(result.dwResultID);
                }
            });

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UNotifyLogoutReason>(TSDKMessage.TSDKToUnity.NotifyLogoutReason, false, (msgId, logoutReason) =>
            {
                // Reason 8 opens the punish alert instead of being passed on. Every other reason
                // goes to PlaySceneData when it exists.
                if (logoutReason.nReason == 8)
                {
                    Alert.ShowPunishAlert();
                }
                else if (PlaySceneData.Instance != null)
                {
                    PlaySceneData.Instance.NotifyLogoutReason(logoutReason.nReason);
                }
            });

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UUserReadyListResult>(TSDKMessage.TSDKToUnity.NotifyUserReadyListResult, false, (msgId, readyList) =>
            {
                if (PlaySceneData.Instance != null)
                {
                    PlaySceneData.Instance.NotifyUserReadyListResult(readyList.result);
                }
            });

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgMessageChange>(TSDKMessage.TSDKToUnity.RspMessageChange, false, (msgId, result) =>
            {
                Logger.Log("RspMessageChange result.messageType = " + result.messageType);
                int messageType = result.messageType;
                // messageType picks what to refresh: 0 diamonds, 1 the local player's money, 2
                // both, 3 system mail, 4 friend mail; other values are ignored.
                switch (messageType)
                {
                    case 0:
                        CGIManager.GetDiamondNumber(null);
                        break;
                    case 1:
                        // Money is queried for the uin kept in LocalStorage, the local player's.
                        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
                        break;
                    case 2:
                        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
                        CGIManager.GetDiamondNumber(null);
                        break;
                    case 3:
                        Logger.Log("Mail2, Notification: E_SYSTEMEMAIL_CHANGE Triggered.");
                        Mail2.Data.Fetch(Mail2.Type.SystemMail);
                        break;
                    case 4:
                        Logger.Log("Mail2, Notification: E_FRIENDEMAIL_CHANGE Triggered.");
                        Mail2.Data.Fetch(Mail2.Type.FriendMail);
                        break;
                    default:
                        break;
                }
            });

            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.RspMatchRankData>(TSDKMessage.TSDKToUnity.OnNotifyMatchPlayerStatus, false, (msgId, rankData) =>
            {
                Logger.Log("RspMatchRankData.nResultID = {0}, iPlayerNum = {1}", rankData.nResultID, rankData.iPlayerNum);
                // A nResultID of 0 stores the rank data; any other result clears it to null, so
                // readers of LocalStorage.MatchPlayerData must handle null.
                if (rankData.nResultID == 0)
                {
                    LocalStorage.MatchPlayerData = rankData;
                }
                else
                {
                    LocalStorage.MatchPlayerData = null;
                }
            });
        }
    }
}
