/*
 * Keeps the four seat records of the current table, indexed by local seat, so the local player
 * always sits in slot 1 and the others are rotated around it. Server user-enter and user-list
 * messages are copied into fresh PlayerDataVO records, and each stored record raises
 * UserEnterEvent; a full list also raises UserListEvent afterwards. Receiving the local player's
 * own entry wipes every slot first and sets mySeatId, which all later seat conversions depend on.
 * Slots whose playerUin is 0 count as empty for lookups and for the all-ready check. Destory drops
 * the shared instance, so the next Instance access builds a new, empty manager with no
 * subscribers.
 */
using System;
using System.Text;
using UnityEngine;

public class PlayerDataMgr
{
	public delegate void UserEnterHandler(PlayerDataVO m_playerData, bool isAllReady);
	public event UserEnterHandler UserEnterEvent;

	public delegate void UserListHandler();
	public event UserListHandler UserListEvent;
	
	public event Action<DataLayerMessage> OnDataLayerMessage;


	/// <summary>
	/// Slot count; the rotation in GetLocalSeatFrom also uses 4 directly, so both must change
	/// together.
	/// </summary>
	public const int MAX_PLAYERNUM = 4;

	/// <summary>
	/// Slot reserved for the local player: own entries are always written here and PlayerMe reads
	/// it.
	/// </summary>
	private const int myLocalSeatId = 1;

	private PlayerDataVO[] m_playerData;

	/// <summary>
	/// Server seat of the local player, -1 until its own enter or list entry arrives and again
	/// after Destory; GetLocalSeatFrom rotates other seats relative to it.
	/// </summary>
	private int mySeatId = -1;

	public int MySeatId
	{
		get{return mySeatId;}
	}

	/// <summary>
	/// True only when all four slots hold a nonzero playerUin; it checks occupancy, not
	/// playerStatus.
	/// </summary>
	public bool AllReady
	{
		get { return CheckAllPlayerReady();}
	}


	private static PlayerDataMgr m_instance = null;
	public static PlayerDataMgr Instance
	{
		get 
		{
			if(m_instance == null)
			{
				m_instance = new PlayerDataMgr();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Fills every slot with an empty record so slot reads do not meet a null element.
	/// </summary>
	private PlayerDataMgr()
	{
		Logger.Log("+++++PlayerDataMgr++++");
		m_playerData = new PlayerDataVO[MAX_PLAYERNUM];


		for (int i = 0; i < MAX_PLAYERNUM; i++ )
		{
			m_playerData[i] = new PlayerDataVO();
		}
	}

	//只负责数据
	public void AddUserEnterPlayer(TSDKMessage.T2UMsgUserEnter playerData)
	{
        // An entry for the local player clears all slots before storing, so the previous table's
        // players are dropped, and its server seat becomes mySeatId before any other seat is
        // converted.
        uint uin = LocalStorage.Uin;
        int localSeatId = -1;
        if (uin == playerData.playerUin)
        {
            ResetAllPlayerData();
            localSeatId = myLocalSeatId;
            mySeatId = playerData.seatId;
            LocalStorage.PlayerId = (uint)playerData.playerId;
        }
        else
        {
            localSeatId = GetLocalSeatFrom(playerData.seatId);                
        }

        PlayerDataVO playerDataVO = new PlayerDataVO();
        playerDataVO.playerId = playerData.playerId;
        playerDataVO.playerUin = playerData.playerUin;
        playerDataVO.playerStatus = playerData.playerStatus;
        playerDataVO.tableId = playerData.tableId;
        playerDataVO.seatId = playerData.seatId;

		// Guests see their own name as "V" followed by the uin instead of the nickname bytes from
		// the message.
		if(uin == playerData.playerUin && LoginManager.IsGuest)//游客登录且是自己
		{
			playerDataVO.nickString  = "V"+uin;
		}
		else
		{
			playerDataVO.nickString  = TSDKWrapper.GetString(playerData.Nick, 0);
		}
        playerDataVO.genderbyte = playerData.gender;
        playerDataVO.avatarUrl = TSDKWrapper.GetString(playerData.HeadUrl, 0);
        playerDataVO.money = playerData.llMoney;
        playerDataVO.isvip = playerData.isVip;
        playerDataVO.issvip = playerData.isSVip;
        playerDataVO.nAccountType = playerData.nAccountType;
        playerDataVO.nClientType = playerData.nClientType;
        playerDataVO.localSeatId = localSeatId;
		playerDataVO.score = playerData.llscore;
		playerDataVO.addUserInfoType = PlayerDataVO.AddUserInfoType.USER_ENTER;
        m_playerData[localSeatId] = playerDataVO;
		Logger.Log("Uin： "+playerDataVO.playerUin+ " playerDataVO.seatId:" + playerDataVO.seatId + " playerDataVO.localSeatId:" + playerDataVO.localSeatId);
		// Listeners get the new record together with the occupancy check made after storing it.
		if(UserEnterEvent!=null)
			UserEnterEvent(playerDataVO, AllReady);
	}

	//只负责数据
	public void AddUserListPlayer(TSDKMessage.T2UMsgUserList userList)
	{
        // A count of zero or less stores nothing and raises neither event.
        if (userList.playerNum <= 0)
        {
            return;
        }

		uint uin = LocalStorage.Uin;
		int localSeatId = -1;

		int startIndex = 0;
        
        // Finds the local player's position so the loop below handles that entry first: the reset
        // it triggers then cannot wipe records already stored, and mySeatId is set before the
        // other seats are rotated. If the local uin is absent, startIndex stays 0, nothing is
        // reset and the previous mySeatId is used.
        for(int i = 0; i < userList.playerNum; i++)
        {
            if (uin == userList.userItem[i].playerUin)
            {
                startIndex = i;
                break;
            }
        }

        // Visits each entry once, wrapping around: with 3 players and the local one at index 2,
        // index goes 2, 0, 1.
        for (int i = startIndex; i < startIndex + userList.playerNum; i++)
        {
            int index = i % userList.playerNum;
            if (uin == userList.userItem[index].playerUin)
            {
                ResetAllPlayerData();
                localSeatId = myLocalSeatId;
                mySeatId = userList.userItem[index].seatId;
                LocalStorage.PlayerId = (uint)userList.userItem[index].playerId;
            }
            else
            {
                localSeatId = GetLocalSeatFrom(userList.userItem[index].seatId);
            }

            PlayerDataVO playerDataVO = new PlayerDataVO();
            playerDataVO.playerId = userList.userItem[index].playerId;
            playerDataVO.playerUin = userList.userItem[index].playerUin;
            playerDataVO.playerStatus = userList.userItem[index].playerStatus;
            playerDataVO.tableId = userList.userItem[index].tableId;
            playerDataVO.seatId = userList.userItem[index].seatId;
            playerDataVO.nickString = TSDKWrapper.GetString(userList.userItem[index].Nick, 0);
            playerDataVO.genderbyte = userList.userItem[index].gender;
            playerDataVO.avatarUrl = TSDKWrapper.GetString(userList.userItem[index].HeadUrl, 0);
            playerDataVO.money = userList.userItem[index].llMoney;
            playerDataVO.isvip = userList.userItem[index].isVip;
            playerDataVO.issvip = userList.userItem[index].isSVip;
            playerDataVO.nAccountType = userList.userItem[index].nAccountType;
            playerDataVO.localSeatId = localSeatId;
            playerDataVO.score = userList.userItem[index].llscore;

			playerDataVO.addUserInfoType = PlayerDataVO.AddUserInfoType.USER_LIST;
            m_playerData[localSeatId] = playerDataVO;

			Logger.Log("Uin： "+playerDataVO.playerUin + " playerDataVO.seatId:" + playerDataVO.seatId + " playerDataVO.localSeatId:" + playerDataVO.localSeatId);

			// Fires per stored entry, so AllReady can be false for early entries of a full list
			// and true for the last.
			if(UserEnterEvent!=null)
				UserEnterEvent(playerDataVO, AllReady);
        }

		if(UserListEvent!=null)
			UserListEvent();
	}
	
	/// <summary>
	/// Rotates a server seat so the local player lands on slot 1. With mySeatId 2: seat 2 gives
	/// (2-2+4+1)%4 = 1, seat 3 gives 2, seat 0 gives 3, seat 1 gives 0. Results stay within 0 to 3
	/// for seats 0 to 3 once mySeatId is in that range.
	/// </summary>
	public int GetLocalSeatFrom(int seatId)
	{
        return (seatId - mySeatId + MAX_PLAYERNUM + myLocalSeatId) % 4;
    }

    /// <summary>
    /// Reads the server seat stored in the slot rather than reversing the rotation; localSeatID
    /// must be 0 to 3.
    /// </summary>
    public int GetServerSeatFrom(int localSeatID)
    {
        return m_playerData[localSeatID].seatId;
    }

    /// <summary>
    /// Returns the first slot holding this uin, or null; it reads the slots through Instance, so it
    /// sees the shared manager's data.
    /// </summary>
    public PlayerDataVO GetPlayerByUin(uint uin)
    {
		for (int i = 0; i != MAX_PLAYERNUM; ++i)
		{
			PlayerDataVO curPlayer = PlayerDataMgr.Instance.M_PlayerData[i];
			if (curPlayer.playerUin == uin)
			{
				return curPlayer;
			}
		}

		return null;
    }

    /// <summary>
    /// Null for an empty slot; an index outside 0 to 3 throws.
    /// </summary>
    public PlayerDataVO GetPlayerByLocalSeat(int localSeat)
    {
        if (m_playerData[localSeat].playerUin == 0)
        {
            return null;
        }
        return m_playerData[localSeat];
    }
	/// <summary>
	/// Matches the server seat but skips empty slots, so an empty record with a matching seatId is
	/// not returned.
	/// </summary>
	public PlayerDataVO GetPlayerBySeadId(int seatId)
	{
		for (int i = 0; i < MAX_PLAYERNUM; i++)
		{
			if(m_playerData[i].seatId == seatId && m_playerData[i].playerUin != 0)
			{
				return m_playerData[i];
			}
		}
		return null;
	}

    /// <summary>
    /// Updates only the first slot with this playerId and raises no event; an unknown id changes
    /// nothing.
    /// </summary>
    public void SetPlayerStatusByPlayerId(int playerId, ClientPlayerStatus playerStatus)
    {
        for (int i = 0; i < MAX_PLAYERNUM; i++)
        {
            if (m_playerData[i].playerId == playerId)
            {
                m_playerData[i].playerStatus = (short)playerStatus;
                break;
            }
        }
    }

    public void SetPlayerStatusByLocalSeatID(int localSeat, ClientPlayerStatus playerStatus)
    {
        m_playerData[localSeat].playerStatus = (short)playerStatus;
    }

    public bool CheckAllPlayerReady()
    {
        for (int i = 0; i < MAX_PLAYERNUM; i++)
        {
            PlayerDataVO playerData = m_playerData[i];
            if (playerData.playerUin == 0)
                return false;
        }
        return true;
    }

    public void ResetAllPlayerData()
    {
        for (int i = 0; i < MAX_PLAYERNUM; i++)
        {
            ResetPlayerDataByID(i);
        }
    }

    /// <summary>
    /// Out-of-range ids are ignored instead of throwing.
    /// </summary>
    public void ResetPlayerDataByID(int localSeatID)
    {
        if (localSeatID >= 0 && localSeatID < MAX_PLAYERNUM)
        {
            m_playerData[localSeatID] = new PlayerDataVO();
        }
    }

    /// <summary>
    /// Sets the money of every slot whose server seatId matches to the new current value, mirrors
    /// it into LocalStorage.Coin when the id is the local player's, then raises PlayerInfoChanged
    /// even when no slot matched.
    /// </summary>
    public void UpDatePlayerDataInfo(int playerId, short tableId, short seatId, short moneyChgReason, long moneyChangeValue, long moneyCurValue)
    {
        for (int i = 0; i < MAX_PLAYERNUM; i++)
        {
            if (m_playerData[i].seatId == seatId)
            {
                m_playerData[i].money = moneyCurValue;
            }
        }

        if (playerId == LocalStorage.PlayerId)
        {
            LocalStorage.Coin = moneyCurValue;
        }

        if (OnDataLayerMessage != null)
            OnDataLayerMessage(DataLayerMessage.PlayerInfoChanged);
    }

    /// <summary>
    /// The old object is left reset but detached; callers must go through Instance again to reach
    /// the new manager.
    /// </summary>
    public void Destory()
    {
        if (m_playerData != null)
        {
            ResetAllPlayerData();
        }
        mySeatId = -1;
        m_instance = null;        
    }

    public PlayerDataVO[] M_PlayerData
    {
        get { return m_playerData; }
    }

    /// <summary>
    /// Returns slot 1 even when it is empty, unlike GetPlayerByLocalSeat, which returns null there.
    /// </summary>
    public PlayerDataVO PlayerMe
    {
        get { return m_playerData[myLocalSeatId]; }
    }
}
