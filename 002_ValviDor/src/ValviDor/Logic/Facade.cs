using System.Collections.Generic;
using ValviDor.Model;

namespace ValviDor.Logic
{
    /// <summary>
    /// Rule checks on server card codes (shape &lt;&lt; 4 | number; zero codes are padding and are
    /// skipped). The trick compare is UpHint's; trump rank 14 stands for the ace.
    /// </summary>
    public static class Facade
    {
        /// <summary>
        /// Negative when cur takes the trick from big, the play winning so far; positive when big
        /// keeps it, ties included.
        /// </summary>
        public static int DealCompare(int[] big, int[] cur, byte trumpShape, byte trumpNumber)
        {
            UpCards b = ToUpCards(big), c = ToUpCards(cur);
            bool curr = false, ever = false, twice = false;
            UpCards winner = new UpHint().CardsCompare2(b, b, c, trumpShape, Card.Level(trumpNumber), ref curr, ref ever, ref twice);
            return winner == c ? -1 : 1;
        }

        /// <summary>
        /// True when every card is trump; an empty play is not.
        /// </summary>
        public static bool IsTrump(int[] cards, byte trumpShape, byte trumpNumber)
        {
            bool any = false;
            for (int i = 0; cards != null && i < cards.Length; i++)
            {
                if (cards[i] == 0) continue;
                if (!IsTrump(cards[i], trumpShape, trumpNumber)) return false;
                any = true;
            }
            return any;
        }

        public static bool IsTrump(int card, byte trumpShape, byte trumpNumber)
        {
            return Card.IsTrump((card >> 4) & 0x0F, card & 0x0F, trumpShape, trumpNumber);
        }

        /// <summary>
        /// The patterns of a play of one abstract suit; more than one means a throw.
        /// </summary>
        public static List<Pattern> Patterns(int[] codes, byte trumpShape, byte trumpNumber)
        {
            return new Shape(codes, trumpShape, Card.Level(trumpNumber)).Patterns;
        }

        internal static UpCards ToUpCards(IEnumerable<int> codes)
        {
            var ucs = new UpCards();
            if (codes == null) return ucs;
            foreach (int code in codes)
            {
                if (code != 0) ucs.AddCard(code & 0x0F, (code >> 4) & 0x0F, 0);
            }
            return ucs;
        }

        internal static UpCards ToUpCards(UpCard[] cards)
        {
            var ucs = new UpCards();
            for (int i = 0; cards != null && i < cards.Length; i++)
            {
                ucs.AddCard(cards[i]);
            }
            return ucs;
        }
    }
}
