/*
 * Declares an empty GameFriend class with no fields or methods.
 */
namespace ValviDor.Friend
{
    public class GameFriend
    {
    }
}
