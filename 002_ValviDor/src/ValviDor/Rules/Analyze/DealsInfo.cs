namespace ValviDor.Rules.Analyze
{
    /// <summary>
    /// Kind of one play. Error (0) is an empty or malformed play, or one that cannot be
    /// classified.
    /// </summary>
    public enum DealType
    {
        Error = 0,
        Single = 1,
        Pair = 2,
        /// <summary>Linked pairs (a tractor).</summary>
        Deal_TwoPairs = 3,
        /// <summary>More than one pattern: a throw, or a follow made of several patterns.</summary>
        Deal_Shuairpai = 4,
        ShuaiPai = Deal_Shuairpai,
    }

    /// <summary>
    /// One play of a trick. Surpassing is the leader-relative index of the play it took the trick
    /// from, or -1 when it took nothing; IsKill marks a trump play taking a plain lead, IsReKill a
    /// trump play taking the trick from an earlier kill.
    /// </summary>
    public class DealInfo
    {
        public int Surpassing = -1;
        public bool IsKill;
        public bool IsReKill;
        public DealType Type;
    }

    /// <summary>
    /// The plays of a trick so far, leader first.
    /// </summary>
    public class DealsInfo
    {
        public DealInfo[] Deal;
    }
}
