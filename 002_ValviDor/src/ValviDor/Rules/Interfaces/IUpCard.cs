namespace ValviDor.Rules.Interfaces
{
    /// <summary>
    /// What the rules engine reads and writes on a card of the hand: its face, and the two flags
    /// the table shows (raised, greyed out).
    /// </summary>
    public interface IUpCard
    {
        byte m_Shape { get; set; }
        byte m_Number { get; set; }
        bool bSelect { get; set; }
        bool Disabled { get; set; }
    }
}
