using System.Collections.Generic;

namespace ValviDor.Logic.Hint
{
    /// <summary>
    /// Plays the hint button offers, in the order it cycles through them.
    /// </summary>
    public class Solutions
    {
        public List<List<Card>> Solution = new List<List<Card>>();

        internal void Add(List<Card> cards)
        {
            if (cards.Count > 0 && !Solution.Exists(s => Key(s) == Key(cards)))
            {
                Solution.Add(cards);
            }
        }

        private static string Key(List<Card> cards)
        {
            var codes = cards.ConvertAll(c => c.Code);
            codes.Sort();
            return string.Join(",", codes);
        }
    }

    /// <summary>
    /// Hints on server card codes; level is the trump rank as a card number (1 to 13).
    /// </summary>
    public static class Adapter
    {
        /// <summary>
        /// Every pattern of the hand, plain suits first and trump last, each suit's patterns from
        /// the strongest down.
        /// </summary>
        public static Solutions Hint_Lead_Multiple(int[] hand, byte trumpShape, byte level)
        {
            var solutions = new Solutions();
            foreach (Shape shape in Shapes(hand, trumpShape, level))
            {
                foreach (Pattern p in shape.Patterns) solutions.Add(new List<Card>(p.Card));
            }
            return solutions;
        }

        /// <summary>
        /// With cards of the led suit: Shape.Follow's choice (topped up with the lowest other cards
        /// when the suit runs short), then the other ways to match a single-pattern lead. Without
        /// them: the lowest trump pattern that matches a plain single-pattern lead (a kill), then
        /// the lowest cards.
        /// </summary>
        public static Solutions Hint_Follow_Multiple(int[] hand, byte trumpShape, byte level, int[] lead)
        {
            var solutions = new Solutions();
            Shape led = new Shape(lead, trumpShape, level);
            int n = led.CardCount;
            List<Shape> mine = Shapes(hand, trumpShape, level);
            Shape same = mine.Find(s => s.AShape == led.AShape);
            Pattern single = led.Patterns.Count == 1 ? led.Patterns[0] : null;
            if (same != null)
            {
                solutions.Add(Fill(same.Follow(led), mine, n));
                if (single != null && same.CardCount > n)
                {
                    for (int i = same.Patterns.Count - 1; i >= 0; i--)
                    {
                        Pattern p = same.Patterns[i];
                        if (single.IsSingle())
                        {
                            for (int j = p.Card.Count - 1; j >= 0; j--) solutions.Add(new List<Card> { p.Card[j] });
                        }
                        else if (p.PairCount >= single.PairCount)
                        {
                            solutions.Add(p.GetLeastNCards(n));
                        }
                    }
                }
                return solutions;
            }
            Shape trump = mine.Find(s => s.AShape == AShape.Trump);
            if (single != null && trump != null && led.AShape != AShape.Trump)
            {
                for (int i = trump.Patterns.Count - 1; i >= 0; i--)
                {
                    Pattern p = trump.Patterns[i];
                    if (p.PairCount >= single.PairCount && p.Card.Count >= n)
                    {
                        solutions.Add(p.GetLeastNCards(n));
                        break;
                    }
                }
            }
            solutions.Add(Fill(new List<Card>(), mine, n));
            return solutions;
        }

        /// <summary>
        /// Tops cards up to n with the lowest cards of the hand not in it, plain before trump.
        /// </summary>
        private static List<Card> Fill(List<Card> cards, List<Shape> hand, int n)
        {
            var pool = new List<Card>();
            foreach (Shape s in hand) pool.AddRange(s.Card.FindAll(c => !cards.Contains(c)));
            pool.Sort((a, b) => a.AShape == AShape.Trump != (b.AShape == AShape.Trump)
                ? (a.AShape == AShape.Trump ? 1 : -1) : a.Point.CompareTo(b.Point));
            cards.AddRange(pool.GetRange(0, System.Math.Min(n - cards.Count, pool.Count)));
            return cards;
        }

        /// <summary>
        /// The hand split by abstract suit, plain suits first and trump last.
        /// </summary>
        private static List<Shape> Shapes(int[] hand, byte trumpShape, byte level)
        {
            var cards = new List<Card>();
            foreach (int code in hand)
            {
                if (code != 0) cards.Add(new Card(code, (AShape)trumpShape, level));
            }
            CardList.Sort(cards);
            var shapes = new List<Shape>();
            for (int i = 0; i < cards.Count; )
            {
                int j = i;
                while (j < cards.Count && cards[j].AShape == cards[i].AShape) j++;
                shapes.Add(new Shape(cards, i, j - i));
                i = j;
            }
            return shapes;
        }
    }
}
