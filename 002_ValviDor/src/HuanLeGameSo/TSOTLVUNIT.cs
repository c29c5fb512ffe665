namespace HuanLeGameSo
{
    // Array lengths: a hand holds up to 33 cards (25 and the 8 bottom cards), one play up to 26
    // (TChooseCards: nLen 108 = 4 + 26 * 4), the bottom 8; per-seat arrays 4. A message carries up to
    // 8 TLV entries, a card record up to 25 plays per seat, a game record list up to 60 hands (GameRecord
    // keeps 60). Other lengths are noted where they are chosen.

    /// <summary>One TLV entry of a message: the value is the union member that nType selects.</summary>
    public class TSOTLVUNIT : TdrStruct
    {
        public short nType;
        public short nLen;
        [Select("nType")] public UTLVValue stValue;
    }

    public class UTLVValue : TdrUnion
    {
        [Case(pub_cmd_down_list.eM_DOWN_TLV_TRUST)] public TTrustInfo stTrustInfo;
        [Case(pub_cmd_down_list.eM_DOWN_TLV_PLAY_TIMEOUT)] public uint iPlayTimeOut;
        [Case(pub_cmd_down_list.eM_DOWN_TLV_NOTIFY_CARDS_RECORDS, TTLVType.TLV_INFO_GET_CARDS_REQ_REC_EX)] public TCardsRecords stCardsRecords;
        [Case(pub_cmd_down_list.eM_DOWN_TLV_CROSS_REPLAY_INFO)] public TCrossReplayInfo stCrossReplayInfo;
        [Case(pub_cmd_scoket_list.eM_DOWM_TLV_CLIENT_MSG)] public TTransBuffer stTransBuffer;
        [Case(ENETTLVTYPE.TLVTYPE_GAMERECORDS)] public TGameRecords stGameRecords;
        [Case(ClientTVType.CLIENT_CAPABILITY)] public long iClientCapablility;
        [Case(ClientTVType.CHOOSE_CARDS)] public TChooseCards stChooseCards;
    }

    /// <summary>Trust flag per server seat.</summary>
    public class TTrustInfo : TdrStruct
    {
        public sbyte[] Trust = new sbyte[4];
    }

    /// <summary>Bytes a client sent to the table (256 chosen).</summary>
    public class TTransBuffer : TdrStruct
    {
        public int iBufferLen;
        public sbyte[] szBuffer = new sbyte[256];
    }

    public class TChooseCards : TdrStruct
    {
        public int iCardsNum;
        public int[] Cards = new int[26];
    }

    /// <summary>Cards one seat played in a trick.</summary>
    public class CardInfo : TdrStruct
    {
        public short nCardsLength;
        public int[] Cards = new int[26];
    }

    /// <summary>Pattern of a play; the client stores it and reads nothing of it.</summary>
    public class OneType : TdrStruct
    {
    }

    public class TGiveCards : TdrStruct
    {
        public int iCardsNum;
        public int[] Cards = new int[26];
    }

    /// <summary>The plays of one seat this hand.</summary>
    public class TCardsRecord : TdrStruct
    {
        public int iGiveCount;
        public TGiveCards[] astGiveCards = new TGiveCards[25];
    }

    /// <summary>Card records by server seat.</summary>
    public class TCardsRecords : TdrStruct
    {
        public TCardsRecord[] astRecords = new TCardsRecord[4];
    }

    /// <summary>Cross status of one team (AC: server seats 0 and 2, BD: 1 and 3).</summary>
    public class TCrossStatus : TdrStruct
    {
        public short nTimer;
        public short nStage;
        public short nSeatID;
    }

    public class TCrossReplayInfo : TdrStruct
    {
        public int iRatio;
        public short nGiveCardSecond;
        public short nReceiveCardSecond;
        public short nSkipReason;
        public short nPlayerStatus;
        public short nQuitPlayerNum;
        public short nMatchPlayerNum;
        public TCrossStatus stACCrossStatus;
        public TCrossStatus stBDCrossStatus;
        public int iReceivedCardNum;
        public int[] ReceivedCards = new int[26];
    }

    /// <summary>One finished hand: banker and score and level by server seat.</summary>
    public class TGameRecord : TdrStruct
    {
        public short nBanker;
        public int[] Score = new int[4];
        public int[] Level = new int[4];
    }

    public class TGameRecords : TdrStruct
    {
        public int iRecordsNum;
        public TGameRecord[] astRecords = new TGameRecord[60];
    }
}
