/*
 * Runs the sequence that puts the player into an Olympic match room and then loads the game scene.
 * Invoke shows a loading overlay and sends a start-game request with a five-second limit. Its
 * reply supplies server info and a ticket, which the Adapter forwards in an enter-room request.
 * InvokeReEnter skips start-game and sends enter-room directly, using server ids the caller
 * already holds and an empty ticket. Success stores match, series, scene and player data in
 * LocalStorage and loads the game scene. Any failure removes the message handlers and the overlay,
 * then shows an alert whose confirm action destroys the object carrying this component.
 */
using System;
using UnityEngine;

namespace Lobby.Match {
    /// <summary>
    /// 奥运赛事——进入房间。
    /// 调用 <see cref="OlympicEnter.Invoke"/> 开始进入赛事。
    /// 
    /// 失败后提醒用户<b>进入失败</b>或<b>网络超时</b>等原因。
    /// 成功后把serverId等相关信息保存，并跳转到比赛场景。
    /// </summary>
    /// <seealso cref="UnityEngine.MonoBehaviour" />
    public class OlympicEnter : MonoBehaviour {
        /// <summary>
        /// 错误
        /// </summary>
        public enum Error {
            /// <summary>
            /// 未指定
            /// </summary>
            NOT_SPECIFIED,

            /// <summary>
            /// 服务器响应失败
            /// </summary>
            RSP_FAILURE,

            /// <summary>
            /// 没有找到指定的资源
            /// </summary>
            NOT_FOUND,

            /// <summary>
            /// 超时（没有将响应返回给我们）
            /// </summary>
            TIMEOUT,

            /// <summary>
            /// 配置中的根末尾丢失
            /// </summary>
            CONFIG_ROOT_MISSING,

            /// <summary>
            /// 服务端拒绝进入房间
            /// </summary>
            ENTER_ROOM_FAILED,

            /// <summary>
            /// 指定的比赛动态数据丢失
            /// </summary>
            VOLATILE_MISSING,
        }

        /// <summary>
        /// Prepended to log lines here and inside the nested Adapter, which reads this private
        /// constant of the enclosing class.
        /// </summary>
        private const string LOG_PREFIX = "Olympic, Enter: ";

        /// <summary>
        /// 调用后开始进入比赛房间流程，并显示进入房间的提示（<see cref="UI.ShowLoading"/>）。
        /// </summary>
        /// <param name="match">要进入的比赛（特指<see cref="Config.Match.MatchItem" />）</param>
        /// <param name="volatileSpecified">比赛的动态数据，用于发起进入比赛的请求。如果不指定将从配置中读取。</param>
        public void Invoke(Config.Match.MatchItem match, Olympic.Volatile volatileSpecified = null) {
            // A null match only writes a log line; no overlay is shown, no alert is raised and the
            // component is not destroyed.
            if (match != null) {
                UI.ShowLoading();

                // Any early return after this point goes through OnFailure, which clears the
                // overlay that was just shown.
                var configMatch = ConfigProvider.Instance.GetConfig<Config.Match.Root>();

                if (configMatch == null) {
                    Logger.Log(LOG_PREFIX + "Match config root NOT FOUND.");
                    OnFailure(Error.CONFIG_ROOT_MISSING);
                    return;
                }

                // The match id saved to LocalStorage comes from the global Olympic settings, not
                // from the match item; the item only supplies the series id.
                var matchId = configMatch.OlympicSettings.OverallMatchId.Value;

                Olympic.Volatile volatileToEnter;

                // A volatile passed in by the caller is used as is, without the lookup, so its
                // GameID must already be current.
                if (volatileSpecified == null) {
                    volatileToEnter = Olympic.VolatileProvider.Get(match.SeriesId.Value);

                    if (volatileToEnter == null) {
                        Logger.Log(LOG_PREFIX + "Volatile for match {0} NOT FOUND.", match.SeriesId.Value);
                        OnFailure(Error.VOLATILE_MISSING);
                        return;
                    }
                }
                else {
                    volatileToEnter = volatileSpecified;
                }

                Logger.Log(LOG_PREFIX + "Requesting starting game");

                // Steps are chained through callbacks: start-game succeeds, enter-room is sent
                // from inside that callback, and only its success reaches OnSuccess. Both stages
                // report errors to the same OnFailure.
                Adapter.StartGame(
                    match.SeriesId.Value,
                    volatileToEnter.GameID,
                    (server, ticketArray, ticketLen) => {
                        Logger.Log(LOG_PREFIX + "Requesting entering room");

                        Adapter.EnterRoom(server, ticketArray, ticketLen,
                            message => { OnSuccess(message, server, matchId); },
                            OnFailure
                            );
                    },
                    OnFailure
                    );
            }
            else {
                Logger.Log(LOG_PREFIX + "Match is not specified");
            }
        }

        /// <summary>
        /// Used when the caller already has the scene, server and room ids. No loading overlay is
        /// shown. The caller's onFinally runs only after enter-room replies, so it does not run on
        /// the two early returns for missing config or volatile data.
        /// </summary>
        public void InvokeReEnter(int sceneId, int serverId, int roomId, Config.Match.MatchItem match, Action onFinally) {
            var configMatch = ConfigProvider.Instance.GetConfig<Config.Match.Root>();

            if (configMatch == null) {
                Logger.Log(LOG_PREFIX + "Match config root NOT FOUND.");
                OnFailure(Error.CONFIG_ROOT_MISSING);
                return;
            }

            var matchId = configMatch.OlympicSettings.OverallMatchId.Value;
            var seriesId = match.SeriesId.Value;
            var volatileToEnter = Olympic.VolatileProvider.Get(seriesId);

            if (volatileToEnter == null) {
                Logger.Log(LOG_PREFIX + "Volatile for match {0} NOT FOUND.", seriesId);
                OnFailure(Error.VOLATILE_MISSING);
                return;
            }

            // Server info is built from the arguments, and the game id is taken from the series'
            // current volatile entry.
            TSDKMessage.CTSvrInfo server;
            server.iSceneId = sceneId;
            server.iServerId = serverId;
            server.iRoomId = roomId;
            server.iSeriesId = seriesId;
            server.iGameId = volatileToEnter.GameID;

            // An empty ticket with length zero is sent because this path has no start-game reply
            // to take one from.
            Adapter.EnterRoom(server, new byte[0], 0,
                message => {
                    // onFinally runs before the scene load or the failure alert, so the caller's
                    // cleanup is done before either takes over.
                    onFinally();
                    OnSuccess(message, server, matchId);
                },
                (err, errNo) => {
                    onFinally();
                    OnFailure(err, errNo);
                }
                );
        }

        /// <summary>
        /// OnFinally comes first and removes the enter-room failure handler, so a late failure
        /// message cannot raise an alert after the scene has started loading.
        /// </summary>
        private void OnSuccess(TSDKMessage.T2UMsgEnterRoom message, TSDKMessage.CTSvrInfo server, int matchId) {
            OnFinally();

            Logger.Log("Callback_Success - Server: " + server + ", Msg result: " + message.dwResultID);

            LocalStorage.RoomType = ROOM_TYPE.OLYMPIC_MATCH;
            LocalStorage.MatchID = matchId;
            LocalStorage.SeriesID = server.iSeriesId;
            // The scene id is signed in the server info, but LocalStorage stores it unsigned.
            LocalStorage.SceneId = (uint)server.iSceneId;
            LocalStorage.PlayerId = message.iPlayerID;
            // The server sends this as an integer flag, and only the value 1 counts as already in
            // game.
            LocalStorage.IsInGame = message.isInGame == 1;

            // Goto game scene
            Application.LoadLevel("NewMainGame");
        }

        /// <summary>
        /// The prompt is chosen in this order: a known server errNo first, then TIMEOUT, which
        /// replaces any errNo prompt, then a generic text. For example, RSP_FAILURE (enum value 1)
        /// with errNo 42 shows the generic text followed by "(1.42)". CONFIG_ROOT_MISSING with no
        /// errNo shows "(4)".
        /// </summary>
        private void OnFailure(Error err, int? errNo = null) {
            OnFinally();
            UI.ClearLoading();

            string prompt = null;

            if (errNo.HasValue) {
                switch (errNo.Value) {
                    // Only these two server codes get a dedicated prompt; every other code falls
                    // through to the generic text below.
                    case 16606:
                        prompt = "您报名的比赛已经开始了，请报名下一场吧！";
                        break;
                    case 16613:
                        prompt = "您报名的比赛未能开赛，报名费退给你了，继续报名下一场吧！";
                        break;
                }
            }

            if (err == Error.TIMEOUT) {
                prompt = "网络超时，请稍后再试。";
            }

            if (prompt == null) {
                prompt = "进入房间失败，请稍后再试。";
                if (!errNo.HasValue) {
                    prompt += string.Format("({0})", (int)err);
                }
                else {
                    prompt += string.Format("({0}.{1})", (int)err, errNo.Value);
                }
            }

            // The alert's confirm callback destroys the host object, so this component lives until
            // the user dismisses the failure alert.
            Alert.ShowAlert(prompt, () => {
                DoDestroy();
            }, null, AlertType.NORMAL);
        }

        /// <summary>
        /// Removes the handlers for these two message types. Both success and failure paths call
        /// it, so no stale enter-room callback stays registered.
        /// </summary>
        private void OnFinally() {
            // Cleanup
            TSDKWrapper.Instance.UnRegisterMessageHandler(global::TSDKMessage.TSDKToUnity.RspEnterRoomFailed);
            TSDKWrapper.Instance.UnRegisterMessageHandler(global::TSDKMessage.TSDKToUnity.RspQuickGame);
        }

        private void DoDestroy() {
            // Destroys whichever OlympicEnter FindObjectOfType returns first. That is this
            // instance when only one exists.
            var instance = FindObjectOfType<OlympicEnter>();
            if (instance != null) {
                Destroy(instance.gameObject);
            }
        }

        private static class UI {
            public static void ShowLoading() {
                var uiRoot = FindObjectOfType<UIRoot>();
                var loading = uiRoot.gameObject.GetComponentInChildren<EnterRoomLoading>();

                // The overlay is created only if none is found under the UIRoot, so repeated calls
                // do not stack copies.
                if (!loading) {
                    var prefab = Resources.Load("Prefabs/Prefabs_effects/EnterRoomLoading") as GameObject;
                    var obj = NGUITools.AddChild(uiRoot.transform.gameObject, prefab);

                    // Setup anchor
                    // This will not work well in complex screen layout (where other controls are in the UIRoot)
                    var mask = obj.transform.Find("Mask").gameObject.GetComponent<UISprite>();
                    // Anchoring the mask to the UIRoot with zero offsets stretches it over the
                    // whole root.
                    mask.SetAnchor(uiRoot.gameObject, 0, 0, 0, 0);

                    var prompt = obj.transform.Find("Content/Text").gameObject.GetComponent<UILabel>();
                    prompt.text = "正在进入比赛，请稍候…";
                }
            }

            public static void ClearLoading() {
                var uiRoot = FindObjectOfType<UIRoot>();
                var loading = uiRoot.gameObject.GetComponentInChildren<EnterRoomLoading>();

                if (loading) {
                    Destroy(loading.gameObject);
                }
            }
        }

        private static class Adapter {
            /// <summary>
            /// Sent as shLifeStyle in every enter-room request built below.
            /// </summary>
            const int LIFESTYLE_OLYMPIC_MATCH = 3;

            public static void GetGameId(int matchId, int seriesId, Action<int> success, Action<Error, int?> failure) {
                // The handler is registered before the request is sent, so a fast reply cannot
                // arrive with no handler in place.
                TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.RspFetchSeriesList>(global::TSDKMessage.TSDKToUnity.OnNotifyMatchSeries, true, (ILen, message) => {
                    if (message.nResultID == 0) {
                        // Find matched series item with our seriesId
                        for (var i = 0; i < message.nSeriesListLen; i++) {
                            var series = message.astSeriesList[i];
                            if (series.iId == seriesId) {
                                var id = message.astSeriesList[i].stCurGame.iId;
                                success(id);
                                return;
                            }
                        }
                        // Series information not found
                        failure(Error.NOT_FOUND, null);
                    }
                    else {
                        Logger.Log("Olympic, Enter: Series List Failure ({0})", message.nResultID);
                        failure(Error.RSP_FAILURE, message.nResultID);
                    }
                });

                var request = new TSDKMessage.ReqFetchSeriesList {
                    cmdId = (int)TSDKMessage.UnityToTSDK.ReqFetchMatchSeriesConfig,
                    iSeriesId = 0,
                    nMatchId = matchId
                };

                TSDKWrapper.Instance.OnTSDKMessage(request);
            }

            public static void StartGame(int seriesId, int gameId, Action<TSDKMessage.CTSvrInfo, byte[], int> success, Action<Error, int?> failure) {
                // The trailing 5 is the time limit in seconds. If no reply arrives in time,
                // failure gets TIMEOUT, which OnFailure turns into the network-timeout prompt.
                TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.RspStartGame>(global::TSDKMessage.TSDKToUnity.OnNotifyStartMatchGame, (ILen, message) => {
                    if (message.nResultID == 0) {
                        var server = message.stSvrInfo;
                        Logger.Log("Olympic, Enter: Start game {0} with ticket {1}", server, message.szTicketKey.ToString());
                        success(server, message.szTicketKey, message.nTicketKeyLen);
                    }
                    else {
                        Logger.Log("Olympic, Enter: Start Game Failure ({0})", message.nResultID);
                        failure(Error.RSP_FAILURE, message.nResultID);
                    }
                }, () => {
                    // Call time out
                    failure(Error.TIMEOUT, null);
                }, 5);
                var request = new TSDKMessage.ReqStartGame {
                    cmdId = (int)TSDKMessage.UnityToTSDK.ReqStartMatchGame,
                    nSeriesId = seriesId,
                    nGameId = gameId
                };
                TSDKWrapper.Instance.OnTSDKMessage(request);
            }

            public static void EnterRoom(TSDKMessage.CTSvrInfo server, byte[] ticketArray, int ticketLen, Action<TSDKMessage.T2UMsgEnterRoom> success, Action<Error, int?> failure) {
                TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgEnterRoom>(TSDKMessage.TSDKToUnity.RspEnterRoomSuccess, true, (ILen, message) => {
                    Logger.Log(LOG_PREFIX + "Enter Room Success");
                    success(message);
                });
                TSDKWrapper.Instance.RegisterMessageHandler(TSDKMessage.TSDKToUnity.RspEnterRoomFailed, true, () => {
                    Logger.Log(LOG_PREFIX + "Enter Room Failed");
                    failure(Error.ENTER_ROOM_FAILED, null);
                });

                // Server and room ids are narrowed to short and the scene id to uint to fit the
                // request fields. The ticket always goes in a fresh 1024-byte buffer.
                var request = new TSDKMessage.U2TMsgEnterRoom {
                    cmdId = (int)TSDKMessage.UnityToTSDK.EnterRoom,              
                    shSvrID = (short)server.iServerId,       
                    shRoomID = (short)server.iRoomId,        
                    unSceneID = (uint)server.iSceneId,	
                    shLifeStyle = LIFESTYLE_OLYMPIC_MATCH,
                    szTicketKey = new byte[1024],
                };

                // The whole array is copied, so ticketArray must not be longer than 1024 bytes.
                // nTicketKeyLen, not the array length, tells the receiver how many bytes count.
                for (var i = 0; i < ticketArray.Length; i++) {
                    request.szTicketKey[i] = ticketArray[i];
                }
                request.nTicketKeyLen = ticketLen;

                TSDKWrapper.Instance.OnTSDKMessage(request);
            }
        }
    }
}
