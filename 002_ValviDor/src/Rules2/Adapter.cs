using System.Collections.Generic;
using ValviDor.Rules;
using ValviDor.Rules.Common;

namespace Rules2
{
    /// <summary>
    /// Hand checks for the table on top of ValviDor.Rules.Facade. Results that are cards are the
    /// hand's own objects, so callers can raise or grey them.
    /// </summary>
    public static class Adapter
    {
        public static class UnableToChoose
        {
            /// <summary>
            /// Codes of the hand cards that may not follow lead (one entry per card). When the
            /// forced cards fill the lead, every other card; else, when the led suit has more cards
            /// than the lead, every card outside it; else none.
            /// </summary>
            public static int[] Int(int[] hand, int[] lead, byte trumpShape, byte trumpNumber)
            {
                ValviDor.Model.UpCard[] h = ValviDor.Rules.Adapter.ToUpCards(hand), l = ValviDor.Rules.Adapter.ToUpCards(lead);
                AShape shape = Facade.Info.Shape(l, trumpShape, trumpNumber);
                if (shape == AShape.None) return new int[0];
                List<int> forced = Facade.Forced(l, h, trumpShape, trumpNumber);
                int inSuit = GetCardsByShape.UpCard(h, (int)shape, trumpShape, trumpNumber).Length;
                var result = new List<int>();
                for (int i = 0; i < hand.Length; i++)
                {
                    bool other = Facade.ShapeOf(h[i], trumpShape, trumpNumber) != shape;
                    if (forced.Count == lead.Length ? !forced.Contains(i) : inSuit > lead.Length && other)
                    {
                        result.Add(hand[i]);
                    }
                }
                return result.ToArray();
            }
        }

        public static class GetCardsByShape
        {
            /// <summary>
            /// The hand's cards of one kind: 0 is trump, 1 to 4 the plain suits.
            /// </summary>
            public static ValviDor.Model.UpCard[] UpCard(ValviDor.Model.UpCard[] hand, int kind, byte trumpShape, byte trumpNumber)
            {
                AShape shape = kind == 0 ? AShape.Trump : (AShape)kind;
                return System.Array.FindAll(hand, c => Facade.ShapeOf(c, trumpShape, trumpNumber) == shape);
            }
        }

        public static class FiveCrossReturn
        {
            /// <summary>
            /// Sets of count cards to hand back in the five-trump cross, cycled by the reelect
            /// button: one per plain suit, made of that suit's lowest cards and topped up with the
            /// lowest other plain cards, then trumps. Cards received in the cross (shown face down)
            /// are left out. Null when the hand can't make one set.
            /// </summary>
            public static ValviDor.Model.UpCard[][] UpCard(ValviDor.Model.UpCard[] hand, int count, byte trumpShape, byte trumpNumber)
            {
                var own = new List<ValviDor.Model.UpCard>();
                foreach (var c in hand)
                {
                    if (!c.isBackCard) own.Add(c);
                }
                if (own.Count < count) return null;
                // Lowest first: plain cards before trumps, then by rank.
                own.Sort((a, b) => Order(a, trumpShape, trumpNumber).CompareTo(Order(b, trumpShape, trumpNumber)));
                var sets = new List<ValviDor.Model.UpCard[]>();
                for (int kind = 1; kind <= 4; kind++)
                {
                    AShape shape = (AShape)kind;
                    var set = own.FindAll(c => Facade.ShapeOf(c, trumpShape, trumpNumber) == shape);
                    if (set.Count == 0) continue;
                    if (set.Count > count) set.RemoveRange(count, set.Count - count);
                    for (int i = 0; set.Count < count; i++)
                    {
                        if (!set.Contains(own[i])) set.Add(own[i]);
                    }
                    sets.Add(set.ToArray());
                }
                if (sets.Count == 0) sets.Add(own.GetRange(0, count).ToArray());
                return sets.ToArray();
            }

            private static int Order(ValviDor.Model.UpCard c, byte trumpShape, byte trumpNumber)
            {
                int kind;
                int rank = ValviDor.Logic.Card.Rank(c.m_Shape, c.m_Number, trumpShape, trumpNumber, out kind);
                return (kind == 0 ? 100 : 0) + rank;
            }
        }
    }
}
