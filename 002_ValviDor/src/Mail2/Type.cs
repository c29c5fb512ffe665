/*
 * Two mail kinds, a friend's mail or a system mail, numbered 0 and 1.
 */
namespace Mail2
{
    public enum Type
    {
        FriendMail,
        SystemMail,
    }
}
