using System;

namespace TSDKMessage
{
// Codes the callers name but the declared catalogue lacks. Where a value matches a declared
// UnityToTSDK code by name (cmd structs carry it as cmdId), that value is used; the others are
// chosen once here and noted.

/// <summary>Account types on the friend and room messages; the same numbering as TSDKPlatform.</summary>
public enum AccountType
{
    E_TSDK_ACCOUNT_TYPE_WECHAT = 1,
    E_TSDK_ACCOUNT_TYPE_QQ = 2,
    E_TSDK_ACCOUNT_TYPE_GUEST = 3,
}

public enum CmdId
{
    OPEN_MAIL_BOX = UnityToTSDK.GetMailInfo,
    FETCH_RELATION_CHAIN = UnityToTSDK.ReqFetchRelationChain,
    QUERY_PRESENT_LIST = UnityToTSDK.ReqQueryBeanList,
}

/// <summary>Cast to byte by the callers, so every value stays below 256.</summary>
public enum U2TMsgCmd
{
    U2TCMD_COMMON_CGI = UnityToTSDK.GiveDonner,
    U2TMSG_REQUEST_QUEUE_LIST = UnityToTSDK.ReqRankList,
    U2TMSG_REQUEST_ACCOUNT_ISGIVEDONNER_LIST = UnityToTSDK.ReqIsGivenDonner,
    U2TMSG_GIVE_DONER = UnityToTSDK.ReqPresentDonerForAsk,
}

public enum TSDKUnityToTSDKCmd
{
    ReqGetItemInfo = UnityToTSDK.ReqGetItemInfo,
    OnGetPersonalInfo = UnityToTSDK.ReqPersonalInfo,
    OnRequestGiveGiftOnTable = UnityToTSDK.ReqGiveGiftOnTable,
}

public enum UnityToTDR
{
    ReqFeedback = UnityToTSDK.SendFeedback,
}

public enum FriendErrorCode
{
    TSDK_GAME_FRIEND_SUCCESS = 0,
}

/// <summary>T2UFriendGenericNotify.notifyType; numbered here.</summary>
public enum FriendGenericNotify
{
    GN_FRIEND_REQ_NEW = 1,
    GN_FRIEND_REQ_ACCEPT = 2,
    GN_FRIEND_REQ_REFUSE = 3,
}

public enum QUERY_DATA_RESULT
{
    ROOM_CERTIFICATION_INVALID = 1,   // chosen; 0 is success
}

/// <summary>Both are compared with int fields, so they are constants, not an enum.</summary>
public static class Constant
{
    public const int MAX_FRIEND_NUM = 60;   // U2TIsGivenDonner.friendUin
    public const int TP_WX = 1;             // as TSDKPlatform
    public const int TP_QQ = 2;
    public const int TP_GUEST_ANDROID = 3;
    public const int TP_GUEST_IOS = 5;
}

public enum Result
{
    ERR_SUCC = 0,
}

public enum CharmLimitResult
{
    LimitNormal = 0,
    LimitUpReached = 1,
}

public enum UserType
{
    Ranking = 64,   // the client type this client reports elsewhere (0x40)
}
}

namespace TSDK
{
    /// <summary>Values of T2UMsgUserEnter.nAccountType; FriendGameUI tests a visitor as 3.</summary>
    public enum ENUM_ACCOUNT_TYPE
    {
        VISITOR = 3,
    }
}

namespace ValviDorCommon
{
    /// <summary>The "ret" of the exchange CGIs (StoreNew); 0 is success, the rest chosen here.</summary>
    public enum EXC_RET
    {
        EXC_RET_OK = 0,
        EXC_RET_INVALID_GOODS = 1,
        EXC_RET_MAX_LIMIT = 2,
        EXC_RET_NOT_FIND = 3,
        EXC_RET_BEAN_LIMIT = 4,
        EXC_RET_DIAMOND_LIMIT = 5,
        EXC_RET_INVALID_USER = 6,
        EXC_RET_ACCOUNT_INNORMAL = 7,
        EXC_RET_NOT_PERMIT = 8,
        EXC_RET_BASE_BEAN = 9,
    }
}

/// <summary>T2UOnEnterRoomFailedResult.resultID values; 0 is success, this one chosen here.</summary>
public enum EnterRoomResult
{
    BATTLECENTERROOMID_RELOGIN_ONTHISROOM = 1,
}

// Namespaces the network-side files import and use nothing from.
namespace PartyProtocol { }
namespace Http { }
namespace ValviDor.PBCSharp { }
namespace TSDKTypeDef { }
namespace TSDKUI { }
namespace GamePluginInterface { }
