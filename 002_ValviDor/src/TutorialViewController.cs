/*
 * Runs the scripted tutorial deal of the card table. OnMessage receives data-layer messages from
 * the TutorialPlaySceneData component (psd) and redraws the hand, played cards, score board, clock
 * and effects for each one. Each tutorial step gates input by showing a tip, mask or pointing hand
 * and by leaving only the scripted hand positions enabled; the player's click then moves the
 * script on through psd.Continue or a psd.GameExecute call. The hand is kept in myCards, rebuilt
 * from psd, sorted, and drawn through SJPoolManager pools, while the touch handlers toggle its
 * selection. At balance, timed Invoke calls chain the money effects, the result panel and its
 * continue button.
 */
using UnityEngine;
using System.Collections;
using ValviDor.MainGame;
using System.Collections.Generic;
using ValviDor.Rules;
using System;
using ValviDor.Model;
using ValviDor.Model.LocalSeat;
using ValviDor.Rules.Analyze;

public class TutorialViewController : MonoBehaviour
{
    //myCardsArr：我的卡牌数组
    public ValviDor.Model.UpCard[] myCards;
    //私人属性
    private Transform m_transform;
    /// <summary>
    /// Eight slots that ShowBeneathCards fills with the buried cards at balance;
    /// ClearShowBeneathCards zeroes m_Number on each slot rather than replacing the array.
    /// </summary>
    private ValviDor.Model.UpCard[] beneathCards = new ValviDor.Model.UpCard[8];
    private GameObject myCardObj;
    private GameObject callOrderBar;
    private GameObject giveUpObj;
    private GameObject liangZhuObj;
    private GameObject chaoDiObj;
    private UIButton outCardBtn;
    private UIButton kouDiBtn;
    /// <summary>
    /// Filled from the QiangZhuGroup children in hierarchy order. SetCallTpyeUI shows or hides the
    /// first five by the flags from psd.GetCanCall, so the group needs at least five buttons.
    /// </summary>
    private UIButton[] callOrderBtn;
    private UILabel kouDiSelectingNum;
    /// <summary>
    /// Horizontal step in pixels between neighbouring played cards. Rows of n cards are centred by
    /// starting at (cardMargin / -2) * (n - 1); with integer division 33 / -2 is -16, so four cards
    /// sit at -48, -15, 18 and 51.
    /// </summary>
    private int cardMargin = 33;
    private PlayerDataMgr playerDataMgr;

    private GameObject maskObj;
    private GameObject tipBox0;
    private GameObject tipBox20;
    private GameObject tipBox50;
    private GameObject tipBox60;
    private GameObject click5;
    private GameObject click30;
    private GameObject click90;
    private GameObject guideSprite70;
    private GameObject tipWireframe40;

    /// <summary>
    /// Sorted hand positions of the eight cards the tutorial makes the player bury. Tip 70 enables
    /// only these and tip 80 selects and locks them, which meets ClickKouDi's need for exactly
    /// eight selected cards.
    /// </summary>
    int[] forceKouDiIndex = new int[] { 17, 18, 19, 24, 25, 30, 31, 32 };

    /// <summary>
    /// Seconds InitMyCards waits after each dealt card, before an extra end-of-frame wait.
    /// </summary>
    private float delayDealCardTime = 0.4f;

    private ValviDor.Model.UpCard[] realGiveCards;
    /// <summary>
    /// Played cards per local seat id 0–3, each array sorted. UpdateOutCardData compares new plays
    /// against it to decide which seats to redraw, and ClearOutCards empties it between tricks.
    /// </summary>
    private Dictionary<int, ValviDor.Model.UpCard[]> currentOutCards = new Dictionary<int, ValviDor.Model.UpCard[]>();
    /// <summary>
    /// Seats 0 and 2 split a play into two rows when it has more than 12 - 5 = 7 cards; seat 3 uses
    /// a single centred row up to top_MaxCardNum and splits only above 12.
    /// </summary>
    private int left_right_MaxCardNum = 12;
    private int top_MaxCardNum = 6;
    private Vector3 myCardPos;
    /// <summary>
    /// One entry per possible hand card (25). GetCardMargin fills MarginArray with the gap after
    /// each card and cardXArray with the running sum of those gaps, which UpdateMyCardUI uses as x
    /// positions while playing with custom margins on.
    /// </summary>
    private float[] cardXArray = new float[25];
    private float[] MarginArray = new float[25];
    /// <summary>
    /// UpdateMyCardUI subtracts 124 from this width, leaving 1056 px for the spread of the hand.
    /// </summary>
    private int myCardScreenL = 1180; //卡牌的区域长

    private GameObject bigShowSprite;
    /// <summary>
    /// Bounds of the contiguous run of the pressed card's kind in the sorted hand, set by
    /// judgeSetCardAniType. A start of -1 means no run is picked, so GetCardMargin uses even
    /// spacing.
    /// </summary>
    private int selectKindStartIndex = -1;
    private int selectKindEndIndex = -1;
    private int selectKindCount;
    /// <summary>
    /// Hand index where the current touch began and where the drag now is; both go back to -1 when
    /// no touch is active.
    /// </summary>
    private int index_touch_start = -1;
    private int index_touch_end = -1;
    /// <summary>
    /// True for 0.1 s after a kind is picked. It blocks drag updates and any new kind pick until
    /// delaySetisExpandAnimation clears it.
    /// </summary>
    private bool isExpandAnimation;

    private SJPoolManager sjPoolManager;
    /// <summary>
    /// Offset from the player centre for the kill effect, indexed by the local seat of the player
    /// who played.
    /// </summary>
    private readonly Vector3[] killOffsets = new Vector3[] { new Vector3(0, -20, 0), new Vector3(OutCardGameObject.cardWidth + 22, -20, 0), new Vector3(0, -20, 0), new Vector3(-OutCardGameObject.cardWidth - 11, -20, 0) };
    //数据驱动
    private TutorialPlaySceneData psd;
    /// <summary>
    /// Indexed by psd.Round (1–6): each entry lists the sorted hand positions the player must play
    /// that round. Entry 0 is null. ClickOutCard accepts a selection only if its size matches the
    /// entry.
    /// </summary>
    private int[][] tutorialOutCards = new int[7][] { null, new int[] { 13, 14, 15, 16 }, new int[] { 7, 8, 9, 10, 11, 12 }, new int[] { 11, 12 }, new int[] { 5, 6, 7, 8, 9, 10, 11, 12 }, new int[] { 4 }, new int[] { 0, 1, 2, 3 } };
    /// <summary>
    /// Pointing-hand position per round. Vector3.zero marks a round with no hand (rounds 0 and 5),
    /// which SetHandGuideSprite skips.
    /// </summary>
    private Vector3[] HandGuideSpritePos = new Vector3[7] { Vector3.zero, new Vector3(166, -238, 0), new Vector3(33, -238, 0), new Vector3(322, -238, 0), new Vector3(250, -238, 0), Vector3.zero, new Vector3(-290, -238, 0) };

    //计分板
    private Transform scoreBoard;
    /// <summary>
    /// Index 0 holds our side's labels and sprite, index 1 the other side's, in all three arrays.
    /// </summary>
    private UILabel[] sidesLabel;
    private UILabel[] sidesLevelLabel;
    private UISprite[] sidesMainSuitPattern;
    private Transform scoreSection;
    private Transform multipleSection;
    /// <summary>
    /// Score and multiplier last drawn on the board. DrawScoreBoard compares psd's values against
    /// them to decide on bounce effects, and ShouldShowPoAnimation uses lastScore to detect the
    /// play that crosses 80.
    /// </summary>
    private int lastMultiple;
    private int lastScore;
    //庄家标识数组
    private GameObject[] bankerIconObjs;
    //全遮罩
    private GameObject fullScreenMask;
    //时钟标签
    private UILabel timeLabel;

    private Transform balanceMultipleSection;
    private UILabel balanceMultipleLabel;

    //网络状态
    private int lastApnState;
    /// <summary>
    /// Pairs with lastApnState, the network type last drawn; Update redraws this sprite only when
    /// LocalStorage.CurrentApn differs from it.
    /// </summary>
    private UISprite networkSign;
    //个人信息
    //匿名用户默认头像
    public Texture2D guestTexture;
    /// <summary>
    /// Seat roots indexed by local seat id in the order set in InitPersonalInfoDisplay. Only seat
    /// 1, the local player, gets a name, coin count and avatar filled in.
    /// </summary>
    private Transform[] personalInfoRoots;
    private UILabel[] nickNames = new UILabel[4];
    private UILabel[] beans = new UILabel[4];
    private UIButton[] avatarButtons = new UIButton[4];
    private UITexture[] avatars = new UITexture[4];
    //出牌时钟
    private Transform clockSection;
    private Transform clock;
    private UILabel clockNumberLabel;
    /// <summary>
    /// Timer value last handled by SetClockNumber, so each warning sound plays once per change of
    /// psd.TimerNum instead of once per frame.
    /// </summary>
    private float lastClockNumber = 0.0f;
    //偏移数组
    private readonly Vector3[] clockOnDeskOffset = new Vector3[] {
        new Vector3(-25, -60, 0), new Vector3(0, -60, 0), new Vector3(25, -60, 0), new Vector3(65, -60, 0)
    };

    /// <summary>
    /// Set once the balance sequence in OnBalance begins.
    /// </summary>
    private bool displayingBalance = false;

    private bool hasShowShareOnce;

    private GameObject gameBalancePanel;
    /// <summary>
    /// Banker mark positions on the result panel, indexed by local seat id. A seat outside 0–3
    /// throws, which DisplayBigBalance and BalanceAnimation catch and log.
    /// </summary>
    private readonly Vector3[] balanceBankerIconPosition = new Vector3[4] {
        new Vector3(432f, -33f, 0),
        new Vector3(-4f, -33f, 0),
        new Vector3(432f, -74f, 0),
        new Vector3(-4f, -74f, 0)
    };
    /// <summary>
    /// Per-seat offset from the player centre for the gain or loss effect spawned by
    /// ShowScoreAnimation.
    /// </summary>
    private readonly Vector3[] balanceScoreAnimationOffset = new Vector3[4] {
        new Vector3(-160, 0, 0),
        new Vector3(-54, -180, 0),
        new Vector3(54, 0, 0),
        new Vector3(-54, 0, 0)
    };

    /// <summary>
    /// Keeps the screen awake, caches psd, then finds every UI element once. psd must be set here
    /// because OnEnable, which Unity calls after Awake, subscribes to it, and InitCardObject must
    /// come before any message handler uses the hand root or pools.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        psd = GetComponent<TutorialPlaySceneData>();

        InitExitButton();

        InitScoreBoard();

        InitNetworkStateDisplay();

        InitPersonalInfoDisplay();

        InitClock();

        InitCardObject();
        InitOtherElements();
    }

    void OnEnable()
    {
        // Subscribe and unsubscribe in matching pairs so a disabled controller gets no data-layer
        // messages.
        psd.OnDataLayerMessage += OnMessage;
    }

    void OnDisable()
    {
        psd.OnDataLayerMessage -= OnMessage;
    }

    void Start()
    {
        // Background music first, then the quick-game flag is cleared only when both LocalStorage
        // flags are set.
        GameTools.PlaySound(TSoundKindType.kSoundKind_Background, TSoundType.kGameSound_GameBG);
        if (LocalStorage.IsQuickGame && LocalStorage.CanShowQuickStatrtButton)
        {
            LocalStorage.IsQuickGame = false;
        }
        DrawScoreBoard();
        // Asks for the status of the one mission id in idArray; SetBalanceContinueButtonEvent
        // later reads the matching LocalStorage.M81Stat.
        int[] idArray = new int[1] { 81 };
        TSDKWrapper.Instance.QueryTutorialMissionStatus(1, idArray);
    }

    void Update()
    {
        UpdateNetworkState();
        SetClockNumber();
        // Escape and Menu are the keys Unity reports for the device back and menu buttons; either
        // one opens the exit alert.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
        {
            Alert.ShowExitAlert();
        }      
    }

    void OnDestroy()
    {
        // Frees pooled card objects when the table is destroyed.
        if (sjPoolManager != null)
        {
            sjPoolManager.Destory();
        }
    }

    public void OnGameStart()
    {
        // Deals positions 0 to 9 of the first-send list; when that finishes InitMyCards shows tip
        // 5, whose click deals positions 10 to 24.
        StartCoroutine(InitMyCards(20, 0, 10));
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Start);
        DrawScoreBoard();

        // A trump value of 14 becomes 1 so NumberToCard shows "A"; other values pass straight
        // through, e.g. 12 shows "Q" and 7 shows "7".
        int trump = psd.bankerTrumpNumber == 14 ? 1 : psd.bankerTrumpNumber;
        string cardName = NumberToCard(trump);
        string s = string.Format("本局打{0}", cardName);
        GameObject tip = RookieGuide.Instantiate("Prefabs/Game/Text_TrumpTip");
        if (tip != null)
        {
            tip.SetActive(false);
            RookieGuide guide = tip.GetComponent<RookieGuide> ();
            if (guide != null)
            {
                tip.transform.localPosition = new Vector3(0, 85);
                tip.SetActive(true);
                guide.ShowConstantTip(s);
            }
        }
    }

    private void SetHandGuideSprite()
    {
        // Rounds with a zero entry get no pointing hand. psd.Round must be 0–6 or the array lookup
        // throws.
        if (HandGuideSpritePos[psd.Round] == Vector3.zero)
        {
            return;
        }
        Transform sprite = transform.FindChild("handGuide/guideSprite");
        sprite.gameObject.SetActive(true);
        sprite.localPosition = HandGuideSpritePos[psd.Round];
    }

    private void SetHandCardEnabled()
    {
        // All cards are first raised into hover, disabled and deselected, then only this round's
        // scripted positions are enabled. In round 2, for example, positions 7 to 12 are the only
        // six cards the player can touch.
        SetHandGuideSprite();
        for (int i = 0; i < myCards.Length; i++)
        {
            myCards[i].bHover = true;
            myCards[i].Disabled = true;
            myCards[i].bSelect = false;
        }
        for (int i = 0; i < tutorialOutCards[psd.Round].Length; i++)
        {
            myCards[tutorialOutCards[psd.Round][i]].bHover = false;
            myCards[tutorialOutCards[psd.Round][i]].Disabled = false;
        }
        UpdateMyCardUI();
    }

    private void SetTutorialTipLabelEnabled(bool enabled)
    {
        // Only rounds 1 to 6 have a label. The path joins the round and "1", e.g. round 3 gives
        // "Tip Label 31".
        if (psd.Round <= 0 || psd.Round > 6)
        {
            return;
        }
        string path = string.Format("Tip Label {0}1", psd.Round.ToString());
        transform.Find(path).gameObject.SetActive(enabled);
    }

    private void OnTutorialRoundBegin()
    {
        // The round only begins visibly when the local player (seat 1) is the one to act.
        if (ActiveLocalSeatId == 1)
        {
            SetHandCardEnabled();
            SetTutorialTipLabelEnabled(true);
        }
    }

    private void OnTutorialRoundEnd()
    {
        // Called by name through Invoke. It shows "Tip Box <round>1", whose click goes to
        // OnTutorialTipBoxClicked.
        string path = string.Format("Tip Box {0}1", psd.Round.ToString());
        transform.Find(path).gameObject.SetActive(true);
    }

    /// <summary>
    /// Bound from the UI. It closes the first tip box, which StartOutCard opened, and starts round
    /// 1.
    /// </summary>
    public void OnTutorialTipBoxClicked0()
    {
        transform.Find("Tip Box 01").gameObject.SetActive(false);
        OnTutorialRoundBegin();
    }

    public void OnTutorialTipBoxClicked(GameObject obj)
    {
        // Shared handler for the round-end tip boxes: it hides the clicked box and lets psd run
        // the next scripted step.
        obj.SetActive(false);
        psd.Continue();
    }

    private void OnTutorialSelectedOneCard()
    {
        // While playing, one touch on an allowed card selects the whole scripted set and disables
        // it, so it can't be deselected, then points the finger at the Play button. While burying,
        // it moves on to tip 80, which does the same for the forced eight.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE)
        {
            SetTutorialTipLabelEnabled(false);
            if (ActiveLocalSeatId == 1)
            {
                for (int i = 0; i < tutorialOutCards[psd.Round].Length; i++)
                {
                    myCards[tutorialOutCards[psd.Round][i]].bSelect = true;
                    myCards[tutorialOutCards[psd.Round][i]].Disabled = true;
                }
                transform.Find("PlayCardBtn/Finger").gameObject.SetActive(true);
            }
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
        {
            ShowTips (80);
        }
        UpdateMyCardUI();
        transform.FindChild("handGuide/guideSprite").gameObject.SetActive(false);
    }

    private void OnTutorialGiveCard()
    {
        // The tip label is hidden and shown again only for the local player's turn, so it stays
        // visible only while seat 1 acts.
        if (ActiveLocalSeatId == 1)
        {
            SetHandCardEnabled();
        }
        SetTutorialTipLabelEnabled(false);
        if (ActiveLocalSeatId == 1)
        {
            SetTutorialTipLabelEnabled(true);
        }
        // After a complete trick, only rounds 1, 3 and 6 show a round-end box, 1.5 s later.
        if (psd.IsFinishThisLound)
        {
            if (psd.Round == 1 || psd.Round == 3 || psd.Round == 6)
            {
                Invoke("OnTutorialRoundEnd", 1.5f);
            }
        }
    }

    private void OnConfirmOpppnentCards(int[] cards)
    {
        // Sends the eight buried card bytes built by ClickKouDi.
        psd.GameExecuteSetBeneath(cards, 1);
    }

    private void OnGiveUpChaoDiClick()
    {
        psd.GameExecuteGiveUpBeneath();
    }

    private void OnOutCardButtonClicked(int[] cardsByte, int remainCardNum)
    {
        psd.GameExecuteGiveCard(cardsByte, remainCardNum);
        // The finger shown by OnTutorialSelectedOneCard is hidden once the play is sent.
        transform.Find("PlayCardBtn/Finger").gameObject.SetActive(false);
    }

    private void ExitGame()
    {
        // The data layer is told first, then the lobby scene is loaded.
        psd.ExitGame();
        Application.LoadLevel("XuanChang");
    }

    private void OnBalance()
    {
        // Banker icons, clock and popups are settled before the score moves from psd.TotalScore to
        // ResultTotal and the buried cards are drawn.
        displayingBalance = true;
        DrawBankerIcon();
        DrawClock();
        RemoveAllPopups();
        ShowScoreChange(true, psd.TotalScore, ResultTotal);
        ShowBeneathCards();
        PlayChaoDiSound();
        // The multiplier badge appears only when both the multiplier and the buried score are
        // positive.
        if (psd.ResultMultyOfBeneathScore > 0 && psd.BeneathScore > 0) {
          balanceMultipleSection.gameObject.SetActive(true);
          balanceMultipleLabel.text = psd.ResultMultyOfBeneathScore + "倍";
        }
        // Invoked by name: money effects at 3 s, result panel at 6 s.
        Invoke("ShowScoreAnimation", 3f);
        Invoke("ShowGameResult", 6f);
        // Only the small and hand card pools are cleared; the buried cards just drawn use out-card
        // pool objects through DrawCard, so they stay on screen.
        sjPoolManager.ClearSCardPool();
        sjPoolManager.ClearLCardPool();
    }

    private void ShowBeneathUI()
    {
        // Invoked by name 2 s after a counter-bury selection message, and called directly in the
        // other case.
        DrawClock();
        DrawFullScreenMask();
    }

    private string NumberToCard(int number)
    {
        // 11–13 and 1 become letters; any other number is shown as digits, so 14 would read "14",
        // which is why OnGameStart maps 14 to 1 first.
        switch (number)
        {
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

    private void RemoveAllPopups()
    {
        // Only the PersonalInfo popup is closed, and only the first instance FindObjectOfType
        // returns.
        UnityEngine.MonoBehaviour[] gameObjectToRemove = new UnityEngine.MonoBehaviour[] { FindObjectOfType<PersonalInfo>() };

        foreach (UnityEngine.MonoBehaviour component in gameObjectToRemove)
        {
            if (component != null)
            {
                Destroy(component.gameObject);
            }
        }
    }

    private Vector3 GetPlayerElementCenter(int localSeatId)
    {
        // Anchor point for each local seat that most seat-relative layouts add their offsets to.
        // Seat 1 is a fixed point, the others are derived from their seat roots, and any other id
        // gives the origin.
        switch (localSeatId)
        {
            case 0: return personalInfoRoots [0].localPosition + new Vector3(-121f, -90, 0);
            case 1: return new Vector3(0f, -22, 0);
            case 2: return personalInfoRoots [2].localPosition + new Vector3(121, -90, 0);
            case 3: return personalInfoRoots [3].localPosition + new Vector3(-168, -90, 0);
        }
        return new Vector3(0f, 0f, 0f);
    }

    private int ResultTotal
    {
        // Final score including buried points, e.g. TotalScore 60 with multiplier 2 and
        // BeneathScore 10 gives 80.
        get { return psd.TotalScore + psd.ResultMultyOfBeneathScore * psd.BeneathScore; }
    }

    private bool ShouldShowPoAnimation
    {
        // True only for the play that takes the score from below 80 to 80 or more, so lastScore
        // must still hold the value from before that play when this is read.
        get { return (lastScore < 80 && psd.TotalScore >= 80); }
    }

    private bool IsMyLastAutoOutCard()
    {
        // True when the local player acts and either psd reports the last turn or the hand has
        // exactly one card; used to hide the clock and the Play button.
        return ActiveLocalSeatId == 1 && (psd.GetIsLastTurn() || (psd.GetMySelfCards() != null && psd.GetMySelfCards().Length == 1));
    }

    private int ActiveLocalSeatId
    {
        get
        {
            // Maps the game status to the local seat expected to act. The calling phase returns
            // seat 1, and 4 means no seat (idle, settle and any other status).
            switch (psd.GameStatus)
            {
            case HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH:
                return LocalSeatHelper.NextSeat(psd.whoIsAntiBeneath);
            case HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH:
                return psd.whoIsBanker;
            case HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH:
                return psd.whoIsOrderer;
            case HuanLeGameSo.GAME_STATUS.GS_GIVE:
                return psd.whoisOnTurn;
            case HuanLeGameSo.GAME_STATUS.GS_ORDER:
                return 1;
            default:
                return 4;
            }
        }
    }

    private int[][] PackRealOutCard()
    {
        // Reorders the played cards so entry i belongs to the seat i steps after psd.whoIsFirst as
        // given by LocalSeatHelper.NextSeat, which is the order Facade.Table.Deals takes them in.
        int[][] arr = new int[4][];
        for (int i = 0; i < 4; i++)
        {
            arr [i] = psd.m_GetBigRealCards [LocalSeatHelper.NextSeat(psd.whoIsFirst, i)];
        }
        return arr;
    }

    public void OnMessage(DataLayerMessage type)
    {
        // Central dispatcher for data-layer messages; each case redraws only the parts its message
        // changes.
        switch (type)
        {
            case DataLayerMessage.Initialize:
                DrawScoreBoard();
                break;
            case DataLayerMessage.GameStart:
                OnGameStart();
                break;
            case DataLayerMessage.Balance:
                OnBalance();
                break;
            case DataLayerMessage.CallOrder:
                DrawScoreBoard(true);
                CallOrder();
                break;
            case DataLayerMessage.SelectOpponentCard:
                // For a counter-bury, the clock is hidden at once and the bury UI appears 2 s
                // later. DelayShowBeneathCard runs immediately in both cases.
                if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
                {
                    DrawClock(true);
                    Invoke("ShowBeneathUI", 2);
                }
                else
                {
                    ShowBeneathUI();
                }
                DelayShowBeneathCard();
                break;
            case DataLayerMessage.ConfirmBeneath:
                DrawClock();
                DrawFullScreenMask();
                ConfirmBeneath();
                break;
            case DataLayerMessage.StartOutCard:
                // Snapshot of the score before the first play, so the first ShouldShowPoAnimation
                // check compares against it.
                lastScore = psd.TotalScore;
                StartOutCard();
                break;
            case DataLayerMessage.GiveCard:
                // GiveCard runs its effect choice before DrawScoreBoard updates lastScore, so
                // ShouldShowPoAnimation still sees the score from before this play.
                GiveCard(false);
                DrawClock();
                DrawScoreBoard(true);
                OnTutorialGiveCard();
                break;
            case DataLayerMessage.NewGiveRound:
                // Round 1 begins through the first tip box instead.
                if (psd.Round != 1)
                {
                    OnTutorialRoundBegin();
                }
                DrawClock();
                ShowOutCardBar();
                // On the last turn the finished trick and the big-card mark stay visible.
                if (!psd.GetIsLastTurn())
                {
                    SetBigSpriteVisible(false);
                    ClearOutCards();
                }
                break;
            case DataLayerMessage.TutorialShowTip:
                ShowTips(psd.TipIndex);
                break;
            default:
                Logger.Log("unhandled message " + type);
                break;
        }
    }

    private void InitExitButton()
    {
        // Unlike ExitGame, this button reports a tutorial give-up and loads the lobby without
        // calling psd.ExitGame.
        UIButton button = transform.Find("XiaLaButton").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(() => {
            TSDKWrapper.Instance.ReportRookieGiveUp();
            Application.LoadLevel("XuanChang");
        }));
    }

    ~TutorialViewController()
    {
        Debug.Log("TutorialViewController Actually Destroied");
    }

    private void InitScoreBoard()
    {
        // The multiplier label is found outside the score board, under "chaodi/beishu".
        multipleSection = transform.Find("chaodi/beishu/Label");
        scoreBoard = transform.Find("DuiJuBox");
        sidesLabel = new UILabel[] { scoreBoard.Find("Label_w").GetComponent<UILabel>(), scoreBoard.Find("Label_d").GetComponent<UILabel>() };
        sidesLevelLabel = new UILabel[] { scoreBoard.Find("Label_wofang").GetComponent<UILabel>(), scoreBoard.Find("Label_duifang").GetComponent<UILabel>()};
        sidesMainSuitPattern = new UISprite[] { scoreBoard.Find("Sprite_wofang").GetComponent<UISprite>(), scoreBoard.Find("Sprite_duifang").GetComponent<UISprite>() };
        scoreSection = scoreBoard.Find("Label_this_score");
    }

    private void ResetScoreBoard()
    {
        // Off the table the board is hidden, but the baselines are still synced so a later
        // animated draw doesn't replay old changes.
        scoreBoard.gameObject.SetActive(false);
        multipleSection.GetComponent<UILabel>().text = psd.MultipleNow.ToString();
        lastScore = psd.TotalScore;
        lastMultiple = psd.MultipleNow;
    }

    private void DrawScoreBoard(bool shouldPlayScoreAndMultipleAnimation = false)
    {
        if (!psd.OnTable)
        {
            ResetScoreBoard();
            return;
        }
        scoreBoard.gameObject.SetActive(true);
        bool isOurSide = LocalSeatHelper.IsOurSide(psd.whoIsBanker);
        // A banker of 4 means none, so neither side's labels get the gradient.
        bool[] colorfulArray = new bool[] { psd.whoIsBanker != 4 && isOurSide, psd.whoIsBanker != 4 && !isOurSide };
        for (int i = 0; i < 2; i ++)
        {
            sidesLabel[i].applyGradient = colorfulArray[i];
            sidesLevelLabel[i].applyGradient = colorfulArray[i];
        }
        //若计分板上数字有变化则播放弹跳效果
        if (shouldPlayScoreAndMultipleAnimation)
        {
            if (lastScore != psd.TotalScore)
            {
                ShowScoreChange(false, lastScore, psd.TotalScore);
            }
            // A lastMultiple of 0 is skipped so the ratio never divides by zero. Otherwise the
            // bubble shows the factor, e.g. 2 to 8 shows "×4".
            if (lastMultiple != 0 && lastMultiple != psd.MultipleNow)
            {
                ShowScoreOrMultipleChange(multipleSection, "×" + psd.MultipleNow / lastMultiple, psd.MultipleNow, new Vector3(0, 121, 0));
            }
        }
        else
        {
            scoreSection.GetComponent<UILabel>().text = psd.TotalScore.ToString();
            multipleSection.GetComponent<UILabel>().text = psd.MultipleNow.ToString();
        }
        lastScore = psd.TotalScore;
        lastMultiple = psd.MultipleNow;
        sidesLevelLabel[0].text = NumberToCard(psd.OurLevel);
        sidesLevelLabel[1].text = NumberToCard(psd.OtherLevel);
        sidesMainSuitPattern[0].gameObject.SetActive(false);
        sidesMainSuitPattern[1].gameObject.SetActive(false);
        // The suit sprite is shown only for a set order value and a banker seat of 1 to 3. An
        // order value of 14 uses "NT_rights"; any other uses mainSuit indexed by m_OrderShape.
        if (psd.m_OrderValue != -1 && 0 < psd.whoIsBanker && psd.whoIsBanker < 4)
        {
            string[] mainSuit = new string[] { "NT_right", "heitao_right", "hongtao_right", "meihua_right", "fangkuai_right" };
            string spriteName = psd.m_OrderValue == 14 ? "NT_rights" : mainSuit[psd.m_OrderShape];
            int index = isOurSide ? 0 : 1;
            sidesMainSuitPattern[index].gameObject.SetActive(true);
            sidesMainSuitPattern[index].spriteName = spriteName;
        }
    }

    private void ShowScoreChange(bool isResultScore, int from, int to)
    {
        // Example: from 40 to 65 shows "+25分". Result bubbles start higher (163) than in-game ones
        // (121).
        int change = to - from;
        Vector3 peakDislocation = isResultScore ? new Vector3 (0, 163, 0) : new Vector3 (0, 121, 0);
        if (change != 0)
        {
            ShowScoreOrMultipleChange(scoreSection, "+" + change + "分", to, peakDislocation);
            // The score sound is skipped for the result, on the last turn, and on the play
            // crossing 80, where DrawPoAnimation plays its own sound.
            if (!isResultScore && !psd.GetIsLastTurn() && !ShouldShowPoAnimation)
            {
                GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Score);
            }
        }
    }

    /// <summary>
    /// Spawns a flying label at pos and tweens it to the target label. When the tween ends it shows
    /// the target's hammer effect, writes the number 0.5 s later and destroys the flying label, so
    /// the board keeps the old value until then. EventDelegate.Set replaces any earlier onFinished
    /// handler on the new tween.
    /// </summary>
    private void ShowScoreOrMultipleChange(Transform label, string str, int number, Vector3 pos)
    {
        //将插值动画保存在obj中，要先于Coroutine声明
        GameObject obj;
        //此类特效GameObject挂有Destroy组件，自行销毁
        obj = (GameObject)NGUITools.AddChild(gameObject, Resources.Load<GameObject>("Prefabs/Prefabs_effects/jiafen_Label"));
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;
        //为插值动画obj指定目标位置
        obj.GetComponent<TweenTransform>().to = label;
        //播放“+分数”动画
        obj.transform.FindChild("GameObject/jiafen_Label").GetComponent<UILabel>().text = str;
        TweenTransform tf = obj.GetComponent<TweenTransform>();
        //当动画完毕时执行
        EventDelegate.Set(tf.onFinished, () =>
                          {
                              //播锤子动画
                              label.Find("douzi_jia").gameObject.SetActive(true);
                              //闪动之前，现将数值变为闪动后数值
                              StartCoroutine(ChangeScoreOrMultiple(label, number));
                              //销毁插值动画
                              Destroy(obj);
                              obj = null;
                          });
    }

    private IEnumerator ChangeScoreOrMultiple(Transform label, int number) {
        // Runs on this controller, so it stops if the controller is disabled or destroyed within
        // the 0.5 s.
        yield return new WaitForSeconds(0.5f);
        label.GetComponent<UILabel>().text = number.ToString();
    }

    private void InitOtherElements()
    {
        bankerIconObjs = new GameObject[4];
        for (int i = 0; i < 4; i ++)
        {
            // Icons "Zhuang0" to "Zhuang3" are indexed by local seat id.
            bankerIconObjs[i] = transform.Find("Zhuang" + i).gameObject;
        }
        fullScreenMask = transform.Find("FullScreenMasker").gameObject;
        timeLabel = transform.Find("Time/TimeLabel").GetComponent<UILabel>();
        // Invoked by name every second, starting at once.
        InvokeRepeating("UpdateTimeDisplay", 0f, 1f);
        balanceMultipleSection = transform.Find("BeishuSprite");
        balanceMultipleLabel = balanceMultipleSection.Find("BeishuLabel").GetComponent<UILabel>();
    }

    private void DrawFullScreenMask()
    {
        // The full-screen mask is shown only while the local player is the one burying cards.
        fullScreenMask.gameObject.SetActive(
                (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
                    && ActiveLocalSeatId == 1);
    }

    private void DrawBankerIcon()
    {
        for (int i = 0; i < 4; i ++)
        {
            // The mark is shown only at the banker's seat and only while on the table; a banker of
            // 4 hides all four.
            bankerIconObjs[i].transform.Find("zhuangjia").gameObject.SetActive(psd.OnTable && (i == psd.whoIsBanker));
        }
    }

    private void UpdateTimeDisplay()
    {
        // 24-hour clock.
        timeLabel.text = DateTime.Now.ToString("HH:mm");
    }

    private void InitNetworkStateDisplay()
    {
        networkSign = transform.Find("Time/NetworkChange").GetComponent<UISprite>();
        NetworkChangeNotify();
    }

    private void UpdateNetworkState()
    {
        // Polled from Update; the sprite is redrawn only when the network type changes.
        if (lastApnState != LocalStorage.CurrentApn)
        {
            NetworkChangeNotify();
        }
    }

    private void NetworkChangeNotify()
    {
        Logger.Log("NetworkChangeNotify:" + LocalStorage.CurrentApn);
        var temp = new System.Text.StringBuilder(); ;
        temp.Append("NetworkChange");
        temp.Append(LocalStorage.CurrentApn);
        // Values of 3 or more share "NetworkChange2"; lower values append the number, e.g. 1 gives
        // "NetworkChange1". The value is stored afterwards so UpdateNetworkState fires only on the
        // next change.
        networkSign.spriteName = LocalStorage.CurrentApn >= 3 ? "NetworkChange2" : temp.ToString();
        lastApnState = LocalStorage.CurrentApn;
    }

    private void InitPersonalInfoDisplay()
    {
        // All four seat roots must have the same child paths or the lookups below throw.
        personalInfoRoots = new Transform[] { transform.Find("youbian"), transform.Find("xiabian"), transform.Find("zuobian"), transform.Find("shangbian") };
        for (int i = 0; i != personalInfoRoots.Length; ++i)
        {
            nickNames[i] = personalInfoRoots[i].Find("Label(name)").GetComponent<UILabel>();
            beans[i] = personalInfoRoots[i].Find("Label(dou)").GetComponent<UILabel>();
            avatarButtons[i] = personalInfoRoots[i].Find("Sprite").GetComponent<UIButton>();
            avatars[i] = personalInfoRoots[i].Find("Sprite/Sprite(face)/Texture").GetComponent<UITexture>();
        }
        beans[1].text = GetBeanString(LocalStorage.Coin);
        // Clicking the local avatar opens the ranking info popup for oneself; VipStatus must hold
        // a value at click time, since .Value is read.
        avatarButtons[1].onClick.Add(new EventDelegate(() => {
                        RankingPersonalInfoWrapper.Instantiate(LocalStorage.Uin, LocalStorage.NickString,
                                LocalStorage.AvatarUrl, LocalStorage.VipStatus.Value.isQQVip, LocalStorage.VipStatus.Value.isSuperVip,
                                false, PlayerType.Myself, TSDKPlatform.NotSpecified);
        }));
        nickNames[1].text = LocalStorage.NickString;
        // Guests get the texture assigned in the inspector; everyone else loads the remote avatar.
        if (LoginManager.IsGuest)
        {
            avatars[1].mainTexture = guestTexture;
        }
        else
        {
            ImageProvider.Instance.SetRemoteImage(avatars[1], LocalStorage.AvatarUrl);
        }
    }

    private string GetBeanString(long? bean)
    {
        // Integer division truncates before the final division by 100d, so results keep two
        // decimals. 123,456,789 gives 123 / 100 = "1.23亿", 56,789 gives 567 / 100 = "5.67万", 9,999
        // stays "9999", and null gives "-".
        if (!bean.HasValue)
            return "-";
        if (bean.Value >= 100000000)
        {
            //亿
            double x = bean.Value / 1000000 / 100d;
            return x + "亿";
        }
        else if(bean.Value >= 10000)
        {
            //万
            double x = bean.Value / 100 / 100d;
            return x + "万";
        }
        return bean.Value + "";
    }

    private void InitClock()
    {
        // The outer "Timer" is moved around the table and the inner "Timer" is rotated and
        // animated; the clock starts hidden.
        clockSection = transform.Find("Timer");
        clock = clockSection.Find("Timer");
        clockNumberLabel = clock.Find("Timer(Label)").GetComponent<UILabel>();
        ResetClock();
    }

    private void ResetClock()
    {
        clockSection.gameObject.SetActive(false);
        // Rotation is reset and stopped, and the animator's time-over flag cleared, so a reused
        // clock starts still.
        clock.GetComponent<TweenRotation>().ResetToBeginning();
        clock.GetComponent<TweenRotation>().enabled = false;
        clock.GetComponent<Animator>().SetBool("isTimeOver", false);
    }

    private void SetClockNumber()
    {
        // Called every frame while the clock is shown. At 5 s or less the shake tween runs; above
        // that it is stopped and reset. The animator flag is set only for values in (0, 5].
        if (clockSection.gameObject.activeSelf)
        {
            TweenRotation tweenRotation = clock.GetComponent<TweenRotation>();
			if (psd.TimerNum <= 5.00f)
            {
                tweenRotation.enabled = true;
            }
            else
            {
                tweenRotation.enabled = false;
                tweenRotation.ResetToBeginning();
            }
            clock.GetComponent<Animator>().SetBool("isTimeOver", (psd.TimerNum <= 5.00f && psd.TimerNum > 0.00f));
            // Format "00" pads to two digits, e.g. 7 shows "07".
            clockNumberLabel.text = psd.TimerNum.ToString("00");
            // Sounds play once per timer value change and only on the local player's turn while
            // playing: exactly 5 gives the clock sound and values between 0 and 5 the reminder.
            // The check relies on exact float equality with 5.00f.
            if (lastClockNumber != psd.TimerNum)
            {
                lastClockNumber = psd.TimerNum;
                if (psd.TimerNum == 5.00f)
                {
                    if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.whoisOnTurn == 1)
                    {
                        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Clock);
                    }
                } else if (psd.TimerNum > 0.00f && psd.TimerNum < 5.00f)
                {
                    if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.whoisOnTurn == 1)
                    {
                        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Remind);
                    }
                }
            }
        }
    }

    private void DrawClock(bool forceHide = false)
    {
        // Hidden when forced, inactive, idle or settling, during the local player's trusted turn,
        // and on the last or single-card turn.
        if (forceHide || !psd.ClockActive || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_IDLE || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_SETTLE)
        {
            clockSection.gameObject.SetActive(false);
            return;
        }
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.IsTrust() && ActiveLocalSeatId == 1)
        {
            clockSection.gameObject.SetActive(false);
            return;
        }
        else if (IsMyLastAutoOutCard() || psd.GetIsLastTurn())
        {
            clockSection.gameObject.SetActive(false);
            return;
        }
        clockSection.gameObject.SetActive(true);
        // Calling, and the local player's counter-bury, use a fixed spot. Bury phases put the
        // local player's clock near the hand and others' at their seat; every other case uses the
        // acting seat's centre plus clockOnDeskOffset.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER || (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH && ActiveLocalSeatId == 1))
        {
            clockSection.localPosition = new Vector3(-337, -72, 0);
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
        {
            clockSection.localPosition = ActiveLocalSeatId == 1 ? new Vector3(94, 98, 0) : GetPlayerElementCenter(ActiveLocalSeatId) + clockOnDeskOffset[ActiveLocalSeatId];
        }
        else
        {
            clockSection.localPosition = GetPlayerElementCenter(ActiveLocalSeatId) + clockOnDeskOffset[ActiveLocalSeatId];
        }
    }

    public void ShowGameResult()
    {
        // Invoked by name 6 s after OnBalance.
        balanceMultipleSection.gameObject.SetActive(false);
        RemoveAllPopups();
        DisplayBigBalance();
    }

    private void PlayChaoDiSound()
    {
        // The voice follows the local player's gender. Sound plays only when the multiplier is
        // positive: the previous banker's side picks "ours" or "others", and a positive
        // BeneathScore picks billed over rejected.
        TSoundKindType Type = GetFilePathByGender(1);
        if (psd.ResultMultyOfBeneathScore > 0)
        {
            if (!LocalSeatHelper.IsOurSide(psd.whoPreviousBanker))
            {
                GameTools.PlaySound(Type, psd.BeneathScore > 0 ? TSoundType.kGenderSound_OthersChaodiBilled : TSoundType.kGenderSound_OthersChaodiRejected);
            }
            else
            {
                GameTools.PlaySound(Type, psd.BeneathScore > 0 ? TSoundType.kGenderSound_OurChaodiBilled : TSoundType.kGenderSound_OurChaodiRejected);
            }
        }
    }

    private void ShowScoreAnimation()
    {
        //磨银子动画
        GameObject addMoney = Resources.Load<GameObject>("Prefabs/Prefabs_effects/AddMoney");
        GameObject deleteMoney = Resources.Load<GameObject>("Prefabs/Prefabs_effects/DeleteMoney");
        // The trick display is cleared before the per-seat effects appear.
        SetBigSpriteVisible(false);
        ClearOutCards();
        for (int i = 0; i < 4; i ++)
        {
            int change = psd.GetResultScoreOrMoneyByLocalSeatID(i);
            // A change of zero counts as a loss, so it uses the DeleteMoney prefab and shows "0".
            GameObject money = (GameObject)NGUITools.AddChild(gameObject, change > 0 ? addMoney : deleteMoney);
            money.GetComponentInChildren<UISprite>().enabled = true;
            money.GetComponentInChildren<UILabel>().text = change > 0 ? "+" + change : change.ToString();
            money.transform.localPosition = GetPlayerElementCenter(i) + balanceScoreAnimationOffset[i];
        }
    }

    private void DisplayBigBalance()
    {
        Logger.Log("gamebalance begin");
        bool isWin = true;
        GameObject balancePrefab = isWin ? Resources.Load<GameObject>("Prefabs/Prefabs_effects/TutorialGameWin") : Resources.Load<GameObject>("Prefabs/Prefabs_effects/GameLose");
        if (balancePrefab)
        {
            // The result panel is a child of this controller, and its exit button is hidden.
            gameBalancePanel = NGUITools.AddChild(transform.gameObject, balancePrefab);
            if (gameBalancePanel)
            {
                gameBalancePanel.transform.Find("tuichuButton").gameObject.SetActive(false);
            }
        }
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, isWin ? TSoundType.kGameSound_Win : TSoundType.kGameSound_Lose);
        // Nothing below runs if the panel could not be created.
        if (null == gameBalancePanel)
        {
            return;
        }
        if (isWin)
        {
            UILabel levelUpLabel = gameBalancePanel.transform.Find("shengji/shengjiLabel").GetComponent<UILabel>();
            levelUpLabel.gameObject.transform.parent.gameObject.SetActive(false);
            UISprite guangSprite = gameBalancePanel.transform.Find("tiaofuSprite/xiaoGuang").GetComponent<UISprite>();
            // When the previous banker is on our side and the result is below 40, a result of 0
            // uses "daguang" and any other "xiaoguang"; otherwise the sprite is hidden.
            if (LocalSeatHelper.IsOurSide(psd.whoPreviousBanker) && ResultTotal < 40)
            {
                guangSprite.spriteName = ResultTotal == 0 ? "daguang" : "xiaoguang";
            }
            else
            {
                guangSprite.gameObject.SetActive(false);
            }
            // Level gain wraps round 13, e.g. last level 12 and current 2 gives (2 - 12 + 13) % 13
            // = 3, "升3级"; a gain of 0 hides the label.
            int levelUp = (psd.OurLevel - psd.OurLastLevel + 13) % 13;
            levelUpLabel.transform.parent.gameObject.SetActive(levelUp != 0);
            levelUpLabel.text = "升" + levelUp + "级";
            ShowShareElements();
        }

        gameBalancePanel.transform.Find("tiaofuSprite/ScoreLabel").GetComponent<UILabel>().text = ResultTotal.ToString();

        Logger.Log("结算：倍数" + psd.ResultMultyOfBeneathScore + " 底分" + psd.BeneathScore + " 当前" + psd.TotalScore);

        bool bSelectChou = false;
        gameBalancePanel.transform.Find("tiaofuSprite/piaofen").GetComponent<UISprite>().enabled = !bSelectChou;
        UILabel money_text = gameBalancePanel.transform.Find("tiaofuSprite/money_scoreLabel").GetComponent<UILabel>();
        int val = psd.GetResultScoreOrMoneyByLocalSeatID(1);
        // Example: 30 shows "+ 30" and -30 shows "- 30".
        string moneyStr = val >= 0 ? "+ " + val : "- " + Math.Abs(val);
        if (bSelectChou)
        {
            moneyStr += "积分";
        }
        money_text.text = moneyStr;

        PlayerDataVO[] playerDatas = PlayerDataMgr.Instance.M_PlayerData;
        UILabel[] nicknames = new UILabel[] { gameBalancePanel.transform.Find("wenzi0_2/LabelName0").GetComponent<UILabel>(), gameBalancePanel.transform.Find("wenzi1_3/LabelName1").GetComponent<UILabel>(),
                    gameBalancePanel.transform.Find("wenzi0_2/LabelName2").GetComponent<UILabel>(), gameBalancePanel.transform.Find("wenzi1_3/LabelName3").GetComponent<UILabel>() };
        // Only the local player's label uses a real nickname; the other three get fixed display
        // names. The previous banker's side is highlighted.
        nicknames[1].text = LocalStorage.NickString;
        nicknames[3].text = "张三丰";
        nicknames[0].text = "陈小禾";
        nicknames[2].text = "刘子墨";
        bool isOurSide = LocalSeatHelper.IsOurSide(psd.whoPreviousBanker);
        nicknames[3].applyGradient = nicknames[1].applyGradient = isOurSide;
        nicknames[0].applyGradient = nicknames[2].applyGradient = !isOurSide;

        Transform bankerIcon = gameBalancePanel.transform.Find("Zhuang");
        try
        {
            // The icon starts at the previous banker's seat; BalanceAnimation moves it to the new
            // banker 2 s later.
            bankerIcon.localPosition = balanceBankerIconPosition[psd.whoPreviousBanker];
        }
        catch (Exception e)
        {
            Logger.Log("DisplayBigBalance Exception:" + e.Message);
        }
        bankerIcon.gameObject.SetActive(true);

        UILabel levelLabel = gameBalancePanel.transform.Find("wenzi1_3/Level").GetComponent<UILabel>();
        UILabel levelLabel2 = gameBalancePanel.transform.Find("wenzi0_2/Level").GetComponent<UILabel>();
        levelLabel.text = NumberToCard(psd.OurLastLevel);
        levelLabel.applyGradient = isOurSide;
        levelLabel2.text = NumberToCard(psd.OtherLastLevel);
        levelLabel2.applyGradient = !isOurSide;

        // Invoked by name; the levels tween after the panel has been shown for 2 s.
        Invoke("BalanceAnimation", 2f);

        SetBalanceContinueButtonEvent();
    }

    private void BalanceAnimation()
    {
        bool isOurSide = true;
        // Returns if the panel was already destroyed, for example by ShowTutorialAcceptAward.
        if (null == gameBalancePanel || null == psd)
        {
            return;
        }
        Transform levelLabel = gameBalancePanel.transform.Find("wenzi1_3/Level");
        Transform levelLabel2 = gameBalancePanel.transform.Find("wenzi0_2/Level");
        // Both level labels count from the last level to the current one over 1 s.
        levelLabel.GetComponent<TweenNumber>().fromToValue(psd.OurLastLevel, psd.OurLevel, 1f);
        levelLabel2.GetComponent<TweenNumber>().fromToValue(psd.OtherLastLevel, psd.OtherLevel, 1f);
        levelLabel.GetComponent<UILabel>().applyGradient = isOurSide;
        levelLabel2.GetComponent<UILabel>().applyGradient = !isOurSide;
        // The icon moves only when a banker seat is set (below 4).
        if (psd.whoIsBanker < 4)
        {
            try
            {
                gameBalancePanel.transform.Find("Zhuang").localPosition = balanceBankerIconPosition[psd.whoIsBanker];
            }
            catch (Exception e)
            {
                Logger.Log("BalanceAnimation Exception:" + e.Message);
            }
        }
        UILabel[] nicknames = new UILabel[] { gameBalancePanel.transform.Find("wenzi0_2/LabelName0").GetComponent<UILabel>(), gameBalancePanel.transform.Find("wenzi1_3/LabelName1").GetComponent<UILabel>(),
            gameBalancePanel.transform.Find("wenzi0_2/LabelName2").GetComponent<UILabel>(), gameBalancePanel.transform.Find("wenzi1_3/LabelName3").GetComponent<UILabel>() };
        nicknames[3].applyGradient = nicknames[1].applyGradient = isOurSide;
        nicknames[0].applyGradient = nicknames[2].applyGradient = !isOurSide;
    }

    private void SetBalanceContinueButtonEvent()
    {
        gameBalancePanel.transform.Find("jixuBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            // The award layer appears only when both values were set by the server, no games are
            // recorded and the mission is receivable. Every other case marks the tutorial end as
            // shown and returns to the lobby.
            if (LocalStorage.IsStatSetBySvr && LocalStorage.IsAmountSetBySvr)
            {
                if (LocalStorage.GameAmount == 0 && LocalStorage.M81Stat == (int)MissionStatType.recievable)
                {
                    TSDKWrapper.Instance.ReportRookieGiveUp();
                    ShowTutorialAcceptAward();
                }else
                {
                    LocalStorage.IsShowTutorialEnd = true;
                    Application.LoadLevel("XuanChang");
                }
            }
            else
            {
                LocalStorage.IsShowTutorialEnd = true;
                Application.LoadLevel("XuanChang");
            }
        }));
    }

    private void ShowTutorialAcceptAward()
    {
        // The result panel is removed before the award layer opens, so BalanceAnimation's null
        // check will skip it.
        Destroy(gameBalancePanel);
        TutorialAcceptAward.ShowAcceptLayer();
    }

    private void SetBalanceBackButtonEvent()
    {
        //点击界面按钮的处理
        UIButton backBtn = gameBalancePanel.transform.Find("tuichuButton").GetComponent<UIButton>();
        backBtn.onClick.Add(new EventDelegate(() =>
        {
            return;
        }));
    }

    private bool IsWinner(int localSeatId)
    {
        // Zero counts as not winning.
        return psd.GetResultScoreOrMoneyByLocalSeatID(localSeatId) > 0;
    }

    private void ShowShareElements()
    {
        UIButton selectMoreButton = gameBalancePanel.transform.Find("xuanyaoBtn").GetComponent<UIButton>();
        Transform continueButtonTransform = gameBalancePanel.transform.Find("jixuBtn");
        // The share button is hidden and the continue button moved into its place.
        NGUITools.SetActive(selectMoreButton.gameObject, false);
        continueButtonTransform.localPosition = new Vector3(209, -201, 0);
    }

    private void InitCardObject()
    {
        m_transform = transform;
        // The hand root's starting position is kept in myCardPos; UpdateMyCardUI later changes
        // only its x.
        myCardObj = m_transform.FindChild("MainGameController/MyCard").gameObject;
        myCardPos = myCardObj.transform.localPosition;
        sjPoolManager = SJPoolManager.Instance;
        playerDataMgr = PlayerDataMgr.Instance;
        kouDiSelectingNum = m_transform.FindChild("Label(KOUDIPAITEXT)").GetComponent<UILabel>();
        outCardBtn = m_transform.FindChild("PlayCardBtn").GetComponent<UIButton>();
        kouDiBtn = m_transform.FindChild("KoudiBtn").GetComponent<UIButton>();
        callOrderBar = m_transform.FindChild("QiangZhuGroup").gameObject;
        callOrderBtn = callOrderBar.GetComponentsInChildren<UIButton>();
        liangZhuObj = m_transform.FindChild("QiangZhuGroup/liangzhu").gameObject;
        chaoDiObj = m_transform.FindChild("QiangZhuGroup/chaodi").gameObject;
        giveUpObj = m_transform.FindChild("chaodi/btnGiveUp").gameObject;
        bigShowSprite = m_transform.FindChild("bigShowSprite").gameObject;

        maskObj = m_transform.FindChild("zany/mask").gameObject;
        tipBox0 = m_transform.FindChild("zany/tipBox0").gameObject;
        tipBox20 = m_transform.FindChild("zany/tipBox20").gameObject;
        tipBox50 = m_transform.FindChild("zany/tipBox50").gameObject;
        tipBox60 = m_transform.FindChild("zany/tipBox60").gameObject;
        click5 = m_transform.FindChild("zany/click5").gameObject;
        click30 = m_transform.FindChild("zany/click30").gameObject;
        click90 = m_transform.FindChild("zany/click90").gameObject;
        guideSprite70 = m_transform.FindChild("zany/guideSprite70").gameObject;
        tipWireframe40 = m_transform.FindChild("zany/tipWireframe40").gameObject;

        //按屏幕宽高比与16：9的差值调整手牌高度
        float ratio = (float)Screen.width / (float)Screen.height;
        // The hand is lowered by 200 px per unit of aspect ratio away from 16:9, e.g. 4:3 gives
        // |1.333 - 1.778| * 200 ≈ 89 px and 2:1 gives about 44 px.
        myCardPos.y -= Mathf.Abs(ratio - 16.0f / 9.0f) * 200;
        InitCardEvent();
    }

    private void InitCardEvent()
    {
        //出牌按钮事件
        outCardBtn.onClick.Add(new EventDelegate(() =>
        {
            ClickOutCard();
        }));
        //不抄底操作事件
        giveUpObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            ClickGiveUpChaoDi();
        }));
        // InitCardData hides every action control until the phase that needs it.
        InitCardData();
    }

    private void InitCardData()
    {
        outCardBtn.gameObject.SetActive(false);
        kouDiBtn.gameObject.SetActive(false);
        kouDiSelectingNum.gameObject.SetActive(false);
        //抢主对象：不抄底  最上层：5个按钮
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        // Each call button stays hidden until SetCallTpyeUI shows it.
        for (int i = 0; i < callOrderBtn.Length; i++)
        {
            callOrderBtn[i].gameObject.SetActive(false);
        }
    }

    //新手引导提示
    private void ShowTips(int tipIndex)
    {
        // Each tip index is one tutorial step: it shows that step's overlay and binds its click
        // with EventDelegate.Set, replacing any handler left on the shared maskObj by an earlier
        // step. Unknown indexes do nothing.
        Debug.Log("TipIndex=" + tipIndex);
        switch (tipIndex)
        {
            case 0:
                maskObj.SetActive(true);
                tipBox0.SetActive(true);
                EventDelegate.Set(maskObj.GetComponent<UIButton>().onClick, () =>
                {
                    maskObj.SetActive(false);
                    tipBox0.SetActive(false);
                    psd.Continue();
                });
                break;
            case 5:
                click5.SetActive(true);
                EventDelegate.Set(click5.GetComponent<UIButton>().onClick, () =>
                {
                    click5.SetActive(false);
                    // Makes the scripted call through psd, then deals positions 10 to 24; because
                    // startIndex isn't 0, that deal ends with psd.GameExecuteDealFinish.
                    psd.GameExecuteOrder(3, 1);
                    StartCoroutine(InitMyCards(20, 10, 25));
                });
                break;
            case 20:
                maskObj.SetActive(true);
                tipBox20.SetActive(true);
                EventDelegate.Set(tipBox20.transform.FindChild("tipBox20/button").GetComponent<UIButton>().onClick, () =>
                {
                    maskObj.SetActive(false);
                    tipBox20.SetActive(false);
                    psd.Continue();
                });
                break;
            case 30:
                click30.SetActive(true);
                EventDelegate.Set(click30.GetComponent<UIButton>().onClick, () =>
                {
                    click30.SetActive(false);
                    // The second scripted call; no cards are dealt.
                    psd.GameExecuteOrder(4, 1);
                });
                break;
            case -10:
                // Hides the call controls, clears the small and played card pools, then redraws
                // the call result.
                callOrderBar.SetActive(false);
                giveUpObj.SetActive(false);
                sjPoolManager.ClearSCardPool();
                sjPoolManager.ClearOutCardPool();
                ShowOrderCard();
                break;
            case 40:
                // Locks the whole hand and draws banker icon and score board under the wireframe;
                // clicking the mask continues.
                for (int i = 0; i < myCards.Length; i++)
                {
                    myCards[i].bHover = true;
                    myCards[i].Disabled = true;
                    myCards[i].bSelect = false;
                }
                UpdateMyCardUI();
                tipWireframe40.SetActive(true);
                DrawBankerIcon();
                DrawScoreBoard();
                maskObj.SetActive(true);
                EventDelegate.Set(maskObj.GetComponent<UIButton>().onClick, () =>
                {
                    maskObj.SetActive(false);
                    tipWireframe40.SetActive(false);
                    psd.Continue();
                });
                break;
            case 51:
                // Reached from UpdateBeneathCards once the buried cards are marked. Cards are
                // disabled but not raised, unlike step 40.
                for (int i = 0; i < myCards.Length; i++)
                {
                    myCards[i].bHover = false;
                    myCards[i].Disabled = true;
                    myCards[i].bSelect = false;
                }
                tipWireframe40.SetActive(false);
                tipBox50.SetActive(true);
                maskObj.SetActive(true);
                UIButton maskButton = maskObj.GetComponent<UIButton>();
                // Sets the mask button's alpha to 0.4 in every state so it stays see-through
                // whatever its state.
                maskButton.hover.a = maskButton.pressed.a = maskButton.disabledColor.a = 0.4f;
                maskButton.defaultColor = new Color(1f, 1f, 1f, 0.4f);
                EventDelegate.Set(maskObj.GetComponent<UIButton>().onClick, () =>
                {
                    tipBox50.SetActive(false);
                    maskObj.SetActive(false);
                    // Step 70 enables the forced cards before the script continues.
                    ShowTips(70);
                    psd.Continue();
                });
                break;
            case 60:
                // tipBox50 is closed here too; the mask stays until the step-60 button is clicked.
                tipBox50.SetActive(false);
                tipBox60.SetActive(true);
                EventDelegate.Set(tipBox60.transform.FindChild("button").GetComponent<UIButton>().onClick, () =>
                {
                    tipBox60.SetActive(false);
                    maskObj.SetActive(false);
                    psd.Continue();
                });
                break;
            case 70:
                guideSprite70.SetActive(true);
                for (int i = 0; i < myCards.Length; i++)
                {
                    myCards[i].bHover = true;
                    myCards[i].Disabled = true;
                    myCards[i].bSelect = false;
                }
                // Only the forced eight positions can be touched.
                for (int i = 0; i < forceKouDiIndex.Length; i++)
                {
                    myCards[forceKouDiIndex[i]].bHover = false;
                    myCards[forceKouDiIndex[i]].Disabled = false;
                }
                UpdateMyCardUI();
                break;
            case 80:
                guideSprite70.SetActive(false);
                // Selected and locked only when the local player is the one burying; then the step
                // moves straight on to 90.
                if (ActiveLocalSeatId == 1)
                {
                    for (int i = 0; i < forceKouDiIndex.Length; i++)
                    {
                        myCards[forceKouDiIndex[i]].bSelect = true;
                        myCards[forceKouDiIndex[i]].Disabled = true;
                    }
                }
                ShowTips(90);
                break;
            case 90:
                click90.SetActive(true);
                EventDelegate.Set(click90.GetComponent<UIButton>().onClick, () =>
                {
                    click90.SetActive(false);
                    // ClickKouDi sends only with exactly eight selected, which step 80 has
                    // arranged.
                    ClickKouDi();
                    fullScreenMask.SetActive(false);
                });
                break;
            default:
                break;
        }
    }

    private IEnumerator InitMyCards(float _leftTime, int startIndex, int endIndex)
    {
        // For each position from startIndex up to endIndex the card is added and drawn, psd
        // updates the call state, and the call buttons refresh. At 0.4 s plus a frame per card,
        // ten cards take just over 4 s. The list must hold at least endIndex entries.
        List<byte> ListFirstSendCards = psd.GetListFirstSendCards();
        callOrderBar.SetActive(true);
        int i = startIndex;
        while (i < endIndex)
        {
            UpCard card = UpCardTools.ByteToCard(ListFirstSendCards[i]);
            myCards = UpCardTools.AddNewInCards(card, myCards);
            UpdateMyCardUI();

            psd.UpdateMasterNumAndJudgeCall(ListFirstSendCards[i]);

            SetCallTpyeUI();

            GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_SendCard);
            yield return new WaitForSeconds(delayDealCardTime);
            yield return new WaitForEndOfFrame();
            i++;
        }
        SetCallTpyeUI();
        if (startIndex == 0)
        {
            ShowTips(5);
        }
        else
        {
            psd.GameExecuteDealFinish();
        }
    }

    private void SetCallTpyeUI()
    {
        //抢主对象设置
        for (int i = 0; i < 5; i++)
        {
            //设置抢主按钮是否可点击
            if (psd.GetCanCall()[i])
            {
                callOrderBtn[i].gameObject.SetActive(true);
            }
            else
            {
                callOrderBtn[i].gameObject.SetActive(false);
            }
        }
        //选择操作文本
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER)
        {
            liangZhuObj.SetActive(true);
            chaoDiObj.SetActive(false);
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH)
        {
            liangZhuObj.SetActive(false);
            chaoDiObj.SetActive(true);
        }
    }

    //亮主过程
    private void CallOrder()
    {
        //抢主
        int whoIsOrderer = psd.whoIsOrderer;
        // Plays the voice and effect for the latest call, placed from the orderer's centre, then
        // refreshes the call buttons and redraws the call cards.
        int orderShape = psd.m_OrderShape;
        int lastOrderShape = psd.m_LastOrderShape;
        int lastOrderNum = psd.m_LastOrderCardNum;
        int whoLastOrderer = psd.whoIsLastOrderer;
        float effectPosX = GetPlayerElementCenter(whoIsOrderer).x;
        float effectPosY = GetPlayerElementCenter(whoIsOrderer).y; ;
        GameObject mainGameEffectPrefab = null;
        // The bottom seat's effect is raised 180 px; seats 0, 2 and 3 are shifted sideways by
        // multiples of the played card width.
        switch (whoIsOrderer) {
            case 1:
                effectPosY += 180;
                break;
            case 0: 
                effectPosX += (int)(-2.8f * OutCardGameObject.cardWidth);
                break;
            case 2: 
                effectPosX += (int)(2.8f * OutCardGameObject.cardWidth);
                break;
            case 3: 
                effectPosX += (int)(-2 * OutCardGameObject.cardWidth);
                break;
        }
        TSoundKindType index = GetFilePathByGender(whoIsOrderer);
        // lastOrderNum 0 with a non-zero shape plays the "liangzhu" effect; 1 by the same orderer
        // plays "zibao"; 1 by another orderer plays "fanzhu"; shape 0 plays "wuzhu". A non-zero
        // shape with any other lastOrderNum gets no effect.
        if (lastOrderNum == 0 && orderShape != 0)
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_CallOrder);
            mainGameEffectPrefab = Resources.Load("Prefabs/Prefabs_effects/liangzhu") as GameObject;
        }
        else if (lastOrderNum == 1 && whoLastOrderer == whoIsOrderer && orderShape != 0)
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_BaoOrder);
            mainGameEffectPrefab = Resources.Load("Prefabs/Prefabs_effects/zibao") as GameObject;
        }
        else if (lastOrderNum == 1 && whoLastOrderer != whoIsOrderer && orderShape != 0)
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_ChangeOrder);
            mainGameEffectPrefab = Resources.Load("Prefabs/Prefabs_effects/fanzhu") as GameObject;
        }
        else if (orderShape == 0)
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_NoOrder);
            mainGameEffectPrefab = Resources.Load("Prefabs/Prefabs_effects/wuzhu") as GameObject;
        }
        if (mainGameEffectPrefab != null)
        {
            GameObject mainGameEffect = NGUITools.AddChild(gameObject, mainGameEffectPrefab);
            mainGameEffect.transform.localPosition = new Vector3(effectPosX, effectPosY, 0);
        }
        SetCallTpyeUI();
        sjPoolManager.ClearOutCardPool();
        ShowOrderCard();
        UpdateMyCardUI();
    }

    private void DelayShowBeneathCard()
    {
        // The burying seat depends on the status; 4 means no one.
        int talker = 4;
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
        {
            talker = psd.whoIsBanker;
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
        {
            talker = psd.whoIsOrderer;
        }
        // Only the local player gets the bury button and counter, with any earlier selection
        // cleared.
        if (talker == 1)
        {
            kouDiBtn.gameObject.SetActive(true);
            kouDiSelectingNum.gameObject.SetActive(true);
            ClearSelectedCard();
        }
        CheckSelectLogic();
        //显示底牌

        try
        {
            // An exception here is only logged, so marking the cards and tip 51 are skipped but
            // the message handling goes on.
            UpdateBeneathCards(psd.GetBeneathCards(), psd.GetBeneathCardsNum());
        }
        catch (Exception e)
        {
            Logger.Log("UpdateBeneathCards Exception:" + e.Message);
        }
    }

    //标记底牌
    private void UpdateBeneathCards(int[] beneathCards, int beneathCardsNum)
    {
        //更新myCards数据      
        UpdateMyCardsData();
        // Rebuilds the hand from psd, then marks each buried card on the first matching card not
        // yet marked, so duplicates each take a separate copy. Marked cards are raised by
        // cardOffsetH, and tip 51 follows.
        ValviDor.Model.UpCard tempUpCard = null;
        int i = 0;
        for (i = i; i < beneathCardsNum; i++)
        {
            Logger.Log("UpdateMyCardsDataInShowBeneath beneathCards =" + beneathCards[i]);
            tempUpCard = UpCardTools.ByteToCard((byte)beneathCards[i]);
            for (int j = 0; j < myCards.Length; j++)
            {
                if (myCards[j].m_Number == tempUpCard.m_Number && myCards[j].m_Shape == tempUpCard.m_Shape && !myCards[j].isBackCard)
                {
                    Logger.Log("UpdateMyCardsDataInShowBeneath myCard[i] =" + UpCardTools.CardToByte(myCards[j]));
                    myCards[j].offsetV = UpCardGameObject.cardOffsetH; //扣底现在形成的上移效果
                    myCards[j].isBackCard = true;
                    break;
                }
            }
        }
        ShowTips(51);
        UpdateMyCardUI();
    }

    private void ClickKouDi()
    {
        // Nothing happens unless exactly eight cards are selected. They are converted to bytes in
        // hand order and the bury controls are hidden before sending.
        ValviDor.Model.UpCard[] selectedCards = UpCardTools.GetSelectingCard(myCards);
        if (selectedCards == null || selectedCards.Length != 8)
        {
            return;
        }
        int[] selectedCardsInt = new int[selectedCards.Length];
        for (byte i = 0; i < selectedCards.Length; i++)
        {
            selectedCardsInt [i] = (int)UpCardTools.CardToByte (selectedCards [i]);
        }
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_KoudiCard);
        kouDiSelectingNum.gameObject.SetActive(false);
        kouDiBtn.gameObject.SetActive(false);
        OnConfirmOpppnentCards(selectedCardsInt);
    }

    private void TimerOutAutoKouDi()
    {
        // Brings the selection to exactly eight before burying. Each extra card deselects the
        // leftmost selected one; each missing card selects the rightmost unselected one, e.g. with
        // five selected the three rightmost unselected cards are added.
        if (myCards == null)
        {
            return;
        }
        ValviDor.Model.UpCard[] selectedCards = UpCardTools.GetSelectingCard(myCards);
        int selectedCardsNum = 0;
        if (selectedCards != null)
        {
            selectedCardsNum = selectedCards.Length;
        }
        if (selectedCardsNum > 8)
        {
            for (int i = 0; i < selectedCardsNum - 8; i++)
            {
                for (int j = 0; j < myCards.Length; j++)
                {
                    if (myCards[j].bSelect)
                    {
                        myCards[j].bSelect = false;
                        break;
                    }
                }
            }
        }
        else if (selectedCardsNum < 8 && myCards != null)
        {
            for (int i = 0; i < 8 - selectedCardsNum; i++)
            {
                for (int j = myCards.Length - 1; j >= 0; j--)
                {
                    if (!myCards[j].bSelect)
                    {
                        myCards[j].bSelect = true;
                        break;
                    }
                }
            }
        }
        ClickKouDi();
        selectedCards = null;
    }

    //确定扣底
    private void ConfirmBeneath()
    {
        // If the local player did the counter-bury, their selection and bury controls are cleared.
        // If the local player acts next, the call bar and give-up button are shown; then the hand
        // is rebuilt from psd without the buried cards.
        if (psd.whoIsAntiBeneath == 1)
        {
            ClearSelectedCard();
            kouDiSelectingNum.gameObject.SetActive(false);
            kouDiBtn.gameObject.SetActive(false);
        }
        if (ActiveLocalSeatId == 1)
        {
            QuiteAnti(false);
        }
        UpdateMyCardsData();
        UpdateMyCardUI();
    }

    //抄底
    private void AntiBeneath()
    {
        // Plays the "chaodi" effect and voice at the current counter-bury seat.
        PlayChaoDiAnimation(psd.CurrentAntichair, "chaodi");
    }

    //退出抄底
    private void QuiteAnti(bool isJudge = false)
    {
        // With isJudge false the call bar and give-up button are always shown; with isJudge true
        // they are shown only when psd.QuiteAntiChair is 2, and the "buchaodi" effect plays at
        // that seat.
        if (psd.QuiteAntiChair == 2 || !isJudge)
        {
            callOrderBar.SetActive(true);
            SetCallTpyeUI();
            giveUpObj.SetActive(true);
        }
        else
        {
            callOrderBar.SetActive(false);
            giveUpObj.SetActive(false);
        }

        if (isJudge)
        {
            PlayChaoDiAnimation(psd.QuiteAntiChair, "buchaodi");
        }
    }

    private void ClickGiveUpChaoDi()
    {
        // Controls are hidden before psd is told, then any guide bubble on the table is dismissed.
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        OnGiveUpChaoDiClick();
        //移除引导Tip
        Transform tip = this.transform.FindChild("Bubble_GuideLine");
        if(tip != null) {
        	RookieGuide guide = tip.gameObject.GetComponent<RookieGuide>();
        	if(guide != null) {
        		guide.DismissTip();
        	}
       	}
    }

    //开始打牌
    private void StartOutCard()
    {
        // Call controls are hidden and the static OutCardGameObject.startDepth is reset to 500.
        // The hand is rebuilt, then the first tip box opens; its click starts round 1.
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        OutCardGameObject.startDepth = 500;
        UpdateMyCardsData();
        UpdateMyCardUI();
        CheckSelectLogic();
        transform.Find("Tip Box 01").gameObject.SetActive(true);
    }

    //记录首家出牌
    private void UpdateFirstCardsData(bool isReconnect)
    {
        // Caches the lead play, sorted, in realGiveCards, which GetSoundFileNameByCards uses to
        // classify every play. It updates only when the player who just played also led, or when
        // forced.
        if (psd.WhoIsGiveThisCards == psd.whoIsFirst || isReconnect)
        {
            int[] firstCards = psd.m_GetBigRealCards[psd.whoIsFirst];
            if (firstCards != null && firstCards.Length > 0)
            {
                realGiveCards = new ValviDor.Model.UpCard[firstCards.Length];
                for (int i = 0; i < firstCards.Length; i++)
                {
                    realGiveCards[i] = UpCardTools.ByteToCard((byte)firstCards[i]);
                }
                realGiveCards = UpCardTools.SortCards(psd.Get_LVL(), realGiveCards);
            }
            else
            {
                realGiveCards = null;
            }
        }
    }

    //出牌
    private void GiveCard(bool forceUpdate = false)
    {
        // Order matters: hide Play, cache the lead, draw played cards, refresh the hand if seat 1
        // played, move the big-card mark, then choose the effect or sound.
        ShowOutCardBar(false);
        UpdateFirstCardsData(forceUpdate);
        UpdateOutCardUI(psd.GetCurrentOutCards());
        DealMyCardsData(forceUpdate);
        UpdateWhoIsBigger();
        CheckSelectLogic();
        DrawGiveCardAnimation();
    }

    private void ShowOutCardBar(bool forceHide = false)
    {
        // Shown only while playing, before the trick ends, on the local player's turn, and not on
        // a last or single-card turn.
        outCardBtn.gameObject.SetActive(!forceHide && psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && !psd.IsFinishThisLound && psd.whoisOnTurn == 1 && !IsMyLastAutoOutCard());
    }

    //用户出牌
    private void ClickOutCard()
    {
        // Only the size of the selection is checked against the round's script, because
        // OnTutorialSelectedOneCard has already locked the exact scripted cards. myCards.Length is
        // sent as the card count before the play is removed.
        ValviDor.Model.UpCard[] selectedCards = UpCardTools.GetSelectingCard(myCards);
        if (selectedCards != null)
        {
            if (selectedCards.Length != tutorialOutCards[psd.Round].Length)
            {
                return;
            }
            selectedCards = UpCardTools.SortCards(psd.Get_LVL(), selectedCards);
            int count = selectedCards.Length;
            int[] outCards = new int[count];
            for (int i = 0; i < count; i++)
            {
                outCards[i] = (int)UpCardTools.CardToByte(selectedCards[i]);
            }
            OnOutCardButtonClicked(outCards, myCards.Length);
            outCardBtn.gameObject.SetActive(false);
        }
    }

    //接收出牌数据并计算出需要更新界面的玩家的logicId
    private bool[] UpdateOutCardData(int[][] getCurrentOutCards)
    {
        // Seats with no play are skipped. A seat seen for the first time is stored and only it is
        // flagged. A changed play at a known seat clears the played card pool, flags all four
        // seats and returns at once, so seats after it keep the arrays already stored.
        bool[] changedArr = new bool[4];
        for (int i = 0; i < getCurrentOutCards.Length; i++)
        {
            if (getCurrentOutCards[i] == null)
            {
                continue;
            }
            int length = getCurrentOutCards[i].Length;
            ValviDor.Model.UpCard[] arr = new ValviDor.Model.UpCard[length];
            for (int j = 0; j < length; j++)
            {
                arr [j] = UpCardTools.ByteToCard((byte)getCurrentOutCards[i][j]);
            }
            arr = UpCardTools.SortCards(psd.Get_LVL(), arr);
            //takecare:初始化，为字典填数据
            if (!currentOutCards.ContainsKey(i))
            {
                currentOutCards.Add(i, arr);
                changedArr[i] = true;
            }
            else if (!UpCardTools.CompareUpCard(arr, currentOutCards[i]))
            {
                sjPoolManager.ClearOutCardPool();
                currentOutCards[i] = arr;
                for (int j = 0; j < changedArr.Length; j++)
                {
                    changedArr [j] = true;
                }
                return changedArr;
            }
        }
        return changedArr;
    }

    //取出 logicId 对应的卡牌数据并更新界面
    private void UpdateOutCardUI(int[][] getCurrentOutCards)
    {
        //取出 logicId 对应的卡牌数据
        bool[] changedArr = UpdateOutCardData(getCurrentOutCards);
        //根据需要遍历更新界面
        for (int i = 0; i < changedArr.Length; i++)
        {
            // Redraws every flagged seat that has stored cards, using a separate layout for each
            // seat.
            if (!currentOutCards.ContainsKey(i))
            {
                continue;
            }
            if (changedArr[i])
            {
                int count = currentOutCards[i].Length;
                //当出牌数目大于4或5张时，横向Y高度需要错位。竖向X宽度需要错位，需要两段处理
                if (i == 0)
                {
                    // Seat 0 draws leftwards from its centre, taking cards from the end of the
                    // sorted array: offset -cardWidth - 33 * (j - 1) - 40 puts the first at
                    // -cardWidth - 7. Above seven cards the first row holds ceil(n / 2), e.g. 9
                    // gives 5, and the rest go on a row cardHeight / 1.5 higher.
                    int firstPartCount = count;
                    if (count > left_right_MaxCardNum - 5)
                    {
                        firstPartCount = count % 2 == 0 ? count / 2 : (count / 2) + 1;
                        for (int j = firstPartCount; j < count; j++)
                        {
                            int offset = -OutCardGameObject.cardWidth - cardMargin * (j - (firstPartCount + 1)) - 40;
                            DrawCard(true, currentOutCards[i][count - j - 1], offset + (int)GetPlayerElementCenter(i).x, (int)(GetPlayerElementCenter(i).y + OutCardGameObject.cardHeight / 1.5f));
                        }
                    }
                    for (int j = 0; j < firstPartCount; j++)
                    {
                        int offset = -OutCardGameObject.cardWidth - cardMargin * (j - 1) - 40;
                        DrawCard(true, currentOutCards[i][count - j - 1], offset + (int)GetPlayerElementCenter(i).x, (int)(GetPlayerElementCenter(i).y));
                    }
                }
                else if (i == 1)
                {
                    // The bottom seat centres its row, e.g. four cards at -48, -15, 18 and 51 from
                    // the centre.
                    for (int j = 0; j < count; j++)
                    {
                        int offset = (cardMargin / -2) * (count - 1) + cardMargin * j;
                        DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y);
                    }
                }
                else if (i == 2)
                {
                    // Seat 2 mirrors seat 0 to the right and takes the cards in sorted order.
                    int firstPartCount = count;
                    if (count > left_right_MaxCardNum - 5)
                    {
                        firstPartCount = count % 2 == 0 ? count / 2 : (count / 2) + 1;
                        for (int j = firstPartCount; j < count; j++)
                        {
                            int offset = cardMargin * (j - (firstPartCount + 1)) + OutCardGameObject.cardWidth + 40;
                            DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y + (int)(OutCardGameObject.cardHeight / 1.5f));
                        }
                    }
                    for (int j = 0; j < firstPartCount; j++)
                    {
                        int offset = cardMargin * (j - 1) + OutCardGameObject.cardWidth + 40;
                        DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y);
                    }
                }
                else if (i == 3)
                {
                    // Up to six cards share one centred row. From 7 to 12 the row is shifted left
                    // by ((count - 6) * 33) / -2, e.g. 8 cards gives -33. Above 12 the cards split
                    // into halves, the first row cardHeight / 3 lower and the rest cardHeight / 3
                    // higher.
                    if (count <= top_MaxCardNum)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            int offset = (cardMargin / -2) * (count - 1) + cardMargin * j;
                            DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y);
                        }
                    }
                    else
                    {
                        int firstPartCount = count;
                        if (count > left_right_MaxCardNum)
                        {
                            firstPartCount = count % 2 == 0 ? count / 2 : (count / 2) + 1;
                            for (int j = firstPartCount; j < count; j++)
                            {
                                int offset = (cardMargin / -2) * (firstPartCount - 1) + cardMargin * (j - firstPartCount) + ((firstPartCount > 6) ? (firstPartCount - top_MaxCardNum) * cardMargin / -2 : 0);
                                DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y + OutCardGameObject.cardHeight / 3);
                            }
                        }
                        for (int j = 0; j < firstPartCount; j++)
                        {
                            int offset = (cardMargin / -2) * (firstPartCount - 1) + cardMargin * j + ((firstPartCount > 6) ? (firstPartCount - top_MaxCardNum) * cardMargin / -2 : 0);
                            DrawCard(true, currentOutCards[i][j], offset + (int)GetPlayerElementCenter(i).x, (int)GetPlayerElementCenter(i).y - (count > left_right_MaxCardNum ? OutCardGameObject.cardHeight / 3 : 0));
                        }
                    }
                }
            }
        }
    }

    //清空已显示出的出牌
    private void ClearOutCards()
    {
        // The drawn out-card objects were given these same UpCard instances in DrawCard, so
        // zeroing m_Number here reaches them before the dictionary is emptied.
        for (int i = 0; i < 4; i ++)
        {
            if (currentOutCards.ContainsKey(i))
            {
                for (int j = 0; j < currentOutCards[i].Length; j ++)
                {
                    currentOutCards[i][j].m_Number = 0;
                }
            }
        }
        currentOutCards.Clear();
    }

    private void DealMyCardsData(bool forceUpdate = false)
    {
        // Redraws the hand only after the local player's own play, or when forced, and clears the
        // picked kind run first.
        if (psd.WhoIsGiveThisCards == 1 || forceUpdate)
        {
            clearSelectCardIndex();
            UpdateMyCardsData();
            UpdateMyCardUI();
        }
    }

    //取得服务器的数据
    private void UpdateMyCardsData()
    {
        // Zeroes the old cards, which pooled hand objects may still reference, then rebuilds the
        // hand from psd. If psd has no list, myCards becomes null and UpdateMyCardUI draws
        // nothing.
        ValviDor.Model.UpCard[] selfArrHolder = null;
        if (myCards != null && myCards.Length > 0)
        {
            for (int i = 0; i < myCards.Length; i ++)
            {
                myCards[i].m_Number = 0;
            }
        }
        if (psd.GetMySelfCards() != null)
        {
            int[] getMySelfCards = psd.GetMySelfCards();
            Logger.Log("getMySelfCards.Length =" + getMySelfCards.Length);
            for (int i = 0; i < getMySelfCards.Length; i++)
            {
                selfArrHolder = UpCardTools.AddNewInCards(UpCardTools.ByteToCard((byte)getMySelfCards[i]), selfArrHolder);
            }
        }
        myCards = selfArrHolder;
    }

    /// <summary>
    /// Sorts the hand, rewrites each card's index and id to its sorted position, computes x and y,
    /// and draws the cards whose m_Number isn't 0. Touch handlers and the tutorial index tables
    /// rely on these sorted positions.
    /// </summary>
    public void UpdateMyCardUI()
    {
        int mScWidth = myCardScreenL - 124;

        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        int cardsNum = myCards.Length;

        myCards = UpCardTools.SortCards(psd.Get_LVL(), myCards);
        //只有正在出牌时才会设置间距
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen)
        {
            GetCardMargin();
        }
        // Integer division: 1056 / 24 gives a step of 44 during calling.
        float cardHMargin = mScWidth / 24; //H方向 卡牌间隔
        int cardX = 0;
        int cardY = 0;
        for (int i = 0; i < cardsNum; i++)
        {
            myCards[i].index = i;
            myCards[i].id = i;

            if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER)
            {
                if (cardsNum <= 25)
                {
                    cardX = (int)(i * cardHMargin);
                }
            }
            else if (psd.GameStatus >= HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
            {
                // More than 25 cards use two rows of 17 at the capped step, the first 17 at y 170.
                if (cardsNum > 25)
                {
                    cardHMargin = UpCard.MAX_MARGIN_H;
                    cardX = (int)((i % 17) * cardHMargin);
                    cardY = (i < 17) ? 170 : 0;
                }
                else
                {
                    // Otherwise cards spread across the width, capped at MAX_MARGIN_H; for 25
                    // cards 1056 / 24 = 44. While playing with custom margins on, the x values
                    // from GetCardMargin are used instead.
                    if (cardsNum > 1)
                    {
                        cardHMargin = mScWidth / (cardsNum - 1);
                    }
                    cardHMargin = Mathf.Min(cardHMargin, UpCard.MAX_MARGIN_H);
                    if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen)
                    {
                        cardX = (int)cardXArray[i];
                    }
                    else
                    {
                        cardX = (int)(i * cardHMargin);
                    }
                }
            }
            myCards[i].changeX = cardX;
            myCards[i].changeY = cardY;

            if (myCards[i].m_Number != 0)
            {
                DrawLCard(myCards[i]);
            }
        }
        // The hand root moves left by half of the last card's x, which centres the row.
        myCardPos.x = -cardX / 2;
        myCardObj.transform.localPosition = myCardPos;
    }


    private void ClearSelectedCard()
    {
        // Clears the selection flags only; the hand is not redrawn here.
        if (myCards != null)
        {
            for (int i = 0; i < myCards.Length; i++)
            {
                myCards[i].bSelect = false;
            }
        }
    }

    //检查是否需要减少选牌
    public void CheckSelectLogic()
    {
        //check处理 抄底牌
        if ((psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH && psd.whoIsBanker == 1) ||
            (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH && psd.whoIsOrderer == 1))
        {
            // Applies only while the local player buries: the counter shows the selected count and
            // the bury button is enabled only at exactly eight.
            kouDiSelectingNum.text = UpCardTools.GetSelectNum(myCards).ToString();
            if (UpCardTools.GetSelectNum(myCards) == 8)
            {
                kouDiBtn.isEnabled = true;
            }
            else
            {
                kouDiBtn.isEnabled = false;
            }
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE)
        {

        }
    }

    private void SetBigSpriteVisible(bool isVisible)
    {
        if (bigShowSprite != null)
        {
            bigShowSprite.SetActive(isVisible);
        }
    }

    //大牌标识update
    private void UpdateWhoIsBigger()
    {
        // A BigLocalSeatID of -1 hides the mark. While playing, the mark stays put when the leader
        // has just played; otherwise it is placed at the last card of the winning seat's row,
        // using the same formulas as UpdateOutCardUI. For the bottom seat with four cards that is
        // -48 + 99 = 51, the rightmost card.
        int whoisFirst = psd.whoIsFirst;
        int whoIsGiveThis = psd.WhoIsGiveThisCards;
        int bigLocalSeatId = psd.BigLocalSeatID;
        if (bigLocalSeatId == -1)
        {
            Logger.Log("yin chang da pai biao shi");
            SetBigSpriteVisible(false);
            return;
        }
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE)
        {
            if (whoIsGiveThis == whoisFirst)
            {
                return;
            }
            if (null == bigShowSprite)
            {
                bigShowSprite = m_transform.FindChild("bigShowSprite").gameObject;
            }
            //大牌标识位置
            Logger.Log("dapai biaoshi UpdateWhoIsBigger ==== " + bigLocalSeatId);
            int offsetX = (int)GetPlayerElementCenter(bigLocalSeatId).x;
            int offsetY = (int)GetPlayerElementCenter(bigLocalSeatId).y;
            int outCardCount = psd.GetCurrentOutCards()[bigLocalSeatId].Length;
            if (bigLocalSeatId == 1)
            {
                offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1);
            }
            if (bigLocalSeatId == 0)
            {
                offsetX += -OutCardGameObject.cardWidth - cardMargin * -1 - 40;
            }
            if (bigLocalSeatId == 2)
            {
                if (outCardCount > left_right_MaxCardNum - 5)
                {
                    outCardCount = outCardCount % 2 == 0 ? outCardCount / 2 : (outCardCount / 2) + 1;
                }
                offsetX += cardMargin * (outCardCount - 2) + OutCardGameObject.cardWidth + 40;
            }
            if (bigLocalSeatId == 3)
            {
                if (outCardCount <= top_MaxCardNum)
                {
                    offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1);
                }
                else
                {
                    if (outCardCount > left_right_MaxCardNum)
                    {
                        outCardCount = outCardCount % 2 == 0 ? outCardCount / 2 : (outCardCount / 2) + 1;
                        offsetY -= OutCardGameObject.cardHeight / 3;
                    }

                    offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1)
                        + ((outCardCount > 6) ? (outCardCount - top_MaxCardNum) * cardMargin / -2 : 0);
                }
            }
            // Fixed +7/-19 offset from that card's position.
            Vector3 pos = new Vector3(offsetX + 7, offsetY - 19, 0);
            if (bigShowSprite != null)
            {
                bigShowSprite.transform.localPosition = pos;
                SetBigSpriteVisible(true);
            }
        }
    }

    //显示扣下的底牌
    private void ShowBeneathCards()
    {
        // The buried cards are sorted and centred over the bottom seat, 22 px to the right, at
        // seat 0's height, using played-card objects.
        int[] getBeneathCards = psd.GetBeneathCards();
        int getBeneathCardsNum = psd.GetBeneathCardsNum();
        for (int i = 0; i < getBeneathCardsNum; i++)
        {
            beneathCards[i] = UpCardTools.ByteToCard((byte)getBeneathCards[i]);
        }
        beneathCards = UpCardTools.SortCards(psd.Get_LVL(), beneathCards);
        for (int i = 0; i < getBeneathCardsNum; i++)
        {
            int offset = (cardMargin / -2) * (getBeneathCardsNum - 1) + cardMargin * i;
            DrawCard(true, beneathCards[i], offset + (int)GetPlayerElementCenter(1).x + 22, (int)GetPlayerElementCenter(0).y);
        }
    }

    //清空底牌显示
    private void ClearShowBeneathCards()
    {
        if (beneathCards != null && beneathCards.Length > 0)
        {
            for (int i = 0; i < beneathCards.Length; i++)
            {
                beneathCards[i].m_Number = 0;
            }
        }
    }

    //显示上局出牌
    private void ShowLastCards()
    {
        // Swaps the table to the previous trick and hides the big-card mark; ClearShowLastCards
        // restores the current trick and the mark.
        ClearOutCards();
        UpdateOutCardUI(psd.GetLastOutCards());
        bigShowSprite.GetComponent<UISprite>().enabled = false;
    }

    //清空显示上局出牌
    private void ClearShowLastCards()
    {
        ClearOutCards();
        UpdateOutCardUI(psd.GetCurrentOutCards());
        bigShowSprite.GetComponent<UISprite>().enabled = true;
    }

    /// <summary>
    /// Fills MarginArray with per-card gaps over a fixed 1056 px width, the same width as
    /// UpdateMyCardUI's, then turns them into running x positions.
    /// </summary>
    private void GetCardMargin()
    {
        int mScWidth = 1056;
        int cardsNum = myCards.Length;
        int selectKindCount = this.selectKindCount;
        int otherCount = cardsNum - selectKindCount;
        float kindCardMargin = 0;
        float otherCardMargin = 0;
        float addMargin = 0;
        float averageCardH = 0;
        // Integer division, e.g. 25 cards gives 1056 / 24 = 44.
        if (cardsNum > 1)
        {
            averageCardH = mScWidth / (cardsNum - 1);
        }
        // 使用MAX_MARGIN_H居中计算方案：根据牌数量取最优，使具有碰牌属性的牌相邻间隔为MAX_MARGIN_H，而其他牌居中。
        if (averageCardH > UpCard.MAX_MARGIN_H)
        {
            // When there is room, every gap is the maximum.
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray [i] = UpCard.MAX_MARGIN_H;
            }
        }
        // 使用所选牌居中计算方案：当点击到一张牌时，该种牌中的间隔为MAX_MARGIN_H，而其他种牌(属性)间隔为MIN_MARGIN_H。
        else if (selectKindStartIndex >= 0)
        {
            // With a picked kind run, the other cards get 85% of the average gap (at least
            // MIN_MARGIN_H) and the run shares what is left. If the run's share passes the
            // maximum, it is capped and the other cards share the rest.
            otherCardMargin = averageCardH * 0.85f;
            if (otherCardMargin < UpCard.MIN_MARGIN_H)
            {
                otherCardMargin = UpCard.MIN_MARGIN_H;
            }
            kindCardMargin = (mScWidth - otherCardMargin * otherCount) / selectKindCount;
            if (kindCardMargin > UpCard.MAX_MARGIN_H)
            {
                kindCardMargin = UpCard.MAX_MARGIN_H;
                otherCardMargin = (mScWidth - kindCardMargin * selectKindCount) / otherCount;
            }
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray [i] = otherCardMargin;
            }
            //点击到的牌间隔或与颜色或值有关
            for (int i = selectKindStartIndex; i < selectKindEndIndex + 1; i++)
            {
                MarginArray [i] = kindCardMargin;
            }
        }
        //默认计算方案，平均每张牌的宽度
        else
        {
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray [i] = averageCardH;
            }
        }

        // cardXArray[i] is the sum of the gaps before card i, so cardXArray[0] is 0.
        for (int i = 0; i < MarginArray.Length; i++)
        {
            cardXArray [i] = addMargin;
            addMargin += MarginArray [i];
        }
    }

    //按压触控
    private void onPressCard(GameObject go)
    {
        // Acts only in statuses ordered after GS_SETTLE and ignores disabled cards. While playing
        // with custom margins on, pressing an unselected card picks its kind run to widen.
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        index_touch_start = -1;
        index_touch_end = -1;
        if (psd.GameStatus > HuanLeGameSo.GAME_STATUS.GS_SETTLE)
        {
            UpCardGameObject upCardGameObject = go.GetComponent<UpCardGameObject>();
            if (upCardGameObject.Card.Disabled)
            {
                return;
            }
            upCardGameObject.Card.bHover = true;
            index_touch_start = upCardGameObject.Card.index;
            index_touch_end = index_touch_start;
            if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen && !upCardGameObject.Card.bSelect)
            {
                onTouchedDownCard(upCardGameObject.Card.m_Kind);
            }
        }
    }

    //移动触控
    private void OnDragOverCard(GameObject go)
    {
        // Ignored during the 0.1 s expansion. Each card's hover is reset to its disabled flag,
        // then every card between the start and the card under the finger is raised.
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        if (isExpandAnimation)
        {
            return;
        }
        if (psd.GameStatus > HuanLeGameSo.GAME_STATUS.GS_SETTLE)
        {
            UpCardGameObject upCardGameObject = go.GetComponent<UpCardGameObject>();
            index_touch_end = upCardGameObject.Card.index;
            int cardsNum = myCards.Length;
            if (index_touch_start >= 0 && cardsNum > 0 && index_touch_start < cardsNum && index_touch_end < cardsNum)
            {
                int m_start = Mathf.Min(index_touch_start, index_touch_end);
                int m_end = Mathf.Max(index_touch_start, index_touch_end);
                for (int j = 0; j < cardsNum; j++)
                {
                    myCards[j].bHover = myCards[j].Disabled;
                }
                for (int j = m_start; j <= m_end; j++)
                {
                    myCards[j].bHover = true;
                }
            }
        }
    }

    //放开触控
    private void OnReleaseCard(GameObject go)
    {
        // Ends the touch: the dragged range is toggled as described below, the tutorial hook runs
        // if anything got selected, and the hand is redrawn.
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        if (psd.GameStatus > HuanLeGameSo.GAME_STATUS.GS_SETTLE)
        {
            int cardsNum = myCards.Length;
            if (index_touch_start >= 0 && cardsNum > 0)
            {
                int m_start = Mathf.Min(index_touch_start, index_touch_end);
                int m_end = Mathf.Max(index_touch_start, index_touch_end);
                // allSelected stays true only if every card in the dragged range was already
                // selected. In that case the release deselects the whole range; otherwise it
                // selects every enabled card in it.
                bool allSelected = true;
                for (int j = m_start; j <= m_end; j++)
                {
                    if (!myCards[j].bSelect)
                    {
                        allSelected = false;
                    }
                }
                // bSelect records whether any card ended up selected; only then does the tutorial
                // step advance.
                bool bSelect = false;
                for (int j = m_start; j <= m_end; j++)
                {
                    myCards[j].bHover = myCards[j].Disabled;
                    myCards[j].bSelect = (!allSelected && !myCards[j].Disabled);
                    if (myCards[j].bSelect)
                    {
                        bSelect = true;
                    }
                }
                if (bSelect)
                {
                    OnTutorialSelectedOneCard();
                }
                // Reset so a release without a new press does nothing.
                index_touch_start = -1;
                index_touch_end = -1;
                CheckSelectLogic();
                UpdateMyCardUI();
                GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Dian);
            }
        }
    }

    private void onTouchedDownCard(byte selectKind)
    {
        // A new kind pick is ignored while the last one is still within its 0.1 s window.
        if (!isExpandAnimation)
        {
            judgeSetCardAniType(selectKind);
        }
    }

    /// <summary>
    /// -1 makes GetCardMargin fall back to even spacing.
    /// </summary>
    private void clearSelectCardIndex()
    {
        selectKindStartIndex = selectKindEndIndex = -1;
    }

    /// <summary>
    /// Counts the hand's cards by kind 0–4, logging and skipping other kinds, then stores the
    /// picked kind's count and run bounds and locks further picks for 0.1 s.
    /// </summary>
    private void judgeSetCardAniType(byte selectKind)
    {
        Logger.Log("selectKind=" + selectKind);
        int len = myCards != null ? myCards.Length : 0;
        UpCard card;
        byte[] kindCounts = new byte[5] { 0, 0, 0, 0, 0 };
        for (int i = 0; i < len; i++)
        {
            card = myCards [i];
            if (card.m_Kind >= 0 && card.m_Kind < kindCounts.Length)
            {
                kindCounts [card.m_Kind]++;
            }
            else
            {
                Logger.Log("error card.m_Kind=" + card.m_Kind);
            }
        }
        int kindCount = kindCounts [selectKind];
        this.selectKindCount = kindCounts [selectKind];
        int[] selectKindStartEndIndex = GetSelectKindStartEndIndex(len, selectKind);
        this.selectKindStartIndex = selectKindStartEndIndex [0];
        this.selectKindEndIndex = selectKindStartEndIndex [1];
        isExpandAnimation = true;
        Invoke("delaySetisExpandAnimation", 0.1f);
    }

    private void delaySetisExpandAnimation()
    {
        // Invoked by name from judgeSetCardAniType.
        isExpandAnimation = false;
    }

    /// <summary>
    /// Returns the first contiguous run of the kind only. Kinds [0,1,1,2] with kind 1 give {1,2}; a
    /// run reaching the end ends at size - 1; no match gives {0,0}.
    /// </summary>
    private int[] GetSelectKindStartEndIndex(int size, byte selectKind)
    {
        bool flag = false;
        int startIndex = 0, endIndex = 0;
        UpCard card;
        for (int i = 0; i < size; i++)
        {
            card = myCards [i];
            if (card.m_Kind == selectKind)
            {
                if (!flag)
                {
                    startIndex = i;
                    flag = true;
                }
            }
            else
            {
                if (flag)
                {
                    flag = false;
                    endIndex = i - 1;
                    break;
                }
            }
        }
        if (flag)
        {
            endIndex = size - 1;
        }
        return new int[2]{ startIndex, endIndex };
    }

    //显示抢主结果
    private void ShowOrderCard()
    {
        // Works only for statuses ordered from GS_ORDER to GS_ORDER_GETBENEATH, and returns for an
        // orderer of 4 or above. It builds one card from the order shape and value and draws it
        // m_OrderCardNum times.
        if (psd.GameStatus >= HuanLeGameSo.GAME_STATUS.GS_ORDER && psd.GameStatus <= HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
        {
            int trueTalkerChair = psd.whoIsOrderer;
            if (trueTalkerChair >= 4)
            {
                return;
            }
            int cardNum = psd.m_OrderCardNum;

            ValviDor.Model.UpCard card = new ValviDor.Model.UpCard();

            card.m_Shape = (byte)psd.m_OrderShape;
            card.m_Number = (byte)psd.m_OrderValue;
            card.m_Kind = 1;
            int offset = 0;
            int height = 0;
            bool bigCard = false;
            // During calling, big cards go next to the orderer with the played-card layouts; the
            // bottom seat's row is raised 100 px.
            if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER)
            {
                height = (int)GetPlayerElementCenter(trueTalkerChair).y;
                bigCard = true;
                if (psd.whoIsOrderer == 1) //底部
                {
                    height += 100;
                    for (int i = 0; i < cardNum; i++)
                    {
                        offset = (cardMargin / -2) * (cardNum - 1) + cardMargin * i;
                        offset += (int)GetPlayerElementCenter(trueTalkerChair).x;
                        DrawCard(bigCard, card, offset, height);
                    }
                }
                else if (trueTalkerChair == 0) //左边
                {
                    for (int i = 0; i < cardNum; i++)
                    {
                        offset = -OutCardGameObject.cardWidth - cardMargin * (i - 1) - 40;
                        offset += (int)GetPlayerElementCenter(trueTalkerChair).x;
                        DrawCard(bigCard, card, offset, height);
                    }
                }
                else if (trueTalkerChair == 2) //右边
                {
                    for (int i = 0; i < cardNum; i++)
                    {
                        offset = cardMargin * (i - 1) + OutCardGameObject.cardWidth + 40;
                        offset += (int)GetPlayerElementCenter(trueTalkerChair).x;
                        DrawCard(bigCard, card, offset, height);
                    }
                }
                else if (trueTalkerChair == 3) //上边
                {
                    for (int i = 0; i < cardNum; i++)
                    {
                        offset = (cardMargin / -2) * (cardNum - 1) + cardMargin * i;
                        offset += (int)GetPlayerElementCenter(trueTalkerChair).x;
                        DrawCard(bigCard, card, offset, height);
                    }
                }
            }
            else
            {
                // After calling, one small card sits by the orderer's banker icon, seat 3 moved
                // 105 px left and seat 1 57 px below rather than 83. A second copy, half a small
                // card width to the right, appears for two cards.
                bigCard = false;
                if (trueTalkerChair == 4)
                {
                    int myBankerId = psd.whoIsBanker;
                    offset = (int)bankerIconObjs[myBankerId].transform.localPosition.x;
                    if (myBankerId == 3)
                    {
                        offset = (int)bankerIconObjs[myBankerId].transform.localPosition.x - 105;
                    }
                    height = (int)bankerIconObjs[myBankerId].transform.localPosition.y - 83;
                    if (myBankerId == 1)
                    {
                        height = (int)bankerIconObjs[myBankerId].transform.localPosition.y - 57;
                    }
                }
                else if (trueTalkerChair >= 0 && trueTalkerChair <= 3)
                {
                    offset = (int)bankerIconObjs[trueTalkerChair].transform.localPosition.x;
                    if (trueTalkerChair == 3)
                    {
                        offset = (int)bankerIconObjs[trueTalkerChair].transform.localPosition.x - 105;
                    }
                    height = (int)bankerIconObjs[trueTalkerChair].transform.localPosition.y - 83;
                    if (trueTalkerChair == 1)
                    {
                        height = (int)bankerIconObjs[trueTalkerChair].transform.localPosition.y - 57;
                    }
                }
                int smallCardPadding = SmallCardGameObject.cardWidth / 2;
                if (cardNum > 0)
                {
                    DrawCard(bigCard, card, offset, height);
                }
                if (cardNum == 2 && trueTalkerChair != 4)
                {
                    DrawCard(bigCard, card, offset + smallCardPadding, height);
                }
            }
        }
    }

    private void DrawLCard(ValviDor.Model.UpCard card)
    {
        // The pooled hand card is reparented under the hand root, so its position is relative to
        // the root that UpdateMyCardUI centres.
        GameObject go = sjPoolManager.GetLCard(card);
        go.transform.parent = myCardObj.transform;
        UpCardGameObject upCardGameObject = go.GetComponent<UpCardGameObject>();
        upCardGameObject.DrawCard(card);
    }

    private void DrawCard(bool bigCard, ValviDor.Model.UpCard card, int x, int y)
    {
        // Writes the position into the card and clears its offsets, then draws it with a pooled
        // out-card object (big) or a small-card object.
        card.changeX = x;
        card.changeY = y;
        card.offsetV = 0;
        card.offsetX = 0;
        if (bigCard)
        {

            GameObject go = sjPoolManager.GetOutCard();

            OutCardGameObject outCardGameObject = go.GetComponent<OutCardGameObject>();

            outCardGameObject.Card = card;
            outCardGameObject.DrawCard(card);
        }
        else
        {
            GameObject go = sjPoolManager.GetSmallCard();

            SmallCardGameObject smallCardGameObj = go.GetComponent<SmallCardGameObject>();

            smallCardGameObj.Card = card;

            smallCardGameObj.DrawCard(card);
        }
    }

    //弹跳类特效播放
    private void PlayChaoDiAnimation(int _antiChair, string pf_name)
    {
        // "buchaodi" and "chaodi" each have their own voice. The effect sits half a card width out
        // for "buchaodi" and 1.4 widths plus 15 px for others; the bottom seat moves down a third
        // of a card height.
        TSoundKindType index = GetFilePathByGender(_antiChair);
        if (pf_name == "buchaodi")
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_BuChaodi);
        }
        if (pf_name == "chaodi")
        {
            GameTools.PlaySound(index, TSoundType.kGenderSound_Chaodi);
        }
        int posX = (int)GetPlayerElementCenter(_antiChair).x;
        int posY = (int)GetPlayerElementCenter(_antiChair).y;
        GameObject genderPf = null;
        UIRoot root = FindObjectOfType<UIRoot>();

        float distance = 0;
        if (pf_name == "buchaodi")
        {
            distance = OutCardGameObject.cardWidth * 0.5f;
        }
        else
        {
            // 1.4倍牌宽 + 15个像素间距
            distance = OutCardGameObject.cardWidth * 1.4f + 15;
        }

        if (_antiChair == 1)
        {
            posY += OutCardGameObject.cardHeight / -3;
        }
        if (_antiChair == 0)
        {
            posX += (int)-distance;
        }
        if (_antiChair == 2)
        {
            posX += (int)distance;
        }
        if (_antiChair == 3)
        {
            posX += (int)(pf_name == "buchaodi" ? OutCardGameObject.cardWidth * 0.7f - 15f : OutCardGameObject.cardWidth * -0.35f - 15f);
        }
        genderPf = Resources.Load<GameObject>("Prefabs/Prefabs_effects/" + pf_name);
        // Added under the scene's UIRoot, not this controller, then unused assets are unloaded.
        GameObject animation = NGUITools.AddChild(root.transform.gameObject, genderPf);
        animation.transform.localPosition = new Vector3(posX, posY, 0);
        Resources.UnloadUnusedAssets();
    }

    //玩家拿满80分赢得本轮动画特效播放（喷水）
    private void DrawPoAnimation()
    {
        // When the banker's side is ours, the "po_lose" effect and its sound play; otherwise
        // "po_win".
        bool win = LocalSeatHelper.IsOurSide(psd.whoIsBanker);
        GameObject pf = win ? Resources.Load<GameObject>("Prefabs/Prefabs_effects/po_lose") : Resources.Load<GameObject>("Prefabs/Prefabs_effects/po_win");
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, win ? TSoundType.kGameSound_DiePipi : TSoundType.kGameSound_ZhanggePipi);
        GameObject go = NGUITools.AddChild(gameObject, pf);
        go.transform.localPosition = new Vector3(0, 70, 0);
    }

    private void DrawKillAnimation(bool singleKill, int lastBiggest)
    {
        // The voice follows the player who played; singleKill picks which line. One effect appears
        // at that player's seat plus killOffsets, the other at the seat that was biggest before.
        TSoundKindType generalFilePath = this.GetFilePathByGender(this.psd.WhoIsGiveThisCards);
        GameTools.PlaySound(generalFilePath, singleKill ? TSoundType.kGenderSound_JiDan : TSoundType.kGenderSound_JiDui);
        GameObject bileObj = Resources.Load<GameObject>("Prefabs/Prefabs_effects/bile");
        GameObject feibiaoObj = Resources.Load<GameObject>("Prefabs/Prefabs_effects/feibiao");
        GameObject bileGameObject = NGUITools.AddChild(gameObject, bileObj);
        GameObject feibiaoGameObject = NGUITools.AddChild(gameObject, feibiaoObj);
        bileGameObject.transform.localPosition = GetPlayerElementCenter(psd.WhoIsGiveThisCards) + killOffsets[psd.WhoIsGiveThisCards];
        feibiaoGameObject.transform.localPosition = GetPlayerElementCenter(lastBiggest);
    }

    private void DrawGiveCardAnimation()
    {
        // Nothing plays on the last turn. The crossing-80 effect takes precedence over kill
        // effects.
        if (psd.GetIsLastTurn())
        {
            return;
        }
        TSoundKindType index = this.GetFilePathByGender(this.psd.WhoIsGiveThisCards);
        if (ShouldShowPoAnimation)
        {
            DrawPoAnimation();
            return;
        }
        // The rules facade evaluates the trick in play order; the last Deal entry is the newest
        // play, and its Surpassing index, counted from the leader, is turned back into a local
        // seat.
        DealsInfo dealsInfo = Facade.Table.Deals(PackRealOutCard(), (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber);
        DealInfo dealInfo = dealsInfo.Deal[dealsInfo.Deal.Length - 1];
        int lastBiggest = LocalSeatHelper.NextSeat(psd.whoIsFirst, dealInfo.Surpassing);
        if (dealInfo.IsReKill)
        {
            DrawKillAnimation(false, lastBiggest);
            return;
        }
        if (dealInfo.IsKill)
        {
            DrawKillAnimation(true, lastBiggest);
            return;
        }
        PlayOutCardsSound();
    }


    /// <summary>
    /// 播放出牌音效
    /// </summary>
    private void PlayOutCardsSound()
    {
        // Sorts the latest play and tries a card-specific voice; if none fits, it picks one of two
        // follow lines, each when Random.value is above or at most 0.5.
        bool bFinishThisLound = psd.IsFinishThisLound;
        int talkWho = psd.WhoIsGiveThisCards;
        ValviDor.Model.UpCard[] temp = new ValviDor.Model.UpCard[psd.RealGiveCardsNum];

        for (int i = 0; i < psd.RealGiveCardsNum; i++)
        {
            temp[i] = UpCardTools.ByteToCard((byte)psd.GetRealGiveCards()[i]);
        }
        temp = UpCardTools.SortCards(psd.Get_LVL(), temp);
        bool _res = PlayPeopleSound(temp, talkWho, bFinishThisLound);
        if (!_res)
        {
            TSoundKindType Type = GetFilePathByGender(talkWho);
            if (UnityEngine.Random.value * 10 > 5)
            {
                GameTools.PlaySound(Type, TSoundType.kGenderSound_Wogen);
            }
            else
            {
                GameTools.PlaySound(Type, TSoundType.kGenderSound_Genpai);
            }
        }
    }

    /// <summary>
    /// 播放玩家出牌音乐 
    /// </summary>
    /// <returns></returns>
    private bool PlayPeopleSound(ValviDor.Model.UpCard[] temp, int talkWho, bool bFinishThisLound)
    {
        // Sound values below 31 play, except when the leader leads cards of kind 0 (other than the
        // Card2_More case) before the trick ends, which plays DiaoOrder. At 31 or above, a lead
        // before the trick ends plays ShuaiPai. It returns false in every other case.
        int whoisFirst = psd.whoIsFirst;
        TSoundKindType Type = GetFilePathByGender(talkWho);
        TSoundType index = this.GetSoundFileNameByCards(temp);
        int kindType = (int)index;
        if (kindType < 31)
        {
            if (whoisFirst == talkWho && temp[0].m_Kind == 0 && index != TSoundType.kGenderSound_Card2_More)
            {
                if (!bFinishThisLound)
                {
                    GameTools.PlaySound(Type, TSoundType.kGenderSound_DiaoOrder);
                }
                else
                {
                    GameTools.PlaySound(Type, index);
                }
            }
            else
            {
                GameTools.PlaySound(Type, index);
            }
            return true;
        }
        else if (talkWho == whoisFirst && !bFinishThisLound)
        {
            GameTools.PlaySound(Type, TSoundType.kGenderSound_ShuaiPai);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The voice comes from the gender byte in the player data indexed by local seat: one byte
    /// value picks male, another female, and any other value falls back to male.
    /// </summary>
    public TSoundKindType GetFilePathByGender(int talkWho)
    {
        int serverseatId = psd.GetServerSeatFrom(talkWho);
        if (serverseatId < 0 || serverseatId >= 4)
        {
            serverseatId = 0;
        }
        TSoundKindType soundFile = TSoundKindType.kSoundKind_Male;
        byte gender = playerDataMgr.M_PlayerData[talkWho].genderbyte;
        if (gender.Equals(77))
        {
            soundFile = TSoundKindType.kSoundKind_Male;
        }
        else if (gender.Equals(70))
        {
            soundFile = TSoundKindType.kSoundKind_Female;
        }
        return soundFile;
    }

    private TSoundType GetSoundFileNameByCards(ValviDor.Model.UpCard[] temp)
    {
        int whoisFirst = psd.whoIsFirst;
        int orderType = psd.m_OrderShape;
        int talkWho = psd.WhoIsGiveThisCards;
        // The leader's play is typed alone; a follow play is typed against the cached lead in
        // realGiveCards.
        var type = talkWho == whoisFirst ?  Facade.Deal.Type(realGiveCards, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber) : Facade.Deal.Type(realGiveCards, temp, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber);
        // An empty or error play returns kSound_Count, which is not below 31, so PlayPeopleSound
        // skips its card-sound branch.
        if (temp.Length == 0)
        {
            //error card
            return TSoundType.kSound_Count;
        }
        if (type == DealType.Error)
        {
            return TSoundType.kSound_Count;
        }
        TSoundType index = TSoundType.kGenderSound_CallOrder;
        int num = temp[0].m_Number;
        // A single card numbered 14 or 15 has its own sound; any other maps to number - 1, e.g. a
        // 5 gives value 4.
        if (temp.Length == 1)
        {
            if (temp[0].m_Number == 14)
            {
                index = TSoundType.kGenderSound_Card_SJ;
            }
            else if (temp[0].m_Number == 15)
            {
                index = TSoundType.kGenderSound_Card_DJ;
            }
            else
            {
                index = (TSoundType)(num - 1);
            }
        }
        else if (temp.Length == 2)
        {
            if (temp[0].m_Number == 14 && temp[1].m_Number == 14)
            {
                index = TSoundType.kGenderSound_Card2_SJ;
            }
            else if (temp[0].m_Number == 15 && temp[1].m_Number == 15)
            {
                index = TSoundType.kGenderSound_Card2_DJ;
            }
            else if (temp[0].m_Number == temp[1].m_Number && temp[0].m_Shape == temp[1].m_Shape)
            {
                index = (TSoundType)(num - 1 + 15);
            }
        }
        else if (temp.Length % 2 == 0)
        {
            // Even-length ShuaiPai plays use Card2_More and also spawn the "tuolaji" effect with
            // its own sound.
            if (type == DealType.ShuaiPai)
            {
                index = TSoundType.kGenderSound_Card2_More;
                GameObject tuoweiPlanePf = Resources.Load("Prefabs/Game/tuolaji") as GameObject;
                GameObject tuoweiPlane = NGUITools.AddChild(gameObject, tuoweiPlanePf);
                tuoweiPlane.transform.localPosition = new Vector3(1003, 0, 0);
                tuoweiPlane.transform.localScale = new Vector3(108, 108, 1);
                tuoweiPlane.SetActive(true);
                GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Tuolaji);
            }
        }
        return index;
    }
}
