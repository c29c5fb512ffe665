/*
 * Declares the game-server notice messages as TdrStruct classes. SoNotifyMsgTV carries an int
 * type, and its Select attribute names iType as the selector for stValue. stValue is a TdrUnion
 * whose Case attributes tie SJ_MSG_NOTIFY_TYPE values to body fields. Bodies nest further structs
 * (TServerSetting, OneType, CardInfo, TSOTLVUNIT). Every array is allocated at a fixed size, most
 * of them next to a separate length or count field.
 */
namespace HuanLeGameSo
{
    /// <summary>A game-server notice: the type, then the body that type selects.</summary>
    public class SoNotifyMsgTV : TdrStruct
    {
        /// <summary>
        /// Holds an SJ_MSG_NOTIFY_TYPE value as a plain int, e.g. 12 for CMD_NOTIFY_GIVE_CARDS.
        /// </summary>
        public int iType;
        /// <summary>
        /// Only the union member whose Case equals iType belongs to this notice. With iType 12 that
        /// is stNOTIFY_GIVE_CARDS, and the other members say nothing about the message.
        /// </summary>
        [Select("iType")] public USJNotifyMsgTVValue stValue;
    }

    /// <summary>The notice bodies. Types without a member (GIVE and the ignored ones) carry no body.</summary>
    public class USJNotifyMsgTVValue : TdrUnion
    {
        /// <summary>
        /// The Case arguments are enum values, so iType 1 selects stNOTIFY_BASE_INFO and iType 2
        /// selects stNOTIFY_REPLAY_INFO. Renumbering SJ_MSG_NOTIFY_TYPE changes which member each
        /// type maps to.
        /// </summary>
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_BASE_INFO)] public TCMD_NOTIFY_BASE_INFO stNOTIFY_BASE_INFO;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_REPLAY_INFO)] public TCMD_NOTIFY_REPLAY_INFO stNOTIFY_REPLAY_INFO;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_USER_READY)] public TCMD_NOTIFY_USER_READY stNOTIFY_USER_READY;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_FIRSTSENDCARDS)] public TCMD_NOTIFY_FIRSTSENDCARDS stNOTIFY_FIRSTSENDCARDS;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SHOW_BENEATH)] public TCMD_NOTIFY_SHOW_BENEATH stNOTIFY_SHOW_BENEATH;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SET_BENEATH_CONFIRM)] public TCMD_NOTIFY_SET_BENEATH_CONFIRM stNOTIFY_SET_BENEATH_CONFIRM;
        /// <summary>
        /// CMD_NOTIFY_GIVE_CARDS (12) has a body; CMD_NOTIFY_GIVE (33) has no member here.
        /// </summary>
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GIVE_CARDS)] public TCMD_NOTIFY_GIVE_CARDS stNOTIFY_GIVE_CARDS;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_MONEY_SCORE)] public TCMD_NOTIFY_MONEY_SCORE stNOTIFY_MONEY_SCORE;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_NEW_ROUND)] public TCMD_NOTIFY_NEW_ROUND stNOTIFY_NEW_ROUND;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ORDER)] public TCMD_NOTIFY_ORDER stNOTIFY_ORDER;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_TRUST)] public TCMD_NOTIFY_TRUST stNOTIFY_TRUST;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ANTI_BENEATH)] public TCMD_NOTIFY_ANTI_BENEATH stNOTIFY_ANTI_BENEATH;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_QUITE_ANTI)] public TCMD_NOTIFY_QUITE_ANTI stNOTIFY_QUITE_ANTI;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CURRENT_CARDINFO)] public TCMD_NOTIFY_CURRENT_CARDINFO stNOTIFY_CURRENT_CARDINFO;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SCENE_INFO)] public TCMD_NOTIFY_SCENE_INFO stNOTIFY_SCENE_INFO;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ANTIBENEATH_START)] public TCMD_NOTIFY_ANTIBENEATH_START stNOTIFY_ANTIBENEATH_START;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CONTINUOUS_EVENT)] public TCMD_NOTIFY_CONTINUOUS_EVENT stNOTIFY_CONTINUOUS_EVENT;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CLIENT_MSG)] public TCMD_NOTIFY_CLIENT_MSG stNOTIFY_CLIENT_MSG;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CARDS_RECORD)] public TCMD_NOTIFY_CARDS_RECORD stNOTIFY_CARDS_RECORD;
        /// <summary>
        /// The three cross notices are 48, 49 and 50, the last values of SJ_MSG_NOTIFY_TYPE.
        /// </summary>
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CROSS_START)] public TCMD_NOTIFY_CROSS_START stNOTIFY_CROSS_START;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_QUIT_CROSS)] public TCMD_NOTIFY_QUIT_CROSS stNOTIFY_QUIT_CROSS;
        [Case(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SET_CROSS)] public TCMD_NOTIFY_SET_CROSS stNOTIFY_SET_CROSS;
    }

    /// <summary>
    /// Nested in TCMD_NOTIFY_BASE_INFO as stM_server_setting; it is not a union member itself.
    /// </summary>
    public class TServerSetting : TdrStruct
    {
        public int iBaseTrumpNumber;
        public int iSetofCards;
    }

    public class TCMD_NOTIFY_BASE_INFO : TdrStruct
    {
        public TServerSetting stM_server_setting;
    }

    /// <summary>The table snapshot sent on (re)entering a table. Seats are server seats.</summary>
    public class TCMD_NOTIFY_REPLAY_INFO : TdrStruct
    {
        /// <summary>
        /// GAME_STATUS is cast from this int, so 3 reads as GS_ORDER_GETBENEATH, 0 as GS_NOSTART
        /// and -1 as GS_SETTLE.
        /// </summary>
        public int dwGame_status;
        public int iWhoisorder;
        public int iWhoisonturn;
        public int iWhoisbanker;
        public int iWhoisfirst;
        public int iTrumpNumber;
        public int iOtherTrumpNum;
        public int iNAntiRatio;
        /// <summary>
        /// Four entries, the same as the number of seats 0..3 that TGiveErrorCode's comment names.
        /// </summary>
        public OneType[] astM_CurCardType = new OneType[4];
        public int iTrumpshape;
        public int iNOrderCardNum;
        public int iTrump;
        public int iM_beneathcardslen;
        /// <summary>
        /// Room for 8 cards; the count field iM_beneathcardslen is declared just above.
        /// </summary>
        public int[] m_beneathcards = new int[8];
        public CardInfo[] astLastRoundCards = new CardInfo[4];
        public CardInfo[] astCurRoundCards = new CardInfo[4];
        public int iNMinLever;
        public int iNTimeLeft;
        public int iNOnturnStatus;
        public sbyte chBIsLimitLevel;
        /// <summary>
        /// Room for 33 cards, with iM_playercardslenth declared after the array.
        /// </summary>
        public int[] m_playercards = new int[33];
        public int iM_playercardslenth;
        /// <summary>Point cards taken so far: at most 24 (eight each of 5, 10 and K).</summary>
        public int[] m_scorecards = new int[24];
        public int iScorecardslen;
        public short nTLVNum;
        /// <summary>
        /// Room for 8 TLV units, with nTLVNum as their count.
        /// </summary>
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    /// <summary>The running game's snapshot, with the other players' ready flags.</summary>
    public class TCMD_NOTIFY_CURRENT_CARDINFO : TdrStruct
    {
        /// <summary>
        /// GAME_STATUS is cast from this int too; the values have the same meaning as in the replay
        /// snapshot.
        /// </summary>
        public int dwGame_status;
        public int iWhoisorder;
        public int iWhoisonturn;
        public int iWhoisbanker;
        public int iWhoisfirst;
        public int iTrumpNumber;
        public int iOtherTrumpNum;
        public int iNAntiRatio;
        public OneType[] astM_CurCardType = new OneType[4];
        public int iTrumpshape;
        public int iNOrderCardNum;
        public int iM_beneathcardslen;
        public int[] m_beneathcards = new int[8];
        /// <summary>
        /// One sbyte flag for each of the four seats.
        /// </summary>
        public sbyte[] szBOtherPlayerReady = new sbyte[4];
        public CardInfo[] astLastRoundCards = new CardInfo[4];
        public CardInfo[] astCurRoundCards = new CardInfo[4];
        public int iNTimeLeft;
        public int iNOnturnStatus;
        public int[] m_playercards = new int[33];
        public int iM_playercardslenth;
        public int[] m_scorecards = new int[24];
        public int iScorecardslen;
        public short nTLVNum;
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    public class TCMD_NOTIFY_USER_READY : TdrStruct
    {
        public int iNChair;
        public int iNResult;
    }

    public class TCMD_NOTIFY_FIRSTSENDCARDS : TdrStruct
    {
        /// <summary>
        /// The same 33-card room as m_playercards in the snapshots, with iM_cardlenth beside it.
        /// </summary>
        public int[] m_cards = new int[33];
        public int iM_cardlenth;
        public int iNBankerTrumpNum;
        public int iNOtherTrumpNum;
    }

    public class TCMD_NOTIFY_SHOW_BENEATH : TdrStruct
    {
        /// <summary>
        /// GAME_STATUS is also cast from this field.
        /// </summary>
        public int iGameStatus;
        public int iWhoIsOrderer;
        public int iBankerChair;
        public int iTimeOfSetBeneath;
        public sbyte chAntiRatio;
        public int iBeneathCardsNum;
        /// <summary>
        /// Room for 8 cards, with iBeneathCardsNum as the count.
        /// </summary>
        public int[] BeneathCards = new int[8];
        /// <summary>Shape in the high nibble, rank in the low one.</summary>
        public sbyte chTrump;
        public sbyte chTrumpCount;
    }

    public class TCMD_NOTIFY_SET_BENEATH_CONFIRM : TdrStruct
    {
        public int iNBankerchair;
        public int iOrdererchair;
        public int iNtimelong;
        public int iCardnum;
        /// <summary>
        /// Room for 8 cards, counted by iCardnum.
        /// </summary>
        public int[] Card = new int[8];
    }

    public class TCMD_NOTIFY_GIVE_CARDS : TdrStruct
    {
        public int iCardnum;
        /// <summary>
        /// m_cards and m_realcards each have room for 26 cards. Their counts are separate: iCardnum
        /// and iM_realcardsnum.
        /// </summary>
        public int[] m_cards = new int[26];
        public OneType[] astM_cardtype = new OneType[4];
        public int[] m_realcards = new int[26];
        public int iM_realcardsnum;
        public int iWhoisonturn;
        public int iWhogivethiscards;
        /// <summary>
        /// These sbyte fields are flags in the same form as chBTrust and chBIsAnti.
        /// </summary>
        public sbyte chBNeedAddScore;
        public sbyte chBFinishThisLound;
        public sbyte chBfailshuaipai;
        public short nTLVNum;
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    public class TCMD_NOTIFY_MONEY_SCORE : TdrStruct
    {
        /// <summary>2 = money, otherwise score.</summary>
        public int iIs_score_or_money;
        /// <summary>
        /// One slot for each of the four seats, in both arrays.
        /// </summary>
        public int[] m_money = new int[4];
        public int[] m_score = new int[4];
    }

    /// <summary>Settlement of a hand.</summary>
    public class TCMD_NOTIFY_NEW_ROUND : TdrStruct
    {
        public int iTicket;
        /// <summary>
        /// SettleReason and MatchScore have four slots each.
        /// </summary>
        public int[] SettleReason = new int[4];
        public int[] MatchScore = new int[4];
        public int iBeneathcardnum;
        public int[] beneathcards = new int[8];
        public int iNMultyOfBeneathScore;
        public int iBankerTrumpNum;
        public int iOtherTrumpNum;
        public int iWhoisbanker;
        public int iBBeReachLever;
        public int iScoreToBean;
        public int iGameScore;
        public int iScoreRangeStart;
        public int iScoreRangeEnd;
    }

    public class TCMD_NOTIFY_ORDER : TdrStruct
    {
        public int iWhoeschair;
        public int iValue;
        public sbyte chBIsAntiBeneath;
        public int iCharcard;
        public int iNum;
        public int iNAntiRatio;
        public sbyte chBIsDouble;
    }

    public class TCMD_NOTIFY_TRUST : TdrStruct
    {
        public int iSeatID;
        public sbyte chBTrust;
    }

    public class TCMD_NOTIFY_ANTI_BENEATH : TdrStruct
    {
        public int iNAntichair;
        public int iNtimelong;
        public sbyte chBCanAnti;
        public sbyte chBIsAnti;
    }

    public class TCMD_NOTIFY_QUITE_ANTI : TdrStruct
    {
        public int iNChair;
    }

    public class TCMD_NOTIFY_SCENE_INFO : TdrStruct
    {
        public int iNID;
    }

    public class TCMD_NOTIFY_ANTIBENEATH_START : TdrStruct
    {
        public int iBankerChair;
    }

    public class TCMD_NOTIFY_CONTINUOUS_EVENT : TdrStruct
    {
        public short nEventID;
        public int iChair;
        public int[] Value = new int[4];
    }

    public class TCMD_NOTIFY_CLIENT_MSG : TdrStruct
    {
        public int iChair;
        public short nTLVNum;
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    public class TCMD_NOTIFY_CARDS_RECORD : TdrStruct
    {
        public short nTLVNum;
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    public class TCMD_NOTIFY_CROSS_START : TdrStruct
    {
        /// <summary>
        /// A short, like CROSS_SKIP_REASON, where 0 is NONE and 101 is REASON_ALL_QUIT.
        /// </summary>
        public short nSkipReason;
        public short nGiveCardSecond;
        public short nReceiveCardSecond;
    }

    public class TCMD_NOTIFY_QUIT_CROSS : TdrStruct
    {
        public int iSeatID;
        public short nQuitPlayerNum;
        /// <summary>
        /// nQuitPlayerNum and nMatchPlayerNum are shorts, so each count fits in 16 bits.
        /// </summary>
        public short nMatchPlayerNum;
    }

    public class TCMD_NOTIFY_SET_CROSS : TdrStruct
    {
        public int iRatio;
        public int iSeatID;
        /// <summary>
        /// SJ_CROSS_STAGE numbers its stages from 1, so 0 is no stage.
        /// </summary>
        public int iStage;
        public int iCardsNum;
        /// <summary>
        /// Room for 26 cards, counted by iCardsNum.
        /// </summary>
        public int[] Cards = new int[26];
    }
}
