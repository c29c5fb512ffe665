namespace Olympic
{
    /// <summary>
    /// Sign-up fee of a series game. A struct, so a Volatile's Fee needs no allocation and its
    /// fields can be set in place.
    /// </summary>
    public struct Fee
    {
        public int DiamondNum;
        public int TicketNum;
        public int TicketID;
        public int BeanNum;
    }
}
