/*
 * Shows a scrollable friend score ranking and pages it from a server in windows of up to 30
 * entries around the local player's rank. A request goes out through TSDKWrapper. The reply is
 * parsed by Adapter into the shared LocalStorage list and metadata, and Hotfix.RemoveDuplicate
 * prunes repeated Uins from it. ReloadRanking then rebuilds every row and scrolls so the target
 * rank sits near the middle. While the list is dragged, Update measures how far it is pulled past
 * either end, fades in the matching pull label, and OnDragFinished turns a pull past the threshold
 * into an UP or DOWN page request. A full reset also runs at start, after a removed friend, from
 * the failure button, and again 1800 seconds after each request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriednScoreRanking : MonoBehaviour
{

    /// <summary>
    /// One parsed ranking row; Type and Account are derived from raw reply fields, and AvatarURL
    /// already carries any size suffix.
    /// </summary>
    public struct Item
    {
        public uint Uin;
        public string Name;
        public int Rank;
        public int Value;
        public string AvatarURL;
        public PlayerType Type;
        public TSDKPlatform Account;
        public string OpenID;
        public byte[] szabyIndent;
    }

    /// <summary>
    /// Window of ranks in the last reply, from nRankingStart to nRankingEnd with nNodeNum entries,
    /// plus the local player's rank; RequestFlushRanking computes the next page from it.
    /// </summary>
    public struct MetaData
    {
        public int nNodeNum;
        public int nMyRank;
        public int nRankingStart;
        public int nRankingEnd;

    }

    /// <summary>
    /// RESET asks for a window with a start index of -1; UP and DOWN shift the current window by 15
    /// ranks.
    /// </summary>
    private enum FlushType
    {
        RESET,
        UP,
        DOWN
    }
    /// <summary>
    /// Converts raw server ranking replies into Item lists.
    /// </summary>
    static class Adapter
    {
        /// <summary>
        /// Clears the target list and refills it from the first nNodeNum entries of Msg.items,
        /// copying the window fields into Meta first.
        /// </summary>
        public static void ParseTSDKRankingExtended(
            TSDKMessage.T2UMsgScoreRankingListExtended Msg,
            ref List<FriednScoreRanking.Item> List,
            ref FriednScoreRanking.MetaData Meta)
        {
            Logger.Log(string.Format("ScoreRanking, parsing: Start parsing {0} items from server.", Msg.nNodeNum));
            Meta.nRankingStart = Msg.nRankingStart;
            Meta.nRankingEnd = Msg.nRankingEnd;
            Meta.nNodeNum = Msg.nNodeNum;
            Meta.nMyRank = Msg.nMyRank;
            List.Clear();
            for (var i = 0; i < Msg.nNodeNum; ++i)
            {
                TSDKMessage.T2UMsgRankingItemExtended q = Msg.items[i];
                var item = new FriednScoreRanking.Item();
                item.Uin = q.uin;
                item.Name = System.Text.Encoding.UTF8.GetString(q.nickname, 0, q.nicknameLen);
                // Each Replace works on the result of the one before it, turning escaped sequences
                // in the decoded nickname back into characters.
                item.Name = item.Name
                    .Replace("\\u0022", "\"")
                    .Replace("\\u005C", "\\")
                    .Replace("@<", "<")
                    .Replace("\\u003E", ">")
                    .Replace("\\u0027", ",")
                    .Replace("&", "&");
                item.Rank = q.rank;
                item.Value = q.rankValue;
                item.AvatarURL = System.Text.Encoding.UTF8.GetString(q.avatarUrl, 0, q.avatarUrlLen);
                item.Type = PlayerType.NotSpecified;
                // A row whose uin equals the local Uin is marked Myself, whatever its friend flag;
                // every other row is InGameFriend when isGameFriend is nonzero.
                if (q.uin == LocalStorage.Uin)
                {
                    item.Type = PlayerType.Myself;
                }
                else
                {
                    item.Type = q.isGameFriend != 0 ? PlayerType.InGameFriend : PlayerType.NotInGameFriend;
                }
                item.Account = TSDKPlatform.NotSpecified;
                // Account types 3 and 5 both become Guest; any value other than 1, 2, 3 or 5 stays
                // NotSpecified.
                switch (q.accountType)
                {
                    case 1:
                        item.Account = TSDKPlatform.WeChat;
                        break;
                    case 2:
                        item.Account = TSDKPlatform.QQ;
                        break;
                    case 3:
                    case 5:
                        item.Account = TSDKPlatform.Guest;
                        break;
                    default:
                        break;
                }
                item.OpenID = TSDKWrapper.GetString(q.openId);
                item.szabyIndent = q.szabyIndent;
                // The URL always ends up with a trailing slash; only QQ entries then get "100" and
                // WeChat entries "96" after it, so "a/b" becomes "a/b/100" for QQ.
                if (item.AvatarURL.EndsWith("/") == false)
                {
                    item.AvatarURL += '/';
                }
                if (item.Account == TSDKPlatform.QQ)
                {
                    item.AvatarURL += "100";
                }
                else if (item.Account == TSDKPlatform.WeChat)
                {
                    item.AvatarURL += "96";
                }
                List.Add(item);
                Logger.Log(string.Format("ScoreRanking 10010, parsing: No.{0} Rank#{1} {2}({3}) {4}, Value={5}", i, q.rank, q.uin, q.accountType, item.Name, q.rankValue));

            }
            Logger.Log("Ranking, parsing: End parsing.");
        }

    }
    /// <summary>
    /// Seconds before an automatic full reset, rescheduled by every request.
    /// </summary>
    private const float AUTO_FLUSH_PERIOD = 1800.0f;
    private UILabel upFlush;
    private UILabel downFlush;
    /// <summary>
    /// Whichever of upFlush or downFlush the current pull points at; CalculateFlushOffset sets it.
    /// </summary>
    private UILabel currentFlush;
    private Transform failSign;
    /// <summary>
    /// Scroll Y right after the rebuild; offsets from it show how far the list has been dragged.
    /// </summary>
    private float rankingOriginY;
    private bool rankingMoving;
    private Transform rankingScroll;
    private Transform uiGrid;
    /// <summary>
    /// Row pitch used both to work out how many rows fit in view and to turn rank distances into
    /// scroll distances.
    /// </summary>
    private const float CELL_HEIGHT = 106.0f;
    private float currentFlushOffset;
    /// <summary>
    /// Pull distance that must be passed before the pull label starts to appear.
    /// </summary>
    private const float FLUSH_START_OFFSET = 30.0f;
    /// <summary>
    /// Number of rows that fit in the clip region, possibly fractional.
    /// </summary>
    private float rankingVolume;
    /// <summary>
    /// Rank to center after the next rebuild; 0 means use the player's own rank.
    /// </summary>
    private int nextRankInMiddle;
    /// <summary>
    /// Pull beyond the start offset at which the label reaches full alpha and the list is pushed
    /// back; also reused as the nudge for member rows.
    /// </summary>
    private const float MAX_OFFSET_DELTA = 10f;
    Dictionary<uint, Transform> beanButtons = new Dictionary<uint, Transform>();
    /// <summary>
    /// Cached data, if present, is drawn at once so the view is not empty while the reset request
    /// is pending.
    /// </summary>
    public void Start()
    {
        upFlush = transform.Find("UpFlush").GetComponent<UILabel>();
        downFlush = transform.Find("DownFlush").GetComponent<UILabel>();
        failSign = transform.Find("Fail Sign");
        ResetStateDisplay();

        Logger.Log(string.Format("Ranking, should flush: list count = {0}", LocalStorage.FriendScoreRankingList.Count));
        if (LocalStorage.FriendScoreRankingList != null && LocalStorage.FriendScoreRankingList.Count > 0)
        {
            ReloadRanking();
        }//从好友排行内存中取出数据加载在上面没有加载出来的留白中
        Logger.Log(string.Format("Ranking, should flush: {0}", LocalStorage.FriendScoreRankingShouldFlush));
        // A reset is requested regardless of the flag logged above, and the flag is cleared
        // afterwards.
        RequestResetRanking();
        LocalStorage.FriendScoreRankingShouldFlush = false;

        UIButton failButton = failSign.GetComponent<UIButton>();
        // The fail sign works as a retry button: it hides itself and asks again.
        failButton.onClick.Add(new EventDelegate(() => {
            failButton.gameObject.SetActive(false);
            RequestResetRanking();
        }));

        // RequestResetRanking is invoked by name here and in RequestFlushRanking, so renaming it
        // breaks these timers.
        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);

        FriendManager.Instance.Events.OnRemoveFriend += RequestResetRanking;
    }

    private GameObject loadingSign;
    public GameObject loadingPrefab;

    /// <summary>
    /// Status handlers are attached only while enabled, so updates that arrive while the panel is
    /// hidden are not applied to the own row.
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
    /// <summary>
    /// Unsubscribes from friend removal only if a FriendManager is still found in the scene, and
    /// stops the pending automatic reset.
    /// </summary>
    void OnDestroy()
    {
        var instance = GameObject.FindObjectOfType<FriendManager>();
        if (instance != null)
        {
            instance.Events.OnRemoveFriend -= RequestResetRanking;
        }
        CancelInvoke("RequestResetRanking");
    }
    /// <summary>
    /// Row of the local player from the last rebuild; the three member-icon handlers update only
    /// this row.
    /// </summary>
    Transform myselfRank = null;

    /// <summary>
    /// 刷新自己格子右上角QQ会员图标
    /// </summary>
    private void FlushMYQQVipStatus()
    {
        // Super VIP takes priority over VIP; when neither holds, the mark is hidden.
        var vip = LocalStorage.VipStatus.Value.isQQVip;
        var svip = LocalStorage.VipStatus.Value.isSuperVip;

        if (myselfRank != null)
        {
            Logger.Log("QQVIP Flush myself,V "+vip.ToString()+",SV "+svip.ToString());
            Transform vipMark = myselfRank.Find("Background/Face/VIPMark");
            if (svip)
            {
                Logger.Log("QQVIP Flush rank SVIP");
                if (vipMark != null)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "QQSVIPIcon_rank", new Vector3(24.8f, -18.9f, 0), 10);
                }
            }
            else if (vip)
            {
                Logger.Log("QQVIP Flush rank VIP");
                if (vipMark != null)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "QQVIPIcon_rank", new Vector3(25, -21.7f, 0), 10);
                }
            }
            else
            {
                vipMark.gameObject.SetActive(false);
                Logger.Log("QQVIP Flush rank NADA");
            }

        }


    }
    
    /// <summary>
    /// 刷新自己格子右上角是否显示微视VIP图标
    /// </summary>

    private void FlushMYWXMemberIcon() {
        // The member icon is shown only when the status is set and the config VipSetting is
        // enabled; otherwise the mark is hidden.
        var needShowAvater = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;

        if(myselfRank!= null  ) {
            Transform vipMark = myselfRank.Find("Background/Face/VIPMark");
            if(LocalStorage.WXMemberStatus && needShowAvater) {
                PrivillageAvatar.Attach(vipMark.gameObject, "WX_avatar", new Vector3(29, -24), 10);
            }
            else {
                vipMark.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same pattern as the WX handler but with the SQ status and icon.
    /// </summary>
    private void FlushMYSQMemberIcon() {
        Logger.Log("SQMember Flush my avatar in Rank");
        var needShowAvater = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;

        if(myselfRank != null ) {
            Transform vipMark = myselfRank.Find("Background/Face/VIPMark");
            if(LocalStorage.SQMemberStatus && needShowAvater ) {
                PrivillageAvatar.Attach(vipMark.gameObject, "SQ_avatar_rank", new Vector3(29, -24), 10);
            }
            else {
                vipMark.gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Hides both pull labels, restores their prompt texts, and removes the loading and fail
    /// markers; it is called before every rebuild and before dragging is enabled again.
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
    /// Rebuilds the whole list from LocalStorage.FriendScoreRankingList and FriendScoreRankingMeta,
    /// then scrolls so nextRankInMiddle sits near the center.
    /// </summary>
    public void ReloadRanking()
    {
        Logger.Log(string.Format("Ranking, list: start rendering {0} items.", LocalStorage.FriendScoreRankingList.Count));
        rankingScroll = transform.Find("Ranking Scroll");
        if (rankingScroll != null)
        {
            beanButtons.Clear();
            // DestroyImmediate removes the old scroll at once rather than at end of frame, so the
            // new child with the same name is never found beside it.
            DestroyImmediate(rankingScroll.gameObject);
        }

        GameObject Prefab = (GameObject)Resources.Load("Prefabs/Ranking Scroll");
        rankingScroll = NGUITools.AddChild(this.gameObject, Prefab).transform;
        rankingScroll.name = "Ranking Scroll";
        uiGrid = rankingScroll.transform.Find("ViewUIGrid");
        rankingScroll.localPosition = new Vector3(0, 0);
        this.rankingOriginY = rankingScroll.localPosition.y;
        // Example: a clip height of 636 gives 636 / 106 = 6 visible rows.
        this.rankingVolume = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w / CELL_HEIGHT;
        var panel = rankingScroll.GetComponent<UIScrollView>();

        panel.onDragStarted += () =>
        {
            this.rankingMoving = true;
        };
        panel.onStoppedMoving += () =>
        {
            this.rankingMoving = false;
        };
        // A finished drag is what turns a pull past the threshold into a page request.
        panel.onDragFinished += OnDragFinished;

        GameObject RowPrefab = (GameObject)Resources.Load("Prefabs/FriendToRankingRow");
        Apollo.ApolloAccountInfo loginInfo = new Apollo.ApolloAccountInfo();
        UIFont myWhiteFont = Resources.Load<GameObject>("Prefabs/Ranking White").GetComponent<UIFont>();
        bool needShowAvater = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;

        // Member flags start false for each row, so rows on other platforms get no member data.
        for (int i = 0; i < LocalStorage.FriendScoreRankingList.Count; i++)
        {
            var vip = false;
            var svip = false;
            bool indentSqMember = false;
            bool issqmember = false;
            bool iswxsqmember = false;

            Logger.Log(string.Format("Ranking, list: rendering entry #{0}.", i));
            var item = LocalStorage.FriendScoreRankingList[i];
            GameObject RowTemplate = RowPrefab;
            Transform row = NGUITools.AddChild(uiGrid.gameObject, RowTemplate).transform;
            Logger.Log(string.Format("Ranking, list: #{0} Name=\"{1}\", Avatar=\"{2}\".", i, item.Name, item.AvatarURL));


            // The local player's row is stored for the status handlers above.
            if (LocalStorage.Uin == item.Uin)
            {
                myselfRank = row; // 获取自身的排名行，下面会用到:QQ会员的右上角图标
            }

            UILabel no = row.Find("Background/NO.").GetComponent<UILabel>();
            no.text = item.Rank.ToString();
            // Ranks 1 to 3 use the white bitmap font.
            if (item.Rank <= 3)
            {
                no.bitmapFont = myWhiteFont;
            }
            row.Find("Background/NickName").GetComponent<UILabel>().text = item.Name;
            ImageProvider.Instance.SetRemoteImage(
                row.Find("Background/Face").GetComponent<UITexture>(),
                item.AvatarURL
            );


            // On the QQ platform the own row reads the locally stored status, and other rows
            // decode szabyIndent; the SQ flag counts only for QQ accounts.
            if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ)
            {
                if (LocalStorage.Uin == item.Uin)
                {
                    if (LocalStorage.VipStatus != null)
                    {
                        vip = LocalStorage.VipStatus.Value.isQQVip;
                        svip = LocalStorage.VipStatus.Value.isSuperVip;
                        Logger.Log("QQVIP WOW myself,V " + vip.ToString() + ",SV " + svip.ToString());
                    }
                    issqmember = LocalStorage.SQMemberStatus;
                }
                else
                {
                    Ranking.VIPfromIndentBytes(item.szabyIndent, out vip, out svip, out indentSqMember);
                    if (item.Account == TSDKPlatform.QQ)
                    {
                        issqmember = indentSqMember;//只有qq成员才采用该标记
                    }
                }
            }
            else if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
            {
                // On WeChat every row decodes szabyIndent, and the result is used as a WX member
                // flag only for WeChat accounts.
                Ranking.VIPfromIndentBytes(item.szabyIndent, out vip, out svip, out indentSqMember);
                if (item.Account == TSDKPlatform.WeChat)
                {
                    iswxsqmember = indentSqMember;//用作标记判断该成员是否是微信成员
                }
            }//获取VIP成员数据（是否是微加速、QQ会员、微视会员成员）

            var needVipAvater = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().VipSetting.Enabled;
            var vipMark = row.Find("Background/Face/VIPMark");
            // Icon priority is super VIP, then VIP, then SQ member, then WX member; the mark is
            // hidden when the config is off or no flag is set.
            if (vipMark != null)
            {
                if (!needVipAvater)
                {
                    vipMark.gameObject.SetActive(false);
                }
                else if (svip)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "QQSVIPIcon_rank", new Vector3(24.8f, -18.9f, 0), 10);
                }
                else if (vip)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "QQVIPIcon_rank", new Vector3(25, -21.7f, 0), 10);
                }
                else if (issqmember)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "SQ_avatar_rank", new Vector3(25, -21.7f, 0), 10);
                }
                else if (iswxsqmember)
                {
                    PrivillageAvatar.Attach(vipMark.gameObject, "WX_avatar", new Vector3(29, -24), 10);
                }//关于右上角图标的显示，根据数据确定
                else
                {
                    vipMark.gameObject.SetActive(false);
                }
            }
            //进行会员适配
            if (needVipAvater)
            {
                // Only a VIP or super VIP who is also an SQ member gets the shifted nickname and
                // money labels and the FromQQGameCenter marker.
                if (svip || vip)
                {
                    if (issqmember)
                    {
                        //会员则进行会员适配，会员特权图标占用的位置要暂时给裸头腾一下地方
                        row.Find("Background/NickName").localPosition += new Vector3(0, MAX_OFFSET_DELTA);
                        row.Find("Background/Money").localPosition -= new Vector3(0, MAX_OFFSET_DELTA);
                        row.Find("Background/FromQQGameCenter").gameObject.SetActive(true);
                    }
                }
            }
            // vip, svip, issqmember and item are declared inside the loop, so each row's click
            // opens the detail view with that row's own values.
            row.Find("Background/Face").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate ()
            {
                Logger.Log("QQVIP RankDetail Info vip = " + vip + ", svip = " + svip);
                Logger.Log(string.Format("Ranking, list: #{0} Type=\"{1}\", Account=\"{2}\".", i, Enum.GetName(typeof(PlayerType), item.Type), Enum.GetName(typeof(TSDKPlatform), item.Account)));
                RankingPersonalInfoWrapper.Instantiate(item.Uin, item.Name, item.AvatarURL, vip, svip, issqmember, item.Type, item.Account);
            }));
            row.Find("Background/Money").GetComponent<UILabel>().text = item.Value.ToString();
            GameObject FriendIcon = row.Find("Background/InGameFriendIcon").gameObject;
            // In-game friends show the friend icon and get a nickname width of 133.
            if (item.Type == PlayerType.InGameFriend)
            {
                NGUITools.SetActive(FriendIcon, true);
                row.Find("Background/NickName").GetComponent<UIWidget>().width = 133;
            }
            else
            {
                NGUITools.SetActive(FriendIcon, false);
            }

        }


        var meta = LocalStorage.FriendScoreRankingMeta;
        // When every entry fits in view, no scrolling is done.
        if (meta.nNodeNum <= rankingVolume) return;
        // After a reset nextRankInMiddle is 0, so the player's own rank is centered.
        if (nextRankInMiddle == 0)
        {
            nextRankInMiddle = meta.nMyRank;
        }
        // Near the top of the window no offset is used; near the bottom the list scrolls to its
        // end; otherwise the target row is centered. Example: start 11, end 40, 30 nodes, 6
        // visible, target 25 gives (25 + 0.5 - 11 - 3) * 106 = 1219.
        float height = 0;
        if (nextRankInMiddle - meta.nRankingStart <= rankingVolume / 2)
        {
            // do nothing
        }
        else if (meta.nRankingEnd - nextRankInMiddle <= rankingVolume / 2)
        {
            height = (meta.nNodeNum - rankingVolume) * CELL_HEIGHT;
        }
        else
        {
            height = (nextRankInMiddle + 0.5f - meta.nRankingStart - rankingVolume / 2) * CELL_HEIGHT;
        }

        rankingScroll.GetComponent<UIScrollView>().MoveRelative(
                    new Vector3(0, height)
                );
    }

    /// <summary>
    /// While dragging, the pull label's alpha follows the pull distance; past MAX_OFFSET_DELTA the
    /// excess is moved back, which caps how far the list can be pulled.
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
                    // Example for an upward pull: an offset of 20 gives delta 10 and moves the
                    // list back by 10. A downward pull uses the opposite sign.
                    float delta = (currentFlush == upFlush) ? currentFlushOffset - MAX_OFFSET_DELTA : MAX_OFFSET_DELTA - currentFlushOffset;
                    rankingScroll.GetComponent<UIScrollView>().MoveRelative(
                        new Vector3(0, delta)
                    );
                }
            }
            else
            {
                currentFlush.alpha = 0;
            }
        }

        // Runs every frame, even when not dragging, so rows are culled after spring motion too.
        SetActiveRow();
    }

    /// <summary>
    /// Only row backgrounds inside the clipped view stay active: a row is shown when its shifted Y
    /// is below one cell height and above minus the clip height.
    /// </summary>
    private void SetActiveRow()
    {
        if (rankingScroll == null)
        {
            return;
        }
        float BIAS = rankingScroll.localPosition.y - rankingOriginY;
        float CLIP = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;
        foreach (Transform row in uiGrid.GetComponent<UIGrid>().GetChildList())
        {
            var pos = row.localPosition.y + BIAS;
            var background = row.Find("Background");
            if (background != null)
            {
                background.gameObject.SetActive(pos < CELL_HEIGHT && pos > -CLIP);
            }
        }
    }

    /// <summary>
    /// Below the origin the top label is chosen; above it the offset is measured past the bottom
    /// edge of the grid. Example: BIAS -50 gives upFlush with offset 50 - 30 = 20.
    /// </summary>
    private void CalculateFlushOffset()
    {
        float BIAS = rankingScroll.localPosition.y - rankingOriginY;
        if (BIAS < 0)
        {
            currentFlush = upFlush;
            currentFlushOffset = -BIAS - FLUSH_START_OFFSET;
        }
        else
        {
            currentFlush = downFlush;
            UIGrid grid = uiGrid.GetComponent<UIGrid>();
            float gridHeight = grid.GetChildList().Count * grid.cellHeight;
            float clipHeight = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;

            if (gridHeight <= clipHeight)
            {
                currentFlushOffset = BIAS - FLUSH_START_OFFSET;
            }
            else
            {
                // With a taller grid the offset only becomes positive once the list is pulled past
                // its last row: BIAS must exceed gridHeight - clipHeight + 30.
                currentFlushOffset = BIAS - FLUSH_START_OFFSET + clipHeight - gridHeight;
            }
        }
    }

    /// <summary>
    /// Turns a pull past the start offset into a page request and locks the scroll view until the
    /// reply or failure handler enables it again.
    /// </summary>
    public void OnDragFinished()
    {
        if (currentFlushOffset > 0)
        {
            UIScrollView scroll = rankingScroll.GetComponent<UIScrollView>();
            scroll.DisableSpring();
            scroll.enabled = false;
            currentFlush.text = "正在加载中，请稍后...";
            RequestFlushRanking(currentFlush == upFlush ? FlushType.UP : FlushType.DOWN);
        }
    }

    public void EnableDraggingScroll()
    {
        ResetStateDisplay();
        rankingScroll.GetComponent<UIScrollView>().enabled = true;
        var spring = GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.enabled = false;
        }
    }
    
    public void OpenPersonInfoPanel(uint uin, string nick, string avatar, bool vip, bool svip)
    {
        RankingPersonalInfoWrapper.Instantiate(uin, nick, avatar, vip, svip, false, PlayerType.NotSpecified, TSDKPlatform.NotSpecified);
    }

    /// <summary>
    /// Puts up the loading marker before asking for a fresh window.
    /// </summary>
    public void RequestResetRanking()
    {
        if (this.gameObject != null)
        {
            loadingSign = NGUITools.AddChild(this.gameObject, loadingPrefab);
            loadingSign.transform.localPosition = new Vector3(258, 4, 0);

            RequestFlushRanking(FlushType.RESET);
        }
    }



    /// <summary>
    /// Sends one ranking request for 30 entries from startIndex and sets which rank the next
    /// rebuild centers.
    /// </summary>
    private void RequestFlushRanking(FlushType type)
    {
        Logger.Log(string.Format("Ranking, should flush: REQUEST FLUSH RANKING ({0}) triggered.", Enum.GetName(typeof(FlushType), type)));
        // CancelInvoke with no arguments also drops a pending EnableDraggingScroll; the automatic
        // reset is then scheduled again from now.
        CancelInvoke();
        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);

        int startIndex = (type == FlushType.RESET) ? -1 : (LocalStorage.FriendScoreRankingMeta.nRankingStart);

        if (type == FlushType.RESET)
        {
            nextRankInMiddle = 0;
        }

        // UP moves the start back by 15, clamped to 1, and centers the old window start. Example:
        // start 11 gives -4, so 1 is used.
        if (type == FlushType.UP)
        {
            nextRankInMiddle = LocalStorage.FriendScoreRankingMeta.nRankingStart;
            startIndex -= 15;
            if (startIndex <= 0)
            {
                startIndex = 1;
            }
        }

        // DOWN moves the start forward by 15 and centers the old window end. Example: a window of
        // 11 to 40 asks for 30 entries from 26 and centers rank 40.
        if (type == FlushType.DOWN)
        {
            nextRankInMiddle = LocalStorage.FriendScoreRankingMeta.nRankingEnd;
            startIndex += 15;
        }

        Logger.Log(string.Format("Ranking, should flush: REQUEST FLUSH RANKING tsdk request, startIndex={0}.", startIndex));
        // The handler is registered before the request is sent, with success and failure callbacks
        // and a limit of 15.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgScoreRankingListExtended>(
            TSDKMessage.TSDKToUnity.OnNotifyRankCompetitionInfo,
            OnReceiveRankingData,
            OnReceiveRankingDataFailed,
            15
        );

        {
            TSDKMessage.RankCompetitionInfoReq req = new TSDKMessage.RankCompetitionInfoReq();
            req.cmdId = (int)TSDKMessage.UnityToTSDK.RankCompetitionInfoReq;
            req.rankId = 24301;
            req.startIndex = startIndex;
            req.itemNumber = 30;
            TSDKWrapper.Instance.GetRankCompetitionInfoList(req);
        }

        Logger.Log(string.Format("Ranking, should flush: REQUEST FLUSH RANKING ended."));

    }

    // Ranking, For Extended message: T2UMsgScoreRankingListExtended
    // Ranking, Processing logic, 排行榜处理逻辑包括如下：
    // 1. 向Server请求帧期望的数据，并保存返回值
    // 2. 处理返回数据，剔除重复现象，重新渲染
    // 3. 定位更新后的光标位置
    // 4. 处理拉动请求从而更新光标位置+触发UI事件 
    private void OnReceiveRankingData(int ILen, TSDKMessage.T2UMsgScoreRankingListExtended message)
    {

        // A zero result is treated as success: the reply is parsed into the shared list,
        // duplicates are pruned, and the view is rebuilt. Any other result follows the failure
        // path.
        if (message.result == 0)
        {
            ResetStateDisplay();

            // 1. parse the result, and render the ranking data
            Adapter.ParseTSDKRankingExtended(message, ref LocalStorage.FriendScoreRankingList, ref LocalStorage.FriendScoreRankingMeta);

            // 2. do the hotfix
            Hotfix.RemoveDuplicate(
                ref LocalStorage.FriendScoreRankingList
            );

            // 3. re-render
            ReloadRanking();
        }
        else
        {
            OnReceiveRankingDataFailed();
        }
    }

    /// <summary>
    /// With no cached rows the retry sign is shown. Otherwise the pull label shows a failure text
    /// and dragging comes back after 2 seconds.
    /// </summary>
    private void OnReceiveRankingDataFailed()
    {
        if (LocalStorage.FriendScoreRankingList == null || LocalStorage.FriendScoreRankingList.Count == 0)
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
    static class Hotfix
    {
        /// <summary>
        /// Every other entry that shares a Uin with an in-game-friend entry is collected for
        /// removal, once; the first such in-game-friend entry stays.
        /// </summary>
        public static void RemoveDuplicate(ref List<Item> List)
        {
            // Indices are gathered first and removed afterwards so the scan never runs over a
            // shifting list.
            var DelIndexList = new List<int>(List.Count);
            for (int i = 0; i < List.Count; ++i)
            {
                // Example: [A friend, B, A] marks index 2. A second friend entry for A that is
                // already marked never marks others itself.
                if (List[i].Type == PlayerType.InGameFriend && !DelIndexList.Contains(i))
                {
                    for (int j = 0; j < List.Count; ++j)
                    {
                        if (List[j].Uin == List[i].Uin && i != j && !DelIndexList.Contains(j))
                        {
                            DelIndexList.Add(j);
                        }
                    }
                }
            }
            if (DelIndexList.Count > 0)
            {
                Logger.Log(string.Format("Ranking, hotfix: removing {0} duplicate items.", DelIndexList.Count));
                // Sorted removal from the highest index down keeps the lower indices that are
                // still pending valid.
                DelIndexList.Sort();
                for (int i = DelIndexList.Count - 1; i >= 0; --i)
                {
                    Logger.Log(string.Format("Ranking, hotfix: removing No.{0}.", DelIndexList[i]));
                    List.RemoveAt(DelIndexList[i]);
                }
            }
        }
    }
}
