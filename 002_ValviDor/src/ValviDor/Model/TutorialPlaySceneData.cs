/*
 * Runs a scripted card-game tutorial by replaying steps loaded from a JSON file in streaming
 * assets, while exposing the game-state fields and queries the play scene reads during a real
 * match. Start resets state and announces initialization, then loads the script and starts a
 * coroutine that waits for it and polls every frame. Each step handler updates the shared state
 * and raises OnDataLayerMessage so the UI can refresh, then either advances or marks itself
 * pending. Pending steps are released by the player-action methods, Continue or a delayed
 * NextStep, and each of these checks that the current step has the type it answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;
using HuanLeGameSo;
using System.Linq;

namespace ValviDor.Model
{
    /// <summary>
    /// This is a combination of PlaySceneData and TutorialLogic.
    /// It essentially runs the logic of the whole tutorial.
    /// It may be a bit confusing as we want to reuse as much code from
    /// PlaySceneData as possible, and it will create a lot of references back and forth.
    /// </summary>
    public class TutorialPlaySceneData : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// State changes are announced through this event, which is invoked without a null check,
        /// so a listener must be subscribed before Start runs or the invocation throws.
        /// </summary>
        public event Action<DataLayerMessage> OnDataLayerMessage;
        #endregion

        #region Lifecycle
        // Use this for initialization
        void Start()
        {
            // State is reset before the Initialize message so listeners read an empty game.
            InitData();

            OnDataLayerMessage(DataLayerMessage.Initialize);

            // These run side by side: LaunchTutorial keeps waiting until LoadRawJSONText has
            // filled Steps, and only then does polling begin.
            StartCoroutine(LoadRawJSONText());
            StartCoroutine(LaunchTutorial());
        }

        /// <summary>
        /// The per-seat arrays are sized for four seats, each starting null; the order fields use
        /// -1 for no order yet, and the multiplier starts at 1.
        /// </summary>
        void InitData()
        {
            GameStatus = GAME_STATUS.GS_NOSTART;
            m_SelectedCards = null;

            m_IsInGameing = false;
            IsFailShuaiPai = false;
            OnTable = false;

            GameStatus = GAME_STATUS.GS_NOSTART;

            m_ListFirstSendCards = new List<byte>();
            m_ListRealGiveCardsInRound = new List<byte>();
            m_ResultBeneathCardsList = new List<byte>();

            m_CurrentOutCards = new int[4][];
            m_LastOutCards = new int[4][];
            m_GetBigRealCards = new int[4][];
            m_ScoreMoney = new int[4];
            for (int i = 0; i < 4; ++i)
            {
                m_CurrentOutCards[i] = null;
                m_LastOutCards[i] = null;
                m_GetBigRealCards[i] = null;
            }

            BeKilledNum = 0;

            BigLocalSeatID = -1;
            LastBigLocalSeatID = -1;

            m_OrderShape = -1;
            m_OrderValue = -1;
            m_OrderAntiRatio = 1;
        }
        #endregion

        #region PlaySceneData.Propeties
        public HuanLeGameSo.GAME_STATUS GameStatus;

        public bool ClockActive;

        /// <summary>
        /// Stays the bottom seat until a ROUND_START step sets the leader.
        /// </summary>
        public int whoIsFirst = (int)HuanLeGameSo.Chair.BottomSide;
        public int whoIsOrderer = (int)HuanLeGameSo.Chair.UnKnown;
        public int m_OrderCardNum;
        public int m_OrderShape = -1;
        public int m_OrderValue = -1;

        public int whoIsAntiBeneath = (int)HuanLeGameSo.Chair.UnKnown;
        public int whoIsLastOrderer = (int)HuanLeGameSo.Chair.UnKnown;
        public int m_LastOrderCardNum;
        public int m_LastOrderShape = -1;
        public int m_LastOrderValue = -1;

        public bool m_IsInGameing;

        public bool OnTable;

        /// <summary>
        /// Both teams start at level 2; DoWinning copies these into the last-level fields before it
        /// sets the result levels.
        /// </summary>
        private int ourLevel = 2;
        private int otherLevel = 2;
        private int ourLastLevel = 2;
        private int otherLastLevel = 2;
        /// <summary>
        /// UpdateMasterNum uses this as the trump rank; it is set to 2 when the game starts and to
        /// 3 after winning.
        /// </summary>
        public int bankerTrumpNumber { get; private set; }
        public int otherTrumpNumber { get; private set; }

        public int OurLevel
        {
            get
            {
                return ourLevel;
            }
            private set
            {
                ourLevel = value;
            }
        }

        public int OtherLevel
        {
            get
            {
                return otherLevel;
            }
            private set
            {
                otherLevel = value;
            }
        }

        public int OurLastLevel
        {
            get
            {
                return ourLastLevel;
            }
            private set
            {
                ourLastLevel = value;
            }
        }

        public int OtherLastLevel
        {
            get
            {
                return otherLastLevel;
            }
            private set
            {
                otherLastLevel = value;
            }
        }

        public bool IsInGame()
        {
            return m_IsInGameing;
        }

        public bool m_OrderIsDouble;
        public int m_OrderAntiRatio = 1; // 倍数

        /// <summary>
        /// DoShowTrump doubles this value for each step flagged double, and DoWinning resets it to
        /// 1.
        /// </summary>
        public int MultipleNow
        {
            get
            {
                return m_OrderAntiRatio;
            }
        }

        public int[] m_GiveCards;
        public int[] m_RealGiveCards;

        public int[] m_MySelfCardsBak ;
        public int[] m_RealGiveCardsMyBak ;
        public HuanLeGameSo.OneType[] m_CardsType;


        public int TotalScore;	// 一局加的分数
        public int whoIsBanker = (int)HuanLeGameSo.Chair.UnKnown;
        public int whoHasDiPai = (int)HuanLeGameSo.Chair.UnKnown;

        /// <summary>
        /// 出牌真的出的牌
        /// </summary>
        public List<byte> m_ListRealGiveCardsInRound;

        public int firstSendCardsLength;

        public List<byte> m_ListFirstSendCards;

        public int[] m_MySelfCards;

        public int[][] m_CurrentOutCards;//当前轮对应的结果
        public int[][] m_LastOutCards;//上一轮对应的结果

        public int[][] m_GetBigRealCards;

        public int Beneath_TimeOfSetBeneath;
        public int[] Beneath_BeneathCards;

        public int BigLocalSeatID { get; set; }       //记录当轮最大的牌
        public int LastBigLocalSeatID { get; set; } //记录本盘最后一轮最大的牌

        public bool m_IsMoneyScene;

        public int[] m_ScoreMoney;

        public List<byte> m_ResultBeneathCardsList;  // 庄家最后的扣牌

        public int iValue;

        public sbyte chBIsAntiBeneath;

        public int iSeatID;

        public sbyte chBTrust;

        public int iNtimelong;

        public sbyte chBCanAnti;

        public sbyte chBIsAnti;

        /// <summary>
        /// Returns whatever table the most recent Makelvl call on TutorialCardDataLogic built.
        /// </summary>
        public int[][][] Get_LVL()
        {
            return TutorialCardDataLogic.Instance.Get_LVL();
        }
        #endregion

        #region PlaySceneData.Methods
        public HuanLeGameSo.CardInfo[] CurrLastRoundCards;
        public HuanLeGameSo.CardInfo[] CurrRoundCards;  // 当前玩家出的牌

        /// <summary>
        /// Falls back to 0 when no tutorial timer instance exists.
        /// </summary>
        public float TimerNum
        {
            get
            {
                return TutorialCounterTimer.Instance == null ? 0 : TutorialCounterTimer.Instance.TimerNum;
            }
        }
        /// <summary>
        /// Falls back to the show-cards timer type when no tutorial timer instance exists.
        /// </summary>
        public GamingTimerType TimerNumType
        {
            get
            {
                return TutorialCounterTimer.Instance == null ? GamingTimerType.SHOW_CARDS_TIME : TutorialCounterTimer.Instance.TimerNumType;
            }
        }

        public bool IsTrust()
        {
            return false;  //暂定没有托管
        }

        public bool IsFinishThisLound { get; set; }//是否结束了这一轮

        public bool IsFailShuaiPai { get; set; }//摔牌失败标志

        private TrustState myTrustState;

        public bool GetIsLastTurn()
        {
            return false;
        }


        public bool IsNeedAddScore { get; set; }//一次发牌发送下来之后判断此次是否需要加分，N*5直接加分


        /// <summary>
        /// 当前需要发牌的数量
        /// </summary>
        public int GiveCardsNum { get; set; }

        /// <summary>
        /// 实际发牌的数量
        /// </summary>
        public int RealGiveCardsNum
        {
            get
            {
                // m_RealGiveCards is not set until a DEAL step runs, so this needs that step
                // first.
                return m_RealGiveCards.Length;
            }
        }

        /// <summary>
        /// 是否跑动过一圈
        /// </summary>
        public bool HasPastOneTurn { get; set; }


        public List<byte> GetListFirstSendCards()
        {
            return m_ListFirstSendCards;
        }

        public int[] GetMySelfCards()
        {
            return m_MySelfCards;
        }

        public int[][] GetCurrentOutCards()
        {
            return m_CurrentOutCards;
        }

        public int[][] GetLastOutCards()
        {
            return m_LastOutCards;
        }

        public int[] GetRealGiveCards()
        {
            return m_RealGiveCards;
        }


        public int BeKilledNum { get; set; }

        /// <summary>
        /// 获取底牌的数量
        /// </summary>
        /// <returns></returns>
        public int GetBeneathCardsNum()
        {
            // Beneath_BeneathCards stays null until a KOUDI_START step fills it.
            return Beneath_BeneathCards.Length;
        }

        public int[] GetBeneathCards()
        {
            return Beneath_BeneathCards;
        }

        public int ResultMultyOfBeneathScore { get; set; }//底牌乘数

        public int BeneathScore { get; set; }//埋底的收益


        public bool IsReachLianDaLever { get; set; }

        /// <summary>
        /// 场景类别
        /// </summary>
        public int SceneInfoID { get; set; }//标识游戏场景类型


        /// <summary>
        /// 当前玩家连续超时的次数
        /// </summary>
        public int continueTimeOutNums { get; set; }

        /// <summary>
        /// 選擇要出的牌
        /// </summary>
        /// <param name="cards"></param>
        public void SetSelectedCards(int[] cards)
        {
            m_SelectedCards = cards;
        }

        public int[] m_SelectedCards;

        #region Signup/ Enter game
        ///// <summary>
        ///// 请求坐下的时候的code
        ///// </summary>
        public int SitDownResultCode { get; private set; }
        #endregion

        public int score;
        public int score_beneath_;
        public int bufScore;

        /// <summary>
        /// Counts per category: indices 0 to 3 count trump-rank cards of suits 1 to 4, index 4
        /// counts value 14 and index 5 counts value 15.
        /// </summary>
        public int[] masterNumAll = new int[6];
        /// <summary>
        /// Set by JudgeCall: indices 0 to 3 follow the suit slots of masterNumAll, and index 4 is
        /// the joker call.
        /// </summary>
        public bool[] canCall = new bool[5];

        /// <summary>
        /// 获取可叫牌标记
        /// </summary>
        public bool[] GetCanCall()
        {
            return canCall;
        }

        #region Game execution
        /// <summary>
        /// DoDeal sets this to the seat whose play it applied.
        /// </summary>
        public int WhoIsGiveThisCards = (int)HuanLeGameSo.Chair.UnKnown;	// 是谁出的牌

        /// <summary>
        /// Holds the seat on turn; it is -1 after the last play of a trick.
        /// </summary>
        public int whoisOnTurn = (int)HuanLeGameSo.Chair.UnKnown;

        public int CurrentAntichair = (int)HuanLeGameSo.Chair.UnKnown;

        public int whoPreviousBanker = (int)HuanLeGameSo.Chair.UnKnown;

        public int QuiteAntiChair = (int)HuanLeGameSo.Chair.UnKnown;

        //退出玩家座位号
        public int whoIsExit = (int)HuanLeGameSo.Chair.UnKnown;

        /// <summary>
        /// Counts one more card, then recomputes the call flags from the updated totals.
        /// </summary>
        public void UpdateMasterNumAndJudgeCall(int cardValue)
        {
            Logger.Log("PlaySceneData.cs UpdateMasterNum");
            UpdateMasterNum(cardValue);
            JudgeCall();
        }

        /// <summary>
        /// Decodes the card into suit and value nibbles and increments the matching masterNumAll
        /// slot; a trump number of 14 is compared as 1, and suits outside 1 to 4 are skipped so the
        /// index stays in range. Example: with bankerTrumpNumber 2, card 0x22 gives suit 2 and
        /// value 2 and increments masterNumAll[1], while card 0x25 matches nothing.
        /// </summary>
        public void UpdateMasterNum(int cardValue)
        {
            Logger.Log("PlaySceneData.cs UpdateMasterNum");
            byte[] shapeAndvalue = GetShapeAndNumFromValue(cardValue);  // 这里转换成了数值
            int currentTrump = bankerTrumpNumber;
            if (currentTrump == 14)
                currentTrump = 1;
            if (shapeAndvalue[1] == 14)//这里用小王
            {
                masterNumAll[4] = masterNumAll[4] + 1;
            }
            else if (shapeAndvalue[1] == 15)
            {
                masterNumAll[5] = masterNumAll[5] + 1;
            }
            else if (shapeAndvalue[1] == currentTrump && shapeAndvalue[0] - 1 >= 0 && shapeAndvalue[0] - 1 < 4)
            {
                masterNumAll[shapeAndvalue[0] - 1] = masterNumAll[shapeAndvalue[0] - 1] + 1;
            }

        }

        /// <summary>
        /// Recounts a whole hand from zero; null or empty input returns early and leaves the
        /// previous counts untouched.
        /// </summary>
        public void UpdateMasterAllNum(int[] cardArray)
        {
            if ((null == cardArray) || (0 == cardArray.Length))
            {
                return;
            }
            ClearMasterNum();

            Logger.Log("PlaySceneData.cs UpdateMasterAllNum");
            // update master-card's num
            for (int index = 0; index < cardArray.Length; ++index)
            {
                UpdateMasterNum(cardArray[index]);
            }
        }

        private void ClearMasterNum()
        {
            for (int i = 0; i < 6; ++i)
            {
                masterNumAll[i] = 0;
            }
        }


        public void ClearCanCall()
        {
            Logger.Log("PlaySceneData.cs ClearCanCall");
            for (int j = 0; j < canCall.Length; j++)
            {
                canCall[j] = false;
            }
        }


        /// <summary>
        /// Rebuilds canCall from masterNumAll against the current order. Only the ORDER and
        /// ANTIBENEATH phases are judged, using the orderer or the anti-beneath player
        /// respectively; in any other phase every flag stays false.
        /// </summary>
        public void JudgeCall()
        {
            Logger.Log("PlaySceneData.cs JudgeCall");
            ClearCanCall();
            int judgeWhoIsOrderer = -1;
            if (GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER)
            {
                judgeWhoIsOrderer = whoIsOrderer;
            }
            else if (GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH)
            {
                judgeWhoIsOrderer = whoIsAntiBeneath;
            }
            else
            {
                Logger.Log("JudgeCall Error whoIsOrderer" + judgeWhoIsOrderer);
                return;
            }
            // Two-card order: value 15 blocks every call, and value 14 yields only the joker call,
            // given a pair of value-15 cards and an orderer who is not the bottom seat. In the
            // anti-beneath phase a trump-rank pair may call when its suit number is below
            // m_OrderShape; for example, m_OrderShape 3 with pairs in slots 0 and 1 enables both.
            if (m_OrderCardNum == 2)
            {
                if (m_OrderValue == 15)
                {
                    return;
                }
                if (m_OrderValue == 14 && masterNumAll[5] == 2 && judgeWhoIsOrderer != (int)HuanLeGameSo.Chair.BottomSide)
                {
                    canCall[4] = true;
                    return;
                }
                if (GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        if (masterNumAll[i] == 2 && i + 1 < m_OrderShape)
                        {
                            canCall[i] = true;
                        }
                    }
                }
            }
            else if (m_OrderCardNum == 1)
            {
                // One-card order: a trump-rank pair enables its suit, but when the bottom seat
                // holds the order only the suit equal to m_OrderShape is enabled.
                for (int i = 0; i < 4; ++i)
                {
                    if (masterNumAll[i] == 2)
                    {
                        if (judgeWhoIsOrderer == (int)HuanLeGameSo.Chair.BottomSide)
                        {
                            if ((i + 1) == m_OrderShape)
                                canCall[i] = true;
                        }
                        else
                        {
                            canCall[i] = true;
                        }
                    }
                }
            }
            else if (m_OrderCardNum == 0)
            {
                // No order yet: a single trump-rank card is enough to enable its suit.
                for (int i = 0; i < 4; ++i)
                {
                    if (masterNumAll[i] >= 1)
                    {
                        canCall[i] = true;
                    }
                }
            }
            //无论如何，双王都可以直接叫
            if (masterNumAll[5] == 2 && m_OrderValue != 15 && judgeWhoIsOrderer != (int)HuanLeGameSo.Chair.BottomSide)
            {
                canCall[4] = true;
            }
            if (masterNumAll[4] == 2 && m_OrderValue != 15 && m_OrderValue != 14 && judgeWhoIsOrderer != (int)HuanLeGameSo.Chair.BottomSide)
            {
                canCall[4] = true;
            }

        }
        #endregion
        #endregion

        #region TutorialLogic
        /// <summary>
        /// Holds the parsed script; it stays null until LoadRawJSONText finishes, which is what
        /// LaunchTutorial waits for.
        /// </summary>
        private List<Dictionary<string, object>> Steps;

        /// <summary>
        /// StepIndex points at the current step; StepPending true means that step has run and is
        /// waiting for an outside event, so polling runs nothing.
        /// </summary>
        public int StepIndex;
        public bool StepPending;

        /// <summary>
        /// Holds the cards the script expects in the current round, loaded by DoRoundStart.
        /// </summary>
        public int[] ExpectedCards;

        /// <summary>
        /// Set by GameExecuteDealFinish, so an ENSURE_FIRSTHAND_SHOWN step passes at once if the
        /// hand was already shown.
        /// </summary>
        private bool firstHandShown = false;

        /// <summary>
        /// Zero-based index from the last ROUND_START, or -1 before any round.
        /// </summary>
        private int m_Round = -1;

        public int TipIndex = -1;
        #endregion

        #region TutorialLogic.Methods
        private Dictionary<string, object> Step
        {
            get
            {
                return Steps[StepIndex];
            }
        }

        /// <summary>
        /// One-based, so it is 0 before the first ROUND_START and 1 after index 0.
        /// </summary>
        public int Round
        {
            get
            {
                return m_Round + 1;
            }
        }

        /// <summary>
        /// Dispatches on the step's type string; an unknown type is skipped by advancing at once.
        /// </summary>
        private void DoStep()
        {
            switch (Step["type"] as string)
            {
                case "PAUSE":
                    DoPause();
                    break;
                case "TIP":
                    DoTip();
                    break;
                case "WAIT":
                    DoWait();
                    break;
                case "START_GAME":
                    DoGameStart();
                    break;
                case "SHOW_TRUMP":
                    DoShowTrump();
                    break;
                case "SHOW_TRUMP_WAITACTION":
                    DoShowTrumpWaitAction();
                    break;
                case "ENSURE_FIRSTHAND_SHOWN":
                    DoEnsureFirstHandShown();
                    break;
                case "KOUDI_START":
                    DoKoudiStart();
                    break;
                case "KOUDI_WAITACTION":
                    DoKoudiWaitAction();
                    break;
                case "KOUDI_END":
                    DoKoudiEnd();
                    break;
                case "START_DEALS":
                    DoDealsStart();
                    break;
                case "ROUND_START":
                    DoRoundStart();
                    break;
                case "DEAL_WAITACTION":
                    DoDealWaitAction();
                    break;
                case "DEAL":
                    DoDeal();
                    break;
                case "WINNING":
                    DoWinning();
                    break;
                default:
                    NextStep();
                    break;
            }
        }

        /// <summary>
        /// Stops TutorialPolling from calling DoStep until something calls NextStep.
        /// </summary>
        private void PauseStep()
        {
            StepPending = true;
        }

        /// <summary>
        /// Advances and clears pending. On the last step the index does not move, so that step runs
        /// again on the next frame unless it pauses.
        /// </summary>
        private void NextStep()
        {
            if (StepIndex + 1 < Steps.Count)
            {
                StepIndex++;
            }
            StepPending = false;
        }

        /// <summary>
        /// Shows a tip and waits for Continue. JSON integers arrive boxed as long, hence the double
        /// cast, and -1 means no tip.
        /// </summary>
        private void DoPause()
        {
            PauseStep();
            TipIndex = Step.ContainsKey("tipindex") ? (int)(long)Step["tipindex"] : -1;
            OnDataLayerMessage(DataLayerMessage.TutorialShowTip);
        }

        /// <summary>
        /// Shows a tip without waiting; tip -10 also switches the phase and makes the bottom seat
        /// the banker.
        /// </summary>
        private void DoTip()
        {
            TipIndex = Step.ContainsKey("tipindex") ? (int)(long)Step["tipindex"] : -1;
            switch (TipIndex)
            {
                case -10:
                    // Set the trump type correctly after the player
                    // knows what the trump is.
                    GameStatus = GAME_STATUS.GS_ORDER_GETBENEATH;
                    whoIsBanker = (int)HuanLeGameSo.Chair.BottomSide;
                    break;
            }
            OnDataLayerMessage(DataLayerMessage.TutorialShowTip);
            NextStep();
        }

        /// <summary>
        /// Pauses, then schedules NextStep by name after the step's time in seconds, 2 by default;
        /// the delayed call advances even though the step is pending.
        /// </summary>
        private void DoWait()
        {
            PauseStep();
            float duration;
            if (Step.ContainsKey("time"))
            {
                duration = ObjectToFloat(Step["time"]);
            }
            else
            {
                duration = 2f;
            }
            Invoke("NextStep", duration);
        }

        /// <summary>
        /// Starts the scripted hand: sets both trump numbers to 2, enters the ORDER phase, rebuilds
        /// the level table and copies the step's cards into both the first-deal list and the
        /// player's hand.
        /// </summary>
        private void DoGameStart()
        {

            bankerTrumpNumber = 2;
            otherTrumpNumber = 2;

            OnTable = true;
            m_IsInGameing = true;
            // Set to deal for the regular transition.
            GameStatus = GAME_STATUS.GS_DEAL;
            // Set appropriately to start timers.
            GameStatus = GAME_STATUS.GS_ORDER;

            TutorialCardDataLogic.Instance.Makelvl(false);

            // Initialize the deck.
            List<object> cards = Step["cards"] as List<object>;
            m_ListFirstSendCards = new List<byte>(cards.Count);
            for (int i = 0; i < cards.Count; i++)
            {
                m_ListFirstSendCards.Add((byte)(long)cards[i]);
            }

            // Initialize my own cards.
            m_MySelfCards = new int[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                m_MySelfCards[i] = (int)(long)cards[i];
            }

            // Reset flag for first hand shown
            firstHandShown = false;

            // Show the UI.
            OnDataLayerMessage(DataLayerMessage.GameStart);

            NextStep();
        }
        /// <summary>
        /// Saves the previous order into the Last fields, then takes the orderer from the step, the
        /// suit and value from the first listed card and the order size from the card count.
        /// Example: cards [0x32, 0x32] give suit 3, value 2 and m_OrderCardNum 2. A double flag
        /// doubles the multiplier, so two doubled orders give 4.
        /// </summary>
        private void DoShowTrump()
        {
            whoIsLastOrderer = whoIsOrderer;
            m_LastOrderValue = m_OrderValue;
            m_LastOrderShape = m_OrderShape;
            m_LastOrderCardNum = m_OrderCardNum;

            whoIsOrderer = (int)(long)Step["player"];
            List<object> cards = Step["cards"] as List<object>;
            int card = (int)(long)cards[0];
            byte[] shapeValue = GetShapeAndNumFromValue(card);
            m_OrderShape = (int)shapeValue[0];
            m_OrderValue = (int)shapeValue[1];
            m_OrderCardNum = cards.Count;

            bool isDouble = (bool)Step["double"];
            if (isDouble)
                m_OrderAntiRatio *= 2;

            TutorialCardDataLogic.Instance.Makelvl(false);
            JudgeCall();
            OnDataLayerMessage(DataLayerMessage.CallOrder);
            NextStep();
        }

        /// <summary>
        /// Refreshes the call flags for the player's choice and waits for GameExecuteOrder.
        /// </summary>
        private void DoShowTrumpWaitAction()
        {
            JudgeCall();
            PauseStep();
        }

        /// <summary>
        /// Waits for GameExecuteDealFinish unless it has already fired since the game started.
        /// </summary>
        private void DoEnsureFirstHandShown()
        {
            if (firstHandShown)
            {
                NextStep();
            }
            else
            {
                PauseStep();
            }
        }

        /// <summary>
        /// Enters the bury phase: the step's cards become the beneath cards and join the hand,
        /// which is re-sorted with a freshly built level table, and a 30-second bury timer starts
        /// before the script moves on.
        /// </summary>
        private void DoKoudiStart()
        {
            GameStatus = GAME_STATUS.GS_ORDER_GETBENEATH;
            Beneath_TimeOfSetBeneath = 12;

            List<object> cards = Step["dipai_get"] as List<object>;
            List<int> beneathCards = new List<int>(cards.Count);
            for (int i = 0; i < cards.Count; i++)
            {
                beneathCards.Add((int)(long)cards[i]);
            }
            Beneath_BeneathCards = beneathCards.ToArray();

            TutorialCardDataLogic.Instance.Makelvl(false);
            m_MySelfCards = TutorialCardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, Beneath_BeneathCards, GetBeneathCardsNum());
            m_MySelfCards = TutorialCardDataLogic.Instance.CDL_SortCards(TutorialCardDataLogic.Instance.Get_LVL(), m_MySelfCards);
            TutorialCounterTimer.Instance.StartTimer(1.0f, 1.0f, 30.0f, GamingTimerType.KOUDI_TIME, null, true);
            OnDataLayerMessage(DataLayerMessage.SelectOpponentCard);
            NextStep();
        }

        private void DoKoudiWaitAction()
        {
            PauseStep();
        }

        /// <summary>
        /// Stops the bury timer that DoKoudiStart started.
        /// </summary>
        private void DoKoudiEnd()
        {
            TutorialCounterTimer.Instance.StopTimer();
            NextStep();
        }

        /// <summary>
        /// Enters the play phase and replaces the hand with the scripted one.
        /// </summary>
        private void DoDealsStart()
        {
            GameStatus = GAME_STATUS.GS_GIVE;
            List<object> cards = Step["cards"] as List<object>;
            m_MySelfCards = new int[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                m_MySelfCards[i] = (int)(long)cards[i];
            }

            // Show the UI.
            OnDataLayerMessage(DataLayerMessage.StartOutCard);
            NextStep();
        }

        /// <summary>
        /// Begins a trick: sets the round index and leader, clears the per-seat cards and the
        /// highest seat, loads the expected cards and restarts the turn timer for the leader.
        /// </summary>
        private void DoRoundStart()
        {
            m_Round = (int)(long)Step["index"];
            whoIsFirst = (int)(long)Step["first"];
            whoisOnTurn = whoIsFirst;
            BigLocalSeatID = -1;

            for (int i = 0; i < 4; i++)
            {
                m_CurrentOutCards[i] = null;
                m_GetBigRealCards[i] = null;
            }

            IsFinishThisLound = false;

            List<object> cards = Step["expected"] as List<object>;
            List<int> expectedCards = new List<int>(cards.Count);
            for (int i = 0; i < cards.Count; i++)
            {
                expectedCards.Add((int)(long)cards[i]);
            }
            ExpectedCards = expectedCards.ToArray();
            ToggleDealTimer(whoisOnTurn, false);
            OnDataLayerMessage(DataLayerMessage.NewGiveRound);
            NextStep();
        }

        private void DoDealWaitAction()
        {
            PauseStep();
        }

        /// <summary>
        /// Applies one scripted play. The turn passes to the seat one lower, wrapping from 0 to 3;
        /// when that seat is the leader, the trick is complete and no one is on turn. Example: with
        /// leader 2, seat 3 plays, the next seat would be 2, so the round finishes.
        /// </summary>
        private void DoDeal()
        {
            int player = (int)(long)Step["player"];
            WhoIsGiveThisCards = player;
            int nextPlayer = (player - 1) >= 0 ? player - 1 : 3;
            if (nextPlayer == whoIsFirst)
            {
                nextPlayer = -1;
                IsFinishThisLound = true;
            }
            else
            {
                IsFinishThisLound = false;
            }
            whoisOnTurn = nextPlayer;

            List<object> dCardList = Step["cards"] as List<object>;
            int[] dCardsInt = new int[dCardList.Count];
            for (int i = 0; i < dCardList.Count; i++)
            {
                dCardsInt[i] = (int)(long)dCardList[i];
            }
            // Each array gets its own clone, so later changes to one do not reach the others.
            m_CurrentOutCards[player] = (int[])dCardsInt.Clone();
            m_GetBigRealCards[player] = (int[])dCardsInt.Clone();
            m_RealGiveCards = (int[])dCardsInt.Clone();

            // For the bottom seat, one copy of each played card is removed from the hand.
            if (player == (int)HuanLeGameSo.Chair.BottomSide)
            {
                List<int> moddedCards = new List<int>(m_MySelfCards);
                for (int i = 0; i < dCardList.Count; i++)
                {
                    moddedCards.Remove((int)(long)dCardList[i]);
                }
                m_MySelfCards = moddedCards.ToArray();
            }

            if (player == whoIsFirst)  // 如果是第一个出手，那么自己就是当首牌的人。
            {
                BigLocalSeatID = player;
            }
            else if (Step.ContainsKey("highhand") && (bool)Step["highhand"])
            {
                // A later player becomes the highest seat only when the step sets highhand to
                // true.
                BigLocalSeatID = player;
            }

            int score;
            if (Step.ContainsKey("score"))
            {
                score = (int)(long)Step["score"];
            }
            else
            {
                score = 0;
            }

            // A positive score is added to TotalScore and raises IsNeedAddScore; a zero or missing
            // score clears the flag.
            if (score > 0)
            {
                IsNeedAddScore = true;
                TotalScore += score;
            }
            else
            {
                IsNeedAddScore = false;
            }

            // After the last play of a trick no new turn timer starts.
            ToggleDealTimer(whoisOnTurn, IsFinishThisLound);
            OnDataLayerMessage(DataLayerMessage.GiveCard);
            NextStep();
        }

        /// <summary>
        /// Ends the tutorial with a fixed result: seat 3 becomes banker, the levels become 3 and 2,
        /// the multiplier resets and the timer stops. The step stays pending, and no action method
        /// here answers a WINNING step.
        /// </summary>
        private void DoWinning()
        {
            PauseStep();

            m_IsInGameing = false;

            whoPreviousBanker = whoIsBanker;
            OurLastLevel = OurLevel;
            OtherLastLevel = OtherLevel;
            whoIsBanker = 3;
            OurLevel = 3;
            OtherLevel = 2;
            bankerTrumpNumber = 3;
            otherTrumpNumber = 2;
            m_OrderAntiRatio = 1;
            GameStatus = GAME_STATUS.GS_SETTLE;
            TutorialCounterTimer.Instance.StopTimer();

            OnDataLayerMessage(DataLayerMessage.Balance);
        }

        /// <summary>
        /// The player's acknowledgement releases only a pending PAUSE step and clears the tip.
        /// </summary>
        public void Continue()
        {
            if (StepPending && Step["type"] as string == "PAUSE")
            {
                TipIndex = -1;
                NextStep();
            }
        }

        /// <summary>
        /// Acts only while a SHOW_TRUMP_WAITACTION step is pending; at other times the call is
        /// ignored.
        /// </summary>
        public void GameExecuteOrder(int indexCanCall, int chair)
        {
            if (StepPending && Step["type"] as string == "SHOW_TRUMP_WAITACTION")
            {
                int expected = (int)(long)Step["expected"];
                // Whatever the player does is treated as if the player
                // followed the script.
                NextStep();
            }
        }

        /// <summary>
        /// Releases a pending KOUDI_WAITACTION step and stores the script's expected cards as the
        /// beneath cards instead of the dCards passed in.
        /// </summary>
        public void GameExecuteSetBeneath(int[] dCards, int chair)
        {
            if (StepPending && Step["type"] as string == "KOUDI_WAITACTION")
            {
                List<object> cards = Step["expected"] as List<object>;
                List<int> beneathCards = new List<int>(cards.Count);
                for (int i = 0; i < cards.Count; i++)
                {
                    beneathCards.Add((int)(long)cards[i]);
                }
                Beneath_BeneathCards = beneathCards.ToArray();
                NextStep();
            }
        }

        /// <summary>
        /// Records that the first hand was shown even if no step is waiting yet, then releases a
        /// pending ENSURE_FIRSTHAND_SHOWN step.
        /// </summary>
        public void GameExecuteDealFinish()
        {
            firstHandShown = true;
            if (StepPending && Step["type"] as string == "ENSURE_FIRSTHAND_SHOWN")
            {
                NextStep();
            }
        }

        public void GameExecuteGiveUpBeneath()
        {
        }

        /// <summary>
        /// Releases a pending DEAL_WAITACTION step without checking the played cards.
        /// </summary>
        public void GameExecuteGiveCard(int[] dCards, int remainCardNum)
        {
            if (StepPending && Step["type"] as string == "DEAL_WAITACTION")
            {
                NextStep();
            }
        }

        public void ExitGame()
        {
        }

        /// <summary>
        /// Tutorial results report 0 for every seat.
        /// </summary>
        public int GetResultScoreOrMoneyByLocalSeatID(int localSeatID)
        {
            return 0;
        }

        /// <summary>
        /// In the tutorial, local and server seats are the same.
        /// </summary>
        public int GetServerSeatFrom(int localSeatID)
        {
            return localSeatID;
        }

        /// <summary>
        /// Splits a card byte into suit (high nibble) and value (low nibble); for example, 0x3E
        /// gives suit 3 and value 14.
        /// </summary>
        public byte[] GetShapeAndNumFromValue(int shapeAndvalue)
        {
            byte[] shapeAndNumArray = new byte[2];
            //花色
            shapeAndNumArray[0] = (byte)(shapeAndvalue >> 4 & 0x0f);
            //数字
            shapeAndNumArray[1] = (byte)(shapeAndvalue & 0x0f);
            return shapeAndNumArray;

        }
        #endregion

        /// <summary>
        /// Stops any running timer, then, unless the trick just finished, starts a play timer for
        /// the seat on turn: 12 seconds for the bottom seat and 15 for the others, with the last
        /// argument true only for the bottom seat.
        /// </summary>
        private void ToggleDealTimer(int playerOnTurn, bool isLastDealOfRound)
        {
            TutorialCounterTimer.Instance.StopTimer();
            if (!isLastDealOfRound)
            {
                bool isUserPlayer = playerOnTurn == (int)Chair.BottomSide;
                float turnDuration = (isUserPlayer ? 12.0f : 15.0f);
                TutorialCounterTimer.Instance.StartTimer(1.0f, 1.0f, turnDuration, GamingTimerType.PLAY_CARD_TIME, null, isUserPlayer);
            }
        }

        /// <summary>
        /// Checks every 0.2 seconds whether the script has loaded, then hands over to
        /// TutorialPolling and ends.
        /// </summary>
        private IEnumerator LaunchTutorial()
        {
            while (true)
            {
                if (Steps != null)
                {
                    StartCoroutine(TutorialPolling());
                    yield break;
                }
                yield return new WaitForSeconds(0.2f);
            }
        }
        /// <summary>
        /// Runs once per frame for the life of the component and executes the current step whenever
        /// none is pending.
        /// </summary>
        private IEnumerator TutorialPolling()
        {
            while (true)
            {
                if ((!StepPending) && StepIndex < Steps.Count)
                {
                    DoStep();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Paths that contain a URL scheme are fetched with WWW, and others are read straight from
        /// disk; Steps is assigned only at the end, which is what releases LaunchTutorial.
        /// </summary>
        private IEnumerator LoadRawJSONText()
        {
            string jsonText = string.Empty;
            string filePath = Path.Combine(Application.streamingAssetsPath, "Tutorial/tutorial.min.json");
            if (filePath.Contains("://"))
            {
                WWW www = new WWW(filePath);
                yield return www;
                jsonText = www.text;
            }
            else
            {
                jsonText = File.ReadAllText(filePath);
            }
            Steps = ParseJSONData(jsonText);
        }
        /// <summary>
        /// Expects a top-level object with a steps array; each entry becomes a dictionary mapping
        /// field names to parsed values.
        /// </summary>
        private List<Dictionary<string, object>> ParseJSONData(string jsonText)
        {
            Dictionary<string, object> db = Json.Deserialize(jsonText) as Dictionary<string, object>;
            List<object> steps = db["steps"] as List<object>;
            List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>(steps.Count);
            for (int i = 0; i < steps.Count; i++)
            {
                ret.Add(steps[i] as Dictionary<string, object>);
            }
            return ret;
        }

        /// <summary>
        /// Numbers with a fraction unbox as double, while whole numbers arrive as long, so a failed
        /// double unbox falls back to long.
        /// </summary>
        private static float ObjectToFloat(object obj)
        {
            try
            {
                return (float)(double)obj;
            }
            catch
            {
                return (long)obj;
            }
        }


    }
}
