/*
 * Bridges the friend module and the TSDK message layer: each request is a command struct passed to
 * TSDKWrapper.Instance.OnTSDKMessage, and each reply reaches a handler that updates FriendManager
 * state and shows prompts. The constructor registers the standing handlers for the friend list,
 * request list, generic notifications and the read of the receive-request preference, and sends
 * the generic-notify command. Friend actions and preference writes register a time-limited handler
 * on every call instead, whose timeout shows a network failure prompt. Outcomes are reported
 * through the static OnAnyActionSuccess and OnAnyActionFailure events and through
 * FriendManager.Events.
 */
using System;

namespace ValviDor.Friend {
    public partial class Adapter {
        /// <summary>
        /// Failure listeners get the uin from a server reply, or null when a preference write timed
        /// out.
        /// </summary>
        public delegate void ActionWithOptionalUin(uint? uin = null);

        private FriendManager Manager;

        public Adapter(FriendManager _man)
        {
            this.Manager = _man;
            this.RegisterHandler();
        }

        /// <summary>
        /// Static, so listeners are shared by every Adapter instance and stay attached until they
        /// remove themselves.
        /// </summary>
        public static event Action<uint> OnAnyActionSuccess;
        public static event ActionWithOptionalUin OnAnyActionFailure;

        public void DoAction(Action action, uint uin, TSDKPlatform account)
        {
            // Guest targets are rejected before any handler is registered or message sent, so no
            // prompt or event follows.
            if (account == TSDKPlatform.Guest) {
                Logger.Log(string.Format("Friend, Action: action to account type \"{0}\" is not supported", account));
                return;
            }

            TSDKMessage.U2TMsgFriendAction msg;
            msg.cmdId = (int)TSDKMessage.UnityToTSDK.Friend_Action_23000;
            msg.action = (int)action;
            msg.uin = uin;
            // Platforms other than WeChat and QQ keep account type 0.
            msg.accountType = 0;

            switch (account)
            {
                case TSDKPlatform.WeChat:
                    msg.accountType = (int)TSDKMessage.AccountType.E_TSDK_ACCOUNT_TYPE_WECHAT;
                    break;
                case TSDKPlatform.QQ:
                    msg.accountType = (int)TSDKMessage.AccountType.E_TSDK_ACCOUNT_TYPE_QQ;
                    break;
                default:
                    break;
            }
            // The caller's own nickname and avatar URL travel with the action, each converted by
            // GetBytes with a length of 256.
            msg.myNickname = TSDKWrapper.GetBytes(LocalStorage.NickString, 256);
            msg.myAvatarUrl = TSDKWrapper.GetBytes(LocalStorage.AvatarUrl, 256);

            // Registered before OnTSDKMessage is called, so the handler is in place before the
            // request goes out; if no reply comes within the limit of 30, only the network failure
            // prompt is shown and OnAnyActionFailure is not raised.
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UFriendAction>(TSDKMessage.TSDKToUnity.OnNotifyFriendAction, OnActionResult, () => {
                Manager.Prompt.ShowNetworkFailure();
            }, 30);
            TSDKWrapper.Instance.OnTSDKMessage(msg);
            Logger.Log(string.Format("Friend, Action: Action {0} to {1} ({2}) is invoking.", msg.action, msg.uin, msg.accountType));
        }

        public void GetList()
        {
            Logger.Log(string.Format("Friend, List: Friend list requesting is not yet supported."));
        }

        public void GetRequestList()
        {
            // No handler is registered here; the reply goes to the standing request-list handler
            // from RegisterHandler, which rebuilds Manager.Requests.
            TSDKMessage.U2TMsgCommon msg;
            msg.cmdId = (int)TSDKMessage.UnityToTSDK.Friend_ReadRequestList_23003;
            TSDKWrapper.Instance.OnTSDKMessage(msg);
            Logger.Log("Friend, Request: Requesting request list.");
        }

        public void GetPreferenceReceiveRequest()
        {
            Logger.Log(string.Format("Friend, Preference: Asking server whether I receive request."));

            // The reply reaches OnPreferenceGetReceiveRequest through the standing handler
            // registered in RegisterHandler.
            TSDKMessage.U2TMsgCommon msg;
            msg.cmdId = (int)TSDKMessage.UnityToTSDK.Friend_Preference_GetReceiveRequest_23008;

            TSDKWrapper.Instance.OnTSDKMessage(msg);
        }

        public void SetPreferenceReceiveRequest(bool value)
        {
            Logger.Log(string.Format("Friend, Preference: Asking server to {0} receive request.", value ? "DO" : "DON'T"));

            TSDKMessage.U2TMsgFriendPreferenceSetReceiveRequest msg;
            msg.cmdId = (int)TSDKMessage.UnityToTSDK.Friend_Preference_SetReceiveRequest_23009;
            // The flag is sent as 1 or 0.
            msg.value = (value ? 1 : 0);

            // Unlike the DoAction timeout, this one also raises OnAnyActionFailure, with a null
            // uin.
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgFriendPreferenceSetReceiveRequest>(TSDKMessage.TSDKToUnity.OnNotifyFriendPreferenceSetReceiveRequest, OnPreferenceSetReceiveRequest, () => {
                Manager.Prompt.ShowNetworkFailure();
                if (Adapter.OnAnyActionFailure != null)
                {
                    Adapter.OnAnyActionFailure();
                }
            }, 30);
            TSDKWrapper.Instance.OnTSDKMessage(msg);
        }

        private void RegisterGenericNotify()
        {
            TSDKMessage.U2TMsgCommon msg;
            msg.cmdId = (int)TSDKMessage.UnityToTSDK.Friend_GenericNotify_23010;
            TSDKWrapper.Instance.OnTSDKMessage(msg);
            Logger.Log(string.Format("Friend, notification: TSDK registration (23104)."));
        }

        /// <summary>
        /// Static, so it reaches module state through FriendManager.Instance rather than the
        /// Manager field.
        /// </summary>
        private static void OnActionResult(int ILen, TSDKMessage.T2UFriendAction Msg)
        {
            int Result = Msg.result;

            // Result 22 on Accept and 20 on Remove are treated as success; the log below still
            // prints the raw code. Example: a Remove reply with result 20 shows the remove-success
            // prompt and raises OnAnyActionSuccess.
            if (Msg.action == (int)Action.Accept && Msg.result == 22) {
                Result = 0;
            }
            if (Msg.action == (int)Action.Remove && Msg.result == 20) {
                Result = 0;
            }

            // On Success
            Logger.Log(string.Format("Friend, Action: Action {0} to {1} ({2}) has been invoked. (Result: {3})", Msg.action, Msg.uin, Msg.accountType, Msg.result));
            if (Result == 0)
            {
                switch ((Action)Msg.action)
                {
                    case Action.Add:
                        FriendManager.Instance.Prompt.ShowRequestSuccess();
                        FriendManager.Instance.Events.OnRequestSentInvoke(Msg.uin);
                        break;
                    case Action.Accept:
                        // The prompt looks the request up before Requests.Remove runs, so the
                        // entry is still there.
                        FriendManager.Instance.Prompt.ShowAcceptSuccess(FriendManager.Instance.Requests.Find(Msg.uin));
                        FriendManager.Instance.Requests.Remove(Msg.uin);
                        FriendManager.Instance.RefreshList();
                        break;
                    case Action.Decline:
                        FriendManager.Instance.Prompt.ShowDeclineSuccess();
                        FriendManager.Instance.Requests.Remove(Msg.uin);
                        FriendManager.Instance.RefreshList();
                        break;
                    case Action.Remove:
                        FriendManager.Instance.Prompt.ShowRemoveSuccess(Msg.uin);
                        FriendManager.Instance.Events.OnRemoveFriendInvoke();
                        break;
                    default:
                        break;
                }
                
                if (Adapter.OnAnyActionSuccess != null)
                {
                    Adapter.OnAnyActionSuccess(Msg.uin);
                }

                // 是否有详情界面，如果有删掉，解决点击 “删除好友” 按钮要删2次详情界面才能删掉
                UnityEngine.GameObject existingDetail = RankingPersonalInfoWrapper.FindExistingPanel(Msg.uin);
                if (existingDetail != null)
                {
                    UnityEngine.Object.Destroy(existingDetail);
                }
            }
            // On Error
            else
            {
                // If ShowGenericMessage handles the code, only that message appears; otherwise a
                // message is chosen from the action and code. Failure listeners get the uin in
                // both cases.
                bool showed = FriendManager.Instance.Prompt.ShowGenericMessage(Msg.result);
                if (!showed)
                {
                    FriendManager.Instance.Prompt.ShowFriendActionErrorCode(Msg.action, Msg.result);
                }
                if (Adapter.OnAnyActionFailure != null)
                {
                    Adapter.OnAnyActionFailure(Msg.uin);
                }
            }
        }

        /// <summary>
        /// 收到对请求列表的响应时做的事情。（此操作会去刷新 FriendManager.Requests）
        /// </summary>
        private static void OnGetRequestList(FriendManager Manager, TSDKMessage.T2UFriendRequestList Msg)
        {
            // On failure the existing Requests are left unchanged and only a centre prompt shows
            // the code.
            if (Msg.result != (int)TSDKMessage.FriendErrorCode.TSDK_GAME_FRIEND_SUCCESS) {
                global::Prompt.Show(string.Format("获取好友请求列表失败。（{0}）", Msg.result), global::Prompt.PromptPosition.CENTER);
                return;
            }

            // Clear out existing list
            Logger.Log(string.Format("Friend, Request: request list has been loaded. {0} requests pending.", Msg.requestCount));
            // Cleared first so the box holds exactly the server's list afterwards.
            Manager.Requests.Clear();

            // Fill in with given data
            for (int i = 0; i < Msg.requestCount; i++)
            {
                // Items are read from last to first, so the box receives them in reverse server
                // order. Example: with requestCount 3, indexes 2, 1 and 0 are added in that order.
                TSDKMessage.T2UFriendRequestItem itemRaw = Msg.requests[Msg.requestCount - i - 1];
                uint uin = itemRaw.uin;
                int accountType = itemRaw.accountType;
                // Account types other than WeChat, QQ and Guest stay NotSpecified.
                TSDKPlatform enumAccountType = TSDKPlatform.NotSpecified;
                switch (accountType)
                {
                    case (int)TSDKMessage.AccountType.E_TSDK_ACCOUNT_TYPE_WECHAT:
                        enumAccountType = TSDKPlatform.WeChat;
                        break;
                    case (int)TSDKMessage.AccountType.E_TSDK_ACCOUNT_TYPE_QQ:
                        enumAccountType = TSDKPlatform.QQ;
                        break;
                    case (int)TSDKMessage.AccountType.E_TSDK_ACCOUNT_TYPE_GUEST:
                        enumAccountType = TSDKPlatform.Guest;
                        break;
                }
                string nickname = TSDKWrapper.GetString(itemRaw.nickname);
                string avatarUrl = TSDKWrapper.GetString(itemRaw.avatarUrl);
                // requestTime counts seconds since 1970-01-01, and the result is converted to
                // local time.
                DateTime requestTime = (new DateTime(1970, 1, 1, 0, 0, 0, 0)).AddSeconds(itemRaw.requestTime).ToLocalTime();

                Manager.Requests.Add(new Request(uin, enumAccountType, nickname, avatarUrl, requestTime));
            }
        }

        /// <summary>
        /// 收到对好友列表的响应时做的事情。（好友列表尚未支持，只报告结果）
        /// </summary>
        private static void OnGetList(FriendManager Manager, TSDKMessage.T2UFriendList Msg)
        {
            if (Msg.result != (int)TSDKMessage.FriendErrorCode.TSDK_GAME_FRIEND_SUCCESS) {
                global::Prompt.Show(string.Format("获取好友列表失败。（{0}）", Msg.result), global::Prompt.PromptPosition.CENTER);
                return;
            }
            Logger.Log("Friend, List: friend list has been loaded.");
        }

        private static void OnGenericNotify(FriendManager Manager, TSDKMessage.T2UFriendGenericNotify Msg)
        {
            // Every notification, of a known type or not, raises OnNotification first.
            Manager.Events.OnNotificationInvoke();

            string nickname = TSDKWrapper.GetString(Msg.nickname);
            // An empty nickname is replaced by a generic word for the other person before it is
            // put into the prompts below.
            if (nickname == string.Empty)
            {
                nickname = "对方";
            }

            switch (Msg.notifyType)
            {
                case (int)TSDKMessage.FriendGenericNotify.GN_FRIEND_REQ_NEW:
                    Logger.Log(string.Format("Friend, Notification: new friend request has just arrived."));
                    Manager.Events.OnNotificationOfNewRequestArrivedInvoke(Msg.uin);
                    // A new request only triggers a fresh request-list fetch; the list and UI
                    // change when that reply arrives.
                    Manager.RefreshRequestList();
                    break;
                case (int)TSDKMessage.FriendGenericNotify.GN_FRIEND_REQ_ACCEPT:
                    Logger.Log(string.Format("Friend, Notification: {0}({1}) just accepted your friend request.", Msg.uin, Msg.accountType));
                    Manager.Prompt.TopPrompt(string.Format("您和{0}已经是游戏好友啦！", nickname));
                    break;
                case (int)TSDKMessage.FriendGenericNotify.GN_FRIEND_REQ_REFUSE:
                    Logger.Log(string.Format("Friend, Notification: {0}({1}) just declined your friend request.", Msg.uin, Msg.accountType));
                    Manager.Prompt.TopPrompt(string.Format("申请加好友失败，{0}只想专心游戏，暂时不要打扰哈！", nickname));
                    break;
                default:
                    Logger.Log(string.Format("Friend, Notification: unknown notification with type {0} has just arrived.", Msg.notifyType));
                    break;
            }
        }

        private static void OnPreferenceGetReceiveRequest(FriendManager Manager, TSDKMessage.T2UMsgFriendPreferenceGetReceiveRequest Msg)
        {
            // A failed read leaves the local value and its listeners untouched.
            if (Msg.actionResult == (int)TSDKMessage.FriendErrorCode.TSDK_GAME_FRIEND_SUCCESS)
            {
                if (Msg.value == 1)
                {
                    Manager.EnableRequest.SetLocalValue(true);
                    Logger.Log("Friend, Preference: server reports you DO receive friend requests.");
                }
                else {
                    Manager.EnableRequest.SetLocalValue(false);
                    Logger.Log("Friend, Preference: server reports you DON'T receive friend requests.");
                }
            }
        }

        private static void OnPreferenceSetReceiveRequest(int ILen, TSDKMessage.T2UMsgFriendPreferenceSetReceiveRequest Msg)
        {
            if (Msg.actionResult == (int)TSDKMessage.FriendErrorCode.TSDK_GAME_FRIEND_SUCCESS)
            {
                Logger.Log(string.Format("Friend, Preference: server has successfully received your setting value {0}.", Msg.value));
                // After a successful write the value is read back, and the local switch changes
                // only when that read reply arrives; a failed reply changes nothing.
                FriendManager.Instance.EnableRequest.FetchServerValue();
            }
        }

        public void RegisterHandler()
        {
            // Each lambda passes this adapter's Manager to the matching static handler.
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UFriendList>(TSDKMessage.TSDKToUnity.OnNotifyFriendReadList, false, (T2UMsgLen, T2UMsg) => {
                Adapter.OnGetList(Manager, T2UMsg);
            });
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UFriendRequestList>(TSDKMessage.TSDKToUnity.OnNotifyFriendRequestReadList, false, (T2UMsgLen, T2UMsg) => {
                Adapter.OnGetRequestList(Manager, T2UMsg);
            });
            this.RegisterGenericNotify();
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UFriendGenericNotify>(TSDKMessage.TSDKToUnity.OnNotifyFriendGenericNotify, false, (T2UMsgLen, T2UMsg) => {
                Adapter.OnGenericNotify(Manager, T2UMsg);
            });
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgFriendPreferenceGetReceiveRequest>(TSDKMessage.TSDKToUnity.OnNotifyFriendPreferenceGetReceiveRequest, false, (T2UMsgLen, T2UMsg) => {
                Adapter.OnPreferenceGetReceiveRequest(Manager, T2UMsg);
            });
        }
        
        /// <summary>
        /// Only the action, friend-list and request-list message types are unregistered.
        /// </summary>
        private void UnregisterHandler()
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyFriendAction);
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyFriendReadList);
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyFriendRequestReadList);
        }

        public void Destroy()
        {
            // Skipped when the wrapper instance no longer exists.
            if (TSDKWrapper.Instance != null) {
                this.UnregisterHandler();
            }
        }
        
    }
}
