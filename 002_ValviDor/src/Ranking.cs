/*
 * Shows the friends ranking as a scrollable NGUI list, pages it from the server through pull
 * gestures, and lets the player give beans to ranked friends. Start renders any cached
 * LocalStorage.RankingList, may request a fresh page, and arms a 30-minute auto reset.
 * RequestFlushRanking sends a page request; OnReceiveRankingData parses the reply into
 * LocalStorage through Adapter and Hotfix, rebuilds the rows in ReloadRanking, and then asks which
 * friends can still receive beans. Update measures how far the list is pulled past either end to
 * fade the hint labels, and OnDragFinished turns a long enough pull into an UP or DOWN page
 * request. LocalStorage holds the shared state: the list, its MetaData, the donor info, and the
 * membership flags that the Flush handlers paint onto the player's own row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TSDKMessage;

/// <summary>
/// Expects child objects named UpFlush, DownFlush and Fail Sign, and loads its scroll, row, font
/// and invite prefabs from Resources at runtime.
/// </summary>
public class Ranking : MonoBehaviour
{

    /// <summary>
    /// 30 * 60 = 1800 seconds. Each page request re-arms this timer, so a reset fires only after 30
    /// minutes with no request.
    /// </summary>
    private const float AUTO_FLUSH_PERIOD = 30.0f * 60;
    /// <summary>
    /// RESET asks the server for its default page (start index -1). UP and DOWN page backwards or
    /// forwards from the current page's start.
    /// </summary>
    private enum FlushType
    {
        RESET = 0,
        UP = 1,
        DOWN = 2
    };
    /// <summary>
    /// One ranking row as parsed by Adapter.ParseTSDKRankingExtended; the list of these lives in
    /// LocalStorage.RankingList.
    /// </summary>
    public struct Item
    {
        public uint Uin;
        public string Name;
        public int Rank;
        public int Value;
        /// <summary>
        /// Already carries a trailing size segment for QQ or WeChat accounts, added by the parser.
        /// </summary>
        public string AvatarURL;
        public PlayerType Type;
        public TSDKPlatform Account;
        public string OpenID;
        /// <summary>
        /// Flag bytes that VIPfromIndentBytes reads bit by bit for the VIP, super VIP and
        /// game-center marks.
        /// </summary>
        public byte[] szabyIndent;
    };
    /// <summary>
    /// Server-side position of the fetched page. nNodeNum is the total entry count and nMyRank the
    /// player's rank; ReloadRanking uses all four values to pick the initial scroll position.
    /// </summary>
    public struct MetaData
    {
        public int nNodeNum;
        public int nMyRank;
        public int nRankingStart;
        public int nRankingEnd;
    };
    private UILabel upFlush;
    private UILabel downFlush;
    private Transform failSign;
    /// <summary>
    /// Local Y of the freshly built scroll. Pull offsets in Update, SetActiveRow and
    /// CalculateFlushOffset are measured from this value.
    /// </summary>
    private float rankingOriginY;
    /// <summary>
    /// True from drag start until the scroll view stops moving; Update measures pulls only while it
    /// is set.
    /// </summary>
    private bool rankingMoving;
    private Transform rankingScroll;
    private Transform uiGrid;
    /// <summary>
    /// Pull distance beyond FLUSH_START_OFFSET. A positive value at drag end triggers a page
    /// request.
    /// </summary>
    private float currentFlushOffset;
    private UILabel currentFlush;
    /// <summary>
    /// Number of rows that fit in the panel's clip height. It can be fractional, for example 600 /
    /// 106 ≈ 5.66.
    /// </summary>
    private float rankingVolume;
    /// <summary>
    /// Rank to bring toward the centre on the next rebuild. 0 means unset, in which case the
    /// player's own rank is used. Once set, it keeps its value across rebuilds.
    /// </summary>
    private int nextRankInMiddle;
    public GameObject loadingPrefab;
    private GameObject loadingSign;
    /// <summary>
    /// Maps each non-self row's Uin to its give button so ResetBeanButton can update it. It is
    /// cleared whenever the scroll is rebuilt.
    /// </summary>
    private Dictionary<uint, Transform> beanButtons = new Dictionary<uint, Transform>();
    /// <summary>
    /// The player's own row from the last rebuild. The membership Flush handlers restyle only this
    /// row.
    /// </summary>
    private Transform myselfRank;

    /// <summary>
    /// Row height used both to turn the clip height into a row count and to turn row counts into
    /// scroll offsets.
    /// </summary>
    private const float CELL_HEIGHT = 106.0f;
    /// <summary>
    /// A pull must pass this many units beyond either end before the hint starts to fade in.
    /// </summary>
    private const float FLUSH_START_OFFSET = 30f;
    /// <summary>
    /// Extra pull over which the hint fades from 0 to 1. Beyond it, Update pushes the list back so
    /// the overshoot stops growing.
    /// </summary>
    private const float MAX_OFFSET_DELTA = 10f;

    /// <summary>
    /// Cached rows are drawn first so the list is visible at once. A server refresh follows only
    /// when LocalStorage.RankingShouldFlush is set, and the flag is cleared so the next Start skips
    /// the refresh.
    /// </summary>
    public void Start()
    {
        upFlush = transform.Find("UpFlush").GetComponent<UILabel>();
        downFlush = transform.Find("DownFlush").GetComponent<UILabel>();
        failSign = transform.Find("Fail Sign");
        ResetStateDisplay();
        Logger.Log(String.Format("Ranking, should flush: list count = {0}", LocalStorage.RankingList.Count));
        if (LocalStorage.RankingList != null && LocalStorage.RankingList.Count > 0)
        {
            ReloadRanking();
        }
        Logger.Log(String.Format("Ranking, should flush: {0}", LocalStorage.RankingShouldFlush));
        if (LocalStorage.RankingShouldFlush)
        {
            RequestResetRanking();
            LocalStorage.RankingShouldFlush = false;
        }
        // The fail sign works as a retry button: it hides itself and starts a fresh reset request.
        UIButton failButton = failSign.GetComponent<UIButton>();
        failButton.onClick.Add(new EventDelegate(delegate()
        {
            failButton.gameObject.SetActive(false);
            RequestResetRanking();
        }));
        // Periodic reset; RequestFlushRanking cancels and re-arms this timer on every request.
        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);
        // Removing a friend changes the ranking contents, so the whole list is fetched again.
        FriendManager.Instance.Events.OnRemoveFriend += RequestResetRanking;
    }

    /// <summary>
    /// Membership change events restyle the player's own row only while this panel is enabled.
    /// </summary>
    void OnEnable()
    {
        LocalStorage.QQVipReplied += FlushMYQQVipStatus;
        LocalStorage.WXMemberStatusNotify += FlushMYWXMemberIcon;
        LocalStorage.SQMemberStatusNotify += FlushMYSQMemberIcon;
    }

    void OnDisable()
    {
        LocalStorage.QQVipReplied -= FlushMYQQVipStatus;
        LocalStorage.WXMemberStatusNotify -= FlushMYWXMemberIcon;
        LocalStorage.SQMemberStatusNotify -= FlushMYSQMemberIcon;
    }

    void OnDestroy()
    {
        // Looks the manager up in the scene, and the unsubscribe is skipped when no FriendManager
        // is found.
        FriendManager fm = UnityEngine.Object.FindObjectOfType<FriendManager>();
        if (fm != null)
        {
            fm.Events.OnRemoveFriend -= RequestResetRanking;
        }
        // Stops the pending auto reset so it does not fire on a destroyed component.
        CancelInvoke("RequestResetRanking");
    }

    /// <summary>
    /// Paints the player's own QQ mark. Super VIP takes precedence over VIP, and neither hides the
    /// mark. Nothing changes while the VIP setting is disabled in config.
    /// </summary>
    private void FlushMYQQVipStatus()
    {
        bool isVipStatus = LocalStorage.VipStatus.Value.isQQVip;
        bool isSuperVipStatus = LocalStorage.VipStatus.Value.isSuperVip;
        if (!ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled)
        {
            return;
        }

        if (myselfRank != null)
        {
            Logger.Log("QQVIP Flush myself,V " + isVipStatus + ",SV " + isSuperVipStatus);
            Transform myState = myselfRank.Find("Background/Face/VIPMark");
            if (isSuperVipStatus)
            {
                Logger.Log("QQVIP Flush rank SVIP");
                if (myState != null)
                    PrivillageAvatar.Attach(myState.gameObject, "QQSVIPIcon_rank", new Vector3(24.8f, -18.9f, 0f), 10);
            }
            else if (isVipStatus)
            {
                Logger.Log("QQVIP Flush rank VIP");
                if (myState != null)
                    PrivillageAvatar.Attach(myState.gameObject, "QQVIPIcon_rank", new Vector3(25.0f, -21.7f, 0f), 10);
            }
            else
            {
                myState.gameObject.SetActive(false);
                Logger.Log("QQVIP Flush rank NADA");
            }
        }
    }

    /// <summary>
    /// Shows the WeChat member mark on the player's own row when the member flag and the config
    /// setting are both on; otherwise the mark is hidden.
    /// </summary>
    private void FlushMYWXMemberIcon()
    {
        bool ShowProVip = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;
        if (myselfRank != null)
        {
            Transform myState = myselfRank.Find("Background/Face/VIPMark");
            if (LocalStorage.WXMemberStatus && ShowProVip)
            {
                PrivillageAvatar.Attach(myState.gameObject, "WX_avatar", new Vector3(29f, -24f), 10);
            }
            else
            {
                myState.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same as the WeChat handler, but for the SQ member flag and icon.
    /// </summary>
    private void FlushMYSQMemberIcon()
    {
        Logger.Log("SQMember Flush my avatar in Rank");
        bool ShowProVip = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;
        if (myselfRank != null)
        {
            Transform myState = myselfRank.Find("Background/Face/VIPMark");
            if (LocalStorage.SQMemberStatus && ShowProVip)
            {
                PrivillageAvatar.Attach(myState.gameObject, "SQ_avatar_rank", new Vector3(29f, -24f), 10);
            }
            else
            {
                myState.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the hint labels to invisible with their default pull texts, removes any loading
    /// spinner created by RequestResetRanking, and hides the fail sign. It runs on every reply,
    /// whether success or failure.
    /// </summary>
    public void ResetStateDisplay()
    {
        upFlush.alpha = 0;
        downFlush.alpha = 0;
        upFlush.text = "下拉获取更多";
        downFlush.text = "上拉获取更多";
        if (loadingSign != null)
        {
            Destroy(loadingSign);
            loadingSign = null;
        }
        if (failSign)
        {
            failSign.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks the donor records in LocalStorage.DonnerInfo. Each record that matches a row's Uin
    /// makes that row's give button visible. A canGive of 0 disables the button and swaps it to the
    /// already-given sprite. Rows with no matching record keep the prefab's state. DonnerInfo must
    /// hold a value, because .Value throws on an empty nullable.
    /// </summary>
    public void ResetBeanButton()
    {
        TSDKMessage.T2UIsGivenDonner isGivenDonner = LocalStorage.DonnerInfo.Value;
        for (var i = 0; i < isGivenDonner.nodeNum; i++)
        {
            var aDonner = isGivenDonner.donnerInfo[i];
            // Uin 0 marks an unused slot and is skipped.
            if (aDonner.uin != 0 && beanButtons.ContainsKey(aDonner.uin))
            {
                var beanButton = beanButtons[aDonner.uin];
                beanButton.gameObject.SetActive(true);
                Logger.Log(string.Format("============{0}===========>>>>>>>>>>>>>>>>>{1}<<<ResetBeanButton", i, aDonner.uin));
                if (aDonner.canGive == 0)
                {
                    beanButton.GetComponent<UIButton>().enabled = false;
                    beanButton.GetComponent<UISprite>().spriteName = "yisongButton";
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole list from LocalStorage.RankingList and LocalStorage.RankingMeta. It
    /// replaces the scroll prefab, creates one row per item, appends an optional invite row, and
    /// scrolls so that nextRankInMiddle is visible.
    /// </summary>
    public void ReloadRanking()
    {
        Logger.Log(String.Format("Ranking, list: start rendering {0} items.", LocalStorage.RankingList.Count));
        rankingScroll = transform.Find("Ranking Scroll");
        if (rankingScroll != null)
        {
            beanButtons.Clear();
            // DestroyImmediate removes the old scroll in this frame, so its rows and name cannot
            // be confused with the new scroll created just below. A deferred Destroy would keep it
            // alive until the frame ends.
            DestroyImmediate(rankingScroll.gameObject);
        }
        GameObject scrollPrefab = (GameObject)Resources.Load("Prefabs/Ranking Scroll");
        rankingScroll = NGUITools.AddChild(gameObject, scrollPrefab).transform;
        rankingScroll.name = "Ranking Scroll";
        uiGrid = rankingScroll.transform.Find("ViewUIGrid");
        rankingScroll.localPosition = new Vector3(0, 0);
        rankingOriginY = rankingScroll.localPosition.y;
        // For example, a clip height of 636 gives 636 / 106 = 6 visible rows.
        rankingVolume = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w / CELL_HEIGHT;
        UIDragScrollView dragScroll = rankingScroll.GetComponent<UIDragScrollView>();
        UIScrollView scrollView = rankingScroll.GetComponent<UIScrollView>();
        // These two handlers bracket the period in which Update measures pull distance.
        scrollView.onDragStarted += delegate()
        {
            rankingMoving = true;
        };
        scrollView.onStoppedMoving += delegate()
        {
            rankingMoving = false;
        };
        scrollView.onDragFinished += OnDragFinished;
        GameObject rowPrefab = (GameObject)Resources.Load("Prefabs/Ranking Row");
        Apollo.ApolloAccountInfo account = new Apollo.ApolloAccountInfo();
        Apollo.IApollo.Instance.GetAccountService().GetRecord(ref account);
        
        UIFont TopRankWhiteClr = Resources.Load<GameObject>("Prefabs/Ranking White").GetComponent<UIFont>();
        
        for (int i = 0; i < LocalStorage.RankingList.Count; i++)
        {
            bool vip = false;
            bool svip = false;
            bool fromGameCenter = false;
            bool sqmember = false;
            bool wxmember = false;
            Logger.Log(String.Format("Ranking, list: rendering entry #{0}.", i));
            // item is declared inside the loop body, so each row's click delegates capture that
            // row's own copy of the struct.
            Item item = LocalStorage.RankingList[i];
            Transform row = NGUITools.AddChild(uiGrid.gameObject, rowPrefab).transform;
            Logger.Log(String.Format("Ranking, list: #{0} Name=\"{1}\", Avatar=\"{2}\".", i, item.Name, item.AvatarURL));
            // Remembers the player's own row for the membership Flush handlers.
            if (LocalStorage.Uin == item.Uin)
            {
                myselfRank = row;
            }

            Transform giveButton = row.Find("Background/GiveButton");
            // Only InGameFriend and AccountFriend rows get a give action; the friend type is
            // passed on to pick the success alert.
            switch (item.Type)
            {
                case PlayerType.InGameFriend:
                    giveButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
                    {
                        RequestGiveDonner(item.Uin, item.OpenID, PlayerType.InGameFriend);
                    }));
                    break;
                case PlayerType.AccountFriend:
                    giveButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
                    {
                        RequestGiveDonner(item.Uin, item.OpenID, PlayerType.AccountFriend);
                    }));
                    break;
                case PlayerType.Myself:
                    break;
                default:
                    break;
            }

            if (item.Type != PlayerType.Myself)
            {
                // Non-self Uins must be unique here, because Dictionary.Add throws on a repeated
                // key. OnReceiveRankingData calls RemoveDuplicate before rebuilding.
                beanButtons.Add(item.Uin, giveButton);
            }
            
            UILabel rank = row.Find("Background/NO.").GetComponent<UILabel>();
            rank.text = item.Rank.ToString();
            // Ranks 1 to 3 (and any lower value) use the white font loaded above.
            if (item.Rank <= 3)
            {
                rank.bitmapFont = TopRankWhiteClr;
            }
            row.Find("Background/NickName").GetComponent<UILabel>().text = item.Name;
            ImageProvider.Instance.SetRemoteImage(row.Find("Background/Face").GetComponent<UITexture>(), item.AvatarURL);

            // On QQ, the player's own flags come from LocalStorage and every other row's flags
            // come from its indent bits; the SQ member mark is read only for QQ accounts. On
            // WeChat, every row, including the player's own, uses the indent bits, and the member
            // mark is read only for WeChat accounts. On any other platform all flags stay false
            // and the mark is hidden.
            if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ)
            {
                if (LocalStorage.Uin == item.Uin)
                {
                    if (LocalStorage.VipStatus.HasValue)
                    {
                        vip = LocalStorage.VipStatus.Value.isQQVip;
                        svip = LocalStorage.VipStatus.Value.isSuperVip;
                    }
                    sqmember = LocalStorage.SQMemberStatus;
                }
                else
                {
                    VIPfromIndentBytes(item.szabyIndent, out vip, out svip, out fromGameCenter);
                    if (item.Account == TSDKPlatform.QQ)
                    {
                        sqmember = fromGameCenter;
                    }
                }
            }
            else if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
            {
                VIPfromIndentBytes(item.szabyIndent, out vip, out svip, out fromGameCenter);
                if (item.Account == TSDKPlatform.WeChat)
                {
                    wxmember = fromGameCenter;
                }
            }

            // Mark precedence: config disabled hides it, then super VIP, VIP, SQ member, WeChat
            // member, otherwise hidden.
            bool ShowProVip = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;
            var mark = row.Find("Background/Face/VIPMark");
            if (mark != null)
            {
                if (!ShowProVip)
                {
                    mark.gameObject.SetActive(false);
                }
                else if (svip)
                {
                    PrivillageAvatar.Attach(mark.gameObject, "QQSVIPIcon_rank", new Vector3(24.8f, -18.9f, 0f), 10);
                }
                else if (vip)
                {
                    PrivillageAvatar.Attach(mark.gameObject, "QQVIPIcon_rank", new Vector3(25.0f, -21.7f, 0f), 10);
                }
                else if (sqmember)
                {
                    PrivillageAvatar.Attach(mark.gameObject, "SQ_avatar_rank", new Vector3(25.0f, -21.7f, 0f), 10);
                }
                else if (wxmember)
                {
                    PrivillageAvatar.Attach(mark.gameObject, "WX_avatar", new Vector3(29f, -24f), 10);
                }
                else
                {
                    mark.gameObject.SetActive(false);
                }
            }
            // A VIP who is also an SQ member already shows the VIP icon on the mark. The
            // game-center label is shown instead, with the name moved up 10 and the score moved
            // down 10 to make room.
            if (ShowProVip)
            {
                if (svip || vip)
                {
                    if (sqmember)
                    {
                        row.Find("Background/NickName").localPosition += new Vector3(0, 10);
                        row.Find("Background/Money").localPosition -= new Vector3(0, 10);
                        row.Find("Background/FromQQGameCenter").gameObject.SetActive(true);
                    }
                }
            }

            // Tapping the avatar opens the personal info panel with the flags computed for this
            // row.
            row.Find("Background/Face").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                Logger.Log("QQVIP RankDetail Info vip = " + vip + ", svip = " + svip);
                Logger.Log(String.Format("Ranking, list: #{0} Type=\"{1}\", Account=\"{2}\".", i, Enum.GetName(typeof(PlayerType), item.Type), Enum.GetName(typeof(TSDKPlatform), item.Account)));
                RankingPersonalInfoWrapper.Instantiate((uint)item.Uin, item.Name, item.AvatarURL, vip, svip, sqmember, item.Type, item.Account);
            }));
            // A value of 0 means no score, so a placeholder text is shown in a smaller font.
            if (item.Value == 0)
            {
                var value = row.Find("Background/Money").GetComponent<UILabel>();
                value.fontSize = 26;
                value.text = "暂无成绩";
            }
            else
            {
                row.Find("Background/Money").GetComponent<UILabel>().text = item.Value.ToString();
            }

            GameObject isGameFriendIcon = row.Find("Background/InGameFriendIcon").gameObject;
            // In-game friends get an extra icon, and the name is narrowed so the two fit side by
            // side.
            if (item.Type == PlayerType.InGameFriend)
            {
                NGUITools.SetActive(isGameFriendIcon, true);
                // 调整名称宽度
                row.Find("Background/NickName").GetComponent<UIWidget>().width = 133;
            }
            else
            {
                NGUITools.SetActive(isGameFriendIcon, false);
            }
        }

        // Donor info from an earlier reply is applied immediately; a fresh reply applies it again
        // through OnReceiveIsGivenDonnerData.
        if (LocalStorage.DonnerInfo != null)
        {
            ResetBeanButton();
        }

        if (IOSFunctionConfig.Enabled("invite"))   // hotfix for AUTH-3502: if no addFriend, don't add another invite button
        {
            GameObject invitePrefab = (GameObject)Resources.Load("Prefabs/Add Row");
            // The invite row is added to the grid after the ranking rows, so it comes last in the
            // list.
            Transform inviteRow = NGUITools.AddChild(uiGrid.gameObject, invitePrefab).transform;
            inviteRow.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                AddQQorWXFriend addFriend = UnityEngine.Object.FindObjectOfType<AddQQorWXFriend>();
                if (addFriend != null)
                {
                    addFriend.CheckInvite();
                }
            }));
        }

        // hotfix for AUTH-540: if ranking is really short, don't move it.
        MetaData meta = LocalStorage.RankingMeta;
        // nNodeNum is the server's total count, so no scroll is needed when every entry fits in
        // the view.
        if (meta.nNodeNum <= rankingVolume)
        {
            return;
        }

        // at this moment, we have at least rankingVolume number of items.

        if (nextRankInMiddle == 0)
        {
            nextRankInMiddle = meta.nMyRank;
        }
        // Hotfix for hdjyb-229: do not move around with my rank on. Instead, move to center.
        float move = 0f;
        // Example with 6 visible rows and a page covering ranks 1–30 of 30 nodes. Target rank 3: 3
        // - 1 = 2 ≤ 3, so no move. Target rank 29: 31 - 29 = 2 ≤ 3, so move to the bottom by (30 +
        // 1 - 6) * 106 = 2650. Target rank 20: centre by (20 + 0.5 - 1 - 3) * 106 = 1749.
        if (nextRankInMiddle - meta.nRankingStart <= rankingVolume / 2.0f)
        {
            // do not move.
            move = 0f;
        }
        else if (meta.nRankingEnd + 1 - nextRankInMiddle <= rankingVolume / 2.0f)
        {
            // move to bottom.
            move = (meta.nNodeNum + 1 - rankingVolume) * CELL_HEIGHT;
        }
        else
        {
            // move to center, not matter sequence are whole or not.
            move = (nextRankInMiddle + 0.5f - meta.nRankingStart - rankingVolume / 2.0f) * CELL_HEIGHT;
        }
        // A positive Y shifts the content up, bringing later rows into view.
        rankingScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, move));
    }

    /// <summary>
    /// BitArray numbers bits from the least significant bit of the first byte. Index 7 is therefore
    /// the top bit of byte 0, index 9 is bit 1 of byte 1, and index 21 is bit 5 of byte 2. The
    /// array must hold at least 3 bytes, or the indexer throws.
    /// </summary>
    public static void VIPfromIndentBytes(byte[] szabyIndent, out bool vip, out bool svip, out bool fromGameCenter)
    {
        BitArray array = new System.Collections.BitArray(szabyIndent);
        vip = array[7];
        svip = array[9];
        fromGameCenter = array[21];
    }

    /// <summary>
    /// While dragging, the hint label's alpha is the pull distance past the threshold divided by
    /// 10. For example, pulling down by 35 gives 35 - 30 = 5 and alpha 0.5. Past 10, the list is
    /// moved back by the excess, so a pull of 45 (offset 15) is pushed back 5. SetActiveRow runs
    /// every frame whether or not a drag is in progress.
    /// </summary>
    public void Update()
    {
        if (rankingMoving)
        {
            CalculateFlushOffset();
            if (currentFlushOffset > 0)
            {
                currentFlush.alpha = currentFlushOffset / MAX_OFFSET_DELTA;
                if (currentFlushOffset > MAX_OFFSET_DELTA)
                {
                    // The sign depends on direction: the up hint pushes back by +excess, the down
                    // hint by -excess. Both move the list toward its origin.
                    float offset = currentFlush == upFlush ? currentFlushOffset - MAX_OFFSET_DELTA : MAX_OFFSET_DELTA - currentFlushOffset;
                    rankingScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, offset));
                }
            }
            else
            {
                currentFlush.alpha = 0;
            }
        }
        SetActiveRow();
    }

    /// <summary>
    /// Enables each row's Background only while the row lies between one cell above the top of the
    /// view and the bottom of the view. Off-screen rows stay in the grid but are not drawn.
    /// </summary>
    private void SetActiveRow()
    {
        if (rankingScroll == null)
        {
            return;
        }
        float positionOffset = rankingScroll.localPosition.y - rankingOriginY;
        float viewHeight = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;
        List<Transform> rows = uiGrid.GetComponent<UIGrid>().GetChildList();
        foreach (Transform row in rows)
        {
            float rowY = row.localPosition.y + positionOffset;
            Transform bg = row.Find("Background");
            if (bg != null)
            {
                bg.gameObject.SetActive((rowY < CELL_HEIGHT) && (rowY > -viewHeight));
            }
        }
    }

    /// <summary>
    /// A negative offset means the list is pulled down past its top, which selects the up hint.
    /// Otherwise the down hint is selected, and when the list is taller than the view the overflow
    /// is subtracted. Example: 40 grid rows * 106 = 4240 in a 636 view gives offset - 30 + 636 -
    /// 4240, which turns positive only after scrolling 3634 + 30 units. The grid count includes the
    /// invite row.
    /// </summary>
    private void CalculateFlushOffset()
    {
        float positionOffset = rankingScroll.localPosition.y - rankingOriginY;
        if (positionOffset < 0)
        {
            currentFlush = upFlush;
            currentFlushOffset = -positionOffset - FLUSH_START_OFFSET;
        }
        else
        {
            currentFlush = downFlush;
            UIGrid grid = uiGrid.GetComponent<UIGrid>();
            // Uses the grid's own cellHeight, not CELL_HEIGHT.
            float listHeight = grid.GetChildList().Count * grid.cellHeight;
            float viewHeight = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;
            if (listHeight <= viewHeight)
            {
                currentFlushOffset = positionOffset - FLUSH_START_OFFSET;
            }
            else
            {
                currentFlushOffset = positionOffset - FLUSH_START_OFFSET + viewHeight - listHeight;
            }
        }
    }

    /// <summary>
    /// Uses the offset from the last Update. Turning off the spring and the scroll view holds the
    /// pulled position while the request runs; EnableDraggingScroll, or the rebuild that replaces
    /// the scroll, restores dragging.
    /// </summary>
    public void OnDragFinished()
    {
        if (currentFlushOffset > 0)
        {
            UIScrollView scrollView = rankingScroll.GetComponent<UIScrollView>();
            scrollView.DisableSpring();
            scrollView.enabled = false;
            currentFlush.text = "正在加载中，请稍后...";
            RequestFlushRanking(currentFlush == upFlush ? FlushType.UP : FlushType.DOWN);
        }
    }

    /// <summary>
    /// Called 2 seconds after a failed page request on a non-empty list. It restores the hint texts
    /// and dragging.
    /// </summary>
    public void EnableDraggingScroll()
    {
        ResetStateDisplay();
        rankingScroll.GetComponent<UIScrollView>().enabled = true;
        SpringPanel sp = this.GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }
    }

    public void OpenPersonInfoPanel(uint uin, string nick, string avatar, bool vip, bool svip)
    {
        RankingPersonalInfoWrapper.Instantiate(uin, nick, avatar, vip, svip, false, PlayerType.NotSpecified, TSDKPlatform.NotSpecified);
    }

    /// <summary>
    /// Shows a loading spinner until ResetStateDisplay removes it on reply, then asks for the
    /// server's default page.
    /// </summary>
    public void RequestResetRanking()
    {
        if (gameObject != null)
        {
            loadingSign = NGUITools.AddChild(gameObject, loadingPrefab);
            loadingSign.transform.localPosition = new Vector3(258, 4, 0);
            RequestFlushRanking(FlushType.RESET);
        }
    }

    private void RequestFlushRanking(FlushType type)
    {
        Logger.Log(String.Format("Ranking, should flush: REQUEST FLUSH RANKING ({0}) triggered.", Enum.GetName(typeof(FlushType), type)));
        // CancelInvoke with no arguments drops every pending Invoke on this component, and the
        // next line re-arms only the auto reset.
        CancelInvoke();
        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);
        // Example with nRankingStart = 31: UP asks from 16, and DOWN asks from 46. An UP start at
        // or below 0 is raised to 1. nextRankInMiddle records the old page's boundary rank so the
        // rebuild scrolls back to it.
        int start = type == FlushType.RESET ? -1 : LocalStorage.RankingMeta.nRankingStart;
        if (type == FlushType.UP)
        {
            nextRankInMiddle = LocalStorage.RankingMeta.nRankingStart;
            start -= 15;
            if (start <= 0)
            {
                start = 1;
            }
        }
        if (type == FlushType.DOWN)
        {
            nextRankInMiddle = LocalStorage.RankingMeta.nRankingEnd;
            start += 15;
        }
        Logger.Log(String.Format("Ranking, should flush: REQUEST FLUSH RANKING tsdk request, startIndex={0}.", start));
        
        // The reply handler is registered before the request is sent, with a 15-second limit after
        // which the failure callback is used.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgRankingListExtended>(TSDKToUnity.OnNotifyRankingExtended, OnReceiveRankingData, OnReceiveRankingDataFailed, 15);
        U2TMsgRequestRankList msg;
        msg.cmdId = (byte)U2TMsgCmd.U2TMSG_REQUEST_QUEUE_LIST;
        msg.rankId = 24300;
        msg.startIndex = start;
        // Each page asks for 30 entries.
        msg.itemNumber = 30;
        TSDKWrapper.Instance.OnTSDKMessage(msg);
        Logger.Log(String.Format("Ranking, should flush: REQUEST FLUSH RANKING ended.", type));
    }

    /// <summary>
    /// A result of 0 is success. The reply replaces the stored list and meta, duplicates are
    /// removed, the rows are rebuilt, and then the bean-giving status of the new rows is requested.
    /// Any other result follows the failure path.
    /// </summary>
    private void OnReceiveRankingData(int ILen, T2UMsgRankingListExtended message)
    {
        if (message.result == 0)
        {
            Logger.Log(String.Format("Ranking, callback: received ranking list with {0} entries.", message.count));
            ResetStateDisplay();
            Adapter.ParseTSDKRankingExtended(message, ref LocalStorage.RankingList, ref LocalStorage.RankingMeta);
            Hotfix.RemoveDuplicate(ref LocalStorage.RankingList);
            ReloadRanking();
            RequestIsGivenDonner(message);
            return ;
        }
        OnReceiveRankingDataFailed();
    }

    /// <summary>
    /// With nothing cached, the retry fail sign is shown. Otherwise the cached rows stay, the
    /// active hint shows a failure text, and dragging returns after 2 seconds. currentFlush is null
    /// until the first drag, so a failed reset before any drag only schedules the re-enable.
    /// </summary>
    private void OnReceiveRankingDataFailed()
    {
        if (LocalStorage.RankingList == null || LocalStorage.RankingList.Count == 0)
        {
            ResetStateDisplay();
            if (failSign != null)
            {
                failSign.gameObject.SetActive(true);
            }
        }
        else
        {
            if (currentFlush != null)
            {
                currentFlush.text = "拉取失败";
            }
            Invoke("EnableDraggingScroll", 2.0f);
        }
    }

    /// <summary>
    /// A result of 0 stores the new donor records and refreshes the give buttons; other results
    /// change nothing.
    /// </summary>
    private void OnReceiveIsGivenDonnerData(int lLen, TSDKMessage.T2UIsGivenDonner message)
    {
        if (message.result == 0)
        {
            LocalStorage.DonnerInfo = null;
            LocalStorage.DonnerInfo = message;
            ResetBeanButton();
        }
    }

    /// <summary>
    /// Refuses when no gives are left today. Otherwise it reports the gift to the common CGI,
    /// updates the local donor copy, and sends the bean-present message. TSDKWrapper.GetBytes is
    /// given fixed buffer sizes of 256 or 512 bytes; the Sketch field is encoded as ASCII.
    /// </summary>
    private void RequestGiveDonner(uint targetUin, string targetOpenId, PlayerType type = PlayerType.AccountFriend)
    {
        TSDKMessage.T2UIsGivenDonner isGivenDonner = LocalStorage.DonnerInfo.Value;
        //我的剩余可送豆次数
        int leftNumInt = isGivenDonner.leftNum;
        if (leftNumInt == 0)
        {
            Alert.ShowAlert("今天已经送过很多豆子了，明天再来吧", delegate() {}, null, AlertType.NORMAL);
            return;
        }
        // 上报CGI
        TSDKMessage.U2TRequestCgiGiveDonner msg = new TSDKMessage.U2TRequestCgiGiveDonner();
        string domain = CGIManager.GetCgiDomain(CGIType.Normal);
        msg.cmdId = (byte)TSDKMessage.U2TMsgCmd.U2TCMD_COMMON_CGI;
        msg.url = TSDKWrapper.GetBytes(domain + "/cgi-bin/CommonMobileCGI/Common_GivenDonner", 256);
        msg.Uin = TSDKWrapper.GetBytes(LocalStorage.Uin.ToString(), 256);
        msg.RevUin = TSDKWrapper.GetBytes(targetUin.ToString(), 256);
        msg.NickName = TSDKWrapper.GetBytes(LocalStorage.NickString, 512);
        msg.Sketch = TSDKWrapper.GetBytes(GetAvatarUrlWithBase64Nickname(), 512, System.Text.Encoding.ASCII);
        TSDKWrapper.Instance.OnTSDKMessage(msg);

        // DonnerInfo holds a struct, so the edited copy must be written back (below) for the new
        // leftNum to be kept. Marking the target with canGive = 0 makes ResetBeanButton show the
        // already-given state at once.
        TSDKMessage.T2UIsGivenDonner givenDoner = LocalStorage.DonnerInfo.Value;
        givenDoner.leftNum -= 1; //我的剩余可送豆次数
        for ( int j = 0; j < givenDoner.nodeNum; j++)
        {
            if (givenDoner.donnerInfo[j].uin == targetUin)
            {
                givenDoner.donnerInfo[j].canGive = 0; //被送人的剩余可送次数
                break;
            }
        }
        LocalStorage.DonnerInfo = givenDoner;
        ResetBeanButton();

        // Only account friends get the follow-up prompt that can send a platform message through
        // NoticeGivenDonner; in-game friends get a plain success alert.
        switch (type)
        {
            case PlayerType.AccountFriend:
                Alert.ShowGiveDonnerAlert(delegate()
                {
                    NoticeGivenDonner(targetUin, targetOpenId);
                });
                break;

            case PlayerType.InGameFriend:
                Alert.ShowAlert("您向游戏好友送豆成功！", delegate() { }, null, AlertType.NORMAL);
                break;
        }
        ValviDor.Report.UserBehavior.GiveBean();

        // The present message carries a fixed 30-slot Uin array with only the first slot used,
        // matching PresentNumber = 1.
        uint[] outUin = new uint[30];
        outUin[0] = (uint)targetUin;
        // On success within 5 seconds, the first GiveBeanInfoList entry for the target Uin is
        // removed. A timeout does nothing.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgPresentBean>(TSDKMessage.TSDKToUnity.OnNotifyGiveDonerForAsk, (int lLen, TSDKMessage.T2UMsgPresentBean message) =>
        {
            if (message.result == 0)
            {
                for (int i = 0; i < LocalStorage.GiveBeanInfoList.Count; i++)
                {
                    if (targetUin == LocalStorage.GiveBeanInfoList[i].uin)
                    {
                        LocalStorage.GiveBeanInfoList.RemoveAt(i);
                        break;
                    }
                }
            } 
        }, () => { }, 5);
        TSDKMessage.U2TMsgPresentDoner msgReq = new TSDKMessage.U2TMsgPresentDoner();
        msgReq.cmdId = (byte)TSDKMessage.U2TMsgCmd.U2TMSG_GIVE_DONER;
        msgReq.Sequence = 0;
        //outUin转换的uin列表
        msgReq.PresentFriendList = outUin;
        //要送人的个数 现在是1
        msgReq.PresentNumber = 1;
        TSDKWrapper.Instance.OnTSDKMessage(msgReq);
    }

    /// <summary>
    /// Builds the Sketch value: the player's avatar URL with the nickname appended in the fragment.
    /// The nickname is Base64 encoded with '+' replaced by '-' and '/' by '_', while '=' padding is
    /// kept. For example, "ab" becomes "YWI=". An avatar URL that UriBuilder cannot parse is
    /// replaced by a placeholder host. Port -1 keeps the port out of the resulting string.
    /// </summary>
    private static string GetAvatarUrlWithBase64Nickname()
    {
        string base64Nickname = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(LocalStorage.NickString));
        base64Nickname = base64Nickname.Replace('+', '-');
        base64Nickname = base64Nickname.Replace('/', '_');
        UriBuilder builder;
        try
        {
            builder = new UriBuilder(LocalStorage.AvatarUrl);
        }
        catch (Exception)
        {
            builder = new UriBuilder("http://avatar.invalid/");
        }
        builder.Fragment = "B6U8NK:" + base64Nickname + ";";
        builder.Port = -1;
        return builder.ToString();
    }

    /// <summary>
    /// Sends the gift notice as a QQ game-friend message when the player is logged in on QQ; any
    /// other platform uses the WeChat game-friend call. Both go to the target's OpenID.
    /// </summary>
    private void NoticeGivenDonner(uint targetUin, string targetOpenId)
    {
        string pfName = "androidqq";
        string msgTitle = "来自" + LocalStorage.NickString + "的礼物";
        Apollo.IApolloSnsService snsService = Apollo.IApollo.Instance.GetService(Apollo.ApolloService.Sns) as Apollo.IApolloSnsService;
        Apollo.ApolloAccountInfo myAccount = LoginManager.GetAccountInfo();
        string linkUrl = string.Format("http://gamecenter.qq.com/gcjump?appid={0}&pf=invite&from={1}&plat=qq&originuin={2}&ADTAG=gameobj.msg_heart", "YOUR_QQ_APP_ID", pfName, myAccount.OpenId);
        if (myAccount.Platform == Apollo.ApolloPlatform.QQ)
        {
            snsService.SendToQQGameFriend(0, targetOpenId, msgTitle, "今天赢了不少豆，送你一些，赶紧来拿！", linkUrl, "http://images.example/m/image/texture/hlsj/huanleshengjiyaoqing.png", string.Empty, "MSG_HEART_SEND", string.Empty);
        }
        else
        {
            snsService.SendToWXGameFriend(targetOpenId, msgTitle, "今天赢了不少豆，送你一些，赶紧来拿！", "YOUR_WX_MEDIA_ID", string.Empty, "MSG_heart_send", string.Empty);
        }
    }

    /// <summary>
    /// Asks which ranked players can still receive beans, using every Uin in the reply except the
    /// player's own. The array has a fixed MAX_FRIEND_NUM length and is filled from the front, and
    /// friendNum tells how many slots are used.
    /// </summary>
    private void RequestIsGivenDonner(TSDKMessage.T2UMsgRankingListExtended message)
    {
        TSDKMessage.U2TIsGivenDonner msg = new TSDKMessage.U2TIsGivenDonner();
        msg.cmdId = (byte)TSDKMessage.U2TMsgCmd.U2TMSG_REQUEST_ACCOUNT_ISGIVEDONNER_LIST;
        msg.friendUin = new uint[(int)TSDKMessage.Constant.MAX_FRIEND_NUM];
        int j = 0;
        for (int i = 0; i < message.count; i++)
        {
            uint uin = message.items[i].uin;
            if (uin != LocalStorage.Uin)
            {
                msg.friendUin[j] = uin;
                j++;
            }
        }
        msg.friendNum = j;
        TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UIsGivenDonner>(TSDKMessage.TSDKToUnity.OnNotifyIsGivenDonner, true, OnReceiveIsGivenDonnerData);
        TSDKWrapper.Instance.OnTSDKMessage(msg);
    }

    /// <summary>
    /// Adapter functions used to isolate the actual interments from main scripts.
    /// </summary>
    private static class Adapter 
    {
        /// <summary>
        /// Extract useful information from TSDKRankingMessage to the ranking structs.
        /// </summary>
        /// <param name="Msg">Raw message received from TSDK (via GCloud).</param>
        /// <param name="List">Ranking list entry.</param>
        /// <param name="Meta">Ranking meta data.</param>
        public static void ParseTSDKRankingExtended(T2UMsgRankingListExtended Msg, ref List<Item> List, ref MetaData Meta)
        {
            Logger.Log(String.Format("Ranking, parsing: Start parsing {0} items from server.", Msg.count));
            // The meta is copied first and the passed list is cleared, so the previous page's rows
            // are dropped even when count is 0.
            Meta.nRankingStart = Msg.nRankingStart;
            Meta.nRankingEnd = Msg.nRankingEnd;
            Meta.nNodeNum = Msg.nNodeNum;
            Meta.nMyRank = Msg.nMyRank;
            List.Clear();
            for (int i = 0; i < Msg.count; i++)
            {
                T2UMsgRankingItemExtended item = Msg.items[i];
                Item entry = new Item();
                entry.Uin = item.uin;
                // Only nicknameLen bytes are decoded, because the nickname buffer is longer than
                // the name itself.
                entry.Name = System.Text.Encoding.UTF8.GetString(item.nickname, 0, item.nicknameLen);
                //  deal with unescaped symbols
                entry.Name = entry.Name.Replace(@"\u0022", "\"").Replace(@"\u005C", "\\").Replace("@<", "<").Replace(@"\u003E",">").Replace(@"\u0027", "'").Replace("&","&");
                entry.Rank = item.rank;
                entry.Value = item.rankValue;
                entry.AvatarURL = System.Text.Encoding.UTF8.GetString(item.avatarUrl, 0, item.avatarUrlLen);
                entry.Type = PlayerType.NotSpecified;
                // The player's own Uin always becomes Myself, whatever its isGameFriend flag.
                if (item.uin == LocalStorage.Uin)
                {
                    entry.Type = PlayerType.Myself;
                }
                else
                {
                    entry.Type = item.isGameFriend != 0 ? PlayerType.InGameFriend : PlayerType.AccountFriend;
                }
                entry.Account = TSDKPlatform.NotSpecified;
                // Account types not handled below stay NotSpecified and get no avatar size
                // segment.
                switch (item.accountType)
                {
                    case TSDKMessage.Constant.TP_WX:
                        entry.Account = TSDKPlatform.WeChat;
                        break;
                    case TSDKMessage.Constant.TP_QQ:
                        entry.Account = TSDKPlatform.QQ;
                        break;
                    case TSDKMessage.Constant.TP_GUEST_ANDROID:
                    case TSDKMessage.Constant.TP_GUEST_IOS:
                        entry.Account = TSDKPlatform.Guest;
                        break;
                }
                entry.OpenID = TSDKWrapper.GetString(item.openId, 0);
                entry.szabyIndent = item.szabyIndent;

                // append image specification
                if (! entry.AvatarURL.EndsWith("/"))
                {
                    entry.AvatarURL += '/';
                }
                // Example: an avatar URL "…/abc" becomes "…/abc/100" for QQ accounts and
                // "…/abc/96" for WeChat accounts. Other accounts get only the trailing slash.
                if (entry.Account == TSDKPlatform.QQ)
                {
                    entry.AvatarURL += "100";
                }
                else if (entry.Account == TSDKPlatform.WeChat)
                {
                    entry.AvatarURL += "96";
                }
                List.Add(entry);
                Logger.Log(String.Format("Ranking, parsing: No.{0} Rank#{1} {2}({3}) {4}, Value={5}", i, item.rank, item.uin, item.accountType, entry.Name, item.rankValue));
            }
            Logger.Log(String.Format("Ranking, parsing: End parsing.", Msg.count));
        }
    }
    /// <summary>
    /// Separate this part out in case I need to remove these one lines of hotfix code.
    /// </summary>
    private static class Hotfix
    {
        /// <summary>
        /// Drops every other row that shares a Uin with an InGameFriend row. Example: [Account uin
        /// 5, InGame uin 5, InGame uin 5] marks indices 0 and 2 and keeps only index 1. Rows whose
        /// Uin has no InGameFriend entry are not touched.
        /// </summary>
        public static void RemoveDuplicate(ref List<Item> List)
        {
            // remove duplicate entries.
            List<int> toRemoves = new List<int>(List.Count); ;
            for (int i = 0; i < List.Count; i++)
            {
                // An already marked InGameFriend row is skipped, so it cannot mark the row that is
                // being kept.
                if (List[i].Type == PlayerType.InGameFriend && !toRemoves.Contains(i))
                {
                    for (int j = 0; j < List.Count; j++)
                    {
                        if (List[j].Uin == List[i].Uin && i != j && !toRemoves.Contains(j))
                        {
                            toRemoves.Add(j);
                        }
                    }
                }
            }
            if (toRemoves.Count > 0)
            {
                Logger.Log(String.Format("Ranking, hotfix: removing {0} duplicate items.", toRemoves.Count));
                // Indices are sorted and removed from the highest down, so earlier indices stay
                // valid. Each index is collected once, and the first InGameFriend row of a Uin
                // stays.
                toRemoves.Sort();
                for (int j = toRemoves.Count - 1; j >= 0; j--)
                {
                    Logger.Log(String.Format("Ranking, hotfix: removing No.{0}.", toRemoves[j]));
                    List.RemoveAt(toRemoves[j]);
                }
            }
        }
    }
}
