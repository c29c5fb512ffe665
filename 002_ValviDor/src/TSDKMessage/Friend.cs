/*
 * These are the byte layouts of messages passed to and from TSDK, with Pack = 1 so fields follow
 * each other with no padding bytes. Requests start with an int cmdId, and replies start with a
 * result or with their data. Text travels as a fixed-size byte array, usually next to a short
 * length field. Lists are fixed arrays of nested structs marshalled by value, with a count field
 * placed ahead of them. FriendInvitedDataInfo is the one struct without a marshalled layout: it
 * holds strings already decoded from a FriendInvitedDataDef.
 */
using System;
using System.Runtime.InteropServices;

namespace TSDKMessage
{
// Friend, private-room and gift messages. The callers fix the field names; where a caller copies
// a buffer into a fixed array (FriendGameUI: nick 232, avatar 254, date 30) that size is used.

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RankCompetitionInfoReq
{
    /// <summary>
    /// cmdId holds a UnityToTSDK code as an int, as in the other request structs.
    /// </summary>
    public int cmdId;
    public int rankId;
    public int startIndex;
    public int itemNumber;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReqQueryDateInfo
{
    public int cmdId;
    /// <summary>
    /// Offsets: cmdId 0–3, nDateIDLen 4–5, szDateID 6–37, nDateKeyLen 38–39, szDateKey 40–295, so
    /// the struct is 296 bytes.
    /// </summary>
    public short nDateIDLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] szDateID;
    public short nDateKeyLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] szDateKey;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CRspQueryDate
{
    public int nResultID;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UCreateRoomInfo
{
    public uint SceneId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] RoomId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] RoomKey;
    /// <summary>
    /// Here the key length follows both buffers, at offset 292, rather than preceding its buffer;
    /// field order must match the native layout exactly.
    /// </summary>
    public short RoomKeyLength;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UAppointmentKey
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] roomId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] roomKey;
    public short roomKeyLength;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PrivateRoomPlayerExData
{
    /// <summary>
    /// Each entry is 4 + 254 = 258 bytes.
    /// </summary>
    public int AccountType;   // 1 WeChat, 2 QQ, 3/5 guest (FriendPrivateRoom)
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
    public byte[] m_abAlbumURL;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PrivateRoomInfo
{
    public int dwSceneID;
    public short roomNumLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] szRoomNumber;
    public short privateKeyLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] szPrivateKey;
    public int nPlayerNum;
    public int nFriendNum;
    /// <summary>
    /// The four player entries take 4 × 258 = 1032 bytes, making PrivateRoomInfo 1336 bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public PrivateRoomPlayerExData[] PlayerExData;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CRspFetchDateList
{
    /// <summary>
    /// shResultID is a short, so with Pack = 1 nDateListTotal starts at offset 2, not 4.
    /// </summary>
    public short shResultID;
    public int nDateListTotal;
    public int nDateNumThisTime;
    /// <summary>
    /// There are 30 entries of 1336 bytes each, 40080 bytes after a 10-byte header.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public PrivateRoomInfo[] DateInfoEx;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FriendInvitedDataDef
{
    public uint dwUin;
    public int iAccountType;
    public uint dwSceneID;
    public short m_shNickLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 232)]
    public byte[] m_abNick;
    public short m_shAlbumURLLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
    public byte[] m_abAlbumURL;
    public short nDateIDLen;
    /// <summary>
    /// Unlike ReqQueryDateInfo, the 256-byte buffer here is the ID and the 32-byte one is the
    /// string, so sizes follow content, not field names.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] szDateID;     // the room key
    public short nDateStrLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] szDateStr;    // the room number
};

/// <summary>
/// An invitation as the lobby keeps it (LocalStorage.FriendInvaiteList), decoded from
/// FriendInvitedDataDef.
/// </summary>
public struct FriendInvitedDataInfo
{
    public uint dwUin;
    /// <summary>
    /// The account type is typed as TSDKPlatform; AccountType shares its numbering, so the raw int
    /// casts directly.
    /// </summary>
    public TSDKPlatform iAccountType;
    public uint dwSceneID;
    public short m_shNickLen;
    public short m_shAlbumURLLen;
    public string m_abNick;
    public string m_abAlbumURL;
    public short nDateIDLen;
    /// <summary>
    /// The room key stays as raw bytes, while the nick, avatar and room number are decoded to
    /// strings.
    /// </summary>
    public byte[] szDateID;
    public short nDateStrLen;
    public string szDateStr;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct OnlineFriendInfo
{
    public uint unUin;
    public int iAccountType;
    public int onlineState;
    public short m_shNickLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 232)]
    public byte[] nickName;
    public short m_shAlbumURLLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
    public byte[] AvatarURL;
    /// <summary>
    /// szDateStr has no length field of its own.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public byte[] szDateStr;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct COnlineFriendListRsp
{
    /// <summary>
    /// Each OnlineFriendInfo is 532 bytes, so the 30-entry array adds 15960 bytes after friendNum.
    /// </summary>
    public int friendNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public OnlineFriendInfo[] friendInfos;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UFriendAction
{
    public int result;
    public int action;
    public uint uin;
    public int accountType;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UFriendList
{
    public int result;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UFriendRequestItem
{
    public uint uin;
    public int accountType;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] nickname;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] avatarUrl;
    public uint requestTime;   // unix seconds
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UFriendRequestList
{
    public int result;
    public int requestCount;
    /// <summary>
    /// Each request item is 4 + 4 + 256 + 256 + 4 = 524 bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public T2UFriendRequestItem[] requests;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UFriendGenericNotify
{
    /// <summary>
    /// notifyType takes the FriendGenericNotify values: 1 for a new request, 2 for accepted, 3 for
    /// refused.
    /// </summary>
    public int notifyType;
    public uint uin;
    public int accountType;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] nickname;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UIsGivenDonner
{
    public int result;
    public int leftNum;
    public int nodeNum;
    /// <summary>
    /// The 60 entries match Constant.MAX_FRIEND_NUM.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
    public T2UMsgDonnerInfo[] donnerInfo;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UCustomizeConfigContent
{
    public int iID;
    public int configLen;
    /// <summary>
    /// Each config entry is 4 + 4 + 4096 = 4104 bytes, so ten of them with the two ints make 41048
    /// bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] configContent;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UCustomizeConfig
{
    public int result;
    public int configNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public T2UCustomizeConfigContent[] customizeConfigContents;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMissionInfo
{
    public int missionID;
    public int missionType;
    public short missionStat;   // 1 accepted, 2 doing, 3 can claim, 4 claimed, 5 expired, 6 (MissionSystemController)
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMissionAward
{
    public short resultID;
    /// <summary>
    /// The nested mission info is laid out inline: 10 bytes starting at offset 2, right after the
    /// short resultID.
    /// </summary>
    public T2UMissionInfo missionInfo;
    public short transparentLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] transparent;   // the mission id, little-endian
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RollItemInfo
{
    /// <summary>
    /// nTextLen precedes a 256-byte text buffer.
    /// </summary>
    public short nTextLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] szText;
};
}

namespace TSDKMessage
{
// Requests only TSDKWrapper builds (sit down, friend lists, invitations).

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct U2TMsgUserSitDown
{
    public int cmdId;
    /// <summary>
    /// seatId is a short, so the whole request is 6 bytes.
    /// </summary>
    public short seatId;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct U2TMsgRequestList
{
    public int cmdId;
    /// <summary>
    /// startIndex and itemNumber select one page of the list.
    /// </summary>
    public int startIndex;
    public int itemNumber;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct U2TMsgFriendInvite
{
    public int cmdId;
    public uint dwDestUin;
    /// <summary>
    /// dwSceneID is an int here but a uint in the replies; both take 4 bytes, so the layout is
    /// unaffected.
    /// </summary>
    public int dwSceneID;
    public int nTipsIndex;
    public short m_shAlbumURLLen;
    /// <summary>
    /// The avatar URL buffer has the same 254 bytes as in the friend and invitation replies.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 254)]
    public byte[] m_abAlbumURL;
};
}
