using System.Collections.Generic;
using ValviDor.Model;
using ValviDor.Rules.Analyze;
using ValviDor.Rules.Common;

namespace ValviDor.Rules
{
    /// <summary>
    /// Rule checks the table makes on the cards of a trick. Trump suit and rank are parameters
    /// (rank 14 stands for the ace); UpHint does the trick compare and the forced follow, and
    /// ValviDor.Logic.Shape the grouping into singles, pairs and tractors.
    /// </summary>
    public static class Facade
    {
        public static class Info
        {
            /// <summary>
            /// The abstract suit all the cards share, or None when they are empty or mixed.
            /// </summary>
            public static AShape Shape(UpCard[] cards, byte trumpShape, byte trumpNumber)
            {
                AShape shape = AShape.None;
                for (int i = 0; cards != null && i < cards.Length; i++)
                {
                    AShape s = ShapeOf(cards[i], trumpShape, trumpNumber);
                    if (i > 0 && s != shape) return AShape.None;
                    shape = s;
                }
                return shape;
            }

            public static bool Include(UpCard[] hand, byte trumpShape, byte trumpNumber, AShape shape)
            {
                for (int i = 0; hand != null && i < hand.Length; i++)
                {
                    if (ShapeOf(hand[i], trumpShape, trumpNumber) == shape) return true;
                }
                return false;
            }
        }

        public static class Deal
        {
            public static class Tip
            {
                /// <summary>
                /// Raises (bSelect) the hand's cards that must follow lead: all the cards of the led
                /// suit when they are no more than the lead, else the pairs in it when they are no
                /// more than the lead's pairs. count is how many were raised.
                /// </summary>
                public static bool Force(UpCard[] lead, UpCard[] hand, byte trumpShape, byte trumpNumber, out int count)
                {
                    List<int> forced = Forced(lead, hand, trumpShape, trumpNumber);
                    foreach (int i in forced) hand[i].bSelect = true;
                    count = forced.Count;
                    return count > 0;
                }
            }

            /// <summary>
            /// Kind of a lead: Error when empty or of mixed suits, a throw when it holds more than
            /// one pattern.
            /// </summary>
            public static DealType Type(UpCard[] lead, byte trumpShape, byte trumpNumber)
            {
                if (Info.Shape(lead, trumpShape, trumpNumber) == AShape.None) return DealType.Error;
                return TypeOf(lead, trumpShape, trumpNumber);
            }

            /// <summary>
            /// Kind of a follow: Error when its length differs from the lead's; a follow of mixed
            /// suits counts as several patterns.
            /// </summary>
            public static DealType Type(UpCard[] lead, UpCard[] follow, byte trumpShape, byte trumpNumber)
            {
                if (lead == null || follow == null || follow.Length == 0 || follow.Length != lead.Length) return DealType.Error;
                if (Info.Shape(follow, trumpShape, trumpNumber) == AShape.None) return DealType.Deal_Shuairpai;
                return TypeOf(follow, trumpShape, trumpNumber);
            }

            private static DealType TypeOf(UpCard[] cards, byte trumpShape, byte trumpNumber)
            {
                var patterns = new Logic.Shape(cards, trumpShape, Logic.Card.Level(trumpNumber)).Patterns;
                if (patterns.Count > 1) return DealType.Deal_Shuairpai;
                if (patterns[0].IsSingle()) return DealType.Single;
                return patterns[0].IsPair() ? DealType.Pair : DealType.Deal_TwoPairs;
            }
        }

        public static class Table
        {
            /// <summary>
            /// Walks the trick in play order (index 0 is the leader; it stops at the first play not
            /// yet made) and tells for each play whom it took the trick from and whether by a kill
            /// or a re-kill.
            /// </summary>
            public static DealsInfo Deals(int[][] plays, byte trumpShape, byte trumpNumber)
            {
                var hint = new UpHint();
                byte level = Logic.Card.Level(trumpNumber);
                var deals = new List<DealInfo>();
                UpCards lead = null, winner = null;
                int winnerIndex = 0;
                bool curr = false, ever = false, twice = false;
                for (int i = 0; plays != null && i < plays.Length && plays[i] != null && plays[i].Length > 0; i++)
                {
                    UpCards play = Logic.Facade.ToUpCards(plays[i]);
                    UpCard[] cards = play.m_Cards.ToArray();
                    var info = new DealInfo();
                    if (i == 0)
                    {
                        lead = winner = play;
                        info.Type = Deal.Type(cards, trumpShape, trumpNumber);
                    }
                    else
                    {
                        info.Type = Deal.Type(lead.m_Cards.ToArray(), cards, trumpShape, trumpNumber);
                        if (hint.CardsCompare2(lead, winner, play, trumpShape, level, ref curr, ref ever, ref twice) == play)
                        {
                            info.Surpassing = winnerIndex;
                            info.IsKill = curr;
                            info.IsReKill = twice;
                            winner = play;
                            winnerIndex = i;
                        }
                    }
                    deals.Add(info);
                }
                return new DealsInfo { Deal = deals.ToArray() };
            }
        }

        internal static AShape ShapeOf(UpCard card, byte trumpShape, byte trumpNumber)
        {
            int kind;
            Logic.Card.Rank(card.m_Shape, card.m_Number, trumpShape, trumpNumber, out kind);
            return kind == 0 ? AShape.Trump : (AShape)kind;
        }

        /// <summary>
        /// Indexes of the hand cards that must follow lead (UpHint.ForceDealOutType), each hand
        /// card used once.
        /// </summary>
        internal static List<int> Forced(UpCard[] lead, UpCard[] hand, byte trumpShape, byte trumpNumber)
        {
            var forced = new List<int>();
            if (hand == null || Info.Shape(lead, trumpShape, trumpNumber) == AShape.None) return forced;
            UpCards select;
            new UpHint().ForceDealOutType(Logic.Facade.ToUpCards(lead), Logic.Facade.ToUpCards(hand), out select, trumpShape, Logic.Card.Level(trumpNumber));
            foreach (UpCard s in select.m_Cards)
            {
                for (int i = 0; i < hand.Length; i++)
                {
                    if (!forced.Contains(i) && hand[i].m_Shape == s.m_Shape && hand[i].m_Number == s.m_Number)
                    {
                        forced.Add(i);
                        break;
                    }
                }
            }
            return forced;
        }
    }
}
