/*
 * Drives the match lobby list: it renders either the Challenge or the Olympic match items from the
 * match config into a list prefab under ListScrollContainer, or a no-match tip when the chosen
 * list is empty, and asks the TSDK layer for online counts of the config's Match entries. A
 * coroutine started in Start re-fetches Olympic volatile data at a configured interval and pushes
 * it into the child MatchListZone. That coroutine is stopped on pause or destroy and is rebuilt
 * when the match config file reloads, since the interval may have changed. The static Type field
 * is shared with MatchTypeTab, which flips it and then calls RenderMatches or ReloadConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Config;
using Lobby.Match;
using Olympic;
using MyBag;
using Ver;
using Rules;

namespace Lobby.Match
{
    public class MatchLobbyPanel : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Parent under which the list prefab or the no-match tip is instantiated;
        /// ClearPreviousMatchListZone searches only beneath it.
        /// </summary>
        public GameObject ListScrollContainer;
        /// <summary>
        /// Handed to each new MatchListZone as its ReloadTipText; MatchTypeTab hides it by setting
        /// alpha to 0 before an Olympic reload.
        /// </summary>
        public UILabel ReloadTipLabel;

        private const string LOG_PREFIX = "Match Lobby Panel: ";
        /// <summary>
        /// Seconds between Olympic volatile refreshes, taken from config; null when the setting is
        /// missing or not positive, which makes UpdateOlympicVolatile end on its first pass.
        /// </summary>
        private int? olympicListRefreshInterval = null;
        /// <summary>
        /// Held so the running iterator can be passed to StopCoroutine; each restart replaces it
        /// with a fresh iterator.
        /// </summary>
        private IEnumerator olympicListRefreshCoroutine;
        /// <summary>
        /// Static, so the selected tab outlives panel instances and is shared with MatchTypeTab;
        /// starts as Olympic.
        /// </summary>
        public static MatchType Type = MatchType.Olympic;

        void Awake()
        {
            // Reads the interval before Start launches the coroutine, so the first wait uses the
            // configured value.
            SetOlympicListRefreshInterval();
            AdjustDecorationWidgetsAnchor();
        }
        void Start()
        {
            createRollText();
            // Both subscriptions are removed in OnDestroy so the static events stop calling this
            // panel once it is gone.
            ConfigProvider.OnConfigFileReloaded += this.OnConfigReload;
            MyBag.Data.onRefresh += this.ReRenderOlympicVolatileOnly;
            Logger.Log("Match Lobby Panel: INTERVAL, starting coroutine.");
            // Started even when the interval is null; the coroutine then exits at once.
            olympicListRefreshCoroutine = UpdateOlympicVolatile();
            StartCoroutine(olympicListRefreshCoroutine);
        }
        void OnDestroy()
        {
            ConfigProvider.OnConfigFileReloaded -= this.OnConfigReload;
            MyBag.Data.onRefresh -= this.ReRenderOlympicVolatileOnly;
            Logger.Log("Match Lobby Panel: INTERVAL, stopping coroutine.");
            StopCoroutine(olympicListRefreshCoroutine);
        }
        /// <summary>
        /// Stops the refresh timer while the app is paused and starts a new iterator on resume, so
        /// the interval wait begins again from zero instead of continuing the old one.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Logger.Log("Match Lobby Panel: PAUSED, stopping coroutine.");
                StopCoroutine(olympicListRefreshCoroutine);
            }
            else
            {
                Logger.Log("Match Lobby Panel: RESTORED, restarting coroutine.");
                olympicListRefreshCoroutine = UpdateOlympicVolatile();
                StartCoroutine(olympicListRefreshCoroutine);
            }
        }

        /// <summary>
        /// Loops forever: waits one interval, then, only while Type is Olympic, fetches Olympic
        /// volatile data and updates the child MatchListZone in the callback. With a 30-second
        /// interval the first fetch comes 30 seconds after start, not immediately. The interval is
        /// re-read on each pass, so a null value ends the loop.
        /// </summary>
        private IEnumerator UpdateOlympicVolatile()
        {
            while (true)
            {
                if (olympicListRefreshInterval != null)
                {
                    yield return new WaitForSeconds((float)olympicListRefreshInterval);
                }
                else
                {
                    yield break;
                }

                // The wait still runs on the Challenge tab; only the fetch is skipped, so
                // switching back to Olympic picks up at the next tick.
                if (Type == MatchType.Olympic)
                {
                    Logger.Log("Match Lobby Panel: INTERVAL, refreshing olympic volatile.");
                    VolatileProvider.FetchOlympicVolatile(() =>
                    {
                        // Looked up inside the callback because the list may have been destroyed
                        // or rebuilt while the fetch was pending.
                        var list = GetComponentInChildren<MatchListZone>();
                        if (list != null)
                        {
                            list.UpdateAllVolatile();
                        }
                    }, null);
                }
            }
        }

        public void ShowMyBag()
        {
            MyBag.MyBagPopup.Show(MyBag.MyBagPopup.TabType.Ticket);
        }

        /// <summary>
        /// Requests a fresh download of the match config; the reload event that follows reaches
        /// OnConfigReload, which re-renders the list. Does nothing when the provider has no
        /// instance.
        /// </summary>
        public void ReloadConfig()
        {
            if (ConfigProvider.Instance != null)
            {
                var entry = ConfigProvider.Instance.GetEntry<Config.Match.Root>();
                ConfigProvider.Instance.DownloadConfig(entry);
            }
        }
        /// <summary>
        /// Reacts only to the match config entry, matched by both file name and StuffID; reloads of
        /// other files are ignored.
        /// </summary>
        private void OnConfigReload(string filename, ushort stuffID)
        {
            var entry = ConfigProvider.Instance.GetEntry<Config.Match.Root>();
            if (filename == entry.FileName && stuffID == entry.StuffID)
            {
                Logger.Log("Match Lobby Panel: INTERVAL, VALUE updated, stopping coroutine.");
                // Re-reads the interval before restarting, so the new coroutine uses the new
                // value; if it is now null the coroutine stays stopped.
                SetOlympicListRefreshInterval();
                StopCoroutine(olympicListRefreshCoroutine);
                if (olympicListRefreshInterval != null)
                {
                    Logger.Log("Match Lobby Panel: INTERVAL, VALUE valid, restarting coroutine.");
                    olympicListRefreshCoroutine = UpdateOlympicVolatile();
                    StartCoroutine(olympicListRefreshCoroutine);
                }

                if (Type == MatchType.Challenge)
                {
                    RenderMatches();
                }
                else if (Type == MatchType.Olympic)
                {
                    // Olympic rows need volatile data, so rendering waits for the fetch; the check
                    // on this skips rendering if the panel was destroyed before the callback ran.
                    VolatileProvider.FetchOlympicVolatile(() =>
                    {
                        if (this != null)
                        {
                            RenderMatches();
                        }
                    }, null);
                }
            }
        }

        /// <summary>
        /// Renders the list for the current Type and then requests online numbers. Any exception,
        /// for example a null config root, is logged and swallowed, leaving whatever was cleared or
        /// built so far.
        /// </summary>
        public void RenderMatches()
        {
            try
            {
                var root = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
                switch (Type)
                {
                    case MatchType.Challenge:
                        this.RenderMatches(root.ChallengeMatch);
                        break;
                    case MatchType.Olympic:
                        this.RenderMatches(root.OlympicMatch);
                        break;
                    // Any other Type renders nothing but still refreshes online numbers.
                    default:
                        break;
                }

                RefreshOnlineNumber();
            }
            catch (System.Exception e)
            {
                Logger.Log("Match Lobby: error on rendering matches ({0})", e.Message);
            }
        }
        /// <summary>
        /// Clears the previous list and tip first, so repeated renders replace the content rather
        /// than stacking it.
        /// </summary>
        private void RenderMatches(IEnumerable<Config.Match.MatchItem> matches)
        {
            this.ClearPreviousMatchListZone();
            if (!this.IsMatchesNull(matches))
            {
                this.CreateAndRenderMatchListScroll(matches);
            }
            else
            {
                this.CreateAndRenderNoMatchTip();
            }
        }
        /// <summary>
        /// True when the sequence has no first element, not only when it is null; a null sequence
        /// throws here and is caught by RenderMatches.
        /// </summary>
        private bool IsMatchesNull(IEnumerable<Config.Match.MatchItem> matches)
        {
            System.Collections.Generic.IEnumerator<Config.Match.MatchItem> iterator = matches.GetEnumerator();
            return !iterator.MoveNext();
        }
        /// <summary>
        /// Removes the first list and the first tip found under the container; Unity destroys them
        /// at the end of the frame.
        /// </summary>
        public void ClearPreviousMatchListZone()
        {
            var previousList = this.ListScrollContainer.GetComponentInChildren<MatchListZone>();
            if (previousList != null)
            {
                Destroy(previousList.gameObject);
            }
            var previousNoMatchTip = this.ListScrollContainer.GetComponentInChildren<MatchListNoMatchTip>();
            if (previousNoMatchTip != null)
            {
                Destroy(previousNoMatchTip.gameObject);
            }
        }

        /// <summary>
        /// Handler for MyBag data refreshes: updates volatile fields of the existing Olympic list
        /// in place without rebuilding it, and does nothing on the Challenge tab or when no list
        /// exists.
        /// </summary>
        private void ReRenderOlympicVolatileOnly()
        {
            if (Type == MatchType.Olympic)
            {
                var list = this.GetComponentInChildren<MatchListZone>();
                if (list != null)
                {
                    list.UpdateAllVolatile();
                }
            }
        }
        /// <summary>
        /// Instantiates the list prefab and wires it back to this panel and the reload tip label
        /// before Render runs, so the list can use both while rendering.
        /// </summary>
        private void CreateAndRenderMatchListScroll(IEnumerable<Config.Match.MatchItem> matches)
        {
            var list = Resources.Load("Prefabs/Lobby/Match/MatchLobbyListScroll") as GameObject;
            var listGO = NGUITools.AddChild(ListScrollContainer.gameObject, list);
            var listComponent = listGO.GetComponent<MatchListZone>();
            listComponent.Panel = this;
            listComponent.ReloadTipText = ReloadTipLabel;
            listComponent.Render(matches);
        }
        private void CreateAndRenderNoMatchTip()
        {
            var tip = Resources.Load("Prefabs/Lobby/Match/MatchLobbyNoMatchTip") as GameObject;
            var tipGO = NGUITools.AddChild(ListScrollContainer.gameObject, tip);
        }
        /// <summary>
        /// Online numbers are requested for root.Match regardless of the selected tab; errors are
        /// logged and swallowed.
        /// </summary>
        private void RefreshOnlineNumber()
        {
            try
            {
                var root = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
                this.RefreshOnlineNumber(root.Match);
            }
            catch (System.Exception e)
            {
                Logger.Log("Match Lobby: error on refreshing online number ({0})", e.Message);
            }
        }
        /// <summary>
        /// Sends one RequestOnlineNumber message per match item, with the item ID narrowed to
        /// short; this class reads no reply.
        /// </summary>
        private void RefreshOnlineNumber(IEnumerable<Config.Match.MatchItem> matches)
        {
            foreach (Config.Match.MatchItem match in matches)
            {
                var OnlineNumberMesssge = new TSDKMessage.U2TMsgOnlineNumber();
                OnlineNumberMesssge.cmdId = (int)TSDKMessage.UnityToTSDK.RequestOnlineNumber;
                OnlineNumberMesssge.shGameID = (short)match.ID;
                TSDKWrapper.Instance.OnTSDKMessage(OnlineNumberMesssge);
            }
        }
        /// <summary>
        /// Creates the scrolling text object as a child named Roll at local y 140; MatchTypeTab
        /// finds it by the path MatchLobbyPanel/Roll under the UI root.
        /// </summary>
        private void createRollText()
        {
            var asset = Resources.Load("Prefabs/MatchRoll") as GameObject;
            var rollObj = NGUITools.AddChild(this.gameObject, asset);
            rollObj.name = "Roll";
            var rollCon = rollObj.AddComponent<RollControl>();
            rollObj.transform.localPosition = new Vector3(0.0f, 140.0f, 0.0f);
        }

        /// <summary>
        /// Terminates any active popups controller, then adds the notice board prefab directly
        /// under the UI root with the name NoticeBoardPanel.
        /// </summary>
        public void createNoticeBoard()
        {
            PopupsController popupsController = PopupsController.Find();
            if (popupsController)
            {
                popupsController.Terminate();
            }

            var pref = Resources.Load("Prefabs/MatchNoticeBoardText") as GameObject;
            var uiRoot = GameObject.FindObjectOfType<UIRoot>();
            var obj = NGUITools.AddChild(uiRoot.transform.gameObject, pref);
            obj.name = "NoticeBoardPanel";
        }

        /// <summary>
        /// Pins the decoration widgets to the screen edges: flag1 to the UI root's left edge and
        /// flag2 to its right edge, each with its top 10 units above the top bar's bottom, and
        /// colorpaper to the root's bottom. Offsets keep each widget's current size; a 120-wide
        /// flag1 gets left 0 and right 120 from the root's left edge.
        /// </summary>
        private void AdjustDecorationWidgetsAnchor()
        {
            var uiRoot = GameObject.FindObjectOfType<UIRoot>().transform;
            var topBar = uiRoot.Find("Container/Top Bar");

            var flag1 = this.transform.Find("flag1").GetComponent<UIWidget>();
            flag1.leftAnchor.Set(uiRoot, 0f, 0f);
            flag1.rightAnchor.Set(uiRoot, 0f, flag1.width);
            flag1.topAnchor.Set(topBar, 0f, 10);
            flag1.bottomAnchor.Set(topBar, 0f, 10 - flag1.height);
            flag1.UpdateAnchors();

            var flag2 = this.transform.Find("flag2").GetComponent<UIWidget>();
            flag2.leftAnchor.Set(uiRoot, 1f, -flag2.width);
            flag2.rightAnchor.Set(uiRoot, 1f, 0f);
            flag2.topAnchor.Set(topBar, 0f, 10);
            flag2.bottomAnchor.Set(topBar, 0f, 10 - flag2.height);
            flag2.UpdateAnchors();

            var colorPaper = this.transform.Find("colorpaper").GetComponent<UIWidget>();
            colorPaper.topAnchor.Set(uiRoot, 0f, colorPaper.height);
            colorPaper.bottomAnchor.Set(uiRoot, 0f, 0f);
            colorPaper.UpdateAnchors();
        }

        /// <summary>
        /// Accepts only a positive SeriesListRefreshInterval; a missing config root, settings block
        /// or value, or a zero or negative value, leaves the interval null.
        /// </summary>
        private void SetOlympicListRefreshInterval()
        {
            var matchRoot = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
            if (matchRoot != null &&
                matchRoot.OlympicSettings != null &&
                matchRoot.OlympicSettings.SeriesListRefreshInterval != null &&
                matchRoot.OlympicSettings.SeriesListRefreshInterval.Value > 0)
            {
                olympicListRefreshInterval = matchRoot.OlympicSettings.SeriesListRefreshInterval.Value;
            }
            else
            {
                olympicListRefreshInterval = null;
            }
        }
    }
}
