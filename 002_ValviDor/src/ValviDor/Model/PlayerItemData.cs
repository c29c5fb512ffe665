/*
 * PlayerItemData is a player's record whose only constructor copies every field from another
 * instance, so a null argument throws. CPlayerComm wraps one record with three flags: whether a
 * user is present, whether the player has started, and whether the player is offline. Reset and
 * InitData clear the flags but never create m_PlayerItem, so it must be assigned before the uin,
 * seat or gender accessors are used.
 */
using ValviDor;

namespace ValviDor.Model
{
    public class PlayerItemData
    {
        public uint uin; //QQUin
        public short shPlayerID; //PlayerID
        public string nickname;
        public byte gender; //性别
        public short seatid; //椅子ID(担叫位置)
        public long score; //得分

        public uint ID;
        public long Money; //余额
        public ushort Status; //状态
        public uint dDouDou;
        public byte WinRate; //胜率百分比
        public byte EscRate; //逃率百分比
        public byte ucPosition; //职位
        public uint iRank;
        public uint MatchMoney;
        public uint MatchRank;
        public int juleScore;
        public int juleWinRate;

        /// <summary>
        /// Declaring only this constructor leaves no parameterless one, so each instance is built
        /// from an existing PlayerItemData.
        /// </summary>
        public PlayerItemData(PlayerItemData tData)
        {
            this.uin = tData.uin;
            this.shPlayerID = tData.shPlayerID;
            this.nickname = tData.nickname;
            this.gender = tData.gender;
            this.seatid = tData.seatid;
            this.score = tData.score;
            this.ID = tData.ID;
            this.Money = tData.Money;
            this.Status = tData.Status;
            this.dDouDou = tData.dDouDou;
            this.WinRate = tData.WinRate;
            this.EscRate = tData.EscRate;
            this.ucPosition = tData.ucPosition;
            this.iRank = tData.iRank;
            this.MatchMoney = tData.MatchMoney;
            this.MatchRank = tData.MatchRank;
            this.juleScore = tData.juleScore;
            this.juleWinRate = tData.juleWinRate;
        }
    }

    public class CPlayerComm
    {
        public PlayerItemData m_PlayerItem;

        /// <summary>
        /// The flags start false and are cleared again by InitData on every Reset.
        /// </summary>
        protected bool m_bHaveUser = false;
        protected bool m_bStartFlag = false;
        protected bool m_bOffLine = false;


        public CPlayerComm()
        {
            Reset();
        }

        public void Reset()
        {
            InitData();
            // InitData has already cleared the start flag; this call clears it again through the
            // setter.
            SetStartFlag(false);
        }

        private void SetUin(uint uin) { this.m_PlayerItem.uin = uin; }
        public uint GetUin() { return this.m_PlayerItem.uin; }

        public void SetSeatID(short aSeatID) { this.m_PlayerItem.seatid = aSeatID; }
        public short GetSeatID() { return this.m_PlayerItem.seatid; }

        public bool IsStarted()
        {
            return m_bStartFlag;
        }

        public void SetStartFlag(bool bValue)
        {
            m_bStartFlag = bValue;
        }

        public bool IsOffLine()
        {
            return m_bOffLine;
        }

        public void SetOffLine(bool bValue)
        {
            m_bOffLine = bValue;
        }

        public bool GetHaveUser()
        {
            return m_bHaveUser;
        }

        public void setHaveUser(bool bhave)
        {
            m_bHaveUser = bhave;
        }

        public void LoadHeadIcon()
        {

        }

        public void InitData()
        {
            m_bHaveUser = false;
            m_bStartFlag = false;
            m_bOffLine = false;
        }

        public bool IsMale()
        {
            // 'M', 'm' or 1 counts as male, and 'F', 'f' or 2 as female. Any other value,
            // including 0, also returns true.
            if (m_PlayerItem.gender == 'M' || m_PlayerItem.gender == 'm' || m_PlayerItem.gender == 1)
            {
                return true;
            }
            else if (m_PlayerItem.gender == 'F' || m_PlayerItem.gender == 'f' || m_PlayerItem.gender == 2)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
