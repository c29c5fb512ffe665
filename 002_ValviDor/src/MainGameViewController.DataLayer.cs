/*
 * Game-table controller logic that turns data-layer messages into UI redraws and runs the
 * card-memory panel. OnDataLayerMessage is the hub: each DataLayerMessage value picks a sequence
 * of Draw and state calls that read the shared psd game state, some deferred with Invoke by method
 * name or run as coroutines. Helpers derive which local seat is active, where a seat's UI sits,
 * which room type the scene id falls in and how card numbers print. The card-memory panel is built
 * by InitRemeberCard, which creates a 108-slot colour grid and a four-seat grid of 25 cards each;
 * InitRemeberCardStatus puts it back to its hidden, empty state.
 */
#region 

using System;
using ValviDor.Model;
using UnityEngine;
using Ver;

#endregion

public partial class MainGameViewController {
    /// <summary>
    ///   清除比赛结果奖励历史并检查比赛状态
    /// </summary>
    private void RemoveGameResultAndCheckMatchStatus() {
        // Each call handles at most one queued match result, and only after
        // RemoveMatchBalance(true) has run; an empty queue leaves everything untouched.
        if (LocalStorage.matchInfoQueue.Count > 0) {
            RemoveMatchBalance(true);
            var rspMatchInfo = LocalStorage.matchInfoQueue.Dequeue();
            // Status 9 shows the wait prompt and schedules this same method by name every second
            // through InvokeRepeating, so later queued results keep being taken. Renaming the
            // method would silently break that call.
            if (rspMatchInfo.iPlayerRoundStatus == 9) {
                Prompt.Show("小伙伴豆子不足，耐心等会儿哦！", Prompt.PromptPosition.CENTER);
                InvokeRepeating("RemoveGameResultAndCheckMatchStatus", 0.0f, 1.0f);
            }

            // Statuses 0, 3, 5 and 7 each construct a different manager from the dequeued info,
            // and the instance is not stored here. Any other status is dequeued with nothing else
            // done.
            if (rspMatchInfo.iPlayerRoundStatus == 0) {
                new ValviDor.MakeAmatch.MakeAmatchManager(rspMatchInfo);
            } else if (rspMatchInfo.iPlayerRoundStatus == 3) {
                new ValviDor.Promotion.PromotionManager(rspMatchInfo);
            } else if (rspMatchInfo.iPlayerRoundStatus == 5) {
                new ValviDor.Eliminate.EliminateManager(rspMatchInfo);
            } else if (rspMatchInfo.iPlayerRoundStatus == 7) {
                new ValviDor.Victory.VictoryManager(rspMatchInfo);
            }
        }
    }

    # region ShowBeneathUI

    /// <summary>
    /// Runs immediately or through Invoke("ShowBeneathUI", 2f) from the SelectOpponentCard branch,
    /// so its name must stay as it is.
    /// </summary>
    private void ShowBeneathUI() {
        DrawClock(false);
        DrawTips();
        DrawScoreBoard(false);
        DrawBankerIcon();
        DrawFullScreenMask();
    }

    # endregion

    # region OnContinuousEvent

    private void OnContinuousEvent() {
        // Only event id 3 is handled; every other ContinuousEventID is ignored.
        if (psd.ContinuousEventID == 3) {
            // Compares seat ids to decide whether the local player ran out of beans, which selects
            // the personal message over the one naming another player.
            if (PlayerDataMgr.Instance.PlayerMe.seatId == psd.ContinuousEventChair) {
                Logger.Log("coin is not enough, game over");
                ShowTopTips("您的豆子不足，游戏结束");
            } else {
                var player = PlayerDataMgr.Instance.GetPlayerBySeadId(psd.ContinuousEventChair);
                // If no player is found for the chair, name stays null and the concatenation below
                // yields just the suffix text, so ShowTopTips still receives a non-null string.
                string name = null;

                if (player != null) {
                    name = player.nickString;
                }

                Logger.Log(name + "coin is not enough,game is over");
                ShowTopTips(name + "玩家豆子不足，游戏结束");
            }
        }
    }

    # endregion

    /// <summary>
    /// Maps 1 to "A" and 11–13 to "J", "Q", "K"; every other value prints as its digits, so 7 gives
    /// "7" and out-of-range values such as 0 give "0".
    /// </summary>
    private string NumberToCard(int number) {
        switch (number) {
            case 11:
                return "J";
            case 12:
                return "Q";
            case 13:
                return "K";
            case 1:
                return "A";
            default:
                return number.ToString();
        }
    }

    # region GetPlayerElementCenter

    /// <summary>
    /// Returns a local position per local seat 0–3. Seats 0, 2 and 3 are offsets from their
    /// personalInfoRoots entry, so that array needs at least four elements. Seat 1 is a fixed
    /// point, and any other id gives the origin.
    /// </summary>
    private Vector3 GetPlayerElementCenter(int localSeatId) {
        switch (localSeatId) {
            case 0:
                return personalInfoRoots[0].localPosition + new Vector3(-121, -90, 0);
            case 1:
                return new Vector3(0, -22, 0);
            case 2:
                return personalInfoRoots[2].localPosition + new Vector3(121, -90, 0);
            case 3:
                return personalInfoRoots[3].localPosition + new Vector3(-168, -90, 0);
            default:
                return new Vector3(0, 0, 0);
        }
    }

    # endregion

    # region InLianDaRoom

    /// <summary>
    /// Inclusive range check: SceneId 10243 and 13243 both count, and 13244 does not.
    /// </summary>
    private bool InLianDaRoom() {
        return (10243 <= LocalStorage.SceneId && LocalStorage.SceneId <= 13243);
    }

    # endregion

    # region InXiuXianRoom

    private bool InXiuXianRoom() {
        return (LocalStorage.SceneId == 9243);
    }

    # endregion

    private void RemoveAllPopups() {
        // Either lookup may find nothing, which the loop below skips.
        MonoBehaviour[] popups = { FindObjectOfType<PersonalInfo>(), FindObjectOfType<InGameSetting>() };

        foreach (var popup in popups) {
            if (popup != null) {
                Destroy(popup.gameObject);
            }
        }

        // Assumes a Chat component on this same object; GetComponent would return null otherwise
        // and Close would throw.
        transform.GetComponent<Chat>().Close();

        FriendRequestsUI.CloseExistingInstance();
    }

    private void ShowTopTips(string txt) {
        // A null text is ignored instead of being shown.
        if (txt != null)
            ValviDor.Prompt.Top.Show(txt);
    }

    # region Property

    private bool ShouldShowPoAnimation {
        // True only when this hand's score crosses 80. lastScore is captured at StartOutCard, so
        // 75 then 85 gives true, while 80 then 90 gives false because the threshold was already
        // reached.
        get { return (lastScore < 80 && psd.TotalScore >= 80); }
    }

    private bool IsMyLastAutoOutCard() {
        // True when the local seat is active, trust mode is off, and either this is the last turn
        // or exactly one card remains. The null check guards the Length read, and GetMySelfCards
        // is called twice.
        return ActiveLocalSeatId == LocalSeat.SELF &&
               !psd.IsTrust() &&
               (psd.GetIsLastTurn() ||
                (psd.GetMySelfCards() != null &&
                 psd.GetMySelfCards().Length == 1)
               );
    }

    private int ActiveLocalSeatId {
        get {
            // Picks the seat expected to act for each game status. Anti-beneath uses the seat
            // after the anti-beneath player, and ordering and crossing always point at the local
            // seat.
            switch (psd.GameStatus) {
                case HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH:
                    return LocalSeat.LocalSeatHelper.NextSeat(psd.whoIsAntiBeneath);
                case HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH:
                    return psd.whoIsBanker;
                case HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH:
                    return psd.whoIsOrderer;
                case HuanLeGameSo.GAME_STATUS.GS_GIVE:
                    return psd.whoisOnTurn;
                case HuanLeGameSo.GAME_STATUS.GS_ORDER:
                    return LocalSeat.SELF;
                case HuanLeGameSo.GAME_STATUS.GS_CROSS:
                    return LocalSeat.SELF;
                default:
                    // 4 lies outside the seat indices 0–3 that this file uses for four-element
                    // arrays, so callers see it as no active seat.
                    return 4;
            }
        }
    }

    # endregion

    private int[][] PackRealOutCard() {
        var realCards = new int[4][];
        // Reorders the per-seat big real cards into play order: index 0 is whoIsFirst and each
        // later index is the seat i steps after it, as given by NextSeat.
        for (var i = 0; i < 4; i++) {
            realCards[i] = psd.m_GetBigRealCards[LocalSeat.LocalSeatHelper.NextSeat(psd.whoIsFirst, i)];
        }
        return realCards;
    }

    #region DataLayer handler

    /// <summary>
    /// Central dispatcher for data-layer events. Each case redraws only the UI parts that event
    /// affects, in an order where state-reading draws come before the action methods.
    /// </summary>
    public void OnDataLayerMessage(DataLayerMessage type) {
        switch (type) {
            case DataLayerMessage.Initialize:
                DrawScoreBoard();
                break;
            case DataLayerMessage.SitDown:
                OnSitDownResult();
                break;
            case DataLayerMessage.GameStart:
                // In match rooms the start is delayed four seconds through Invoke by method name;
                // otherwise it runs at once.
                if (psd.isMatchRoom)
                    Invoke("OnGameStart", 4f);
                else
                    OnGameStart();
                break;
            case DataLayerMessage.HandUp:
                DrawHands();
                break;
            case DataLayerMessage.PlayerInfoChanged:
                DrawPlayerInfo();
                break;
            case DataLayerMessage.Balance:
                OnBalance();
                break;
            case DataLayerMessage.CallOrder:
                DrawScoreBoard(true);
                CallOrder();
                break;
            case DataLayerMessage.SelectOpponentCard:
                // When the opponent-card selection happens in the anti-beneath get-beneath state,
                // the clock shows at once while the beneath UI and the beneath cards wait two
                // seconds. Otherwise both appear without delay. The coroutine is kept in
                // DelayShowBeneathCardCoroutine.
                if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH) {
                    DrawClock(true);
                    Invoke("ShowBeneathUI", 2f);
                    DelayShowBeneathCardCoroutine = DelayShowBeneathCard(2);
                    StartCoroutine(DelayShowBeneathCardCoroutine);
                } else {
                    ShowBeneathUI();
                    DelayShowBeneathCardCoroutine = DelayShowBeneathCard(0);
                    StartCoroutine(DelayShowBeneathCardCoroutine);
                }
                break;
            case DataLayerMessage.ConfirmBeneath:
                DrawClock(false);
                DrawTips();
                DrawFullScreenMask();
                ConfirmBeneath();
                break;
            case DataLayerMessage.TimerOutAutoKouDi:
                TimerOutAutoKouPai(8, () => ClickKouDi());
                break;
            case DataLayerMessage.AntiBeneath:
                DrawScoreBoard(true);
                if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH) {
                    DrawClock(false);
                }
                DrawTips();
                AntiBeneath();
                break;
            case DataLayerMessage.QuitAnti:
                DrawClock(false);
                // If the local seat was the anti-beneath player, the tips refresh is deferred two
                // seconds instead of drawing now.
                if (psd.whoIsAntiBeneath == LocalSeat.SELF) {
                    Invoke("DrawTips", 2f);
                } else {
                    DrawTips();
                }
                QuiteAnti(true);
                break;
            case DataLayerMessage.UpdateCrossStatus:
                InitCrossUI();
                DrawClock(false);
                DrawTips();
                DrawScoreBoard(true);
                UpdateCrossUIAndCards(psd.WhoIsCross, false);
                break;
            case DataLayerMessage.TimerOutAutoCross:
                TimerOutAutoKouPai(5, () => ClickCross());
                break;
            case DataLayerMessage.CrossTips:
                ShowCrossTips();
                break;
            case DataLayerMessage.StartOutCard:
                Logger.Log("StartOutCard " + DateTime.Now);
                UpdateCrossUIAndCards(LocalSeat.SELF, false);
                DrawTips();
                // A new out-card phase clears the throw-failed animation flag and snapshots
                // TotalScore into lastScore, which ShouldShowPoAnimation later compares against.
                playedThrowCardFailedAnimation = false;
                lastScore = psd.TotalScore;
                DrawClock(false);
                StartOutCard();
                ShowOutCardBar(false);
                DrawScrollMenu();
                DrawOtherButtons();
                break;
            case DataLayerMessage.GiveCard:
                DrawClock(isShowLastCards);
                DrawTips();
                GiveCard(false);
                // Feeds the cards the giving seat just played, together with that seat, into the
                // card-memory state before the score board redraws.
                UpdateRemeberCardBaseStatus(psd.m_GetBigRealCards[psd.WhoIsGiveThisCards], psd.WhoIsGiveThisCards);
                DrawScoreBoard(true);
                break;
            case DataLayerMessage.Reconnect:
                // Reconnect redraws every table element from psd. The start button appears only if
                // no balance screen is showing, and any open balance multiple section is hidden.
                DrawClock(false);
                DrawScrollMenu();
                ResetTips();
                DrawTips();
                if (!displayingBalance) startButton.gameObject.SetActive(true);
                DrawScoreBoard();
                DrawOtherButtons();
                DrawTicket();
                DrawFullScreenMask();
                DrawBankerIcon();
                DrawHands();
                ReconnectCard();
                DrawPlayerInfo();
                if (balanceMultipleSection.gameObject.activeInHierarchy) {
                    balanceMultipleSection.gameObject.SetActive(false);
                }
                HideSceneTip();
                break;
            case DataLayerMessage.EnterTrust:
                OnGameTrust();
                break;
            case DataLayerMessage.NewGiveRound:
                playedThrowCardFailedAnimation = false;
                DrawOtherButtons();
                DrawClock(false);
                ShowOutCardBar(false);
                // not last player in this round, clean last cards
                if (!psd.GetIsLastTurn()) {
                    SetBigSpriteVisible(false);
                    ClearOutCards();
                }
                break;
            case DataLayerMessage.UserExit:
                // A leaving player is handled only while no balance screen is displayed; otherwise
                // the message is dropped.
                if (!displayingBalance)
                    OnPlayerLeaveTable(true);
                break;
            case DataLayerMessage.ReconnectMainServer:
                ReconnectMainServer();
                break;
            case DataLayerMessage.ContinuousEvent:
                OnContinuousEvent();
                break;
            case DataLayerMessage.FriendNoExit:
                StartCoroutine(FriendNoExitTip());
                break;
            case DataLayerMessage.FriendNoExitStartTimeOut:
                // On this timeout, outside a balance display, the player leaves the table and an
                // alert with an empty callback is shown.
                if (!displayingBalance) {
                    OnPlayerLeaveTable(false);
                    Alert.ShowAlert("撮合失败，请重新开始游戏。", () => { });
                }
                break;
            case DataLayerMessage.RemeberCardInfoList:
                Logger.Log("beyond DataLayerMessage.RemeberCardInfoList");
                UpdateRemeberInfo();
                break;
            default:
                // Unknown message types are logged and otherwise ignored.
                Logger.Log("unhandled message " + type);
                break;
        }
    }

    #endregion

    #region ScrollMenu

    /// <summary>
    /// Depends on the child paths "XiaLaButton" and "XiaLaButton/Panel/background1" existing, or
    /// Find returns null and the next calls throw.
    /// </summary>
    private void InitScrollMenu() {
        scrollMenu = transform.Find("XiaLaButton").GetComponent<UIToggle>();
        scrollMenuGroup = transform.Find("XiaLaButton/Panel/background1");
        scrollMenu.activeSprite = scrollMenuGroup.GetComponent<UISprite>();
        // EventDelegate.Set replaces the toggle button's click handlers with a single
        // DrawScrollMenu call, so button states refresh each time the menu opens.
        EventDelegate.Set(transform.Find("XiaLaButton").GetComponent<UIButton>().onClick, () => DrawScrollMenu());
        var buttons = scrollMenuGroup.GetComponentsInChildren<UIButton>();
        foreach (var button in buttons) {
            // Copies the loop variable so each lambda is bound to its own button.
            var b = button;
            button.onClick.Add(new EventDelegate(() => OnScrollMenuItemClicked(b)));
        }
        changeTableButton = scrollMenuGroup.Find("changTableBtn").GetComponent<UIButton>();
        trustButton = scrollMenuGroup.Find("tuoguanBtn").GetComponent<UIButton>();
        // Trust starts disabled; DrawScrollMenu enables it once the game reaches GS_GIVE.
        trustButton.isEnabled = false;
    }

    private void DrawScrollMenu() {
        // Changing table is allowed only in the silence or settle states, with no balance on
        // screen and never in a match room.
        changeTableButton.isEnabled = ((psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_SILENCE
                                        || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_SETTLE)
                                       && !displayingBalance
                                       && !psd.isMatchRoom);
        trustButton.isEnabled = (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE);
    }

    private void
        OnScrollMenuItemClicked(UIButton button) {
        // Closes the drop-down menu before handling the click.
        scrollMenu.value = false;

        // Dispatches on the button GameObject's name, so these strings must match the names in the
        // hierarchy; unmatched names do nothing.
        switch (button.name) {
            case "exitBtn":
                ExitGame();
                break;
            case "settingBtn":
                InGameSetting.Show();
                break;
            case "tuoguanBtn":
                psd.GameExecuteTrust(TrustState.TRUST_ON);
                break;
            case "changTableBtn":
                // Changing table resets player info, restarts, redraws the banker icon, clears
                // hands and closes any bean-request panel.
                ResetPlayerInfo();
                StartOrContinue(true);
                DrawBankerIcon();
                ResetHands();
                RequestBean.DestroyRequestBeanPanel();
                break;
        }
    }

    #endregion

    # region InitRemeberCard

    /// <summary>
    /// Builds the card-memory UI. The trigger button starts hidden, and the colour tab starts
    /// selected with the seat grid hidden.
    /// </summary>
    private void InitRemeberCard() {
        Logger.Log("beyond InitRemeberCard()");
        remeberCardUIButton = transform.Find("RemeberCardSprite").GetComponent<UIButton>();
        remeberCardUIButton.onClick.Add(new EventDelegate(() => {
            OnRemeberNumButtonClick();
        }));
        remeberCardUIButton.gameObject.SetActive(false);
        backgroundWidget = transform.Find("RemeberCardSprite/BackgroundWidget").GetComponent<UIWidget>();

        seatButton = transform.Find("RemeberCardSprite/BackgroundWidget/SeatWidget").GetComponent<UIButton>();
        seatButton.onClick.Add(new EventDelegate(() => {
            OnSeatButtonClick();
        }));
        seatButtonSpriteSeclet = transform.Find("RemeberCardSprite/BackgroundWidget/SeatWidget/SeatButtonSpriteSeclet")
            .GetComponent<UISprite>();
        seatButtonSpriteNotSeclet =
            transform.Find("RemeberCardSprite/BackgroundWidget/SeatWidget/SeatButtonSpriteNotSeclet")
                .GetComponent<UISprite>();
        colorButton = transform.Find("RemeberCardSprite/BackgroundWidget/ColorWidget").GetComponent<UIButton>();
        colorButton.onClick.Add(new EventDelegate(() => {
            OnColorButtonClick();
        }));
        colorButtonSpriteSeclet = transform.Find("RemeberCardSprite/BackgroundWidget/ColorWidget/ColorButtonSpriteSelect")
            .GetComponent<UISprite>();
        colorButtonSpriteNotSeclet =
            transform.Find("RemeberCardSprite/BackgroundWidget/ColorWidget/ColorButtonSpriteNotSelect")
                .GetComponent<UISprite>();

        seatBackgroundSprite = transform.Find("RemeberCardSprite/BackgroundWidget/SeatBackgroundSprite")
            .GetComponent<UISprite>();
        colorBackgroundSprite = transform.Find("RemeberCardSprite/BackgroundWidget/ColorBackgroundSprite")
            .GetComponent<UISprite>();

        closeButton = transform.Find("RemeberCardSprite/BackgroundWidget/CloseSprite").GetComponent<UIButton>();
        closeButton.onClick.Add(new EventDelegate(() => {
            OnCloseRemeberCardSprite();
        }));

        seatButtonSpriteSeclet.gameObject.SetActive(false);
        seatButtonSpriteNotSeclet.gameObject.SetActive(true);
        seatBackgroundSprite.gameObject.SetActive(false);
        colorButtonSpriteSeclet.gameObject.SetActive(true);
        colorButtonSpriteNotSeclet.gameObject.SetActive(false);
        colorBackgroundSprite.gameObject.SetActive(true);

        // Order matters: both grids and remberCardBase must exist before InitRemeberCardStatus,
        // which writes into all of them.
        InitColorBackgroundCard();
        InitSeatBackgroundCard();
        // One byte per colour-grid slot: 104 number cards plus 4 jokers, matching the 108 entries
        // of colorCardObject.
        remberCardBase = new byte[104 + 4];
        InitRemeberCardStatus();
    }

    # endregion

    # region InitRemeberCardStatus
    /// <summary>
    /// Hides the panel and its trigger, marks card memory invalid, re-checks validity, zeroes every
    /// slot of remberCardBase, rebuilds the seat grid and restores full alpha on all 108 colour
    /// cards. It ends by setting giveCardFaild to true.
    /// </summary>
    private void InitRemeberCardStatus() {
        this.remeberCardUIButton.gameObject.SetActive(false);
        this.backgroundWidget.gameObject.SetActive(false);
        this.ifRemeberCardVaild = false;
        CheckRemeberCardVaild();
        for (int nIndex = 0; nIndex < this.remberCardBase.Length; nIndex++) {
            this.remberCardBase[nIndex] = 0;
        }
        // This destroys the seat-grid card objects and creates fresh ones, so any seat cards shown
        // before are gone.
        InitSeatBackgroundCard();

        for (int i = 0; i < (104); i++) {
            UISprite sprite = this.colorCardObject[i].transform.GetComponent<UISprite>();
            sprite.alpha = 1f;
        }

        for (int i = 104; i < (104 + 4); i++) {
            UISprite sprite = this.colorCardObject[i].transform.GetComponent<UISprite>();
            sprite.alpha = 1f;
        }

        this.giveCardFaild = true;
    }
    # endregion

    # region BackGroundEvent
    private void OnRemeberNumButtonClick() {
        Logger.Log("beyond click OnRemeberNumButtonClick");
        // Toggles the panel according to whether the widget is currently visible.
        backgroundWidget.gameObject.SetActive(!backgroundWidget.isVisible);
    }

    private void OnSeatButtonClick() {
        // Seat and colour tabs are mutually exclusive: each handler shows its own selected sprite
        // and background and hides the other tab's.
        seatButtonSpriteSeclet.gameObject.SetActive(true);
        seatButtonSpriteNotSeclet.gameObject.SetActive(false);
        seatBackgroundSprite.gameObject.SetActive(true);

        colorButtonSpriteSeclet.gameObject.SetActive(false);
        colorButtonSpriteNotSeclet.gameObject.SetActive(true);
        colorBackgroundSprite.gameObject.SetActive(false);
    }

    private void OnColorButtonClick() {
        colorButtonSpriteSeclet.gameObject.SetActive(true);
        colorButtonSpriteNotSeclet.gameObject.SetActive(false);
        colorBackgroundSprite.gameObject.SetActive(true);

        seatButtonSpriteSeclet.gameObject.SetActive(false);
        seatButtonSpriteNotSeclet.gameObject.SetActive(true);
        seatBackgroundSprite.gameObject.SetActive(false);
    }

    private void OnCloseRemeberCardSprite() {
        backgroundWidget.gameObject.SetActive(false);
    }

    # endregion

    #region InitBackground

    /// <summary>
    /// Builds 104 number cards in eight rows of 13 and 4 jokers, all parented under the colour
    /// background. Each row has x = -198 + column × 33.525, so column 12 sits at 204.3.
    /// </summary>
    private void InitColorBackgroundCard() {
        colorCardObject = new GameObject[108];
        for (int i = 0; i < 104; i++) {
            colorCardObject[i] = NGUITools.AddChild(colorBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/CardSprite"));
            // Each pair of rows shares one suit sprite, and the last four rows (indices 52–103)
            // also get a reddish label colour.
            if (i < 13) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i) * 33.525f, 146.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "黑桃";
            } else if (i < 26) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 13) * 33.525f, 104.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "黑桃";
            } else if (i < 39) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 26) * 33.525f, 54.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "梅花";
            } else if (i < 52) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 39) * 33.525f, 12.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "梅花";
            } else if (i < 65) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 52) * 33.525f, -45.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "红桃";
                UILabel cardNumLabel = colorCardObject[i].transform.Find("NumLabel").GetComponent<UILabel>();
                cardNumLabel.color = new Color(179f / 255f, 29f / 255f, 70f / 255f);
            } else if (i < 78) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 65) * 33.525f, -87.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "红桃";
                UILabel cardNumLabel = colorCardObject[i].transform.Find("NumLabel").GetComponent<UILabel>();
                cardNumLabel.color = new Color(179f / 255f, 29f / 255f, 70f / 255f);
            } else if (i < 91) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 78) * 33.525f, -142.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "方块";
                UILabel cardNumLabel = colorCardObject[i].transform.Find("NumLabel").GetComponent<UILabel>();
                cardNumLabel.color = new Color(179f / 255f, 29f / 255f, 70f / 255f);
            } else if (i < 104) {
                colorCardObject[i].transform.localPosition = new Vector3(-198 + (i - 91) * 33.525f, -184.0f, 0.0f);
                UISprite cardShapeSprite = colorCardObject[i].transform.Find("ShapeSprite").GetComponent<UISprite>();
                cardShapeSprite.spriteName = "方块";
                UILabel cardNumLabel = colorCardObject[i].transform.Find("NumLabel").GetComponent<UILabel>();
                cardNumLabel.color = new Color(179f / 255f, 29f / 255f, 70f / 255f);
            }

            // The label text comes from the index alone, not from any card state.
            string cardNumString = GetColorBackgroundCardNumString(i);
            UILabel label = colorCardObject[i].transform.Find("NumLabel").GetComponent<UILabel>();

            label.text = cardNumString;
        }
        for (int i = 104; i < 108; i++) {
            colorCardObject[i] = NGUITools.AddChild(colorBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/JokerSprite"));
            // Jokers sit in a column at x 243: indices 104 and 105 are small jokers at y 124 and
            // 32, and 106 and 107 are big jokers at y -65 and -160.
            if (i < 106) {
                colorCardObject[i].transform.localPosition = new Vector3(243.0f, 124 - (i - 104) * 92.0f, 0.0f);
                UISprite cardSprite = colorCardObject[i].transform.GetComponent<UISprite>();
                cardSprite.spriteName = "SmallJoker";
            } else if (i < 108) {
                colorCardObject[i].transform.localPosition = new Vector3(243.0f, -65 - (i - 104 - 2) * 95.0f, 0.0f);
                UISprite cardSprite = colorCardObject[i].transform.GetComponent<UISprite>();
                cardSprite.spriteName = "BigJoker";
            }
        }
    }

    /// <summary>
    /// Recreates four seat rows of 25 hidden card objects. Any existing set is destroyed first, so
    /// repeated calls do not pile up children.
    /// </summary>
    private void InitSeatBackgroundCard() {
        Logger.Log("beyond InitSeatBackgroundCard ");
        if (seatCardObject != null) {
            for (int i = 0; i < 4; i++) {
                for (int j = 0; j < 25; j++) {
                    Destroy(seatCardObject[i][j]);
                }
            }
            seatCardObject = null;
        }
        seatCardObject = new GameObject[4][];
        // seatCardCompareBase holds one zeroed byte per seat and is reset on every rebuild.
        seatCardCompareBase = new byte[4];
        for (int i = 0; i < 4; i++) {
            seatCardObject[i] = new GameObject[25];
            seatCardCompareBase[i] = 0;
        }
        for (int i = 0; i < 25; i++) {
            seatCardObject[0][i] = NGUITools.AddChild(seatBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/CardSprite"));
            seatCardObject[1][i] = NGUITools.AddChild(seatBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/CardSprite"));
            seatCardObject[2][i] = NGUITools.AddChild(seatBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/CardSprite"));
            seatCardObject[3][i] = NGUITools.AddChild(seatBackgroundSprite.gameObject, (GameObject)Resources.Load("Prefabs/CardSprite"));
            // The first 14 cards of a seat go on its upper row and cards 14–24 wrap to a lower
            // row, reusing the colour grid's row heights: seat 0 at 146/104 through seat 3 at
            // -142/-184.
            if (i < 14) {
                seatCardObject[0][i].transform.localPosition = new Vector3(-198 + (i * 33.525f), 146.0f, 0.0f);
                seatCardObject[1][i].transform.localPosition = new Vector3(-198 + (i * 33.525f), 54.0f, 0.0f);
                seatCardObject[2][i].transform.localPosition = new Vector3(-198 + (i * 33.525f), -45.0f, 0.0f);
                seatCardObject[3][i].transform.localPosition = new Vector3(-198 + (i * 33.525f), -142.0f, 0.0f);
            } else {
                seatCardObject[0][i].transform.localPosition = new Vector3(-198 + ((i - 14) * 33.525f), 104.0f, 0.0f);
                seatCardObject[1][i].transform.localPosition = new Vector3(-198 + ((i - 14) * 33.525f), 12.0f, 0.0f);
                seatCardObject[2][i].transform.localPosition = new Vector3(-198 + ((i - 14) * 33.525f), -87.0f, 0.0f);
                seatCardObject[3][i].transform.localPosition = new Vector3(-198 + ((i - 14) * 33.525f), -184.0f, 0.0f);
            }
            seatCardObject[0][i].transform.GetComponent<UISprite>().gameObject.SetActive(false);
            seatCardObject[1][i].transform.GetComponent<UISprite>().gameObject.SetActive(false);
            seatCardObject[2][i].transform.GetComponent<UISprite>().gameObject.SetActive(false);
            seatCardObject[3][i].transform.GetComponent<UISprite>().gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works on index mod 26, so every two-row suit block repeats the same pattern. Rank is 14 -
    /// i/2, so each rank appears twice in a row: index 0 and 1 give "A", 2 gives "K", 25 gives "2"
    /// and 26 starts again at "A".
    /// </summary>
    private string GetColorBackgroundCardNumString(int index) {
        int i = index % 26;
        string cardNumString;
        switch ((14 - (i / 2))) {
            case 14:
                cardNumString = "A";
                break;
            case 11:
                cardNumString = "J";
                break;
            case 12:
                cardNumString = "Q";
                break;
            case 13:
                cardNumString = "K";
                break;
            default:
                cardNumString = 14 - (i / 2) + "";
                break;
        }
        return cardNumString;
    }

    private string GetSeatBackgroundCardNumString(int index) {
        // Values outside 1–15 return null. 1 and 11–13 become letters, and the rest, including 14
        // and 15, print as digits.
        if (index <= 0 || index > 15) {
            return null;
        }
        string cardNumString;
        switch (index) {
            case 1:
                cardNumString = "A";
                break;
            case 11:
                cardNumString = "J";
                break;
            case 12:
                cardNumString = "Q";
                break;
            case 13:
                cardNumString = "K";
                break;
            default:
                cardNumString = index + "";
                break;
        }
        return cardNumString;
    }
    # endregion
}
