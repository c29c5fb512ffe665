/*
 * Each frame, Update pulls every queued native message, and Dispatch decodes its bytes into the
 * struct type recorded at registration and calls the caller's handler, or else the fallback
 * installed in Awake. After that, timed registrations past their deadline are dropped and their
 * timeout callbacks run. Outgoing calls build a U2T struct and pass it to OnTSDKMessage, which
 * marshals it and takes the code from its first four bytes. The registry is keyed by reply code
 * alone, so two pending requests expecting the same code share one slot. Replies are only
 * dispatched from Update, so a handler registered in the same call that sends its request is in
 * place before the reply is handled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using TSDKMessage;
using ValviDor.Model;

/// <summary>
/// The bridge to the native TSDK library. Messages go down as (cmdId, struct bytes) and come up
/// the same way; the bytes are the Pack=1 layouts of the TSDKMessage structs. The registry holds
/// one handler per code: registering a code again replaces its handler. Codes that nothing has
/// registered fall to the wrapper's own handlers, which keep LocalStorage up to date.
/// </summary>
public class TSDKWrapper : MonoBehaviour
{
    /// <summary>
    /// len is the raw payload length from the native side, which may be smaller than the struct,
    /// because missing bytes decode as zero.
    /// </summary>
    public delegate void TSDKHandler<T>(int len, T msg);

    /// <summary>
    /// This is one registration: Dispatch decodes the payload with type and calls handle, which
    /// casts the boxed struct back to the handler's T; once and deadline decide when the entry is
    /// removed.
    /// </summary>
    class Entry
    {
        public Type type;                   // null for a payload-less handler
        public Action<int, object> handle;
        /// <summary>
        /// When true, Dispatch removes the entry as the first matching message arrives, before
        /// calling it.
        /// </summary>
        public bool once;
        public float deadline = -1;         // Time.time; -1 when there is no limit
        public Action onTimeout;
    }

    static TSDKWrapper instance;
    /// <summary>
    /// The counter is bumped before it is read, so the first NextUniqueID is 1.
    /// </summary>
    static int uniqueID;

    readonly Dictionary<TSDKToUnity, Entry> handlers = new Dictionary<TSDKToUnity, Entry>();
    /// <summary>
    /// These fallback handlers are set up in Awake and have no once flag or deadline, so Update and
    /// Dispatch never remove them.
    /// </summary>
    readonly Dictionary<TSDKToUnity, Entry> ownHandlers = new Dictionary<TSDKToUnity, Entry>();

    public static TSDKWrapper Instance
    {
        get
        {
            // Unity's null check also treats a destroyed wrapper as absent, so a new GameObject
            // and wrapper are made then.
            if (instance == null)
            {
                GameObject go = new GameObject("TSDKWrapper");
                // This keeps the wrapper and both registries alive across the LoadLevel calls made
                // by Logout and by the handler from PrepareLoginHandler.
                DontDestroyOnLoad(go);
                // AddComponent runs Awake at once, so the own handlers exist before the first
                // Update.
                instance = go.AddComponent<TSDKWrapper>();
            }
            return instance;
        }
    }

    public static int NextUniqueID
    {
        get { return ++uniqueID; }
    }

    /// <summary>
    /// UTF-8 text of a zero-padded buffer, from start up to the first zero byte.
    /// </summary>
    public static string GetString(byte[] buf, int start = 0)
    {
        if (buf == null || start >= buf.Length) return string.Empty;
        int end = Array.IndexOf(buf, (byte)0, start);
        // With no zero byte, the text runs to the end; for the bytes 0x41 0x42 0x00 0x43 and start
        // 0, end is 2 and two bytes are decoded.
        if (end < 0) end = buf.Length;
        return Encoding.UTF8.GetString(buf, start, end - start);
    }

    /// <summary>
    /// Exactly size bytes: the encoded text, cut or zero-padded, as ByValArray fields need.
    /// </summary>
    public static byte[] GetBytes(string s, int size, Encoding encoding = null)
    {
        // Null or empty text yields size zero bytes, and longer text is cut: "abc" with size 2
        // gives 0x61 0x62. A cut can fall inside a multi-byte UTF-8 character.
        byte[] result = new byte[size];
        if (!string.IsNullOrEmpty(s))
        {
            byte[] text = (encoding ?? Encoding.UTF8).GetBytes(s);
            Array.Copy(text, result, Math.Min(text.Length, size));
        }
        return result;
    }

    #region Marshalling

    internal static byte[] ToBytes(object msg)
    {
        // The size comes from the runtime type of the boxed struct, so a Pack=1 layout gives its
        // exact wire size.
        int size = Marshal.SizeOf(msg.GetType());
        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            byte[] zero = new byte[size];
            // The fresh unmanaged block is zeroed so that no leftover memory can reach the
            // returned bytes.
            Marshal.Copy(zero, 0, ptr, size);
            // false is passed because the block holds no earlier structure whose references would
            // need freeing.
            Marshal.StructureToPtr(msg, ptr, false);
            byte[] bytes = new byte[size];
            Marshal.Copy(ptr, bytes, 0, size);
            return bytes;
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    /// <summary>
    /// A shorter payload leaves the rest of the struct zero, as a native buffer of the full size.
    /// </summary>
    internal static object FromBytes(Type type, byte[] bytes)
    {
        int size = Marshal.SizeOf(type);
        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.Copy(new byte[size], 0, ptr, size);
            // At most size bytes are copied: a 16-byte struct fed 8 bytes keeps its last 8 bytes
            // zero, and a 20-byte payload is cut to 16.
            Marshal.Copy(bytes, 0, ptr, Math.Min(size, bytes.Length));
            // PtrToStructure builds a fresh boxed struct, with new arrays for each ByValArray
            // field.
            return Marshal.PtrToStructure(ptr, type);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }
    }

    #endregion

    #region Registry

    /// <summary>
    /// Sends a U2T message; its first field (cmdId or cmd) is the code.
    /// </summary>
    public void OnTSDKMessage<T>(T msg) where T : struct
    {
        byte[] bytes = ToBytes(msg);
        // The code is the first 4 bytes read back as an int, so every struct sent must start with
        // its 4-byte code; with cmdId = 5 the native side gets code 5. A struct under 4 bytes
        // makes BitConverter throw.
        TSDKNative.Native.Send(BitConverter.ToInt32(bytes, 0), bytes);
    }

    public void RegisterMessageHandler<T>(TSDKToUnity code, bool once, TSDKHandler<T> handler)
    {
        // typeof(T) is stored so that Dispatch decodes the payload into T before the cast.
        handlers[code] = new Entry { type = typeof(T), handle = (len, msg) => handler(len, (T)msg), once = once };
    }

    public void RegisterMessageHandler(TSDKToUnity code, bool once, Action handler)
    {
        // No type is stored, so Dispatch skips decoding and the payload is not passed on.
        handlers[code] = new Entry { handle = (len, msg) => handler(), once = once };
    }

    /// <summary>
    /// A one-shot handler; if no reply comes within seconds, it is dropped and onTimeout runs.
    /// </summary>
    public void RegisterMessageHandlerWithTimeLimit<T>(TSDKToUnity code, TSDKHandler<T> handler, Action onTimeout, int seconds)
    {
        // The deadline is in Time.time, which is scaled game time. An entry registered at 12.5
        // with 10 seconds expires on the first Update with Time.time at or past 22.5. A reply
        // before then removes it as a once entry, so onTimeout does not run.
        handlers[code] = new Entry
        {
            type = typeof(T),
            handle = (len, msg) => handler(len, (T)msg),
            once = true,
            deadline = Time.time + seconds,
            onTimeout = onTimeout
        };
    }

    public void UnRegisterMessageHandler(TSDKToUnity code)
    {
        // Removing a code that is absent does nothing; afterwards that code reaches the own
        // handler, if Awake installed one.
        handlers.Remove(code);
    }

    void Own<T>(TSDKToUnity code, TSDKHandler<T> handler)
    {
        // This overwrites any earlier own handler for the code, but caller registrations in
        // handlers still take precedence over it.
        ownHandlers[code] = new Entry { type = typeof(T), handle = (len, msg) => handler(len, (T)msg) };
    }

    void Update()
    {
        int cmd;
        byte[] bytes;
        // Every queued message is drained this frame before the expiry check, so a reply received
        // in the frame its deadline passes is still dispatched.
        while (TSDKNative.Native.Receive(out cmd, out bytes))
        {
            Dispatch((TSDKToUnity)cmd, bytes);
        }

        // Expired codes are gathered first because removing from a Dictionary while enumerating it
        // throws; the list is only allocated when something has expired.
        List<TSDKToUnity> expired = null;
        foreach (var pair in handlers)
        {
            if (pair.Value.deadline >= 0 && Time.time >= pair.Value.deadline)
            {
                (expired = expired ?? new List<TSDKToUnity>()).Add(pair.Key);
            }
        }
        if (expired != null)
        {
            foreach (var code in expired)
            {
                Entry entry = handlers[code];
                // The entry is removed before onTimeout runs, so the callback may register the
                // code again without the new entry being dropped.
                handlers.Remove(code);
                Logger.Log("TSDK: no reply " + code + " in time");
                if (entry.onTimeout != null) entry.onTimeout();
            }
        }
    }

    void Dispatch(TSDKToUnity code, byte[] bytes)
    {
        Entry entry;
        // A caller's registration shadows the own handler: while a caller has RspQueryMoney
        // registered, that reply does not update LocalStorage.Coin.
        if (handlers.TryGetValue(code, out entry))
        {
            // Removed before the call, so the handler may register the code again.
            if (entry.once) handlers.Remove(code);
        }
        else if (!ownHandlers.TryGetValue(code, out entry))
        {
            Logger.Log("TSDK: no handler for " + code);
            return;
        }
        // len is the byte count received, not the struct size.
        entry.handle(bytes.Length, entry.type == null ? null : FromBytes(entry.type, bytes));
    }

    #endregion

    void Awake()
    {
        Own<T2UMsgSetLoginUin>(TSDKToUnity.NotifyLoginUin, (len, msg) => LocalStorage.Uin = msg.loginUin);
        Own<T2UMsgSelfInfo>(TSDKToUnity.RspPlayerSelfInfo, (len, msg) =>
        {
            // Only a zero code replaces the stored self info.
            if (msg.code == 0) LocalStorage.SelfInfo = msg;
        });
        Own<T2UMsgQueryMoney>(TSDKToUnity.RspQueryMoney, (len, msg) =>
        {
            if (msg.success) LocalStorage.Coin = msg.money;
        });
        Own<T2UMsgNotifyBeanDiamond>(TSDKToUnity.OnGetBeanAndDiamond, (len, msg) =>
        {
            LocalStorage.Coin = msg.beanNumber;
            LocalStorage.Diamond = msg.diamondNumber;
        });
        Own<T2UMsgQQVipStatus>(TSDKToUnity.QQVipReply, (len, msg) => LocalStorage.VipStatus = msg);
        Own<T2UNetworkChange>(TSDKToUnity.NotifyNetworkChange, (len, msg) => LocalStorage.CurrentApn = msg.currentApn);
        Own<T2UNetworkPingTime>(TSDKToUnity.NotifyNetworkPingTime, (len, msg) => LocalStorage.networkDelayTime = msg.time);
        Own<T2UMsgPunishInfo>(TSDKToUnity.RspPunish, (len, msg) =>
        {
            LocalStorage.PunishExpiredTime = Helper.TimestampToDateTime(msg.expiredTime);
        });
        Own<T2UMsgMissionStatusMgr>(TSDKToUnity.OnNotifyTutorialMissionStatus, (len, msg) =>
        {
            for (int i = 0; i < msg.missionNum; i++)
            {
                T2UMsgMissionStatus status = msg.missionStatus[i];
                // Only mission 81 is kept, and every other status in the list is skipped.
                if (status.missionID != 81) continue;
                LocalStorage.M81Stat = status.missionStatus;
                // This takes the first count value, or 0 when the mission has none.
                LocalStorage.GameAmount = status.countValueNum > 0 ? (int)status.countValue[0] : 0;
            }
            // Unity's boolean test is false when no such popup exists in the scene, and nothing is
            // refreshed then.
            var entry = FindObjectOfType<Lobby.Tutorial.EntryPopupController>();
            if (entry) entry.GetMissionStatus();
        });
    }

    #region Login and session

    /// <summary>
    /// For a sign-in made on the login screen itself (CtLogin): when the game hall reports the
    /// login done, Loading takes over as after an Apollo sign-in.
    /// </summary>
    public void PrepareLoginHandler()
    {
        // This is a once handler: after Loading is loaded it is gone, and a later RspGameLoginEnd
        // goes to any other registration.
        RegisterMessageHandler(TSDKToUnity.RspGameLoginEnd, true, () => Application.LoadLevel("Loading"));
    }

    public void ResetTSDK(bool needNotifyServer)
    {
        OnTSDKMessage(new U2TMsgReset { cmdId = (int)UnityToTSDK.ReSet, needNotifyServer = needNotifyServer });
        OtherMsgCenter.Instance.Destory();
    }

    public void Logout(bool needNotifyServer)
    {
        // The reset goes to TSDK first, then the Apollo account logs out, stored state is cleared
        // and the Login scene loads. The wrapper survives that load, and its registrations with
        // it.
        ResetTSDK(needNotifyServer);
        Apollo.IApollo.Instance.GetAccountService().Logout();
        LocalStorage.Reset();
        Application.LoadLevel("Login");
    }

    public void registerWhitelistUpdate()
    {
        // This is not once, so each whitelist update overwrites LogCfgPath.
        RegisterMessageHandler<T2UMsgWhiteListUpdate>(TSDKToUnity.OnNotifyWhiteListUpdate, false, (len, msg) =>
        {
            LocalStorage.LogCfgPath = GetString(msg.LocalAddr);
        });
    }

    public void QueryWhitelistPath()
    {
        RegisterMessageHandler<T2UMsgWhiteListPath>(TSDKToUnity.NotifyWhiteListPath, true, (len, msg) =>
        {
            LocalStorage.PossibleLogCfgPath = GetString(msg.Path);
        });
        Send(UnityToTSDK.WhiteListPathQuery);
    }

    public void registerSysReliefBeans()
    {
        RegisterMessageHandler<T2UMsgRelief>(TSDKToUnity.NotifySysReliefBean, false, (len, msg) => LocalStorage.ReliefMsg = msg);
    }

    public void QueryQQVipStatus()
    {
        Send(UnityToTSDK.QQVipQuery);
    }

    public void QueryPlayerMoney(uint uin)
    {
        OnTSDKMessage(new U2TMsgQueryPlayerMoney { cmdId = (int)UnityToTSDK.QueryPlayerMoney, uin = uin });
    }

    /// <summary>
    /// Midas marketing info for the store: the diamonds to a unit of money, the first-purchase
    /// offer and the per-amount offers.
    /// </summary>
    public void RefreshMidasInfo()
    {
        // A null offer maps to null, so LocalStorage can hold null for the first purchase or for
        // entries of UtpMpInfo.
        Func<Midas.MidasPay.Offer, StoreMPInfo> info = o => o == null ? null : new StoreMPInfo
        {
            Num = o.Num, SendType = o.SendType, SendRate = o.SendRate, SendNum = o.SendNum, Only = o.Only, ExSend = o.ExSend
        };
        LocalStorage.ShopRate = Midas.MidasPay.Rate;
        LocalStorage.FirstMpInfo = info(Midas.MidasPay.FirstPurchase);
        LocalStorage.UtpMpInfo = Midas.MidasPay.Offers.ConvertAll(o => info(o));
        // The flag is set last, after the rate and both offer fields are stored.
        LocalStorage.IsRefreshMpInfo = true;
    }

    /// <summary>
    /// The broke-shop offer is customize-config 2. With request false the caller asks for it in
    /// its own config request, and only the reply is awaited here.
    /// </summary>
    public void RequestBrokeShopConfig(bool request)
    {
        const int brokeShopConfigID = 2;
        RegisterMessageHandler<T2UCustomizeConfig>(TSDKToUnity.OnNotifyBrokeShopConfig, true, (len, msg) =>
        {
            // A non-zero result leaves the stored config unchanged.
            if (msg.result != 0) return;
            for (int i = 0; i < msg.configNum; i++)
            {
                T2UCustomizeConfigContent content = msg.customizeConfigContents[i];
                // Other config IDs and empty contents are skipped; if several entries carry ID 2,
                // the last one parsed wins.
                if (content.iID != brokeShopConfigID || content.configLen <= 0) continue;
                var serializer = new XmlSerializer(typeof(BrokeShopConfig));
                var reader = new StringReader(Encoding.UTF8.GetString(content.configContent, 0, content.configLen));
                // configLen bytes of configContent are decoded as UTF-8, and XmlResolver null
                // stops the reader from loading external resources that the XML refers to.
                LocalStorage.LocalBrokeShopConfig = (BrokeShopConfig)serializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null }));
            }
        });
        if (request)
        {
            // There are ten ID slots with only the first set, and iConfigNum 1 marks how many are
            // in use.
            int[] ids = new int[10];
            ids[0] = brokeShopConfigID;
            OnTSDKMessage(new U2TMsgCustomizeConfig { cmdId = (int)UnityToTSDK.ReqCustomizeConfig, iConfigNum = 1, iConfigIDs = ids });
        }
    }

    #endregion

    #region Room and table

    void Send(UnityToTSDK code)
    {
        OnTSDKMessage(new U2TMsgCommon { cmdId = (int)code });
    }

    public void EnterInterrupt() { Send(UnityToTSDK.ReqEnterInterrupt); }
    public void LeaveInterrupt() { Send(UnityToTSDK.ReqLeaveInterrupt); }
    public void ReconnectMainsvr() { Send(UnityToTSDK.ReqReconnectMainsvr); }
    public void GameReady() { Send(UnityToTSDK.ReqReady); }
    public void LeaveRoom() { Send(UnityToTSDK.ReqLeaveRoom); }
    public void ChangeTable() { Send(UnityToTSDK.ReqChangeTable); }
    public void StandUpActive() { Send(UnityToTSDK.ReqStandUpActive); }

    public void UserSitDown(int seatId)
    {
        // The seat is cast to short, so an int outside that range wraps: 40000 becomes -25536.
        OnTSDKMessage(new U2TMsgUserSitDown { cmdId = (int)UnityToTSDK.ReqUserSitDown, seatId = (short)seatId });
    }

    /// <summary>
    /// Packs a game request (HuanLeGameSo, TDR) into the game-message body.
    /// </summary>
    public void SendGameMessage(int type, HuanLeGameSo.USJReqMsgTVValue value)
    {
        var req = new HuanLeGameSo.SoReqMsgTV();
        req.iType = type;
        req.stValue = value;
        byte[] body = new byte[1024];
        int used = 0;
        // pack writes into the 1024-byte body and sets used to the number of bytes written, which
        // is sent as msgBodyLen.
        var error = req.pack(ref body, body.Length, ref used, 0);
        if (error != ApolloTdr.TdrError.ErrorType.TDR_NO_ERROR)
        {
            Logger.Log("SendGameMessage: pack failed " + error);
            // On a pack error nothing is sent.
            return;
        }
        OnTSDKMessage(new U2TMsgGameMessage { cmdId = (int)UnityToTSDK.SendGameMessage, msgBodyLen = used, messageBody = body });
    }

    #endregion

    #region Missions

    public void PullAllMissions()
    {
        // The limit is 10 seconds; calling again before the reply replaces the pending entry and
        // restarts its deadline.
        RegisterMessageHandlerWithTimeLimit<T2UMissions>(TSDKToUnity.OnNotifyAllMissions,
            (len, msg) => MissionSystemController.Instance.NotifyAllMissions(msg),
            () => MissionSystemController.Instance.NotifyAllMissionsTimeout(), 10);
        OnTSDKMessage(new U2TMsgRequestMissionInfo { cmdId = (int)UnityToTSDK.ReqAllMissions });
    }

    public void QueryMissionStatus(int count, int[] missionIDs)
    {
        RegisterMessageHandlerWithTimeLimit<T2UMsgMissionStatusMgr>(TSDKToUnity.OnNotifyMissionStatus,
            (len, msg) => MissionSystemController.Instance.NotifyMissionStatus(msg),
            () => MissionSystemController.Instance.NotifyMissionStatusTimeout(), 10);
        SendMissionStatusRequest(0, count, missionIDs);
    }

    /// <summary>
    /// Same request as QueryMissionStatus; the transparent value 1 makes the reply come back as
    /// OnNotifyTutorialMissionStatus.
    /// </summary>
    public void QueryTutorialMissionStatus(int count, int[] missionIDs)
    {
        // Nothing is registered here, so the reply reaches the Awake handler for
        // OnNotifyTutorialMissionStatus unless a caller has registered that code.
        SendMissionStatusRequest(1, count, missionIDs);
    }

    void SendMissionStatusRequest(int transparent, int count, int[] missionIDs)
    {
        int[] ids = new int[64];
        // This copies min(count, 64) IDs: a count of 3 copies the first three and leaves 61 slots
        // zero. A count above missionIDs.Length, or below zero, makes Array.Copy throw.
        Array.Copy(missionIDs, ids, Math.Min(count, ids.Length));
        OnTSDKMessage(new U2TMsgRequestMissionStatus { cmdId = (int)UnityToTSDK.ReqMissionStatus, nTransparent = transparent, size = count, vecMissionID = ids });
    }

    public void AcceptMissionAward(int missionID, int missionType)
    {
        RegisterMessageHandlerWithTimeLimit<T2UMissionAward>(TSDKToUnity.OnNotifyMissionAward,
            (len, msg) => MissionSystemController.Instance.NotifyMissionAward(msg),
            () => MissionSystemController.Instance.NotifyMissionAwardTimeout(), 10);
        OnTSDKMessage(new U2TMsgRequestMissionAward { cmdId = (int)UnityToTSDK.ReqMissionAward, missionID = missionID, missionType = missionType });
    }

    public void RegisterMissionStatusSubject()
    {
        // The handler is persistent, so every progress broadcast reaches the controller until the
        // code is unregistered.
        RegisterMessageHandler<T2UMissionProgress>(TSDKToUnity.BroadcastMissionStatus, false,
            (len, msg) => MissionSystemController.Instance.NotifyMissionProgressUpdate(msg));
        Send(UnityToTSDK.RegisterMissionStatus);
    }

    public void ReportRookieGiveUp()
    {
        Send(UnityToTSDK.ReportTutorialHalfway);
    }

    #endregion

    #region Friends and private rooms

    public void PullOnlineFriends(int startIndex, int count)
    {
        // startIndex and count select a page, and the reply goes to whatever handler is registered
        // for its code.
        OnTSDKMessage(new U2TMsgRequestList { cmdId = (int)UnityToTSDK.ReqOnlineFriend, startIndex = startIndex, itemNumber = count });
    }

    public void GetFriendTogetherList(int startIndex, int count)
    {
        OnTSDKMessage(new U2TMsgRequestList { cmdId = (int)UnityToTSDK.ReqFriendTogetherList, startIndex = startIndex, itemNumber = count });
    }

    public void GetRankCompetitionInfoList(RankCompetitionInfoReq req)
    {
        // The request is sent as given, so req must carry its code in its first field.
        OnTSDKMessage(req);
    }

    public void InviteFriendToPlay(uint uin, int sceneId, int tipsIndex, short albumURLLen, byte[] albumURL)
    {
        // The album URL is cut or zero-padded to 254 bytes, and albumURLLen is passed on as the
        // caller gave it.
        OnTSDKMessage(new U2TMsgFriendInvite
        {
            cmdId = (int)UnityToTSDK.ReqFriendInvite,
            dwDestUin = uin,
            dwSceneID = sceneId,
            nTipsIndex = tipsIndex,
            m_shAlbumURLLen = albumURLLen,
            m_abAlbumURL = Fit(albumURL, 254)
        });
    }

    /// <summary>
    /// Asks for a private room by number and key. While the room server is down
    /// (LocalStorage.isSerConnect), the request waits in LocalStorage until it comes up.
    /// </summary>
    public void GetQueryDateInfo(string roomId, short roomIdLen, byte[] roomKey, short roomKeyLen)
    {
        // The request is stored in LocalStorage in both branches, so the newest one replaces any
        // that is waiting. roomId is UTF-8 encoded into 32 bytes, while roomIdLen is taken as
        // given.
        LocalStorage.queryDateInfo = new ReqQueryDateInfo
        {
            cmdId = (int)UnityToTSDK.ReqQueryDateInfo,
            nDateIDLen = roomIdLen,
            szDateID = GetBytes(roomId, 32),
            nDateKeyLen = roomKeyLen,
            szDateKey = Fit(roomKey, 256)
        };
        if (LocalStorage.isSerConnect)
        {
            OnTSDKMessage(LocalStorage.queryDateInfo);
        }
        else
        {
            // This only flags the wait; nothing is sent here.
            LocalStorage.isQueryDateWait = true;
        }
    }

    static byte[] Fit(byte[] bytes, int size)
    {
        byte[] result = new byte[size];
        // Null gives size zero bytes, and longer input is cut.
        if (bytes != null) Array.Copy(bytes, result, Math.Min(bytes.Length, size));
        return result;
    }

    #endregion
}
