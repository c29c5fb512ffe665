/// <summary>
/// Game-wide enums and constants for a card-game client: client and server player states, room and
/// chat types, data-layer message ids, turn timers and their values, sound ids, task states and
/// server error codes. The types have no behavior and no shared state; their meaning lies in their
/// integer values, which some pairs of enums share and others do not. Where two enums have similar
/// names, compare the values before casting one to the other. AlertType itself separates NORMAL 0
/// from LOCKED 1.
/// </summary>
public enum AlertType
{
	NORMAL = 0,
	LOCKED = 1,
}

public enum AudioLayers
{
	Oneshot = 0,
	Background = 1,
	Foreground = 2,
}

/// <summary>
/// None is 0, so a default AwardType means no award.
/// </summary>
public enum AwardType
{
	None = 0,
	Money = 1,
	Diamond = 2,
}

/// <summary>
/// NONE is 2, not 0, so a default CGIType is Normal rather than NONE.
/// </summary>
public enum CGIType
{
	Normal = 0,
	Exchange = 1,
	NONE = 2,
}

/// <summary>
/// Values start at 1, so 0 names no chat type.
/// </summary>
public enum ChatType
{
	TEXT = 1,
	EXPRESSION = 2,
	COMMONLANGUAGE = 3,
}

/// <summary>
/// The same state names carry other numbers in ServerPlayerStatus: Ready is 2 here and 5 there, so
/// casting between the two by number gives the wrong state.
/// </summary>
public enum ClientPlayerStatus
{
	ValidStatus = 0,
	Sit = 1,
	Ready = 2,
	Play = 3,
	Exit = 4,
}

public static class CurrentBundleVersion
{
	/// <summary>
	/// A const string is copied into each assembly that reads it when that assembly compiles, so
	/// other assemblies see a new value only after they are rebuilt.
	/// </summary>
	public const string VERSION = "2.9.23";
}

/// <summary>
/// Values run from 0 to 33 with no gaps, one for each named message.
/// </summary>
public enum DataLayerMessage
{
	Initialize = 0,
	SitDown = 1,
	HandUp = 2,
	GameStart = 3,
	PlayerInfoChanged = 4,
	UpdateUserListInfo = 5,
	CallOrder = 6,
	SelectOpponentCard = 7,
	TimerOutAutoKouDi = 8,
	ConfirmBeneath = 9,
	AntiBeneath = 10,
	QuitAnti = 11,
	StartOutCard = 12,
	GiveCard = 13,
	Balance = 14,
	Reconnect = 15,
	EnterTrust = 16,
	UserExit = 17,
	UserLeaveRoom = 18,
	NewGiveRound = 19,
	ReconnectMainServer = 20,
	TutorialShowTip = 21,
	ContinuousEvent = 22,
	FriendNoExit = 23,
	FriendNoExitStartTimeOut = 24,
	FriendRoomUpdatePlayerInfo = 25,
	FriendRoomResetPlayerInfo = 26,
	FriendAndMatchRoomStandUp = 27,
	FriendAndMatchRoomHandUp = 28,
	RemeberCardInfoList = 29,
	UpdateCrossStatus = 30,
	TimerOutAutoCross = 31,
	CrossTips = 32,
	LogoutReason = 33,
}

/// <summary>
/// SHOW_CARDS_TIME 8 and GamingTimerType_None 0 have no matching entry in GamingTimerTypeValue.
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
	SHOW_CARDS_TIME = 8,
}

/// <summary>
/// Each name is a GamingTimerType name plus _Value, but the numbers differ: GAIN_BANKER_TIME is 3
/// in the type enum and GAIN_BANKER_TIME_Value is 9 here, so match entries by name rather than by
/// casting. WAIT_FIND_USER_TIME_Value and KOUDI_TIME_Value are both 30, and Enum.ToString on 30 may
/// return either name.
/// </summary>
public enum GamingTimerTypeValue
{
	WAIT_FIND_USER_TIME_Value = 30,
	TIMER_BEGIN_Value = 0,
	GAIN_BANKER_TIME_Value = 9,
	PLAY_CARD_TIME_Value = 15,
	PLAY_CARD_TIME_HINTTOUT_Value = 10,
	KOUDI_TIME_Value = 30,
	CHAODIPI_TIME_Value = 7,
}

public static class ValviDorPublicDefine
{
	public const string QQAPPID = "YOUR_QQ_APP_ID";
	public const string GUESTAPPID = "YOUR_GUEST_APP_ID";
	public const string WXAPPID = "YOUR_WX_APP_ID";
	public const short GAMEID = 243;
	public const short CLIENTTYPE = 64;
	public const short MAX_PLAYER_NUM = 4;
	public const short POKERSETS_NUM = 2;
	/// <summary>
	/// Four players with 25 cards each take 100 cards, and 8 more go beneath, giving 108 cards,
	/// which is 54 for each of the 2 sets.
	/// </summary>
	public const short UPCARDS_NUM_OF_PLAYER = 25;
	public const short UPCARDS_NUM_OF_BENEATH = 8;
}

public interface IClosable
{
	void Close();
}

/// <summary>
/// Same names and values as SpecialShareType below, so casting between the two by number keeps the
/// name.
/// </summary>
public enum MatchShareType
{
	Daguang = 0,
	Xiaoguang = 1,
	Chaodi = 2,
	Exceed = 3,
}

/// <summary>
/// NotSpecified 0 is the default value.
/// </summary>
public enum PlayerType
{
	NotSpecified = 0,
	Myself = 1,
	Stranger = 2,
	AccountFriend = 3,
	InGameFriend = 4,
	NotInGameFriend = 5,
}

public enum ROOM_TYPE
{
	NORMAL = 0,
	FRIEND_ROOM = 1,
	CHALLENGE_MATCH = 2,
	OLYMPIC_MATCH = 3,
}

public enum ReceiveType
{
	BEAN = 0,
	DIAMOND = 1,
}

public enum ReconnectMainsvrStatus
{
	eStartRecon = 0,
	inteEndRecon = 1,
	eReconSuccess = 2,
	eReconSuccessInGame = 3,
}

/// <summary>
/// Recycled is 0, so a default ServerPlayerStatus reads as Recycled, not Init.
/// </summary>
public enum ServerPlayerStatus
{
	Recycled = 0,
	Init = 1,
	Idle = 2,
	InGame = 3,
	SitDown = 4,
	Ready = 5,
	ViewSeat = 6,
}

public enum SpecialShareType
{
	Daguang = 0,
	Xiaoguang = 1,
	Chaodi = 2,
	Exceed = 3,
}

public enum TSDKPlatform
{
	NotSpecified = 0,
	WeChat = 1,
	QQ = 2,
	Guest = 3,
}

/// <summary>
/// kSoundKind_Count 4 equals the number of kinds before it, 0 to 3, so it can size an array indexed
/// by kind.
/// </summary>
public enum TSoundKindType
{
	kSoundKind_Game = 0,
	kSoundKind_Male = 1,
	kSoundKind_Female = 2,
	kSoundKind_Background = 3,
	kSoundKind_Count = 4,
}

public enum TSoundType
{
	/// <summary>
	/// Card2 sounds repeat the Card order offset by 15, so Card_K 12 gives Card2_K 27. Chat n is 48
	/// + n. kSound_Count 105 follows the last sound, 104, and indexes nothing; the names after it
	/// are other names for sounds above it.
	/// </summary>
	kGenderSound_Card_A = 0,
	kGenderSound_Card_2 = 1,
	kGenderSound_Card_3 = 2,
	kGenderSound_Card_4 = 3,
	kGenderSound_Card_5 = 4,
	kGenderSound_Card_6 = 5,
	kGenderSound_Card_7 = 6,
	kGenderSound_Card_8 = 7,
	kGenderSound_Card_9 = 8,
	kGenderSound_Card_0 = 9,
	kGenderSound_Card_J = 10,
	kGenderSound_Card_Q = 11,
	kGenderSound_Card_K = 12,
	kGenderSound_Card_SJ = 13,
	kGenderSound_Card_DJ = 14,
	kGenderSound_Card2_A = 15,
	kGenderSound_Card2_2 = 16,
	kGenderSound_Card2_3 = 17,
	kGenderSound_Card2_4 = 18,
	kGenderSound_Card2_5 = 19,
	kGenderSound_Card2_6 = 20,
	kGenderSound_Card2_7 = 21,
	kGenderSound_Card2_8 = 22,
	kGenderSound_Card2_9 = 23,
	kGenderSound_Card2_0 = 24,
	kGenderSound_Card2_J = 25,
	kGenderSound_Card2_Q = 26,
	kGenderSound_Card2_K = 27,
	kGenderSound_Card2_SJ = 28,
	kGenderSound_Card2_DJ = 29,
	kGenderSound_Card2_More = 30,
	kGenderSound_CallOrder = 31,
	kGenderSound_ChangeOrder = 32,
	kGenderSound_NoOrder = 33,
	kGenderSound_BaoOrder = 34,
	kGenderSound_Chaodi = 35,
	kGenderSound_BuChaodi = 36,
	kGenderSound_Shoot = 37,
	kGenderSound_ShootAgain = 38,
	kGenderSound_ShuaiPai = 39,
	kGenderSound_DiaoOrder = 40,
	kGenderSound_Genpai = 41,
	kGenderSound_Wogen = 42,
	kGenderSound_wodefen = 43,
	kGenderSound_wowufen = 44,
	kGenderSound_duidefen = 45,
	kGenderSound_duiwufen = 46,
	kGenderSound_FriendNoExitTip = 47,
	kChatSound_Chat0 = 48,
	kChatSound_Chat1 = 49,
	kChatSound_Chat2 = 50,
	kChatSound_Chat3 = 51,
	kChatSound_Chat4 = 52,
	kChatSound_Chat5 = 53,
	kChatSound_Chat6 = 54,
	kChatSound_Chat7 = 55,
	kChatSound_Chat8 = 56,
	kChatSound_Chat9 = 57,
	kChatSound_Chat10 = 58,
	kChatSound_Chat11 = 59,
	kChatSound_Chat12 = 60,
	kChatSound_Chat13 = 61,
	kChatSound_Chat14 = 62,
	kChatSound_Chat15 = 63,
	kChatSound_Chat16 = 64,
	kChatSound_Chat17 = 65,
	kChatSound_Chat18 = 66,
	kChatSound_Chat19 = 67,
	kChatSound_Chat20 = 68,
	kChatSound_Chat21 = 69,
	kChatSound_Chat22 = 70,
	kChatSound_Chat23 = 71,
	kChatSound_Chat24 = 72,
	kChatSound_Chat25 = 73,
	kChatSound_Chat26 = 74,
	kGameSound_Go = 75,
	kGameSound_Dian = 76,
	kGameSound_KoudiCard = 77,
	kGameSound_KouDiSuccess = 78,
	kGameSound_Chat = 79,
	kGameSound_Clock = 80,
	kGameSound_Remind = 81,
	kGameSound_Win = 82,
	kGameSound_Lose = 83,
	kGameSound_PoFail = 84,
	kGameSound_PoSuccess = 85,
	kGameSound_RunAway = 86,
	kGameSound_SendCard = 87,
	kGameSound_ShuaiCardFail = 88,
	kGameSound_TooLess = 89,
	kGameSound_TooMuch = 90,
	kGameSound_Backup = 91,
	kGameSound_Click = 92,
	kGameSound_Error = 93,
	kGameSound_Start = 94,
	kGameSound_Score = 95,
	kGameSound_BeanChanged = 96,
	kGameSound_BeanFly = 97,
	kGameSound_Tuolaji = 98,
	kGameSound_Welcome = 99,
	kGameSound_GameBG = 100,
	kGenderSound_OthersChaodiBilled = 101,
	kGenderSound_OthersChaodiRejected = 102,
	kGenderSound_OurChaodiBilled = 103,
	kGenderSound_OurChaodiRejected = 104,
	kSound_Count = 105,
	/// <summary>
	/// Each alias has the same value as the member it names, so Enum.ToString on that value may
	/// return either name, and one switch cannot have a case for both names.
	/// </summary>
	kGenderSound_Shuaipai = kGenderSound_ShuaiPai,
	kGenderSound_SingleKill = kGenderSound_Shoot,
	kGenderSound_ReKill = kGenderSound_ShootAgain,
	/// <summary>
	/// JiDan and SingleKill both equal Shoot 37; JiDui and ReKill both equal ShootAgain 38.
	/// </summary>
	kGenderSound_JiDan = kGenderSound_Shoot,
	kGenderSound_JiDui = kGenderSound_ShootAgain,
	kGameSound_PoSolved = kGameSound_PoFail,
	kGameSound_PoBanker = kGameSound_PoSuccess,
	kGameSound_DiePipi = kGameSound_PoFail,
	kGameSound_ZhanggePipi = kGameSound_PoSuccess,
	kGameSound_Game_BeanNotEnough = kGameSound_TooLess,
	kGameSound_Game_BeanTooMuch = kGameSound_TooMuch,
	kGameSound_PlayerChaoBeneath = kGenderSound_OthersChaodiBilled,
	kGameSound_PlayerChaoBeneath2 = kGenderSound_OthersChaodiRejected,
	kGameSound_TeammateChaoBeneath = kGenderSound_OurChaodiBilled,
	kGameSound_TeammateChaoBeneath2 = kGenderSound_OurChaodiRejected,
}

/// <summary>
/// Received is -1, so a default TaskLinkStatus is Doing.
/// </summary>
/// <summary>
/// Status of the tutorial mission (81) as the server reports it; 2 means its award can be taken.
/// </summary>
public enum MissionStatType
{
	/// <summary>
	/// Only 2 has a name, so any other status number, including the default 0, has none.
	/// </summary>
	recievable = 2,
}

public enum TaskLinkStatus
{
	Received = -1,
	Doing = 0,
	CanAward = 1,
	AwardSuccess = 2,
	Refresh = 3,
	Ended = 4,
	Over = 5,
	Unknown = 6,
}

public enum UniWebViewOrientation
{
	Portrait = 0,
	LandScape = 1,
}

/// <summary>
/// BEGIN 12301 and END 12800 mark the bounds and are not errors themselves; the named errors are
/// 12302 to 12305, which leaves 12306 to 12799 without names.
/// </summary>
public enum enGameSOResultID
{
	ERR_GAME_RESULT_ID_BEGIN = 12301,
	ERR_GAME_DonnerMinLimit = 12302,
	ERR_GAME_DonnerMaxLimit = 12303,
	ERR_GAME_RecommendScene = 12304,
	ERR_GAME_CANNOT_GET_ROOMCFG = 12305,
	ERR_GAME_RESULT_ID_END = 12800,
}
