/*
 * Numbering starts at 1, so an action of 0 matches no member.
 */
namespace ValviDor.Friend
{
    /// <summary>
    /// 好友操作（U2TMsgFriendAction.action 的取值）
    /// </summary>
    public enum Action
    {
        Add = 1,
        Accept = 2,
        Decline = 3,
        Remove = 4,
    }
}
