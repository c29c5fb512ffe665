/*
 * Declares an empty class with no members beyond a parameterless constructor.
 */
namespace ValviDor.UpMsg
{
    public class BaseGameInfoCSMsg
    {
        public BaseGameInfoCSMsg()
        {
        }
    }
}
