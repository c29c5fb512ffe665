/*
 * Fills the ranking tab of the Olympic match details view. SetMatchItem must be called first to
 * set the match. The request is sent when the tab's toggle turns on, and only for a running or
 * finished Olympic match. The reply arrives through a message handler limited to TIMEOUT seconds.
 * It either shows a text in PromptLabel or creates a ranking list prefab inside
 * RankingListZoneContainer, wired to the shared scroll bar. Every failure shows the same text,
 * with the server result code appended when there is one.
 */
using System;
using UnityEngine;

namespace Lobby.Match {
    /// <summary>
    /// 奥运赛事——详情——排行榜。
    /// 使用此对象的有lobby_match和lobby_match_in_progress页面（查看详情按钮 -> “赛事排行榜”标签页）。
    /// </summary>
    public class OlympicRankingPage : MonoBehaviour {
        /// <summary>
        /// 错误
        /// </summary>
        public enum Error {
            /// <summary>
            /// 未指定
            /// </summary>
            NOT_SPECIFIED,

            /// <summary>
            /// 参数错误
            /// </summary>
            PARAMETER_ERROR,

            /// <summary>
            /// 服务器返回结果错误
            /// </summary>
            RSP_FAILURE,
            
            /// <summary>
            /// 请求超时
            /// </summary>
            TIMEOUT,
        }

        private const string LOG_PREFIX = "Olympic, Details, Ranking: ";

        /// <summary>
        /// The request timeout, unit: seconds.
        /// </summary>
        const int TIMEOUT = 10;

        /// <summary>
        /// Bind in inspector.
        /// </summary>
        public UILabel PromptLabel;

        /// <summary>
        /// Bind in inspector.
        /// </summary>
        public GameObject RankingListZoneContainer;

        /// <summary>
        /// Bind in inspector.
        /// </summary>
        public UIToggle ToggleTabButton;

        /// <summary>
        /// Bind in inspector.
        /// </summary>
        public UIScrollBar ScrollBar;

        /// <summary>
        /// Stays null until SetMatchItem is called; OnValueChange treats null as PARAMETER_ERROR.
        /// </summary>
        Config.Match.MatchItem item;

        /// <summary>
        /// Bind in UIToggle. (Invoked immediately after toggle state changed.)
        /// </summary>
        public void OnValueChange() {
            // The toggle also calls this when it turns off. Nothing happens then, so the last list
            // stays until the tab is shown again.
            if (ToggleTabButton.value) {
                // The old list is cleared before any new request, so a failure prompt never
                // appears over stale rankings.
                DestroyExistingListZone();
                if (item != null && item.Type == MatchType.OLYMPIC_MATCH) {
                    // A missing result shows the failure prompt; rankings are requested only when
                    // the status is Running or End.
                    var v = Olympic.VolatileProvider.Get(item.SeriesId.Value);
                    if (v == null) {
                        OnFailure(Error.NOT_SPECIFIED);
                        return;
                    }
                    switch (v.Status) {
                        case Olympic.Status.Running:
                        case Olympic.Status.End:
                            SetPrompt("加载中……");
                            RequestRanking(v);
                            break;
                        default:
                            SetPrompt("比赛尚未开始，请在比赛开始后查看排行榜");
                            break;
                    }
                }
                else {
                    // Covers both a missing item and a match that is not an Olympic match.
                    OnFailure(Error.PARAMETER_ERROR);
                }
            }
        }

        public void SetMatchItem(Config.Match.MatchItem item) {
            this.item = item;
        }

        void RequestRanking(Olympic.Volatile v) {
            // Registered before the request is sent. If no reply arrives within TIMEOUT (10
            // seconds), the timeout prompt is shown instead.
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.RspGameRank>(TSDKMessage.TSDKToUnity.OnNotifyGameRank, (iLen, response) => {
                if (response.nResultID == 0) {
                    if (response.nRankListLen == 0) {
                        SetPrompt("暂无排名");
                    }
                    else {
                        RenderRanking(response);
                    }

                }
                else {
                    Logger.Log(LOG_PREFIX + "Ranking response failure ({0})", response.nResultID);
                    OnFailure(Error.RSP_FAILURE, response.nResultID);
                }
            }, () => {
                // Call timeout
                OnFailure(Error.TIMEOUT);
            }, TIMEOUT);

            var seriesId = item.SeriesId.Value;

            // Asks for entries starting at 0 with a count of 30.
            var request = new TSDKMessage.ReqGameRank {
                cmdId = (int)TSDKMessage.UnityToTSDK.ReqGameRank,
                nSeriesId = seriesId,
                nGameId = v.GameID,
                nStart = 0,
                nCount = 30,
            };

            TSDKWrapper.Instance.OnTSDKMessage(request);
        }

        void RenderRanking(TSDKMessage.RspGameRank response) {
            // The prompt and any list that appeared in the meantime are cleared before the new
            // list is created.
            SetPrompt(string.Empty);
            DestroyExistingListZone();

            var prefab = Resources.Load("Prefabs/Lobby/Match/DetailsOlympicRankingListZone") as GameObject;
            var listZone = NGUITools.AddChild(RankingListZoneContainer.gameObject, prefab);

            // Inject scroll bar
            var listZoneComponent = listZone.GetComponent<UIScrollView>();
            // The prefab's scroll view is linked at runtime to the scroll bar bound to this page.
            listZoneComponent.verticalScrollBar = ScrollBar;

            var renderer = listZone.GetComponent<DetailsOlympicRankingListZone>();
            renderer.Render(response);
        }

        void DestroyExistingListZone() {
            // The true argument also finds inactive lists. Each is deactivated first because
            // Destroy only takes effect at the end of the frame.
            var zones = RankingListZoneContainer.GetComponentsInChildren<DetailsOlympicRankingListZone>(true);
            for (var i = 0; i < zones.Length; i++) {
                zones[i].gameObject.SetActive(false);
                Destroy(zones[i].gameObject);
            }
        }

        void OnFailure(Error err, int? errNo = null) {
            string message;
            // Every error kind maps to the same text. For example, RSP_FAILURE with result 7 shows
            // "暂时不能显示排行榜(7)", and the enum value itself is never displayed.
            switch (err) {
                default:
                    message = "暂时不能显示排行榜";
                    break;
            }
            if (errNo != null) message += string.Format("({0})", errNo.Value);

            SetPrompt(message);
        }

        void SetPrompt(string text = "") {
            PromptLabel.text = text;
        }
    }
}
