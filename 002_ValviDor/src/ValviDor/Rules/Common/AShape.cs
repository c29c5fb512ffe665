namespace ValviDor.Rules.Common
{
    /// <summary>
    /// Abstract suit of a card or a play: the four plain suits, or trump (jokers, the trump rank
    /// and the trump suit). None is an empty or mixed play. Same values as ValviDor.Logic.AShape.
    /// </summary>
    public enum AShape
    {
        None = 0,
        Spade = 1,
        Heart = 2,
        Club = 3,
        Diamond = 4,
        Trump = 5,
    }
}
