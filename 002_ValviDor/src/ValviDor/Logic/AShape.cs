namespace ValviDor.Logic
{
    /// <summary>
    /// Abstract suit of a card: its own suit, or Trump for jokers, trump-rank cards and the trump
    /// suit. A trump suit given as None (0) or Trump (5) means no suit is trump.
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
