/// <summary>
/// Holds one player's seat and profile data. The constructor sets player id, status, table and both
/// seat ids to -1, zeroes uin, gender, money, score, VIP flags and account and client types, and
/// sets the nickname to "-". The nested enum records how the player's info was added: NONE, from a
/// user list, or on a user entering.
/// </summary>
public class PlayerDataVO
{
    public int playerId;
    public uint playerUin;
    public int playerStatus;
    public int tableId;
    public int seatId;
    public int localSeatId;
    public string nickString;
    public byte genderbyte;
    public string avatarUrl;
    public long money;
    public long score;
    public bool isvip;
    public bool issvip;
    public uint nAccountType;
    public int nClientType;
    public AddUserInfoType addUserInfoType;

    public PlayerDataVO()
    {
        this.playerId = -1;
        this.playerUin = 0;
        this.playerStatus = -1;
        this.tableId = -1;
        this.seatId = -1;
        this.localSeatId = -1;
        this.nickString = "-";
        this.genderbyte = 0;
        this.avatarUrl = string.Empty;
        this.money = 0;
        this.score = 0;
        this.isvip = false;
        this.issvip = false;
        this.nAccountType = 0;
        this.nClientType = 0;
        this.addUserInfoType = AddUserInfoType.NONE;
    }

    //已添加过玩家信息的方式
    public enum AddUserInfoType
    {
        NONE, USER_LIST, USER_ENTER
    }
}
