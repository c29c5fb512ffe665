/*
 * Keeps a listener for friend-invitation and room-server status messages from TSDKWrapper.
 * OnEnable registers three handlers and OnDisable unregisters them, while Start keeps the object
 * alive across scene loads. Connection messages update LocalStorage.isSerConnect, and a successful
 * one replays a queued query message if one is waiting. Each invitation is converted into a
 * FriendInvitedDataInfo, appended to LocalStorage.FriendInvaiteList, and reported to a
 * UIEventManager when one exists.
 */
using UnityEngine;
using TSDKMessage;
using ValviDor.Ranking;
using Apollo;

public class InviteFriendManager : MonoBehaviour
{

    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void OnDisable()
    {
        if (TSDKWrapper.Instance != null)
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.OnNotifyFriendInvitedData);

            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.OnNotifyFriendRoomSvrSucc);

            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.OnNotifyFriendRoomSvrFaild);

            Logger.Log("GetQueryDateInfo: LocalStorage.OnDisableOnDisa======bleOnDisableOnDisable");
        }
    }

    void OnEnable()
    {
        TSDKWrapper.Instance.RegisterMessageHandler<FriendInvitedDataDef>(TSDKToUnity.OnNotifyFriendInvitedData, false, OnreceiveFriendInvitedMsg);

        TSDKWrapper.Instance.RegisterMessageHandler<CRspQueryDate>(TSDKToUnity.OnNotifyFriendRoomSvrSucc, false, OnReceiveSerConnect);
        
        TSDKWrapper.Instance.RegisterMessageHandler<CRspQueryDate>(TSDKToUnity.OnNotifyFriendRoomSvrFaild, false, OnReceiveSerDisConnect);
    }

	private void OnReceiveSerConnect(int ILen, CRspQueryDate message)
	{
		LocalStorage.isSerConnect = true;
		Logger.Log("GetQueryDateInfo: LocalStorage.OnReceiveSerConnect=>{0}", LocalStorage.isSerConnect);

		// A query stored in LocalStorage.queryDateInfo while isQueryDateWait was set is passed to
		// OnTSDKMessage now; clearing the flag keeps it from being replayed on a later connect.
		if(LocalStorage.isQueryDateWait)
		{
				TSDKWrapper.Instance.OnTSDKMessage(LocalStorage.queryDateInfo);
			LocalStorage.isQueryDateWait = false;
		}
	}

	private void OnReceiveSerDisConnect(int ILen, CRspQueryDate message)
	{
		LocalStorage.isSerConnect = false;
        
		Logger.Log("GetQueryDateInfo: LocalStorage.OnReceiveSerDisConnect=>{0}", LocalStorage.isSerConnect);

	}

    private void OnreceiveFriendInvitedMsg(int ILen, FriendInvitedDataDef message)
    {
        Logger.Log("OnreceiveFriendInvitedMsg ===dwSceneID== >>{0}===={1}===={2}==={3}==={4}==={5}=={6}=={7}==={8}", message.dwSceneID, message.m_shNickLen, message.m_shAlbumURLLen,
                   TSDKWrapper.GetString(message.m_abNick),
                   TSDKWrapper.GetString(message.m_abAlbumURL),
                   message.nDateIDLen,
                   TSDKWrapper.GetString(message.szDateID),
                   message.nDateStrLen,
        TSDKWrapper.GetString(message.szDateStr));
        
        // Byte fields are decoded to strings, except szDateID, which is kept as received.
        FriendInvitedDataInfo info;
		info.dwUin = message.dwUin;
		info.iAccountType=TSDKPlatform.NotSpecified;

        info.dwSceneID = message.dwSceneID;
		info.m_shNickLen = message.m_shNickLen;
		info.m_shAlbumURLLen = message.m_shAlbumURLLen;
		info.m_abNick = TSDKWrapper.GetString(message.m_abNick);
		info.m_abAlbumURL = TSDKWrapper.GetString(message.m_abAlbumURL);
		info.nDateIDLen = message.nDateIDLen;
		info.szDateID = message.szDateID;		
        info.nDateStrLen = message.nDateStrLen;
        info.szDateStr = TSDKWrapper.GetString(message.szDateStr);

		// Account types 1 and 2 map to their own platform values and types 3 and 5 map to Guest;
		// any other value leaves NotSpecified.
		switch (message.iAccountType) 
		{
			case 1:
				info.iAccountType = TSDKPlatform.WeChat; 
				break;
			case 2: 
				info.iAccountType = TSDKPlatform.QQ; 
				break;
			case 3: // cloud of fire
			case 5: 
				info.iAccountType = TSDKPlatform.Guest; 
				break;
			default: 
				break;
		}

		// Same avatar URL shaping as the private room list: a trailing slash, then 100 for type 2
		// or 96 for type 1.
		if (!info.m_abAlbumURL.EndsWith("/")) 
		{
			info.m_abAlbumURL += '/';
		}

		if (info.iAccountType == TSDKPlatform.QQ) 
		{
			info.m_abAlbumURL += "100";
		} 
		else if (info.iAccountType == TSDKPlatform.WeChat) 
		{
			info.m_abAlbumURL += "96";
		}


        
        /* 好友邀请信息 */
        LocalStorage.FriendInvaiteList.Add(info);


        // Without an active UIEventManager, the invitation stays stored in the list and nothing is
        // notified.
        UIEventManager eventManager = FindObjectOfType<UIEventManager>();

        if (eventManager)
        {
            eventManager.OnreceiveFriendInvitedMsg();
        }
    }

}
