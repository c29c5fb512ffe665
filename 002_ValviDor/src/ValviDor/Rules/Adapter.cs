using ValviDor.Model;

namespace ValviDor.Rules
{
    /// <summary>
    /// The Facade's checks on server card codes.
    /// </summary>
    public static class Adapter
    {
        public static class Tip
        {
            public static class Deal
            {
                /// <summary>
                /// One flag per hand card: true when the card must follow lead (see
                /// Facade.Deal.Tip.Force).
                /// </summary>
                public static bool[] Force(int[] lead, int[] hand, byte trumpShape, byte trumpNumber)
                {
                    var flags = new bool[hand.Length];
                    foreach (int i in Facade.Forced(ToUpCards(lead), ToUpCards(hand), trumpShape, trumpNumber)) flags[i] = true;
                    return flags;
                }
            }
        }

        /// <summary>
        /// One UpCard per code, in order (zero codes included, as empty cards).
        /// </summary>
        internal static UpCard[] ToUpCards(int[] codes)
        {
            var cards = new UpCard[codes == null ? 0 : codes.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = new UpCard { m_Shape = (byte)((codes[i] >> 4) & 0x0F), m_Number = (byte)(codes[i] & 0x0F) };
            }
            return cards;
        }
    }
}
