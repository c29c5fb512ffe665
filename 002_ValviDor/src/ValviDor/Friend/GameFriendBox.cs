/*
 * Declares an empty GameFriendBox class with no fields or methods.
 */
namespace ValviDor.Friend
{
    public class GameFriendBox
    {
    }
}
