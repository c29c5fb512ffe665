/*
 * Holds the client-side state of a four-seat card game scene as a Unity MonoBehaviour singleton.
 * Server notifications arrive through the Notify* methods. Each stores the raw message, turns
 * server chair numbers into local seats through PlayerDataMgr, and updates the hand, trick, level
 * and order fields. It then starts or stops a CounterTimer countdown and raises OnDataLayerMessage
 * so listeners can redraw. GameExecute* methods send the player's actions out through
 * GameMsgCenter or TSDKWrapper. CounterTimerCallBack turns an expired countdown into an automatic
 * action. InitNextRoundData and ReconnectResetData clear or rebuild the round. Seat value 4 means
 * "nobody", local seat 1 is the player, and seats 1 and 3 form the player's side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ValviDor;
using UnityEngine;
using GAME_STATUS = HuanLeGameSo.GAME_STATUS;
using SJ_CROSS_STAGE = HuanLeGameSo.SJ_CROSS_STAGE;
using CROSS_PLAYER_STATUS = HuanLeGameSo.CROSS_PLAYER_STATUS;

namespace ValviDor.Model
{
    /// <summary>
    /// One instance lives on the scene object. Awake also enables FriendGameUI or CompetitionGameUI
    /// on the same GameObject, so those components must be attached to it.
    /// </summary>
    public class PlaySceneData : MonoBehaviour
    {
        /// <summary>
        /// The delegate starts as an empty lambda, so every raise works even with no subscribers
        /// and needs no null check. Handlers run synchronously, so they see the state exactly as
        /// the raising method has just left it.
        /// </summary>
        public event Action<DataLayerMessage> OnDataLayerMessage = x => {};

        #region Public Variable
        
        /// <summary>
        /// This is set only by the first Awake that finds it null and is cleared in OnDestroy.
        /// Instance is therefore null before the scene object wakes and after it is destroyed.
        /// </summary>
        private static PlaySceneData instance = null;

        public static PlaySceneData Instance
        {
            get { return instance; }
        }
        
        /// <summary>
        /// This is assigned in InitUI, so every GameExecute method and NotifyBaseInfo need Awake to
        /// have finished before they can send requests.
        /// </summary>
        private GameMsgCenter gameMsgCenter;

        /// <summary>
        /// This is copied from the server settings in NotifyBaseInfo and is otherwise only stored
        /// here.
        /// </summary>
        public int m_SetofCards;
        public bool m_IsInGameing;
        /// <summary>
        /// This holds the cards a seat attempted to play, as sent in NotifyGiveCards.
        /// ShuaiPaiFailed shows them for one second before the real cards replace them.
        /// </summary>
        public int[] m_GiveCards;
        /// <summary>
        /// This holds the cards the server accepted for the current play. Only the first
        /// RealGiveCardsNum entries are meaningful, and GetIsShuaiPaiSuccess zeroes the rest in
        /// place.
        /// </summary>
        public int[] m_RealGiveCards;
        /// <summary>
        /// These are backups that ShuaiPaiFailed takes before NotifyGiveCards strips the attempted
        /// cards from the hand. ShuaiPaiFailedCallback restores the hand and the shown play from
        /// them.
        /// </summary>
        public int[] m_MySelfCardsBak;
        public int[] m_RealGiveCardsMyBak;
        public HuanLeGameSo.OneType[] m_CardsType;
        /// <summary>
        /// Trick points are added to this when a trick ends with IsNeedAddScore set. It is reset to
        /// 0 by the deal and by both reconnect messages, and rebuilt from score cards on reconnect.
        /// </summary>
        public int TotalScore;
        public List<byte> m_ListRealGiveCardsInRound;
        /// <summary>
        /// This is the number of cards in the latest deal message. It sets how many entries of
        /// info.m_cards are copied into the hand and into m_ListFirstSendCards.
        /// </summary>
        public int firstSendCardsLength;
        public List<byte> m_ListFirstSendCards;
        public int[] m_MySelfCards;
        /// <summary>
        /// These three jagged arrays are indexed by local seat 0 to 3. m_CurrentOutCards is what
        /// each seat shows in the open trick. m_LastOutCards is the previous trick.
        /// m_GetBigRealCards is the real cards used to compare plays and find the winner. A null
        /// entry means that seat has not played.
        /// </summary>
        public int[][] m_CurrentOutCards;
        public int[][] m_LastOutCards;
        public int[][] m_GetBigRealCards;
        /// <summary>
        /// The Beneath_* fields describe the set-aside cards: the time allowed to set them, their
        /// count and the card values. Show, confirm, replay and new-round messages overwrite these
        /// fields.
        /// </summary>
        public int Beneath_TimeOfSetBeneath;
        public int Beneath_BeneathCardsNum;
        public int[] Beneath_BeneathCards;
        public bool m_IsMoneyScene;
        /// <summary>
        /// This holds settlement values per local seat, filled by NotifyMoneyScore from either the
        /// money or the score array. IsWinner reads it for non-Olympic rooms.
        /// </summary>
        public int[] m_ScoreMoney;
        public List<byte> m_ResultBeneathCardsList;
        public int iValue;
        public sbyte chBIsAntiBeneath;
        public int iSeatID;
        public sbyte chBTrust;
        public int iNtimelong;
        public sbyte chBCanAnti;
        public sbyte chBIsAnti;
        /// <summary>
        /// This is the raw per-seat ready flags from NotifyCurrentCardInfo, kept in server chair
        /// order.
        /// </summary>
        public sbyte[] LianDaOtherPlayerReady;
        public HuanLeGameSo.CardInfo[] CurrLastRoundCards;
        public HuanLeGameSo.CardInfo[] CurrRoundCards;
        /// <summary>
        /// The trust state of the local player only. NotifyTrust and a trust TLV in NotifyGiveCards
        /// turn it on. It is reset to off by InitNextRoundData and ReconnectResetData. Auto-play
        /// and only-choice checks run only while it is TRUST_OFF.
        /// </summary>
        private TrustState myTrustState;
        public float reconnectTimeLeft;
        /// <summary>
        /// This has six counters filled by UpdateMasterNum. Entries 0 to 3 count hand cards whose
        /// number equals the banker trump number, for shapes 1 to 4. Entry 4 counts cards of number
        /// 14 and entry 5 cards of number 15.
        /// </summary>
        public int[] masterNumAll = new int[6];
        /// <summary>
        /// These are the calls the player may make, set by JudgeCall. Entries 0 to 3 are suit calls
        /// matching masterNumAll 0 to 3, and entry 4 is the call with a pair of 14s or 15s.
        /// </summary>
        public bool[] canCall = new bool[5];
        /// <summary>
        /// The exchange stage of each local seat. The setters update a seat together with its
        /// opposite seat, so entries 1 and 3 describe the player's pair and entries 0 and 2 the
        /// other pair.
        /// </summary>
        public SJ_CROSS_STAGE[] CrossStage = new SJ_CROSS_STAGE[4];
        
        #region Basic Info Related

        // To place match tips
        public class MatchTipsInfo
        {
            /// <summary>
            /// Fields of one pending match reminder built in InitData: the match's live data, the
            /// moment the reminder is due, and the display name from config.
            /// </summary>
            public Olympic.Volatile V;
            public DateTime StartTipsTime;
            public string MatchName;
        }

        /// <summary>
        /// This is filled once in InitData with reminders still in the future and sorted so the
        /// latest time comes first.
        /// </summary>
        public List<MatchTipsInfo> matchTipsList = new List<MatchTipsInfo>();

        public PlayerDataVO friendRoomPlayerDataItem { get; private set; }

        /// <summary>
        /// The room checks read LocalStorage.RoomType on every access, so they follow any change to
        /// it without caching. isMatchRoom covers both challenge and Olympic matches.
        /// </summary>
        public bool isNormalRoom { get { return LocalStorage.RoomType == ROOM_TYPE.NORMAL; } }

        public bool isFriendRoom { get { return LocalStorage.RoomType == ROOM_TYPE.FRIEND_ROOM; } }

        public bool isMatchRoom { get { return LocalStorage.RoomType == ROOM_TYPE.CHALLENGE_MATCH || LocalStorage.RoomType == ROOM_TYPE.OLYMPIC_MATCH; } }

        public bool isChallengeRoom { get { return LocalStorage.RoomType == ROOM_TYPE.CHALLENGE_MATCH; } }

        public bool isOlympicRoom { get { return LocalStorage.RoomType == ROOM_TYPE.OLYMPIC_MATCH; } }

        /// <summary>
        /// True marks a local seat as empty or exited. It starts with all four seats empty. A deal
        /// or an in-game reconnect marks every seat present, and UpdateUserEnterInfo clears one
        /// seat as a player arrives.
        /// </summary>
        public bool[] isUserExit = new bool[4] { true, true, true, true };

        public string FriendNoExitTips { get; private set; }

        /// <summary>
        /// The backing field holds a server chair. Values of 4 or more read as 4, and smaller
        /// values are mapped to a local seat on every read.
        /// </summary>
        public int FriendNoExitSeatID
        {
            get { return friendNoExitSeatID >= 4 ? 4 : GetLocalSeatFrom(friendNoExitSeatID); }
            private set { friendNoExitSeatID = value; }
        }
        private int friendNoExitSeatID = 4;

        /// <summary>
        /// The getter rewrites a stored 14 to 1 and keeps the rewrite, so bTrumpNumber itself
        /// changes on the first read. Example: NotifyFirstSendCards stores 14, and the next read
        /// returns 1 and leaves 1 in bTrumpNumber. The private setter is used by the Notify
        /// methods.
        /// </summary>
        public int bankerTrumpNumber
        {
            get
            {
                if (bTrumpNumber == 14)
                {
                    bTrumpNumber = 1;
                }
                return bTrumpNumber;
            }
            private set { bTrumpNumber = value; }
        }

        /// <summary>
        /// This is the public backing field of bankerTrumpNumber. It starts at 2, the same starting
        /// value ChangeTable and StartOrContinue restore.
        /// </summary>
        public int bTrumpNumber = 2;

        public int otherTrumpNumber { get; private set; }

        public GAME_STATUS GameStatus { get; private set; }

        /// <summary>
        /// OurLevel and OtherLevel are normally derived from the two trump numbers by
        /// UpdateOurOtherLevel, depending on which side holds the banker. They start at 2.
        /// </summary>
        public int OurLevel
        {
            get { return ourLevel; }
            private set { ourLevel = value; }
        }
        private int ourLevel = 2;

        public int OtherLevel
        {
            get { return otherLevel; }
            private set { otherLevel = value; }
        }
        private int otherLevel = 2;

        /// <summary>
        /// These are snapshots taken in NotifyNewRound before the new trump numbers arrive, so a
        /// settlement screen can compare the old levels with the new ones.
        /// </summary>
        public int OurLastLevel
        {
            get { return ourLastLevel; }
            private set { ourLastLevel = value; }
        }
        private int ourLastLevel = 2;

        public int OtherLastLevel
        {
            get { return otherLastLevel; }
            private set { otherLastLevel = value; }
        }
        private int otherLastLevel = 2;

        /// <summary>
        /// Each who* property below stores a server chair in its backing field and maps it to a
        /// local seat only when read. The value 4 passes through unmapped as "nobody". The backing
        /// field and the property therefore use different numbering, so an assignment must use the
        /// server value. Example: if PlayerDataMgr maps server chair 2 to local 1, storing 2 makes
        /// whoIsFirst return 1.
        /// </summary>
        public int whoIsFirst
        {
            get { return whoisfirst == 4 ? whoisfirst : GetLocalSeatFrom(whoisfirst); }
            private set { whoisfirst = value; }
        }
        private int whoisfirst = 4;

        /// <summary>
        /// This getter and the one for whoIsBanker treat every value of 4 or more as nobody, not
        /// only 4 itself.
        /// </summary>
        public int whoIsOrderer
        {
            get { return whoisorder >= 4 ? 4 : GetLocalSeatFrom(whoisorder); }
            private set { whoisorder = value; }
        }
        private int whoisorder = 4;

        public int whoIsAntiBeneath
        {
            get { return whoisantibeneath == 4 ? whoisantibeneath : GetLocalSeatFrom(whoisantibeneath); }
            private set { whoisantibeneath = value; }
        }
        private int whoisantibeneath = 4;

        public int LastAntibeneath
        {
            get { return lastAntibeneath == 4 ? lastAntibeneath : GetLocalSeatFrom(lastAntibeneath); }
            private set { lastAntibeneath = value; }
        }
        private int lastAntibeneath = 4;

        public int whoIsLastOrderer
        {
            get { return whoislastorder == 4 ? whoislastorder : GetLocalSeatFrom(whoislastorder); }
            private set { whoislastorder = value; }
        }
        private int whoislastorder = 4;

        public int whoIsBanker
        {
            get { return whoisbanker >= 4 ? 4 : GetLocalSeatFrom(whoisbanker); }
            private set { whoisbanker = value; }
        }
        private int whoisbanker = 4;

        public int whoHasDiPai
        {
            get { return whohasdipai == 4 ? whohasdipai : GetLocalSeatFrom(whohasdipai); }
            private set { whohasdipai = value; }
        }
        private int whohasdipai = 4;

        public int whoPreviousBanker
        {
            get { return whopreviousbanker == 4 ? whopreviousbanker : GetLocalSeatFrom(whopreviousbanker); }
            private set { whopreviousbanker = value; }
        }
        private int whopreviousbanker = 4;

        /// <summary>
        /// NotifyUserExit recounts this from isUserExit each time. It is then used to decide which
        /// hand-up flags to clear.
        /// </summary>
        public int userExitCount { get; set; }

        public int whoIsExit
        {
            get { return whoisexit == 4 ? whoisexit : GetLocalSeatFrom(whoisexit); }
            private set { whoisexit = value; }
        }
        private int whoisexit = 4;

        public int whoIsLeaveRoom
        {
            get { return whoisleaveroom == 4 ? whoisleaveroom : GetLocalSeatFrom(whoisleaveroom); }
            private set { whoisleaveroom = value; }
        }
        private int whoisleaveroom = 4;

        /// <summary>
        /// These are hand-up flags by local seat. The array has five entries, while the
        /// seat-specific checks use indexes 0 to 3. The deal, an exit, ChangeTable and the friend
        /// wait timeout clear them.
        /// </summary>
        public bool[] isHandUp = new bool[5];

        public bool ClockActive { get; set; }

        /// <summary>
        /// These record the current order (shape, value, card count) and the one before it.
        /// InitNextRoundData sets shape and value to -1 and the count to 0, which JudgeCall reads
        /// as "no order yet".
        /// </summary>
        public int m_OrderShape { get; private set; }
        public int m_OrderValue { get; private set; }
        public int m_OrderCardNum { get; private set; }
        public int m_LastOrderShape { get; private set; }
        public int m_LastOrderValue { get; private set; }
        public int m_LastOrderCardNum { get; private set; }
        public bool OnTable { get; private set; }
        /// <summary>
        /// This is the current multiplier. It is reset to 1 by InitData and InitNextRoundData, then
        /// set by order, replay, show-beneath and exchange messages.
        /// </summary>
        public int m_OrderAntiRatio { get; private set; }
        public int MultipleNow { get { return m_OrderAntiRatio; } }
        public bool m_OrderIsDouble { get; private set; }
        /// <summary>
        /// These are the local seat and result code of the latest ready notification.
        /// </summary>
        public int m_UseReadyLocalID { get; private set; }
        public int m_UseReadyResultCode { get; private set; }
        #endregion

        #region Give Card Info

        /// <summary>
        /// This public backing field holds a server chair. Unlike the who* properties above,
        /// WhoIsGiveThisCards maps every value, including 4, through GetLocalSeatFrom.
        /// </summary>
        public int whossgivetthiscards = 4;

        public int WhoIsGiveThisCards
        {
            get { return GetLocalSeatFrom(whossgivetthiscards); }
            private set { whossgivetthiscards = value; }
        }

        /// <summary>
        /// This holds the server chair whose turn it is. whoisOnTurn maps it to local on every
        /// read, and NewGiveRoundInit copies it straight into whoIsFirst's backing field.
        /// </summary>
        public int whoisonturn = 4;

        public int whoisOnTurn
        {
            get { return GetLocalSeatFrom(whoisonturn); }
            private set { whoisonturn = value; }
        }

        /// <summary>
        /// This is set from the server flag that the current trick is complete. NotifyGiveCards
        /// then schedules NewGiveRoundInit 1.5 seconds later, and a new play arriving before that
        /// runs it at once.
        /// </summary>
        public bool IsFinishThisLound { get; set; }

        /// <summary>
        /// True between a failed play message and the end of its one-second display in
        /// ShuaiPaiFailedCallback.
        /// </summary>
        public bool IsFailShuaiPai { get; set; }

        public bool IsNeedAddScore { get; set; }

        /// <summary>
        /// GiveCardsNum counts m_GiveCards, the attempted cards. RealGiveCardsNum counts
        /// m_RealGiveCards, the accepted cards.
        /// </summary>
        public int GiveCardsNum { get; set; }

        public int RealGiveCardsNum { get; set; }

        public bool HasPastOneTurn { get; set; } // start after the second turn

        /// <summary>
        /// This is true when the rules allow exactly as many cards as the lead holds.
        /// NotifyGiveCards then also shortens the countdown to PLAY_CARD_TIME_ONLYCHOICE_Value.
        /// </summary>
        public bool MyOnlyChoice { get; set; }

        /// <summary>
        /// This is the result of CalcUnableToChoose. It is an empty array whenever restrictions do
        /// not apply or the rule call threw.
        /// </summary>
        public int[] UnableToChoose { get; set; }

        #endregion

        #region Mark Cards
        /// <summary>
        /// This is the local seat currently winning the trick, and -1 before any follower has
        /// played. LastBigLocalSeatID keeps the previous winner when a play overtakes.
        /// </summary>
        public int BigLocalSeatID { get; set; }

        public int LastBigLocalSeatID { get; set; }

        /// <summary>
        /// This is set by DaPaiMarkCalc for the latest comparison only. It is 0 for no mark, 1 when
        /// a trump beat a non-trump winner, and 2 when a trump beat a trump winner. A trump lead
        /// leaves it 0.
        /// </summary>
        public int BeKilledNum { get; set; }

        /// <summary>
        /// Both are set in NotifyNewRound: the multiplier from the server and BeneathScore from the
        /// point cards among the set-aside cards. ResultTotal combines them.
        /// </summary>
        public int ResultMultyOfBeneathScore { get; set; }

        public int BeneathScore { get; set; }

        public bool IsReachLianDaLever { get; set; }

        #endregion

        #region Anti Beneath Info
        /// <summary>
        /// This holds a server chair. CurrentAntichair maps every value to local, including 4.
        /// </summary>
        private int currentantichair = 4;

        public int CurrentAntichair
        {
            get { return GetLocalSeatFrom(currentantichair); }
            private set { currentantichair = value; }
        }

        /// <summary>
        /// This is the public backing field for QuiteAntiChair, holding the server chair of the
        /// seat that passed last.
        /// </summary>
        public int quiteantichair = 4;

        public int QuiteAntiChair
        {
            get { return GetLocalSeatFrom(quiteantichair); }
            private set { quiteantichair = value; }
        }

        /// <summary>
        /// These are filled by NotifySceneInfo and NotifyContinousEvent. ContinuousEventCoin is
        /// updated only for event ids 2 and 4 and keeps its old value otherwise.
        /// </summary>
        public int SceneInfoID { get; set; }

        public int ContinuousEventChair { get; set; }

        public int ContinuousEventID { get; set; }

        public int ContinuousEventCoin { get; set; }

        /// <summary>
        /// Both hold server chairs from continuous events. The properties map every value through
        /// GetLocalSeatFrom.
        /// </summary>
        private int whoisescape = 4;

        public int WhoIsEscape
        {
            get { return GetLocalSeatFrom(whoisescape); }
            private set { whoisescape = value; }
        }

        private int whoisgameovercontinue = 4;

        public int WhoIsGameOverContinue
        {
            get { return GetLocalSeatFrom(whoisgameovercontinue); }
            private set { whoisgameovercontinue = value; }
        }

        public int EscapeAwardOtherCoin { get; set; }

        public bool OtherEscaped { get; set; }

        /// <summary>
        /// This turns true only when the ECE_SCORE_NO_MONEY event names the player's own chair.
        /// Nothing shown here sets it back.
        /// </summary>
        public bool ContinueSelCionBeansLack { get; set; }

        /// <summary>
        /// This counts consecutive play countdowns that expired on the player's turn.
        /// CounterTimerCallBack raises trust after the third, and any automatic play from
        /// AutoGiveCardEndRound resets it to 0.
        /// </summary>
        public int continueTimeOutNums { get; set; }
        #endregion

        #region Score Related
        /// <summary>
        /// Example: TotalScore 60, ResultMultyOfBeneathScore 2 and BeneathScore 15 give 60 + 2 * 15
        /// = 90.
        /// </summary>
        public int ResultTotal
        {
            get
            {
                return TotalScore + ResultMultyOfBeneathScore * BeneathScore;
            }
        }
        #endregion

        
        

        #endregion
        /// <summary>
        /// Olympic rooms judge by MatchScore, which exists only after NotifyNewRound. Other rooms
        /// use the money or score from NotifyMoneyScore through GetResultScoreOrMoneyByLocalSeatID.
        /// A seat outside 0 to 3 counts as not winning.
        /// </summary>
        public bool IsWinner(int localSeatId)
        {
            if (isOlympicRoom)
            {
                if (localSeatId < 0 || localSeatId > 3)
                    return false;
                return MatchScore[localSeatId] > 0;
            }
            else
            {
                return GetResultScoreOrMoneyByLocalSeatID(localSeatId) > 0;
            }
        }

        public int SitDownResultCode { get; private set; }

        public int PlayerExceedPercent { get; private set; }

        /// <summary>
        /// These pass through to the CounterTimer singleton and fall back to 0 and the zero enum
        /// value when it does not exist. CounterTimerCallBack reads TimerNumType to decide which
        /// countdown expired.
        /// </summary>
        public float TimerNum { get { return CounterTimer.Instance == null ? 0f : CounterTimer.Instance.TimerNum; } }
        public GamingTimerType TimerNumType { get { return CounterTimer.Instance == null ? 0 : CounterTimer.Instance.TimerNumType; } }

        public HuanLeGameSo.TCMD_NOTIFY_REPLAY_INFO m_RelayInfo { get; private set; }

        /// <summary>
        /// These four read m_NewRoundInfo. InitData nulls it, so they have a value only after
        /// NotifyNewRound has stored a message.
        /// </summary>
        public int ScoreBaseNumber { get { return m_NewRoundInfo.iScoreToBean; } }

        public int GameBaseNumber { get { return m_NewRoundInfo.iGameScore; } }

        public int ScoreRangeStart { get { return m_NewRoundInfo.iScoreRangeStart; } }

        public int ScoreRangeEnd { get { return m_NewRoundInfo.iScoreRangeEnd; } }

        /// <summary>
        /// SettleReason and MatchScore are rebuilt as new four-entry arrays on each NotifyNewRound,
        /// reordered from server chairs to local seats.
        /// </summary>
        public int[] SettleReason { get; private set; }

        public int[] MatchScore { get; private set; }

        public int MatchTicket { get; private set; }
        
        #region Private Variable

        #region Basic Info Related
        private PlayerDataMgr playerDataMgr;
        #endregion

        #region Give Card Info
        
        public int score;
        public int score_beneath_;
        public int bufScore;
        #endregion

        #region Network Data
        /// <summary>
        /// These fields store the latest raw server message of each kind. InitData nulls all of
        /// them, and only the stored copy in m_NewRoundInfo is read again afterwards.
        /// </summary>
        private HuanLeGameSo.TCMD_NOTIFY_BASE_INFO m_BaseInfo;
        private HuanLeGameSo.TCMD_NOTIFY_USER_READY m_UserReadyInfo;
        private HuanLeGameSo.TCMD_NOTIFY_FIRSTSENDCARDS m_FirstSendCardsInfo;
        private HuanLeGameSo.TCMD_NOTIFY_SHOW_BENEATH m_ShowBeneathInfo;
        private HuanLeGameSo.TCMD_NOTIFY_SET_BENEATH_CONFIRM m_SetBeneathConfirmInfo;
        private HuanLeGameSo.TCMD_NOTIFY_GIVE_CARDS m_GiveCardsInfo;
        private HuanLeGameSo.TCMD_NOTIFY_MONEY_SCORE m_MoneyScoreInfo;
        private HuanLeGameSo.TCMD_NOTIFY_NEW_ROUND m_NewRoundInfo;
        private HuanLeGameSo.TCMD_NOTIFY_ORDER m_OrderInfo;
        private HuanLeGameSo.TCMD_NOTIFY_TRUST m_TrustInfo;
        private HuanLeGameSo.TCMD_NOTIFY_ANTI_BENEATH m_AntiBeneathInfo;
        private HuanLeGameSo.TCMD_NOTIFY_QUITE_ANTI m_QuiteAntiInfo;
        private HuanLeGameSo.TCMD_NOTIFY_CURRENT_CARDINFO m_CurrentCardInfo;
        private HuanLeGameSo.TCMD_NOTIFY_SCENE_INFO m_SceneInfo;
        private HuanLeGameSo.TCMD_NOTIFY_ANTIBENEATH_START m_AntiBeneathStartInfo;
        private HuanLeGameSo.TCMD_NOTIFY_CONTINUOUS_EVENT m_ContinuousEventInfo;
        #endregion
        #endregion

        #region Mono
        /// <summary>
        /// The order of steps matters. InitData must subscribe to PlayerDataMgr and allocate the
        /// arrays before InitUI sends the game-info request and raises Initialize, because
        /// listeners read those arrays. The room-specific UI components are enabled last.
        /// </summary>
        void Awake()
        {
            Logger.Log("++++++PlaySceneData Awake++++++");
            if (instance == null)
            {
                instance = this;
            }
            InitData();
            InitUI();
            if (isFriendRoom)
            {
                GetComponent<FriendGameUI>().enabled = true;
            }
            if (isMatchRoom)
            {
                GetComponent<CompetitionGameUI>().enabled = true;
            }
        }
            /// <summary>
            /// Only logs.
            /// </summary>
            void Start()
            {
                Logger.Log("++++++PlaySceneData Start++++++");
            }


            /// <summary>
            /// vp_Timer.CancelAll and DestroyAll work on every vp_Timer, not only this object's.
            /// Disabling the scene object therefore also drops a pending trick-end or failed-play
            /// delay.
            /// </summary>
            void OnDisable()
            {
                // Cancel any timers that are active when this object is disabled
                vp_Timer.CancelAll();

                // Destroy any timers that are active when this object is disabled
                vp_Timer.DestroyAll();
            }

        /// <summary>
        /// The handlers are removed before PlayerDataMgr is destroyed so that no event reaches this
        /// dead component. Clearing instance lets the next scene's PlaySceneData take over in
        /// Awake.
        /// </summary>
        public void OnDestroy()
        {
            Logger.Log("PlaySceneData.cs OnDestroy");

            //clear the event.
            playerDataMgr.UserEnterEvent -= UpdateUserEnterInfo;
            playerDataMgr.UserListEvent -= UpdateUserListInfo;
            instance = null;
            PlayerDataMgr.Instance.Destory();
        }

        /// <summary>
        /// This runs only when the garbage collector finalizes the object, which may happen well
        /// after OnDestroy.
        /// </summary>
        ~PlaySceneData()
        {
            Logger.Log("PlayScene Data Actually Destroied");
        }
        #endregion


        #region Private Functions

        /// <summary>
        /// Init UI Data when PlaySceneData created
        /// </summary>
        private void InitUI()
        {
            // GameMsgCenter must be cached before GameExecuteGetGameInfo, because that request
            // goes out through it.
            gameMsgCenter = GameMsgCenter.Instance;
           
            GameExecuteGetGameInfo();
            // Listeners receive Initialize only after the game-info request has been sent. The
            // answer arrives later as a Notify call.
            OnDataLayerMessage(DataLayerMessage.Initialize);
        }
        /// <summary>
        /// Init data whe play scene data first crated
        /// </summary>
        private void InitData()
        {
            #region MY FIRST INITIALIZATION

            #region Network Data
            m_BaseInfo = null;
            m_RelayInfo = null;
            m_UserReadyInfo = null;
            m_FirstSendCardsInfo = null;
            m_ShowBeneathInfo = null;
            m_SetBeneathConfirmInfo = null;
            m_GiveCardsInfo = null;
            m_MoneyScoreInfo = null;
            m_NewRoundInfo = null;
            m_OrderInfo = null;
            m_TrustInfo = null;
            m_AntiBeneathInfo = null;
            m_QuiteAntiInfo = null;
            m_CurrentCardInfo = null;

            m_SceneInfo = null;
            m_AntiBeneathStartInfo = null;
            m_ContinuousEventInfo = null;
            #endregion

            // This resets the state of a fresh scene. Seats start empty and the status is
            // GS_NOSTART. Trick arrays are allocated with four null entries and the winner marks
            // are set to -1, so later code can test for null and -1.
            m_SelectedCards = null;
            m_IsInGameing = false;
            IsFailShuaiPai = false;
            OnTable = false;
            isUserExit = new bool[4] { true, true, true, true };
            GameStatus = GAME_STATUS.GS_NOSTART;
            playerDataMgr = PlayerDataMgr.Instance;
            // These subscriptions are the pair removed in OnDestroy. Adding them twice would run
            // each handler twice per event.
            playerDataMgr.UserEnterEvent += UpdateUserEnterInfo;
            playerDataMgr.UserListEvent += UpdateUserListInfo;
            m_ListFirstSendCards = new List<byte>();           
            m_ListRealGiveCardsInRound = new List<byte>();
            m_ResultBeneathCardsList = new List<byte>();
            m_CurrentOutCards = new int[4][];
            m_LastOutCards = new int[4][];
            m_GetBigRealCards = new int[4][];
            m_ScoreMoney = new int[4];
            for (int i = 0; i < 4; i++)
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

            // Init Config Data
            try
            {
                // Init Match Tips
                var config = ConfigProvider.Instance.GetConfig<Config.Match.Root>();

                // A config entry is skipped only when it is the series being played and the
                // current match is the overall match. Otherwise, each joined series adds one
                // reminder per alert offset: start time minus the offset in seconds. Only
                // reminders still in the future are kept. Example: alert offsets 300 and 60 give
                // reminders five minutes and one minute before the start.
                for (int k = 0; k < config.OlympicMatch.Length; k++)
                {
                    // To filter main series
                    if (LocalStorage.SeriesID != config.OlympicMatch[k].SeriesId.Value || LocalStorage.MatchID != config.OlympicSettings.OverallMatchId.Value)
                    {
                        int seriesId = config.OlympicMatch[k].SeriesId.Value;
                        Olympic.Volatile v = Olympic.VolatileProvider.Get(seriesId);
                        if (v != null && v.Joined)
                        {
                            for (int j = 0; j < v.StartSoonAlerts.Length; j++)
                            {
                                MatchTipsInfo tipsInfo = new MatchTipsInfo();
                                tipsInfo.StartTipsTime = v.StartTime.AddSeconds(-v.StartSoonAlerts[j]);

                                if ((tipsInfo.StartTipsTime - DateTime.Now).TotalSeconds > 0)
                                {
                                    tipsInfo.V = v;
                                    tipsInfo.MatchName = config.OlympicMatch[k].Name;
                                    matchTipsList.Add(tipsInfo);
                                    
                                    Logger.Log("MatchName:{0}, StartTipsTime:{1}, StartSoonAlerts:{2}", tipsInfo.MatchName, tipsInfo.StartTipsTime, v.StartSoonAlerts[j]);
                                }
                            }
                        }
                    }
                }

                if (matchTipsList.Count > 0)
                {
                    // The comparison is negated, so the list is ordered from latest to earliest
                    // reminder time.
                    matchTipsList.Sort((v1, v2) => -(v1.StartTipsTime.CompareTo(v2.StartTipsTime)));
                }

            }
            catch (Exception e)
            {
                Logger.Log("PlaySceneData.cs InitConfigProvider.try>>>" + e.Message);
            }

            #endregion
        }
        #endregion

        #region Network

        #region Receive Notify Message From Server

        #region BaseInfo
        /// <summary>
        /// Both sides start at the server's base trump number, and the levels copy it.
        /// UpdateOurOtherLevel then swaps the two if a banker is already known. The scene table id
        /// request goes out through the GameMsgCenter cached in InitUI.
        /// </summary>
        public void NotifyBaseInfo(HuanLeGameSo.TCMD_NOTIFY_BASE_INFO info)
        {
            Logger.Log("PlaySceneData.cs NotifyBaseInfo");
            m_BaseInfo = info;
            bankerTrumpNumber = info.stM_server_setting.iBaseTrumpNumber;
            otherTrumpNumber = info.stM_server_setting.iBaseTrumpNumber;
            m_SetofCards = info.stM_server_setting.iSetofCards;
            OurLevel = bankerTrumpNumber;
            OtherLevel = otherTrumpNumber;
            gameMsgCenter.requestGetSceneTableID();
            UpdateOurOtherLevel();
            Logger.Log("PlaySceneData  NotifyBaseInfo bankerTrumpNumber=" + bankerTrumpNumber + " otherTrumpNumber=" + otherTrumpNumber);
        }
        #endregion

        #region ReplayInfo
        /// <summary>
        /// Rebuilds the whole round after reconnecting. Everything the server resends is copied
        /// first, then either a not-started table is reset or ReconnectResetData rebuilds hands,
        /// tricks and timers. Reconnect is raised last so listeners see the finished state.
        /// </summary>
        public void NotifyReplayInfo(HuanLeGameSo.TCMD_NOTIFY_REPLAY_INFO info)
        {
            Logger.Log("PlaySceneData.cs NotifyReplayInfo");
            m_RelayInfo = info;
            GameStatus = (GAME_STATUS)info.dwGame_status;
            whoIsOrderer = info.iWhoisorder;
            whoisOnTurn = info.iWhoisonturn;
            whoIsBanker = info.iWhoisbanker;
            whoIsFirst = info.iWhoisfirst;
            bankerTrumpNumber = info.iTrumpNumber;
            otherTrumpNumber = info.iOtherTrumpNum;
            m_OrderAntiRatio = info.iNAntiRatio;
            m_CardsType = info.astM_CurCardType;
            m_OrderShape = info.iTrumpshape;
            m_OrderCardNum = info.iNOrderCardNum;
            // For a suit trump only the low nibble of the trump card value is the rank.
            // NotifyShowBeneath takes the shape from the high nibble.
            m_OrderValue = m_OrderShape == 0 ? info.iTrump : info.iTrump & 0x0f;
            Beneath_BeneathCardsNum = info.iM_beneathcardslen;
            Beneath_BeneathCards = info.m_beneathcards;
            CurrLastRoundCards = info.astLastRoundCards;
            CurrRoundCards = info.astCurRoundCards;
            // Example: banker trump 9, other trump 7 and iNMinLever 8 give max 9 > 8, which is
            // true.
            IsReachLianDaLever = Mathf.Max(bankerTrumpNumber, otherTrumpNumber) > info.iNMinLever;
            reconnectTimeLeft = info.iNTimeLeft;

            // whoIsOnTurn here is a local variable that hides the property. It holds the local
            // seat of iNOnturnStatus and is passed on to ReconnectResetData.
            var whoIsOnTurn = GetLocalSeatFrom(info.iNOnturnStatus);
            // The server chair after iNOnturnStatus, wrapping at 4, is stored raw in both backing
            // fields. Example: iNOnturnStatus 3 stores chair 0.
            lastAntibeneath = whoIsAntiBeneath = (info.iNOnturnStatus + 1) % 4;
            TotalScore = 0;
            // For a table that has not started: if the level-limit flag is set and the level is
            // not reached, a continue-ready request is sent. The order fields are then reset.
            // InitNextRoundData runs right after and sets the order shape and value to -1 and the
            // count to 0 again. It leaves the turn and leader at 4.
            if (GameStatus == GAME_STATUS.GS_NOSTART)
            {
                if (info.chBIsLimitLevel != 0)
                {
                    if (!IsReachLianDaLever)
                    {
                        GameExecuteContinusReady();
                    }
                    GameStatus = GAME_STATUS.GS_NOSTART;
                    whoIsOrderer = 4;
                    m_OrderShape = 0;
                    whoisOnTurn = 4;
                    whoIsFirst = 4;
                    m_OrderValue = 2;
                    m_OrderCardNum = 0;
                }
                InitNextRoundData();
            
            }
            else 
            {
 
                ReconnectResetData(reconnectTimeLeft, info.m_playercards, info.iM_playercardslenth, info.m_scorecards, info.iScorecardslen, whoIsOnTurn, info.nTLVNum, info.astTLVInfo);
            }

            OnDataLayerMessage(DataLayerMessage.Reconnect);
        }
        #endregion

        /// <summary>
        /// This works like NotifyReplayInfo without the not-started branch. m_OrderValue is not
        /// read from this message, so it keeps its earlier value. This message also brings the
        /// other players' ready flags.
        /// </summary>
        public void NotifyCurrentCardInfo(HuanLeGameSo.TCMD_NOTIFY_CURRENT_CARDINFO info)
        {
            Logger.Log("PlaySceneData.cs NotifyCurrentCardInfo");
            m_CurrentCardInfo = info;
            GameStatus = (GAME_STATUS)info.dwGame_status;
            whoIsOrderer = info.iWhoisorder;
            whoisOnTurn = info.iWhoisonturn;
            whoIsBanker = info.iWhoisbanker;
            whoIsFirst = info.iWhoisfirst;
            m_OrderShape = info.iTrumpshape;
            m_OrderCardNum = info.iNOrderCardNum;
            bankerTrumpNumber = info.iTrumpNumber;
            otherTrumpNumber = info.iOtherTrumpNum;
            m_OrderAntiRatio = info.iNAntiRatio;
            m_CardsType = info.astM_CurCardType;
            Beneath_BeneathCardsNum = info.iM_beneathcardslen;
            Beneath_BeneathCards = info.m_beneathcards;
            LianDaOtherPlayerReady = info.szBOtherPlayerReady;
            CurrLastRoundCards = info.astLastRoundCards;
            CurrRoundCards = info.astCurRoundCards;
            reconnectTimeLeft = info.iNTimeLeft;
            var whoIsOnTurn = GetLocalSeatFrom(info.iNOnturnStatus);
            lastAntibeneath = whoIsAntiBeneath = (info.iNOnturnStatus + 1) % 4;
            TotalScore = 0;
            ReconnectResetData(reconnectTimeLeft, info.m_playercards, info.iM_playercardslenth, info.m_scorecards, info.iScorecardslen, whoIsOnTurn, info.nTLVNum, info.astTLVInfo);
            OnDataLayerMessage(DataLayerMessage.Reconnect);
        }
        #region UserReady
        public void NotifyUserReady(HuanLeGameSo.TCMD_NOTIFY_USER_READY info)
        {
            Logger.Log("PlaySceneData.cs NotifyUserReady");
            m_UserReadyInfo = info;
            Logger.Log("PlaySceneData  NotifyUserReady info.iNChair=" + info.iNChair + " info.iNResult=" + info.iNResult);
            // The chair is mapped once here and reused as the index into isHandUp, which assumes a
            // local seat from 0 to 3.
            m_UseReadyLocalID = GetLocalSeatFrom(info.iNChair);
            m_UseReadyResultCode = info.iNResult;
            // Ready notifications count only before dealing or at settlement. The check relies on
            // GAME_STATUS values before GS_DEAL being numerically smaller.
            if (GameStatus < GAME_STATUS.GS_DEAL || GameStatus == GAME_STATUS.GS_SETTLE)
            {
                Logger.Log("player hand up" + m_UseReadyLocalID);
                playerDataMgr.SetPlayerStatusByLocalSeatID(m_UseReadyLocalID, ClientPlayerStatus.Ready);
                isHandUp[m_UseReadyLocalID] = true;
                if (isFriendRoom || isMatchRoom)
                {
                    OnDataLayerMessage(DataLayerMessage.FriendAndMatchRoomHandUp);
                }
                else
                {
                    //start friend no exit count down
                    if (isHandUp[1] && isHandUp[3] && !isUserExit[1] && !isUserExit[3] && isUserExit[0] && isUserExit[2])
                    {
                        CounterTimer.Instance.StartTimer(1f, 1f, 30, GamingTimerType.FRIEND_NO_EXIT_FIND_TIME, CounterTimerCallBack);
                    }

                    OnDataLayerMessage(DataLayerMessage.HandUp);
                }
            }
        }
        #endregion

        #region FirstSendCards
        /// <summary>
        /// Starts a new deal. The hand is rebuilt from scratch and a copy of the cards goes into
        /// m_ListFirstSendCards. Every seat is marked present and the player is marked as on the
        /// table. The status passes through GS_DEAL straight to GS_ORDER before GameStart is
        /// raised, so listeners only see GS_ORDER.
        /// </summary>
        public void NotifyFirstSendCards(HuanLeGameSo.TCMD_NOTIFY_FIRSTSENDCARDS info)
        {
            Logger.Log("PlaySceneData.cs NotifyFirstSendCards");
            m_FirstSendCardsInfo = info;

            int[] cardlistarray = info.m_cards;
            firstSendCardsLength = info.iM_cardlenth;
            bankerTrumpNumber = info.iNBankerTrumpNum;
            otherTrumpNumber = info.iNOtherTrumpNum;

            TotalScore = 0;

            m_MySelfCards = null;
            Logger.Log("firstSendCardsLength: " + firstSendCardsLength);

            var sb1 = new StringBuilder();
            // Hand-up flags from the ready phase no longer apply once cards are dealt.
            for (int i = 0; i < isHandUp.Length; i++)
            {
                isHandUp[i] = false;
            }
            m_ListFirstSendCards.Clear();
            for (int j = 0; j < firstSendCardsLength; j++)
            {
                m_ListFirstSendCards.Add((byte)cardlistarray[j]);
                sb1.Append(cardlistarray[j] + ",");
            }
            // m_MySelfCards was set to null just above, so CDL_AddCardList builds the new hand
            // from only the first firstSendCardsLength dealt cards.
            m_MySelfCards = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, info.m_cards, firstSendCardsLength);

            Logger.Log($"zhuangjia give:{bankerTrumpNumber}   xianjia give:{otherTrumpNumber}  {whoIsBanker}is zhuangjia   iM_cardlenth:{firstSendCardsLength}");
            m_IsInGameing = true;
            OnTable = true;
            isUserExit = new bool[4] { false, false, false, false };
            GameStatus = GAME_STATUS.GS_DEAL;
            GameStatus = GAME_STATUS.GS_ORDER;
            // The level table is rebuilt from the new trump numbers before the levels are updated
            // and listeners are told.
            CardDataLogic.Instance.Makelvl(false);
            UpdateOurOtherLevel();
            OnDataLayerMessage(DataLayerMessage.GameStart);
        }
        #endregion

        #region NotifyShowBeneath
        /// <summary>
        /// The order card comes packed in one byte: the high four bits give the shape and the low
        /// four bits the value. Example: chTrump 0x32 gives shape 3 and value 2. The player
        /// receives the set-aside cards when they are the banker in GS_ORDER_GETBENEATH, or the
        /// orderer in GS_ANTIBENEATH_GETBENEATH.
        /// </summary>
        public void NotifyShowBeneath(HuanLeGameSo.TCMD_NOTIFY_SHOW_BENEATH info)
        {
            Logger.Log("PlaySceneData.cs NotifyShowBeneath");
            m_ShowBeneathInfo = info;
            GameStatus = (GAME_STATUS)info.iGameStatus;
            whoIsOrderer = info.iWhoIsOrderer;
            whoIsBanker = info.iBankerChair;
            Beneath_TimeOfSetBeneath = info.iTimeOfSetBeneath;
            m_OrderAntiRatio = info.chAntiRatio;
            Beneath_BeneathCardsNum = info.iBeneathCardsNum;
            Beneath_BeneathCards = info.BeneathCards;
            m_OrderShape = (info.chTrump >> 4) & 0x0f;
            m_OrderValue = info.chTrump & 0x0f;
            m_OrderCardNum = info.chTrumpCount;
            Logger.Log("NotifyShowBeneath GameStatus=" + GameStatus);
            CardDataLogic.Instance.Makelvl(false);
            if ((GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH && whoIsBanker == 1) || (GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH && whoIsOrderer == 1))
            {

                // The set-aside cards are added to the hand and the hand is re-sorted with the
                // level table just rebuilt by Makelvl. The sort depends on that rebuild.
                m_MySelfCards = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, Beneath_BeneathCards, Beneath_BeneathCardsNum);
                m_MySelfCards = CardDataLogic.Instance.CDL_SortCards(CardDataLogic.Instance.Get_LVL(), m_MySelfCards);
                Logger.Log("NotifyShowBeneath m_MySelfCards.Length=" + m_MySelfCards.Length);
            }

            // In both set-aside states a KOUDI_TIME countdown of Beneath_TimeOfSetBeneath seconds
            // starts for every client. When it expires, only the seat that holds the cards gets
            // TimerOutAutoKouDi.
            if (GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH || GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
            {
                CounterTimer.Instance.StartTimer(1, 1, Beneath_TimeOfSetBeneath, GamingTimerType.KOUDI_TIME, CounterTimerCallBack);
            }
            OnDataLayerMessage(DataLayerMessage.SelectOpponentCard);
        }
        #endregion

        #region BeneathConfirm
        /// <summary>
        /// The next seat allowed to act is chosen from the status before it is overwritten: the
        /// banker after GS_ORDER_GETBENEATH, the orderer after GS_ANTIBENEATH_GETBENEATH. The raw
        /// server chairs go into both anti-beneath fields. Moving the GS_ANTIBENEATH assignment
        /// above this step would break the choice.
        /// </summary>
        public void NotifyBeneathConfirm(HuanLeGameSo.TCMD_NOTIFY_SET_BENEATH_CONFIRM info)
        {
            Logger.Log("PlaySceneData.cs NotifyBeneathConfirm");
            m_SetBeneathConfirmInfo = info;
            whoIsBanker = info.iNBankerchair;
            whoIsOrderer = info.iOrdererchair;
            whoHasDiPai = info.iOrdererchair;
            Beneath_TimeOfSetBeneath = info.iNtimelong;
            Beneath_BeneathCardsNum = info.iCardnum;
            Beneath_BeneathCards = info.Card;

            if (GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH)
            {
                lastAntibeneath = whoIsAntiBeneath = whoisbanker;
            }
            else if (GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
            {
                lastAntibeneath = whoIsAntiBeneath = whoisorder;
            }
            GameStatus = GAME_STATUS.GS_ANTIBENEATH;
            // The seat that set the cards aside loses them from its hand, so the trump counters
            // are recounted before JudgeCall decides which calls remain.
            if (whoIsAntiBeneath == 1)
            {
                m_MySelfCards = CardDataLogic.Instance.CDL_DelCards(m_MySelfCards, Beneath_BeneathCards, Beneath_BeneathCardsNum);
                UpdateMasterAllNum(m_MySelfCards);
            }
            JudgeCall();
            // Each anti-beneath turn gets a CHAODIPI_TIME_Value (7) second countdown. If it
            // expires on the player's turn, CounterTimerCallBack sends a give-up.
            CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.CHAODIPI_TIME_Value, GamingTimerType.CHAODIPI_TIME, CounterTimerCallBack);

            OnDataLayerMessage(DataLayerMessage.ConfirmBeneath);
        }
        #endregion

        #region ShuaiPai
        /// <summary>
        /// Opens a new trick. A still-pending trick-end delay is cancelled so this does not run
        /// twice. The leader becomes the seat on turn. The current plays move into m_LastOutCards
        /// and the winner marks are cleared. AutoGiveCardEndRound is checked while
        /// IsFinishThisLound is still true, so a player left with one card plays it automatically
        /// and gets no countdown.
        /// </summary>
        public void NewGiveRoundInit(float playCardTimerValue = (int)GamingTimerTypeValue.PLAY_CARD_TIME_Value)
        {
            Logger.Log("PlaySceneData.cs NewGiveRoundInit");
            if (m_GiveIsRoundOverTimerHandle.Active)
            {
                m_GiveIsRoundOverTimerHandle.Cancel();
            }
            whoIsFirst = whoisonturn;
            if (m_MySelfCards != null && !AutoGiveCardEndRound())
            {
                CounterTimer.Instance.StartTimer(1, 1, playCardTimerValue, GamingTimerType.PLAY_CARD_TIME, CounterTimerCallBack);
            }
            for (int i = 0; i < 4; i++)
            {
                m_LastOutCards[i] = m_CurrentOutCards[i];
                m_CurrentOutCards[i] = null;
            }
            for (int i = 0; i < 4; i++)
            {
                m_GetBigRealCards[i] = null;
            }
            BigLocalSeatID = -1;
            LastBigLocalSeatID = -1;
            BeKilledNum = 0;
            IsFinishThisLound = false;

            OnDataLayerMessage(DataLayerMessage.NewGiveRound);
        }

        /// <summary>
        /// Handles for the two delayed actions. Keeping them allows an early call to cancel a delay
        /// that is still pending.
        /// </summary>
        private vp_Timer.Handle m_FailShuaiPaiTimerHandle = new vp_Timer.Handle();
        private vp_Timer.Handle m_GiveIsRoundOverTimerHandle = new vp_Timer.Handle();
        /// <summary>
        /// Shows a failed play. The accepted real cards are backed up. If the player made the play,
        /// the hand minus the real cards is also backed up, before NotifyGiveCards removes the
        /// attempted cards. The attempted cards are shown for the seat, and after one second
        /// ShuaiPaiFailedCallback swaps in the real cards and restores the hand.
        /// </summary>
        public void ShuaiPaiFailed()
        {
            Logger.Log("PlaySceneData.cs ShuaiPaiFailed");
            if (m_FailShuaiPaiTimerHandle.Active)
            {
                m_FailShuaiPaiTimerHandle.Cancel();
            }
            m_RealGiveCardsMyBak = null;

            m_RealGiveCardsMyBak = CardDataLogic.Instance.CDL_AddCardList(m_RealGiveCardsMyBak, m_RealGiveCards, RealGiveCardsNum);
            if (WhoIsGiveThisCards == 1)
            {
                m_MySelfCardsBak = null;
                m_MySelfCardsBak = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCardsBak, m_MySelfCards, m_MySelfCards.Length);
                m_MySelfCardsBak = CardDataLogic.Instance.CDL_DelCards(m_MySelfCardsBak, m_RealGiveCards, RealGiveCardsNum);
            }


            m_CurrentOutCards[WhoIsGiveThisCards] = null;
            m_CurrentOutCards[WhoIsGiveThisCards] = CardDataLogic.Instance.CDL_AddCardList(m_CurrentOutCards[WhoIsGiveThisCards], m_GiveCards, GiveCardsNum);
            vp_Timer.In(1.0f, () =>
            {
                ShuaiPaiFailedCallback();
            }, m_FailShuaiPaiTimerHandle);
        }

        /// <summary>
        /// Ends the failed-play display: the seat then shows the accepted cards, and the player's
        /// hand is restored from the backup. NotifyGiveCards also calls this early when the next
        /// play arrives within the second. Cancelling the handle first stops the timer from running
        /// it a second time.
        /// </summary>
        private void ShuaiPaiFailedCallback()
        {

            m_FailShuaiPaiTimerHandle.Cancel();
            m_CurrentOutCards[WhoIsGiveThisCards] = null;
            m_CurrentOutCards[WhoIsGiveThisCards] = CardDataLogic.Instance.CDL_AddCardList(m_CurrentOutCards[WhoIsGiveThisCards], m_RealGiveCardsMyBak, m_RealGiveCardsMyBak.Length);
            if (WhoIsGiveThisCards == 1)
            {
                m_MySelfCards = null;
                m_MySelfCards = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, m_MySelfCardsBak, m_MySelfCardsBak.Length);
            }

            OnDataLayerMessage(DataLayerMessage.GiveCard);
            IsFailShuaiPai = false;
        }

        /// <summary>
        /// A negative result from DealCompare is taken as the current play beating the winning
        /// play. The winner then moves to whoiscurrent. Kill marks are set only when the lead is
        /// not trump. Example: a non-trump lead won by a non-trump, then beaten by a trump, gives
        /// BeKilledNum 1. The same lead already trumped and then overtrumped gives 2.
        /// </summary>
        public void DaPaiMarkCalc(int[] bigRealCards, int[] currentRealCard, int whoiscurrent)
        {
            Logger.Log("PlaySceneData.cs DaPaiMarkCalc");
            BeKilledNum = 0;
            if (ValviDor.Logic.Facade.DealCompare(bigRealCards, currentRealCard, (byte)m_OrderShape, (byte)bankerTrumpNumber) < 0)
            {
                LastBigLocalSeatID = BigLocalSeatID;
                BigLocalSeatID = whoiscurrent;
                if (!ValviDor.Logic.Facade.IsTrump(m_GetBigRealCards[whoIsFirst], (byte)m_OrderShape, (byte)bankerTrumpNumber))
                {

                    if (ValviDor.Logic.Facade.IsTrump(currentRealCard[0], (byte)m_OrderShape, (byte)bankerTrumpNumber) && !ValviDor.Logic.Facade.IsTrump(bigRealCards[0], (byte)m_OrderShape, (byte)bankerTrumpNumber))
                    {
                        BeKilledNum = 1;
                    }
                    if (ValviDor.Logic.Facade.IsTrump(currentRealCard[0], (byte)m_OrderShape, (byte)bankerTrumpNumber) && ValviDor.Logic.Facade.IsTrump(bigRealCards[0], (byte)m_OrderShape, (byte)bankerTrumpNumber))
                    {
                        BeKilledNum = 2;
                    }
                }

            }
            Logger.Log("BigLocalSeatID" + BigLocalSeatID);
        }
        #endregion

        #region GiveCards
        /// <summary>
        /// Handles one play. Any pending trick-end or failed-play display is finished first. The
        /// play is then recorded: seat, cards and flags, TLV trust and timeout. The attempted cards
        /// are removed from the player's hand and the real cards go into the trick, updating the
        /// winner. The only-choice, restriction and auto-play checks follow. The method ends by
        /// scheduling the next trick or restarting the play countdown.
        /// </summary>
        public void NotifyGiveCards(HuanLeGameSo.TCMD_NOTIFY_GIVE_CARDS info)
        {
            Logger.Log("PlaySceneData.cs NotifyGiveCards");
            m_GiveCardsInfo = info;
          
            // A play outside GS_GIVE is only logged. Processing goes on regardless.
            if (GameStatus != GAME_STATUS.GS_GIVE)
            {
                Logger.Log("Error !!! NotifyGiveCards GameStatus =" + GameStatus);
            }
            // The previous trick ended less than 1.5 seconds ago, so the new trick is opened now.
            // This play must land in the fresh trick arrays, not the old ones.
            if (IsFinishThisLound)
            {
                m_GiveIsRoundOverTimerHandle.Cancel();
                NewGiveRoundInit();
            }
            if (IsFailShuaiPai)
            {
                ShuaiPaiFailedCallback();
            }

            GiveCardsNum = info.iCardnum;
            m_GiveCards = info.m_cards;
            m_CardsType = info.astM_cardtype;
            m_RealGiveCards = info.m_realcards;
            RealGiveCardsNum = info.iM_realcardsnum;
            whoisOnTurn = info.iWhoisonturn;
            WhoIsGiveThisCards = info.iWhogivethiscards;

            IsNeedAddScore = info.chBNeedAddScore>0 ? true : false;
            IsFinishThisLound = info.chBFinishThisLound>0 ? true : false;
            IsFailShuaiPai = info.chBfailshuaipai > 0 ? true : false;
            Logger.Log("WhoIsGiveThisCards = " + WhoIsGiveThisCards);
            Logger.Log("info.chBFinishThisLound = " + info.chBFinishThisLound);
            CounterTimer.Instance.StopTimer();

            int _trustFlag = -1;
            int? _playTimeout = null;
            // Only two TLV types are read. The trust flag is indexed by the player's own server
            // seat, and a play timeout replaces the default countdown length. A trust flag of 1
            // turns trust on, but nothing here turns it off.
            for (int i = 0; i < info.nTLVNum; i++)
            {
                switch (info.astTLVInfo[i].nType)
                {
                    case (int)pub_cmd_down_list.eM_DOWN_TLV_TRUST:
                        _trustFlag = info.astTLVInfo[i].stValue.stTrustInfo.Trust[PlayerDataMgr.Instance.PlayerMe.seatId];
                        break;
                    case (int)pub_cmd_down_list.eM_DOWN_TLV_PLAY_TIMEOUT:  //出牌超时
                        _playTimeout = (int)(info.astTLVInfo[i].stValue.iPlayTimeOut);
                        break;
                }
            }
            if (_trustFlag == 1)
            {
                myTrustState = TrustState.TRUST_ON;
            }

            // The seat first shows the accepted cards. ShuaiPaiFailed below may replace them with
            // the attempted cards for its one-second display.
            m_CurrentOutCards[WhoIsGiveThisCards] = null;
            m_CurrentOutCards[WhoIsGiveThisCards] = CardDataLogic.Instance.CDL_AddCardList(m_CurrentOutCards[WhoIsGiveThisCards], m_RealGiveCards, RealGiveCardsNum);
            Logger.Log("m_CurrentOutCards[WhoIsGiveThisCards].Length =" + m_CurrentOutCards[WhoIsGiveThisCards].Length);
            for (int i = 0; i < m_CurrentOutCards[WhoIsGiveThisCards].Length; i++)
            {
                Logger.Log("m_CurrentOutCards[WhoIsGiveThisCards][i] " + m_CurrentOutCards[WhoIsGiveThisCards][i]);
            }            

            if (IsFailShuaiPai)
            {
                ShuaiPaiFailed();
            }
            // This subtracts whatever the seat is showing at this point. After a failed play that
            // is the attempted cards, and ShuaiPaiFailedCallback later restores the hand from the
            // backup.
            if (WhoIsGiveThisCards == 1)
            {
                m_MySelfCards = CardDataLogic.Instance.CDL_DelCards(m_MySelfCards, m_CurrentOutCards[WhoIsGiveThisCards], m_CurrentOutCards[WhoIsGiveThisCards].Length);
            }

            // Real cards accumulate per seat for the whole trick. NewGiveRoundInit resets them to
            // null, so the first play of a trick starts a new list.
            m_GetBigRealCards[WhoIsGiveThisCards] = CardDataLogic.Instance.CDL_AddCardList(m_GetBigRealCards[WhoIsGiveThisCards], m_RealGiveCards, RealGiveCardsNum);
            // Only followers are compared. The first follower sets the winner to the leader before
            // the comparison. Example: leader local 0 and local 3 follows. BigLocalSeatID goes
            // from -1 to 0, and seat 0's cards are compared with seat 3's.
            if (whoIsFirst != WhoIsGiveThisCards)
            {
                if (BigLocalSeatID == -1)
                {
                    BigLocalSeatID = whoIsFirst;
                }
                DaPaiMarkCalc(m_GetBigRealCards[BigLocalSeatID], m_GetBigRealCards[WhoIsGiveThisCards], WhoIsGiveThisCards);
            }
            bool onlyOneChoice = false;
            // Only checked when this player is following, not trusted, and the trick is still
            // open. An auto-play is sent from CalcUnableToChoose if the hand size equals the lead size.
            if (whoisOnTurn == 1
                && whoIsFirst != 1
                && myTrustState == TrustState.TRUST_OFF
                && !IsFinishThisLound
                && !IsForcedToGiveAll())
            {
                try
                {
                    // Force marks which hand cards must be played against the lead. When the count
                    // of marked cards equals the lead size, the choice is fixed. Example: against
                    // a two-card lead exactly two marked cards give a 5-second countdown and
                    // MyOnlyChoice true. Any exception only leaves onlyOneChoice false.
                    var onlyChoice = ValviDor.Rules.Adapter.Tip.Deal.Force(m_GetBigRealCards[whoIsFirst], m_MySelfCards,
                            (byte) m_OrderShape, (byte) bankerTrumpNumber);
                    
                    int _num = 0;
                    
                    for (int i = 0; i < onlyChoice.Length; i++)
                    {
                        if (onlyChoice[i])
                            _num++;
                    }

                    int _firstCardsNum = m_GetBigRealCards[whoIsFirst].Length;

                    if (_num == _firstCardsNum)
                    {
                        _playTimeout = (int)GamingTimerTypeValue.PLAY_CARD_TIME_ONLYCHOICE_Value;
                        onlyOneChoice = true;//Value for client count down
                    }
                }
                catch (Exception)
                {
                    Logger.Log("only choice: psd error");
                }
            }
            
			MyOnlyChoice = onlyOneChoice;

            // This runs after the play is recorded because it reads the updated leader, turn and
            // trick cards. It may also send an auto-play through AutoGiveCardEndRound.
            CalcUnableToChoose();

            Logger.Log("PlaySceneData.cs NotifyGiveCards end"); 

            // When a trick ends, the points in all four seats' cards are added if the server flags
            // it. The next trick opens 1.5 seconds later through a cancellable handle, so the
            // finished trick stays visible meanwhile.
            if (IsFinishThisLound)
            {
                Logger.Log("PlaySceneData.cs IsFinishThisLound");
                if (IsNeedAddScore)
                {

                    for (int i= 0; i <4; i++)
                    {
                        // GetThisRoundScore(int[]) reads every entry of the array, so each of the
                        // four seats must hold a non-null array here.
                        TotalScore += GetThisRoundScore(m_CurrentOutCards[i]);
                    }
                }
                HasPastOneTurn = true;
                CounterTimer.Instance.StopTimer();
                vp_Timer.In(1.5f, () =>
                    {
                        NewGiveRoundInit();
                    }, m_GiveIsRoundOverTimerHandle);
            }
            else
            {
                Logger.Log("PlaySceneData.cs UNIsFinishThisLound");
                // The countdown uses the server timeout, or the only-choice value, and falls back
                // to PLAY_CARD_TIME_Value (15). When the hand must all be played, no countdown
                // starts, because the auto-play has already gone out.
                int _timerValue = _playTimeout ?? (int)GamingTimerTypeValue.PLAY_CARD_TIME_Value;
                if (!IsForcedToGiveAll())
                {
                    CounterTimer.Instance.StartTimer(1, 1, _timerValue, GamingTimerType.PLAY_CARD_TIME, CounterTimerCallBack);
                }    
            }

            OnDataLayerMessage(DataLayerMessage.GiveCard);
           
        }

        /// <summary>
        /// Computes which cards the player may not play against the lead. Entry i of the timeline
        /// is the seat reached by stepping i seats back from the leader, so positions give play
        /// order. Example: leader 2 gives [2,1,0,3], so the player is at position 1. The
        /// restriction is computed only while the turn has not passed the player in this trick.
        /// </summary>
        private void CalcUnableToChoose()
        {
            int[] _unableToChoose = new int[] { };
            int[] _indexTimeline = new int[4];
            for (int i = 0; i < 4; i++)
            {
                int _num = whoIsFirst - i;
                _indexTimeline[i] = _num >= 0 ? _num : _num + 4;
            }

            int _myServerSeatID = System.Array.FindIndex(_indexTimeline, x => x == 1);
            int _currentTurnSeatID = System.Array.FindIndex(_indexTimeline, x => x == whoisOnTurn);

            // AutoGiveCardEndRound is evaluated last and only when every earlier test passes. When
            // it sends an auto-play it returns true, and the restriction is then skipped.
            if (GameStatus == GAME_STATUS.GS_GIVE && whoIsFirst != 1 && _currentTurnSeatID <= _myServerSeatID && !IsFinishThisLound && !AutoGiveCardEndRound())
            {
                try
                {
                    _unableToChoose = Rules2.Adapter.UnableToChoose.Int(m_MySelfCards, m_GetBigRealCards[whoIsFirst], (byte)m_OrderShape, (byte)bankerTrumpNumber);
                }
                catch(Exception)
                {
                    Logger.Log("card unable to choose: psd error");
                }
            }
            UnableToChoose = _unableToChoose;
        }

        #endregion

        #region MoneyScore
        /// <summary>
        /// Value 2 selects the money array and any other value the score array. Each local seat i
        /// reads the entry of its server chair. Example: if local seat 1 maps to server chair 3,
        /// m_ScoreMoney[1] gets entry 3.
        /// </summary>
        public void NotifyMoneyScore(HuanLeGameSo.TCMD_NOTIFY_MONEY_SCORE info)
        {
            Logger.Log("PlaySceneData.cs NotifyMoneyScore");
            m_MoneyScoreInfo = info;

            m_IsMoneyScene = info.iIs_score_or_money == 2 ? true : false;

            for (int i = 0; i < 4; i++)
            {
                if (m_IsMoneyScene)
                {
                    m_ScoreMoney[i] = info.m_money[GetServerSeatFrom(i)];
                }
                else
                {
                    m_ScoreMoney[i] = info.m_score[GetServerSeatFrom(i)];
                }
            }
        }
        #endregion

        #region NewRound (Has Settle Info, Can get Previous Banker)
        /// <summary>
        /// Settles a round, and the order of steps matters. The previous banker is captured and the
        /// old levels are snapshotted before the new trump numbers and banker overwrite them.
        /// BeneathScore is computed from the set-aside cards. Balance is raised while hands and
        /// tricks are still intact, and only afterwards does InitNextRoundData clear them.
        /// </summary>
        public void NotifyNewRound(HuanLeGameSo.TCMD_NOTIFY_NEW_ROUND info)
        {
            Logger.Log("PlaySceneData.cs NotifyNewRound");
            m_NewRoundInfo = info;
            
            SettleReason = new int[4];
            MatchScore = new int[4];

            MatchTicket = info.iTicket;

            for (int i = 0; i != 4; ++i)
            {
                SettleReason[i] = info.SettleReason[GetServerSeatFrom(i)];
                MatchScore[i] = info.MatchScore[GetServerSeatFrom(i)];
            }

            m_IsInGameing = false;
            whoPreviousBanker = whoisbanker;
            UpdateOurOtherLevel();
            OurLastLevel = OurLevel;
            OtherLastLevel = OtherLevel;
            Beneath_BeneathCardsNum = info.iBeneathcardnum;
            Beneath_BeneathCards = info.beneathcards;
            ResultMultyOfBeneathScore = info.iNMultyOfBeneathScore;
            bankerTrumpNumber = info.iBankerTrumpNum;
            otherTrumpNumber = info.iOtherTrumpNum;
            whoIsBanker = info.iWhoisbanker;

            IsReachLianDaLever = (info.iBBeReachLever == 1) ? true : false;

            GameStatus = GAME_STATUS.GS_SETTLE;
            CounterTimer.Instance.StopTimer();

            // The temporary byte list only serves to score the set-aside cards. It is cleared
            // straight after, so it never carries cards into the next round.
            for (int i = 0; i < info.iBeneathcardnum; i++)
            {
                m_ResultBeneathCardsList.Add((byte)(info.beneathcards[i]));
            }

            BeneathScore = GetThisRoundScore(m_ResultBeneathCardsList);

            m_ResultBeneathCardsList.Clear();

            OnDataLayerMessage(DataLayerMessage.Balance);

            
            
            CardDataLogic.Instance.Makelvl(false);
            UpdateOurOtherLevel();
            InitNextRoundData();
            // -1 means "no percentage". It is replaced only when the fuzzy-rank reply arrives with
            // result 0, and only for non-friend rooms where the feature is enabled.
            PlayerExceedPercent = -1;
            if (!isFriendRoom && IOSFunctionConfig.Enabled("fuzzyrank"))
            {
                TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UFuzzyRank>(
                    TSDKMessage.TSDKToUnity.OnNotifyFuzzyRank, true, (evtId, evtData) =>
                    {
                        Logger.Log("超越百分比：result = {0} percent = {1}", evtData.result, evtData.percent);
                        if (evtData.result == 0)
                        {
                            PlayerExceedPercent = evtData.percent;
                        }
                    }
                    );
                TSDKMessage.U2TMsgCommon cmd = new TSDKMessage.U2TMsgCommon() { cmdId = (int)u2t_cmd.U2T_FUZZY_RANK};
                TSDKWrapper.Instance.OnTSDKMessage(cmd);
            }
        }
        #endregion

        #region order
        /// <summary>
        /// The current order is copied into the last-order fields before the new one overwrites it.
        /// The card value is split into shape (high four bits) and number (low four bits).
        /// JudgeCall then recomputes the calls against the new order and the current GameStatus,
        /// and the level table is rebuilt.
        /// </summary>
        public void NotifyOrder(HuanLeGameSo.TCMD_NOTIFY_ORDER info)
        {
            Logger.Log("PlaySceneData.cs NotifyOrder");
            m_OrderInfo = info;
            whoIsLastOrderer = whoisorder;
            m_LastOrderValue = m_OrderValue;
            m_LastOrderShape = m_OrderShape;
            m_LastOrderCardNum = m_OrderCardNum;
            whoIsOrderer = info.iWhoeschair;
            iValue = info.iValue;
            chBIsAntiBeneath = info.chBIsAntiBeneath;            

            byte[] shapeAndNumberOfCardValue = GetShapeAndNumFromValue(info.iCharcard);

            byte shapeOfCardValue = shapeAndNumberOfCardValue[0];
            byte numberOfCardValue = shapeAndNumberOfCardValue[1];
            m_OrderShape = shapeOfCardValue;
            m_OrderValue = numberOfCardValue;
            m_OrderCardNum = info.iNum;
            m_OrderAntiRatio = info.iNAntiRatio;
            m_OrderIsDouble = (info.chBIsDouble == 1) ? true : false;

            JudgeCall();
            CardDataLogic.Instance.Makelvl(false);

            OnDataLayerMessage(DataLayerMessage.CallOrder);
        }
        #endregion

        #region Trust
        /// <summary>
        /// Only a trust change for the player's own seat updates myTrustState and raises
        /// EnterTrust. Other seats' changes are stored in iSeatID and chBTrust without an event.
        /// </summary>
        public void NotifyTrust(HuanLeGameSo.TCMD_NOTIFY_TRUST info)
        {
            Logger.Log("PlaySceneData.cs NotifyTrust");
            m_TrustInfo = info;
            iSeatID = info.iSeatID;
            chBTrust = info.chBTrust;
            var localSeat = GetLocalSeatFrom(info.iSeatID);
            Logger.Log(localSeat + " tuoguan le chBTrust = " +  chBTrust);
            if (localSeat == 1)
            {
                if (chBTrust != 0)
                {
                    myTrustState = TrustState.TRUST_ON;
                }
                else
                {
                    myTrustState = TrustState.TRUST_OFF;
                }
                OnDataLayerMessage(DataLayerMessage.EnterTrust);
            }
        }
        #endregion

        #region AntiBeneath
        public void NotifyAntiBeneath(HuanLeGameSo.TCMD_NOTIFY_ANTI_BENEATH info)
        {
            Logger.Log("PlaySceneData.cs NotifyAntiBeneath");
            m_AntiBeneathInfo = info;
            CurrentAntichair = info.iNAntichair;
            iNtimelong = info.iNtimelong;
            chBCanAnti = info.chBCanAnti;
            chBIsAnti = info.chBIsAnti;

            // The raw server chair becomes both the current and the last anti-beneath seat.
            // NotifyQuiteAnti compares against that last seat.
            lastAntibeneath = whoIsAntiBeneath= info.iNAntichair;
            OnDataLayerMessage(DataLayerMessage.AntiBeneath);
        }
        #endregion

        #region GiveStart (Reconnect needed)
        /// <summary>
        /// The banker leads the first trick. WhoIsGiveThisCards copies the raw server chair from
        /// whoisfirst, so both fields use server numbering before the 15-second play countdown
        /// starts.
        /// </summary>
        public void NotifyGive()
        {
            Logger.Log("PlaySceneData.cs NotifyGive");
            whoisOnTurn = whoisbanker;
            whoIsFirst = whoisbanker;
            WhoIsGiveThisCards = whoisfirst;
            GameStatus = GAME_STATUS.GS_GIVE;
            CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.PLAY_CARD_TIME_Value, GamingTimerType.PLAY_CARD_TIME, CounterTimerCallBack);
            OnDataLayerMessage(DataLayerMessage.StartOutCard);
        }
        #endregion

        #region QuiteAnti
        public void NotifyQuiteAnti(HuanLeGameSo.TCMD_NOTIFY_QUITE_ANTI info)
        {
            Logger.Log("PlaySceneData.cs NotifyQuiteAnti");
            m_QuiteAntiInfo = info;
            QuiteAntiChair = info.iNChair;
            Logger.Log("PlaySceneData.cs NotifyQuiteAnti QuiteAntiChair =" + QuiteAntiChair);
            whoIsAntiBeneath = info.iNChair;

            // Both sides are local seats. Example: last anti-beneath seat 1 and a pass from seat 2
            // stop the countdown, while a pass from any other seat restarts the 7-second
            // CHAODIPI_TIME countdown.
            if (QuiteAntiChair != (LastAntibeneath + 1) % 4)
            {
                CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.CHAODIPI_TIME_Value, GamingTimerType.CHAODIPI_TIME, CounterTimerCallBack);
            }
            else
            {
                CounterTimer.Instance.StopTimer();
            }

            OnDataLayerMessage(DataLayerMessage.QuitAnti);
        }
        #endregion

        #region SceneInfo
        public void NotifySceneInfo(HuanLeGameSo.TCMD_NOTIFY_SCENE_INFO info)
        {
            Logger.Log("PlaySceneData.cs NotifySceneInfo");
            m_SceneInfo = info;
            SceneInfoID = info.iNID;
        }
        #endregion

        #region AntiGetBeneathStart (Reconnect Needed)
        /// <summary>
        /// Like NotifyGive, the banker becomes turn, leader and giver, but the status moves to
        /// GS_ANTIBENEATH and no countdown starts here.
        /// </summary>
        public void NotifyAntiBeneathStart(HuanLeGameSo.TCMD_NOTIFY_ANTIBENEATH_START info)
        {
            Logger.Log("PlaySceneData.cs NotifyAntiBeneathStart");
            m_AntiBeneathStartInfo = info;
            whoIsBanker = info.iBankerChair;

            whoisOnTurn = info.iBankerChair;
            whoIsFirst = info.iBankerChair;
            WhoIsGiveThisCards = whoIsFirst;

            CardDataLogic.Instance.Makelvl(false);
            GameStatus = GAME_STATUS.GS_ANTIBENEATH;
        }

        #endregion

        #region ContinousEvent
        public void NotifyContinousEvent(HuanLeGameSo.TCMD_NOTIFY_CONTINUOUS_EVENT info)
        {
            Logger.Log(string.Format("PlaySceneData.cs NotifyContinousEvent, Event ID={0}", info.nEventID));
            m_ContinuousEventInfo = info;
            ContinuousEventChair = info.iChair;
            ContinuousEventID = info.nEventID;
            // For event ids 2 and 4 the coin amount comes in Value[0]. The named events below then
            // set their own fields, and ContinuousEvent is raised for every id.
            if (info.nEventID == 2 || info.nEventID == 4)
            {
                ContinuousEventCoin = info.Value[0];

            }
            if (info.nEventID == (int)pub_game_definition.ECE_SCORE_NO_MONEY)
            {
                // PlayerMe.seatId is compared with the raw chair, so both are in server numbering
                // here.
                if (PlayerDataMgr.Instance.PlayerMe.seatId == info.iChair)
                {
                    ContinueSelCionBeansLack = true;
                }
            }
            else if (info.nEventID == (int)pub_game_definition.ECE_FLEE_NOTIFY)
            {
                WhoIsEscape = info.iChair;
                EscapeAwardOtherCoin = info.Value[0];
                OtherEscaped = true;
            }
            else if (info.nEventID == (int)pub_game_definition.ECE_CONTINUE_FALL)
            {
                WhoIsGameOverContinue = info.iChair;
            }
            else if (info.nEventID == (int)pub_game_definition.ECE_COOPERATION)
            {
                EscapeAwardOtherCoin = info.Value[0];
            }
            OnDataLayerMessage(DataLayerMessage.ContinuousEvent);
        }
        #endregion

        #region SitDown
        public void NotifySitDownResult(int result)
        {
            Logger.Log("PlaySceneData.cs NotifySitDownResult");
            CounterTimer.Instance.StopTimer();
            SitDownResultCode = result;
            // Any non-zero result means the sit-down failed, so the player is treated as off the
            // table. SitDown is raised either way so the UI can show the result code.
            if (result != 0)
            {//0表示没有错误
                OnTable = false;
            }

            OnDataLayerMessage(DataLayerMessage.SitDown);
        }
        #endregion

        #region UserExit
        public void NotifyUserExit(int playerID, int seatID)
        {
            OnTable = false;

            // whoIsExit stores a server chair and maps it on read. The isUserExit and isHandUp
            // indexes below use that local value.
            whoIsExit = seatID;
            if (isFriendRoom || isMatchRoom)
            {
                // In friend and match rooms, -1 stands for the player's own exit and is replaced
                // by playerDataMgr.MySeatId. Every hand-up is cleared, since a standing player
                // breaks the ready set.
                if (seatID == -1)
                {
                    whoIsExit = playerDataMgr.MySeatId;
                }
                isUserExit[whoIsExit] = true;
                for (int i = 0; i < isHandUp.Length; i++)
                {
                    isHandUp[i] = false;
                }
                OnDataLayerMessage(DataLayerMessage.FriendAndMatchRoomStandUp);
            }
            else
            {
                // In normal rooms, the player's own exit empties every seat. Another player's exit
                // empties only that seat, and only for a valid local seat.
                if (LocalStorage.PlayerId == playerID)
                {
                    for (int i = 0; i < isUserExit.Length; i++)
                    {
                        isUserExit[i] = true;
                    }
                }
                else if (whoIsExit < 4)
                {
                    isUserExit[whoIsExit] = true;
                }

                userExitCount = 0;
                for (int i = 0; i < isUserExit.Length; i++)
                {
                    if (isUserExit[i])
                    {
                        userExitCount++;
                    }
                }

                
                // Every hand-up is cleared when this is the first exit, the table is now empty, or
                // the exit was from seat 1 or 3. Otherwise only seats 0 and 2 lose theirs, so the
                // player and partner stay ready. Example: seat 2 leaves after seat 0 already left,
                // giving count 2, so only 0 and 2 are cleared.
                if (userExitCount == 1 || userExitCount == 4 || (whoIsExit != 0 && whoIsExit != 2))
                {
                    for (int i = 0; i < isHandUp.Length; i++)
                    {
                        isHandUp[i] = false;
                    }
                }
                else
                {
                    isHandUp[0] = false;
                    isHandUp[2] = false;
                }
                
                OnDataLayerMessage(DataLayerMessage.UserExit);
            }

            Logger.Log($"PlaySceneData.cs NotifyUserExit.whoIsExit:{whoIsExit}--playerID:{playerID}--LocalStorage.PlayerId:{LocalStorage.PlayerId}--userExitCount:{userExitCount}");
        }
        #endregion

        #region NotifyUserLeaveRoom
        public void NotifyUserLeaveRoom(int playerID, int seatID)
        {
            // Only stored and reported. Unlike NotifyUserExit, no seat or hand-up flags change.
            whoIsLeaveRoom = seatID;
            Logger.Log(string.Format("PlaySceneData.cs NotifyUserLeaveRoom.whoIsLeaveRoom:{0}--playerID:{1}", whoIsLeaveRoom, playerID));

            OnDataLayerMessage(DataLayerMessage.UserLeaveRoom);
        }
        #endregion

        #region NotifyUserReadyListResult
        public void NotifyUserReadyListResult(int result)
        {
            Logger.Log("PlaySceneData.cs NotifyUserReadyListResult");
            // This reuses SitDownResultCode and the SitDown message, so listeners cannot tell the
            // two apart except by which request they sent.
            SitDownResultCode = result;
            OnDataLayerMessage(DataLayerMessage.SitDown);
        }
        #endregion
        #region ReconnectMainsvrStatus
        public ReconnectMainsvrStatus MainsvrStatus;
        public void NotifyReconnectMainsvrStatus(ReconnectMainsvrStatus status)
        {
            MainsvrStatus = status;
            Logger.Log("MainsvrStatus = " + MainsvrStatus);
            switch (MainsvrStatus)
            {
                case ReconnectMainsvrStatus.eStartRecon:

                    break;
                case ReconnectMainsvrStatus.inteEndRecon:

                    break;
                // A reconnect that lands outside a game resets the table to the empty, not-started
                // state. An in-game reconnect re-requests game info, and the replay message that
                // comes back rebuilds the round.
                case ReconnectMainsvrStatus.eReconSuccess:
                    OnTable = false;
                    isUserExit = new bool[4] { true, true, true, true };
                    GameStatus = GAME_STATUS.GS_NOSTART;
                    InitNextRoundData();
                    break;
                case ReconnectMainsvrStatus.eReconSuccessInGame:

                    GameExecuteGetGameInfo();
                    break;
                default:
                    break;
            }
            OnDataLayerMessage(DataLayerMessage.ReconnectMainServer);
        }
        #endregion

        #region No exit during friend room
        /// <summary>
        /// To record player exit position, as not at table. So need record play exit .
        /// </summary>
        /// <param name="friendNoExitMsg"></param>
        public void NotifyFriendNoExit(HuanLeGameSo.TCMD_NOTIFY_CLIENT_MSG friendNoExitMsg)
        {
            // The raw chair is stored and mapped to local on read, or read as 4 when 4 or more.
            FriendNoExitSeatID = friendNoExitMsg.iChair;
            for (int i = 0; i < friendNoExitMsg.nTLVNum; i++)
            {
                // The first client-message TLV is copied byte by byte, up to its stated length,
                // and turned into text by TSDKWrapper.GetString from offset 0. Later TLVs are
                // ignored.
                if (friendNoExitMsg.astTLVInfo[i].nType == (int)pub_cmd_scoket_list.eM_DOWM_TLV_CLIENT_MSG)
                {
                    byte[] bufferMessage = new byte[friendNoExitMsg.astTLVInfo[i].stValue.stTransBuffer.iBufferLen];
                    for (int j = 0; j < bufferMessage.Length; j++)
                    {
                        bufferMessage[j] = (byte)(friendNoExitMsg.astTLVInfo[i].stValue.stTransBuffer.szBuffer[j]);
                    }
                    FriendNoExitTips = TSDKWrapper.GetString(bufferMessage, 0);
                    break;
                }
            }
            Logger.Log("PlaySceneData.cs NotifyFriendNoExit");
            OnDataLayerMessage(DataLayerMessage.FriendNoExit);
        }
        #endregion

        #region Logout Reason
        
        /// <summary>
        /// The reason is stored before LogoutReason is raised so listeners can read it.
        /// </summary>
        public int LogoutReasonID { get; private set; }
        public void NotifyLogoutReason(int nReason)
        {
            LogoutReasonID = nReason;
            OnDataLayerMessage(DataLayerMessage.LogoutReason);
            Logger.Log("PlaySceneData.cs NotifyLogoutReason.LogoutReasonID:" + LogoutReasonID);
        }

        #endregion

        #region RemeberCardInfo
        
        /// <summary>
        /// These are the played cards per local seat as built by NotifyRemeberCardInfo: 0 right, 1
        /// self, 2 left and 3 partner.
        /// </summary>
        public int[] m_MyselfRemeberCards;
        public int[] m_PartnerRemeberCards;
        public int[] m_LeftRemeberCards;
        public int[] m_RightRemeberCards;
        
        public void NotifyRemeberCardInfo(HuanLeGameSo.TCMD_NOTIFY_CARDS_RECORD cardInfo)
        {
            Logger.Log("NotifyRemeberCardInfo beyond cardsRecord.nTLVNum:" + cardInfo.nTLVNum);
            for (int i = 0; i < cardInfo.nTLVNum; i++)
            {
                if (cardInfo.astTLVInfo[i].nType == (int)pub_cmd_down_list.eM_DOWN_TLV_NOTIFY_CARDS_RECORDS)
                {
                    Logger.Log("receive beyond EM_DOWN_TLV_NOTIFY_CARDS_RECORDS");
                    // A record set without exactly four entries is dropped with no event, and the
                    // arrays keep their old contents.
                    if (cardInfo.astTLVInfo[i].stValue.stCardsRecords.astRecords.Length != 4)
                    {
                        Logger.Log("beyond Length != 4"); return;
                    }
                    HuanLeGameSo.TCardsRecord[] realCardTLV = new HuanLeGameSo.TCardsRecord[4];
                    realCardTLV = cardInfo.astTLVInfo [i].stValue.stCardsRecords.astRecords;

                    // j is a server chair. All cards from that seat's iGiveCount plays are joined
                    // in order and stored in the array of its local seat.
                    for (int j = 0; j < realCardTLV.Length; j++)
                    {
                        int givetimes = realCardTLV[j].iGiveCount;
                        int count = 0;
                        ArrayList cards = new ArrayList();
                        int seatID = Instance.GetLocalSeatFrom(j);
                        HuanLeGameSo.TGiveCards[] give = realCardTLV[j].astGiveCards;
                        Logger.Log("beyond give "+givetimes+" times card");
                        for (int k = 0;k< givetimes;k++)
                        {
                            int cardlenth = give [k].iCardsNum;
                            count += cardlenth;
                            int[] showCards = new int[cardlenth]; ;
                            for (int n = 0; n < cardlenth; n++)
                            {
                                showCards [n]= give [k].Cards [n];
                                // 240 and 15 are the masks for the high and low four bits, the
                                // same split that GetShapeAndNumFromValue uses. They are used here
                                // only for logging.
                                byte shape = (byte)((240 & showCards[n]) >> 4);
                                byte num = (byte)(15 & showCards[n]);
                                Logger.Log(string.Format("beyond:{0}------------- shape:{1} num:{2}",n,shape,num));
                                cards.Add (showCards [n]);
                            }
                            Logger.Log(string.Format("beyond add end seatID:{0}", seatID));
                        }
                        switch (seatID)
                        {
                            case 0:
                                m_RightRemeberCards = (int [])cards.ToArray(typeof(int));
                                break;
                            case 1:
                                m_MyselfRemeberCards = (int [])cards.ToArray(typeof(int));
                                break;
                            case 2:
                                m_LeftRemeberCards = (int [])cards.ToArray(typeof(int));
                                break;
                            case 3:
                                m_PartnerRemeberCards = (int [])cards.ToArray(typeof(int));
                                break;
                            default:
                                break;
                        }
                    }
                    OnDataLayerMessage(DataLayerMessage.RemeberCardInfoList);
                    break;
                }
            }
        }
        
        #endregion
        #endregion
        #endregion

        #region Execute

        /// <summary>
        /// Seats 1 and 3 are the player's side. If either holds the banker, our level is the banker
        /// trump number, otherwise the other side's. Example: banker at local 0 with banker trump 7
        /// and other trump 4 gives OurLevel 4 and OtherLevel 7. With no banker (4), the banker
        /// number goes to our side.
        /// </summary>
        private void UpdateOurOtherLevel()
        {
            Logger.Log($"whoIsBanker={whoIsBanker} bankerTrumpNumber={bankerTrumpNumber} otherTrumpNumber={otherTrumpNumber}");
            if (whoIsBanker < 4)
            {
                if (whoIsBanker == 1 || whoIsBanker == 3)
                {
                    OurLevel = bankerTrumpNumber;
                    OtherLevel = otherTrumpNumber;
                }
                else
                {
                    OurLevel = otherTrumpNumber;
                    OtherLevel = bankerTrumpNumber;
                }
            }
            else
            {
                OurLevel = bankerTrumpNumber;
                OtherLevel = otherTrumpNumber;
            }
        }


        public void GameExecuteReconnectMainsvr()
        {
            TSDKWrapper.Instance.ReconnectMainsvr();
        }

        public void GameExecuteGetGameInfo()
        {
            Logger.Log("PlaySceneData.cs GameExecuteGetGameInfo");
            gameMsgCenter.requestGetGameInfo();
        }

        public void ReportClientInfo()
        {
            gameMsgCenter.reportClientInfo();
        }

        public void GameExecuteStartGame()
        {
            Logger.Log("PlaySceneData.cs GameExecuteStartGame");
            ChangeTable();
        }

        /// <summary>
        /// The call is sent only if canCall allows it. Indexes 0 to 3 call shape index + 1 with the
        /// banker trump number, where 14 becomes 1, and as many of those cards as the hand holds.
        /// Index 4 calls shape 0 with two cards, number 15 when two 15s are held and 14 otherwise.
        /// Example: index 2 with trump 9 and two such cards sends value 3 &lt;&lt; 4 | 9 = 57 with
        /// count 2.
        /// </summary>
        public void GameExecuteOrder(int indexCanCall, int chair)
        {
            Logger.Log("PlaySceneData.cs GameExecuteOrder indexCanCall=" + indexCanCall + " chair=" + chair);
            if (canCall[indexCanCall])
            {
                byte shape = 0;
                byte num = 0;
                byte count = 0;
                if (indexCanCall < 4)
                {
                  shape = (byte)(indexCanCall + 1);
									count = (byte)(masterNumAll[indexCanCall]);
									num = (byte)(bankerTrumpNumber == 14 ? 1 : bankerTrumpNumber);
                }
                else
                {
                    shape = 0;
                    count = 2;
                    num = (byte)(masterNumAll[5] == 2 ? 15 : 14);
                }
                gameMsgCenter.requestOrder(GetCardValueFromShapeAndNum(shape, num), count, chair);
            }
        }

        public void GameExecuteTrust(TrustState trustState)
        {
            Logger.Log($"PlaySceneData.cs GameExecuteTrust trustState=" +trustState);
            gameMsgCenter.requestTrust(trustState);
        }

        /// <summary>
        /// A null argument is passed through as is. CounterTimerCallBack passes m_SelectedCards,
        /// which may still be null.
        /// </summary>
        public void GameExecuteAutoPlay(int[] selectedCards = null)
        {
            Logger.Log("PlaySceneData.cs GameExecuteAutoPlay");
            gameMsgCenter.requestAutoPlay(selectedCards);
        }

        public void GameExecuteContinusReady()
        {
            Logger.Log("PlaySceneData.cs GameExecuteContinusReady");
            gameMsgCenter.requestContinusPlay();
        }

        public void GameExecuteGiveUpBeneath()
        {
            Logger.Log("PlaySceneData.cs GameExecuteGiveUpBeneath");
            gameMsgCenter.requestGiveUpBeneath();
        }

        /// <summary>
        /// Nothing is sent yet. The deal-finished request goes out only when the 9-second
        /// GAIN_BANKER_TIME countdown expires in CounterTimerCallBack.
        /// </summary>
        public void GameExecuteDealFinish()
        {
            Logger.Log("PlaySceneData.cs GameExecuteDealFinish");
            
            CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.GAIN_BANKER_TIME_Value, GamingTimerType.GAIN_BANKER_TIME, CounterTimerCallBack);
            
        }

        public void GameExecuteQuitContinousBuy(int chair)
        {
            Logger.Log("PlaySceneData.cs GameExecuteQuitContinousBuy");
            gameMsgCenter.requestQuitContinous(chair);
        }

        public void GameExecuteSetBeneath(int[] dCards, int chair)
        {
            Logger.Log("PlaySceneData.cs GameExecuteSetBeneath chair = " + chair);
            gameMsgCenter.requestSetBeneath(dCards, chair);
        }

        public void GameExecuteGiveCard(int[] dCards, int remainCardNum)
        {

            Logger.Log("PlaySceneData.cs GameExecuteGiveCard remainCardNum = " + remainCardNum);
            
            gameMsgCenter.requestGiveCard(dCards, remainCardNum);

        }

        public void GameExecuteDelayShowBeneathFinish()
        {
            Logger.Log("PlaySceneData.cs GameExecuteDelayShowBeneathFinish");
            CounterTimer.Instance.StartTimer(1, 1, 30, GamingTimerType.KOUDI_TIME, CounterTimerCallBack);
        }

        /// <summary>
        /// This is set when the player asks to sit and consumed by the next UpdateUserEnterInfo in
        /// a friend room. That call then marks every other seat empty.
        /// </summary>
        private bool isClickSitDown = false;

        public void GameExecuteUserSitDown(int seatID)
        {
            Logger.Log("PlaySceneData.cs GameExecuteUserSitDown");
            isClickSitDown = true;
            TSDKWrapper.Instance.UserSitDown(seatID);
        }

        public void GameExecuteStandUpActive()
        {
            Logger.Log("PlaySceneData.cs GameExecuteStandUpActive");
            TSDKWrapper.Instance.StandUpActive();
        }

        public void GameExecuteInviteOnlineFriend(uint uiDestUin, int nSceneID, int nTipsIndex, short shAlbumURLLen, byte[] abAlbumURL)
        {
            Logger.Log($"PlaySceneData.cs GameExecuteInviteOnlineFriend.uiDestUin:{uiDestUin} nSceneID:{nSceneID} nTipsIndex:{nTipsIndex} shAlbumURLLen:{shAlbumURLLen} abAlbumURL:{abAlbumURL}");

            TSDKWrapper.Instance.InviteFriendToPlay(uiDestUin, nSceneID, nTipsIndex, shAlbumURLLen, abAlbumURL);
        }

        /// <summary>
        /// Sends an automatic play in two cases, and only on the player's own untrusted turn. At
        /// the end of a trick with one card left, or mid-trick when the hand size equals the lead
        /// size (IsForcedToGiveAll), the move is fixed. It returns true and resets the timeout
        /// streak whenever it plays, so callers skip starting a countdown.
        /// </summary>
        private bool AutoGiveCardEndRound()
        {
            if (IsFinishThisLound)
            {
                //最后一轮出牌，机器人自动出牌
                if (whoisOnTurn == 1
                    && myTrustState == TrustState.TRUST_OFF
                    && m_MySelfCards != null 
                    && m_MySelfCards.Length == 1 )
                {
                    GameExecuteAutoPlay();
                    continueTimeOutNums = 0;
                    return true;
                }
            }
            else
            {
                // m_MySelfCards is before shuaipai result, and m_GetBigRealCards is after shauipai result
                if (IsForcedToGiveAll())
                {
                    GameExecuteAutoPlay();
                    continueTimeOutNums = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a follower's whole hand is exactly as large as the lead. Example: the leader
        /// played 3 cards and the player holds 3. The leader's entry in m_GetBigRealCards must be
        /// non-null whenever the earlier conditions hold.
        /// </summary>
        private bool IsForcedToGiveAll()
        {
            return whoisOnTurn == 1
                && myTrustState == TrustState.TRUST_OFF
                && whoIsFirst != 1
                && m_MySelfCards != null
                && m_MySelfCards.Length == m_GetBigRealCards[whoIsFirst].Length;
        }
        #endregion
        #region Common Execute

        public void ExitGame()
        {
            Logger.Log("PlaySceneData.cs ExitGame");
            // During a game, trust is requested before leaving so the seat keeps playing. Outside
            // a game the player just leaves. Both paths do nothing if TSDKWrapper has no instance.
            if (m_IsInGameing)//in the game
            {
                if (TSDKWrapper.Instance != null)
                {
                    GameExecuteTrust(TrustState.TRUST_ON);
                    TSDKWrapper.Instance.LeaveRoom();
                }
            }
            else
            {
                if (TSDKWrapper.Instance != null)
                {
                    TSDKWrapper.Instance.LeaveRoom();
                }
            }
        }

        public bool IsInGame()
        {
            return m_IsInGameing;
        }

        public bool IsTrust()
        {
            return myTrustState == TrustState.TRUST_ON ? true : false;
        }

        /// <summary>
        /// Resets the table to empty and not started, with levels at 2 and no banker. It clears
        /// player data, starts the 30-second WAIT_FIND_USER_TIME countdown and asks for another
        /// table. The daily mission check runs last.
        /// </summary>
        public void ChangeTable()
        {
            Logger.Log("PlaySceneData.cs ChangeTable");
            GameStatus = GAME_STATUS.GS_NOSTART;
            for (int i = 0; i < isHandUp.Length; i++)
            {
                isHandUp[i] = false;
            }
            for (int i = 0; i < isUserExit.Length; i++)
            {
                isUserExit[i] = true;
            }
            whoisbanker = 4;

            otherTrumpNumber = bankerTrumpNumber = OurLevel = OtherLevel = 2;
            playerDataMgr.ResetAllPlayerData();
            
            CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.WAIT_FIND_USER_TIME_Value,GamingTimerType.WAIT_FIND_USER_TIME, CounterTimerCallBack);
            if (TSDKWrapper.Instance != null)
            {
                TSDKWrapper.Instance.ChangeTable();
            }

            MissionSystemController.Instance.PassOneDayGetAllMission();
        }

        /// <summary>
        /// 朋友房and比赛房直接打完可以继续
        /// </summary>
        public void MatchAndFriendRoomReady()
        {
            Logger.Log("PlaySceneData.cs MatchAndFriendRoomReady");
            GameStatus = GAME_STATUS.GS_NOSTART;
            
            // Levels and banker are reset only when the player is no longer at the table. A player
            // still seated keeps the levels from the previous round. Match rooms send no ready
            // request here.
            if (!OnTable)
            {
                whoisbanker = 4;
                otherTrumpNumber = bankerTrumpNumber = OurLevel = OtherLevel = 2;
            }
            
            if (!isMatchRoom)
            {
                GameExecuteContinusReady();
            }
        }

        /// <summary>
        /// player clicked the start game button.
        /// </summary>
        public void StartOrContinue()
        {
            Logger.Log("PlaySceneData.cs StartOrContinue");
            GameStatus = GAME_STATUS.GS_NOSTART;
            // Still seated: only a ready request is needed. Not seated: if the player's side (1
            // and 3) is still present, the empty seats are cleared and ready is sent. If either of
            // them has left, the hand-ups are dropped and the client waits for a new table.
            if (OnTable)
            {
                GameExecuteContinusReady();
            }
            else
            {
                if (isUserExit[3] || isUserExit[1])
                {
                    for (int i = 0; i < isHandUp.Length; i++)
                    {
                        isHandUp[i] = false;
                    }
                }
               
                whoisbanker = 4;
                otherTrumpNumber = bankerTrumpNumber = OurLevel = OtherLevel = 2;
                if (!isUserExit[3] && !isUserExit[1])
                {
                    for ( int i = 0; i < isUserExit.Length; i++)
                    {
                        if (isUserExit[i])
                        {
                            playerDataMgr.ResetPlayerDataByID(i);
                        }
                    }
                    GameExecuteContinusReady();
                }
                else if (TSDKWrapper.Instance != null)
                {
                    playerDataMgr.ResetAllPlayerData();
                   
                    CounterTimer.Instance.StartTimer(1, 1, (int)GamingTimerTypeValue.WAIT_FIND_USER_TIME_Value, GamingTimerType.WAIT_FIND_USER_TIME, CounterTimerCallBack);
                    TSDKWrapper.Instance.ChangeTable();
                }
            }
            MissionSystemController.Instance.PassOneDayGetAllMission();
        }

        public void CounterTimerCallBack()
        {
            Logger.Log($"PlaySceneData.cs CounterTimerCallBack TimerNumType{TimerNumType} TimerNum={TimerNum}");
            // The countdown is stopped before dispatching, so an action below that starts a new
            // countdown is not affected. The empty branches for WAIT_FIND_USER_TIME and
            // TIMER_BEGIN only stop the timer.
            CounterTimer.Instance.StopTimer();
            if (TimerNumType == GamingTimerType.WAIT_FIND_USER_TIME)
            {
            }
            else if (TimerNumType == GamingTimerType.TIMER_BEGIN)
            {

            }
            else if (TimerNumType == GamingTimerType.GAIN_BANKER_TIME)
            {
                gameMsgCenter.requestDealFinish();
            }
            else if (TimerNumType == GamingTimerType.PLAY_CARD_TIME)
            {
                if (whoisOnTurn == 1)
                {
                    // Trace: the first two timeouts auto-play and raise the counter to 1, then 2.
                    // The third finds 2, resets it to 0, auto-plays and requests trust.
                    if (continueTimeOutNums == 2)//连续超时3次自动托管
                    {
                        continueTimeOutNums = 0;
                        GameExecuteAutoPlay(m_SelectedCards);
                        GameExecuteTrust(TrustState.TRUST_ON);
                    }
                    else
                    {
                        GameExecuteAutoPlay(m_SelectedCards);
                        continueTimeOutNums++;
                    }
                }
            }
            else if (TimerNumType == GamingTimerType.KOUDI_TIME)
            {
                // Only the seat that holds the set-aside cards is told to set them automatically.
                // This uses the same condition as the card hand-over in NotifyShowBeneath.
                if ((GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH && whoIsBanker == 1) || (GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH && whoIsOrderer == 1))
                {
                    OnDataLayerMessage(DataLayerMessage.TimerOutAutoKouDi);
                }
            }
            else if (TimerNumType == GamingTimerType.CHAODIPI_TIME)
            {
                if (GameStatus == GAME_STATUS.GS_ANTIBENEATH)
                {
                    if (whoIsAntiBeneath == 1)
                    {
                        GameExecuteGiveUpBeneath();
                    }
                }
            }
            else if (TimerNumType == GamingTimerType.FRIEND_NO_EXIT_FIND_TIME)
            {
                // The friend wait ran out: every hand-up is cleared and every seat is marked
                // empty, undoing the state that started the timer in NotifyUserReady.
                for (int i = 0; i < isHandUp.Length; i++)
                {
                    isHandUp[i] = false;
                }
                isUserExit = new bool[4] { true, true, true, true };
                OnDataLayerMessage(DataLayerMessage.FriendNoExitStartTimeOut);
            }
            else if (TimerNumType == GamingTimerType.TIMER_OUT_AUTO_CROSS)
            {
                OnDataLayerMessage(DataLayerMessage.TimerOutAutoCross);
            }
            else if (TimerNumType == GamingTimerType.CROSS_TIME)
            {
                GameExecuteQuitCross();
            }
        }

        /// <summary>
        /// Forces GS_ORDER before counting, because JudgeCall computes calls only in GS_ORDER or
        /// GS_ANTIBENEATH. Each call counts one more card, so the calls build up as cards are added
        /// one at a time.
        /// </summary>
        public void UpdateMasterNumAndJudgeCall(int cardValue)
        {

            GameStatus = GAME_STATUS.GS_ORDER;
            UpdateMasterNum(cardValue);
            JudgeCall();
        }

        /// <summary>
        /// Counts one card into masterNumAll. Number 14 and number 15 have their own counters. Any
        /// other card counts only when its number equals the banker trump number (14 read as 1) and
        /// its shape is 1 to 4. Example: trump 2 and card 0x32 give shape 3 and number 2, so
        /// masterNumAll[2] goes up by 1. Shape 0 cards of the trump number are not counted.
        /// </summary>
        public void UpdateMasterNum(int cardValue)
        {
            byte[] shapeAndNumberOfCardValue = GetShapeAndNumFromValue(cardValue);

            byte shapeOfCardValue = shapeAndNumberOfCardValue[0];
            byte numberOfCardValue = shapeAndNumberOfCardValue[1];

			int trumpNumber = bankerTrumpNumber;
			if (trumpNumber == 14)
			{
				trumpNumber = 1;
			}

            if (numberOfCardValue == 14)
            {
                masterNumAll[4]++;
            }
            else if (numberOfCardValue == 15)
            {
                masterNumAll[5]++;
            }
            else if (trumpNumber == numberOfCardValue && shapeOfCardValue - 1 >= 0 && shapeOfCardValue - 1 < 4)      
            {
					masterNumAll[shapeOfCardValue - 1]++;
            }
        }

        public void UpdateMasterAllNum(int[] cardArray)
        {
            // A null or empty hand returns before ClearMasterNum, so the counters keep their
            // previous values.
            if (cardArray == null || cardArray.Length == 0)
            {
                return;
            }
            ClearMasterNum();
            Logger.Log("PlaySceneData.cs UpdateMasterAllNum");
            for (int i = 0; i < cardArray.Length; i++)
            {
                UpdateMasterNum(cardArray[i]);
            }
        }

        public void ClearMasterNum()
        {
            for (int i = 0; i < 6; i++)
            {
                masterNumAll[i] = 0;
            }
        }

        public void ClearCanCall()
        {
            for (int i = 0; i < canCall.Length; i++)
            {
                canCall[i] = false;
            }
        }

        /// <summary>
        /// Decides which calls the player may make against the current order. The acting seat is
        /// the orderer in GS_ORDER or the anti-beneath seat in GS_ANTIBENEATH. In any other state
        /// no call is allowed. The local variable hides the property of the same name, hence
        /// this.whoIsOrderer.
        /// </summary>
        public void JudgeCall()
        {
            ClearCanCall();
            int whoIsOrderer = -1;
            if (GameStatus == GAME_STATUS.GS_ORDER)
            {
                whoIsOrderer = this.whoIsOrderer;
            }
            else if (GameStatus == GAME_STATUS.GS_ANTIBENEATH)
            {
                whoIsOrderer = whoIsAntiBeneath;
            }
            else
            {
                Logger.Log("JudgeCall Error whoIsOrderer" + whoIsOrderer);
                return;
            }
            // Against a two-card order: nothing beats value 15. Value 14 leaves only the
            // pair-of-15 call, and only when another seat ordered. In GS_ANTIBENEATH a pair in a
            // shape numbered below the order shape is also allowed.
            if (m_OrderCardNum == 2)
            {              
                if (m_OrderValue == 15)
                {
                    return;
                }
                else if (m_OrderValue == 14 && masterNumAll[5] == 2 && whoIsOrderer != 1)
                {
                    canCall[4] = true;
                    return;
                }

                if (GameStatus == GAME_STATUS.GS_ANTIBENEATH)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (masterNumAll[i] == 2 && (i + 1) < m_OrderShape)
                        {
                            canCall[i] = true;
                        }
                    }
                }
            }
            else if (m_OrderCardNum == 1)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (masterNumAll[i] == 2)
                    {
                        if (whoIsOrderer == 1)
                        {
                            if ((i + 1) == m_OrderShape)
                            {
                                canCall[i] = true;
                            }
                        }
                        else
                        {
                            canCall[i] = true;
                        }
                    }
                }
            }
            else if (m_OrderCardNum == 0 )
            {
                for (int i = 0; i < 4; i++)
                {
                    if ((masterNumAll[i] >= 1))
                    {
                        canCall[i] = true;
                    }
                }
            }

            // These checks run after a one-card or no-card order, and also after a two-card order
            // that was not returned from above. A pair of 15s can be called unless 15 was already
            // ordered. A pair of 14s can be called only below a 14 or 15 order. Neither is offered
            // to the seat that made the order.
            if (masterNumAll[5] == 2 && m_OrderValue != 15 && whoIsOrderer != 1)
            {
                canCall[4] = true;
            }
            if (masterNumAll[4] == 2 && m_OrderValue != 15 && m_OrderValue != 14 && whoIsOrderer != 1)
            {
                canCall[4] = true;
            }
        }

        //->UpdateUserEnterInfo(playerData)-notifyUserEnterRoom (from server)
        public int whoIsEnter { get; private set; }
        public void UpdateUserEnterInfo(PlayerDataVO m_playerData, bool isAllReady)
        {
            // The entering player's local seat is marked present. In a friend room, the first
            // entry after the player's own sit-down click marks every other seat empty and sends a
            // reset before the per-player update.
            whoIsEnter = m_playerData.localSeatId;
            isUserExit[whoIsEnter] = false;
            if (isFriendRoom)
            {
                if (isClickSitDown)
                {
                    isClickSitDown = false;

                   
                    for (int i = 0; i < 4; i++)
                    {
                        if (whoIsEnter != i)
                        {
                            isUserExit[i] = true;
                        }
                    }
                    OnDataLayerMessage(DataLayerMessage.FriendRoomResetPlayerInfo);
                }
                friendRoomPlayerDataItem = m_playerData;
                OnDataLayerMessage(DataLayerMessage.FriendRoomUpdatePlayerInfo);
            }
            else
            {
                // In normal rooms the player is treated as on the table only once everyone is
                // ready. No event is raised before that.
                if (isAllReady)
                {
                    Logger.Log("PlaySceneData.cs UpPlayerInfo");
                    OnTable = true;

                    OnDataLayerMessage(DataLayerMessage.PlayerInfoChanged);
                }
            }
        }

        public void UpdateUserListInfo()
        {
            if (isFriendRoom)
            {
                OnDataLayerMessage(DataLayerMessage.UpdateUserListInfo);
            }
        }

        public List<byte> GetListFirstSendCards()
        {
            return m_ListFirstSendCards;
        }

        public int[][][] Get_LVL()
        {
            return CardDataLogic.Instance.Get_LVL();
        }

        /// <summary>
        /// Packs a shape into the high four bits and a number into the low four bits. Example:
        /// shape 2 and number 13 give 45. A number above 15 would run into the shape bits.
        /// </summary>
        public int GetCardValueFromShapeAndNum(byte shape,byte number)
        {
            return  (shape << 4 | number);
        }

        /// <summary>
        /// This is the inverse of GetCardValueFromShapeAndNum, reading only the lowest eight bits.
        /// Example: 45 gives shape 2 and number 13. Higher bits are ignored.
        /// </summary>
        public byte[] GetShapeAndNumFromValue(int shapeAndvalue)
        {
            byte[] shapeAndNumber = new byte[2];
            shapeAndNumber[0] = (byte)((shapeAndvalue >> 4) & 0x0f);
            shapeAndNumber[1] = (byte)(shapeAndvalue & 0x0f);
            return shapeAndNumber;
        }

        public int[] GetMasterNumAll()
        {
            return masterNumAll;
        }

        public bool[] GetCanCall()
        {
            return canCall;
        }

        /// <summary>
        /// Both conversions go through the PlayerDataMgr singleton every time. The who* getters and
        /// the Notify methods depend on it being alive.
        /// </summary>
        public int GetLocalSeatFrom(int seatId)
        {
            return PlayerDataMgr.Instance.GetLocalSeatFrom(seatId);
        }

        public int GetServerSeatFrom(int localSeatID)
        {
            return PlayerDataMgr.Instance.GetServerSeatFrom(localSeatID);
        }

        public int GetBeneathCardsNum()
        {
            return Beneath_BeneathCardsNum;
        }

        public int[] GetBeneathCards()
        {
            return Beneath_BeneathCards;
        }

        public int[] GetGiveCards()
        {
            return m_GiveCards;
        }

        public int[] GetRealGiveCards()
        {
            return m_RealGiveCards;
        }

        public int[] GetMoneyOrScore()
        {
            return m_ScoreMoney;
        }

        /// <summary>
        /// Scores cards by the low four bits: 5 counts 5 points, and 10 and 13 count 10 each.
        /// Example: 0x15, 0x2A, 0x3D and 0x12 give 5 + 10 + 10 + 0 = 25.
        /// </summary>
        public int GetThisRoundScore(List<byte> list)
        {
            int num = 0;
            for (int i = 0; i < list.Count; i++)
            {
                byte num1 = (byte)(list[i] & 0x0f);
                if (num1 == 5) num += 5;
                if ((num1 == 10) || (num1 == 13)) num += 10;

            }
            return num;
        }

        /// <summary>
        /// This is the same scoring for an int array. It reads list.Length, so it needs a non-null
        /// array.
        /// </summary>
        public int GetThisRoundScore(int[] list)
        {
            int num = 0;
            for (int i = 0; i < list.Length; i++)
            {
                byte num1 = (byte)(list[i] & 0x0f);
                if (num1 == 5) num += 5;
                if ((num1 == 10) || (num1 == 13)) num += 10;
            }
            return num;
        }

        /// <summary>
        /// A seat outside 0 to 3 returns 0 and does not index the array.
        /// </summary>
        public int GetResultScoreOrMoneyByLocalSeatID(int localSeatID)
        {
            if (localSeatID < 0 || localSeatID > 3)
            {
                return 0;
            }
            return m_ScoreMoney[localSeatID];
        }

        public int[][] GetCurrentOutCards()
        {
            return m_CurrentOutCards;
        }

        public int[][] GetLastOutCards()
        {
            return m_LastOutCards;
        }

        public int[] GetMySelfCards()
        {
            return m_MySelfCards;
        }

        /// <summary>
        /// True with no hand loaded. Otherwise the player is on their last play when the lead holds
        /// as many cards as the hand plus what the player has already played this trick. Example:
        /// lead of 2, none played and 2 in hand gives true. An invalid leader seat returns false.
        /// </summary>
        public bool GetIsLastTurn()
        {
            if (m_MySelfCards == null)
            {
                return true;
            }
            if (whoIsFirst < 0 || whoIsFirst > 3)
            {
                return false;
            }
            var myOutCount = m_CurrentOutCards[1] == null ? 0 : m_CurrentOutCards[1].Length;
            var firstOutCount = m_GetBigRealCards[whoIsFirst] == null ? 0 : m_GetBigRealCards[whoIsFirst].Length;
            if (firstOutCount == m_MySelfCards.Length + myOutCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //判断甩牌是否成功，在自己的一手牌大于等于2时有效
        public bool GetIsShuaiPaiSuccess()
        {
            // A play counts as a success only for the leader's own play with at least one real
            // card. Entries past RealGiveCardsNum are zeroed in place, so Patterns sees only the
            // real cards. More than one pattern means success.
            if (IsFailShuaiPai)
            {
                return false;
            }
            else
            {
                if (whoIsFirst >= 0 && whoIsFirst <= 3 && WhoIsGiveThisCards >= 0 && WhoIsGiveThisCards <= 3)
                {
                    if (whoIsFirst == WhoIsGiveThisCards )
                    {
                        if (RealGiveCardsNum > 0)
                        {
                            for (int i = RealGiveCardsNum; i < m_RealGiveCards.Length; i++)
                            {
                                m_RealGiveCards[i] = 0;
                            }
                            System.Collections.Generic.List<ValviDor.Logic.Pattern> patterns;
                            patterns = ValviDor.Logic.Facade.Patterns(m_RealGiveCards, (byte)m_OrderShape, (byte)bankerTrumpNumber);
                            if (patterns.Count > 1)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Clears per-round state: hand, trust, order, tricks, marks, call flags and counters.
        /// GameStatus, banker, levels, scores and seat presence are not touched and must be reset
        /// by the caller if needed.
        /// </summary>
        public void InitNextRoundData()
        {
            Logger.Log("PlaySceneData.cs InitNextRoundData");
            ClearCanCall();
            ClearMasterNum();

            m_MySelfCards = null;
            myTrustState = TrustState.TRUST_OFF;
            whoIsLastOrderer = 4;
            HasPastOneTurn = false;
            BigLocalSeatID = -1;
            LastBigLocalSeatID = -1;
            BeKilledNum = 0;
            IsFinishThisLound = false;
            m_OrderAntiRatio = 1;
            m_IsInGameing = false;
            for (int i = 0; i < 4; i++)
            {
                m_LastOutCards[i] = null;
                m_GetBigRealCards[i] = null;
                m_CurrentOutCards[i] = null;
            }
            m_OrderCardNum = 0;
            m_OrderValue = -1;
            m_OrderShape = -1;
            m_LastOrderShape = -1;
            m_LastOrderValue = -1;
            m_LastOrderCardNum = 0;
            whoIsOrderer = 4;
        }

        /// <summary>
        /// Rebuilds the round from a replay message. It fills trick arrays per local seat from the
        /// server-ordered round records and reloads the hand. It then replays the open trick to
        /// restore the winner and sets the in-game flags. Finally it restarts the countdown for the
        /// current status with the server's remaining time and recomputes the play restrictions.
        /// </summary>
        public void ReconnectResetData(float timeLeft, int[] myPlayerCards, int myPlayerCardsLength, int[] scoreCards, int scoreCardsLength, int turnStatus, int nTLVNum, HuanLeGameSo.TSOTLVUNIT[] astTLVInfo)
        {
            Logger.Log("ReconnectResetData GameStatus =" + GameStatus);
            // This counts seats that have played in the open trick. A winner needs at least two.
            int numCurrRoundCardsIsNot0 = 0;
            m_ListFirstSendCards.Clear();
            for (int j = 0; j < myPlayerCardsLength; j++)
            {
                m_ListFirstSendCards.Add((byte)myPlayerCards[j]);
            }
            Logger.Log("ReconnectResetData iM_playercardslenth =" + myPlayerCardsLength);
            Logger.Log("ReconnectResetData m_playercards.Length" + myPlayerCards.Length);
            // Local seat i reads the record of its server chair. The current trick feeds both the
            // shown cards and the comparison cards, and the previous trick feeds m_LastOutCards.
            for (int i = 0; i < 4; i++)
            {
                if (CurrRoundCards[GetServerSeatFrom(i)].nCardsLength > 0)
                {
                    numCurrRoundCardsIsNot0++;
                }
                m_CurrentOutCards[i] = null;
                Logger.Log("CurrRoundCards[i].nCardsLength =" + CurrRoundCards[i].nCardsLength);
                m_CurrentOutCards[i] = CardDataLogic.Instance.CDL_AddCardList(m_CurrentOutCards[i], CurrRoundCards[GetServerSeatFrom(i)].Cards, (int)CurrRoundCards[GetServerSeatFrom(i)].nCardsLength);

                m_GetBigRealCards[i] = null;
                m_GetBigRealCards[i] = CardDataLogic.Instance.CDL_AddCardList(m_GetBigRealCards[i], CurrRoundCards[GetServerSeatFrom(i)].Cards, (int)CurrRoundCards[GetServerSeatFrom(i)].nCardsLength);

                m_LastOutCards[i] = null;
                m_LastOutCards[i] = CardDataLogic.Instance.CDL_AddCardList(m_LastOutCards[i], CurrLastRoundCards[GetServerSeatFrom(i)].Cards, (int)CurrLastRoundCards[GetServerSeatFrom(i)].nCardsLength);
            }

            #region 获取我自己的牌
            m_MySelfCards = null;
            m_MySelfCards = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, myPlayerCards, myPlayerCardsLength);
            #endregion

            #region 处理级牌为黑红方块
            // With shape 0, an order value of 36 or 27 is stored as 15 or 14, the numbers
            // JudgeCall and GameExecuteOrder test.
            if (m_OrderShape == 0)
            {
                if (m_OrderValue == 36)
                {
                    m_OrderValue = 15;
                }
                if (m_OrderValue == 27)
                {
                    m_OrderValue = 14;
                }
            }
            #endregion

            // Example of the replay below: leader and initial winner local 0. The loop visits
            // seats 3, 2 and 1 in turn and stops on reaching 0 again or a seat with no cards. Each
            // visit compares against the winner at that moment.
            if (numCurrRoundCardsIsNot0 >= 2)
            {
                if (BigLocalSeatID == -1)
                {
                    BigLocalSeatID = whoIsFirst;
                }
                // Replays the trick the other way round from the winner, through each seat that
                // has played, to rebuild the winner and kill marks. The loop stops at the first
                // seat with no cards or on reaching the leader again.
                for (int i = ((BigLocalSeatID + 3) % 4); (i != whoIsFirst && m_GetBigRealCards[BigLocalSeatID] != null && m_GetBigRealCards[i] != null); i = ((i + 3) % 4))
                {
                    DaPaiMarkCalc(m_GetBigRealCards[BigLocalSeatID], m_GetBigRealCards[i], i);
                }
            }

            #region Basic Info
            myTrustState = TrustState.TRUST_OFF;
            CardDataLogic.Instance.Makelvl(false);
            UpdateOurOtherLevel();
            // && binds before ||, so the player is marked in game when the status lies between 1
            // and GS_ANTIBENEATH or is GS_CROSS.
            if ((int)GameStatus > 0 && GameStatus <= GAME_STATUS.GS_ANTIBENEATH || GameStatus == GAME_STATUS.GS_CROSS)
            {
                m_IsInGameing = true;
                OnTable = true;
                isUserExit = new bool[4] { false, false, false, false };
            }
            #endregion

            // Each status resumes its own countdown with the server's remaining seconds, not the
            // full default.
            if (GameStatus == GAME_STATUS.GS_ORDER)
            {
                CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.GAIN_BANKER_TIME, CounterTimerCallBack);
            }
            else if (GameStatus == GAME_STATUS.GS_ANTIBENEATH || GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
            {
                if (GameStatus == GAME_STATUS.GS_ANTIBENEATH)
                {
                    UpdateMasterAllNum(m_MySelfCards);
                    JudgeCall();
                }
                if (GameStatus == GAME_STATUS.GS_ANTIBENEATH)
                {
                    CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.CHAODIPI_TIME, CounterTimerCallBack);
                }
                else
                {
                    CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.KOUDI_TIME, CounterTimerCallBack);
                }
            }
            else if (GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH)
            {
                whoIsFirst = whoisbanker;
                whoisOnTurn = whoisbanker;
                CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.KOUDI_TIME, CounterTimerCallBack);
            }
            else if (GameStatus == GAME_STATUS.GS_GIVE)
            {
                Logger.Log("reconnect give card GameStatus == GAME_STATUS.GS_GIVE");
                // An empty current trick in GS_GIVE is treated as a trick that has just ended.
                if (CurrRoundCards[0].nCardsLength == 0 &&
                     CurrRoundCards[1].nCardsLength == 0 &&
                     CurrRoundCards[2].nCardsLength == 0 &&
                     CurrRoundCards[3].nCardsLength == 0)
                {
                    Logger.Log("CurrRoundCards all is 0, IsFinishThisLound");
                    IsFinishThisLound = true;
                }
                if (scoreCardsLength > 0)
                {
                    TotalScore = GetThisRoundScore(scoreCards);
                }
                // A previous trick with cards from all four seats shows that at least one full
                // turn has been played.
                if (CurrLastRoundCards[0].nCardsLength > 0 &&
                     CurrLastRoundCards[1].nCardsLength > 0 &&
                     CurrLastRoundCards[2].nCardsLength > 0 &&
                     CurrLastRoundCards[3].nCardsLength > 0)
                {
                    HasPastOneTurn = true;
                    Logger.Log("reconnect give card HasPastOneTurn = true");
                }
                // This repeats the opening steps of NewGiveRoundInit without moving tricks into
                // m_LastOutCards or raising NewGiveRound. The previous trick rebuilt above stays
                // as it is.
                if (IsFinishThisLound)
                {

                    if (m_GiveIsRoundOverTimerHandle.Active)
                    {
                        m_GiveIsRoundOverTimerHandle.Cancel();
                    }
                    if (m_GiveIsRoundOverTimerHandle.Active)
                    {
                        m_GiveIsRoundOverTimerHandle.Cancel();
                    }
                    whoIsFirst = whoisonturn;
                    if (m_MySelfCards != null && !AutoGiveCardEndRound())
                    {
                        CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.PLAY_CARD_TIME, CounterTimerCallBack);
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        m_GetBigRealCards[i] = null;
                    }
                    BigLocalSeatID = -1;
                    LastBigLocalSeatID = -1;
                    BeKilledNum = 0;
                    IsFinishThisLound = false;

                }
                else
                {
                    CounterTimer.Instance.StartTimer(1, 1, timeLeft, GamingTimerType.PLAY_CARD_TIME, CounterTimerCallBack);
                }
            }
            else if (GameStatus == GAME_STATUS.GS_CROSS)
            {
                #region BEGIN CROSS

                var logStr = new StringBuilder();

                // -1 marks "no countdown found". If no replay TLV arrives, the countdowns below
                // start with -1 and CrossSetCards stays as before.
                float crossCountDownTimeInSecond = -1;
                WhoIsCross = -1;
                for (int i = 0; i < nTLVNum; ++i)
                {
                    if (astTLVInfo[i].nType == (int)pub_cmd_down_list.eM_DOWN_TLV_CROSS_REPLAY_INFO)
                    {
                        HuanLeGameSo.TCrossReplayInfo replayInfo = astTLVInfo[i].stValue.stCrossReplayInfo;

                        m_OrderAntiRatio = replayInfo.iRatio;
                        CrossGiveCardSecond = replayInfo.nGiveCardSecond;
                        CrossReceiveCardSecond = replayInfo.nReceiveCardSecond;
                        CrossSkipReason = replayInfo.nSkipReason;
                        SelfCrossStage = (CROSS_PLAYER_STATUS) replayInfo.nPlayerStatus;
                        QuitPlayerNum = replayInfo.nQuitPlayerNum;
                        MatchPlayerNum = replayInfo.nMatchPlayerNum;

                        // When server chair 0 maps to local 1 or 3, stACCrossStatus belongs to the
                        // player's pair and supplies the countdown, stage and active seat.
                        // Otherwise it sets the stage of local 0 and 2. stBDCrossStatus is tested
                        // the same way with server chair 1.
                        if(GetLocalSeatFrom(0) == 1 || GetLocalSeatFrom(0) == 3)
                        {
                            crossCountDownTimeInSecond = replayInfo.stACCrossStatus.nTimer;
                            // Receive card pair I can see
                            CrossStage[1] = CrossStage[3] = (SJ_CROSS_STAGE) replayInfo.stACCrossStatus.nStage;
                            if (CrossStage[1] == SJ_CROSS_STAGE.STAGE_GIVE_CARDS)
                            {
                                WhoIsCross = 1; //Receive card pair's stage is Give cards, I am giving my card
                            }
                            else
                            {
                                WhoIsCross = GetLocalSeatFrom(replayInfo.stACCrossStatus.nSeatID);
                            }
                        }
                        else
                        {
                            CrossStage[0] = CrossStage[2] = (SJ_CROSS_STAGE) replayInfo.stACCrossStatus.nStage;
                        }

                        if (GetLocalSeatFrom(1) == 1 || GetLocalSeatFrom(1) == 3)
                        {
                            crossCountDownTimeInSecond = replayInfo.stBDCrossStatus.nTimer;
                            // Receive card pair I can see
                            CrossStage[1] = CrossStage[3] = (SJ_CROSS_STAGE) (replayInfo.stBDCrossStatus.nStage);
                            if (CrossStage[1] == SJ_CROSS_STAGE.STAGE_GIVE_CARDS)
                            {
                                WhoIsCross = 1; //Receive card pair's stage is Give cards, I am giving my card
                            }
                            else
                            {
                                WhoIsCross = GetLocalSeatFrom(replayInfo.stBDCrossStatus.nSeatID);
                            }
                        }
                        else
                        {
                            CrossStage[0] = CrossStage[2] = (SJ_CROSS_STAGE) replayInfo.stBDCrossStatus.nStage;
                        }

                        // The cards received so far in the exchange are copied into CrossSetCards,
                        // which replaces the previous array.
                        CrossSetCards = new int[replayInfo.iReceivedCardNum];
                        for (int j = 0; j < CrossSetCards.Length; ++j)
                        {
                            CrossSetCards[j] = replayInfo.ReceivedCards[j];

                            logStr.Append(CrossSetCards[j]);
                            logStr.Append(",");
                        }

                        break;
                    }
                }

                // I am giving my cards to my cross teammate
                if (CrossStage[1] == SJ_CROSS_STAGE.STAGE_GIVE_CARDS && SelfCrossStage != CROSS_PLAYER_STATUS.STATUS_QUITED)
                {
                    CounterTimer.Instance.StartTimer(1, 1, crossCountDownTimeInSecond, GamingTimerType.CROSS_TIME, CounterTimerCallBack);
                }

                //Cross teammate is ready to receive card and it is me
                if (CrossStage[1] == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS && WhoIsCross == 3)
                {
                    CounterTimer.Instance.StartTimer(1.0f, 1.0f, crossCountDownTimeInSecond, GamingTimerType.TIMER_OUT_AUTO_CROSS, CounterTimerCallBack);
                }

                Logger.Log($"PlaySceneData.cs ReconnectResetData.WhoIsSetCross:{WhoIsCross}, CrossStage:{CrossStage[1]}, CrossSetCards.Length:{CrossSetCards.Length}, CrossSetCards:{logStr}");

                #endregion
            }

            CalcUnableToChoose();

            Logger.Log("ReconnectResetData end");
        }

        #region Cache Card For StateMachine Usage
        /// <summary>
        /// This caches the cards chosen in the UI. Every play-countdown expiry passes them to the
        /// auto-play request. Only InitData resets it to null.
        /// </summary>
        public int[] m_SelectedCards = null;
        public void SetSelectedCards(int[] cards)
        {
            m_SelectedCards = cards;
        }
        #endregion
        
        #region Cross

        #region Network
        /// <summary>
        /// Sends the player's pair stage (entry 1) with the cards, so the request carries the stage
        /// the client believes is active.
        /// </summary>
        public void GameExecuteSetCross(int[] cards)
        {
            gameMsgCenter.requestSetCross((int) CrossStage[1], cards);
        }

        public void GameExecuteQuitCross()
        {
            gameMsgCenter.requestQuitCross();
        }

        public CROSS_PLAYER_STATUS SelfCrossStage { get; private set; }

        public short CrossGiveCardSecond { get; private set; }

        public short CrossReceiveCardSecond { get; private set; }

        public int[] CrossSetCards { get; private set; }

        public short CrossSkipReason { get; private set; }

        public short QuitPlayerNum { get; private set; }

        public short MatchPlayerNum { get; private set; }

        /// <summary>
        /// If CrossStage[1] == STAGE_RECEIVE_CARDS && WhoIsCross == 3
        /// Means Cross Player are waiting for my card
        /// </summary>
        public int WhoIsCross { get; private set; }

        /// <summary>
        /// A non-zero skip reason means no exchange this round. Only CrossTips is raised, and
        /// stages and countdown stay untouched. Otherwise every seat starts in STAGE_GIVE_CARDS,
        /// and the player is the active seat with a CrossGiveCardSecond countdown.
        /// </summary>
        public void NotifyCrossStart(HuanLeGameSo.TCMD_NOTIFY_CROSS_START cmd)
        {
            GameStatus = GAME_STATUS.GS_CROSS;
            CrossSkipReason = cmd.nSkipReason;

            CrossGiveCardSecond = cmd.nGiveCardSecond;
            CrossReceiveCardSecond = cmd.nReceiveCardSecond;

            Logger.Log($"PlaySceneData.cs NotifyCrossStart.CrossGiveCardSecond:{CrossGiveCardSecond}, CrossReceiveCardSecond:{CrossReceiveCardSecond}, CrossSkipReason:{CrossSkipReason}");

            if (CrossSkipReason != 0)
            {
                OnDataLayerMessage(DataLayerMessage.CrossTips);
                return;
            }

            WhoIsCross = 1;
            for (int i = 0; i < CrossStage.Length; ++i)
            {
                CrossStage[i] = SJ_CROSS_STAGE.STAGE_GIVE_CARDS;
            }

            CounterTimer.Instance.StartTimer(1, 1, CrossGiveCardSecond, GamingTimerType.CROSS_TIME, CounterTimerCallBack);

            OnDataLayerMessage(DataLayerMessage.UpdateCrossStatus);
        }

        public void NotifyQuitCross(HuanLeGameSo.TCMD_NOTIFY_QUIT_CROSS cmd)
        {
            WhoIsCross = GetLocalSeatFrom(cmd.iSeatID);

            // A quit from the player's own seat is ignored unless the player's pair is still
            // giving cards. Other seats' quits are always recorded.
            if (WhoIsCross == 1 && CrossStage[1] != SJ_CROSS_STAGE.STAGE_GIVE_CARDS)
            {
                Logger.Log("PlaySceneData.cs NotifyQuitCross CrossStatus Error return ! CrossStage[1]:{0}", CrossStage[1]);
                return;
            }

            QuitPlayerNum = cmd.nQuitPlayerNum;
            MatchPlayerNum = cmd.nMatchPlayerNum;

            // The quit marks only the quitting seat. When the player quits, their countdown stops.
            CrossStage[WhoIsCross] = SJ_CROSS_STAGE.STAGE_CROSS_QUIT;
            if (WhoIsCross == 1)
            {
                CounterTimer.Instance.StopTimer();
            }
            OnDataLayerMessage(DataLayerMessage.UpdateCrossStatus);

            Logger.Log($"PlaySceneData.cs NotifyQuitCross.WhoIsQuitCross:{WhoIsCross}, QuitPlayerNum:{QuitPlayerNum}, MatchPlayerNum:{MatchPlayerNum}");
        }

        public void NotifySetCross(HuanLeGameSo.TCMD_NOTIFY_SET_CROSS cmd)
        {
            m_OrderAntiRatio = cmd.iRatio;
            WhoIsCross = GetLocalSeatFrom(cmd.iSeatID);

            // The stage applies to the acting seat and its opposite seat. Example: local 3 sets
            // stages 3 and 1.
            CrossStage[WhoIsCross] = CrossStage[(WhoIsCross + 2) % 4] = (SJ_CROSS_STAGE) cmd.iStage;

            var sb = new StringBuilder();
            for (int i = 0; i < cmd.iCardsNum; ++i)
            {
                sb.Append(cmd.Cards[i] + ",");
            }

            // Cards are kept only for the player's pair. The player's own set removes the cards
            // from the hand and stops the countdown. The partner's set adds the cards to the hand
            // and re-sorts it with the current level table. In the receive stage it also starts a
            // CrossReceiveCardSecond countdown that triggers TimerOutAutoCross.
            if (WhoIsCross == 1 || WhoIsCross == 3)
            {
                // Give or Receive Cards
                CrossSetCards = new int[cmd.iCardsNum];
                for (int i = 0; i < CrossSetCards.Length; ++i)
                {
                    CrossSetCards[i] = cmd.Cards[i];
                }

                if (WhoIsCross == 1)
                {
                    CounterTimer.Instance.StopTimer();
                    m_MySelfCards = CardDataLogic.Instance.CDL_DelCards(m_MySelfCards, CrossSetCards, CrossSetCards.Length);
                }
                else if (WhoIsCross == 3)
                {
                    if (CrossStage[WhoIsCross] == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS)
                    {
                        CounterTimer.Instance.StartTimer(1, 1, CrossReceiveCardSecond, GamingTimerType.TIMER_OUT_AUTO_CROSS, CounterTimerCallBack);
                    }

                    m_MySelfCards = CardDataLogic.Instance.CDL_AddCardList(m_MySelfCards, CrossSetCards, CrossSetCards.Length);
                    m_MySelfCards = CardDataLogic.Instance.CDL_SortCards(CardDataLogic.Instance.Get_LVL(), m_MySelfCards);
                }
            }

            OnDataLayerMessage(DataLayerMessage.UpdateCrossStatus);

            Logger.Log(string.Format("PlaySceneData.cs NotifySetCross.WhoIsCross:{0}, CrossStage:{1}, CrossSetCards.Length:{2}, CrossSetCards:{3}",
                WhoIsCross,
                CrossStage[WhoIsCross],
                cmd.iCardsNum,
                sb
            ));
        }

        #endregion

        #endregion

        #region Mono
        /// <summary>
        /// Pausing stops the countdown, and resuming does not restart it here. Only normal rooms
        /// report the interruption to TSDKWrapper.
        /// </summary>
        void OnApplicationPause(bool isPause)
        {
            Logger.Log("OnApplicationPause - isPause: " + isPause);
            if(isPause)
            {
                CounterTimer.Instance.StopTimer();
                if (isNormalRoom)
                {
                    TSDKWrapper.Instance.EnterInterrupt();
                }
            }
            else
            {
                if (isNormalRoom)
                {
                    TSDKWrapper.Instance.LeaveInterrupt();
                }
            }
        }

        void OnApplicationQuit()
        {
            // Deal for exit game unhormally
            // If player terminate the game directly, then will treat as trust.
            ExitGame();
        }
        #endregion

        /// <summary>
        /// These tag each CounterTimer countdown so CounterTimerCallBack can choose the action when
        /// it expires. The numbers must stay in step with whatever CounterTimer stores.
        /// </summary>
        public enum GamingTimerType
        {
            GamingTimerType_None = 0,
            WAIT_FIND_USER_TIME = 1,
            TIMER_BEGIN = 2,
            GAIN_BANKER_TIME = 3,
            PLAY_CARD_TIME = 4,
            PLAY_CARD_TIME_HINTTOUT = 5,
            KOUDI_TIME = 6,
            CHAODIPI_TIME = 7,
            FRIEND_NO_EXIT_FIND_TIME = 8,
            CROSS_TIME = 9,
            TIMER_OUT_AUTO_CROSS = 10
        }

        /// <summary>
        /// Default countdown lengths in seconds, passed to StartTimer after a cast to int or float.
        /// </summary>
        public enum GamingTimerTypeValue
        {
            WAIT_FIND_USER_TIME_Value = 30,
            TIMER_BEGIN_Value = 0,
            GAIN_BANKER_TIME_Value = 9,
            PLAY_CARD_TIME_Value = 15,
            PLAY_CARD_TIME_ONLYCHOICE_Value = 5,
            KOUDI_TIME_Value = 30,
            CHAODIPI_TIME_Value = 7,
        }
    }

}
