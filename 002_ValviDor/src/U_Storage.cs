/*
 * Keeps the client's session-wide state in static members: currency, profile, membership flags,
 * rankings, friend rooms, match data and shop records. Many setters store the value and then raise
 * a matching event, so listeners can read the new value inside their handler. Reset restores
 * defaults by writing backing fields directly, so it raises none of these events. The collection
 * fields are allocated only in Reset, so Reset has to run before code reads them. StoreMPInfo is a
 * plain record kept in UtpMpInfo and FirstMpInfo.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TSDKMessage;

/// <summary>
/// Plain data holder with no logic; its two lists stay null until a caller assigns them.
/// </summary>
public class StoreMPInfo
{
    public int Num;
    public int SendRate;
    public int SendNum;
    public int SendType;
    public string SendExt;
    public bool Only;
    public string ExSendST;
    public List<string> ExSend;
    public List<string> SingleEx;
}

public static class LocalStorage
{
    /// <summary>
    /// Both hold -1 after Reset to mean "not received yet"; the IsAmountSetBySvr and IsStatSetBySvr
    /// flags record whether a value came in since then.
    /// </summary>
    static int gameAmount;
    static int m81Stat;
    static string logCfgPath;
    /// <summary>
    /// Null means the amount is unknown, which CoinString and DiamondString show as "-".
    /// </summary>
    static long? coin;
    static long? diamond;

    /// <summary>
    /// Each event starts with an empty lambda that no caller can unsubscribe, so raising it without
    /// subscribers needs no null check.
    /// </summary>
    public static event Action CoinChanged = () => { };
    public static event Action DiamondChanged = () => { };
    public static event Action SelfInfoChaged = () => { };
    public static event Action DailyMissionInfoChanged = () => { };

	public static event Action SysReliefBeansNotify = () => {};

    public static event Action LogConfigNotified = () => { };
    public static event Action QQVipReplied = () => { };
    public static event Action WXMemberStatusNotify = () => { };
    public static event Action SQMemberStatusNotify = () => { };
    public static event Action LocalBrokeShopConfigChanged = () => { };
    public static event Action FriendRoomInfoChanged = () => {  }; //朋友房变化
    public static event Action MatchPlayerDataChanged = () => { };
    public static event Action MidasMpInfoChanged = () => { };

    /// <summary>
    /// Allocated in Reset with an initial capacity of 30, which is not a size limit.
    /// </summary>
    public static List<Ranking.Item> RankingList;
    public static List<GiveBeanInfo> GiveBeanInfoList;
    public static List<FriednScoreRanking.Item> FriendScoreRankingList;
    public static List<FriendPrivateRoom.Item> FriendPrivateRoomList;
    public static List<FriendInvitedDataInfo> FriendInvaiteList;
    public static FriednScoreRanking.MetaData FriendScoreRankingMeta;
    public static FriendPrivateRoom.MetaData FriendPrivateRoomMeta;
    public static Queue<RspMatchInfo> matchInfoQueue;
    public static Ranking.MetaData RankingMeta;

    public static ReqQueryDateInfo queryDateInfo;

    static T2UMsgRelief? reliefMsg = null;

    static string possiblelogCfgPath = null;
    static T2UMsgQQVipStatus? vipStatus = null;
    static bool wxMemberStatus = false;
    static bool isQrWechatLogin = false;
    static bool sqMemberStatus = false;

    static FriendRoomInfoT friendRoomInfo; //朋友房的房间数据

    /// <summary>
    /// Restores per-session state. Some members, such as HasPlaySplash, the install flags,
    /// VipStatus, DonnerInfo, WakeupInfo and the network fields, are not touched here and keep
    /// their values across a Reset.
    /// </summary>
    public static void Reset()
    {
        coin = null;
        diamond = null;
        selfInfo = null;
        reliefMsg = null;
        logCfgPath = null;
        AvatarUrl = null;
        DailyMissionLastUpdate = DateTime.MinValue;
        LastGetMissionTime = DateTime.MinValue;
        NickString = "-";
        PunishExpiredTime = null;

        RankingList = new List<Ranking.Item>(30);
        FriendScoreRankingList = new List<FriednScoreRanking.Item>(30);
        FriendPrivateRoomList = new List<FriendPrivateRoom.Item>(30);
        FriendInvaiteList = new List<FriendInvitedDataInfo>(30);

        FriendScoreRankingMeta = new FriednScoreRanking.MetaData();
        FriendPrivateRoomMeta = new FriendPrivateRoom.MetaData();
        matchInfoQueue = new Queue<RspMatchInfo>();

        FriendScoreRankingShouldFlush = true;
        FriendPrivateRankingShouldFlush = true;

        RankingMeta = new Ranking.MetaData();
        RankingShouldFlush = true;

        // MinValue marks "no server offset known"; ToServerTime checks for it.
        ServerTimeSpan = TimeSpan.MinValue;



        Uin = 0;

		SysReliefNoticeType = 0;
		SysReliefMsg = null;

        FirstEnteringLobbyOfToday = false;

        SceneId = 0;
        PlayerId = 0;

        CanShowQuickStatrtButton = true;
        CanAlternativeUpdateDisplay = true;

        ChangeAccountType = Apollo.ApolloPlatform.None;

        // The field is written directly because the GameAmount setter would set the flag back to
        // true.
        LocalStorage.IsAmountSetBySvr = false;
        gameAmount = -1;

        // Same pattern as the amount: the flag is cleared and -1 goes into the field rather than
        // through M81Stat.
        IsStatSetBySvr = false;
        m81Stat = -1;

        IsShowTutorialEnd = false;

        wxMemberStatus = false;

        brokeShopConfig = null;
        brokeShopMarqueeText = null;

        IsInGame = false;
        IsFindTheKey = false;

        isSerConnect = false;
        isNoNeedReConnect = false;
        isHaveActivityBuble = false;
        activityBubleLabStr = string.Empty;
        activityTipID = 0;

        IsReconMatch = false;

        isQueryDateWait = false;
        queryDateInfo = new ReqQueryDateInfo();

        sqMemberStatus = false;

        wxMemberStatus = false;

        matchPlayerData = null;

        MatchID = 0;
        SeriesID = 0;
        RoomType = ROOM_TYPE.NORMAL;

        // These containers are cleared in place rather than replaced.
        MyBag.Data.Clear();
        Mail2.Data.Clear();

        ShowShopPop = false;
        ShopPopTips = null;
        ShowBuyDiamondPop = false;
        BuyDiamondTips = null;
        FirstMpInfo = null;
        UtpMpInfo = new List<StoreMPInfo>();
        ShopRate = 0;
        isRefreshMpInfo = false;

        ReActivityBgURL=string.Empty;

        PresentDonerCount = 0;

        GiveBeanInfoList = new List<GiveBeanInfo>(30);
    }

    public static bool HasPlaySplash { get; set; }

    public static System.TimeSpan ServerTimeSpan { get; set; }

    public static Apollo.ApolloPlatform ChangeAccountType {get;set;}

    /// <summary>
    /// Adds the stored offset to a local time. For example, an offset of 30 seconds turns 10:00:00
    /// into 10:00:30. Before any offset is set, the input is returned unchanged.
    /// </summary>
    public static DateTime ToServerTime(DateTime dt)
    {
        if (ServerTimeSpan == TimeSpan.MinValue) { return dt; }
        return dt + ServerTimeSpan;
    }

    public static uint Uin { get; set; }
    public static bool bRegisterPush { get; set; }
    public static bool IsAmountSetBySvr { get; private set; }
    /// <summary>
    /// Any write, even -1, marks the amount as set by the server.
    /// </summary>
    public static int GameAmount
    {
        get { return gameAmount; }
        set { gameAmount = value; IsAmountSetBySvr = true; }
    }

    public static bool IsStatSetBySvr { get; private set; }
    public static int M81Stat
    {
        get { return m81Stat; }
        set { m81Stat = value; IsStatSetBySvr = true; }
    }

    public static bool IsShowTutorialEnd { get; set; }

    /// <summary>
    /// The setter reads value.Value, so callers must assign a non-null message. SysReliefMsg and
    /// SysReliefNoticeType are filled in before the event fires, so handlers see all three values
    /// together.
    /// </summary>
    public static T2UMsgRelief? ReliefMsg
    {
        get { return reliefMsg; }
        set
        {
            reliefMsg = value;

            SysReliefMsg = TSDKWrapper.GetString(value.Value.ResultStr, 0);
            SysReliefNoticeType = value.Value.msgType;
		    SysReliefBeansNotify();
        }
    }
    public static string SysReliefMsg { get; set; }

	public static Int16 SysReliefNoticeType { get; set; }

    public static bool FirstEnteringLobbyOfToday { get; set; }

    /// <summary>
    /// The event fires on every assignment, even when the value is the same.
    /// </summary>
    public static string LogCfgPath
    {
        get { return logCfgPath; }
        set { logCfgPath = value; LogConfigNotified(); }
    }
    /// <summary>
    /// A non-null value is stored and also passed on with "Log243/LogConfig.xml" appended. For
    /// example, "/data/" becomes "/data/Log243/LogConfig.xml". A null value is only stored.
    /// </summary>
    public static string PossibleLogCfgPath
    {
        get { return possiblelogCfgPath; }
        set
        {
            possiblelogCfgPath = value;
            if (possiblelogCfgPath != null)
            {
                SerializeCFGPath.SetPossibleWhiteListPath(possiblelogCfgPath + "Log243/LogConfig.xml");
            }
        }
    }
    /// <summary>
    /// Like ReliefMsg, this setter dereferences the value, so it must not be assigned null.
    /// </summary>
    public static T2UMsgQQVipStatus? VipStatus
    {
        get { return vipStatus; }
        set
        {
            vipStatus = value;
            Logger.Log("QQVIP LocalStorage triggered vip = " + value.Value.isQQVip);
            Logger.Log("QQVIP LocalStorage triggered svip = " + value.Value.isSuperVip);
            QQVipReplied();
        }
    }

    /// <summary>
    /// Logs the value and notifies listeners on each write; Reset writes the field instead, so it
    /// does not log or notify.
    /// </summary>
    public static bool WXMemberStatus
    {
        get { return wxMemberStatus; }
        set
        {
            wxMemberStatus = value;
            Logger.Log("WXMember LocalStorage triggered value = " + value.ToString());
            WXMemberStatusNotify();
        }
    }
    public static bool isQRWechatLogin
    {
        get { return isQrWechatLogin; }
        set { isQrWechatLogin = value; }
    }
    public static bool SQMemberStatus
    {
        get { return sqMemberStatus; }
        set
        {
            sqMemberStatus = value;
            Logger.Log("SQMember LocalStorage triggered value = " + value.ToString());
            SQMemberStatusNotify();
        }
    }

    public static bool CanAlternativeUpdateDisplay { get; set; }
    public static bool CanShowQuickStatrtButton { get; set; }

    public static bool isQQInstalled { get; set; }
    public static bool isWechatInstalled { get; set; }

    /// <summary>
    /// CoinChanged fires after the store, including when the value is set to null.
    /// </summary>
    public static long? Coin
    {
        get { return coin; }
        set { coin = value; CoinChanged(); }
    }
    public static string CoinString
    {
        get { return Coin.HasValue ? Coin.Value.ToString() : "-"; }
    }
    public static long? Diamond
    {
        get { return diamond; }
        set { diamond = value; DiamondChanged(); }
    }
    public static string DiamondString
    {
        get { return Diamond.HasValue ? Diamond.Value.ToString() : "-"; }
    }

    public static T2UIsGivenDonner? DonnerInfo { get; set; }

    public static bool RankingShouldFlush { get; set; }
    public static bool FriendScoreRankingShouldFlush { get; set; }
    public static bool FriendPrivateRankingShouldFlush { get; set; }

    public static bool IsFindTheKey { get; set; }
    public static bool IsInGame { get; set; }

    public static bool IsReconMatch { get; set; }

    public static bool isSerConnect { get; set; }

    public static bool isNoNeedReConnect { get; set; }

    public static bool isQueryDateWait { get; set; }

    public static bool isHaveActivityBuble { get; set; }
    public static string activityBubleLabStr { get; set; }
    public static int activityTipID { get; set; }

    public static int PresentDonerCount { get; set; }

    /// <summary>
    /// The setter notifies listeners each time a room snapshot is assigned.
    /// </summary>
    public static FriendRoomInfoT FriendRoomInfo
    {
        get { return friendRoomInfo; }
        set { friendRoomInfo = value;  FriendRoomInfoChanged(); }
    }

    static T2UMsgSelfInfo? selfInfo = null;
    /// <summary>
    /// This property is write-only. Guests get "V" plus Uin as their nickname, so Uin should be set
    /// first. For example, Uin 12345 gives "V12345". Gender is the first byte of the gender array.
    /// SelfInfoChaged fires only after the name, gender and avatar are all updated.
    /// </summary>
    public static T2UMsgSelfInfo SelfInfo
    {
        set
        {
            selfInfo = value;
            if (LoginManager.IsGuest)
                NickString = "V" + Uin;
            else
                NickString = TSDKWrapper.GetString(value.nickName, 0);
            Logger.Log("NickString = " + NickString);
            Gender = value.gender[0];
            AvatarUrl = TSDKWrapper.GetString(value.qqpicture, 0);
            SelfInfoChaged();
        }
    }
    public static string NickString { get; set; }
    public static byte Gender { get; set; }
    public static string AvatarUrl { get; set; }
    public static DateTime DailyMissionLastUpdate { get; set; }
    /// <summary>
    /// A public field rather than a property; Reset sets it to DateTime.MinValue.
    /// </summary>
    public static DateTime LastGetMissionTime;
    public static uint SceneId { get; set; }
    public static uint PlayerId { get; set; }
    public static bool IsQuickGame { get; set; }

    // For handle punish
    public static DateTime? PunishExpiredTime { get; set; }

    public static Apollo.ApolloWakeupInfo WakeupInfo { get; set; }

    public static bool LoginFromWXGameCenter { get; set; }

    public static bool WXSwitchUser { get; set; }

    /// <summary>
    /// Holds one of the ENetworkType constants below.
    /// </summary>
    public static int CurrentApn;

    /// <summary>
    /// Values of CurrentApn: 0 none, 1 Wi-Fi, others mobile (as NetworkTime reads them).
    /// </summary>
    public static class ENetworkType
    {
        public const int ENetworkNone = 0;
        public const int ENetworkWiFi = 1;
        public const int ENetwork2G = 2;
        public const int ENetwork3G = 3;
        public const int ENetwork4G = 4;
    }
    public static int networkStrength;
    public static uint networkDelayTime;

    public static string brokeShopMarqueeText = null;

    static BrokeShopConfig brokeShopConfig = null;
    /// <summary>
    /// Notifies listeners on every assignment; Reset clears it through the field without notifying
    /// them.
    /// </summary>
    public static BrokeShopConfig LocalBrokeShopConfig
    {
        get { return brokeShopConfig; }
        set { brokeShopConfig = value; LocalBrokeShopConfigChanged(); }
    }

    static RspMatchRankData? matchPlayerData = null;
    /// <summary>
    /// Null means no rank data yet; the event also fires when null is assigned.
    /// </summary>
    public static RspMatchRankData? MatchPlayerData
    {
        get { return matchPlayerData; }
        set { matchPlayerData = value; MatchPlayerDataChanged(); }
    }

	/// <summary>
	/// Private Data For Midas Platform.
	/// </summary>
	public static int MatchID { get; set; }

	public static int SeriesID { get; set; }

	public static ROOM_TYPE RoomType { get; set; }

	/// <summary>
	/// Reset replaces this with a new empty list, so it is not null after a Reset.
	/// </summary>
	public static List<StoreMPInfo> UtpMpInfo;

	public static bool ShowShopPop { get; set; }
	public static string ShopPopTips { get; set; }
	public static bool ShowBuyDiamondPop { get; set; }
	public static string BuyDiamondTips { get; set; }
	public static StoreMPInfo FirstMpInfo { get; set; }
	public static int ShopRate { get; set; }

	static bool isRefreshMpInfo = false;
	/// <summary>
	/// Write-only. Setting it to true raises MidasMpInfoChanged, and it raises again on each later
	/// true write. Setting it to false only clears the flag.
	/// </summary>
	public static bool IsRefreshMpInfo { set
		{
			isRefreshMpInfo = value;
			if (isRefreshMpInfo)
			{
				MidasMpInfoChanged (); 
			}
		} 
	}
    public static string ReActivityBgURL { get; set; }
}
