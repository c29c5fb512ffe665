/*
 * Defines the fixed binary message layouts and numeric command codes passed between the Unity side
 * and unmanaged code. Every struct uses sequential layout and inlines its arrays through
 * ByValArray. Most also set Pack=1, so marshalling one yields a flat block of known size with each
 * field at a fixed offset. Each struct starts with a 32-bit command field at offset 0. UnityToTSDK
 * holds the outgoing codes and TSDKToUnity the incoming ones, and a reply's code does not always
 * equal its request's code.
 */
namespace TSDKMessage {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Codes come in separate bands (1–36, 99–112, 150, 199–240, 300, 400–428, 600) with gaps such
	/// as 107, 201, 226, 419 and 420. Casting an arbitrary int to this enum can therefore give an
	/// undefined value, and Enum.IsDefined tells the two cases apart.
	/// </summary>
	public enum TSDKToUnity
	{
		RspGameLoginEnd = 1,
		NotifyLoginUin = 2,
		RspQuickGame = 3,
		RspEnterRoomSuccess = 4,
		RspEnterRoomFailed = 5,
		RspDownloadCfgEnd = 6,
		RspQueryMoney = 7,
		RspFeedbackResult = 8,
		RspOnlineNumber = 9,
		RspPlayerSelfInfo = 10,
		RspDailyMissionInfo = 11,
		RspDiamondNumber = 12,
		RspExchangeItem = 13,
		RspGiveDonner = 14,
		RspGetMailNum = 15,
		RspMessageChange = 16,
		RspMailInfo = 17,
		RspMailReaded = 18,
		RspFMailInfo = 19,
		RspFMailReaded = 20,
		RspFMailAllReaded = 21,
		RspSMailReaded = 22,
		RspRecvSafeSDKData = 23,
		RspPunish = 24,
		QQVipReply = 25,
		NotifyNetworkChange = 26,
		RspUserBehaviorReport = 27,
		NotifyWhiteListPath = 28,
		NotifyNetworkPingTime = 29,
		NotifyTutorialCompleteReport = 30,
		NotifyLogoutReason = 31,
		RspItemExchangeRegisterInfoGet = 32,
		RspItemExchangeRegisterInfoPut = 33,
		RspActivityBuble = 34,
		RspFirstCharge = 35,
		RspWealthManagementCard = 36,
		NotifyReconnectMainsvr = 99,
		NotifyUserEnter = 100,
		NotifyUserExit = 101,
		NotifyUserReady = 102,
		NotifyChangeMoney = 103,
		NotifyStartGame = 104,
		NotifyEndGame = 105,
		NotifyUserList = 106,
		NotifySysReliefBean = 108,
		NotifySitDownResult = 109,
		NotifyUserReadyListResult = 110,
		NotifyUserLeaveRoom = 111,
		NotifyAppointmentKey = 112,
		NotifyGameMessage = 150,
		RspGetItemInfo = 199,
		OnGetBeanAndDiamond = 200,
		OnFinishDailyMission = 202,
		OnGetPersonalInfo = 203,
		OnGetRedDot = 204,
		OnNotifyClientExe = 205,
		OnNotifyIsGivenDonner = 206,
		OnNotifyChat = 207,
		OnNotifyMissionAward = 208,
		OnNotifyAllMissions = 209,
		OnNotifyAcceptedMission = 210,
		BroadcastMissionStatus = 211,
		OnNotifyMissionStatus = 212,
		OnNotifyFuzzyRank = 213,
		OnNotifyFriendReadList = 214,
		OnNotifyFriendRequestReadList = 215,
		OnNotifyFriendAction = 216,
		OnNotifyCustomizeConfig = 217,
		OnNotifyFriendGenericNotify = 218,
		OnNotifyRankingExtended = 219,
		OnNotifyFriendPreferenceGetReceiveRequest = 220,
		OnNotifyFriendPreferenceSetReceiveRequest = 221,
		OnNotifyReturnBonusCheck = 222,
		OnNotifyReturnBonusReadConfigValues = 223,
		OnNotifyReturnBonusReadTaskStatus = 224,
		OnNotifyReturnBonusReceive = 225,
		OnNotifyFetchRelationChain = 227,
		OnGiveGiftOnTable = 228,
		OnNotifyGiveGiftOnTable = 229,
		OnNotifyGiveGiftOnRank = 230,
		OnNotifyTutorialMissionStatus = 231,
		OnNotifyItemExchangeExecute = 232,
		OnNotifyItemExchangeGetRecord = 233,
		OnNotifyLuckyWheelStatus = 234,
		OnNotifyLuckyWheelResult = 235,
		OnNotifyBrokeShopConfig = 236,
		OnNotifyAskForBean = 237,
		OnNotifyQuertBeanList = 238,
		OnNotifyIgnoreDoner = 239,
		OnNotifyGiveDonerForAsk = 240,
		OnNotifyOnlineFriend = 400,
		OnNotifyEnterPrivateGame = 401,
		OnNotifyOnGetDateToEnterRoom = 402,
		OnNotifyFriendTogetherList = 403,
		OnNotifyInvitePlat = 404,
		OnNotifyRankCompetitionInfo = 405,
		OnNotifyFriendInvitedData = 406,
		OnNotifyCreateFriendRoomInfo = 407,
		OnNotifyFriendRoomSvrSucc = 408,
		OnNotifyFriendRoomSvrFaild = 409,
		OnNotifyRemeberCardConnect = 410,
		OnNotifyRemeberCardDisConnect = 411,
		OnNotifyMatchIntroduction = 412,
		OnNotifyPersonalRecord = 413,
		OnNotifyMatchSignUp = 414,
		OnNotifyMatchSignUpInfo = 415,
		OnNotifyMatchQuit = 416,
		OnNotifyMatchPlayerStatus = 417,
		OnNotifyMatchMatchInfo = 418,
		OnNotifyMatchList = 421,
		OnNotifyMatchSeries = 422,
		OnNotifySeriesDatil = 423,
		OnNotifyGameRank = 424,
		OnNotifyAlertGame = 425,
		OnNotifyJoinGame = 426,
		OnNotifyCancelGame = 427,
		OnNotifyStartMatchGame = 428,
		/// <summary>
		/// Value 300 is declared after 428, so declaration order is not value order; anything that
		/// sorts or compares these codes must go by value.
		/// </summary>
		OnNotifyWhiteListUpdate = 300,
		OnNotifyRollTextInfo = 600,
	}

	/// <summary>
	/// These challenge structs have no StructLayout attribute, but a C# struct still lays out
	/// sequentially. With one int field (or two in U2TMsgMailType and U2TMsgRequestMissionInfo)
	/// they marshal to the same bytes as the Pack=1 structs.
	/// </summary>
	public struct U2TChallengeJoinReq {
		public int cmdId;
	}

	public struct U2TChallengeMatchInfoReq {
		public int cmdId;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TChallengeMatchIntroductionReq {
		public int cmdId;
	}

	public struct U2TChallengeMatchPlayerDeatilReq {
		public int cmdId;
	}

	public struct U2TChallengeMatchRankReq {
		public int cmdId;
	}

	public struct U2TChallengeUnJoinReq {
		public int cmdId;
	}

	/// <summary>
	/// Marshals to 248 bytes: cmdId and friendNum, then 60 uints. The array always takes all 60
	/// slots, whatever friendNum holds.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TIsGivenDonner {
		public int cmdId;
		public int friendNum;
		/// <summary>
		/// As with every ByValArray field here, the managed array must have at least SizeConst
		/// elements when marshalled; a shorter array makes the marshaller throw.
		/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=60)]
		public uint[] friendUin;
	}

	/// <summary>
	/// Pack=1 matters here: FriendNumber is a short at offset 8, so FriendList starts at offset 10,
	/// where default packing would pad it to 12. Size is 4+4+2+30×4 = 130 bytes, the same layout as
	/// U2TMsgIgnoreDoner and U2TMsgPresentDoner.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgAskForBean {
		public int cmdId;
		public int Sequence;
		public short FriendNumber;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=30)]
		public uint[] FriendList;
	}

	/// <summary>
	/// Five shorts follow cmdId, so TalkText starts at offset 14 and the struct is 270 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgChat {
		public int cmdId;
		public short tableId;
		public short playerId;
		public short type;
		public short talkId;
		public short talktextLen;
		/// <summary>
		/// All 256 bytes are marshalled whatever talktextLen says. The caller encodes the text into
		/// bytes and sets talktextLen separately, because nothing here derives one from the other.
		/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] TalkText;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgCommon {
		public int cmdId;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgCommonWithUniqueID {
		public int cmdId;
		public int uniqueID;
	}

	/// <summary>
	/// Two fixed 20-byte fields follow cmdId, for 44 bytes; a value longer than 20 bytes cannot
	/// fit.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgCtLogin {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=20)]
		public byte[] uin;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=20)]
		public byte[] pwd;
	}

	/// <summary>
	/// iConfigIDs always marshals as 10 ints (40 bytes) after the count, for 48 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgCustomizeConfig {
		public int cmdId;
		public int iConfigNum;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=10)]
		public int[] iConfigIDs;
	}

	/// <summary>
	/// Totals 11 bytes, because Pack=1 keeps the trailing 3-byte array from being rounded up to a
	/// multiple of 4.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgDailyAward {
		public int cmdId;
		public int stat;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=3)]
		public byte[] dummy;
	}

	/// <summary>
	/// shStuffID takes 2 bytes, so szFileName starts at offset 6, for 134 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgDownloadConfig {
		public int cmdId;
		public ushort shStuffID;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=128)]
		public byte[] szFileName;
	}

	/// <summary>
	/// Offsets under Pack=1 are shSvrID 4, shRoomID 6, unSceneID 8, shLifeStyle 12, nTicketKeyLen
	/// 14 and szTicketKey 18, for 1042 bytes. Default packing would move nTicketKeyLen to 16, and a
	/// reader using these offsets would no longer match.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgEnterRoom {
		public int cmdId;
		public short shSvrID;
		public short shRoomID;
		public uint unSceneID;
		public short shLifeStyle;
		public int nTicketKeyLen;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] szTicketKey;
	}

	/// <summary>
	/// Four 4-byte fields precede two 256-byte buffers, for 528 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgFriendAction {
		public int cmdId;
		public int action;
		public uint uin;
		public int accountType;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] myNickname;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] myAvatarUrl;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgFriendPreferenceSetReceiveRequest {
		public int cmdId;
		public int value;
	}

	/// <summary>
	/// The body is always marshalled at its full 1024 bytes whatever msgBodyLen holds, for 1032
	/// bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgGameMessage {
		public int cmdId;
		public int msgBodyLen;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] messageBody;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgIgnoreDoner {
		public int cmdId;
		public int Sequence;
		public short IgnoreNumber;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=30)]
		public uint[] IgnoreFriendList;
	}

	/// <summary>
	/// gameId is an int here but a short in U2TMsgSetGameId, so the two messages carry it at
	/// different widths.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgInitialize {
		public int cmdId;
		public int gameId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=32)]
		public byte[] ver;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgLog {
		public int cmdId;
		public int level;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] message;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgLuckyWheelResult {
		public int cmdId;
		public int iConfigID;
		public int iDiamondCost;
		public int iReserver;
	}

	public struct U2TMsgMailType {
		public int cmdId;
		public int mailType;
	}

	/// <summary>
	/// Only 6 bytes, because Pack=1 leaves the trailing short unpadded.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgOnlineNumber {
		public int cmdId;
		public short shGameID;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgPresentDoner {
		public int cmdId;
		public int Sequence;
		public short PresentNumber;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=30)]
		public uint[] PresentFriendList;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgQueryPlayerMoney {
		public int cmdId;
		public uint uin;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgQueryPresentList {
		public int cmdId;
		public int Sequence;
	}

	/// <summary>
	/// Totals 9 bytes: cmdId, sceneId and a one-byte flag.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgQuickEnterGame {
		public int cmdId;
		public uint sceneId;
		/// <summary>
		/// MarshalAs I1 makes the bool one byte. Without it the default bool marshalling writes 4
		/// bytes and shifts the total to 12.
		/// </summary>
		[MarshalAsAttribute(UnmanagedType.I1)]
		public bool isQuery;
	}

	/// <summary>
	/// The command field is named cmd here, not cmdId, but it still sits at offset 0. itemId lands
	/// at 1288 and targetUin at 1292, for 1296 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestGiveGiftOnRank {
		public int cmd;
		public uint sourceUin;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] sourceNick;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] sourceAvatar;
		public int itemId;
		public uint targetUin;
	}

	/// <summary>
	/// tableId is a short, which leaves itemId at offset 10 and nickName at 14, for 270 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestGiveGiftOnTable {
		public int cmd;
		public uint targetUin;
		public short tableId;
		public int itemId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] nickName;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestItemInfo {
		public int cmdId;
		public uint uin;
		public int accountType;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestMissionAward {
		public int cmdId;
		public int missionID;
		public int missionType;
	}

	public struct U2TMsgRequestMissionInfo {
		public int cmdId;
		public int nEventID;
	}

	/// <summary>
	/// vecMissionID always marshals as 64 ints whatever size holds, for 268 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestMissionStatus {
		public int cmdId;
		public int nTransparent;
		public int size;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=64)]
		public int[] vecMissionID;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestPersonalInfo {
		public int cmdId;
		public uint uin;
		public int accountType;
		public int clientType;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgRequestRankList {
		public int cmdId;
		public int rankId;
		public int startIndex;
		public int itemNumber;
	}

	/// <summary>
	/// Totals 5 bytes, with the flag kept to one byte by I1.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgReset {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.I1)]
		public bool needNotifyServer;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgReturnBonusReceive {
		public int cmdId;
		public int uniqueID;
		public int taskID;
	}

	/// <summary>
	/// The largest block here: data sits at offset 532 and dataLength follows it at 10772, for
	/// 10776 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgSafeSDKData {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] openID;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] nickName;
		public int accountType;
		public int appId;
		public int gameId;
		public int operationType;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=10240)]
		public byte[] data;
		public int dataLength;
	}

	/// <summary>
	/// fid follows the 1200-byte content at offset 1204, ipAddr starts at 1208 and deviceInfo at
	/// 1336, for 1848 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgSendFeedback {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1200)]
		public byte[] content;
		public int fid;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=128)]
		public byte[] ipAddr;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=512)]
		public byte[] deviceInfo;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgSetAppInfo {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=128)]
		public byte[] platform;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=128)]
		public byte[] version;
	}

	/// <summary>
	/// Pack=1 keeps this at 6 bytes instead of 8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgSetGameId {
		public int cmdId;
		public short gameId;
	}

	/// <summary>
	/// The odd buffer sizes (129, 1025) and the one-byte loginType leave later fields unaligned,
	/// which Pack=1 permits. Offsets are appId 5, openId 37, accessToken 166, pf 1191, pfKey 1320,
	/// qqPayToken 1449, channelId 1705 and fromGameCenter 1709, for 1710 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TMsgSetLoginInfo {
		public int cmdId;
		public sbyte loginType;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=32)]
		public byte[] appId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=129)]
		public byte[] openId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1025)]
		public byte[] accessToken;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=129)]
		public byte[] pf;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=129)]
		public byte[] pfKey;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] qqPayToken;
		public int channelId;
		/// <summary>
		/// I1 keeps this bool at one byte, as the last byte of the block.
		/// </summary>
		[MarshalAsAttribute(UnmanagedType.I1)]
		public bool fromGameCenter;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TReqRollText {
		public int cmdId;
		public int nSeriesId;
		public int nGameId;
		public int nMatchId;
	}

	/// <summary>
	/// url and body are fixed at 1024 and 2048 bytes, and bodyLength follows at offset 3076, for
	/// 3080 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TRequestCgi {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] url;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=2048)]
		public byte[] body;
		public int bodyLength;
	}

	/// <summary>
	/// Only fixed byte buffers follow cmdId: three of 256 bytes and two of 512, for 1796 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct U2TRequestCgiGiveDonner {
		public int cmdId;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] url;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] Uin;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=256)]
		public byte[] RevUin;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=512)]
		public byte[] NickName;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=512)]
		public byte[] Sketch;
	}

	/// <summary>
	/// Request codes do not always match their reply codes in TSDKToUnity. ReqMatchQuit is 415
	/// while OnNotifyMatchQuit is 416, and ReqRedDot is 203 while OnGetRedDot is 204, so a reply
	/// code cannot be computed from a request code.
	/// </summary>
	public enum UnityToTSDK
	{
		Initialize = 1,
		UnInitialize = 2,
		ReSet = 3,
		CtLogin = 4,
		/// <summary>
		/// Obsolete with error set to true makes any C# reference to AuthSuccess or AuthFailed a
		/// compile error. Values 5 and 6 still stay defined for casts and Enum.IsDefined.
		/// </summary>
		[Obsolete("C#层不使用这条消息", true)]
		AuthSuccess = 5,
		[Obsolete("C#层不使用这条消息", true)]
		AuthFailed = 6,
		SetLoginInfo = 7,
		GameLoginBegin = 8,
		QuickEnterGame = 9,
		DownloadCfgIni = 10,
		QueryPlayerMoney = 11,
		SendFeedback = 12,
		GetDailyMissionInfo = 14,
		GetDiamondNumber = 16,
		ExchangeItem = 17,
		GiveDonner = 18,
		GetMailNum = 19,
		GetMailInfo = 20,
		SendMailReaded = 21,
		SetAppInfo = 22,
		GetFMailInfo = 23,
		SendFMailReaded = 24,
		SendFMailAllReaded = 25,
		SendSMailReaded = 26,
		SafeSDKSendData = 27,
		QQVipQuery = 28,
		NotifySvrOpenVipGift = 29,
		InitSNGStatReport = 30,
		UserBehaviorReport = 31,
		WhiteListPathQuery = 32,
		ReqSQFirstTimeBonus = 33,
		RequestOnlineNumber = 34,
		UploadLog = 35,
		EnterRoom = 36,
		ItemExchangeRegisterInfoGet = 37,
		ItemExchangeRegisterInfoPut = 38,
		GetActivityBuble = 39,
		GetFirstCharge = 40,
		GetWealthManagementCard = 41,
		ReqEnterInterrupt = 90,
		ReqLeaveInterrupt = 91,
		ReqIsIninterrupt = 92,
		ReqReconnectMainsvr = 93,
		ReqSit = 100,
		ReqReady = 101,
		ReqLeaveRoom = 102,
		ReqReplay = 103,
		ReqChangeTable = 105,
		ReqUserSitDown = 106,
		ReqStandUpActive = 107,
		ReqGetItemInfo = 199,
		ReqRankList = 200,
		ReqFinishDailyMission = 201,
		ReqPersonalInfo = 202,
		ReqRedDot = 203,
		ReqIsGivenDonner = 204,
		ReqChat = 205,
		ReqMissionAward = 206,
		ReqAllMissions = 207,
		ReqAcceptedMission = 208,
		ReqMissionStatus = 209,
		RegisterMissionStatus = 210,
		ReportTutorialHalfway = 211,
		ReportTutorialComplete = 212,
		ReqFuzzyRank = 213,
		ReqFriendReadList = 214,
		ReqFriendRequestReadList = 215,
		ReqFriendAction = 216,
		ReqCustomizeConfig = 217,
		ReqWXFirstTimeBonus = 218,
		ReqRankingExtended = 219,
		ReqFriendPreferenceGetReceiveRequest = 220,
		ReqFriendPreferenceSetReceiveRequest = 221,
		ReqFriendGenericNotifyRegister = 222,
		ReqReturnBonusCheck = 223,
		ReqReturnBonusReadConfigValues = 224,
		ReqReturnBonusReadTaskStatus = 225,
		ReqReturnBonusReceive = 226,
		ReqFetchRelationChain = 227,
		ReqGiveGiftOnTable = 228,
		ReqGiveGiftOnRank = 229,
		ReqItemExchangeExecute = 230,
		ReqItemExchangeGetRecord = 231,
		ReqLuckyWheelStatus = 232,
		ReqLLuckyWheelResult = 233,
		ReqAskForBean = 234,
		ReqQueryBeanList = 235,
		ReqIgnoreDoner = 236,
		ReqPresentDonerForAsk = 237,
		SendGameMessage = 300,
		ReqOnlineFriend = 400,
		SendEnterPrivateGame = 401,
		ReqQueryDateInfo = 402,
		ReqFriendInvite = 403,
		ReqFriendTogetherList = 404,
		RankCompetitionInfoReq = 405,
		EnterFriendPrivateRoom = 406,
		ReqNotifyInvitePlat = 407,
		ReqMatchIntroduction = 412,
		ReqMatchPlayerDeatil = 413,
		ReqMatchSignup = 414,
		ReqMatchQuit = 415,
		ReqMatchInfo = 416,
		ReqMatchRank = 417,
		ReqRollText = 420,
		ReqMatchList = 421,
		ReqMatchSeries = 422,
		ReqSeriesDatil = 423,
		ReqGameRank = 424,
		ReqAlertGame = 425,
		ReqJoinGame = 426,
		ReqCancelGame = 427,
		ReqStartMatchGame = 428,
		LogMessage = 1000,
		// Other names the callers use for codes above.
		GetRedDot = ReqRedDot,
		ItemExchange = ReqItemExchangeExecute,
		ItemExchangeGetRecord = ReqItemExchangeGetRecord,
		GiveGiftOnRank = ReqGiveGiftOnRank,
		RollTextInfoReq = ReqRollText,
		ReqFetchMatchSeriesConfig = ReqMatchSeries,
		OnUnity_GiveDonerForAsk = ReqPresentDonerForAsk,
		OnUnity_IgnoreDoner = ReqIgnoreDoner,
		OnUnity_RequestCgi_GivenDonner = GiveDonner,
		OnUnity_FetchRelationChain = ReqFetchRelationChain,
		OnUnity_QueryPresentList = ReqQueryBeanList,
		/// <summary>
		/// The number in each of these names is not its value: Friend_Action_23000 equals
		/// ReqFriendAction, which is 216.
		/// </summary>
		Friend_Action_23000 = ReqFriendAction,
		Friend_ReadRequestList_23003 = ReqFriendRequestReadList,
		Friend_Preference_GetReceiveRequest_23008 = ReqFriendPreferenceGetReceiveRequest,
		Friend_Preference_SetReceiveRequest_23009 = ReqFriendPreferenceSetReceiveRequest,
		Friend_GenericNotify_23010 = ReqFriendGenericNotifyRegister,
	}

	/// <summary>
	/// Every field is private. Under Pack=1, szOpenID starts at offset 18 after the 2-byte
	/// nOpenIDLen, for 110 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct UsrDateBaseInfo_def {
		private uint dwUin;
		private int iGameID;
		private int iAccountType;
		private int iPlatID;
		private short nOpenIDLen;
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=92)]
		private byte[] szOpenID;
	}
}
