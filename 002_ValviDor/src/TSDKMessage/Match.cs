/*
 * Fixed-layout message bodies for the match screens. The Req structs are sent as raw bytes whose
 * first int is the command code, and the Rsp structs are decoded from reply bytes with nResultID
 * first. Pack=1 removes all padding, so each field starts right after the one before it.
 * Reordering, resizing or inserting a field therefore changes the bytes the native side sees. Each
 * list or text travels as a fixed-capacity array paired with a count or length field, and slots
 * the reply does not fill decode as zeros.
 */
using System;
using System.Runtime.InteropServices;

namespace TSDKMessage
{
// Match (challenge and Olympic) messages. The callers fix the field names; array capacities are
// this project's choice, as both ends of the wire are written here.

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReqJoinGame
{
    /// <summary>
    /// The sender reads this field as the message code, so it must stay first; the struct is 16
    /// bytes.
    /// </summary>
    public int cmdId;
    public int nSeriesId;
    public int nGameId;
    public int nIsCheckJoinTime;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReqStartGame
{
    public int cmdId;
    public int nSeriesId;
    public int nGameId;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReqFetchSeriesList
{
    public int cmdId;
    public int iSeriesId;
    public int nMatchId;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReqGameRank
{
    public int cmdId;
    public int nSeriesId;
    public int nGameId;
    /// <summary>
    /// nStart and nCount pick a window of the ranking, but one RspGameRank has room for only 30
    /// entries, so a count above 30 cannot fit into a single reply.
    /// </summary>
    public int nStart;
    public int nCount;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspSignUp
{
    public int nResultID;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspSignUpInfo
{
    public int nResultID;
    public int iInt32CurPlayerNum;
    public int iInt32LeftPlayerNum;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspJoinGame
{
    public int nResultID;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchIntroduction
{
    public int nResultID;
    public int iPlayerStatus;
    public int iQueryMatchSessionInterval;  // ms
    public int iSecondsLimitToBuyBean;
    public int nStartPoint;
    /// <summary>
    /// This is a 2-byte length, and with Pack=1 the name buffer starts right after it at offset 22,
    /// giving 20 + 2 + 128 + 1024 = 1174 bytes in all.
    /// </summary>
    public short nMatchNameStrLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] szMatchNameStr;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] szConfig;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchPersonalRecord
{
    public uint uUin;
    public int iChampionTimes;
    public int iMatchTimes;
    public int iWinTimes;
    public int iFinalTimes;
    public int iOutOfOpponentsTimes;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchEveryRoundInf
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] szUpgradeWaitingMsg;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchRoundInf
{
    public int nUpgradeWaitingMsgNum;
    public int nCurUpgradeWaitingMsgNum;
    /// <summary>
    /// Eight 128-byte entries are held inline, making this struct 1032 bytes; the two counts before
    /// it sit beside the fixed array.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public RspMatchEveryRoundInf[] astUpgradeWaitingMsg;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchInfo
{
    public int nResultID;
    public int iMatchSessionID;
    public int iPlayerStatus;
    public int iPlayerRoundStatus;
    public int iRoundType;
    public int iRoundIdx;
    public int iRoundPhase;
    public int iGameIdx;
    public int iFixRoundNum;
    public int iFixRoundIndex;
    public int iRank;
    public int iTotalPeople;
    public int iDieOutPoint;
    public int iPromotionRank;
    public int bIsNoNeedOutGame;
    public int iTableInPlayNum;
    /// <summary>
    /// This is the only short among the ints, so it puts iDieOutPlayerTisTable at offset 66,
    /// unaligned, which Pack=1 allows; the full struct is 64 + 2 + 12 + 1032 + 1024 = 2134 bytes.
    /// </summary>
    public short shPlayerRankInTable;
    public int iDieOutPlayerTisTable;
    public int iInfoCtrlFlag;
    public int iPointRadix;
    public RspMatchRoundInf stRoundInfoExt;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] szDesc;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTMatchPlayerData
{
    public uint uUin;
    public int iRank;
    public int iTotalScore;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspMatchRankData
{
    public int nResultID;
    public int iPlayerNum;
    /// <summary>
    /// There are four entries of 12 bytes each, so at most four players' rank data fit, and
    /// iPlayerNum counts them.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public CTMatchPlayerData[] playerData;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspStartGame
{
    public int nResultID;
    public CTSvrInfo stSvrInfo;
    /// <summary>
    /// This is a byte count for szTicketKey, which has room for 1024 bytes.
    /// </summary>
    public int nTicketKeyLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public byte[] szTicketKey;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTTicketInfo
{
    public int iType;   // 0 diamond, 1 ticket, 2 bean (VolatileProvider)
    public int iId;
    public int iNum;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTGameInfo
{
    public int iId;
    public int iStatus;
    public int iStartTime;
    public int iIsAlreadyJoin;
    public int iPlayerNum;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTSeriesInfo
{
    public int iId;
    public int iMinPlayer;
    public int iJoinCountdownTime;
    public int iStartCountdownTime;
    public int iServerTimeStamp;
    /// <summary>
    /// This counts the filled entries of astTicket, which has room for four. stCurGame follows
    /// inline at offset 72 (six ints, then 4 × 12 ticket bytes), so each series takes 92 bytes.
    /// </summary>
    public int nTicketLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public CTTicketInfo[] astTicket;
    public CTGameInfo stCurGame;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTAlertConfigInfo
{
    public int iSeries_id;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] szAlertConfigStr;   // comma-separated seconds
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspFetchSeriesList
{
    public int nResultID;
    /// <summary>
    /// Up to 16 series of 92 bytes fill offsets 8 to 1479. The alert count sits at 1480, and 16
    /// alert configs of 132 bytes follow, giving 3596 bytes in all.
    /// </summary>
    public int nSeriesListLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public CTSeriesInfo[] astSeriesList;
    public int nAlertConfigListLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public CTAlertConfigInfo[] astAlertConfigList;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CTPlayerRankInfo
{
    public int nRank;
    /// <summary>
    /// The nickname bytes are zero-padded, and TSDKWrapper.GetString reads them up to the first
    /// zero byte.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] szNick;
    public int nScore;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RspGameRank
{
    public int nResultID;
    public int nRankListLen;
    /// <summary>
    /// Thirty entries of 72 bytes (4 + 64 + 4) follow nRankListLen, 2168 bytes in all; a shorter
    /// reply leaves the trailing entries zero once TSDKWrapper.FromBytes decodes it.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public CTPlayerRankInfo[] astRankList;
};
}
