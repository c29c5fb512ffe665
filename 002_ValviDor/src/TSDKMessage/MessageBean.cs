/*
 * Declares value types whose fields mirror fixed native message layouts, so that a block of bytes
 * can be marshaled into them field by field. Most carry StructLayout with Pack = 1, so fields
 * follow each other in declaration order with no padding. A few have no attribute and take the
 * default sequential struct layout. Text and lists are fixed-size inline arrays (ByValArray), and
 * nested struct arrays embed their children inline. A parent's byte size is therefore its header
 * plus slot count times child size, and field order and types are the whole contract.
 */
using System.Runtime.InteropServices;
using System;

namespace TSDKMessage
{

/////////////////////////////////2017.11
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgFriendPreferenceSetReceiveRequest
{
    /// <summary>
    /// Pack = 1 keeps the two Int32 fields at offsets 0 and 4, 8 bytes in all; reordering or
    /// retyping a field shifts every later offset and breaks the match with the native layout.
    /// </summary>
    public int actionResult;
    public int	value;	//无含义
};

/// <summary>
/// Same 8-byte layout as the set struct above, so the same bytes read into either type, though they
/// stay distinct types.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgFriendPreferenceGetReceiveRequest
{
    public int actionResult;
    public int	value;	//无含义
};

/////////礼物相关 questId  [19-23]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgResponseGiveGiftOnTable
{
    public int result;	// 当前没有意义
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgNotifyGiveGiftOnTable
{
    /// <summary>
    /// Seven packed 4-byte fields, 28 bytes; the source and target delta/result pairs are four flat
    /// fields rather than a nested struct, so their order has to match exactly.
    /// </summary>
    public UInt32 sourceUin;    //SrcPlayerUin
    public UInt32 targetUin;    //DstPlayerUin
    public Int32  itemId;       //记录道具ID  effect/player.g_baseEffType/const.xml  1.bomb，2.Pie
    public Int32  sourceCharmDelta;//记录魅力变化值  sourceUin
    public Int32  sourceCharmResult; //记录当前魅力值  sourceUin
    public Int32  targetCharmDelta; //记录魅力变化值  targetUin
    public Int32  targetCharmResult;//记录当前魅力值  targetUin
};
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgNotifyGiveGiftOnRank
{
    /// <summary>
    /// result comes before the charm fields, so this 12-byte message shares only field names with
    /// the table notification above: sourceCharmDelta sits at offset 4 here and at offset 8 there.
    /// </summary>
    public Int32 result;			//0 成功
    public Int32  sourceCharmDelta;//记录魅力变化值  sourceUin
    public Int32  sourceCharmResult; //记录当前魅力值  sourceUin
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgResponseItemInfos
{
    public int result;
    public UInt32 uin;
    public int count;
    /// <summary>
    /// Embeds 24 item structs inline; each T2UMsgResponseItemInfo is six Int32s (24 bytes), so the
    /// array is 576 bytes and the whole message 12 + 576 = 588. The managed array receives all 24
    /// slots whatever count holds, so a reader has to bound its loop by count and by 24.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)] //GOODS_INFO_VEC_MAX
    public T2UMsgResponseItemInfo[] infos;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgResponseItemInfo
{
    /// <summary>
    /// Laid out inline inside T2UMsgResponseItemInfos, so adding or resizing a field here changes
    /// the stride of that array and every offset after it.
    /// </summary>
    public int seq; //此物品在背包内的编号
    public int iD;
    public int count;//有数量的物品才会有，否则无意义
    public int buyTime;     //无意义
    public int startTime;	//无意义
    public int validTime;	//if无意义， 0,else 物品失效时间在线时间（uin登录时重置） 
};

//////////////////////////////////////////////////////////////

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgDownloadConfig
{
	/// <summary>
	/// The ushort puts szFileName at offset 2 with no padding; the name is a raw 128-byte buffer,
	/// so its encoding and terminator are left to whatever reads it.
	/// </summary>
	public ushort shStuffID;
	[MarshalAs (UnmanagedType.ByValArray,SizeConst =128)]				    
	public Byte[] szFileName;							  	//文件名	
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgDownloadConfigFinished {
    /// <summary>
    /// A name copied from this 256-byte buffer into szFileName of the download request above has to
    /// fit in 128 bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public Byte[] fileName;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgFeedbackResult
{
    public Int32 code;
    /// <summary>
    /// code comes first, then 2048 content bytes, 2052 bytes in all.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] szContent;
};

/// <summary>
/// No StructLayout attribute: a C# struct still lays out sequentially by default but with default
/// packing; with one Int16 field the size is 2 either way, as with the other single-field structs
/// below.
/// </summary>
public struct T2UMsgNotifyClientExe
{
    public Int16 result;
};

public struct T2UMsgSetLoginUin
{
    public UInt32 loginUin;
};

public struct T2UReconnectMainsvr
{
    public Int32 iStatus;
};

public struct T2UUserReadyListResult
{
    public Int32 result;
};

/////////////////////////////////2017.10
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgAskForBean
{
    /// <summary>
    /// Sequence follows result here and in the two bean structs below, so all three share the same
    /// 8-byte layout.
    /// </summary>
    public Int32 result;
    public Int32 Sequence;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgIgnoreBean
{
    public Int32 result;
    public Int32 Sequence;		//add 12-15
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgPresentBean
{
    public Int32 result;
    public Int32 Sequence;		//add 12-15
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgQueryBeanList
{
    public Int32 result;
    public Int32 Sequence;		//add 12-15
    /// <summary>
    /// Three Int16 counters after the two Int32s put FriendList at offset 14, unaligned for a uint,
    /// which Pack = 1 permits; the struct is 14 + 30 × 4 + 2 = 136 bytes.
    /// </summary>
    public Int16 MaxPresentTime;
    public Int16 CurLeftPresentTime;
    public Int16 FriendNumber;

    /// <summary>
    /// The marshaled array has 30 elements whatever FriendNumber holds; nothing in the type ties
    /// that Int16 to the array length, so a reader has to bound it by 30.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public uint[] FriendList;

    public Int16 PresentDonerCount;//当天领取道具数量,服务端登录时重置
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgDonnerInfo
{
    public uint uin;		//玩家Uin
    public Int32 canGive;	//恭喜发财，大吉大利----有此消息代表赠送礼物成功，所赠送的道具存放在背包中。
};

/////////////////////////////////2017.09
public struct T2UMsgGetMailNum
{
	public UInt16 msgNum;			//未读信件数量
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgMailInfo
{
    /// <summary>
    /// The header of result, LeftNum, uin and msgNum takes 14 bytes; each T2UMsgSMailMsg is 4 + 7 ×
    /// 2048 = 14340 bytes, so 60 slots make the struct 14 + 860400 = 860414 bytes, and reading it
    /// into managed code creates 420 byte arrays.
    /// </summary>
    public Int32 result;
    public Int32 LeftNum;
    public UInt32 uin;					//玩家类背包用到
    public UInt16 msgNum;
    /// <summary>
    /// msgNum is an unsigned 16-bit count kept apart from the fixed 60 slots; the type does not
    /// limit it to 60.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]//MAX_MAIL
    public T2UMsgSMailMsg[] msg;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgSMailMsg
{
    /// <summary>
    /// Each text field here is a 2048-byte inline buffer with no length field, so where the text
    /// ends inside a buffer has to be found from its contents.
    /// </summary>
    public Int32 msgID;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] sketch;               //强制截断     原2000
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
	public Byte[] uin;						
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] nickName;     //原先50
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] msgContext;           //原先1024
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] time;             //原先30
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] btnCgiURL;			//原先128
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
    public Byte[] rewardInfo;
};

public struct T2UMsgMailReaded
{
    /// <summary>
    /// Without a MarshalAs attribute a Boolean field marshals as a 4-byte BOOL, unlike the fields
    /// marked UnmanagedType.I1 elsewhere in this file, which take 1 byte.
    /// </summary>
    public Boolean mailReaded;
};
/////////////////////////////////2017.08
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgSelfInfo
{
	/// <summary>
	/// The buffers start at offsets 4, 516, 532 and 596 (4 + 512, + 16, + 64), 1620 bytes in all.
	/// </summary>
	public Int32 code;					// = 0 表示请求成功, !=0 表示失败

	[MarshalAs (UnmanagedType.ByValArray,SizeConst=512)]				    
	public Byte[] openid;							// 用户OpenID
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=16)]				  	
	public Byte[] gender;							// 用户性别：0（未知），1（男），2（女） 不为""时才有值
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=64)]				   
	public Byte[] nickName;							// 用户昵称，需要utf8编码，需要对nickname转base64格式进行传输(可以不填，填写了-》群排行排序有提高)
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=1024)]				   
	public Byte[] qqpicture;						// 用户头像URL，必须填写，否则验证无法通过	
};

/////////////////////////////////2017.07
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UResponseCgi
{
	/// <summary>
	/// result, serverTime, serverTimeLength and data sit at offsets 0, 4, 36 and 40, 1064 bytes in
	/// all; the mail variant below differs only in its 2048-byte data buffer.
	/// </summary>
	public Int32 result;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public byte[] serverTime;
	public Int32 serverTimeLength;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
	public Byte[] data;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UResponseMailCgi
{
	public Int32 result;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public byte[] serverTime;
	public Int32 serverTimeLength;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
	public Byte[] data;
};


// SDK Data 
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgSafeSDKData
{
	/// <summary>
	/// The length comes after the 10240-byte buffer, at offset 10240; it is a plain Int32 that the
	/// type does not bound to 10240.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10240)]
	public Byte[] data;
	public Int32 dataLength;
};

// User Enter
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgUserEnter
{
	/// <summary>
	/// Packed size is 365 bytes: 16 for the two 32-bit ids and four Int16, 64 nick bytes, 2 + 256
	/// for the URL length and buffer, 16 for the two Int64 values, 3 single bytes and 8 for the two
	/// trailing 32-bit fields. That size is the stride of userItem in T2UMsgUserList.
	/// </summary>
	public Int32 playerId;
	public UInt32 playerUin;			// 玩家Uin to Server
	public Int16 playerStatus;			// 登录状态
	public Int16 tableId;				// 桌子号
	public Int16 seatId;				// 玩家ID
	/// <summary>
	/// nNickLen is a signed Int16 ahead of a 64-byte buffer; nothing in the type keeps it within 0
	/// to 64, so a reader has to clamp it before slicing Nick.
	/// </summary>
	public Int16 nNickLen;				// Nick的长度
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=64)]				    // Nick名字(gb2312)
	public Byte[] Nick;
	public Int16 nHeadUrlLen;			// HeadUrl的长度
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=256)]				   
	public Byte[] HeadUrl;				// 头像URL
	public Int64 llMoney;				// 账户余额
	public Int64 llscore;				// 积分
	public Byte gender;					// 性别。1为男，2为女, 0未知	
	/// <summary>
	/// UnmanagedType.I1 makes each Boolean a single byte, so gender, isVip and isSVip take three
	/// consecutive bytes at offsets 354 to 356.
	/// </summary>
	[MarshalAs(UnmanagedType.I1)] public Boolean isVip;                  // 是否QQ会员（为true时成立）
	[MarshalAs(UnmanagedType.I1)] public Boolean isSVip;                 // 是否超级QQ会员（为true时成立）
	public UInt32 nAccountType;       // 0：q账号 1：微信账号 2：等类型
	public Int32 nClientType;        //  1：高保真vip，2：QQ,3: 微信
};

/**
  @brief 退出请求
 */
[StructLayout(LayoutKind.Sequential)]
public struct T2UMsgUserExit
{
  /// <summary>
  /// Sequential layout with no Pack value uses default packing; two Int32 fields give 8 bytes
  /// without padding either way.
  /// </summary>
  public Int32 playerID;			// 这个结构在返回时如果为0, 则表示你自己退出
  public Int32 nSeatId;
};

/**
  @brief 提前离开房间
 */
[StructLayout(LayoutKind.Sequential)]
public struct T2UMsgUserLeaveRoom
{
  public Int32 playerID;			// 这个结构在返回时如果为0, 则表示你自己离开房间
  public Int32 nSeatId;
};

/**
  @brief 用户准备
 */
public struct T2UMsgUserReady
{
  public Int32 playerId;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgQueryMoney
{
  /// <summary>
  /// The I1 Boolean takes one byte, so money starts at offset 1 and the struct is 9 bytes; natural
  /// alignment would push the Int64 to offset 8.
  /// </summary>
  [MarshalAs(UnmanagedType.I1)] public Boolean success;  // T2U_GET_CHIP_AMOUNT_RETURN0_***  2101
  public Int64 money;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgChangeMoney
{
  /// <summary>
  /// Offsets are 0, 4, 6 and 8 for the first four fields, then 10 and 18 for the two Int64 values,
  /// 26 bytes in all.
  /// </summary>
  public Int32	playerId;
  public Int16	tableId;
  public Int16	seatId;
  public Int16	moneyChgReason;
  public Int64	moneyChangeValue;
  public Int64	moneyCurValue;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgDailyMissionInfo
{
  /// <summary>
  /// Two Int16 then day at offset 4, 8 bytes.
  /// </summary>
  public Int16 resultID;
  public Int16 missionStatus;
  public Int32 day;

};

/// <summary>
/// Holds managed string references instead of fixed byte buffers and has no layout attribute, so it
/// does not mirror an inline native block; marshaling would turn each string into a pointer.
/// </summary>
public struct T2UMsgFMailMsg {//引用U3D中已定义结构的值进行初始化		
	public Int32	MsgID;		// 消息ID
	public Int32	MsgType;	// 消息类型	1、求赠，2、赠送，3、求帮助 4、援助 5、通知6、赠送礼物 7、接受礼物
	public Int32	MsgState;	// 消息状态 是否已读		// 消息状态 是否已经处理
	
    public string Sketch; //摘要
	public string SketchURL;

	public string Uin;
	public string NickName; //昵称
	public string NickNameURL;

	public string MsgContext; //内容
	public string MsgContextURL;

	public string Time; //时间
	public string Button; //按钮
	public string ButtonURL;
}


/////////////////////////////////2017.03
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgUserList
{
	/// <summary>
	/// userItem marshals as four inline 365-byte entries, 1460 bytes after the 4-byte playerNum;
	/// playerNum is not checked against the array, so a reader has to bound it by four.
	/// </summary>
	public Int32	 playerNum;					// Player number	[0,4]
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=4)]				  	// GAME_TALBE_MAX_PLAYER_NUM
	public T2UMsgUserEnter[] userItem;
};

// On Chat
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UOnChat
{
	/// <summary>
	/// Five Int16 fields put TalkText at offset 10, 266 bytes in all; talktextLen is signed and is
	/// not bounded by the 256-byte buffer in the type.
	/// </summary>
	public Int16	tableId;				// 桌子号
	public Int16	playerId;				// 玩家号
	public Int16	type;					// 聊天类型
	public Int16	talkId;					// 聊天ID
	public Int16	talktextLen;				// 字符串长度
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=256)]				  	// 最大聊天长度
	public Byte[] TalkText;
};

public struct T2UOnSitDownResult
{
	public Int32	dwResultID;				
};


[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgNotifyBeanDiamond
{
    /// <summary>
    /// An Int64 then an Int32 gives 12 bytes packed, where default alignment would pad to 16.
    /// </summary>
    public Int64 beanNumber;//呼啦豆
    public Int32 diamondNumber;	//钻石
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UNotifyLogoutReason
{
    public Int32 nResultID;
    public Int32 nReason;
};

/**
  @brief 请求错包信息。
 */
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UOnEnterRoomFailedResult
{
  /// <summary>
  /// resultID is unsigned here, while most result codes in this file are signed.
  /// </summary>
  public UInt32 resultID;
  public Int32 sceneId;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgRedDot
{
	/// <summary>
	/// The 2-byte flag puts sKey at offset 2 and websKey at 258; both keys are fixed 256-byte
	/// buffers with no length field.
	/// </summary>
	public Int16 show_red_dot;
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=256)]				   
	public Byte[] sKey;							// 短key值
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=256)]				   
	public Byte[] websKey;						//长key值
};

/// <summary>
/// No Pack value, but five Int32 fields leave no padding, so the size is 20 bytes under either
/// packing.
/// </summary>
public struct T2UMsgOnlineNumber
{
    public Int32 sceneID;
    public Int32 onlineNum;
    public Int32 lowLimit;
    public Int32 upLimit;
    public Int32 scoreToMoney;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UResRollText
{
	/// <summary>
	/// Two Int16 and the 128-byte string put nMarqueeListLen at offset 132 and the list at 134; the
	/// list has 16 inline slots regardless of nMarqueeListLen.
	/// </summary>
	public Int16	nResultID;			// 结果ID 成功：T2U_ROLLTEXT_RET_SUCCESS
	public Int16	nResultStrLen;		// 字符串长度
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=128)]				    // ROLL_TEXT_START_LEN_MAX
	public Byte[] szResultStr;			// 字符串
	public Int16	nMarqueeListLen;		// 跑马灯列表长度
	[MarshalAs (UnmanagedType.ByValArray,SizeConst=16)]				    // ROLL_TEXT_CONTENTLIST_NUM
	public RollItemInfo[] astMarqueeList;	// 跑马灯列表
};	
/// <summary>
///    REMARK: TDR_DEF START
///    ERRORLEVEL: 0
///    VERSION: 2
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TDateSvrInfoDef
{
	/// unsigned int
	private uint dwSvrID;
	
	/// unsigned int
	private uint dwRoomID;
	
	/// unsigned int
	private uint dwExpireTime;
	
	/// unsigned int
	private uint dwSceneID;
};	

/// <summary>
///    TARGET PLATFORM: ALL
///    CODE GENERATED: 2015-04-21 13:40:11
///    RELEASE VERSION: 0.01
///    TDR VERSION: 502
///    REMARK: auto generate ext header, do not modify.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UResponseQuickgame
{
	/// Byte
	public Byte bIsLocked;
	
	/// Int
	public Int32 iResultID;
	
	/// unsigned int
	public UInt32 dwSceneID;
	
	/// short
	public Int16 nSvrID;
	
	/// short
	public Int16 nRoomID;
	
	/// short
	public Int16 nOnline;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgFriendPlayerExData
{
    /// <summary>
    /// 22 + 2 + 232 + 2 + 251 = 509 bytes, with the two Int16 lengths at offsets 22 and 256.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public Byte[] szabyIdent;//自定义头像
    public Int16 shNickLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 232)]
    public Byte[] szNick;
    public Int16 shAlbumUrlLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 251)]
    public Byte[] szAlbumUrl;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgRelationRankInfo
{
    /// <summary>
    /// With Pack = 1 the Int16 result is followed directly by unUin at offset 2, not 4. The ten
    /// leading fields take 38 bytes; each T2UMsgRankInfo is 4 + 4 + 4 + 2 + 40 + 509 = 563 bytes,
    /// so 60 slots take 33780 and nReserver lands at offset 33818, 33822 bytes in all.
    /// </summary>
    public Int16 shResultID;// 成功:T2U_RELATION_RANK_RET_SUCCESS。失败单步排查问题
    public UInt32 unUin;//发起请求的玩家
    public Int32 nAccountType;
    public Int32 nGameID;
    public Int32 nRankID;//榜单前N名
    public Int32 nMyRank;//玩家自己的排名
    public Int32 nAllFriendsCount;//好友总数
    public Int32 nRankingStart; //返回榜单起始位置
    public Int32 nRankingEnd;//返回榜单结束位置
    public Int32 nNodeNum;//返回榜单列表数量
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] // MAX_FRIEND_RANK_NODE
    public T2UMsgRankInfo[] rankInfos;
    public Int32 nReserver;//向总后台提供请求透传
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgRankInfo
{
    public Int32 nRankIndex;// 名次
    public uint unUin;// 用户Uin
    public uint nValue;	// 对应游戏中的榜单数据
    public Int16 shOpenIDLen;// 用户openID长度, 仅在wq账户类型中使用，其他登陆态情况下为0
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)] // MAX_OPENID_LENGTH
    public Byte[] szOpenID;// 用户openID,仅在wq账户类型中使用，其他登陆态情况下为空
    /// <summary>
    /// Embeds the whole 509-byte T2UMsgFriendPlayerExData inline, so its size counts in every entry
    /// of rankInfos.
    /// </summary>
    public T2UMsgFriendPlayerExData playerExData;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgResponseFetchRelationChain
{
    /// <summary>
    /// Each T2UMsgResponseFetchRelationInfo is 572 bytes, so the 31 slots take 17732 and the
    /// message 17740 bytes; count is a separate Int32 that the type does not limit to 31.
    /// </summary>
    public Int32 result;
    public Int32 count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)] // MAX_RELATION_IDS
    public T2UMsgResponseFetchRelationInfo[] items;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgFriendGenericNotify
{
    public Int32 actionType;// 当前对网关来说无意义，透传
    public uint uin;// 当前对网关来说无意义，透传
    public Int32 accountType;// 1,qq账号, 2,wechat账号
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgRankingListExtended
{
    /// <summary>
    /// items is 60 inline entries of 606 bytes, 36360 bytes, so the four trailing Int32 fields sit
    /// at offsets 36368 to 36380; the score ranking struct below has the identical layout.
    /// </summary>
    public Int32 result;
    public Int32 count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] // MAX_RANK_LIST_COUNT
    public T2UMsgRankingItemExtended[] items;

    public Int32 nNodeNum;//返回榜单列表数量
    public Int32 nMyRank;//玩家自己的排名
    public Int32 nRankingStart; //返回榜单起始位置
    public Int32 nRankingEnd;//返回榜单结束位置
};
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgRankingItemExtended
{
    /// <summary>
    /// Each text buffer is followed by its Int32 length, except szabyIndent, which has none; the
    /// fixed sizes add up to 606 bytes per item.
    /// </summary>
    public uint uin;
    public Int32 accountType;

    public Int32 isGameFriend;// 暂时未用

    public Int32 rank;
    public Int32 rankValue;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] // NICKNAME_MAX_ROWS
    public Byte[] nickname;

    public Int32 nicknameLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] // MAX_URL_LENGTH
    public Byte[] avatarUrl;
    public Int32 avatarUrlLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)] // localIdentifier
    public Byte[] szabyIndent;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)] // MAX_OPENID_LENGTH
    public Byte[] openId;// // 只有wx下有效
    public Int32 openIdLen;// 长度
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgResponseFetchRelationInfo
{
    /// <summary>
    /// Buffers and lengths alternate: nickname at 8, its length at 264, avatarUrl at 268, its
    /// length at 524, openId at 528 and openIdLen at 568, 572 bytes in all.
    /// </summary>
    public uint uin;
    public Int32 accountType;// 账户类型, 1为qq帐号, 2为微信帐号
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] // NICKNAME_MAX_ROWS1
    public Byte[] nickname;// wx账户下为, 微信昵称, QQ账户下为空
    public Int32 nicknameLen;// 长度
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] // MAX_URL_LENGTH
    public Byte[] avatarUrl;// wx账户下为, 微信头像, QQ账户下为空
    public Int32 avatarUrlLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)] // MAX_OPENID_LENGTH
    public Byte[] openId;
    public Int32 openIdLen;// 长度
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgScoreRankingListExtended
{
    /// <summary>
    /// Same field order and sizes as T2UMsgRankingListExtended, so the same bytes marshal into
    /// either type.
    /// </summary>
    public Int32 result;
    public Int32 count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)] // MAX_RANK_LIST_COUNT
    public T2UMsgRankingItemExtended[] items;

    public Int32 nNodeNum;//返回榜单列表数量
    public Int32 nMyRank;//玩家自己的排名
    public Int32 nRankingStart; //返回榜单起始位置
    public Int32 nRankingEnd;//返回榜单结束位置
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgQQVipStatus {
    /// <summary>
    /// I1 makes each Boolean one byte, so the struct is 2 bytes; without it each would be a 4-byte
    /// BOOL.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public Boolean isQQVip;                  // 是否QQ会员（为true时成立）
    [MarshalAs(UnmanagedType.I1)] 
    public Boolean isSuperVip;                 // 是否超级QQ会员（为true时成立）
};				  							

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgPersonalInfo
{
    public UInt32 uin;

    /// <summary>
    /// Single is a 4-byte float; fields run uin 0, credit 4, winrate 12, title_raw 16, and the six
    /// Int32 counters from offset 1040, 1064 bytes in all.
    /// </summary>
    public Int64 credit;			// 玩家头衔积分
    public Single winrate;			// 玩家胜率
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public Byte[] title_raw;		// 玩家头衔
    public Int32 game_count;			// 游戏总局数
    public Int32 relationship;        // 两玩家在游戏中的关系 0:不认识 1:好友 2:黑名单
    public Int32 Charm;				//魅力值
    public Int32 CharmToday;			//当天获取魅力
    public Int32 CharmLevel;			//当前魅力等级
    public Int32 AddCharmLimit;		//获赞限制值
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgMissionStatus
{
    /// <summary>
    /// Four Int16 and a UInt16 take 10 bytes, then four Int64 and 32 reserved bytes, 74 bytes per
    /// entry; countValueNum is separate from the fixed four slots of countValue.
    /// </summary>
    public Int16 gameID;
    public Int16 missionID;
    public Int16 missionStatus;
    public Int16 periodFinishCount;// 意义取决与任务配置文件的定义，目前的意义是解锁进度值
    public UInt16 countValueNum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public Int64[] countValue;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public Byte[] reserved;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgMissionStatusMgr
{
    /// <summary>
    /// Header offsets are resultID 0, uin 2, transparent 6, gameID 10, sceneID 12,
    /// missionClientType 16 and missionNum 20; the 128 entries of 74 bytes run from 22 to 9494.
    /// </summary>
    public Int16 resultID;
    public uint uin;
    public Int32 transparent;
    public Int16 gameID;
    public uint sceneID;
    public Int32 missionClientType;// T2U_CLIENT_MISSION_TYPE_***
    public UInt16 missionNum;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] // T2U_MAX_MISSION_REPORT_NUM
    public T2UMsgMissionStatus[] missionStatus;//T2U_MAX_MISSION_REPORT_NUM
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgGameMsg
{
    /// <summary>
    /// The length precedes a 32768-byte body, 32772 bytes in all; the type does not bound
    /// nMessageLen, so a reader has to check it against 32768 before slicing.
    /// </summary>
    public Int32 nMessageLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32768)]//最大支持32768byte
    public Byte[] byMessageBody;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMissionProgress
{
    /// <summary>
    /// 4 + 6 × 2 + 8 = 24 bytes, with the Int64 at offset 16.
    /// </summary>
    public uint m_uiUin;
    public Int16 m_shGameID;
    public Int16 m_shMissionID;
    public Int16 m_shMissionStatus;
    public Int16 m_shPeriodFinishCount;
    public Int16 m_shConditionID;
    public Int16 m_shConditionIdx;
    public Int64 m_i64ConditionValue;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMissions
{
    public short result;		///< 结果 成功:　T2U_MISSION_RET_SUCCESS
    /// <summary>
    /// transparentLen is a signed Int16 ahead of a 256-byte buffer; uin starts at offset 260 and
    /// missionInfo, 60 inline slots, at 280.
    /// </summary>
    public short transparentLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public Byte[] transparent;		///< 透传业务数据
    public uint uin;		///< 查询用户id
    public Int32 accountType;
    public Int32 gameID;
    public Int32 confVersion;		///< 返回配置表版本
    public Int32 missionNum;		///< 返回的任务个数
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]//T2U_MISSION_NODE_MAX
    public T2UMissionInfo[] missionInfo;	///< 当前任务节点状态 T2U_MISSION_NODE_MAX	
    public Int32	reserver;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgEnterRoom
{
    /// <summary>
    /// nRoomID is the only 2-byte field, so each field after it sits at offset 10 + 4n; the struct
    /// is 34 bytes.
    /// </summary>
    public UInt32 dwResultID;
    public UInt32 dwRecommendSceneID;
    public Int16 nRoomID;
    public UInt32 iRoomTableNum;//房间桌子数
    public UInt32 iRoomPlayerNum;//梦享点场信息
    public UInt32 iRoomTicket;    	
    public UInt32 iPlayerID;
    public UInt32 iTriggerPresentBeans;    //用于安全sdk上报

    public Int32 isInGame;// 判断重新进入房间时用户是否需要重新加入游戏
};

public struct T2UMsgFinishDailyMission
{		
    public Int16 result;
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgLuckyWheelStatus
{
    /// <summary>
    /// Five Int32, 20 bytes; the result struct below has six, 24 bytes.
    /// </summary>
    public Int32	iRet;
    public Int32	iSucLoginDay;	//登录天数
    public Int32	iTodayCount;		//当天抽奖次数
    public Int32	iConfigID;		//配置ID
    public Int32	iFreeCount;		//免费抽奖值
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UMsgLuckyWheelResult
{
    public Int32	iRet;
    public Int32	iLuckyRewardIndex;	//Lucky轮序号
    public Int32    iLoginRewardIndex;	//Login轮序号
    public Int32	iExRewardReason;	//需配合弹出窗口增加的奖励类型
    public Int32	iExRewardNum;  //默认1
    public Int32    iExLoginRewardNum;	//豆豆成就类数据
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgRelief
{
    /// <summary>
    /// The text buffer comes first and msgType follows at offset 1024, 1026 bytes in all.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public Byte[] ResultStr; //字符串   2kb-2  现在是1024
    public Int16 msgType;
};

#region 20160301---新增
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UNetworkChange
{
	public Int32	currentApn;	
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct T2UNetworkPingTime
{
	public Int32	status;
	public UInt32	time;	
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgWhiteListPath
{
    /// <summary>
    /// Length sits before a fixed 1024-byte buffer; the update struct below has the same 1028-byte
    /// shape.
    /// </summary>
    public Int32 Length;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public Byte[] Path;
};

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T2UMsgWhiteListUpdate
{
    public Int32 Length;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
    public Byte[] LocalAddr;
};

public struct T2UMsgPunishInfo
{
    public Int32 expiredTime;
};
#endregion

#region 20160421qqmail消息
public struct T2UMsgMessageChange
{
    public Int16 messageType;
};
#endregion
}
