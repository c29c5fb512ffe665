/*
 * Shows a scrollable list of friends' private rooms and lets the player enter one; pages of 30
 * rooms are fetched through TSDKWrapper. Start first draws any cached list from LocalStorage and
 * then asks for a fresh first page. Each reply is parsed by Adapter into
 * LocalStorage.FriendPrivateRoomList and FriendPrivateRoomMeta, trimmed by Hotfix, and redrawn by
 * ReloadRanking, which rebuilds the whole scroll view. While the list is dragged, Update and
 * CalculateFlushOffset track how far it is pulled past either end, and releasing it far enough
 * makes OnDragFinished request the previous or next page. Every request re-arms a reset 30 minutes
 * later, and a reset also runs when a friend is removed or the failure sign is tapped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Apollo;
using TSDKMessage;

public class FriendPrivateRoom : MonoBehaviour
{
    #region Constants

    private const float AUTO_FLUSH_PERIOD = 1800f; // 30 minutes.
    /// <summary>
    /// Row height in local units; the panel's clip height divided by it gives rankingVolume.
    /// </summary>
    private const float CELL_HEIGHT = 106f;
    /// <summary>
    /// A pull must go this far past the end of the list before it counts toward a page request.
    /// </summary>
    private const float FLUSH_START_OFFSET = 30f;
    /// <summary>
    /// Pull distance past FLUSH_START_OFFSET at which the hint label reaches alpha 1; Update holds
    /// the pull at this distance.
    /// </summary>
    private const float MAX_OFFSET_DELTA = 10f;

    #endregion

    #region Subclasses

    /// <summary>
    /// Which page RequestFlushRanking asks for: the first page, the page before the current start,
    /// or the page after it.
    /// </summary>
    enum FlushType
    {
        RESET = 0,
        UP = 1,
        DOWN = 2
    }

    /// <summary>
    /// One room row as filled by Adapter; RoomID, dwSceneID, roomNumLen, szPrivateKey and
    /// privateKeyLen are passed unchanged to EnterFriendPrivateRoom.Enter when the row's button is
    /// tapped.
    /// </summary>
    public struct Item
    {
        public uint Uin;
        public string Name;
        public string RoomID;
        public int RoomPeopleNum;
        public int FriendNum;
        /// <summary>
        /// 1 makes the row show the full-room button instead of the enter button; Adapter sets it
        /// when the room holds 4 players.
        /// </summary>
        public int EnterBtnState;
        public string[] AvatarURL;
        public string OpenID;
        public Byte[] szPrivateKey;
        public PlayerType Type;
        public TSDKPlatform Account;

        public short roomNumLen;
        public short privateKeyLen;
        public int dwSceneID;
    }

    /// <summary>
    /// Window of the list held locally: nRankingStart is the requested start index, nRankingEnd is
    /// that start plus the entries received, and nNodeNum is the number received.
    /// </summary>
    public struct MetaData
    {
        public int nNodeNum;
        public int nMyRank;
        public int nRankingStart;
        public int nRankingEnd;
    }

    #endregion

    #region Members

    /// <summary>
    /// The enter or full button of each drawn row, keyed by RoomID; cleared whenever the scroll
    /// view is rebuilt.
    /// </summary>
    private Dictionary<string, Transform> enterRoomButtons = new Dictionary<string, Transform>();
    UILabel upFlush;
    UILabel downFlush;
    Transform failSign;
    Transform NoFriendPrivateRoom;
    private float rankingOriginY; // The expected Y for the ranking scroll view to stay.
    /// <summary>
    /// Set by the scroll view's drag-start and stopped-moving events; Update tracks the pull
    /// distance only while it is true.
    /// </summary>
    private bool rankingMoving;
    Transform rankingScroll, uiGrid;
    /// <summary>
    /// How far the end that currentFlush belongs to is pulled past FLUSH_START_OFFSET; a positive
    /// value means a release will request a page.
    /// </summary>
    private float currentFlushOffset;
    UILabel currentFlush;
    private float rankingVolume; // The number of items a page of ranking can show.
    /// <summary>
    /// Rank that ReloadRanking tries to keep in view after a page load: the old start for UP, the
    /// old end for DOWN; a reset leaves it unchanged.
    /// </summary>
    private int nextRankInMiddle;
    /// <summary>
    /// Start index of the pending request, written into the metadata when the reply arrives.
    /// </summary>
    private int requestedStartIndex;

    public GameObject loadingPrefab;
    GameObject loadingSign;

    Transform myselfRank;

    #endregion

    #region MonoBehavior Methods

    /// <summary>
    /// Cached rows are drawn first so the list shows at once; the fresh request replaces them when
    /// its reply arrives.
    /// </summary>
    public void Start()
    {
        upFlush = transform.Find("UpFlush").GetComponent<UILabel>();
        downFlush = transform.Find("DownFlush").GetComponent<UILabel>();
        failSign = transform.Find("Fail Sign");
        NoFriendPrivateRoom = transform.Find("NoPrivateFriendRoom");
        ResetStateDisplay();

        Logger.Log("Ranking, should flush: list count = {0}", LocalStorage.FriendPrivateRoomList.Count);
        if (LocalStorage.FriendPrivateRoomList != null && LocalStorage.FriendPrivateRoomList.Count > 0)
        {
            ReloadRanking();
        }

        Logger.Log("Ranking, should flush: {0}", LocalStorage.FriendPrivateRankingShouldFlush);
        RequestResetRanking();
        // Cleared once the request is sent; FriendsToPlayManager.Remove sets it again.
        LocalStorage.FriendPrivateRankingShouldFlush = false;

        UIButton failButton = failSign.GetComponent<UIButton>();
        // Tapping the failure sign hides it and retries from the first page.
        failButton.onClick.Add(new EventDelegate(() =>
        {
            failButton.gameObject.SetActive(false);
            RequestResetRanking();
        }));


        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);
        // Removing a friend triggers a reload from the first page; OnDestroy detaches this handler
        // again.
        FriendManager.Instance.Events.OnRemoveFriend += RequestResetRanking;

        NoFriendPrivateRoom.gameObject.SetActive(false);
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    private void OnDestroy()
    {
        if (FriendManager.Instance != null)
        {
            FriendManager.Instance.Events.OnRemoveFriend -= RequestResetRanking;
        }
    }

    #endregion

    #region Self Defined Methods

    /// <summary>
    /// Returns both pull hints to hidden and to their idle text, removes the loading spinner and
    /// hides the failure sign; it runs when a reply arrives and before dragging is re-enabled.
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
    /// Rebuilds the scroll view from a new prefab instance rather than updating rows, so the scroll
    /// position, the drag handlers and a scroll view disabled by OnDragFinished all start over.
    /// When the page is taller than the panel, it then scrolls so that nextRankInMiddle sits near
    /// the middle.
    /// </summary>
    public void ReloadRanking()
    {
        // Destroy old.
        Logger.Log("Ranking, list: start rendering {0} items.", LocalStorage.FriendPrivateRoomList.Count);
        rankingScroll = transform.Find("Ranking Scroll");
        if (rankingScroll != null)
        {
            enterRoomButtons.Clear();
            // DestroyImmediate rather than Destroy, so the old instance is gone before the new one
            // with the same name is added and found.
            DestroyImmediate(rankingScroll.gameObject);
        }
        GameObject rankingScrollPrefab = (GameObject)Resources.Load("Prefabs/Ranking Scroll");
        rankingScroll = NGUITools.AddChild(gameObject, rankingScrollPrefab).transform;
        rankingScroll.name = "Ranking Scroll";

        uiGrid = rankingScroll.transform.Find("ViewUIGrid");
        rankingScroll.localPosition = new Vector3(0, 0);


            rankingOriginY = rankingScroll.localPosition.y;
            // Rows per page; for example, a clip height of 530 gives 5.
            rankingVolume = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w / CELL_HEIGHT;

            UIScrollView scrollView = rankingScroll.GetComponent<UIScrollView>();
            scrollView.onDragStarted += () =>
            {
                rankingMoving = true;
            };
            scrollView.onStoppedMoving += () =>
            {
                rankingMoving = false;
            };
            scrollView.onDragFinished += OnDragFinished;

            // Instantiate
            GameObject FriendToPlayRowPrefab = (GameObject)Resources.Load("Prefabs/FriendToPlayRoomRow");

            /* 检查当前用户是否入座 */
            ApolloAccountInfo account = new ApolloAccountInfo();
            ApolloResult result = IApollo.Instance.GetAccountService().GetRecord(ref account);

            UIFont number = Resources.Load<GameObject>("Prefabs/Ranking White").GetComponent<UIFont>();

            Logger.Log("2222222222222222222--=======" + LocalStorage.FriendPrivateRoomList.Count);
            for (int i = 0; i < LocalStorage.FriendPrivateRoomList.Count; i++)
            {
                Logger.Log("1111111111111111111--=======" + i + ".");
                Item item = LocalStorage.FriendPrivateRoomList[i];

                // Adding a new row.
                Transform row = NGUITools.AddChild(uiGrid.gameObject, FriendToPlayRowPrefab).transform;

                // Assigning index.
                UILabel indexLabel = row.Find("Background/NO.").GetComponent<UILabel>();
                // Shows the room ID without its first character.
                indexLabel.text = item.RoomID.Substring(1, item.RoomID.Length - 1);

                // Assigning nick name.
                StringBuilder fullFriendNum=new StringBuilder();
                fullFriendNum.Append("总");
                fullFriendNum.Append(item.RoomPeopleNum);
                fullFriendNum.Append("人/好友");
                fullFriendNum.Append(item.FriendNum);
                row.Find("Background/NickName").GetComponent<UILabel>().text = fullFriendNum.ToString();

                // One avatar per friend in the room; the row prefab needs children Face0 onward
                // for as many friends as a room can list.
                for (int j = 0; j < item.AvatarURL.Length; j++)
                {
                    GameObject face = row.transform.Find("Background/Face" + j).gameObject;
                    face.SetActive(true);
                    ImageProvider.Instance.SetRemoteImage(face.GetComponent<UITexture>(), item.AvatarURL[j]);
                }

                if (item.FriendNum == 0)
                {
                    row.Find("Background/NoPeople").gameObject.SetActive(true);
                }
                // Assigning type icon.
                Transform bNode;
                if (item.EnterBtnState == 1)
                {
                    bNode = row.Find("Background/RoomFullBtn");
                }
                else
                {
                    bNode = row.Find("Background/EnterBtn");
                }

                bNode.gameObject.SetActive(true);

                // Click to select.
                bNode.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    EnterFriendPrivateRoom.Enter((uint)item.dwSceneID, item.RoomID, item.roomNumLen, item.szPrivateKey, item.privateKeyLen, 0);
                }));

                // Dictionary.Add throws if a RoomID repeats in the list.
                enterRoomButtons.Add(item.RoomID, bNode);
            }

            /* 跳转到正确的起始位置 */
            MetaData meta = LocalStorage.FriendPrivateRoomMeta;

            // 如果二者高度一致或排行数量不足以显示半页，不滚动。
            if (meta.nNodeNum <= rankingVolume) return;

            // 跳转偏移量
            float adjustY = 0f;

            // Example with nNodeNum 30, rankingVolume 5 and nRankingStart 15: a nextRankInMiddle
            // of 15 stays at the top. 45, with nRankingEnd 45, scrolls to the bottom at (30 - 5) *
            // 106 = 2650. 30 scrolls to (30 + 0.5 - 15 - 2.5) * 106 = 1378, which puts that row
            // near the middle.
            if (nextRankInMiddle - meta.nRankingStart <= rankingVolume / 2)
            {
                // 滚动到服务端给到的顶部。
            }
            else if (meta.nRankingEnd - nextRankInMiddle <= rankingVolume / 2)
            {
                // 滚动到服务端给到的底部
                adjustY = (meta.nNodeNum - rankingVolume) * CELL_HEIGHT;
            }
            else
            {
                // 滚到到给定的位置（大致居中）
                adjustY = (nextRankInMiddle + 0.5f - meta.nRankingStart - rankingVolume / 2) * CELL_HEIGHT;
            }
            rankingScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, adjustY));
        }

    /// <summary>
    /// During a drag, fades in the hint at the pulled end in proportion to the pull. Once the pull
    /// passes MAX_OFFSET_DELTA, it pushes the list back by the excess so the pull stays at that
    /// limit. Example: dragging down 45 units gives upFlush an offset of 45 - 30 = 15, and
    /// MoveRelative shifts the list back up by 5.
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
                    float adjust = currentFlush == upFlush ? currentFlushOffset - MAX_OFFSET_DELTA : MAX_OFFSET_DELTA - currentFlushOffset;
                    rankingScroll.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, adjust));
                }
            }
            else
            {
                currentFlush.alpha = 0;
            }
        }

        // Runs every frame, dragging or not, so row visibility follows spring-back and the
        // scrolling done in ReloadRanking.
        SetActiveRow();
    }

    /// <summary>
    /// Hides the Background of rows outside the visible band and shows it for rows inside, keeping
    /// the row objects in the grid. A row counts as visible while its Y plus the scroll offset lies
    /// between minus the panel height and CELL_HEIGHT.
    /// </summary>
    void SetActiveRow()
    {
        // Nothing is drawn before the first ReloadRanking.
        if (rankingScroll == null) return;

        float rankingOffsetY = rankingScroll.localPosition.y - rankingOriginY;
        float rankingHeight = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;

        foreach (Transform child in uiGrid.GetComponent<UIGrid>().GetChildList())
        {
            float actualY = child.localPosition.y + rankingOffsetY;

            // Record is no more within the viewable area.
            Transform node = child.Find("Background");
            if (node != null)
            {
                node.gameObject.SetActive(actualY < CELL_HEIGHT && actualY > -rankingHeight);
            }
        }
    }

    /// <summary>
    /// Picks the pulled end from the sign of the scroll offset and stores how far it is pulled past
    /// FLUSH_START_OFFSET. A negative offset means the list is dragged down, so the top hint,
    /// upFlush, is measured directly.
    /// </summary>
    void CalculateFlushOffset()
    {
        float rankingOffsetY = rankingScroll.localPosition.y - rankingOriginY;

        if (rankingOffsetY < 0)
        {
            // Scroll View is dragged down now.
            currentFlush = upFlush;
            currentFlushOffset = -rankingOffsetY - FLUSH_START_OFFSET;
        }
        else
        {
            currentFlush = downFlush;
            UIGrid uiGridComponent = uiGrid.GetComponent<UIGrid>();

            float rankingActualHeight = uiGridComponent.GetChildList().Count * uiGridComponent.cellHeight;
            float rankingExpectedHeight = rankingScroll.GetComponent<UIPanel>().baseClipRegion.w;
            // When the rows are taller than the panel, the overflow is subtracted so only a pull
            // past the last row counts. Example: 30 rows of 106 give 3180; with a clip height of
            // 530 and an offset of 2700, the result is 2700 - 30 + 530 - 3180 = 20.
            if (rankingActualHeight <= rankingExpectedHeight)
            {
                // Drag down
                currentFlushOffset = rankingOffsetY - FLUSH_START_OFFSET;
            }
            else
            {
                // Drag down
                currentFlushOffset = rankingOffsetY - FLUSH_START_OFFSET + rankingExpectedHeight - rankingActualHeight;
            }
        }
    }

    /// <summary>
    /// Runs on release; a positive offset means the pull went past FLUSH_START_OFFSET. The scroll
    /// view is stopped and disabled so the list holds still until a reply rebuilds it or
    /// EnableDraggingScroll runs after a failure.
    /// </summary>
    public void OnDragFinished()
    {
        if (currentFlushOffset > 0)
        {
            /* 触发下拉/上拉刷新排行 */
            UIScrollView scrollView = rankingScroll.GetComponent<UIScrollView>();
            scrollView.DisableSpring();
            scrollView.enabled = false;
            currentFlush.text = "正在加载中，请稍后...";
            RequestFlushRanking(currentFlush == upFlush ? FlushType.UP : FlushType.DOWN);
        }
    }

    /// <summary>
    /// Invoked 2 seconds after a failed page request while rows are shown; it restores the hints
    /// and lets the list be dragged again.
    /// </summary>
    public void EnableDraggingScroll()
    {
        ResetStateDisplay();
        UIScrollView scroll = rankingScroll.GetComponent<UIScrollView>();
        scroll.enabled = true;
        SpringPanel sprint = GetComponent<SpringPanel>();
        if (sprint != null)
        {
            sprint.enabled = false;
        }
    }

    public void OpenPersonInfoPanel(uint uin, string nick, string avatar, bool vip, bool svip)
    {
        RankingPersonalInfoWrapper.Instantiate(uin, nick, avatar, vip, svip, false, PlayerType.NotSpecified, TSDKPlatform.NotSpecified);
    }

    /// <summary>
    /// Shows the loading spinner, replacing any earlier one, hides the empty-list notice and asks
    /// for the first page.
    /// </summary>
    public void RequestResetRanking()
    {
        if(loadingSign!=null)
        {
            Destroy(loadingSign);
        }
        loadingSign =NGUITools.AddChild(gameObject,loadingPrefab);
        loadingSign.transform.localPosition = new Vector3(258,4,0);
        if(NoFriendPrivateRoom!=null)
        {
            NoFriendPrivateRoom.gameObject.SetActive(false);
        }
        RequestFlushRanking(FlushType.RESET);
    }

    /// <summary>
    /// Works out the start index of a 30-entry page from the current metadata and records it along
    /// with the rank to center on. It then registers the reply handlers and sends the request.
    /// </summary>
    void RequestFlushRanking(FlushType type)
    {
        Logger.Log("Ranking, should flush: REQUEST FLUSH RANKING ({0}) triggered.", Enum.GetName(typeof(FlushType), type));
        // CancelInvoke with no name cancels every pending Invoke on this component, including a
        // pending EnableDraggingScroll, before the 30-minute reset is armed again.
        CancelInvoke();
        Invoke("RequestResetRanking", AUTO_FLUSH_PERIOD);

        int startIndex = type == FlushType.RESET ? 0 : LocalStorage.FriendPrivateRoomMeta.nRankingStart;

        // UP steps back 15 from the current start but not below 0: start 30 asks for 15, and start
        // 10 asks for 0.
        if (type == FlushType.UP)
        {
            nextRankInMiddle = LocalStorage.FriendPrivateRoomMeta.nRankingStart;
            startIndex = startIndex - 15;
            if (startIndex <= 0) startIndex = 0;
        }

        if (type == FlushType.DOWN)
        {
            // With fewer than a full page of 30 rows loaded, DOWN reloads from 0; otherwise it
            // steps forward 15, so start 30 asks for 45.
            if (LocalStorage.FriendPrivateRoomList.Count < 30)
            {
                startIndex = 0;
                nextRankInMiddle = LocalStorage.FriendPrivateRoomMeta.nRankingEnd;
            }
            else
            {
                nextRankInMiddle = LocalStorage.FriendPrivateRoomMeta.nRankingEnd;
                startIndex = startIndex + 15;
            }
        }

        Logger.Log("Ranking, should flush: REQUEST FLUSH RANKING tsdk request, startIndex={0}.", startIndex);
        // Kept for OnReceiveRankingData, because the reply is parsed relative to the requested
        // start.
        requestedStartIndex = startIndex;
        // Registered before the request is sent; OnReceiveRankingDataFailed is the failure
        // callback under a time limit of 15.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<CRspFetchDateList>(TSDKToUnity.OnNotifyFriendTogetherList, OnReceiveRankingData, OnReceiveRankingDataFailed, 15);
        TSDKWrapper.Instance.GetFriendTogetherList(startIndex, 30);
    }

    /// <summary>
    /// A zero shResultID is success; any other value takes the failure path.
    /// </summary>
    private void OnReceiveRankingData(int ILen, CRspFetchDateList message)
    {
        if (message.shResultID == 0)
        {
            Logger.Log("CRspFetchDateList, callback: received ranking list with {0} entries.", message.nDateListTotal);
            if (message.nDateListTotal == 0 && NoFriendPrivateRoom != null)
            {
                NoFriendPrivateRoom.gameObject.SetActive(true);
            }

            ResetStateDisplay();
            // Must be set before parsing, because Adapter derives nRankingEnd from nRankingStart.
            LocalStorage.FriendPrivateRoomMeta.nRankingStart = requestedStartIndex;
            Adapter.ParseTSDKRankingExtended(message, ref LocalStorage.FriendPrivateRoomList, ref LocalStorage.FriendPrivateRoomMeta);
            Hotfix.RemoveDuplicate(ref LocalStorage.FriendPrivateRoomList);
            ReloadRanking();
        }
        else
        {
            OnReceiveRankingDataFailed();
        }
    }

    /// <summary>
    /// With no rows to show, the failure sign appears and a tap on it retries. With rows shown, the
    /// pulled hint shows a failure text and dragging comes back after 2 seconds.
    /// </summary>
    private void OnReceiveRankingDataFailed()
    {
        if (LocalStorage.FriendPrivateRoomList == null || LocalStorage.FriendPrivateRoomList.Count == 0)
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
            
            Invoke("EnableDraggingScroll", 2f);
        }
    }

    private void OnReceiveQueryDateInfo(int ILen, TSDKMessage.CRspQueryDate message)
    {
        if (message.nResultID == 0)
        {
            Logger.Log("OnReceiveQueryDateInfo,=========>> ");
        }
        else
        {
            OnReceiveQueryDateInfoFailed();
        }
    }

    private void OnReceiveQueryDateInfoFailed()
    {
    }

    private void ResetEnterRoomBtn()
    {
    }

    /// <summary>
    /// After a successful room entry, drops the failure and quick-game handlers, records the scene
    /// and the room type derived from it, resets PlayerId and loads the main game scene before
    /// calling ChangeTable.
    /// </summary>
    void Callback_Success(uint unSceneId)
    {
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.RspEnterRoomFailed);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.RspQuickGame);

        Logger.Log("Callback_Success: unSceneId = " + unSceneId);

        LocalStorage.SceneId = unSceneId;
        LocalStorage.PlayerId = 0;
        LocalStorage.RoomType = QuickEnterGame.TypeFromSceneID(unSceneId);
        Application.LoadLevel("NewMainGame");

        TSDKWrapper.Instance.ChangeTable();
    }

    /// <summary>
    /// On a failed entry, drops the success and quick-game handlers, removes any entry loading
    /// overlay under the UI root and shows an alert.
    /// </summary>
    void Callback_Failure()
    {
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.RspEnterRoomSuccess);
        TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.RspQuickGame);

        UIRoot root = GameObject.FindObjectOfType<UIRoot>();
        EnterRoomLoading loading = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
        if (loading)
            Destroy(loading.gameObject);

        Logger.Log("CreatePrivateRoom: Failure captured. ");
        Alert.ShowAlert("进入房间失败，请稍后再试。", () => { }, null, AlertType.NORMAL);
    }

    /// <summary>
    /// If the player is locked in a scene other than unSceneId, a quick-game flow clears
    /// IsQuickGame and re-enters that scene directly. Otherwise an alert offers to return, and
    /// declining removes the loading overlay. Being locked in the same scene hides the quick start
    /// button, and a non-zero iResultID goes to CreatePrivateRoom.Callback_Failure.
    /// </summary>
    void Callback_Quickgame_Response(TSDKMessage.T2UResponseQuickgame msg, uint unSceneId)
    {
        Logger.Log("Callback_Quickgame_Response");
        Logger.Log("dwSceneID:" + msg.dwSceneID + " bIsLocked: " + msg.bIsLocked + " SvrId: " + msg.nSvrID + " RoomId: " + msg.nRoomID + " nOnline: " + msg.nOnline + " iResultID: " + msg.iResultID);
        if (msg.iResultID == 0)
        {
            if (msg.bIsLocked == 1 && unSceneId != msg.dwSceneID)
            {
                string name = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetSceneName(msg.dwSceneID);
                if (name == null)
                {
                    Logger.Log("Bad Scene Configuration!!!!!!!No SceneName Found");
                }
                if (LocalStorage.IsQuickGame)
                {
                    LocalStorage.IsQuickGame = false;
                    CreatePrivateRoom.Enter(msg.dwSceneID, 0);
                }
                else
                {
                    string message;
                    // A missing scene name falls back to a message without it.
                    if (name == null)
                        message = "您有未完成的游戏，\n是否重回？";
                    else
                        message = string.Format("您在[ff9900]{0}[-]有未完成的游戏，是否重回？", name);
                    Alert.ShowAlert(message, () =>
                        {
                            CreatePrivateRoom.Enter(msg.dwSceneID, 0);
                        }, () =>
                        {
                            UIRoot root = GameObject.FindObjectOfType<UIRoot>();
                            EnterRoomLoading loading = root.gameObject.GetComponentInChildren<EnterRoomLoading>();
                            if (loading)
                                Destroy(loading.gameObject);
                        }, AlertType.NORMAL);
                }


            }

            if (msg.bIsLocked == 1 && unSceneId == msg.dwSceneID)
            {
                LocalStorage.CanShowQuickStatrtButton = false;
            }
        }
        else
        {
            CreatePrivateRoom.Callback_Failure();
        }
    }

    #endregion

    #region Private Classes

    private static class Adapter
    {
        /// <summary>
        /// Replaces List with the entries of one reply and sets Meta's end and node count from
        /// nDateNumThisTime; for example, start 15 with 30 entries gives nRankingEnd 45 and
        /// nNodeNum 30.
        /// </summary>
        public static void ParseTSDKRankingExtended(CRspFetchDateList Msg, ref List<Item> List, ref MetaData Meta)
        {
            // The caller sets the start (the index requested); this reply's entries run from it to
            // the end rank.
            Meta.nRankingEnd = Meta.nRankingStart + Msg.nDateNumThisTime;
            Meta.nNodeNum = Msg.nDateNumThisTime;
            Logger.Log("CRspFetchDateList, parsing:nDateListTotal======>>{0}-{1}-{2}<<", Msg.shResultID, Msg.nDateListTotal, Msg.nDateNumThisTime);
            List.Clear();
            // Loops over nDateNumThisTime, the number of entries DateInfoEx holds in this reply.
            for (int i = 0; i < Msg.nDateNumThisTime; i++)
            {
                PrivateRoomInfo node = Msg.DateInfoEx[i];
                Item item;
                item = new Item();
                item.RoomID = TSDKWrapper.GetString(node.szRoomNumber);
                item.RoomPeopleNum = node.nPlayerNum;
                item.FriendNum = node.nFriendNum;
                item.roomNumLen = node.roomNumLen;
                item.privateKeyLen = node.privateKeyLen;
                item.dwSceneID = node.dwSceneID;
                item.EnterBtnState = 0;
				// A room with 4 players gets the full-room button.
				if(item.RoomPeopleNum==4)
                {
                    item.EnterBtnState = 1;
                }
                Logger.Log("CRspFetchDateList, parsing:RoomID = {0} FriendNum = {1}   RoomPeopleNum ={2}    roomNumLen = {3}    privateKeyLen = {4}  dwSceneID = {5}<<", item.RoomID, item.FriendNum, item.RoomPeopleNum, item.roomNumLen, item.privateKeyLen, item.dwSceneID);


                // One avatar URL per friend in the room, read from PlayerExData in order.
                item.AvatarURL = new string[item.FriendNum];
                for (int j = 0; j < item.AvatarURL.Length; j++)
                {
                    item.AvatarURL[j] = TSDKWrapper.GetString(node.PlayerExData[j].m_abAlbumURL);

                    // Account only picks the avatar size suffix; a type not listed here keeps the
                    // value set for the previous avatar.
                    switch (node.PlayerExData[j].AccountType)
                    {
                        case 1: item.Account = TSDKPlatform.WeChat; break;
                        case 2: item.Account = TSDKPlatform.QQ; break;
                        case 3: // cloud of fire
                        case 5: item.Account = TSDKPlatform.Guest; break;
                        default: break;
                    }


                    // A trailing slash is ensured before the size is appended: 100 for account
                    // type 2, 96 for type 1, nothing for the others.
                    if (!item.AvatarURL[j].EndsWith("/"))
                    {
                        item.AvatarURL[j] += '/';
                    }

                    if (item.Account == TSDKPlatform.QQ)
                    {
                        item.AvatarURL[j] += "100";
                    }
                    else if (item.Account == TSDKPlatform.WeChat)
                    {
                        item.AvatarURL[j] += "96";
                    }
                    Logger.Log("CRspFetchDateList, parsing:AvatarURL======>>{0}<<", item.AvatarURL[j]);
                }
                // Reset after the loop, so stored items hold NotSpecified whatever their avatars'
                // types.
                item.Account = TSDKPlatform.NotSpecified;
                item.szPrivateKey = node.szPrivateKey;
                List.Add(item);
            }
        }
    }

    private static class Hotfix
    {
        /// <summary>
        /// Only items whose Type is InGameFriend start a search; other items sharing their RoomID
        /// are removed, and the first such InGameFriend item stays. Type is never set in
        /// ParseTSDKRankingExtended, so this depends on the default value of PlayerType.
        /// </summary>
        public static void RemoveDuplicate(ref List<Item> List)
        {
            List<int> duplicate = new List<int>(List.Count);
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].Type == PlayerType.InGameFriend && !duplicate.Contains(i))
                {
                    for (int j = 0; j < List.Count; ++j)
                    {
                        if (List[j].RoomID == List[i].RoomID && i != j && !duplicate.Contains(j))
                        {
                            duplicate.Add(j);
                        }
                    }
                }
            }

            if (duplicate.Count > 0)
            {
                Logger.Log("Ranking, hotfix: removing {0} duplicate items.", duplicate.Count);
                // Sorted because indices are collected per outer item, not in ascending order.
                duplicate.Sort();
                // Removal goes from the highest index down, so earlier removals do not shift
                // indices still to be removed. Each index is collected once.
                for (int i = duplicate.Count - 1; i >= 0; --i)
                {
                    Logger.Log("Ranking, hotfix: removing No.{0}.", duplicate[i]);
                    List.RemoveAt(duplicate[i]);
                }
            }
        }
    }

    #endregion

}
