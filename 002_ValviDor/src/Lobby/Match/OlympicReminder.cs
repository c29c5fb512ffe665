using System;
using System.Collections;
using UnityEngine;

namespace Lobby.Match {
    /// <summary>
    /// 奥运赛事——提醒。
    /// 全局存在的对象，在比赛开始前提醒用户即将开始。
    /// 提醒样式——窗口中“您报名的XX即将在X分钟后开赛哦！”
    /// 
    /// AWAKE调度一个每5秒的检查协程。逐个检查比赛，死循环。
    /// 如果检查到一个已报名比赛且距离提醒时间点5秒内，调度提醒。
    /// </summary>
    /// <seealso cref="UnityEngine.MonoBehaviour" />
    public class OlympicReminder : MonoBehaviour {
        /// <summary>
        /// Tag prepended to reminder log lines.
        /// </summary>
        private const string LOG_PREFIX = "Olympic, Reminder: ";

        /// <summary>
        /// Checks run every 5 seconds, which also sets the width of the window in which an alert is
        /// raised.
        /// </summary>
        private const int CHECK_INTERVAL = 5;

        /// <summary>
        /// Used both as the refresh period and as seconds per minute when formatting the reminder
        /// time.
        /// </summary>
        private const int REFRESH_INTERVAL = 60;

        private IEnumerator checkCoroutine;

        private IEnumerator refreshCoroutine;

        void Awake() {
            // Schedule a coroutine that checks and schedules new alert
            checkCoroutine = OnIntervalCheck();
            StartCoroutine(checkCoroutine);

            // Schedule another coroutine that refreshes the matches
            refreshCoroutine = OnIntervalRefresh();
            StartCoroutine(refreshCoroutine);
        }

        void OnDestroy() {
            StopAllCoroutines();
        }

        private IEnumerator OnIntervalCheck() {
            // The coroutine's startup time
            var coroutineStarted = DateTime.Now;
                
            // Wait for once and make sure the last updated time is bigger than coroutine's start time
            while (true) {
                // Holds off until the volatile data has been refreshed after this object started,
                // so alerts are never judged against stale start times.
                if (Olympic.VolatileProvider.LastUpdated > coroutineStarted) break;
                yield return new WaitForSeconds(CHECK_INTERVAL);
            }

            // Continue
            while (true) {
                var now = DateTime.Now;
                var mcs = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
                if (mcs != null) {
                    for (var i = 0; i < mcs.OlympicMatch.Length; i++) {
                        var matchItem = mcs.OlympicMatch[i];
                        var v = Olympic.VolatileProvider.Get(matchItem.SeriesId.Value);
                        // Only matches the player has joined and that have not started yet are
                        // considered.
                        if (v != null && v.Joined && v.StartTime > now) {
                            for (var j = 0; j < v.StartSoonAlerts.Length; j++) {
                                var date = v.StartTime.AddSeconds(-v.StartSoonAlerts[j]);
                                var diff = date - now;
                                // A window of 0 to 5 seconds matches the check period, so each
                                // alert point should fire once per pass. Timing jitter could skip
                                // it or fire it twice.
                                if (diff.TotalSeconds >= 0 && diff.TotalSeconds <= CHECK_INTERVAL) {
                                    Logger.Log(LOG_PREFIX + string.Format("Joined Match #{0} detected.", v.seriesId));
                                    Logger.Log(LOG_PREFIX + string.Format("Now: {0}", now.ToString()));
                                    Logger.Log(LOG_PREFIX + string.Format("Start: {0}", v.StartTime.ToString()));
                                    Logger.Log(LOG_PREFIX + string.Format("Alert #{0} at {1} triggered (difference: {2})", j, date.ToString(), diff.ToString()));
                                    // The last entry in StartSoonAlerts is treated as the final
                                    // reminder and triggers the automatic entry.
                                    var isLast = (j + 1) == v.StartSoonAlerts.Length;
                                    ShowReminder(matchItem, v, v.StartSoonAlerts[j], isLast);
                                }
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(CHECK_INTERVAL);
            }
        }

        private void ShowReminder(Config.Match.MatchItem item, Olympic.Volatile v, int secondsBeforeStart, bool isLast) {
            // The residue time until start
            var timeStr = string.Empty;
            // For example, 90 seconds gives "1分钟30秒" and 120 gives "2分钟". A value of 0 yields an
            // empty time string.
            if (secondsBeforeStart >= REFRESH_INTERVAL) {
                timeStr += string.Format("{0}分钟", secondsBeforeStart / REFRESH_INTERVAL);
            }
            if (secondsBeforeStart % REFRESH_INTERVAL > 0) {
                timeStr += string.Format("{0}秒", secondsBeforeStart % REFRESH_INTERVAL);
            }

            var message = string.Format("您报名的[FF5904]{0}[-]即将在[FF5904]{1}[-]后开赛哦！", item.Name, timeStr);

            if (v.Status == Olympic.Status.OpenForEnter && v.Joined) {
                // Append a hint to invite user to enter room
                message += "是否立刻进入比赛房间？";

                // Show special alert (Confirm, Cancel)
                IEnumerator forceEnter = null;
                if (isLast) {
                    // If isLast is true, enter room right before match start (see below)
                    var seconds = (int)(v.StartTime - DateTime.Now).TotalSeconds;
                    // Forced entry is scheduled at half of the time left to the start, so it
                    // happens before the match begins.
                    forceEnter = OnForceEnterJustBeforeStarting(item, v, seconds / 2);
                    StartCoroutine(forceEnter);
                }

                Alert.ShowAlert(message, () => {
                    // ON CONFIRM
                    if (forceEnter != null) StopCoroutine(forceEnter);
                    DoEnter(item, v);
                }, () => {
                    // ON CANCEL
                    // Alert will be automatically destroyed
                }, AlertType.NORMAL);
            }
            else {
                // Show normal alert (OK)
                Alert.ShowAlert(message, () => {
                    // ON OK
                    // Alert will be automatically destroyed
                }, null, AlertType.NORMAL);
            }
        }

        private void DoEnter(Config.Match.MatchItem item, Olympic.Volatile v) {
            var uiRoot = FindObjectOfType<UIRoot>();
            // Go enter
            var enter = NGUITools.AddChild<OlympicEnter>(uiRoot.gameObject);
            enter.Invoke(item, v);
        }

        /// <summary>
        /// If there's an unanswered alert, enter room and remove the unanswered alert anyway.
        /// </summary>
        /// <param name="item">The related match item.</param>
        /// <param name="v">The related match item's volatile info.</param>
        /// <param name="waitTime">The time to wait, Unit: second.</param>
        private IEnumerator OnForceEnterJustBeforeStarting(Config.Match.MatchItem item, Olympic.Volatile v, int waitTime) {
            // If waitTime is zero or negative, the wait returns on the next frame.
            yield return new WaitForSeconds(waitTime);
            // Destroy the alert anyway
            Alert.DestroyInstance();
            // Teleport into room
            DoEnter(item, v);
        }

        private IEnumerator OnIntervalRefresh() {
            while (true) {
                // Refresh is skipped while the match lobby panel exists, because that panel
                // already refreshes the data. This avoids duplicate fetches.
                var panel = FindObjectOfType<MatchLobbyPanel>();                
                // Because we have MatchLobbyPanel to refresh the volatile information
                // While we are currently not in MatchLobbyPanel panel, we refresh manually.
                if (panel == null) {
                    Olympic.VolatileProvider.FetchOlympicVolatile(() => {}, null);
                }

                yield return new WaitForSeconds(REFRESH_INTERVAL);
            }
        }
    }
}
