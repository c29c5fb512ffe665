namespace TSDK
{
    /// <summary>Account type of a player at the table; FriendGameUI tests nAccountType != 3 for guests.</summary>
    public enum ENUM_ACCOUNT_TYPE
    {
        VISITOR = 3,
    }
}
